using SolmeTix.Extended.Core;


namespace SolmeTix.Extended.MAUI.Domain;

/// <summary>
/// Global message about a view becoming the focus of the keyboard.
/// </summary>
internal struct ElementFocusedGlobalMessage
{
    /// <summary>
    /// The focused element.
    /// </summary>
    public VisualElement FocusedElement;
    /// <summary>
    /// This struct carries the element that gained focus and nothing else.
    /// </summary>
    public ElementFocusedGlobalMessage(VisualElement view)
    {
        FocusedElement = view;
    }
}

/*
 * Publishes a global focus message each time the bound visual element gains focus, subscribing in
 * Bind and detaching the handler in Unbind.
 */
using SolmeTix.Extended.Core;

namespace SolmeTix.Extended.MAUI.Controllers;


/// <summary>
/// The controller for focus events of Entries.
/// </summary>
public class ElementFocusChangedController : BindingController<VisualElement, object>
{
    protected override void Bind()
    {
        View.Focused += OnFocused;
    }
    /// <summary>
    /// The message carries the bound view, not the event sender.
    /// </summary>
    private void OnFocused(object? sender, FocusEventArgs e) => 
        Publish(new global::SolmeTix.Extended.MAUI.Domain.ElementFocusedGlobalMessage(View));
    protected override void Unbind()
    {
        View.Focused -= OnFocused;
        base.Unbind();
    }
}

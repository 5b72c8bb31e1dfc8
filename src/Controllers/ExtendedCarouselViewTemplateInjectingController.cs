/*
 * Gives a CarouselView a shared template selector as its item template only when it has none, so a
 * template set beforehand is left untouched.
 */
using SolmeTix.Extended.Core;

namespace SolmeTix.Extended.MAUI.Controllers;

using SolmeTix.Extended.MAUI.Templates;

/// <summary>
/// Inject the <see cref="ExtendedDataTemplateSelector"/> if <see cref="CarouselView.ItemTemplate"/> is empty.
/// </summary>
[RunsBeforeAll]
public class ExtendedCarouselViewTemplateInjectingController : BindingController<CarouselView, IListFrameOut<ExtendedItemVM>>
{
    /// <summary>
    /// One selector instance is shared by every carousel this controller binds.
    /// </summary>
    private static readonly ExtendedDataTemplateSelector _templateSelector = new();

    protected override bool CanBind => View.ItemTemplate is null;

    protected override void Bind() => View.ItemTemplate = _templateSelector;
}

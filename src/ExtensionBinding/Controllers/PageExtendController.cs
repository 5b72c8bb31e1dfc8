/*
 * Two controllers that hand the bound page or application, with its binding frame cast to the
 * matching view model type, to the Extention instance from the ExtendController base once
 * extension happens.
 */
using SolmeTix.Extended.Core;
using SolmeTix.Extended.MAUI;

namespace SolmeTix.Extended.MAUI.ExtensionBinding.Controllers;

/// <summary>
/// Extensions controller for MAUI.
/// </summary>
[RunsBeforeAll]
public sealed class PageExtendController<T, B> : ExtendController<Page, T, B>
    where T : class
    where B : T, IPageExtention, new()
{
    public PageExtendController(bool isLazy = false) : base(isLazy) { }
    protected override void OnExtended()
    {
        // The as-cast yields null when the frame is another type, so the extension can receive a
        // null view model.
        Extention.OnExtended(View, Frame as ExtendedPageVM);
    }
}
/// <summary>
/// Extensions controller for MAUI application.
/// </summary>
[RunsBeforeAll]
public class ApplicationExtendController<T, B> : ExtendController<BindableApplication, T, B>
    where T : class
    where B : T, IApplicationExtension, new()
{
    public ApplicationExtendController(bool isLazy = false) : base(isLazy) { }
    protected override void OnExtended()
    {
        Extention.OnExtended(View, Frame as ApplicationVM);
    }
}

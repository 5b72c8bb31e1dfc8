/*
 * Gives collection views and bindable layouts that have no item template a shared extended
 * template selector, and mirrors a page view model's title text into the page title.
 */
using SolmeTix.Extended.Core;
using SolmeTix.Extended.MAUI.Controllers;
using Microsoft.Maui.Controls;

namespace SolmeTix.Extended.MAUI.Controllers;

using SolmeTix.Extended.MAUI.Templates;

[RunsBeforeAll]
public class ExtendedCollectionViewTemplateInjectingController : BindingController<CollectionView, IListFrameOut<ExtendedItemVM>>
{
    /// <summary>
    /// Keeps any item template already set on the view.
    /// </summary>
    protected override bool CanBind => View.ItemTemplate == null;
    protected override void Bind() => View.ItemTemplate = _templateSelector;

    /// <summary>
    /// One selector instance is shared by every view this controller binds.
    /// </summary>
    private static readonly ExtendedDataTemplateSelector _templateSelector = new();
}

[RunsBeforeAll]
public class ExtendedStackLayoutTemplateInjectingController : BindingController<Layout, IListFrameOut<ExtendedItemVM>>
{
    /// <summary>
    /// A plain item template also counts as set, so either one blocks injection.
    /// </summary>
    protected override bool CanBind =>
        BindableLayout.GetItemTemplateSelector(View) == null &&
        BindableLayout.GetItemTemplate(View) == null;

    protected override void Bind() => BindableLayout.SetItemTemplateSelector(View, _templateSelector);

    private static readonly ExtendedDataTemplateSelector _templateSelector = new();
}

// binder to bind a PageVM to a Page
public class ExtendedPageVMWithPageBinder : BindingController<Page, ExtendedPageVM>
{
    /// <summary>
    /// Bind and UpdateTitle dereference Frame.Title, so a null title skips binding.
    /// </summary>
    protected override bool CanBind => Frame.Title != null;

    protected override void Bind()
    {
        SubscribeOnPropertyChanged(Frame.Title, nameof(Frame.Title.Text), UpdateTitle);

        // Applies the current title now, not only after the text changes.
        UpdateTitle();
    }

    private void UpdateTitle() => View.Title = Frame.Title.Text;
}

/*
 * Binds list controls to a frame whose items are ExtendedItemVM and checks the item template that
 * the binding supplies. For each view model, the selector yields either a compiled cell class
 * matched by name or a cell loaded from the app's XAML. It returns the same template on repeat
 * calls for one type. A template the list already has is kept. With the Forms module, a ListView
 * gets ViewCell rows but must use the RecycleElement caching strategy.
 */
using SolmeTix.Extended.Core;
using SolmeTix.Trimming;
using Xunit;

namespace SolmeTix.Extended.MAUI.Tests;

public class CompiledItemVM : ExtendedItemVM
{
}

public class XamlItemVM : ExtendedItemVM
{
}

/// <summary>
/// Matched to CompiledItemVM by name, as Cell_ plus the view model name without VM.
/// </summary>
[KeepForReflection]
public class Cell_CompiledItem : ContentView
{
}

[KeepForReflection]
public class Cell_RowItem : ViewCell
{
}

public class RowItemVM : ExtendedItemVM
{
}

public class XamlRowVM : ExtendedItemVM
{
}

public class ItemsFrame : Frame, IListFrameOut<ExtendedItemVM>
{
}

public class ListTemplateTests
{
    /// <summary>
    /// Each row builds a list and reads back where the binding put the selector: ItemTemplate for
    /// the item views, and the bindable layout's template selector for a stack layout.
    /// </summary>
    public static TheoryData<Func<BindableObject>, Func<BindableObject, DataTemplate>> Lists => new()
    {
        { () => new CollectionView(), view => ((CollectionView)view).ItemTemplate },
        { () => new CarouselView(), view => ((CarouselView)view).ItemTemplate },
        { () => new VerticalStackLayout(), view => BindableLayout.GetItemTemplateSelector(view) },
    };

    /// <summary>
    /// Builds the cell an item gets by taking the selector's template for that item and
    /// instantiating it.
    /// </summary>
    private static object CellOf(BindableObject list, DataTemplate selector, ExtendedItemVM item) =>
        ((DataTemplateSelector)selector).SelectTemplate(item, list).CreateContent();

    [Theory, MemberData(nameof(Lists))]
    public void BoundListGetsTheSelectorThatBuildsEachItemsCell(Func<BindableObject> create, Func<BindableObject, DataTemplate> template)
    {
        TestApp.Start();
        var list = create();

        FrameBinder.Bind(list, new ItemsFrame());

        var selector = template(list);
        Assert.IsType<Cell_CompiledItem>(CellOf(list, selector, new CompiledItemVM()));
        // XamlItemVM has no compiled cell, so its cell is loaded from XAML.
        var fromXaml = Assert.IsType<ContentView>(CellOf(list, selector, new XamlItemVM()));
        Assert.Equal("A cell from XAML", ((Label)fromXaml.Content).Text);
        var cached = (DataTemplateSelector)selector;
        // Two different items of one type get the same template instance.
        Assert.Same(cached.SelectTemplate(new CompiledItemVM(), list), cached.SelectTemplate(new CompiledItemVM(), list));
    }

    [Fact]
    public void TemplateAlreadySetIsKept()
    {
        TestApp.Start();
        var own = new DataTemplate(() => new Label());
        var list = new CollectionView { ItemTemplate = own };

        FrameBinder.Bind(list, new ItemsFrame());

        Assert.Same(own, list.ItemTemplate);
    }

    [Fact]
    public void FormsModuleListViewGetsViewCellsAndRequiresRecycleElement()
    {
        TestApp.Start(new SolmeTixExtendedXamarinFormsModule());
        var list = new ListView(ListViewCachingStrategy.RecycleElement);

        FrameBinder.Bind(list, new ItemsFrame());

        Assert.IsType<Cell_RowItem>(CellOf(list, list.ItemTemplate, new RowItemVM()));
        // BigCell_XamlRow.xaml ends with the same file name and is listed first.
        var fromXaml = Assert.IsType<ViewCell>(CellOf(list, list.ItemTemplate, new XamlRowVM()));
        Assert.Equal("A row from XAML", ((Label)fromXaml.View).Text);
        var error = Assert.Throws<Exception>(() => FrameBinder.Bind(new ListView(), new ItemsFrame()));
        Assert.Equal("ListView must have CachingStrategy=\"RecycleElement\" in xaml", error.Message);
    }
}

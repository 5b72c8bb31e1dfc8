/*
 * Picks a cell template for each ExtendedItemVM by its layout view name. It builds one
 * DataTemplate per name and caches it in a static dictionary shared by all selectors.
 */
using SolmeTix.Extended.Core;
using SolmeTix.Extended.MAUI.Helpers;

namespace SolmeTix.Extended.MAUI.Templates;

public class ExtendedDataTemplateSelector : DataTemplateSelector
{
    private static readonly Dictionary<string, DataTemplate> _templates = new();

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        var itemVM = (ExtendedItemVM)item;

        var layoutName = itemVM.GetLayoutViewName();

        if (_templates.TryGetValue(layoutName, out var template))
            return template;
        Console.WriteLine(layoutName);
        return _templates[layoutName] = new DataTemplate(() =>
        {
            // The view is instantiated each time the template creates content, not when the
            // template is cached.
            var view = MauiPageHelper.InstantiateViewWithPrefix(layoutName, "Cell");
            Console.WriteLine($"DataTemplate: {view}");
            return view;
        });
    }
}

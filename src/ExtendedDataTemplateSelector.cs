/*
 * Picks a cell template for each list item from the layout name its view model reports. One
 * DataTemplate is cached per name in a static dictionary shared by every selector instance.
 */
using SolmeTix.Extended.Core;
using Microsoft.Maui.Controls;
using System.Collections.Generic;

namespace SolmeTix.Extended.MAUI
{
    public class ExtendedDataTemplateSelector : DataTemplateSelector
    {
        private static readonly Dictionary<string, DataTemplate> _templates = new Dictionary<string, DataTemplate>();

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The cast throws if an item is not an ExtendedItemVM.
            var itemVM = (ExtendedItemVM)item;
            var layoutName = itemVM.GetLayoutViewName();

            if (_templates.TryGetValue(layoutName, out var template))
                return template;

            // The template defers view creation: each use of it calls InstantiateViewWithPrefix
            // with the "Cell" prefix.
            return _templates[layoutName] = new DataTemplate(() => FormsPageHelper.InstantiateViewWithPrefix(layoutName, "Cell"));
        }
    }
}

/*
 * Gives list views bound to extended item view models one statically shared template selector, and
 * skips any list view whose item template is already set.
 */
using System;
using Microsoft.Maui.Controls;
using SolmeTix.Extended.MAUI.Templates;
using SolmeTix.Extended.Core;

namespace SolmeTix.Extended.MAUI.Controllers
{
    [RunsBeforeAll]
    public class ExtendedTemplateInjectingController : BindingController<ListView, IListFrameOut<ExtendedItemVM>>
    {
        static readonly ExtendedDataTemplateSelector _templateSelector = new ExtendedDataTemplateSelector();

        protected override bool CanBind => View.ItemTemplate == null;

        protected override void Bind()
        {
            // This check runs before the assignment, so a list view that retains its elements
            // throws and keeps its empty template.
            if (View.CachingStrategy == ListViewCachingStrategy.RetainElement)
                throw new Exception("ListView must have CachingStrategy=\"RecycleElement\" in xaml");
            View.ItemTemplate = _templateSelector;
        }
    }
}

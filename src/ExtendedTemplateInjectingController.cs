/*
 * Gives a ListView bound to a list of ExtendedItemVM items a shared template selector, but only
 * when no ItemTemplate was already set.
 */
using SolmeTix;
using SolmeTix.Extended.Core;
using SolmeTix.Extended.MAUI;
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace SolmeTix.Extended.MAUI
{
	[RunsBeforeAll]
	public class ExtendedTemplateInjectingController : BindingController<ListView, IListFrameOut<ExtendedItemVM>>
	{
		/// <summary>
		/// A template already set on the view is left untouched.
		/// </summary>
		protected override bool CanBind => View.ItemTemplate == null;

		/// <summary>
		/// One selector instance is shared by every ListView this controller binds.
		/// </summary>
		private static readonly ExtendedDataTemplateSelector TemplateSelector = new ExtendedDataTemplateSelector();
		
		protected override void Bind()
		{
			if (View.CachingStrategy == ListViewCachingStrategy.RetainElement)
			{
				// Only RetainElement is rejected; any other caching strategy passes.
				throw new Exception($"ListView must have CachingStrategy=\"RecycleElement\" in xaml");
			}
			View.ItemTemplate = TemplateSelector;
		}
	}
}

/*
 * Connects a page extension to a Page: after the base controller extends the view, the extension
 * gets the page and its frame as ExtendedPageVM, or null for any other frame type.
 */
using SolmeTix;
using SolmeTix.Extended.Core;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace SolmeTix.Extended.MAUI
{
	[RunsBeforeAll]
	public sealed class PageExtendController<T, B> : ExtendController<Page, T, B> where T : class where B : T, IPageExtention, new()
	{
        public PageExtendController(bool isLazy = false): base (isLazy) { }

        protected override void OnExtended()
		{
			Extention.OnExtended(View, Frame as ExtendedPageVM);
		}
	}
}

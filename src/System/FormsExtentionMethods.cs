/*
 * Declared in the System namespace so its helpers are visible wherever System is imported:
 * view-model lookup by casting a page's BindingContext, and batch registrations that wrap an
 * extension type pair in its extend controller.
 */
using SolmeTix;
using SolmeTix.Extended.Core;
using SolmeTix.Extended.MAUI;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace System
{
	public static class FormsExtentionMethods
	{
		public static ExtendedPageVM GetViewModel(Microsoft.Maui.Controls.Page page)
		{
			// Null when the binding context is missing or not the requested type; the page itself
			// must not be null.
			return page.BindingContext as ExtendedPageVM;
		}


		public static T GetViewModel<T>(Microsoft.Maui.Controls.Page page) where T : ExtendedPageVM
		{
			return page.BindingContext as T;
		}
	}

    public static class FormsCompositionExtentionMethods
	{
		public static void RegisterPageExtention<T, B>(this ICompositionBatch batch, bool isLazy = false) where T : class where B : T, IPageExtention, new()
		{
			// The factory builds a new controller on each call and carries the isLazy choice into
			// it.
			batch.RegisterController(() => new PageExtendController<T, B>(isLazy));
		}

		public static void RegisterApplicationExtention<T, B>(this ICompositionBatch batch, bool isLazy = false) where T : class where B : T, IApplicationExtention, new()
		{
			batch.RegisterController(() => new ApplicationExtendController<T, B>(isLazy));
		}
	}
}

/*
 * Gets a bundle from PageHelper and lets the caller fill it; with no fill action, no bundle is
 * made and null is returned.
 */
using System;
using SolmeTix.Extended.Core;

namespace SolmeTix.Extended.MAUI.Extentions.Navigation
{
	public static class BundleHelper
	{
		public static IPageVMBundle? CreateBundle(Action<IPageVMBundle>? inflateBundle, bool animated = true)
		{
			if (inflateBundle == null)
				return null;
			var bundle = PageHelper.CreateBundle();
			inflateBundle?.Invoke(bundle);
			return bundle;
		}
	}
}

/*
 * Builds a page bundle from an optional inflate callback and an optional completion, or returns
 * null when neither is given so callers can skip bundle handling altogether.
 */
using System;
using SolmeTix.Extended.Core;

namespace SolmeTix.Extended.MAUI
{
    public static class BundleHelper
    {
        public static IPageVMBundle CreateBundle(Action<IPageVMBundle> inflateBundle, Action<ExtendedPageVM, IPageVMBundle> completion)
        {
            if (inflateBundle == null && completion == null)
            {
                return null;
            }
            else
            {
                var bundle = PageHelper.CreateBundle();
                // The inflate step may be absent when only a completion was supplied.
                inflateBundle?.Invoke(bundle);
                bundle.SetCompletion(completion);
                return bundle;
            }
        }
    }
}

using SolmeTix.Extended.Core;

namespace SolmeTix.Extended.MAUI
{
    public static class FormsExtentionMethods
    {
        /// <summary>
        /// Same as Page.BindingContext, but with cast to ExtendedPageVM.
        /// </summary>
        public static ExtendedPageVM GetViewModel(Microsoft.Maui.Controls.Page page)
        {
            // Returns null when the binding context is unset or is not an ExtendedPageVM, so
            // callers must check.
            return page.BindingContext as ExtendedPageVM;
        }
        /// <summary>
        /// Same as Page.BindingContext, but with cast to specified ExtendedPageVM.
        /// </summary>
        public static T GetViewModel<T>(Microsoft.Maui.Controls.Page page) where T : ExtendedPageVM
        {
            // Returns null when the binding context is not a T.
            return page.BindingContext as T;
        }
    }
}

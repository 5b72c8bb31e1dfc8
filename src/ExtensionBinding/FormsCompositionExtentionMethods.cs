/*
 * Extension methods on a composition batch that register one controller factory for each page or
 * application extension pair. Each call adds a lambda that builds the controller with the captured
 * isLazy flag.
 */
using SolmeTix;
using SolmeTix.Extended.MAUI.ExtensionBinding;
using SolmeTix.Extended.MAUI.ExtensionBinding.Controllers;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace SolmeTix.Extended.MAUI.ExtensionBinding
{
    public static class FormsCompositionExtentionMethods
    {
        /// <summary>
        /// B must implement both T and IPageExtention and have a parameterless constructor. Both
        /// types are passed on to the controller unchanged.
        /// </summary>
        public static void RegisterPageExtention <T, B>(this ICompositionBatch batch, bool isLazy = false)
             where T : class 
             where B : T, IPageExtention, new()
        {
            batch.RegisterController(() => new Controllers.PageExtendController<T, B>(isLazy));
        }

        /// <summary>
        /// Same pattern as page extensions, applied at application level through
        /// IApplicationExtension.
        /// </summary>
        public static void RegisterApplicationExtention<T, B>(this ICompositionBatch batch, bool isLazy = false)
             where T : class
             where B : T, IApplicationExtension, new()
        {
            batch.RegisterController(() => new Controllers.ApplicationExtendController<T, B>(isLazy));
        }
    }
}

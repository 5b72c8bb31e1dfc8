using SolmeTix;
using SolmeTix.Extended.Core;
using SolmeTix.Extended.MAUI.Extentions;
using SolmeTix.Extended.MAUI.ExtensionBinding.Controllers;

namespace SolmeTix.Extended.MAUI.ExtensionBinding;

/// <summary>
/// Extensions methods for register extensions.
/// </summary>
public static class MauiCompositionExtensionMethods
{
    /// <summary>
    /// Register the page extension for the given page.
    /// </summary>
    /// <param name="batch">The batch for register.</param>
    /// <param name="isLazy">If true, the extension will load when required.</param>
    /// <typeparam name="T">The source interface to get after extension applied.</typeparam>
    /// <typeparam name="B">An implementation <see cref="IPageExtention"/> for interface <see cref="T"/>.</typeparam>
    public static void RegisterPageExtension<T, B>(this ICompositionBatch batch, bool isLazy = false)
        where T : class
        where B : T, IPageExtention, new()
    {
        // The factory creates a new controller each time the batch asks for one, and each
        // controller gets the given isLazy.
        batch.RegisterController<Controllers.PageExtendController<T, B>>(() => new Controllers.PageExtendController<T, B>(isLazy));
    }
    /// <summary>
    /// Register the application extension for virtual view model
    /// </summary>
    /// <typeparam name="T">The source interface to get after extension applied.</typeparam>
    /// <typeparam name="B">An implementation <see cref="T"/>.</typeparam>
    /// <param name="batch">Registration type.</param>
    /// <param name="isLazy">If true, the controller will create only when requested.</param>
    public static void RegisterApplicationExtension<T, B>(this ICompositionBatch batch, bool isLazy = false)
     where T : class
     where B : T, IApplicationExtension, new()
    {
        // This is the application counterpart of RegisterPageExtension; it binds to
        // BindableApplication and ApplicationVM.
        batch.RegisterController<Controllers.ApplicationExtendController<T, B>>(() => new Controllers.ApplicationExtendController<T, B>(isLazy));
    }
}

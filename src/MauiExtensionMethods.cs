/*
 * Reads a page's BindingContext as a view model, giving null when it is absent or another type.
 */
using SolmeTix.Extended.Core;

namespace SolmeTix.Extended.MAUI;

public static class MauiExtensionMethods
{
    public static ExtendedPageVM GetViewModel(this Page page) => page.BindingContext as ExtendedPageVM;


    public static T GetViewModel<T>(this Page page)
        where T : ExtendedPageVM => page.BindingContext as T;
}

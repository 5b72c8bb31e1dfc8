/*
 * Callback interfaces through which extensions receive a page or the application together with its
 * view model.
 */
using SolmeTix.Extended.Core;
using Microsoft.Maui.Controls;

namespace SolmeTix.Extended.MAUI.ExtensionBinding;

public interface IPageExtention : IExtention
{
    void OnExtended(Page view, ExtendedPageVM viewModel);
}

public interface IApplicationExtension : IExtention
{
    void OnExtended(BindableApplication view, ApplicationVM viewModel);
}

/*
 * Declares the callback an extension receives, with the bindable application and its view model.
 */
using SolmeTix.Extended.Core;
using Microsoft.Maui.Controls;

namespace SolmeTix.Extended.MAUI.ExtensionBinding
{
    public interface IApplicationExtention : IExtention
    {
        void OnExtended(BindableApplication view, ApplicationVM viewModel);
    }
}

/*
 * An extension whose OnExtended receives a BindableApplication and its ApplicationVM.
 */
using SolmeTix.Extended.Core;

namespace SolmeTix.Extended.MAUI
{
    public interface IApplicationExtention : IExtention
    {
        void OnExtended(BindableApplication view, ApplicationVM viewModel);
    }
}

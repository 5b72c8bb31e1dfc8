/*
 * An extension whose OnExtended receives a MAUI Page and its ExtendedPageVM.
 */
using SolmeTix.Extended.Core;

namespace SolmeTix.Extended.MAUI
{
    public interface IPageExtention : IExtention
    {
        void OnExtended(Microsoft.Maui.Controls.Page view, ExtendedPageVM viewModel);
    }
}

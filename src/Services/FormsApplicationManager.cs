/*
 * Supplies the framework's application view by casting the MAUI Application.Current on every read,
 * so the result follows whichever application is current at that moment.
 */
using SolmeTix.Extended.Core;
using Microsoft.Maui.Controls;

namespace SolmeTix.Extended.MAUI.Services
{
    public class FormsApplicationManager: IApplicationManager
    {
        public IApplicationView Application
        {
            get
            {
                // An Application.Current that does not implement IApplicationView throws
                // InvalidCastException.
                return (IApplicationView)Microsoft.Maui.Controls.Application.Current;
            }
        }
    }
}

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
                // The double cast skips compile-time checks; an Application.Current that does not
                // implement IApplicationView throws InvalidCastException.
                return (IApplicationView)(object)Microsoft.Maui.Controls.Application.Current;
            }
        }
    }
}

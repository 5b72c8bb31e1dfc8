/*
 * Exposes the current MAUI application as IApplicationView; the cast throws if the application
 * does not implement that interface.
 */
using SolmeTix.Extended.Core;
using Microsoft.Maui.Controls;

namespace SolmeTix.Extended.MAUI
{
    public class FormsApplicationManager : IApplicationManager
    {
        public IApplicationView Application => (IApplicationView)Microsoft.Maui.Controls.Application.Current;
    }
}

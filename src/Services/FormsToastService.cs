/*
 * Forwards toast text to the current page view model's simple interactions, and does nothing if
 * either of them is null.
 */
using SolmeTix.Extended.Core;
using System;

namespace SolmeTix.Extended.MAUI.Services
{
    public class FormsToastService : IToastService
    {
        public void ShowSimpleNotification(string message)
        {
            SolmeTix.Extended.Core.AppContext.NavigationManager.CurrentPageVM?.SimpleInteractions?.ShowFastNotification(message, null);
        }
    }
}

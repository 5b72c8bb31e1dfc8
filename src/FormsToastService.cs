/*
 * Shows a message as a fast notification on the current page's view model, doing nothing if the
 * view model or its interactions are null.
 */
using SolmeTix.Extended.Core;
using System;

namespace SolmeTix.Extended.MAUI
{
    public class FormsToastService : IToastService
    {
        public void ShowSimpleNotification(String message)
        {
            SolmeTix.Extended.Core.AppContext.NavigationManager.CurrentPageVM?.SimpleInteractions?.ShowFastNotification(message, null);
        }
    }
}

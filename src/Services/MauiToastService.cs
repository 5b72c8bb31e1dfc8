/*
 * Shows a message as a fast notification on the current page's view model, and does nothing when
 * there is no such view model or it has no interactions.
 */
using System;
using SolmeTix.Extended.Core;

namespace SolmeTix.Extended.MAUI.Services
{
    public class MauiToastService: IToastService
    {
        public void ShowSimpleNotification(string message)
        {
            Core.AppContext.NavigationManager.CurrentPageVM?
                .SimpleInteractions?
                .ShowFastNotification(message);
        }
    }
}

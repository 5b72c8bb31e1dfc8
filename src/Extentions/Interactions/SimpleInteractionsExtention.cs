/*
 * Shows page alerts for prompts, errors, warnings and quick notices, each returning a notification
 * shell that starts with the value passed to its constructor and is completed when the alert
 * closes. Page must already be set through OnExtended, because every method calls DisplayAlert on
 * it.
 */
using SolmeTix;
using SolmeTix.Extended.Core;
using SolmeTix.Extended.MAUI.ExtensionBinding;

namespace SolmeTix.Extended.MAUI.Extentions.Interactions;

public class SimpleInteractionsExtention : PageExtention, ISimpleInteractions
{
    public INotification<NotificationResult> AskUser(string message, string? title = null, string? cancelButtonTitle = null, string? acceptButtonTitle = null)
    {
        // The alert's bool result maps true to UserAccepted and false to UserCanceled; the
        // built-in button titles apply only when the caller passes null.
        var shell = new NotificationShell<NotificationResult>(NotificationResult.Shown);
        Page.DisplayAlert(
                title,
                message,
                acceptButtonTitle ?? "Далее",
                cancelButtonTitle ?? "Отмена").ContinueWith(t => shell.Awaiter.TrySetResult(t.Result
                                    ? NotificationResult.UserAccepted
                                    : NotificationResult.UserCanceled));
        return shell;
    }

    public INotification<bool?> ShowError(string message, string? title = null, string? acceptButtonTitle = null)
    {
        // Completion always sets true, whichever way the alert was closed.
        var shell = new NotificationShell<bool?>(false);
        Page.DisplayAlert(
                title,
                message,
                acceptButtonTitle ?? "Ок").ContinueWith(t => shell.Awaiter.TrySetResult(true));
        return shell;
    }

    public INotification<TaskExtensionMethods.Void> ShowFastNotification(string message, string? title = null)
    {
        var shell = new NotificationShell<TaskExtensionMethods.Void>(default);
        Page.DisplayAlert(title, message, "Ок").ContinueWith(t => shell.Awaiter.TrySetResult(default));
        return shell;
    }

    /// <summary>
    /// Warnings reuse the error alert, so they look and complete the same way.
    /// </summary>
    public INotification<bool?> ShowWarning(string message, string? title = null, string? acceptButtonTitle = null) => ShowError(message, title, acceptButtonTitle);
}

/*
 * Checks the user interactions of a page view model, and the app-level toast and application
 * manager services, each with and without the Forms module. Alerts stay pending until they are
 * closed, then complete with their close results. RecordingInteractions replaces the page's
 * interactions, so a toast can be traced to the page it was shown on. A toast with no current page
 * shows nothing.
 */
using SolmeTix.Extended.Core;
using SolmeTix.Extended.MAUI.Extentions.Interactions;
using Xunit;

namespace SolmeTix.Extended.MAUI.Tests;

/// <summary>The real interactions, recording the fast notifications they are asked for.</summary>
public class RecordingInteractions : SimpleInteractionsExtention, ISimpleInteractions
{
    /// <summary>
    /// Static, since the test does not hold the interactions instance that the page gets; the toast
    /// test clears it before use.
    /// </summary>
    public static readonly List<(Page, string)> FastNotifications = new();

    /// <summary>
    /// Hides the base method with new, so only calls made through this type, or through
    /// ISimpleInteractions, which the class re-implements, are recorded.
    /// </summary>
    public new INotification<TaskExtensionMethods.Void> ShowFastNotification(string message, string title = null)
    {
        FastNotifications.Add((Page, message));
        return base.ShowFastNotification(message, title);
    }
}

public class ServicesTests
{
    [Fact]
    public async Task AlertsStayPendingUntilClosedWithTheirCloseResult()
    {
        var app = TestApp.Start();
        var interactions = app.Navigation.CurrentPage.GetViewModel().SimpleInteractions;

        var ask = interactions.AskUser("Proceed?");
        var error = interactions.ShowError("Failed", "Error");
        var warning = interactions.ShowWarning("Careful", "Warning", "Fine");
        var fast = interactions.ShowFastNotification("Saved");

        Assert.All(new Task[] { ask.WaitForResult(), error.WaitForResult(), warning.WaitForResult(), fast.WaitForResult() },
            task => Assert.False(task.IsCompleted));
        ask.Close();
        error.Close();
        warning.Close();
        fast.Close();
        Assert.Equal(NotificationResult.Shown, await ask.WaitForResult());
        Assert.False(await error.WaitForResult());
        Assert.False(await warning.WaitForResult());
        Assert.Equal(default, await fast.WaitForResult());
    }

    public static TheoryData<Module[], Func<IToastService>> Toasts => new()
    {
        { [], () => Core.AppContext.Resolve<IToastService>() },
        { [new SolmeTixExtendedXamarinFormsModule()], () => Core.AppContext.Resolve<IToastService>() },
        { [], () => new Services.FormsToastService() },
    };

    [Theory, MemberData(nameof(Toasts))]
    public void ToastShowsAFastNotificationOnTheCurrentPageAndNothingWithoutOne(Module[] modules, Func<IToastService> toasts)
    {
        // The test module registers RecordingInteractions as the page extension for
        // ISimpleInteractions, after any modules the row gives.
        var app = TestApp.Start([.. modules, new TestModule(batch => ExtensionBinding.MauiCompositionExtensionMethods
            .RegisterPageExtension<ISimpleInteractions, RecordingInteractions>(batch))]);
        RecordingInteractions.FastNotifications.Clear();
        var page = app.Navigation.CurrentPage;

        toasts().ShowSimpleNotification("Saved");
        // With the window's page cleared there is no current page, so the second toast is dropped
        // and only Saved is recorded.
        app.Window.Page = null;
        toasts().ShowSimpleNotification("Lost");

        Assert.Equal([(page, "Saved")], RecordingInteractions.FastNotifications);
    }

    public static TheoryData<Module[], Func<IApplicationManager>> ApplicationManagers => new()
    {
        { [], () => Core.AppContext.Resolve<IApplicationManager>() },
        { [new SolmeTixExtendedXamarinFormsModule()], () => Core.AppContext.Resolve<IApplicationManager>() },
        { [], () => new Services.FormsApplicationManager() },
    };

    [Theory, MemberData(nameof(ApplicationManagers))]
    public void ApplicationManagerGivesTheRunningApplication(Module[] modules, Func<IApplicationManager> applications)
    {
        var app = TestApp.Start(modules);

        Assert.Same(app, applications().Application);
    }
}

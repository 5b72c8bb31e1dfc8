/*
 * Starts an app through TestApp with one test module and checks the whole start. A new
 * GlobalNavigationManager must be registered, the module's toast service must resolve, and the app
 * must be bound to its model. The application extension must have been handed both the app and its
 * model. The keyboard must be the MAUI default frame, and the model must follow the window from
 * stopped to resumed.
 */
using SolmeTix.Extended.Core;
using SolmeTix.Extended.MAUI.ExtensionBinding;
using Xunit;

namespace SolmeTix.Extended.MAUI.Tests;

public interface IAppProbe
{
    BindableApplication View { get; }
    ApplicationVM ViewModel { get; }
}

public class AppProbe : IAppProbe, IApplicationExtension
{
    public BindableApplication View { get; private set; }
    public ApplicationVM ViewModel { get; private set; }

    public void OnExtended(BindableApplication view, ApplicationVM viewModel) => (View, ViewModel) = (view, viewModel);

    /// <summary>
    /// Clearing both on CleanUp lets a test tell an unbound probe from a bound one.
    /// </summary>
    public void CleanUp() => (View, ViewModel) = (null, null);
}

public class ToastSpy : IToastService
{
    public void ShowSimpleNotification(string message)
    {
    }
}

public class AppStartTests
{
    [Fact]
    public void StartRunsPlatformModuleThenOwnModulesBindsTheAppAndFollowsItsWindow()
    {
        // Captured first, so the NotSame check shows this start registered its own manager.
        var before = Core.AppContext.NavigationManager;
        var toasts = new ToastSpy();

        var app = TestApp.Start(new TestModule(batch =>
        {
            batch.Register<IToastService>(() => toasts);
            batch.RegisterApplicationExtension<IAppProbe, AppProbe>();
        }));

        Assert.IsType<Services.GlobalNavigationManager>(Core.AppContext.NavigationManager);
        Assert.NotSame(before, Core.AppContext.NavigationManager);
        // The very instance the test module registered, so the app resolves from the composition
        // its modules filled.
        Assert.Same(toasts, Core.AppContext.Resolve<IToastService>());
        Assert.Same(app.Model, FrameBinder.GetBindedFrame(app));
        var probe = app.Model.GetExtention<IAppProbe>();
        Assert.Same(app, probe.View);
        Assert.Same(app.Model, probe.ViewModel);
        Assert.IsType<Frames.MauiDefaultKeyboardFrame>(app.InitializeKeyboard());

        ((IWindow)app.Window).Stopped();
        // The model's state is read after each window event, so the app is shown to follow its own
        // window.
        Assert.Equal(FrameState.Hibernated, app.Model.State);
        ((IWindow)app.Window).Resumed();
        Assert.Equal(FrameState.Normal, app.Model.State);
    }
}

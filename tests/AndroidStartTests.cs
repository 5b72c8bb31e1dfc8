/*
 * Checks the Android start: OnCreate on the host must register a new global navigation manager
 * before the host builds its MauiApp, produce an AndroidApp bound to its own model, and extend
 * that app once, although the host and the app each return the same module list.
 */
using SolmeTix.Extended.Core;
using SolmeTix.Extended.MAUI.ExtensionBinding;
using Xunit;

namespace SolmeTix.Extended.MAUI.Tests;

public interface ICountingProbe
{
}

public class CountingProbe : ICountingProbe, IApplicationExtension
{
    /// <summary>
    /// Static, so the test can read the count made on an instance it never sees; it persists across
    /// starts and needs a reset.
    /// </summary>
    public static int Extended;

    public void OnExtended(BindableApplication view, ApplicationVM viewModel) => Extended++;

    public void CleanUp()
    {
    }
}

public static class AndroidModules
{
    public static Module[] Create() => [new TestModule(batch => batch.RegisterApplicationExtension<ICountingProbe, CountingProbe>())];
}

public class AndroidApp : BindableApplication
{
    protected override IEnumerable<Module> CreateModules() => AndroidModules.Create();
}

public class AndroidHost() : BindableAndroidApplication(IntPtr.Zero, default)
{
    public IGlobalNavigationManager NavigatorAtHostStart { get; private set; }

    protected override IEnumerable<Module> CreateModules() => AndroidModules.Create();

    protected override MauiApp CreateMauiApp()
    {
        // Read before the MauiApp is built, so a new non-null manager here shows the modules ran
        // ahead of the host start.
        NavigatorAtHostStart = Core.AppContext.NavigationManager;
        return MauiApp.CreateBuilder().UseMauiApp<AndroidApp>().Build();
    }
}

public class AndroidStartTests
{
    [Fact]
    public void OnCreateRunsTheModulesBeforeTheHostStartsAndTheAppBindsOnce()
    {
        DispatcherProvider.SetCurrent(new Stubs.PlatformDispatcherProvider());
        // The manager left by any earlier start; the host start must replace it.
        var before = Core.AppContext.NavigationManager;
        CountingProbe.Extended = 0;
        var host = new AndroidHost();

        host.OnCreate();

        Assert.NotNull(host.NavigatorAtHostStart);
        Assert.NotSame(before, host.NavigatorAtHostStart);
        var app = Assert.IsType<AndroidApp>(host.Application);
        Assert.Same(app.Model, FrameBinder.GetBindedFrame(app));
        // One, not two: the app was extended once even though both the host and the app supply the
        // counting module.
        Assert.Equal(1, CountingProbe.Extended);
    }
}

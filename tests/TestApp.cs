using SolmeTix.Extended.Core;
using Xunit;

// The app, the message bus and the composition are process-wide, as in an app.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolmeTix.Extended.MAUI.Tests;

public class TestModule(Action<ICompositionBatch> register) : Module
{
    public override void RegisterServices(ICompositionBatch batch) => register(batch);
}

public class StartVM : ExtendedPageVM
{
    public StartVM() => Title.Text = "Start";
}

public class StartPage : BindableContentPage
{
}

/// <summary>An app started as MAUI's platform starts one: constructed, given its window, created.</summary>
public class TestApp : BindableApplication
{
    private static Module[] _modules = [];

    protected override IEnumerable<Module> CreateModules() => _modules;

    public Window Window => Windows[0];

    public NavigationPage Navigation => (NavigationPage)Window.Page;

    public static TestApp Start(params Module[] modules)
    {
        DispatcherProvider.SetCurrent(new Stubs.PlatformDispatcherProvider());
        _modules = modules;
        var app = new TestApp();
#pragma warning disable CS0618 // MainPage is what the global navigator reads.
        app.MainPage = Helpers.MauiPageHelper.InstantiatePage<StartVM>().WrapInNavigation();
#pragma warning restore CS0618
        ((IWindow)((IApplication)app).CreateWindow(null)).Created();
        return app;
    }
}

// A short app made from the library: its start page is found by convention for its start view model,
// bound to that view model, and titled from it.
using SolmeTix;
using SolmeTix.Extended.Core;
using SolmeTix.Extended.MAUI;
using SolmeTix.Extended.MAUI.Helpers;

// MAUI on plain .NET has no platform: the stand-in dispatcher takes its place.
DispatcherProvider.SetCurrent(new Stubs.PlatformDispatcherProvider());

var app = new ExampleApp();
app.MainPage = MauiPageHelper.WrapInNavigation(MauiPageHelper.InstantiatePage<HomeVM>());
((IWindow)((IApplication)app).CreateWindow(null)).Created();

var page = (Page)SolmeTix.Extended.Core.AppContext.NavigationManager.CurrentView;
Console.WriteLine($"start page: {page.GetType().Name}, view model: {page.BindingContext?.GetType().Name}, title: {page.Title}");

public class ExampleApp : BindableApplication
{
    protected override IEnumerable<Module> CreateModules() => [];
}

public class HomeVM : ExtendedPageVM
{
    public HomeVM() => Title.Text = "Home";
}

public class HomePage : BindableContentPage
{
}

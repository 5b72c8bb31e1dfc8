// A short app made from the library: its start page is found by convention for its start view model,
// bound to that view model and titled from it; then a page is shown with an argument and left with a
// returned value. Usage: dotnet run --project example -- [name]
using SolmeTix;
using SolmeTix.Extended.Core;
using SolmeTix.Extended.MAUI;
using SolmeTix.Extended.MAUI.Helpers;

// MAUI on plain .NET has no platform: the stand-in dispatcher takes its place.
DispatcherProvider.SetCurrent(new Stubs.PlatformDispatcherProvider());

var app = new ExampleApp();
app.MainPage = MauiPageHelper.WrapInNavigation(MauiPageHelper.InstantiatePage<HomeVM>());
((IWindow)((IApplication)app).CreateWindow(null)).Created();
var navigation = SolmeTix.Extended.Core.AppContext.NavigationManager;
Print("started");

navigation.ShowView<GreetingVM>(NavParams.UseTrail, inflateBundle: bundle => bundle["name"] = args.FirstOrDefault() ?? "world");
Print("shown");

var greeting = (GreetingVM)navigation.CurrentPageVM;
greeting.GetExtention<INavigationManager>().GoBack(bundle => bundle["reply"] = $"greeted {greeting.Name}");
Print("went back");

void Print(string step)
{
    var page = (Page)navigation.CurrentView;
    Console.WriteLine($"{step}: {page.GetType().Name}, view model {page.BindingContext?.GetType().Name}, title \"{page.Title}\", {navigation.ViewsCount} page(s)");
}

public class ExampleApp : BindableApplication
{
    protected override IEnumerable<Module> CreateModules() => [];
}

public class HomeVM : ExtendedPageVM
{
    public HomeVM() => Title.Text = "Home";

    public override void ReturnArguments(IPageVMBundle bundle) => Title.Text = $"Home, {bundle["reply"]}";
}

public class HomePage : BindableContentPage
{
}

public class GreetingVM : ExtendedPageVM
{
    public string Name { get; private set; }

    public override void PassArguments(IPageVMBundle bundle)
    {
        Name = (string)bundle["name"];
        Title.Text = $"Hello, {Name}";
    }
}

public class GreetingPage : BindableContentPage
{
}

/*
 * Starts the app with the Forms module, checks that the application manager and toast service
 * resolve to the Forms types, then navigates through the start page's navigator.
 */
using SolmeTix.Extended.Core;
using Xunit;

namespace SolmeTix.Extended.MAUI.Tests;

public class FormsModuleTests
{
    [Fact]
    public void AppListingTheFormsModuleGetsItsServicesAndStillNavigates()
    {
        var app = TestApp.Start(new SolmeTixExtendedXamarinFormsModule());

        var applications = Assert.IsType<FormsApplicationManager>(Core.AppContext.Resolve<IApplicationManager>());
        Assert.Same(app, applications.Application);
        Assert.IsType<FormsToastService>(Core.AppContext.Resolve<IToastService>());

        var navigation = app.Navigation.CurrentPage.GetViewModel().GetExtention<INavigationManager>();
        navigation.ShowView<StartVM>(NavParams.UseTrail);
        // The app-wide navigator sees the page-level push, so the start page plus the new one
        // makes 2.
        Assert.Equal(2, Core.AppContext.NavigationManager.ViewsCount);
        Core.AppContext.NavigationManager.GoBack();
        Assert.Equal(1, navigation.ViewsCount);
    }
}

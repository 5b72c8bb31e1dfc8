/*
 * Checks how a page is found for a view model, and how the start page's navigator and the app-wide
 * one move through the stack. xUnit builds a new instance per test, so each test starts a fresh
 * app that holds only the start page. Stack renders the stack as view model names with ~ on weak
 * pages. RecordingVM's log shows the arguments and lifecycle calls that each view model received.
 */
using SolmeTix.Extended.Core;
using SolmeTix.Extended.MAUI.Helpers;
using Xunit;

namespace SolmeTix.Extended.MAUI.Tests;

public class AVM : RecordingVM
{
}

public class BVM : RecordingVM
{
}

public class CVM : RecordingVM
{
}

public class APage : BindableContentPage
{
}

public class BPage : BindableContentPage
{
}

public class CPage : BindableContentPage
{
}

/// <summary>
/// Has no compiled page, so its page comes from the app's XAML; MissingVM has neither.
/// </summary>
public class XamlOnlyVM : ExtendedPageVM
{
}

public class MissingVM : ExtendedPageVM
{
}

public class LookupTests
{
    [Fact]
    public void PageIsTheCompiledPageByConventionElseTheAppsXamlPage()
    {
        TestApp.Start();

        // A compiled page wins; without one, the XAML page is loaded and given its view model
        // type.
        Assert.IsType<APage>(MauiPageHelper.InstantiatePage<AVM>());
        var fromXaml = MauiPageHelper.InstantiatePage<XamlOnlyVM>();
        Assert.IsType<BindableContentPage>(fromXaml);
        Assert.Equal("From XAML", fromXaml.Title);
        Assert.Equal(typeof(XamlOnlyVM), ((IBindablePage)fromXaml).ProvidedViewModelType);
    }

    [Fact]
    public void PageForAViewModelTypeIsTheOneItsGenericOverloadFinds()
    {
        TestApp.Start();

        Assert.IsType<APage>(MauiPageHelper.InstantiatePage(typeof(AVM)));
        Assert.IsType<APage>(Helpers.FormsPageHelper.InstantiatePage(typeof(AVM)));
    }

    [Fact]
    public void MissingPageOrCellFailsWithItsName()
    {
        TestApp.Start();

        // MissingVM is looked up as MissingPage.xaml, and the prefixed view lookup joins its parts
        // as Cell_Missing.xaml.
        Assert.Equal("There is no resource with name MissingPage.xaml",
            Assert.Throws<Exception>(() => MauiPageHelper.InstantiatePage<MissingVM>()).Message);
        Assert.Equal("There is no resource with name Cell_Missing.xaml",
            Assert.Throws<Exception>(() => MauiPageHelper.InstantiateViewWithPrefix("Missing", "Cell")).Message);
    }
}

public class NavigationTests
{
    public static TheoryData<bool> Navigators => new() { true, false };

    private readonly TestApp _app = TestApp.Start();

    /// <summary>The start page's own navigator, or the app-wide one.</summary>
    private INavigationManager Navigator(bool pageLevel) => pageLevel
        ? _app.Navigation.CurrentPage.GetViewModel().GetExtention<INavigationManager>()
        : Core.AppContext.NavigationManager;

    /// <summary>The stack as view model names, weak pages marked with ~.</summary>
    private string Stack => string.Join(",", _app.Navigation.Navigation.NavigationStack.Select(p =>
        PageHelper.GetPageViewModelName(p.BindingContext.GetType()) + (((IBindablePage)p).IsWeakPage ? "~" : "")));

    private RecordingVM Current => (RecordingVM)_app.Navigation.CurrentPage.BindingContext;

    private static Action<IPageVMBundle> Arg(object value) => bundle => bundle["arg"] = value;

    [Theory, MemberData(nameof(Navigators))]
    public void ShowViewPushesWeakKeptOrOnlyPages(bool pageLevel)
    {
        var navigator = Navigator(pageLevel);

        // A page shown without flags is weak, shown as A~.
        navigator.ShowView<AVM>();
        Assert.Equal("Start,A~", Stack);
        // The weak A is dropped when B is pushed, so only kept pages stay under the new one.
        navigator.ShowView<BVM>(NavParams.UseTrail);
        Assert.Equal("Start,B", Stack);
        // RemoveTrail clears everything below, the start page included, and leaves C alone.
        navigator.ShowView<CVM>(NavParams.RemoveTrail | NavParams.UseTrail);
        Assert.Equal("C", Stack);
    }

    [Theory, MemberData(nameof(Navigators))]
    public void ShowViewsPushesSeveralInTheGivenOrder(bool pageLevel)
    {
        Navigator(pageLevel).ShowViews(
        [
            new ShowInfo { ViewModelType = typeof(AVM), InflateBundleAction = Arg("a") },
            new ShowInfo { ViewModelType = typeof(BVM) },
            new ShowInfo { ViewModelType = typeof(CVM), InflateBundleAction = Arg("c") },
        ], NavParams.UseTrail);

        Assert.Equal("Start,A,B,C", Stack);
        var calls = _app.Navigation.Navigation.NavigationStack.Skip(1).Select(p => ((RecordingVM)p.BindingContext).Calls);
        // Only the given bundle actions are passed, and only the last page, left on top, is
        // resumed: A logs pass a, B logs nothing, and C logs pass c then resume.
        Assert.Equal([["pass a"], [], ["pass c", "resume"]], calls);
    }

    [Theory, MemberData(nameof(Navigators))]
    public void GoBackPopsAModalPageFirstAndSkipsWeakPages(bool pageLevel)
    {
        var navigator = Navigator(pageLevel);
        // Pushed without UseTrail, both pages are weak; C is then put on the modal stack directly.
        navigator.ShowViews([new ShowInfo { ViewModelType = typeof(AVM) }, new ShowInfo { ViewModelType = typeof(BVM) }]);
        _app.Navigation.Navigation.PushModalAsync(new CPage { ProvidedViewModelType = typeof(CVM) });

        // The modal page goes first and leaves the pushed stack as it was.
        navigator.GoBack();
        Assert.Empty(_app.Navigation.Navigation.ModalStack);
        Assert.Equal("Start,A~,B~", Stack);

        // The next back skips past the weak A~ and B~ together to Start; at the root, GoBack
        // changes nothing.
        navigator.GoBack();
        Assert.Equal("Start", Stack);
        navigator.GoBack();
        Assert.Equal("Start", Stack);
    }

    [Theory, MemberData(nameof(Navigators))]
    public void GoBackToFindsThePageByViewModelTypeAndTag(bool pageLevel)
    {
        var navigator = Navigator(pageLevel);
        navigator.ShowView<AVM>(NavParams.UseTrail);
        Current.Tag = "first";
        navigator.ShowView<BVM>(NavParams.UseTrail);
        navigator.ShowView<AVM>(NavParams.UseTrail);
        Current.Tag = "second";
        navigator.ShowView<CVM>(NavParams.UseTrail);

        Assert.Same(_app.Navigation.CurrentPage, navigator.FindView<CVM>());
        Assert.Null(navigator.FindView<AVM>("none"));
        // A tag that no page carries makes GoBackTo a no-op rather than a pop to the root.
        navigator.GoBackTo<AVM>("none");
        Assert.Equal("Start,A,B,A,C", Stack);

        navigator.GoBackTo<AVM>("second");
        Assert.Equal("Start,A,B,A", Stack);
        // Without a tag, the page on top is not a match, so from A,B,A it returns to the lower A,
        // the one tagged first.
        navigator.GoBackTo<AVM>();
        Assert.Equal("Start,A", Stack);
        Assert.Equal("first", navigator.CurrentPageVM.Tag);
        Assert.Equal(2, navigator.ViewsCount);
        Assert.True(navigator.HasAnyView);
    }

    [Theory, MemberData(nameof(Navigators))]
    public void GoBackAndShowViewReplacesTheTopAndGoBackToAndShowViewDropsThePagesBetween(bool pageLevel)
    {
        var navigator = Navigator(pageLevel);
        navigator.ShowView<AVM>(NavParams.UseTrail);
        navigator.ShowView<BVM>(NavParams.UseTrail);

        // The top B is replaced by C, and with addToBackStack true C is kept, not weak.
        navigator.GoBackAndShowView<CVM>(addToBackStack: true);
        Assert.Equal("Start,A,C", Stack);

        navigator.ShowView<BVM>(NavParams.UseTrail);
        // The pages above the lower A are dropped, and B is pushed weak because addToBackStack is
        // false.
        navigator.GoBackToAndShowView<AVM, BVM>(addToBackStack: false);
        Assert.Equal("Start,A,B~", Stack);

        navigator.GoBackToRoot();
        Assert.Equal("Start", Stack);
    }

    [Theory, MemberData(nameof(Navigators))]
    public void InflatedBundleReachesTheNewAndTheReturnedToViewModel(bool pageLevel)
    {
        var navigator = Navigator(pageLevel);
        navigator.ShowView<AVM>(NavParams.UseTrail, inflateBundle: Arg(1));
        var a = Current;
        // With A on top, EnterOnly passes its bundle to the same view model a, with no pause or
        // resume logged; the EnterOnly call without a bundle logs nothing.
        navigator.ShowView<AVM>(NavParams.EnterOnly, inflateBundle: Arg(2));
        navigator.ShowView<AVM>(NavParams.EnterOnly);
        navigator.ShowView<BVM>(NavParams.UseTrail);
        // Going back resumes A before handing it the return bundle, since return 3 follows resume
        // in the log; a plain GoBack gives only the resume.
        navigator.GoBack(Arg(3));
        navigator.ShowView<BVM>(NavParams.UseTrail);
        navigator.GoBack();

        Assert.Same(a, Current);
        Assert.Equal(["pass 1", "resume", "pass 2", "pause", "resume", "return 3", "pause", "resume"], a.Calls);
    }
}

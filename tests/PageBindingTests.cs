/*
 * Checks what pushing a bindable content page or flyout page does with its view model. The page
 * creates the view model from ProvidedViewModelType, binds it as the page's frame and follows its
 * title. It gives the view model a navigator and interactions, and forwards to it the bundle
 * arguments, appearing, disappearing and back presses. RecordingVM logs those calls in order, so a
 * test can compare the whole sequence. Replacing the view model unbinds the old one, and a page
 * without a view model type fails on push.
 */
using SolmeTix.Extended.Core;
using Xunit;

namespace SolmeTix.Extended.MAUI.Tests;

public class RecordingVM : ExtendedPageVM
{
    public readonly List<string> Calls = new();
    /// <summary>
    /// Returned from HandleBackPressed, so a test decides whether the back press counts as handled.
    /// </summary>
    public bool HandlesBack;

    public RecordingVM() => Title.Text = "Recording";

    public override void PassArguments(IPageVMBundle bundle) => Calls.Add("pass " + bundle["arg"]);
    public override void ReturnArguments(IPageVMBundle bundle) => Calls.Add("return " + bundle["arg"]);
    public override void OnResume() => Calls.Add("resume");
    public override void OnPause() => Calls.Add("pause");

    public override bool HandleBackPressed()
    {
        Calls.Add("back");
        return HandlesBack;
    }
}

public class RecordingFlyoutPage : BindableFlyoutPage
{
    public RecordingFlyoutPage()
    {
        Flyout = new ContentPage { Title = "Menu" };
        Detail = new ContentPage();
    }
}

public class UntitledVM : ExtendedPageVM
{
    /// <summary>
    /// A null title, so binding leaves the page's own title alone.
    /// </summary>
    public UntitledVM() => Title = null;
}

[IgnoreBindingInject]
public class UnboundPage : BindableContentPage
{
}

public class PageBindingTests
{
    public static TheoryData<Func<Page>> Pages => new() { () => new BindableContentPage(), () => new RecordingFlyoutPage() };

    private static (IBindablePage, Page) Push(TestApp app, Page page, Type viewModelType = null)
    {
        var bindable = (IBindablePage)page;
        bindable.ProvidedViewModelType = viewModelType ?? typeof(RecordingVM);
        app.Navigation.PushAsync(page);
        return (bindable, page);
    }

    [Theory, MemberData(nameof(Pages))]
    public void PushedPageCreatesBindsAndForwardsToItsViewModel(Func<Page> create)
    {
        var app = TestApp.Start();
        var page = create();
        // The bundle's arg reaches PassArguments when the page is pushed and is logged as pass 42.
        var bundle = PageHelper.CreateBundle();
        bundle["arg"] = 42;
        ((dynamic)page).Bundle = bundle;

        var (bindable, _) = Push(app, page);

        var vm = Assert.IsType<RecordingVM>(bindable.ViewModel);
        Assert.Same(vm, FrameBinder.GetBindedFrame(page));
        Assert.Equal("Recording", page.Title);
        vm.Title.Text = "Changed";
        Assert.Equal("Changed", page.Title);
        Assert.NotNull(vm.GetExtention<INavigationManager>());
        Assert.NotNull(vm.SimpleInteractions);

        ((IPageController)page).SendDisappearing();
        vm.HandlesBack = true;
        Assert.True(page.SendBackButtonPressed());
        Assert.Equal(["pass 42", "resume", "pause", "back"], vm.Calls);
    }

    [Theory, MemberData(nameof(Pages))]
    public void NewBindingContextUnbindsTheOldViewModel(Func<Page> create)
    {
        var (bindable, page) = Push(TestApp.Start(), create());
        var old = bindable.ViewModel;
        var next = new RecordingVM { Tag = "next" };

        bindable.ViewModel = next;
        // A title change on the unbound old view model no longer reaches the page.
        old.Title.Text = "Old";

        Assert.Same(next, FrameBinder.GetBindedFrame(page));
        Assert.Equal("Recording", page.Title);
        // Unbinding also takes the navigator extension off the old view model.
        Assert.Null(old.GetExtention<INavigationManager>());
        Assert.NotNull(next.GetExtention<INavigationManager>());
    }

    [Fact]
    public void IgnoreBindingInjectPageGetsItsViewModelUnbound()
    {
        var (bindable, page) = Push(TestApp.Start(), new UnboundPage());

        Assert.IsType<RecordingVM>(bindable.ViewModel);
        // The view model is still created from the type but is not bound, so its title never
        // reaches the page.
        Assert.Null(FrameBinder.GetBindedFrame(page));
        Assert.Null(page.Title);
    }

    [Fact]
    public void ViewModelGivenBeforeThePushIsKeptAndOneWithoutTitleLeavesThePageTitle()
    {
        var vm = new UntitledVM();
        var page = new BindableContentPage { ViewModel = vm, Title = "Own" };

        Push(TestApp.Start(), page);

        Assert.Same(vm, page.ViewModel);
        Assert.Same(vm, FrameBinder.GetBindedFrame(page));
        Assert.Equal("Own", page.Title);
    }

    [Theory, MemberData(nameof(Pages))]
    public async Task PageWithoutViewModelTypeFailsWhenPushed(Func<Page> create)
    {
        var app = TestApp.Start();

        var error = await Assert.ThrowsAsync<Exception>(() => app.Navigation.PushAsync(create()));

        Assert.Equal("You should set ProvidedViewModelType for your BindableContentPage", error.Message);
    }
}

/*
 * Checks how module-registered extensions reach view models. A page extension is created at bind,
 * handed the page and view model, and returned by GetExtention; when the page gets another view
 * model it is cleaned up and detached. A lazy one is created on its first request and then reused.
 * The older registration names, including the root static helpers, still attach application and
 * page extensions.
 */
using SolmeTix.Extended.Core;
using SolmeTix.Extended.MAUI.ExtensionBinding;
using Xunit;

namespace SolmeTix.Extended.MAUI.Tests;

public interface IPageProbe
{
    Page Page { get; }
    ExtendedPageVM ViewModel { get; }
}

public class PageProbe : IPageProbe, ExtensionBinding.IPageExtention
{
    /// <summary>
    /// Static record of every instance extended, kept across starts; tests clear it before the step
    /// whose creations they count.
    /// </summary>
    public static readonly List<PageProbe> Extended = new();

    public Page Page { get; private set; }
    public ExtendedPageVM ViewModel { get; private set; }

    public void OnExtended(Page view, ExtendedPageVM viewModel)
    {
        (Page, ViewModel) = (view, viewModel);
        Extended.Add(this);
    }

    public void CleanUp() => (Page, ViewModel) = (null, null);
}

public interface ILazyPageProbe : IPageProbe
{
}

public class LazyPageProbe : PageProbe, ILazyPageProbe
{
}

public interface IOlderAppProbe : IAppProbe
{
}

public class OlderAppProbe : AppProbe, IOlderAppProbe
{
}

/// <summary>An extension written against the root (older) extension interfaces.</summary>
public class RootProbe : IAppProbe, IPageProbe, IApplicationExtention, IPageExtention
{
    public BindableApplication View { get; private set; }
    public ApplicationVM ViewModel { get; private set; }
    public Page Page { get; private set; }
    /// <summary>
    /// Always null: as a page probe, RootProbe keeps only the page, so tests check Page alone.
    /// </summary>
    ExtendedPageVM IPageProbe.ViewModel => null;

    public void OnExtended(BindableApplication view, ApplicationVM viewModel) => (View, ViewModel) = (view, viewModel);

    public void OnExtended(Page view, ExtendedPageVM viewModel) => Page = view;

    /// <summary>
    /// Clears only the page; the application fields stay set.
    /// </summary>
    public void CleanUp() => Page = null;
}

public interface IRootAppProbe : IAppProbe
{
}

public interface IRootPageProbe : IPageProbe
{
}

public class RootAppProbe : RootProbe, IRootAppProbe
{
}

public class RootPageProbe : RootProbe, IRootPageProbe
{
}

public class ExtensionTests
{
    [Fact]
    public void PageExtensionIsHandedOutAtBindAndCleanedUpOnUnbind()
    {
        // Cleared before the start, so Single sees only extensions this start created.
        PageProbe.Extended.Clear();
        var app = TestApp.Start(new TestModule(batch => batch.RegisterPageExtension<IPageProbe, PageProbe>()));
        var page = (StartPage)app.Navigation.CurrentPage;
        var vm = page.ViewModel;
        var extended = Assert.Single(PageProbe.Extended);

        Assert.Same(extended, vm.GetExtention<IPageProbe>());
        Assert.Same(page, extended.Page);
        Assert.Same(vm, extended.ViewModel);

        // Replacing the view model unbinds the old pair: the probe is cleaned up and the old model
        // no longer hands it out.
        page.ViewModel = new StartVM();
        Assert.Null(extended.Page);
        Assert.Null(vm.GetExtention<IPageProbe>());
    }

    [Fact]
    public void LazyPageExtensionIsCreatedOnFirstRequest()
    {
        var app = TestApp.Start(new TestModule(batch => batch.RegisterPageExtension<ILazyPageProbe, LazyPageProbe>(isLazy: true)));
        var page = (StartPage)app.Navigation.CurrentPage;
        // Cleared after the start, so the single entry afterwards is the instance that the request
        // below created.
        PageProbe.Extended.Clear();

        var extension = page.ViewModel.GetExtention<ILazyPageProbe>();

        Assert.Same(extension, Assert.Single(PageProbe.Extended));
        Assert.Same(page, extension.Page);
        // A second request gives the same instance, since it is created once per binding.
        Assert.Same(extension, page.ViewModel.GetExtention<ILazyPageProbe>());
    }

    [Fact]
    public void OlderRegistrationNamesAttachExtensions()
    {
        var app = TestApp.Start(new TestModule(batch =>
        {
            batch.RegisterApplicationExtention<IOlderAppProbe, OlderAppProbe>();
            // Called as plain static methods, so the older root-namespace registration helpers are
            // the ones used.
            System.FormsCompositionExtentionMethods.RegisterApplicationExtention<IRootAppProbe, RootAppProbe>(batch);
            System.FormsCompositionExtentionMethods.RegisterPageExtention<IRootPageProbe, RootPageProbe>(batch);
        }));

        // Both older application registrations attached to the app's model and were handed that
        // model.
        Assert.Same(app.Model, app.Model.GetExtention<IOlderAppProbe>().ViewModel);
        Assert.Same(app.Model, app.Model.GetExtention<IRootAppProbe>().ViewModel);
        var page = app.Navigation.CurrentPage;
        // The root page extension was handed the current page when it was bound.
        Assert.Same(page, page.GetViewModel().GetExtention<IRootPageProbe>().Page);
    }
}

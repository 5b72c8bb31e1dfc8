/*
 * Implements the navigation manager for a page extension by resolving, on each access, the
 * navigation stack the extended page lives in and driving it through NavigationStackHelper. Show
 * methods instantiate a page for a view model type, set its bundle and weak flag, push it, and
 * prune the stack once the push completes on the UI thread. Back methods return to an earlier page
 * and then hand the bundle to the view model that ends up current.
 */
using SolmeTix;
using SolmeTix.Extended.Core;
using SolmeTix.Extended.MAUI.ExtensionBinding;

namespace SolmeTix.Extended.MAUI.Extentions.Navigation;

public class PageNavigationManagerExtention : PageExtention, INavigationManager
{
    /// <summary>
    /// The current page's own navigation stack: the owning <see cref="NavigationPage"/>'s, or the page's own — see
    /// <see cref="NavigationStackHelper.Capture"/>.
    /// </summary>
    private INavigation? Navigation => NavigationStackHelper.Capture(Page);

    private Page? CurrentPage => NavigationStackHelper.Current(Navigation);

    /// <summary>Every page of this page's stack — the owning <see cref="NavigationPage"/>'s, else its own.</summary>
    private IEnumerable<IBindablePage> AllViews => NavigationStackHelper.Views(Navigation).OfType<IBindablePage>();

    public INavigationManager CurrentManager => this;
    public INavigationManager? ExternalManager => null;
    /// <summary>
    /// Null when no page is current or its binding context is another type.
    /// </summary>
    public ExtendedPageVM? CurrentPageVM => CurrentPage?.BindingContext as ExtendedPageVM;
    public object? CurrentView => CurrentPage;
    public int ViewsCount => NavigationStackHelper.Views(Navigation).Count();
    /// <summary>
    /// Follows CurrentView, so a lone modal page also counts.
    /// </summary>
    public bool HasAnyView => CurrentView is not null;

    /// <summary>
    /// Quits the whole application rather than closing the current page.
    /// </summary>
    public void Close(Action<IPageVMBundle>? inflateBundle = null)
        => Application.Current.Quit();

    private IBindablePage? FindPage<T>(string? vmTag) where T : ExtendedPageVM
    {
        var views = AllViews;
        if (views is null)
            return null;

        // Returns the first match in Views order, where modal pages come before the regular stack.
        return views.FirstOrDefault(p => Check<T>(p as Page, vmTag));
    }

    public object? FindView<T>(string vmTag = null) where T : ExtendedPageVM, new()
        => FindPage<T>(vmTag);

    private bool Check<T>(Page page, string vmTag) where T : ExtendedPageVM
    {
        var vm = page.BindingContext as T;

        // A null or blank tag matches any view model of type T; otherwise Tag must be equal to it.
        if (vmTag.IsNullOrWhiteSpace())
            return vm is not null;

        return vm is not null && vm.Tag == vmTag;
    }

    public void GoBack(Action<IPageVMBundle>? inflateBundle = null, bool animated = true)
    {
        var navigation = Navigation;
        var bundle = BundleHelper.CreateBundle(inflateBundle, animated);
        // The bundle is built before navigating but handed over only after the pop finishes, and
        // only when inflateBundle was given.
        NavigationStackHelper.GoBackAsync(navigation, animated).OnCompletedOnUI(() =>
        {
            if (inflateBundle is not null)
               NavigationStackHelper.Current(navigation)?.GetViewModel()?.ReturnArguments(bundle);
        });
    }

    public void GoBackAndShowView<T>(bool addToBackStack, TransitionStyle transitionStyle = null, Action<IPageVMBundle>? inflateBundle = null, bool animated = true)
        where T : ExtendedPageVM, new()
    {
        var navigation = Navigation;
        // Captured before the push so the page being replaced can be removed once the new one is
        // on top.
        var previous = navigation.NavigationStack.LastOrDefault();
        var page = Helpers.MauiPageHelper.InstantiatePage<T>();
        if (page is not IBindablePage bindable)
            throw new Exception("Page is not IBindablePage");
        bindable.Bundle = BundleHelper.CreateBundle(inflateBundle, animated);
        // A page kept off the back stack is weak, so later Clean calls drop it once something is
        // pushed over it.
        bindable.IsWeakPage = !addToBackStack;
        navigation.PushAsync(page, animated).OnCompletedOnUI(() =>
        {
            // If the push did not land the page, the stack is left as it is.
            if (!navigation.NavigationStack.Contains(page))
                return;
            NavigationStackHelper.Remove(navigation, previous);
            NavigationStackHelper.Clean(navigation, page);
        });
    }

    public void GoBackTo<T>(string? vmTag = null, Action<IPageVMBundle>? inflateBundle = null, bool animated = true)
        where T : ExtendedPageVM
    {
        var navigation = Navigation;
        // Unlike GoBackToAndShowView, this search includes modal pages.
        var backPage = NavigationStackHelper.Views(navigation).OfType<IBindablePage>().FirstOrDefault(p => Check<T>(p as Page, vmTag));
        if (backPage is null)
            return;
        var bundle = BundleHelper.CreateBundle(inflateBundle, animated);
        // The bundle reaches backPage only when the helper reports the target is now current.
        NavigationStackHelper.GoBackToAsync(navigation, (Page)backPage, animated).OnCompletedOnUI(reached =>
        {
            if (!reached)
                return;
            if (inflateBundle is not null)
              backPage.ViewModel?.ReturnArguments(bundle);
        });
    }

    public void GoBackToAndShowView<BACK_TYPE, NEW_PAGE_TYPE>(bool addToBackStack, TransitionStyle transitionStyle = null, string vmTag = null, Action<IPageVMBundle>? inflateBundle = null, bool animated = true)
    where BACK_TYPE : ExtendedPageVM
    where NEW_PAGE_TYPE : ExtendedPageVM, new()
    {
        var navigation = Navigation;
        // Searches only the regular stack, bottom first, so the lowest matching page is chosen.
        var backPage = navigation.NavigationStack.FirstOrDefault(p => Check<BACK_TYPE>(p, vmTag));
        var page = Helpers.MauiPageHelper.InstantiatePage<NEW_PAGE_TYPE>();
        if (page is not IBindablePage bindable)
            throw new Exception("Page is not IBindablePage");
        bindable.Bundle = BundleHelper.CreateBundle(inflateBundle, animated);
        bindable.IsWeakPage = !addToBackStack;

        navigation.PushAsync(page, animated).OnCompletedOnUI(() =>
        {
            if (!navigation.NavigationStack.Contains(page))
                return;
            if (backPage is not null)
                foreach (var popPage in navigation.NavigationStack.SkipWhile(p => p != backPage).Skip(1).TakeWhile(p => p != page).ToArray())
                    NavigationStackHelper.Remove(navigation, popPage);

            NavigationStackHelper.Clean(navigation, page);
        });
    }

    public void GoBackToRoot(Action<IPageVMBundle>? inflateBundle = null, bool animated = true)
    {
        var navigation = Navigation;
        var bundle = BundleHelper.CreateBundle(inflateBundle, animated);
        NavigationStackHelper.GoBackToRootAsync(navigation, animated).OnCompletedOnUI(() =>
        {
            if (inflateBundle is not null)
                NavigationStackHelper.Current(navigation)?.GetViewModel()?.ReturnArguments(bundle);
        });
    }

    public void ShowView<T>(NavParams navParameters = NavParams.Default, TransitionStyle? transitionStyle = null, Action<IPageVMBundle>? inflateBundle = null, bool animated = true)
        where T : ExtendedPageVM, new()
    {
        var navigation = Navigation;
        var p = CurrentPage;
        // With EnterOnly and a current view model already of type T, arguments are passed to it
        // instead of pushing; a null bundle passes nothing.
        if (navParameters.HasFlag(NavParams.EnterOnly))
        {
            if (p?.GetViewModel() is T vm)
            {
                var bundle = BundleHelper.CreateBundle(inflateBundle, animated);
                if (bundle is not null)
                    vm.PassArguments(bundle);
                return;
            }
        }

        var page = Helpers.MauiPageHelper.InstantiatePage<T>();
        if (page is not IBindablePage bindable)
            throw new Exception("Page is not IBindablePage");
        // UseTrail keeps the new page in history; without it the page is weak.
        bindable.IsWeakPage = !navParameters.HasFlag(NavParams.UseTrail);
        bindable.Bundle = BundleHelper.CreateBundle(inflateBundle, animated);
        navigation.PushAsync(page, animated).OnCompletedOnUI(() =>
        {
            // RemoveTrail clears every other page in the stack; otherwise only weak ones go.
            if (navParameters.HasFlag(NavParams.RemoveTrail))
                NavigationStackHelper.Clean(navigation, page, true);
            else
                NavigationStackHelper.Clean(navigation, page);
        });
    }

    public void ShowViews(ShowInfo[] viewInfos, NavParams navParameters = NavParams.Default, TransitionStyle transitionStyle = null, bool animated = true)
    {
        var navigation = Navigation;
        if (viewInfos.IsNullOrEmpty())
            return;

        var pages = viewInfos.Select(info =>
        {
            // Every page is created up front, but only the last one is pushed.
            if (Helpers.MauiPageHelper.InstantiatePage(info.ViewModelType) is not IBindablePage p)
                throw new Exception("Page is not IBindablePage");
            p.IsWeakPage = !navParameters.HasFlag(NavParams.UseTrail);
            p.Bundle = BundleHelper.CreateBundle(info.InflateBundleAction, animated);
            return p;
        }).ToArray();

        var lastPage = pages.Last();

        navigation.PushAsync(lastPage as Page, animated).OnCompletedOnUI(() =>
        {
            if (!navigation.NavigationStack.Contains((Page)lastPage))
                return;
            if (navParameters.HasFlag(NavParams.RemoveTrail))
                NavigationStackHelper.Clean(navigation, (Page)lastPage, true);
            else
                NavigationStackHelper.Clean(navigation, (Page)lastPage);

            // Runs after Clean, so the inserted pages survive even when weak; inserting in reverse
            // leaves pages[0] lowest, for P0, P1, P2 putting P1 before P2, then P0 before P1.
            for (int i = pages.Length - 2; i >= 0; --i)
            {
                navigation.InsertPageBefore(pages[i] as Page, lastPage as Page);
                lastPage = pages[i];
            }
        });
    }
}

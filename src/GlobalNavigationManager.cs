/*
 * Implements navigation over the MainPage's INavigation, treating the modal stack followed by the
 * navigation stack as one ordered list of BindableContentPage views. Pages pushed without
 * SaveInBackStack or addToBackStack are marked IsWeakPage and removed by later navigations, either
 * before the move or after a push completes. Arguments travel as bundles: forward moves attach
 * them to the new page, while back moves hand them to the view model left on top through
 * ReturnArguments and then run the completion. Continuations run through OnCompletedOnUI once the
 * async push or pop finishes.
 */
using SolmeTix.Extended.Core;
using SolmeTix.MAUI;
using SolmeTix.SystemExtentions;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolmeTix.Extended.MAUI
{
    public class GlobalNavigationManager : IGlobalNavigationManager
    {
        /// <summary>
        /// Each member reads Application.Current.MainPage afresh, so replacing MainPage changes
        /// which stacks are managed.
        /// </summary>
        private Page Main => Microsoft.Maui.Controls.Application.Current.MainPage;

        private INavigation MainNavigation => Main?.Navigation;

        /// <summary>
        /// The top modal page wins; when the modal stack is empty, LastOrDefault gives null and the
        /// top of the navigation stack is used.
        /// </summary>
        private Page CurrentPage => MainNavigation?.ModalStack?.LastOrDefault() ?? MainNavigation?.NavigationStack?.LastOrDefault();

        /// <summary>
        /// Modal pages come first, then the navigation stack; the Cast throws if any page is not a
        /// BindableContentPage.
        /// </summary>
        private IEnumerable<BindableContentPage> AllViews => MainNavigation?.ModalStack?.Concat(MainNavigation?.NavigationStack)?.Cast<BindableContentPage>();


        /// <summary>
        /// This manager acts as its own current manager and reports no external manager.
        /// </summary>
        public INavigationManager CurrentManager => this;

        public INavigationManager ExternalManager => null;


        /// <summary>
        /// Throws when no page is present, because CurrentPage is dereferenced without a null
        /// check.
        /// </summary>
        public ExtendedPageVM CurrentPageVM => CurrentPage.BindingContext as ExtendedPageVM;
        public object CurrentView => CurrentPage;


        public int ViewsCount => AllViews.Count();

        /// <summary>
        /// False when both stacks are empty or there is no MainPage.
        /// </summary>
        public bool HasAnyView => CurrentView != null;

        /// <summary>
        /// Close quits the whole application rather than popping a page.
        /// </summary>
        public void Close(Action<IPageVMBundle> inflateBundle = null)
        {
            Microsoft.Maui.Controls.Application.Current.Quit();
        }

        private BindableContentPage FindPage<T>(string vmTag) where T : ExtendedPageVM =>
            AllViews?.FirstOrDefault(p => Check<T>(p, vmTag));

        public object FindView<T>(string vmTag = null) where T : ExtendedPageVM, new() => FindPage<T>(vmTag);

        /// <summary>
        /// A null or whitespace tag matches any page whose view model is a T; otherwise the view
        /// model's Tag must also be equal.
        /// </summary>
        private bool Check<T>(Page page, string vmTag) where T : ExtendedPageVM =>
            page.BindingContext is T vm && (vmTag.IsNullOrWhiteSpace() || vm.Tag == vmTag);

        /// <summary>
        /// AllViews is snapshotted with ToArray before removing, because RemovePage changes the
        /// stacks being enumerated.
        /// </summary>
        private void RemoveWeakPagesExceptThis(BindableContentPage page)
        {
            foreach (var p in AllViews.ToArray())
            {
                if (page != p && p.IsWeakPage)
                {
                    MainNavigation.RemovePage(p);
                }
            }
        }

        private void RemovePagesExceptThis(BindableContentPage page)
        {
            foreach (var p in AllViews.ToArray())
            {
                if (page != p)
                {
                    MainNavigation.RemovePage(p);
                }
            }
        }

        public void GoBack(Action<IPageVMBundle> inflateBundle = null, Action<ExtendedPageVM, IPageVMBundle> completion = null)
        {
            // Weak pages other than the current one are removed first, so the pop lands on the
            // nearest kept page.
            RemoveWeakPagesExceptThis(CurrentPage as BindableContentPage);

            var bundle = BundleHelper.CreateBundle(inflateBundle, completion);

            // After the pop, CurrentPage is the new top. ReturnArguments runs only when an inflate
            // action was given, but the completion runs whenever a bundle exists.
            MainNavigation.PopAsync().OnCompletedOnUI(page =>
            {
                var pageVM = CurrentPage?.GetViewModel();

                if (pageVM == null)
                    return;

                if (inflateBundle != null)
                    pageVM.ReturnArguments(bundle);

                bundle?.CallCompletionIfAvailable(pageVM);
            });
        }

        public void GoBackAndShowView<T>(bool addToBackStack, TransitionStyle transitionStyle = null, Action<IPageVMBundle> inflateBundle = null, Action<ExtendedPageVM, IPageVMBundle> completion = null)
            where T : ExtendedPageVM, new()
        {
            RemoveWeakPagesExceptThis(CurrentPage as BindableContentPage);

            // The current page is captured before the push, so the continuation removes it and not
            // the new top page.
            var currentPage = CurrentPage;
            var newPage = FormsPageHelper.InstantiatePage<T>();

            newPage.Bundle = BundleHelper.CreateBundle(inflateBundle, completion);
            newPage.IsWeakPage = !addToBackStack;

            MainNavigation.PushAsync(newPage).OnCompletedOnUI(() =>
            {
                MainNavigation.RemovePage(currentPage);
            });
        }

        public void GoBackTo<T>(string vmTag = null, Action<IPageVMBundle> inflateBundle = null, Action<ExtendedPageVM, IPageVMBundle> completion = null)
            where T : ExtendedPageVM
        {
            RemoveWeakPagesExceptThis(CurrentPage as BindableContentPage);

            var backPage = FindPage<T>(vmTag);

            // When no page matches, nothing more happens, although weak pages were already
            // removed.
            if (backPage == null)
                return;

            var bundle = BundleHelper.CreateBundle(inflateBundle, completion);
            // Pages above the target: for stack [A, B, C, D] with target B, this yields [C, D].
            var pagesToRemove = AllViews.SkipWhile(p => p != backPage).Skip(1).ToArray();

            // All but the top page are removed directly and the top one is popped, so a single pop
            // is shown. With [C, D], C is removed and D is popped.
            for (var i = 0; i < pagesToRemove.Length; i++)
            {
                if (i == pagesToRemove.Length - 1)
                {
                    MainNavigation.PopAsync().OnCompletedOnUI(() =>
                    {
                        var pageVM = CurrentPage?.GetViewModel();

                        if (pageVM == null)
                            return;

                        if (inflateBundle != null)
                            pageVM.ReturnArguments(bundle);

                        bundle?.CallCompletionIfAvailable(pageVM);
                    });
                }
                else
                {
                    MainNavigation.RemovePage(pagesToRemove[i]);
                }
            }
        }

        public void GoBackToAndShowView<BACK_TYPE, NEW_PAGE_TYPE>(bool addToBackStack, TransitionStyle transitionStyle = null, string vmTag = null, Action<IPageVMBundle> inflateBundle = null, Action<ExtendedPageVM, IPageVMBundle> completion = null)
            where BACK_TYPE : ExtendedPageVM
            where NEW_PAGE_TYPE : ExtendedPageVM, new()
        {
            // The back target is looked up before the push, so only pages present beforehand can
            // match.
            var backPage = FindPage<BACK_TYPE>(vmTag);
            var page = FormsPageHelper.InstantiatePage<NEW_PAGE_TYPE>();

            page.Bundle = BundleHelper.CreateBundle(inflateBundle, completion);
            page.IsWeakPage = !addToBackStack;

            MainNavigation.PushAsync(page).OnCompletedOnUI(() =>
            {
                if (backPage != null)
                {
                    // Pages strictly between the back target and the new page: with [A, B, C, D,
                    // N] and target B, C and D are removed.
                    var pagesToRemove = AllViews.SkipWhile(p => p != backPage).Skip(1).TakeWhile(p => p != page).ToArray();

                    foreach (var uselessPage in pagesToRemove)
                    {
                        MainNavigation.RemovePage(uselessPage);
                    }
                }

                // Weak pages other than the new one are cleared after the push.
                RemoveWeakPagesExceptThis(page);
            });
        }

        public void GoBackToRoot(Action<IPageVMBundle> inflateBundle = null, Action<ExtendedPageVM, IPageVMBundle> completion = null)
        {
            var bundle = BundleHelper.CreateBundle(inflateBundle, completion);

            // After popping to root, the root page's view model receives the bundle the same way
            // GoBack hands it over.
            MainNavigation.PopToRootAsync().OnCompletedOnUI(() =>
            {
                var pageVM = CurrentPage?.GetViewModel();

                if (pageVM == null)
                    return;

                if (inflateBundle != null)
                    pageVM.ReturnArguments(bundle);

                bundle?.CallCompletionIfAvailable(pageVM);
            });
        }

        public void ShowView<T>(NavParams navParameters = NavParams.Default, TransitionStyle transitionStyle = null, Action<IPageVMBundle> inflateBundle = null, Action<ExtendedPageVM, IPageVMBundle> completion = null)
            where T : ExtendedPageVM, new()
        {
            var page = CurrentPage;

            // If the top page already has a T view model, arguments go to it through PassArguments
            // and no page is pushed.
            if (navParameters.HasFlag(NavParams.PreventDuplications))
            {
                if (page.GetViewModel() is T vm)
                {
                    var bundle = BundleHelper.CreateBundle(inflateBundle, completion);

                    if (bundle != null)
                        vm.PassArguments(bundle);
                    bundle?.CallCompletionIfAvailable(vm);

                    return;
                }
            }

            var newPage = FormsPageHelper.InstantiatePage<T>();

            // Without SaveInBackStack the new page is weak and is dropped on a later navigation.
            newPage.IsWeakPage = !navParameters.HasFlag(NavParams.SaveInBackStack);
            newPage.Bundle = BundleHelper.CreateBundle(inflateBundle, completion);

            MainNavigation.PushAsync(newPage).OnCompletedOnUI(() =>
            {
                // OnlyOneInStack clears every other page after the push; otherwise only weak pages
                // are removed.
                if (navParameters.HasFlag(NavParams.OnlyOneInStack))
                {
                    RemovePagesExceptThis(newPage);
                }
                else
                {
                    RemoveWeakPagesExceptThis(newPage);
                }
            });
        }

        public void ShowViews(ShowInfo[] viewInfos, NavParams navParameters = NavParams.Default, TransitionStyle transitionStyle = null, Action<ExtendedPageVM, IPageVMBundle> completion = null)
        {
            RemoveWeakPagesExceptThis(CurrentPage as BindableContentPage);

            if (viewInfos.IsNullOrEmpty())
                return;

            // Every page is built up front, but only the last is pushed; the rest are inserted
            // beneath it afterwards.
            var pages = viewInfos.Select((info, index) =>
            {
                var page = FormsPageHelper.InstantiatePage(info.ViewModelType);

                page.IsWeakPage = !navParameters.HasFlag(NavParams.SaveInBackStack);
                // The completion goes with the last page, the one shown, as ShowView gives it to its page.
                page.Bundle = BundleHelper.CreateBundle(info.InflateBundleAction, index == viewInfos.Length - 1 ? completion : null);

                return page;
            }).ToArray();

            var lastPage = pages.Last();

            MainNavigation.PushAsync(lastPage).OnCompletedOnUI(() =>
            {
                if (navParameters.HasFlag(NavParams.OnlyOneInStack))
                {
                    RemovePagesExceptThis(lastPage);
                }
                else
                {
                    RemoveWeakPagesExceptThis(lastPage);
                }

                // Pages are inserted from last to first, each before the one inserted just before
                // it, so [P0, P1, P2] ends in the order P0, P1, P2 with P2 on top.
                for (var i = pages.Length - 2; i >= 0; i--)
                {
                    MainNavigation.InsertPageBefore(pages[i], lastPage);
                    lastPage = pages[i];
                }
            });
        }
    }
}

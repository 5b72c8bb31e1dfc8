/*
 * Implements navigation for a page extension on top of the MAUI INavigation of the attached page.
 * Pages are pushed, inserted and removed on that navigation, and the current page is taken from
 * the modal stack before the navigation stack. Pages flagged IsWeakPage are pruned around most
 * moves, so only pages meant for the back stack remain. Arguments travel in bundles: a new page
 * carries its bundle, while a page returned to gets it through ReturnArguments after the pop
 * completes, followed by the bundle's completion. NotificationShell wraps a TaskCompletionSource
 * as an INotification.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using System;
using SolmeTix;
using SolmeTix.Extended.Core;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SolmeTix.Extended.MAUI
{
	/// <summary>
	/// default back presenter for forms
	/// </summary>
	public class PageNavigationManagerExtention : PageExtention, INavigationManager
	{

		private Page Main => Microsoft.Maui.Controls.Application.Current.MainPage;
		private INavigation Navigation => Page?.Navigation;
		/// <summary>
		/// Modal pages sit above the navigation stack, so the top modal page wins; with none, the
		/// top of the navigation stack is used.
		/// </summary>
		private Page CurrentPage => Navigation?.ModalStack?.LastOrDefault() ?? Navigation?.NavigationStack?.LastOrDefault();
        /// <summary>
        /// Modal pages come first in this sequence, and the Cast requires every page on both stacks
        /// to be a BindableContentPage.
        /// </summary>
        private IEnumerable<BindableContentPage> AllViews => Navigation?.ModalStack?.Concat(Navigation?.NavigationStack).Cast<BindableContentPage>();
        
        public INavigationManager CurrentManager => this;
		public INavigationManager ExternalManager => null;

		/// <summary>
		/// Requires a current page, because CurrentPage is dereferenced without a null check.
		/// </summary>
		public ExtendedPageVM CurrentPageVM => CurrentPage.BindingContext as ExtendedPageVM;

        public object CurrentView => CurrentPage;

		public int ViewsCount => AllViews.Count();

		public bool HasAnyView => CurrentView != null;

		public void Close(Action<IPageVMBundle> inflateBundle = null)
		{
			// Quits the whole application rather than closing a single page.
			Microsoft.Maui.Controls.Application.Current.Quit();
		}

		private BindableContentPage FindPage<T>(string vmTag) where T : ExtendedPageVM
		{
			// The first match in modal-then-navigation order, or null.
			return AllViews?.FirstOrDefault(p => Check<T>(p, vmTag));
		}

		public object FindView<T>(string vmTag = null) where T : ExtendedPageVM, new()
		{
			return FindPage<T>(vmTag);
		}

		private bool Check<T>(Page page, string vmTag) where T : ExtendedPageVM
		{
			var vm = page.BindingContext as T;
			// A blank tag matches any page whose view model is a T; otherwise that view model's
			// Tag must also equal vmTag.
			return vmTag.IsNullOrWhiteSpace() ?
				   (vm != null) :
				   (vm != null) && vm.Tag == vmTag;
		}

		public void GoBack(Action<IPageVMBundle> inflateBundle = null, Action<ExtendedPageVM, IPageVMBundle> completion = null)
		{
			// Weak pages below the current one are dropped first, so the pop lands on the nearest
			// page kept for the back stack.
			RemoveWeakPagesExceptThis(CurrentPage as BindableContentPage);

            var bundle = BundleHelper.CreateBundle(inflateBundle, completion);

            // After the pop, the top page gets ReturnArguments only if inflateBundle was given,
            // while the completion runs whenever a bundle exists, such as when only a completion
            // was passed.
            Navigation.PopAsync().OnCompletedOnUI((page) =>
            {
                var vm = CurrentPage?.GetViewModel();
                if (vm == null) return;

                if (inflateBundle != null)
                {
                    vm.ReturnArguments(bundle);
                }
                bundle?.CallCompletionIfAvailable(vm);
            });
		}

		public void GoBackAndShowView<T>(bool addToBackStack, TransitionStyle transitionStyle = null, Action<IPageVMBundle> inflateBundle = null, Action<ExtendedPageVM, IPageVMBundle> completion = null) where T : ExtendedPageVM, new()
		{
			RemoveWeakPagesExceptThis(CurrentPage as BindableContentPage);

			// Captured before the push because CurrentPage points at the new page afterwards;
			// removing it once the push completes makes the new page take its place.
			var currentPage = CurrentPage;

			var page = FormsPageHelper.InstantiatePage<T>();
			page.Bundle = BundleHelper.CreateBundle(inflateBundle, completion);
			// A page not meant for the back stack is marked weak, so the next prune removes it.
			page.IsWeakPage = !addToBackStack;


            Navigation.PushAsync(page).OnCompletedOnUI(() => 
			{
				Navigation.RemovePage(currentPage);
			});
		}

		public void GoBackTo<T>(string vmTag = null, Action<IPageVMBundle> inflateBundle = null, Action<ExtendedPageVM, IPageVMBundle> completion = null) where T : ExtendedPageVM
		{
			RemoveWeakPagesExceptThis(CurrentPage as BindableContentPage);

			var backPage = FindPage<T>(vmTag);
			// With no matching page nothing else happens, though weak pages have already been
			// pruned.
			if (backPage == null) return;

			var bundle = BundleHelper.CreateBundle(inflateBundle, completion);

			// Pages listed after the target: for the stack A,B,C,D with target B this gives C,D,
			// so C is removed directly and D, the last, is popped with a transition, after which B
			// receives the bundle.
			var pages = AllViews
				.SkipWhile(p => p != backPage)
				.Skip(1)
				.ToArray();

			for (int i = 0; i < pages.Length; i++)
			{
				if (i == pages.Length - 1)
				{
					Navigation.PopAsync().OnCompletedOnUI(() =>
					{
                        var vm = CurrentPage?.GetViewModel();
                        if (vm == null) return;

                        if (inflateBundle != null)
                        {
                            vm.ReturnArguments(bundle);
                        }
                        bundle?.CallCompletionIfAvailable(vm);
                    });
				}
				else
				{
					Navigation.RemovePage(pages[i]);
				}
			}
		}

		public void GoBackToAndShowView<BACK_TYPE, NEW_PAGE_TYPE>(bool addToBackStack, TransitionStyle transitionStyle = null, string vmTag = null, 
			Action<IPageVMBundle> inflateBundle = null, Action<ExtendedPageVM, IPageVMBundle> completion = null)
			where BACK_TYPE : ExtendedPageVM where NEW_PAGE_TYPE : ExtendedPageVM, new()
		{
			// A missing target is allowed: the new page is still pushed and only weak pages are
			// pruned.
			var backPage = FindPage<BACK_TYPE>(vmTag);
			
			var page = FormsPageHelper.InstantiatePage<NEW_PAGE_TYPE>();
			page.Bundle = BundleHelper.CreateBundle(inflateBundle, completion);
			page.IsWeakPage = !addToBackStack;

			Navigation.PushAsync(page).OnCompletedOnUI(() =>
			{
				if (backPage != null)
				{
					// Removes the pages strictly between the target and the new page; for A,B,C,D
					// with new page E and target B, C and D are removed.
					var pages = AllViews
				  .SkipWhile(p => p != backPage).Skip(1).TakeWhile(p => p != page).ToArray();

					foreach (var p in pages)
					{
						Navigation.RemovePage(p);
					}
				}

				RemoveWeakPagesExceptThis(page);
			});
		}

		public void GoBackToRoot(Action<IPageVMBundle> inflateBundle = null, Action<ExtendedPageVM, IPageVMBundle> completion = null)
		{
			var bundle = BundleHelper.CreateBundle(inflateBundle, completion);

			// Only the root remains after this pop, and it receives the bundle the same way as in
			// GoBack.
			Navigation.PopToRootAsync().OnCompletedOnUI (() =>
			{
				var vm = CurrentPage?.GetViewModel();
				if (vm == null) return;

				if (inflateBundle != null)
				{
					vm.ReturnArguments(bundle);
				}
				bundle?.CallCompletionIfAvailable(vm);
			});
		}

		public void ShowView<T>(NavParams navParameters = NavParams.PushAndClearWeakStack, TransitionStyle transitionStyle = null, Action<IPageVMBundle> inflateBundle = null, Action<ExtendedPageVM, IPageVMBundle> completion = null) where T : ExtendedPageVM, new()
		{
			var currentPage = CurrentPage;

			// Without ShowExisting, a current page whose view model is already a T is reused: it
			// receives the bundle through PassArguments and its completion, and nothing is pushed.
			if (!navParameters.HasFlag(NavParams.ShowExisting))
			{
				if (currentPage.GetViewModel() is T vm)
				{
					var bundle = BundleHelper.CreateBundle(inflateBundle, completion);
					if (bundle != null)
					{
						vm.PassArguments(bundle);
					}
					bundle?.CallCompletionIfAvailable(vm);
					return;
				}
			}

			var page = FormsPageHelper.InstantiatePage<T>();
			// The new page is weak unless PushAndKeepStack is set.
			page.IsWeakPage = !navParameters.HasFlag(NavParams.PushAndKeepStack);
			page.Bundle = BundleHelper.CreateBundle(inflateBundle, completion);

			Navigation.PushAsync(page).OnCompletedOnUI(() => 
			{
                // PushAndClearStack removes every other page once the push finishes; otherwise
                // only the other weak pages go.
                if (navParameters.HasFlag(NavParams.PushAndClearStack))
				{
					RemovePagesExceptThis(page);
				}
				else
				{
					RemoveWeakPagesExceptThis(page);
				}
			});
		}

        public void ShowViews(ShowInfo[] viewInfos, NavParams navParameters = NavParams.PushAndClearWeakStack, TransitionStyle transitionStyle = null, Action<ExtendedPageVM, IPageVMBundle> completion = null)
		{
			RemoveWeakPagesExceptThis(CurrentPage as BindableContentPage);

            // Weak pages are pruned even when there is nothing to show.
            if (viewInfos.IsNullOrEmpty()) return;

            var pages = viewInfos.Select((info, index) => 
            {
                var page = FormsPageHelper.InstantiatePage(info.ViewModelType);
                page.IsWeakPage = !navParameters.HasFlag(NavParams.PushAndKeepStack);
                // Only the last page's bundle carries the completion; the others get just their
                // inflate action, and no bundle when it is null.
                page.Bundle = BundleHelper.CreateBundle(info.InflateBundleAction, index == viewInfos.Length - 1 ? completion : null);

                return page;
            }).ToArray();

			var lastPage = pages.Last();
			
			// Only the last page is pushed and animated, and it is cleaned up before the earlier
			// pages are inserted, so those survive the prune even when weak.
			Navigation.PushAsync(lastPage).OnCompletedOnUI(() =>
			{
				if (navParameters.HasFlag(NavParams.PushAndClearStack))
				{
					RemovePagesExceptThis(lastPage);
				}
				else
				{
					RemoveWeakPagesExceptThis(lastPage);
				}

				// Inserts in reverse beneath the previous insert: for P0,P1,P2, P1 goes below P2,
				// then P0 below P1, which leaves P0,P1,P2 with P2 on top.
				for (int i = pages.Length-2; i >= 0; i--)
				{
					Navigation.InsertPageBefore(pages[i], lastPage);
					lastPage = pages[i];
				}
			});
		}


		private void RemoveWeakPagesExceptThis(BindableContentPage page)
		{
            // The snapshot is needed because RemovePage changes the stacks being enumerated.
            foreach (var p in AllViews.ToArray())
			{
				if (page != p && p.IsWeakPage)
				{
					Navigation.RemovePage(p);
				}
			}
        }

		private void RemovePagesExceptThis(BindableContentPage page)
		{
			foreach (var p in AllViews.ToArray())
			{
				if (page != p)
				{
					Navigation.RemovePage(p);
				}
			}
		}

	}

    public class NotificationShell<T>: INotification<T>
    {
		/// <summary>
		/// Public so dialog code can complete it; the first TrySetResult, from the dialog or from
		/// Close, fixes the result and later calls have no effect.
		/// </summary>
		public readonly System.Threading.Tasks.TaskCompletionSource<T> Awaiter = new System.Threading.Tasks.TaskCompletionSource<T>();
        private readonly T _closeResult;

        public NotificationShell(T closeResult)
        {
            _closeResult = closeResult;
        }

        public Action CloseDelegate { get; set; }

        public void Close()
        {
            // Sets the result given at construction unless one is already set, then runs
            // CloseDelegate if present.
            Awaiter.TrySetResult(_closeResult);
            CloseDelegate?.Invoke();
        }

        public Task<T> WaitForResult()
        {
            return Awaiter.Task;
        }
    }
}

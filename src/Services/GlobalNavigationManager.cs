using System;
using System.Collections.Generic;
using System.Linq;
using SolmeTix.Extended.Core;
using SolmeTix.Extended.MAUI;
using SolmeTix.Extended.MAUI.Helpers;
using Microsoft.Maui.Controls;

namespace SolmeTix.Extended.MAUI.Services
{
	using SolmeTix.Extended.MAUI.Extentions.Navigation;

	/// <summary>
	/// Navigation is always driven through the current application's main page; no external manager
	/// is exposed, so ExternalManager is null and CurrentManager is this instance.
	/// </summary>
	public class GlobalNavigationManager : IGlobalNavigationManager
	{
		private Page Main => Application.Current?.MainPage;

		/// <summary>
		/// Throws if there is no current application or main page, since Capture is called on a
		/// null Main.
		/// </summary>
		private INavigation MainNavigation => Main.Capture();

		private Page CurrentPage => MainNavigation.Current();

		private IEnumerable<IBindablePage> AllViews => MainNavigation.Views().OfType<IBindablePage>();

		public INavigationManager CurrentManager => this;

		public INavigationManager ExternalManager => null;

		public ExtendedPageVM CurrentPageVM => CurrentPage?.BindingContext as ExtendedPageVM;

		public object CurrentView => CurrentPage;
		public int ViewsCount => MainNavigation.Views().Count();
		public bool HasAnyView => CurrentView != null;

		/// <summary>
		/// Closes the application.
		/// </summary>
		public void Close(Action<IPageVMBundle> inflateBundle = null)
			=> Application.Current.Quit();

		/// <summary>
		/// Returns the first page in navigation order whose binding context is a T matching the
		/// tag; with duplicates, later matches are ignored.
		/// </summary>
		private IBindablePage FindPage<T>(string vmTag) where T : ExtendedPageVM
		{
			var bindablePages = AllViews;
			if (bindablePages == null) return null;

			return bindablePages.FirstOrDefault(p => Check<T>(p as Page, vmTag));
		}

		public object FindView<T>(string vmTag = null) where T : ExtendedPageVM, new()
			=> FindPage<T>(vmTag);

		/// <summary>
		/// A null or whitespace tag matches any view model of type T; otherwise the tag must be
		/// equal too.
		/// </summary>
		private bool Check<T>(Page page, string vmTag)
			where T : ExtendedPageVM
		{
			T vm = page.BindingContext as T;
			if (vmTag.IsNullOrWhiteSpace())
				return vm != null;
			else
				return (vm != null && vm.Tag == vmTag);
		}

		public void GoBack(Action<IPageVMBundle> inflateBundle = null, bool animated = true)
		{
			var nav = MainNavigation;
			// The bundle is filled before the pop so the callback hands back the state captured at
			// call time.
			var bundle = BundleHelper.CreateBundle(inflateBundle, animated);
			nav.GoBackAsync(animated).OnCompletedOnUI(() =>
				{
					// With no inflate action there is nothing to return, so the page below is not
					// notified.
					if (inflateBundle == null) return;
					var vm = nav.Current()?.GetViewModel();
					vm?.ReturnArguments(bundle);
				});
		}


		/// <summary>
		/// Pushes first and removes the old top page only after the push completes, so the stack is
		/// never empty mid-transition.
		/// </summary>
		public void GoBackAndShowView<T>(bool addToBackStack, Core.TransitionStyle transitionStyle = null, Action<IPageVMBundle> inflateBundle = null, bool animated = true)
			where T : ExtendedPageVM, new()
		{
			var nav = MainNavigation;
			var current = nav.NavigationStack.LastOrDefault();
			var page = MauiPageHelper.InstantiatePage<T>() as IBindablePage;
			if (page == null)
				throw new Exception("Page is not IBindablePage");
			page.Bundle = BundleHelper.CreateBundle(inflateBundle, animated);
			page.IsWeakPage = !addToBackStack;
			nav.PushAsync(page as Page, animated).OnCompletedOnUI(() =>
			{
				// If the push did not land in the stack, nothing is removed, so the old page stays
				// reachable.
				if (!nav.NavigationStack.Contains(page as Page)) return;//тут проверка, добавилось ли наше новое окно в стек (иногда кидает ошибку о том, что нужна главная страница), если нет, то не удаляем
				nav.Remove(current);
				nav.Clean(page as Page);
			});
		}

		public void GoBackTo<T>(string vmTag = null, Action<IPageVMBundle> inflateBundle = null, bool animated = true)
			where T : ExtendedPageVM
		{
			var nav = MainNavigation;
			// If no page matches, this returns without navigating.
			var backPage = nav.Views().OfType<IBindablePage>().FirstOrDefault(p => Check<T>(p as Page, vmTag));
			if (backPage == null)
				return;
			var bundle = BundleHelper.CreateBundle(inflateBundle, animated);
			nav.GoBackToAsync(backPage as Page, animated).OnCompletedOnUI((reached) =>
				{
					// Arguments go only to the requested page and only when it was reached.
					if (!reached) return;
					if (inflateBundle == null) return;
					backPage.ViewModel?.ReturnArguments(bundle);
				});
		}

		/// <summary>
		/// Pages strictly between the matched back page and the new page are removed after the
		/// push; with no match, only Clean runs.
		/// </summary>
		public void GoBackToAndShowView<BACK_TYPE, NEW_PAGE_TYPE>(bool addToBackStack, Core.TransitionStyle transitionStyle = null, string vmTag = null, Action<IPageVMBundle> inflateBundle = null, bool animated = true)
			where BACK_TYPE : ExtendedPageVM
			where NEW_PAGE_TYPE : ExtendedPageVM, new()
		{
			var nav = MainNavigation;
			var backPage = nav.NavigationStack.FirstOrDefault(p => Check<BACK_TYPE>(p, vmTag));
			var page = MauiPageHelper.InstantiatePage<NEW_PAGE_TYPE>() as IBindablePage;
			if (page == null)
				throw new Exception("Page is not IBindablePage");
			page.Bundle = BundleHelper.CreateBundle(inflateBundle, animated);
			page.IsWeakPage = !addToBackStack;
			nav.PushAsync(page as Page, animated).OnCompletedOnUI(() =>
			{
				// If the push did not land in the stack, nothing is removed, so the old pages stay
				// reachable.
				if (!nav.NavigationStack.Contains(page as Page)) return;//тут проверка, добавилось ли наше новое окно в стек (иногда кидает ошибку о том, что нужна главная страница), если нет, то не удаляем
				if (backPage != null)
					foreach (var popPage in nav.NavigationStack.SkipWhile(p => p != backPage).Skip(1).TakeWhile(p => p != page).ToArray())
						nav.Remove(popPage);
				nav.Clean(page as Page);
			});
		}

		public void GoBackToRoot(Action<IPageVMBundle> inflateBundle = null, bool animated = true)
		{
			var nav = MainNavigation;
			var bundle = BundleHelper.CreateBundle(inflateBundle, animated);
			nav.GoBackToRootAsync(animated).OnCompletedOnUI(() =>
			{
				if (inflateBundle == null) return;
				var vm = nav.Current()?.GetViewModel();
				vm?.ReturnArguments(bundle);
			});			
		}

		/// <summary>
		/// Shows view.
		/// </summary>
		/// <typeparam name="T">The type of the view model.</typeparam>
		/// <param name="navParameters">The navigation stack parameters.</param>
		/// <param name="transitionStyle">The transition style.</param>
		/// <param name="inflateBundle">The arguments that would be passed to view model that provides them.</param>
		/// <param name="animated">if set to <c>true</c> the transition will be animated.</param>
		public void ShowView<T>(NavParams navParameters = NavParams.UseTrail, Core.TransitionStyle transitionStyle = null,
			Action<IPageVMBundle> inflateBundle = null, bool animated = true) where T : ExtendedPageVM, new()
		{
			var nav = MainNavigation;
			var currentView = nav.Current();
			// With EnterOnly, a current page already of type T gets the arguments instead of a
			// new page; a null bundle is not passed.
			if (navParameters.HasFlag(NavParams.EnterOnly))
			{
				var vm = currentView?.GetViewModel() as T;
				if (vm != null)
				{
					var bundle = BundleHelper.CreateBundle(inflateBundle, animated);
					if (bundle != null)
						vm.PassArguments(bundle);
					return;
				}
			}
			var page = MauiPageHelper.InstantiatePage<T>();
			var bindablePage = page as IBindablePage;
			if (bindablePage == null)
				throw new Exception("Page is not IBindablePage");
			// A page without UseTrail is marked weak.
			bindablePage.IsWeakPage = !navParameters.HasFlag(NavParams.UseTrail);
			bindablePage.Bundle = BundleHelper.CreateBundle(inflateBundle, animated);
			// Clean runs only after the push completes, so the new page is on the stack before
			// others go.
			nav.PushAsync(bindablePage as Page, animated).OnCompletedOnUI(() =>
				{
					if (navParameters.HasFlag(NavParams.RemoveTrail))
						nav.Clean(bindablePage as Page, clearBackStack: true);
					else
						nav.Clean(bindablePage as Page);
				});
		}

		/// <summary>
		/// Only the last page is pushed; the rest are inserted beneath it afterwards, so one
		/// transition shows several pages. An empty or null array does nothing.
		/// </summary>
		public void ShowViews(ShowInfo[] viewInfos, NavParams navParameters = NavParams.UseTrail, Core.TransitionStyle transitionStyle = null, bool animated = true)
		{
			var nav = MainNavigation;
			if (viewInfos.IsNullOrEmpty())
				return;
			var pages = viewInfos.Select(info =>
			{
				var page = MauiPageHelper.InstantiatePage(info.ViewModelType) as IBindablePage;
				if (page == null)
					throw new Exception("Page is not IBindablePage");
				page.IsWeakPage = !navParameters.HasFlag(NavParams.UseTrail);
				page.Bundle = BundleHelper.CreateBundle(info.InflateBundleAction, animated);
				return page;
			}).ToArray();
			var lastPage = pages.Last();
			nav.PushAsync(lastPage as Page, animated).OnCompletedOnUI(() =>
			{
				// If the push did not land in the stack, no cleaning or inserting is done.
				if (!nav.NavigationStack.Contains(lastPage as Page)) return;//тут проверка, добавилось ли наше новое окно в стек (иногда кидает ошибку о том, что нужна главная страница), если нет, то не удаляем
				if (navParameters.HasFlag(NavParams.RemoveTrail))
					nav.Clean(lastPage as Page, clearBackStack: true);
				else
					nav.Clean(lastPage as Page);
				// Walks backwards, inserting each page before the one above it, so the stack ends
				// in array order: for three pages, 0, 1, 2 with 2 on top.
				for (int i = pages.Length - 2; i >= 0; i--)
				{
					nav.InsertPageBefore(pages[i] as Page, lastPage as Page);
					lastPage = pages[i];
				}
			});
		}
	}
}

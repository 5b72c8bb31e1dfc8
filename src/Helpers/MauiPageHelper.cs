/*
 * Creates pages and views from registered compiled types, or, when the runtime-XAML switch allows,
 * by loading XAML text embedded in the running application's assembly. Typed overloads build the
 * page name as the view model name plus "Page", create the page, and record the view model type on
 * it through IBindablePage. XAML lookup tries XamlResourceId attributes first, then a name map,
 * then a scan of manifest resource names.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using SolmeTix.Extended.Core;
using SolmeTix.Trimming;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace SolmeTix.Extended.MAUI.Helpers
{
	public static class MauiPageHelper
	{
		/// <summary>
		/// Maps a page name to a manifest resource name; it is read only when no XamlResourceId
		/// attribute matches.
		/// </summary>
		private static readonly Dictionary<string, string> XamlResources = new Dictionary<string, string>();

		/// <summary>
		/// If the switch is unset the value is true; only an explicit false turns off the runtime
		/// XAML fallback, and the attribute lets the trimmer treat the value as a constant.
		/// </summary>
		[FeatureSwitchDefinition("SolmeTix.RuntimeXamlSupported")]
		private static bool RuntimeXamlSupported =>
			!System.AppContext.TryGetSwitch("SolmeTix.RuntimeXamlSupported", out var enabled) || enabled;

        [UnconditionalSuppressMessage("Trimming", "IL2026",
            Justification = "Runtime XAML fallback is removed by the package feature switch in trimmed applications; registered compiled views remain supported.")]
        public static ContentView InstantiateViewWithPrefix(string name, string prefix)
        {
			// The lookup key joins the parts with an underscore, so prefix "Cell" with name
			// "Order" looks up "Cell_Order".
			var type = PageHelper.FindAbstractViewType(prefix + "_" + name);
            Console.WriteLine("type: " + type?.FullName);
			if (type != null)
				return (ContentView)Activator.CreateInstance(type.Get())!;
			// Without a registered type, the XAML is loaded into a plain ContentView, not into a
			// derived view type.
			if (RuntimeXamlSupported)
				return new ContentView().LoadFromXaml(LoadXamlSourceByName(prefix + "_" + name));
			throw new InvalidOperationException(
				$"View '{prefix}_{name}' was not registered. Trimmed applications require compiled XAML with a registered view type.");
		}

		public static Page InstantiatePage(Type viewModelType)
		{
			// As in the generic overload, the page name is the view model name with a "Page" suffix.
			var bindablePage = InstantiatePage(PageHelper.GetPageViewModelName(viewModelType) + "Page") as IBindablePage;
			if (bindablePage == null)
				throw new Exception("Page is not IBindablePage");
			// The view model type is recorded on the page itself, because pages loaded from XAML
			// are plain BindableContentPage instances.
			bindablePage.ProvidedViewModelType = viewModelType;
			return bindablePage as Page;
		}

		public static Page InstantiatePage<T>()
			where T : ExtendedPageVM, new()
		{
			var bindablePage = InstantiatePage(PageHelper.GetPageViewModelName<T>() + "Page") as IBindablePage;
			if (bindablePage == null)
				throw new Exception("Page is not IBindablePage");
			bindablePage.ProvidedViewModelType = typeof (T);
			return bindablePage as Page;
		}

		[UnconditionalSuppressMessage("Trimming", "IL2026",
			Justification =
				"Runtime XAML fallback is removed by the package feature switch in trimmed applications; registered compiled pages remain supported.")]
		public static Page InstantiatePage(string name)
		{
			// Order of preference: registered compiled type, then XAML loaded into
			// BindableContentPage, then an exception when runtime XAML is switched off.
			var pageType = FindPageViewType(name);
			if (pageType != null)
				return (Page)Activator.CreateInstance(pageType.Get())!;
			if (RuntimeXamlSupported)
				return new BindableContentPage().LoadFromXaml(LoadXamlSourceByName(name));
			throw new InvalidOperationException($"Page '{name}' was not registered. Trimmed applications require compiled XAML with a registered page type.");
		}

		public static string LoadXamlSourceByName(string name)
		{
			// Only the assembly that defines the current Application type is searched, and
			// Application.Current must already exist.
			var assembly = Microsoft.Maui.Controls.Application.Current!.GetType().GetTypeInfo().Assembly;
			var likelyTargetName = String.Empty;
			var expectedFilename = name + ".xaml";
			// The first XamlResourceId whose path ends with "/" and the file name (or is the file name)
			// wins, so the same file name in different folders can clash.
			foreach (var nameAttribute in assembly.GetCustomAttributes<XamlResourceIdAttribute>())
			{
				// The leading "/" lets a bare path match too: Path "Main.xaml" becomes
				// "/Main.xaml" and matches, while "Views/MyMain.xaml" does not match "Main"
				// because a slash must come directly before the file name.
				if (("/" + nameAttribute.Path).EndsWith("/" + expectedFilename))
				{
					likelyTargetName = nameAttribute.ResourceId;
					break;
				}
			}

			if (String.IsNullOrEmpty(likelyTargetName))
			{
				// No XamlResourceId attribute matched the filename, so fall back to scanning
				// the manifest resource names directly. This handles cases where the XAML build
				// pipeline (e.g. source-generator-based XAML compilation) has not emitted
				// XamlResourceIdAttribute entries for every page resource.
				if (XamlResources.TryGetValue(name, out likelyTargetName))
				{
					// use the registered resource name
					var registeredXaml = ReadResourceAsXaml(assembly, likelyTargetName);
					if (registeredXaml != null) return registeredXaml;
				}
				foreach (var resource in assembly.GetManifestResourceNames())
				{
					// Resources are checked in manifest order, and the first matching resource
					// that reads successfully is returned.
					if (ResourceMatchesFilename(assembly, resource, expectedFilename))
					{
						var xaml = ReadResourceAsXaml(assembly, resource);
						if (xaml != null)
							return xaml;
					}
				}
			}
			else
			{
				// A null stream falls through to the exception below.
				using (Stream stream = assembly.GetManifestResourceStream(likelyTargetName))
				{
					if (stream != null)
					{
						using (var reader = new StreamReader(stream))
						{
							return reader.ReadToEnd();
						}
					}
				}
			}
			throw new Exception("There is no resource with name " + name + ".xaml");
		}

		private static bool ResourceMatchesFilename(Assembly assembly, string resource, string filename)
		{
			try
			{
				// The file name from the resource info is compared case-insensitively, so
				// "mainpage.xaml" matches "MainPage.xaml".
				var info = assembly.GetManifestResourceInfo(resource);
				if (!string.IsNullOrEmpty(info.FileName) &&
				    string.Compare(info.FileName, filename, StringComparison.OrdinalIgnoreCase) == 0)
					return true;
			}
			catch (PlatformNotSupportedException)
			{
				// .NET Android resource names are not always provider names.
			}

			// A dot must come before the suffix, so "App.Views.MainPage.xaml" matches
			// "MainPage.xaml" but "App.Views.XMainPage.xaml" does not.
			return resource.EndsWith("." + filename, StringComparison.OrdinalIgnoreCase) ||
				string.Compare(resource, filename, StringComparison.OrdinalIgnoreCase) == 0;
		}

		private static string ReadResourceAsXaml(Assembly assembly, string likelyTargetName)
		{
			using (Stream stream = assembly.GetManifestResourceStream(likelyTargetName))
			using (var reader = new StreamReader(stream))
			{
				return reader.ReadToEnd();
			}
		}

		public static Type FindPageViewType(string typeName)
		{
			return PageHelper.FindPageViewType(typeName);
		}

		/// <summary>
		/// The given page becomes the root of a new navigation stack.
		/// </summary>
		public static NavigationPage WrapInNavigation(this Page page)
		{
			return new Microsoft.Maui.Controls.NavigationPage(page);
		}
		
	}
}

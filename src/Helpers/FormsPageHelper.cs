/*
 * Creates list cells and pages from a view class found by name. When no class exists, it loads a
 * XAML file embedded in the application assembly into a plain instance. Resource lookup tries
 * XamlResourceId attributes first, then the name map, then a scan of every manifest resource, and
 * throws when nothing matches. The page overloads also record which view model type the page was
 * created for.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using SolmeTix.Extended.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace SolmeTix.Extended.MAUI.Helpers
{
    public static class FormsPageHelper
    {
        /// <summary>
        /// Maps a page name to a manifest resource id. It is only read here, before the full
        /// resource scan.
        /// </summary>
        private static readonly Dictionary<string, string> XamlResources = new Dictionary<string, string>();

        public static ViewCell InstantiateViewWithPrefix(string name, string prefix)
        {
            var viewType = PageHelper.FindAbstractViewType(name, prefix);
            if (viewType != null)
                return (ViewCell)Activator.CreateInstance(viewType);
            // This is the fallback when no class is found: for name "Item" and prefix "Order" it
            // loads "Order_Item.xaml" into a new ViewCell.
            return new ViewCell().LoadFromXaml(LoadXamlSourceByName(prefix + "_" + name));
        }

        public static BindableContentPage InstantiatePage(Type viewModelType)
        {
            // As in the generic overload, the page name is the view model name with a "Page" suffix.
            var page = InstantiatePage(PageHelper.GetPageViewModelName(viewModelType) + "Page");
            // Set after construction, so the page carries the view model type whether it came from
            // a class or from XAML.
            page.ProvidedViewModelType = viewModelType;
            return page;
        }

        public static BindableContentPage InstantiatePage<T>() where T : ExtendedPageVM, new()
        {
            var page = InstantiatePage(PageHelper.GetPageViewModelName<T>() + "Page");
            page.ProvidedViewModelType = typeof(T);
            return page;
        }

        public static BindableContentPage InstantiatePage(string name)
        {
            var pageType = FindPageViewType(name);
            if (pageType != null)
                return (BindableContentPage)Activator.CreateInstance(pageType);
            return new BindableContentPage().LoadFromXaml(LoadXamlSourceByName(name));
        }

        public static string LoadXamlSourceByName(string name)
        {
            // Resources are searched in the assembly of the running application's class, not in
            // this library.
            var assembly = Application.Current.GetType().GetTypeInfo().Assembly;

            string likelyTargetName = null;

            string targetPath = name + ".xaml";
            // Takes the first attribute whose path is the target or ends with "/" and the target, so
            // "MainPage.xaml" does not match "OtherMainPage.xaml".
            foreach (XamlResourceIdAttribute res in assembly.GetCustomAttributes<XamlResourceIdAttribute>())
            {
                if (("/" + res.Path).EndsWith("/" + targetPath))
                {
                    likelyTargetName = res.ResourceId;
                    break;
                }
            }

            // No attribute matched, so the name map is tried and then a full scan; the first
            // readable match wins.
            if (likelyTargetName.IsNullOrEmpty())
            {
                if (XamlResources.TryGetValue(name, out likelyTargetName))
                {
                    var result = ReadResourceAsXaml(assembly, likelyTargetName);
                    if (result != null)
                        return result;
                }

                foreach (var resource in assembly.GetManifestResourceNames())
                {
                    if (!ResourceMatchesFilename(assembly, resource, targetPath))
                        continue;

                    var xaml = ReadResourceAsXaml(assembly, resource);
                    if (xaml != null)
                        return xaml;
                }
            }
            else
            {
                // If the stream for the attribute's id is missing, control falls through to the
                // exception below instead of trying the scan.
                using (var stream = assembly.GetManifestResourceStream(likelyTargetName))
                    if (stream != null)
                        using (var reader = new StreamReader(stream))
                            return reader.ReadToEnd();
            }

            throw new Exception("There is no resource with name " + name + ".xaml");
        }

        private static bool ResourceMatchesFilename(Assembly assembly, string resource, string filename)
        {
            try
            {
                var info = assembly.GetManifestResourceInfo(resource);

                // The resource's file name is compared first. A platform that cannot report
                // resource info skips straight to the name checks.
                if (!string.IsNullOrEmpty(info.FileName) && string.Compare(info.FileName, filename, StringComparison.OrdinalIgnoreCase) == 0)
                    return true;
            }
            catch (PlatformNotSupportedException)
            {
            }

            // Manifest resource names prefix the file with its namespace and folders, so
            // "App.Views.MainPage.xaml" matches "MainPage.xaml", ignoring case.
            if (resource.EndsWith("." + filename, StringComparison.OrdinalIgnoreCase) ||
                string.Compare(resource, filename, StringComparison.OrdinalIgnoreCase) == 0)
                return true;

            return false;
        }

        private static string ReadResourceAsXaml(Assembly assembly, string likelyTargetName)
        {
            using (var stream = assembly.GetManifestResourceStream(likelyTargetName))
                using (var reader = new StreamReader(stream))
                    return reader.ReadToEnd();
        }

        public static Type FindPageViewType(string typeName)
        {
            // Passes no prefix, unlike the cell lookup.
            return PageHelper.FindPageViewType(typeName, null);
        }

        public static NavigationPage WrapInNavigation(this Page page)
        {
            return new NavigationPage(page);
        }
    }
}

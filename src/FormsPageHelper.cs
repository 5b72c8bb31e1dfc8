/*
 * Creates pages and list cells by name. When a matching compiled view type is found, it is
 * instantiated. Otherwise a plain ViewCell or BindableContentPage is filled by loading XAML text
 * from the application's assembly resources. XAML lookup tries XamlResourceId attributes first,
 * then a name-to-resource-id map, then a scan of every manifest resource name. The typed
 * InstantiatePage overloads derive a page name from the view model type and record that type on
 * the created page.
 */
using SolmeTix.Extended.Core;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace SolmeTix.Extended.MAUI
{
    public static class FormsPageHelper
    {
        /// <summary>
        /// Resource ids by layout name, consulted only after no XamlResourceId attribute matches.
        /// </summary>
        private static readonly Dictionary<string, string> XamlResources = new Dictionary<string, string>();

        public static ViewCell InstantiateViewWithPrefix(string name, string prefix)
        {
            var viewType = PageHelper.FindAbstractViewType(name, prefix);

            if (viewType != null)
                return (ViewCell)Activator.CreateInstance(viewType);

            // For name "Item" and prefix "Cell", the fallback loads the resource for file
            // "Cell_Item.xaml".
            return new ViewCell().LoadFromXaml(LoadXamlSourceByName(prefix + "_" + name));
        }

        public static BindableContentPage InstantiatePage(Type viewModelType)
        {
            var page = InstantiatePage(PageHelper.GetPageViewModelName(viewModelType));

            // The page is stamped with the requested view model type after creation, whichever
            // path built it.
            page.ProvidedViewModelType = viewModelType;

            return page;
        }

        public static BindableContentPage InstantiatePage<T>() where T : ExtendedPageVM, new()
        {
            var page = InstantiatePage(PageHelper.GetPageViewModelName<T>());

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
            // Resources are searched in the assembly of the running Application subclass, not in
            // this library's assembly.
            var assembly = Microsoft.Maui.Controls.Application.Current.GetType().GetTypeInfo().Assembly;
            string resourceId = null;
            var fileName = name + ".xaml";

            // The first attribute whose path is the file name, or ends with "/" and the file name, is
            // used, so two layouts sharing a file name in different folders resolve to whichever is
            // listed first.
            foreach (var attribute in assembly.GetCustomAttributes<XamlResourceIdAttribute>())
            {
                // Prefixing "/" turns path "Views/Main.xaml" into "/Views/Main.xaml", which ends
                // with "/Main.xaml" and matches. Path "OtherMain.xaml" does not match, because the
                // slash must come right before the file name.
                if (("/" + attribute.Path).EndsWith("/" + fileName))
                {
                    resourceId = attribute.ResourceId;
                    break;
                }
            }

            // No attribute matched, so the map is tried first, then a scan of the manifest
            // resource names.
            if (resourceId.IsNullOrEmpty())
            {
                if (XamlResources.TryGetValue(name, out resourceId))
                {
                    var xaml = ReadResourceAsXaml(assembly, resourceId);

                    if (xaml != null)
                        return xaml;
                }

                foreach (var resource in assembly.GetManifestResourceNames())
                {
                    if (ResourceMatchesFilename(assembly, resource, fileName))
                    {
                        var xaml = ReadResourceAsXaml(assembly, resource);

                        if (xaml != null)
                            return xaml;
                    }
                }
            }
            else
            {
                // When the attribute's resource id has no stream, control falls through to the
                // exception below without trying the other lookups.
                using (var stream = assembly.GetManifestResourceStream(resourceId))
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

            // Reached when every lookup fails; the message names the file without any folder.
            throw new Exception("There is no resource with name " + name + ".xaml");
        }

        private static bool ResourceMatchesFilename(Assembly assembly, string resource, string filename)
        {
            try
            {
                // GetManifestResourceInfo can throw PlatformNotSupportedException; that case is
                // swallowed and only the name test below decides.
                var info = assembly.GetManifestResourceInfo(resource);

                if (!string.IsNullOrEmpty(info.FileName) && string.Compare(info.FileName, filename, StringComparison.OrdinalIgnoreCase) == 0)
                    return true;
            }
            catch (PlatformNotSupportedException)
            {
            }

            // Embedded resource names are dotted, so "MyApp.Views.Main.xaml" matches "Main.xaml"
            // through the "." prefix; a name exactly equal to the file name also matches, ignoring
            // case.
            if (resource.EndsWith("." + filename, StringComparison.OrdinalIgnoreCase) || string.Compare(resource, filename, StringComparison.OrdinalIgnoreCase) == 0)
                return true;

            return false;
        }

        /// <summary>
        /// Reads the entire resource stream as text; StreamReader throws if the named resource has
        /// no stream.
        /// </summary>
        private static string ReadResourceAsXaml(Assembly assembly, string likelyTargetName)
        {
            using (var stream = assembly.GetManifestResourceStream(likelyTargetName))
            {
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Page view types are looked up with the "page" prefix.
        /// </summary>
        public static Type FindPageViewType(string typeName) => PageHelper.FindPageViewType(typeName, "page");

        /// <summary>
        /// Extension method that makes any page the root of a new NavigationPage.
        /// </summary>
        public static NavigationPage WrapInNavigation(this Page page) => new NavigationPage(page);
    }
}

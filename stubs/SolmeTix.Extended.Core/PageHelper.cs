// Stands in for the SolmeTix framework's page helper: bundles, and views found by convention.
// Written from the calls in src/.
using System.Reflection;
using SolmeTix.Trimming;

namespace SolmeTix.Extended.Core;

/// <summary>Marks the page types that PageHelper finds by name; derived pages inherit it.</summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class PageViewAttribute : Attribute
{
}

/// <summary>Pages of exactly this type are not bound to their view model by themselves.</summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class IgnoreBindingInjectAttribute : Attribute
{
}

public static class PageHelper
{
    public static IPageVMBundle CreateBundle() => new PageVMBundle();

    public static string GetPageViewModelName<T>() where T : ExtendedPageVM => GetPageViewModelName(typeof(T));

    /// <summary>The type name less its VM suffix.</summary>
    public static string GetPageViewModelName(Type viewModelType)
    {
        var name = viewModelType.Name;
        return name.EndsWith("VM", StringComparison.Ordinal) ? name[..^2] : name;
    }

    /// <summary>A page type of that name marked [PageView], or null.</summary>
    public static Type FindPageViewType(string typeName, string prefix = null) =>
        FindType(typeof(PageViewAttribute), prefix == null ? typeName : prefix + "_" + typeName);

    /// <summary>A view type of that name marked for reflection, or null.</summary>
    public static Type FindAbstractViewType(string name, string prefix = null) =>
        FindType(typeof(KeepForReflectionAttribute), prefix == null ? name : prefix + "_" + name);

    private static Type FindType(Type marker, string name)
    {
        foreach (var assembly in System.AppDomain.CurrentDomain.GetAssemblies())
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types;
            }
            var type = types.FirstOrDefault(t => t != null && t.Name == name && !t.IsAbstract && t.IsDefined(marker, true));
            if (type != null)
                return type;
        }
        return null;
    }
}

/*
 * Extension helpers that locate the INavigation a page belongs to, read its modal and regular
 * stacks, and perform back navigation that also drops pages flagged as weak. Capture is the entry
 * point for callers; GoBackAsync and GoBackToAsync end with Clean, so weak pages left under the
 * new top disappear. Remove never takes the top page, which keeps clean-up from changing the
 * visible page.
 */
using SolmeTix;

namespace SolmeTix.Extended.MAUI.Extentions.Navigation;

/// <summary>
/// Read/clean-up helpers over a page's own <see cref="INavigation"/> stack.
/// </summary>
internal static class NavigationStackHelper
{
    /// <summary>
    /// The navigation stack the page lives in. For a page inside a <see cref="NavigationPage"/> this is the
    /// stack of that <see cref="NavigationPage"/>; the page's own stack otherwise.
    /// </summary>
    internal static INavigation? Capture(this Page page)
    {
        // Walks up the parent chain, so the nearest enclosing NavigationPage wins even when the
        // page is nested several levels deep.
        for (var p = (Element?)page; p is not null; p = p.Parent)
            if (p is NavigationPage np)
                return np.Navigation;

        return page?.Navigation;
    }
    /// <summary>
    /// Modal pages come first, then the regular stack bottom to top, so the order is not a single
    /// top-to-bottom history.
    /// </summary>
    internal static IEnumerable<Page> Views(this INavigation? navigation) =>
        (navigation?.ModalStack ?? Array.Empty<Page>()).Concat(navigation?.NavigationStack ?? Array.Empty<Page>());

    /// <summary>
    /// Prefers the topmost modal page and falls back to the top of the regular stack; null when
    /// both are empty or navigation is null.
    /// </summary>
    internal static Page? Current(this INavigation? navigation) =>
        navigation?.ModalStack.LastOrDefault() ?? navigation?.NavigationStack.LastOrDefault();

    internal static void Remove(this INavigation navigation, Page? page)
    {
        var stack = navigation.NavigationStack;
        // Pages that are absent or on top are ignored.
        if (page is not null && stack.Contains(page) && page != stack.LastOrDefault())
            navigation.RemovePage(page);
    }

    internal static void Clean(this INavigation navigation, Page keep, bool clearBackStack = false)
    {
        // Does nothing when keep is not in the regular stack, for example when it was shown
        // modally.
        if (!navigation.NavigationStack.Contains(keep))
            return;

        // Iterates over a copy because Remove changes the stack.
        foreach (var page in navigation.NavigationStack.ToArray())
        {
            // Without clearBackStack, only weak pages are dropped; with it, every page except keep
            // is dropped.
            if (page == keep || (!clearBackStack && page is not IBindablePage { IsWeakPage: true }))
                continue;
            Remove(navigation, page);
        }
    }

    internal static async Task GoBackAsync(this INavigation navigation, bool animated)
    {
        if (navigation.ModalStack.Count > 0)
        {
            await navigation.PopModalAsync(animated);
            return;
        }

        // A single page is the root, so nothing further is popped.
        if (navigation.NavigationStack.Count <= 1) return;

        await navigation.PopAsync(animated);
        // Keeps popping while the new top is weak, but never the root. Example: stack A, B (weak),
        // C pops C, then B, leaving A.
        while (navigation.NavigationStack.Count > 1 && navigation.NavigationStack.Last() is IBindablePage { IsWeakPage: true })
            await navigation.PopAsync(animated);

        Clean(navigation, navigation.NavigationStack.LastOrDefault());
    }

    internal static async Task<bool> GoBackToAsync(this INavigation navigation, Page target, bool animated)
    {
        if (target is null || !Views(navigation).Contains(target)) return false;

        if (ReferenceEquals(Current(navigation), target)) return true;

        // Pops modals above the target; if a pop leaves the same modal in place, gives up with
        // false.
        while (navigation.ModalStack.Count > 0 && !ReferenceEquals(navigation.ModalStack.Last(), target))
        {
            var modal = navigation.ModalStack.Last();
            await navigation.PopModalAsync(animated);
            if (navigation.ModalStack.Contains(modal)) return false;
        }

        if (ReferenceEquals(navigation.ModalStack.LastOrDefault(), target)) return true;

        var nav = navigation.NavigationStack.ToArray();
        var targetIndex = Array.IndexOf(nav, target);
        if (targetIndex < 0) return false;

        var current = nav[^1];
        if (!ReferenceEquals(current, target))
        {
            // Pages strictly between target and current: for [A, T, X, Y, C] with targetIndex 1,
            // Skip(2).Take(5 - 1 - 2 = 2) gives X and Y.
            var intermediate = nav.Skip(targetIndex + 1).Take(nav.Length - targetIndex - 2).ToArray();

            try
            {
                // Removing the intermediates first lets a single pop of current land on the
                // target.
                foreach (var page in intermediate) Remove(navigation, page);
                await navigation.PopAsync(animated);
            }
            finally
            {
                // If current is still on top after the attempt, the removed pages are reinserted
                // in their old order, walking downward from current.
                if (ReferenceEquals(navigation.NavigationStack.LastOrDefault(), current))
                {
                    var anchor = current;
                    for (var i = intermediate.Length - 1; i >= 0; i--)
                    {
                        if (!navigation.NavigationStack.Contains(intermediate[i]))
                            navigation.InsertPageBefore(intermediate[i], anchor);
                        anchor = intermediate[i];
                    }
                }
            }
        }

        // Reports false unless the target really ended up as the current page.
        if (!ReferenceEquals(Current(navigation), target)) return false;

        Clean(navigation, target);
        return true;
    }

    internal static async Task GoBackToRootAsync(this INavigation navigation, bool animated)
    {
        while (navigation.ModalStack.Count > 0) await navigation.PopModalAsync(animated);
        await navigation.PopToRootAsync(animated);
    }
}

// Stands in for the SolmeTix framework's task, string and collection helpers. Written from the calls
// in src/.
namespace SolmeTix;

public static class TaskExtensionMethods
{
    /// <summary>The result of a notification that carries no value.</summary>
    public struct Void
    {
    }

    /// <summary>
    /// Runs the action on MAUI's UI dispatcher once the task ends; a task that has already ended runs
    /// it at once where no dispatch is required.
    /// </summary>
    public static void OnCompletedOnUI(this Task task, Action action)
    {
        var dispatcher = Dispatcher.GetForCurrentThread();
        if (task.IsCompleted && dispatcher?.IsDispatchRequired != true)
        {
            action();
            return;
        }
        task.ContinueWith(_ =>
        {
            if (dispatcher == null)
                action();
            else
                dispatcher.Dispatch(action);
        }, TaskScheduler.Default);
    }

    public static void OnCompletedOnUI<T>(this Task<T> task, Action<T> action) =>
        ((Task)task).OnCompletedOnUI(() => action(task.Result));
}

public static class StringExtensionMethods
{
    public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);

    public static bool IsNullOrWhiteSpace(this string value) => string.IsNullOrWhiteSpace(value);
}

public static class CollectionExtensionMethods
{
    public static bool IsNullOrEmpty<T>(this IEnumerable<T> items) => items == null || !items.Any();
}

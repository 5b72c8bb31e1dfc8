// Stands in for the services and navigation contracts of the SolmeTix framework's extended core.
// Written from the calls in src/ and the classes there that implement them.
namespace SolmeTix.Extended.Core;

[Flags]
public enum NavParams
{
    Default = 0,
    /// <summary>Reuse the page on top when its view model is already a T.</summary>
    EnterOnly = 1,
    /// <summary>Keep the new page in the back stack.</summary>
    UseTrail = 2,
    /// <summary>Drop every other page.</summary>
    RemoveTrail = 4,
}

public class TransitionStyle
{
}

public class ShowInfo
{
    public Type ViewModelType { get; set; }
    public Action<IPageVMBundle> InflateBundleAction { get; set; }
}

public interface INavigationManager
{
    INavigationManager CurrentManager { get; }
    INavigationManager ExternalManager { get; }
    ExtendedPageVM CurrentPageVM { get; }
    object CurrentView { get; }
    int ViewsCount { get; }
    bool HasAnyView { get; }

    void Close(Action<IPageVMBundle> inflateBundle = null);
    object FindView<T>(string vmTag = null) where T : ExtendedPageVM, new();
    void GoBack(Action<IPageVMBundle> inflateBundle = null, bool animated = true);
    void GoBackAndShowView<T>(bool addToBackStack, TransitionStyle transitionStyle = null, Action<IPageVMBundle> inflateBundle = null, bool animated = true)
        where T : ExtendedPageVM, new();
    void GoBackTo<T>(string vmTag = null, Action<IPageVMBundle> inflateBundle = null, bool animated = true)
        where T : ExtendedPageVM;
    void GoBackToAndShowView<BACK_TYPE, NEW_PAGE_TYPE>(bool addToBackStack, TransitionStyle transitionStyle = null, string vmTag = null, Action<IPageVMBundle> inflateBundle = null, bool animated = true)
        where BACK_TYPE : ExtendedPageVM
        where NEW_PAGE_TYPE : ExtendedPageVM, new();
    void GoBackToRoot(Action<IPageVMBundle> inflateBundle = null, bool animated = true);
    void ShowView<T>(NavParams navParameters = NavParams.Default, TransitionStyle transitionStyle = null, Action<IPageVMBundle> inflateBundle = null, bool animated = true)
        where T : ExtendedPageVM, new();
    void ShowViews(ShowInfo[] viewInfos, NavParams navParameters = NavParams.Default, TransitionStyle transitionStyle = null, bool animated = true);
}

public interface IGlobalNavigationManager : INavigationManager
{
}

public enum NotificationResult
{
    Shown,
    UserAccepted,
    UserCanceled,
}

public interface INotification<T>
{
    void Close();
    Task<T> WaitForResult();
}

public interface ISimpleInteractions
{
    INotification<NotificationResult> AskUser(string message, string title = null, string cancelButtonTitle = null, string acceptButtonTitle = null);
    INotification<bool?> ShowError(string message, string title = null, string acceptButtonTitle = null);
    INotification<TaskExtensionMethods.Void> ShowFastNotification(string message, string title = null);
    INotification<bool?> ShowWarning(string message, string title = null, string acceptButtonTitle = null);
}

public interface IApplicationView
{
}

public interface IApplicationManager
{
    IApplicationView Application { get; }
}

public interface IToastService
{
    void ShowSimpleNotification(string message);
}

public static class AppContext
{
    public static IGlobalNavigationManager NavigationManager => Resolve<IGlobalNavigationManager>();

    /// <summary>The app-wide service registered as T, or null when none is.</summary>
    public static T Resolve<T>() where T : class => Composition.Resolve<T>();
}

// Host stand-ins for the Android types that src/BindableAndroidApplication.cs and src/Resource.cs use.
// There is no Android here: these let the library's Android start run on plain .NET.
namespace Android.Runtime
{
    /// <summary>Stands in for Android's JNI handle ownership.</summary>
    public enum JniHandleOwnership
    {
    }
}

namespace Microsoft.Maui
{
    /// <summary>
    /// Stands in for MAUI's Android application. OnCreate builds the app's MauiApp and creates its
    /// Application from the services, as the host does when Android starts the process.
    /// </summary>
    public abstract class MauiApplication
    {
        protected MauiApplication(IntPtr handle, Android.Runtime.JniHandleOwnership ownership)
        {
        }

        public IServiceProvider Services { get; private set; }

        public IApplication Application { get; private set; }

        protected abstract MauiApp CreateMauiApp();

        public virtual void OnCreate()
        {
            Services = CreateMauiApp().Services;
            Application = Services.GetRequiredService<IApplication>();
        }
    }
}

namespace _Microsoft.Android.Resource.Designer
{
    /// <summary>Stands in for the Android resource designer class; the library has no resources.</summary>
    public class Resource
    {
    }
}

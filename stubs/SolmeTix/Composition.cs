// Stands in for the SolmeTix framework's composition: modules register app-wide services and the
// controllers that FrameBinder runs. Written from the calls in src/.

namespace SolmeTix;

public abstract class Module
{
    public abstract void RegisterServices(ICompositionBatch batch);
}

public interface ICompositionBatch
{
    /// <summary>An app-wide service: one instance per app start; a later registration of T wins.</summary>
    void Register<T>(Func<T> factory) where T : class;

    /// <summary>A controller created anew for every binding whose view and frame fit it.</summary>
    void RegisterController<TController>(Func<TController> factory) where TController : BindingController;
}

public class BootstrapperRunner
{
    /// <summary>Runs every module in order into the one composition of the running app.</summary>
    public void Run(Module[] modules)
    {
        foreach (var module in modules)
            module.RegisterServices(Composition.Batch);
    }
}

internal sealed class ControllerRegistration
{
    public Type ViewType, FrameType;
    public bool RunsBeforeAll;
    public Func<BindingController> Factory;
}

internal static class Composition
{
    private static readonly object Gate = new();
    private static readonly Dictionary<Type, Lazy<object>> Services = new();
    private static readonly List<(Type Type, ControllerRegistration Registration)> Controllers = new();

    public static readonly ICompositionBatch Batch = new CompositionBatch();

    public static T Resolve<T>() where T : class
    {
        lock (Gate)
            return Services.TryGetValue(typeof(T), out var service) ? (T)service.Value : null;
    }

    /// <summary>The registered controllers, [RunsBeforeAll] ones first, else in registration order.</summary>
    public static ControllerRegistration[] ControllerRegistrations()
    {
        lock (Gate)
            return Controllers.Select(c => c.Registration).OrderBy(r => r.RunsBeforeAll ? 0 : 1).ToArray();
    }

    private sealed class CompositionBatch : ICompositionBatch
    {
        public void Register<T>(Func<T> factory) where T : class
        {
            lock (Gate)
                Services[typeof(T)] = new Lazy<object>(() => factory());
        }

        public void RegisterController<TController>(Func<TController> factory) where TController : BindingController
        {
            var type = typeof(TController);
            var bound = type;
            while (!bound.IsGenericType || bound.GetGenericTypeDefinition() != typeof(BindingController<,>))
                bound = bound.BaseType;
            var registration = new ControllerRegistration
            {
                ViewType = bound.GetGenericArguments()[0],
                FrameType = bound.GetGenericArguments()[1],
                RunsBeforeAll = type.IsDefined(typeof(RunsBeforeAllAttribute), true),
                Factory = () => factory(),
            };
            lock (Gate)
            {
                // A controller type registered again replaces its earlier factory, in its place.
                var index = Controllers.FindIndex(c => c.Type == type);
                if (index < 0)
                    Controllers.Add((type, registration));
                else
                    Controllers[index] = (type, registration);
            }
        }
    }
}

// Stands in for the SolmeTix framework's binding: FrameBinder pairs a view with its frame and runs
// the registered controllers that fit the pair. Written from the calls in src/.
using System.ComponentModel;
using SolmeTix.Extended.Core;

namespace SolmeTix;

/// <summary>Controllers marked with it bind before the others.</summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class RunsBeforeAllAttribute : Attribute
{
}

public abstract class BindingController
{
    private readonly List<Action> _subscriptions = new();

    protected virtual bool CanBind => true;

    protected virtual void Bind()
    {
    }

    /// <summary>Ends the property subscriptions made while bound.</summary>
    protected virtual void Unbind()
    {
        foreach (var unsubscribe in _subscriptions)
            unsubscribe();
        _subscriptions.Clear();
    }

    internal abstract void SetPair(object view, object frame);

    internal bool TryBind(object view, object frame)
    {
        SetPair(view, frame);
        if (!CanBind)
            return false;
        Bind();
        return true;
    }

    internal void EndBinding() => Unbind();

    protected void Publish<T>(T message) => GlobalMessageBus.Publish(message);

    protected void SubscribeOnPropertyChanged(INotifyPropertyChanged source, string propertyName, Action action)
    {
        PropertyChangedEventHandler handler = (_, e) =>
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == propertyName)
                action();
        };
        source.PropertyChanged += handler;
        _subscriptions.Add(() => source.PropertyChanged -= handler);
    }
}

public abstract class BindingController<TView, TFrame> : BindingController
{
    protected TView View { get; private set; }
    protected TFrame Frame { get; private set; }

    internal override void SetPair(object view, object frame)
    {
        View = (TView)view;
        Frame = (TFrame)frame;
    }
}

/// <summary>
/// Attaches a B to the frame as its T, at bind or, when lazy, on the frame's first request for a T.
/// </summary>
public abstract class ExtendController<TView, T, B> : BindingController<TView, Frame>
    where T : class
    where B : T, IExtention, new()
{
    private readonly bool _isLazy;
    private Lazy<object> _extention;

    protected ExtendController(bool isLazy)
    {
        _isLazy = isLazy;
    }

    protected B Extention { get; private set; }

    protected abstract void OnExtended();

    protected override void Bind()
    {
        _extention = new Lazy<object>(() =>
        {
            Extention = new B();
            OnExtended();
            return Extention;
        });
        Frame.AttachExtention(typeof(T), _extention);
        if (!_isLazy)
            _ = _extention.Value;
    }

    protected override void Unbind()
    {
        Frame.DetachExtention(typeof(T), _extention);
        Extention?.CleanUp();
        Extention = default;
        base.Unbind();
    }
}

public static class FrameBinder
{
    private sealed record Binding(object Frame, List<BindingController> Controllers);

    private static readonly Dictionary<object, Binding> Bindings = new(ReferenceEqualityComparer.Instance);

    /// <summary>
    /// Records the pair, then binds every registered controller whose view and frame types fit it.
    /// A view bound before is unbound first.
    /// </summary>
    public static void Bind(object view, object frame)
    {
        Unbind(view);
        var binding = new Binding(frame, new List<BindingController>());
        lock (Bindings)
            Bindings[view] = binding;

        foreach (var registration in Composition.ControllerRegistrations())
        {
            if (!registration.ViewType.IsInstanceOfType(view) || !registration.FrameType.IsInstanceOfType(frame))
                continue;
            var controller = registration.Factory();
            if (controller.TryBind(view, frame))
                binding.Controllers.Add(controller);
        }
    }

    public static void Unbind(object view)
    {
        Binding binding;
        lock (Bindings)
        {
            if (!Bindings.Remove(view, out binding))
                return;
        }
        foreach (var controller in binding.Controllers)
            controller.EndBinding();
    }

    public static object GetBindedFrame(this object view)
    {
        lock (Bindings)
            return Bindings.TryGetValue(view, out var binding) ? binding.Frame : null;
    }

    public static object[] GetBindedViews(this IFrame frame)
    {
        lock (Bindings)
            return Bindings.Where(b => ReferenceEquals(b.Value.Frame, frame)).Select(b => b.Key).ToArray();
    }
}

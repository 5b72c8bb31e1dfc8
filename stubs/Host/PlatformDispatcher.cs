// Host stand-in for MAUI's platform dispatcher: MAUI on plain net10.0 has no platform, so a changed
// bound value throws until DispatcherProvider.SetCurrent gets a provider. Each thread that asks is its
// own UI thread; work dispatched to it from another thread goes to that thread's
// SynchronizationContext when it has one, else runs on the calling thread, one item at a time.
using Microsoft.Maui.Dispatching;

namespace Stubs;

public sealed class PlatformDispatcherProvider : IDispatcherProvider
{
    private readonly ThreadLocal<PlatformDispatcher> _dispatchers = new(() => new PlatformDispatcher());

    public IDispatcher GetForCurrentThread() => _dispatchers.Value;
}

public sealed class PlatformDispatcher : IDispatcher
{
    private readonly int _threadId = Environment.CurrentManagedThreadId;
    private readonly SynchronizationContext _context = SynchronizationContext.Current;
    private readonly object _gate = new();

    public bool IsDispatchRequired => Environment.CurrentManagedThreadId != _threadId;

    public bool Dispatch(Action action)
    {
        if (!IsDispatchRequired)
            action();
        else if (_context != null)
            _context.Post(_ => action(), null);
        else
            lock (_gate)
                action();
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => Dispatch(action), TaskScheduler.Default);
        return true;
    }

    public IDispatcherTimer CreateTimer() => new PlatformDispatcherTimer(this);

    private sealed class PlatformDispatcherTimer(PlatformDispatcher dispatcher) : IDispatcherTimer
    {
        private Timer _timer;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => _timer != null;
        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            _timer = new Timer(_ => dispatcher.Dispatch(OnTick), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }

        private void OnTick()
        {
            if (!IsRepeating)
                Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}

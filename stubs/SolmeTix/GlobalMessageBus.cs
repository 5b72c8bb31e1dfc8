// Stands in for the SolmeTix framework's global message bus. Written from the calls in src/.
namespace SolmeTix;

public interface ISubscribtionToken
{
}

public static class GlobalMessageBus
{
    private sealed record Subscription(Type MessageType, Action<object> Handler) : ISubscribtionToken;

    private static readonly List<Subscription> Subscriptions = new();

    public static ISubscribtionToken SubscribeOn<T>(Action<T> handler)
    {
        var subscription = new Subscription(typeof(T), message => handler((T)message));
        lock (Subscriptions)
            Subscriptions.Add(subscription);
        return subscription;
    }

    public static void Unsubscribe(ISubscribtionToken token)
    {
        lock (Subscriptions)
            Subscriptions.Remove((Subscription)token);
    }

    /// <summary>Hands the message to every subscriber of its type, on the calling thread.</summary>
    public static void Publish<T>(T message)
    {
        Subscription[] receivers;
        lock (Subscriptions)
            receivers = Subscriptions.Where(s => s.MessageType.IsInstanceOfType(message)).ToArray();
        foreach (var receiver in receivers)
            receiver.Handler(message);
    }
}

// Stand-in for Prism.Events (Prism.Core): event aggregator with payload-less and typed pub/sub events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Events
{
    public enum ThreadOption { PublisherThread, UIThread, BackgroundThread }

    public sealed class SubscriptionToken
    {
        internal SubscriptionToken(Delegate action) { Action = action; }
        internal Delegate Action { get; }
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var e))
                    _events[typeof(TEventType)] = e = new TEventType();
                return (TEventType)e;
            }
        }
    }

    public abstract class EventBase
    {
        private readonly List<SubscriptionToken> _subscriptions = new List<SubscriptionToken>();

        protected SubscriptionToken InternalSubscribe(Delegate action)
        {
            var token = new SubscriptionToken(action);
            // Subscribers are held strongly and stay alive until unsubscribed; Prism keeps only a
            // weak reference by default.
            lock (_subscriptions) _subscriptions.Add(token);
            return token;
        }

        protected void InternalUnsubscribe(Delegate action)
        {
            // Every matching subscription is removed here, where Prism removes only the first.
            lock (_subscriptions) _subscriptions.RemoveAll(s => Equals(s.Action, action));
        }

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions) _subscriptions.Remove(token);
        }

        public bool Contains(SubscriptionToken token)
        {
            lock (_subscriptions) return _subscriptions.Contains(token);
        }

        protected IEnumerable<T> Subscribers<T>() where T : Delegate
        {
            lock (_subscriptions) return _subscriptions.Select(s => s.Action).OfType<T>().ToArray();
        }
    }

    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action) => InternalSubscribe(action);
        /// <summary>
        /// The thread option is ignored and the action runs on the publisher's thread, unlike
        /// Prism, which can post it to the UI thread or the thread pool.
        /// </summary>
        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption) => InternalSubscribe(action);
        public void Unsubscribe(Action action) => InternalUnsubscribe(action);
        public void Publish() { foreach (var a in Subscribers<Action>()) a(); }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action) => InternalSubscribe(action);
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption) => InternalSubscribe(action);
        public void Unsubscribe(Action<TPayload> action) => InternalUnsubscribe(action);
        public void Publish(TPayload payload) { foreach (var a in Subscribers<Action<TPayload>>()) a(payload); }
    }
}

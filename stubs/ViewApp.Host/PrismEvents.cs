// Stand-in for the event aggregator library (Prism.Events): events are created once per type and
// deliver each publish to their subscribers.
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (this.events)
            {
                if (!this.events.TryGetValue(typeof(TEventType), out EventBase existing))
                {
                    existing = new TEventType();
                    this.events.Add(typeof(TEventType), existing);
                }

                return (TEventType)existing;
            }
        }
    }

    public abstract class EventBase
    {
        private readonly List<Delegate> subscriptions = new List<Delegate>();

        protected void AddSubscription(Delegate action)
        {
            lock (this.subscriptions)
            {
                this.subscriptions.Add(action);
            }
        }

        protected Delegate[] GetSubscriptions()
        {
            lock (this.subscriptions)
            {
                return this.subscriptions.ToArray();
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        /// <summary>
        /// This stub returns nothing and holds the action by a strong reference, with no way to
        /// unsubscribe. Prism's Subscribe returns a SubscriptionToken and by default keeps only a
        /// weak reference to the action.
        /// </summary>
        public void Subscribe(Action action) => this.AddSubscription(action);

        public void Publish()
        {
            foreach (Action action in this.GetSubscriptions())
            {
                action();
            }
        }
    }
}

// Stand-in for MvvmCross (not served here): MvvmCross.Plugin (plugin manager), MvvmCross.Plugin.Messenger
// (weak, exact-type publish/subscribe), MvvmCross.Plugin.FieldBinding (INC<T>/NC<T>) and
// MvvmCross.Plugin.MethodBinding (the plugin marker; method binding itself is done by the Forms binding engine).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MvvmCross.Base;

namespace MvvmCross.Plugin
{
    public interface IMvxPlugin
    {
        void Load();
    }

    public interface IMvxPluginManager
    {
        void EnsurePluginLoaded<TPlugin>() where TPlugin : IMvxPlugin, new();
    }

    // Each plugin type is loaded once.
    public class MvxPluginManager : IMvxPluginManager
    {
        private readonly object gate = new object();
        private readonly HashSet<Type> loaded = new HashSet<Type>();

        public void EnsurePluginLoaded<TPlugin>() where TPlugin : IMvxPlugin, new()
        {
            lock (gate)
            {
                if (loaded.Contains(typeof(TPlugin)))
                {
                    return;
                }
                new TPlugin().Load();
                loaded.Add(typeof(TPlugin));
            }
        }
    }
}

namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; private set; }
    }

    // Keeps its subscription's delegate alive: the hub holds it only weakly, so the subscription lasts as long
    // as the token is reachable.
    public sealed class MvxSubscriptionToken
    {
        internal MvxSubscriptionToken(Type messageType, Delegate deliveryAction)
        {
            MessageType = messageType;
            DeliveryAction = deliveryAction;
        }

        public Guid Id { get; } = Guid.NewGuid();

        internal Type MessageType { get; }

        internal Delegate DeliveryAction { get; }
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
        void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionId) where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    // Delivery goes to subscribers of the exact message type (the static type, or the runtime type when that is
    // MvxMessage), synchronously on the publishing thread, in subscription order, over a snapshot taken at
    // Publish (a subscription removed meanwhile is skipped). A handler's exception reaches the publisher.
    public class MvxMessengerHub : IMvxMessenger
    {
        private readonly object gate = new object();
        private readonly Dictionary<Type, List<Subscription>> subscriptions = new Dictionary<Type, List<Subscription>>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
        {
            if (deliveryAction == null)
            {
                throw new ArgumentNullException(nameof(deliveryAction));
            }
            var token = new MvxSubscriptionToken(typeof(TMessage), deliveryAction);
            lock (gate)
            {
                if (!subscriptions.TryGetValue(typeof(TMessage), out var list))
                {
                    list = new List<Subscription>();
                    subscriptions.Add(typeof(TMessage), list);
                }
                list.RemoveAll(s => !s.IsAlive);
                list.Add(new Subscription(token.Id, deliveryAction));
            }
            return token;
        }

        public void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionId) where TMessage : MvxMessage
        {
            if (subscriptionId == null)
            {
                return;
            }
            lock (gate)
            {
                if (!subscriptions.TryGetValue(subscriptionId.MessageType, out var list))
                {
                    return;
                }
                foreach (var subscription in list.Where(s => s.Id == subscriptionId.Id))
                {
                    subscription.Removed = true;
                }
                list.RemoveAll(s => s.Removed || !s.IsAlive);
            }
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }
            var messageType = typeof(TMessage) == typeof(MvxMessage) ? message.GetType() : typeof(TMessage);
            List<Subscription> snapshot;
            lock (gate)
            {
                if (!subscriptions.TryGetValue(messageType, out var list))
                {
                    return;
                }
                list.RemoveAll(s => !s.IsAlive);
                snapshot = list.ToList();
            }
            foreach (var subscription in snapshot)
            {
                if (subscription.Removed)
                {
                    continue;
                }
                var action = subscription.Action;
                if (action is Action<TMessage> typed)
                {
                    typed(message);
                }
                else if (action != null)
                {
                    try
                    {
                        action.DynamicInvoke(message);
                    }
                    catch (System.Reflection.TargetInvocationException e) when (e.InnerException != null)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
            }
        }

        private sealed class Subscription
        {
            private readonly WeakReference<Delegate> action;

            public Subscription(Guid id, Delegate action)
            {
                Id = id;
                this.action = new WeakReference<Delegate>(action);
            }

            public Guid Id { get; }

            public volatile bool Removed;

            public Delegate Action => action.TryGetTarget(out var target) ? target : null;

            public bool IsAlive => action.TryGetTarget(out _);
        }
    }
}

namespace MvvmCross.Plugin.FieldBinding
{
    public interface INotifyChange
    {
        event EventHandler Changed;
        object Value { get; set; }
    }

    public interface INotifyChange<T> : INotifyChange
    {
        new T Value { get; set; }
    }

    public interface INC<T> : INotifyChange<T>
    {
    }

    // Every set raises Changed, equal value or not, on the UI thread (inline when already there); a handler's
    // exception is logged.
    public class NC<T> : INC<T>
    {
        private T value;

        public NC()
        {
        }

        public NC(T value)
        {
            this.value = value;
        }

        public event EventHandler Changed;

        public T Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
                MvxMainThread.Run(() => MvxMainThread.InvokeEach(Changed, this, EventArgs.Empty, "Changed handler failed"), "Changed");
            }
        }

        object INotifyChange.Value
        {
            get
            {
                return Value;
            }
            set
            {
                Value = MvxParameterConverter.Convert<T>(value);
            }
        }
    }

    public class Plugin : IMvxPlugin
    {
        // INC<T> fields need nothing loaded: the Forms binding engine reads them directly.
        public void Load()
        {
        }
    }
}

namespace MvvmCross.Plugin.MethodBinding
{
    public class Plugin : IMvxPlugin
    {
        // Binding to methods is done by the Forms binding engine; nothing to load here.
        public void Load()
        {
        }
    }
}

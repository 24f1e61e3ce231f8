// Stand-in for MvvmCross.Forms (not served here): one live binding from a source expression to a named target on
// an object (Bi.nd clauses and fluent bindings). Targets, in order: a BindableProperty `{Name}Property` (default
// two-way), a writable CLR property (two-way when a `{Name}Changed` event or INotifyPropertyChanged reports changes),
// a public event (raising it executes the bound command with null).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace MvvmCross.Forms.Bindings
{
    /// <summary>
    /// Only three modes here; MvvmCross's MvxBindingMode also has OneTime and OneWayToSource, which
    /// no binding made by this stub can express.
    /// </summary>
    internal enum MvxBindMode
    {
        Default,
        OneWay,
        TwoWay
    }

    internal sealed class MvxBinding : IDisposable
    {
        private readonly object target;
        private readonly string targetName;
        private readonly MvxNode source;
        private readonly BindableProperty bindableProperty;
        private readonly PropertyInfo clrProperty;
        private readonly EventInfo targetEvent;
        private readonly Type targetType;
        private readonly List<IDisposable> sourceSubscriptions = new List<IDisposable>();
        private readonly List<IDisposable> targetSubscriptions = new List<IDisposable>();
        private object context;
        private ICommand eventCommand;
        private bool pushing;
        private bool writing;
        private bool changedWhileWriting;
        private bool disposed;

        private MvxBinding(object target, string targetName, MvxNode source, BindableProperty bindableProperty,
            PropertyInfo clrProperty, EventInfo targetEvent)
        {
            this.target = target;
            this.targetName = targetName;
            this.source = source;
            this.bindableProperty = bindableProperty;
            this.clrProperty = clrProperty;
            this.targetEvent = targetEvent;
            targetType = bindableProperty?.ReturnType ?? clrProperty?.PropertyType ?? typeof(ICommand);
        }

        public object Target => target;

        public string TargetName => targetName;

        // Null (with a warning) when the target has no bindable property, writable property or event of that name.
        public static MvxBinding Create(object target, string targetName, MvxNode source, MvxBindMode mode)
        {
            var type = target.GetType();
            var field = type.GetField(targetName + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            var bindable = target is BindableObject ? field?.GetValue(null) as BindableProperty : null;
            var clr = MvxMembers.Find(type, targetName) as PropertyInfo;
            MvxBinding binding;
            // Default acts as TwoWay here, since any mode but OneWay watches the target and writes
            // its changes back, while in MvvmCross each target binding supplies its own
            // DefaultMode.
            if (bindable != null && !bindable.IsReadOnly)
            {
                binding = new MvxBinding(target, targetName, source, bindable, clr, null);
                if (mode != MvxBindMode.OneWay)
                {
                    binding.WatchPropertyChanged();
                }
            }
            else if (clr != null && clr.GetSetMethod() != null)
            {
                binding = new MvxBinding(target, targetName, source, null, clr, null);
                if (mode != MvxBindMode.OneWay)
                {
                    var changed = type.GetEvent(targetName + "Changed");
                    if (changed != null)
                    {
                        binding.targetSubscriptions.Add(binding.Handle(changed, nameof(OnTargetChanged)));
                    }
                    else
                    {
                        binding.WatchPropertyChanged();
                    }
                }
            }
            else if (type.GetEvent(targetName) is EventInfo targetEvent)
            {
                binding = new MvxBinding(target, targetName, source, null, null, targetEvent);
                binding.targetSubscriptions.Add(binding.Handle(targetEvent, nameof(OnTargetEvent)));
            }
            else
            {
                MvxFormsLog.Warn("Binding target '" + targetName + "' not found on " + type.FullName + "; skipped");
                return null;
            }
            return binding;
        }

        // Re-targets the binding to a new source context and pushes the value into the target.
        public void SetContext(object newContext)
        {
            context = newContext;
            Refresh();
        }

        public void Dispose()
        {
            disposed = true;
            DisposeAll(sourceSubscriptions);
            DisposeAll(targetSubscriptions);
        }

        private static void DisposeAll(List<IDisposable> subscriptions)
        {
            foreach (var subscription in subscriptions)
            {
                subscription.Dispose();
            }
            subscriptions.Clear();
        }

        private void OnSourceChanged()
        {
            if (writing)
            {
                changedWhileWriting = true;
            }
            else if (!disposed)
            {
                MvxFormsUiThread.Run(Refresh, "Updating binding target " + targetName);
            }
        }

        private void Refresh()
        {
            if (disposed)
            {
                return;
            }
            DisposeAll(sourceSubscriptions);
            object value;
            try
            {
                value = MvxBindingEvaluator.Evaluate(source, context, targetType, sourceSubscriptions, OnSourceChanged);
            }
            catch (Exception e)
            {
                MvxFormsLog.Error("Evaluating binding source for " + targetName, e);
                value = MvxBindingEvaluator.Unset;
            }

            if (targetEvent != null)
            {
                eventCommand = value as ICommand;
                return;
            }

            pushing = true;
            try
            {
                var converted = MvxBindingEvaluator.ToType(value, targetType, clrProperty);
                if (bindableProperty != null)
                {
                    ((BindableObject)target).SetValue(bindableProperty, converted);
                }
                else if (!Equals(clrProperty.GetValue(target), converted))
                {
                    clrProperty.SetValue(target, converted);
                }
            }
            catch (Exception e)
            {
                MvxFormsLog.Error("Setting binding target " + target.GetType().Name + "." + targetName, e);
            }
            finally
            {
                pushing = false;
            }
        }

        // Two-way: a change the control makes is written back through the source path (after ConvertBack).
        private void OnTargetChanged()
        {
            if (pushing || disposed)
            {
                return;
            }
            var node = source;
            var value = bindableProperty != null ? ((BindableObject)target).GetValue(bindableProperty) : clrProperty.GetValue(target);
            if (node is MvxOptionsNode options)
            {
                var converter = options.Converter == null ? null : MvxValueConverterRegistry.Find(options.Converter);
                if (converter != null)
                {
                    value = converter.ConvertBack(value, typeof(object), options.ConverterParameter, CultureInfo.CurrentUICulture);
                    if (value == MvxBindingEvaluator.Unset)
                    {
                        return;
                    }
                }
                node = options.Inner;
            }
            if (!(node is MvxPathNode path))
            {
                return;
            }
            writing = true;
            changedWhileWriting = false;
            try
            {
                MvxBindingEvaluator.WritePath(path.Steps, context, value);
            }
            catch (Exception e)
            {
                MvxFormsLog.Error("Writing back binding " + targetName, e);
            }
            finally
            {
                writing = false;
            }
            // The source may have answered the write at once with another value (a handler setting it back).
            if (changedWhileWriting)
            {
                Refresh();
            }
        }

        private void OnTargetEvent()
        {
            var command = eventCommand;
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }
        }

        private void WatchPropertyChanged()
        {
            if (target is INotifyPropertyChanged notifier)
            {
                var name = bindableProperty?.PropertyName ?? targetName;
                targetSubscriptions.Add(new MvxPropertyChangedSubscription(notifier, name, OnTargetChanged));
            }
        }

        // Subscribes a handler of the event's own delegate type that calls the named parameterless method.
        private IDisposable Handle(EventInfo eventInfo, string methodName)
        {
            var parameters = eventInfo.EventHandlerType.GetMethod("Invoke").GetParameters()
                .Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            var call = Expression.Call(Expression.Constant(this),
                typeof(MvxBinding).GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance));
            var handler = Expression.Lambda(eventInfo.EventHandlerType, call, parameters).Compile();
            eventInfo.AddEventHandler(target, handler);
            return new MvxDisposable(() => eventInfo.RemoveEventHandler(target, handler));
        }

        private sealed class MvxDisposable : IDisposable
        {
            private Action dispose;

            public MvxDisposable(Action dispose)
            {
                this.dispose = dispose;
            }

            public void Dispose()
            {
                dispose?.Invoke();
                dispose = null;
            }
        }
    }
}

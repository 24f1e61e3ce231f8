// Stand-in for MvvmCross.Forms (not served here): the evaluator of the Bi.nd binding language (STUBS.md §2.11):
// source paths over properties (re-read on PropertyChanged), INotifyChange fields (.Value, followed on Changed) and
// methods (method binding), the built-in functions and operators, converters by name, and the conversion of
// values into a target's type.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Input;
using MvvmCross.Binding;
using MvvmCross.Plugin.FieldBinding;

namespace MvvmCross.Forms.Bindings
{
    internal static class MvxBindingEvaluator
    {
        public static object Unset => MvxBindingConstant.UnsetValue;

        // subscriptions == null: evaluate only; else every source read is followed and reported through onChange.
        public static object Evaluate(MvxNode node, object context, Type targetType, List<IDisposable> subscriptions, Action onChange)
        {
            switch (node)
            {
                case MvxLiteralNode literal:
                    return literal.Value;
                case MvxPathNode path:
                    return ReadPath(path.Steps, context, subscriptions, onChange);
                case MvxNotNode not:
                    var operand = Evaluate(not.Operand, context, typeof(object), subscriptions, onChange);
                    return operand == Unset ? Unset : !IsTrue(operand);
                case MvxOperatorNode op:
                    var left = Normalize(Evaluate(op.Left, context, typeof(object), subscriptions, onChange));
                    var right = Normalize(Evaluate(op.Right, context, typeof(object), subscriptions, onChange));
                    if (left == Unset || right == Unset)
                    {
                        return Unset;
                    }
                    // Only == and != are told apart here; every other operator node falls through
                    // to Add, so an operator such as -, *, >, && or || yields a sum or
                    // concatenation instead of the subtraction, comparison or logic that
                    // MvvmCross's Tibet combiners perform.
                    switch (op.Operator)
                    {
                        case "==":
                            return AreEqual(left, right);
                        case "!=":
                            return !AreEqual(left, right);
                        default:
                            return Add(left, right);
                    }
                case MvxFunctionNode function:
                    return Call(function, context, targetType, subscriptions, onChange);
                case MvxOptionsNode options:
                    var value = Evaluate(options.Inner, context, targetType, subscriptions, onChange);
                    if (options.Converter != null && value != Unset)
                    {
                        var converter = MvxValueConverterRegistry.Find(options.Converter);
                        if (converter == null)
                        {
                            MvxFormsLog.Warn("Unknown value converter '" + options.Converter + "'; the value passes unconverted");
                        }
                        else
                        {
                            value = converter.Convert(value, targetType, options.ConverterParameter, CultureInfo.CurrentUICulture);
                        }
                    }
                    if (options.HasCommandParameter && value is ICommand command)
                    {
                        value = new MvxParameterCommand(command, options.CommandParameter);
                    }
                    return value;
                default:
                    return Unset;
            }
        }

        private static object Call(MvxFunctionNode function, object context, Type targetType, List<IDisposable> subscriptions, Action onChange)
        {
            object Argument(int index) => Normalize(Evaluate(function.Arguments[index], context, typeof(object), subscriptions, onChange));
            var count = function.Arguments.Count;
            switch (function.Name)
            {
                case "If":
                    var test = Argument(0);
                    if (test == Unset)
                    {
                        return Unset;
                    }
                    if (IsTrue(test))
                    {
                        return count > 1 ? Argument(1) : Unset;
                    }
                    return count > 2 ? Argument(2) : Unset;
                case "And":
                    var values = Enumerable.Range(0, count).Select(Argument).ToList();
                    return values.Contains(Unset) ? Unset : values.All(IsTrue);
                case "GreaterThan":
                    var a = count > 0 ? Argument(0) : Unset;
                    var b = count > 1 ? Argument(1) : Unset;
                    return a == Unset || b == Unset ? Unset : GreaterThan(a, b);
                // Only If, And and GreaterThan are built in here; any other name, including
                // combiners MvvmCross registers such as Or, Not, LessThan or Format, is looked up
                // as a value converter, with the first argument as the value and the second as the
                // parameter, and an unknown name gives Unset.
                default:
                    var value = Argument(0);
                    if (value == Unset)
                    {
                        return Unset;
                    }
                    var parameter = count > 1 ? Argument(1) : null;
                    var converter = MvxValueConverterRegistry.Find(function.Name);
                    if (converter == null)
                    {
                        MvxFormsLog.Warn("Unknown function or value converter '" + function.Name + "'");
                        return Unset;
                    }
                    return converter.Convert(value, targetType, parameter == Unset ? null : parameter, CultureInfo.CurrentUICulture);
            }
        }

        // ---- Source paths ----

        private static object ReadPath(string[] steps, object context, List<IDisposable> subscriptions, Action onChange)
        {
            if (context == null)
            {
                return Unset;
            }
            var current = context;
            for (var i = 0; i < steps.Length; i++)
            {
                if (current == null)
                {
                    return Unset;
                }
                var name = steps[i];
                if (subscriptions != null && current is INotifyPropertyChanged notifier)
                {
                    subscriptions.Add(new MvxPropertyChangedSubscription(notifier, name, onChange));
                }
                // Steps are matched by plain member name only (MvxMembers skips indexed
                // properties), so no step ever reads an indexer, while MvvmCross source paths
                // accept indexed steps such as Items[0].
                var member = MvxMembers.Find(current.GetType(), name);
                switch (member)
                {
                    case PropertyInfo property:
                        current = GetValue(() => property.GetValue(current));
                        break;
                    case FieldInfo field:
                        current = field.GetValue(current);
                        break;
                    case MethodInfo method when i == steps.Length - 1:
                        return new MvxMethodCommand(current, method);
                    default:
                        return Unset;
                }
                if (current is INotifyChange change)
                {
                    if (subscriptions != null)
                    {
                        subscriptions.Add(new MvxNotifyChangeSubscription(change, onChange));
                    }
                    current = change.Value;
                }
            }
            return current;
        }

        // Writes a value back through a path: a property setter, an INotifyChange's Value, or a plain field.
        public static void WritePath(string[] steps, object context, object value)
        {
            if (steps.Length == 0 || context == null)
            {
                return;
            }
            var parent = ReadPath(steps.Take(steps.Length - 1).ToArray(), context, null, null);
            if (parent == null || parent == Unset)
            {
                return;
            }
            var member = MvxMembers.Find(parent.GetType(), steps[steps.Length - 1]);
            object current;
            switch (member)
            {
                case PropertyInfo property:
                    current = property.GetValue(parent);
                    if (!(current is INotifyChange) && property.GetSetMethod() != null)
                    {
                        property.SetValue(parent, ToType(value, property.PropertyType, property));
                        return;
                    }
                    break;
                case FieldInfo field:
                    current = field.GetValue(parent);
                    if (!(current is INotifyChange) && !field.IsInitOnly)
                    {
                        field.SetValue(parent, ToType(value, field.FieldType, field));
                        return;
                    }
                    break;
                default:
                    return;
            }
            if (current is INotifyChange change)
            {
                var valueType = change.GetType().GetInterfaces()
                    .FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(INotifyChange<>))
                    ?.GetGenericArguments()[0] ?? typeof(object);
                change.Value = ToType(value, valueType, null);
            }
        }

        private static object GetValue(Func<object> getter)
        {
            try
            {
                return getter();
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        // ---- Values ----

        public static bool IsTrue(object value)
        {
            switch (value)
            {
                case null:
                    return false;
                case bool flag:
                    return flag;
                case string text:
                    return text.Length > 0;
                default:
                    var type = value.GetType();
                    return !type.IsValueType || !value.Equals(Activator.CreateInstance(type));
            }
        }

        // int/short/byte… -> long, float -> double; anything else unchanged.
        private static object Normalize(object value)
        {
            switch (value)
            {
                case int i:
                    return (long)i;
                case short s:
                    return (long)s;
                case byte b:
                    return (long)b;
                case sbyte sb:
                    return (long)sb;
                case ushort us:
                    return (long)us;
                case uint ui:
                    return (long)ui;
                case ulong ul:
                    return (decimal)ul;
                case float f:
                    return (double)f;
                default:
                    return value;
            }
        }

        private static bool IsNumber(object value)
        {
            return value is long || value is double || value is decimal;
        }

        private static int CompareNumbers(object left, object right)
        {
            if (left is double || right is double)
            {
                return Convert.ToDouble(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(right, CultureInfo.InvariantCulture));
            }
            if (left is decimal || right is decimal)
            {
                return Convert.ToDecimal(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(right, CultureInfo.InvariantCulture));
            }
            return ((long)left).CompareTo((long)right);
        }

        private static bool AreEqual(object left, object right)
        {
            if (left == null && right == null)
            {
                return true;
            }
            if (left == null && IsNumber(right))
            {
                left = 0L;
            }
            if (right == null && IsNumber(left))
            {
                right = 0L;
            }
            return IsNumber(left) && IsNumber(right) ? CompareNumbers(left, right) == 0 : Equals(left, right);
        }

        private static object Add(object left, object right)
        {
            if (left == null)
            {
                return right;
            }
            if (right == null)
            {
                return left;
            }
            if (IsNumber(left) && IsNumber(right))
            {
                if (left is decimal || right is decimal)
                {
                    return Convert.ToDecimal(left, CultureInfo.InvariantCulture) + Convert.ToDecimal(right, CultureInfo.InvariantCulture);
                }
                if (left is double || right is double)
                {
                    return Convert.ToDouble(left, CultureInfo.InvariantCulture) + Convert.ToDouble(right, CultureInfo.InvariantCulture);
                }
                return (long)left + (long)right;
            }
            return Convert.ToString(left, CultureInfo.CurrentCulture) + Convert.ToString(right, CultureInfo.CurrentCulture);
        }

        private static bool GreaterThan(object left, object right)
        {
            left = left ?? 0L;
            right = right ?? 0L;
            if (IsNumber(left) && IsNumber(right))
            {
                return CompareNumbers(left, right) > 0;
            }
            if (left is string a && right is string b)
            {
                return string.CompareOrdinal(a, b) > 0;
            }
            return false;
        }

        public static object DefaultOf(Type type)
        {
            return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
        }

        // A value into a target of the given type: unset/null -> default; strings through the XF [TypeConverter]
        // of the member or type; ToString for strings; the truth test for bool; enums by name or number;
        // Convert.ChangeType for numbers.
        public static object ToType(object value, Type type, MemberInfo member)
        {
            if (value == null || value == Unset)
            {
                return DefaultOf(type);
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (value is string text)
            {
                var converter = FormsTypeConverter(member) ?? FormsTypeConverter(underlying);
                if (converter != null)
                {
                    return converter.ConvertFromInvariantString(text);
                }
            }
            if (underlying == typeof(string))
            {
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            }
            if (underlying == typeof(bool))
            {
                return IsTrue(value);
            }
            if (underlying.IsEnum)
            {
                return value is string name
                    ? Enum.Parse(underlying, name, true)
                    : Enum.ToObject(underlying, Convert.ChangeType(value, Enum.GetUnderlyingType(underlying), CultureInfo.InvariantCulture));
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(underlying))
            {
                return Convert.ChangeType(value, underlying, CultureInfo.CurrentCulture);
            }
            return value;
        }

        private static Xamarin.Forms.TypeConverter FormsTypeConverter(MemberInfo member)
        {
            var attribute = member?.GetCustomAttributes(typeof(Xamarin.Forms.TypeConverterAttribute), true)
                .OfType<Xamarin.Forms.TypeConverterAttribute>().FirstOrDefault();
            var converterType = attribute == null ? null : Type.GetType(attribute.ConverterTypeName);
            return converterType == null ? null : Activator.CreateInstance(converterType) as Xamarin.Forms.TypeConverter;
        }
    }

    // Public members by name, most derived first: property, then field, then method (cached per type and name).
    internal static class MvxMembers
    {
        private static readonly Dictionary<(Type, string), MemberInfo> cache = new Dictionary<(Type, string), MemberInfo>();

        public static MemberInfo Find(Type type, string name)
        {
            lock (cache)
            {
                if (cache.TryGetValue((type, name), out var found))
                {
                    return found;
                }
                const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
                found = (MemberInfo)type.GetProperties(flags)
                        .Where(p => p.Name == name && p.GetIndexParameters().Length == 0 && p.GetGetMethod() != null)
                        .OrderByDescending(p => Depth(p.DeclaringType)).FirstOrDefault()
                    ?? (MemberInfo)type.GetFields(flags).Where(f => f.Name == name)
                        .OrderByDescending(f => Depth(f.DeclaringType)).FirstOrDefault()
                    ?? type.GetMethods(flags)
                        .Where(m => m.Name == name && !m.IsSpecialName && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                        .OrderByDescending(m => Depth(m.DeclaringType)).FirstOrDefault();
                cache[(type, name)] = found;
                return found;
            }
        }

        private static int Depth(Type type)
        {
            var depth = 0;
            for (; type != null; type = type.BaseType)
            {
                depth++;
            }
            return depth;
        }
    }

    internal sealed class MvxPropertyChangedSubscription : IDisposable
    {
        private readonly INotifyPropertyChanged source;
        private readonly string name;
        private readonly Action onChange;

        public MvxPropertyChangedSubscription(INotifyPropertyChanged source, string name, Action onChange)
        {
            this.source = source;
            this.name = name;
            this.onChange = onChange;
            source.PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
            {
                onChange();
            }
        }

        public void Dispose()
        {
            source.PropertyChanged -= OnPropertyChanged;
        }
    }

    internal sealed class MvxNotifyChangeSubscription : IDisposable
    {
        private readonly INotifyChange source;
        private readonly Action onChange;

        public MvxNotifyChangeSubscription(INotifyChange source, Action onChange)
        {
            this.source = source;
            this.onChange = onChange;
            source.Changed += OnChanged;
        }

        private void OnChanged(object sender, EventArgs e)
        {
            onChange();
        }

        public void Dispose()
        {
            source.Changed -= OnChanged;
        }
    }

    // Method binding: the method called with the parameter when it takes one (converted to its type), else
    // without; a returned Task is not awaited.
    internal sealed class MvxMethodCommand : ICommand
    {
        private readonly object target;
        private readonly MethodInfo method;

        public MvxMethodCommand(object target, MethodInfo method)
        {
            this.target = target;
            this.method = method;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            var parameters = method.GetParameters();
            var arguments = parameters.Length == 0
                ? new object[0]
                : new[] { MvxBindingEvaluator.ToType(parameter, parameters[0].ParameterType, null) };
            try
            {
                method.Invoke(target, arguments);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        public override bool Equals(object obj)
        {
            return obj is MvxMethodCommand other && ReferenceEquals(other.target, target) && other.method == method;
        }

        public override int GetHashCode()
        {
            return method.GetHashCode();
        }
    }

    // CommandParameter=literal: the wrapped command always gets the literal.
    internal sealed class MvxParameterCommand : ICommand
    {
        private readonly ICommand inner;
        private readonly object parameter;

        public MvxParameterCommand(ICommand inner, object parameter)
        {
            this.inner = inner;
            this.parameter = parameter;
        }

        public event EventHandler CanExecuteChanged
        {
            add { inner.CanExecuteChanged += value; }
            remove { inner.CanExecuteChanged -= value; }
        }

        public bool CanExecute(object ignored)
        {
            return inner.CanExecute(parameter);
        }

        public void Execute(object ignored)
        {
            inner.Execute(parameter);
        }

        public override bool Equals(object obj)
        {
            return obj is MvxParameterCommand other && Equals(other.inner, inner) && Equals(other.parameter, parameter);
        }

        public override int GetHashCode()
        {
            return inner.GetHashCode();
        }
    }
}

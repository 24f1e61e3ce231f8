// Stand-in for MvvmCross (not served here): MvvmCross.Binding.BindingContext, the binding context of Mvx pages and
// fluent binding sets: this.CreateBindingSet<TTarget,TSource>().Bind(child).For(v => v.X).To(vm => vm.Y).OneWay();
// set.Apply(). The source is the owner's DataContext (the view model); bindings follow later DataContext changes.
// A binding applied again for the same child and target member replaces the earlier one.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using MvvmCross.Forms.Bindings;

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContext
    {
        object DataContext { get; set; }
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    internal class MvxBindingContext : IMvxBindingContext
    {
        private readonly Dictionary<(object, string), MvxBinding> bindings = new Dictionary<(object, string), MvxBinding>();
        private object dataContext;

        public object DataContext
        {
            get
            {
                return dataContext;
            }
            set
            {
                dataContext = value;
                foreach (var binding in new List<MvxBinding>(bindings.Values))
                {
                    binding.SetContext(value);
                }
            }
        }

        internal void Add(MvxBinding binding)
        {
            var key = (binding.Target, binding.TargetName);
            if (bindings.TryGetValue(key, out var old))
            {
                old.Dispose();
            }
            bindings[key] = binding;
            binding.SetContext(dataContext);
        }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TTarget, TSource> CreateBindingSet<TTarget, TSource>(this TTarget target)
            where TTarget : class, IMvxBindingContextOwner
        {
            return new MvxFluentBindingDescriptionSet<TTarget, TSource>(target);
        }
    }

    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource>
        where TOwningTarget : class, IMvxBindingContextOwner
    {
        private readonly TOwningTarget owner;
        private readonly List<Func<MvxBinding>> descriptions = new List<Func<MvxBinding>>();

        internal MvxFluentBindingDescriptionSet(TOwningTarget owner)
        {
            this.owner = owner;
        }

        public MvxFluentBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget)
            where TChildTarget : class
        {
            var description = new MvxFluentBindingDescription<TChildTarget, TSource>(childTarget);
            descriptions.Add(description.CreateBinding);
            return description;
        }

        public void Apply()
        {
            var context = owner.BindingContext;
            if (context == null)
            {
                context = new MvxBindingContext();
                owner.BindingContext = context;
            }
            foreach (var description in descriptions)
            {
                var binding = description();
                if (binding == null)
                {
                    continue;
                }
                if (context is MvxBindingContext mvxContext)
                {
                    mvxContext.Add(binding);
                }
                else
                {
                    binding.SetContext(context.DataContext);
                }
            }
            descriptions.Clear();
        }
    }

    public class MvxFluentBindingDescription<TTarget, TSource>
        where TTarget : class
    {
        private readonly TTarget target;
        private string targetName;
        private string sourcePath;
        private MvxBindMode mode = MvxBindMode.Default;

        internal MvxFluentBindingDescription(TTarget target)
        {
            this.target = target;
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetProperty)
        {
            targetName = MemberPath(targetProperty.Body);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourceProperty)
        {
            sourcePath = MemberPath(sourceProperty.Body);
            return this;
        }

        /// <summary>
        /// Only OneWay and TwoWay are offered in this stub, while MvvmCross's fluent descriptions
        /// also have OneTime, OneWayToSource and WithConversion.
        /// </summary>
        public MvxFluentBindingDescription<TTarget, TSource> OneWay()
        {
            mode = MvxBindMode.OneWay;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> TwoWay()
        {
            mode = MvxBindMode.TwoWay;
            return this;
        }

        internal MvxBinding CreateBinding()
        {
            // Without For(...) this stub throws, where MvvmCross binds the target type's
            // registered default property.
            if (targetName == null)
            {
                throw new InvalidOperationException("A fluent binding needs For(...) before Apply()");
            }
            return MvxBinding.Create(target, targetName, MvxBindingParser.ParsePath(sourcePath), mode);
        }

        // view => view.A.B -> "A.B"; boxing conversions are looked through.
        private static string MemberPath(Expression expression)
        {
            var names = new List<string>();
            while (true)
            {
                switch (expression)
                {
                    case UnaryExpression unary when unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked:
                        expression = unary.Operand;
                        continue;
                    case MemberExpression member:
                        names.Insert(0, member.Member.Name);
                        expression = member.Expression;
                        continue;
                    case ParameterExpression _:
                        return string.Join(".", names);
                    default:
                        throw new ArgumentException("Binding expressions must be member paths: " + expression);
                }
            }
        }
    }
}

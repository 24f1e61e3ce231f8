// Stand-in for MvvmCross.Forms (not served here): the `mvxBind:Bi.nd="…"` attached property. Setting it parses
// the text into one binding per clause against the element's BindingContext; on each BindingContextChanged of the
// element all its bindings re-target the new context.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace MvvmCross.Forms.Bindings
{
    public static class Bi
    {
        public static readonly BindableProperty ndProperty =
            BindableProperty.CreateAttached("nd", typeof(string), typeof(Bi), null, propertyChanged: OnNdChanged);

        private static readonly ConditionalWeakTable<BindableObject, ElementBindings> elements =
            new ConditionalWeakTable<BindableObject, ElementBindings>();

        public static string Getnd(BindableObject bindable)
        {
            return (string)bindable.GetValue(ndProperty);
        }

        public static void Setnd(BindableObject bindable, string value)
        {
            bindable.SetValue(ndProperty, value);
        }

        private static void OnNdChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var holder = elements.GetValue(bindable, element =>
            {
                var created = new ElementBindings();
                element.BindingContextChanged += (sender, e) => created.SetContext(((BindableObject)sender).BindingContext);
                return created;
            });

            holder.Clear();
            var text = (string)newValue;
            foreach (var clause in MvxBindingParser.Parse(text, error => MvxFormsLog.Warn("Bad binding " + error)))
            {
                var binding = MvxBinding.Create(bindable, clause.TargetName, clause.Source, MvxBindMode.Default);
                if (binding != null)
                {
                    holder.Bindings.Add(binding);
                }
            }
            holder.SetContext(bindable.BindingContext);
        }

        private sealed class ElementBindings
        {
            public readonly List<MvxBinding> Bindings = new List<MvxBinding>();

            public void Clear()
            {
                foreach (var binding in Bindings)
                {
                    binding.Dispose();
                }
                Bindings.Clear();
            }

            public void SetContext(object context)
            {
                foreach (var binding in Bindings.ToArray())
                {
                    binding.SetContext(context);
                }
            }
        }
    }
}

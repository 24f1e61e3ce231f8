// Stand-in for Xamarin.Forms.GoogleMaps.Bindings (not served here): behaviours for a Map. Each takes the map's
// BindingContext, so `{Binding ...}` on them binds to the page's view model.
// BindingPinsBehavior.Value (OneWayToSource by default: it hands its collection to the view model) is mirrored into
// map.Pins; AnimateCameraBehavior.Request moves the map's camera when the view model calls AnimateCamera.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Xamarin.Forms.GoogleMaps.Bindings
{
    public abstract class MapBehavior : Behavior<Map>
    {
        protected Map AssociatedObject { get; private set; }

        protected override void OnAttachedTo(Map bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnMapBindingContextChanged;
        }

        protected override void OnDetachingFrom(Map bindable)
        {
            bindable.BindingContextChanged -= OnMapBindingContextChanged;
            AssociatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnMapBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = ((Map)sender).BindingContext;
        }
    }

    public class BindingPinsBehavior : MapBehavior
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(ObservableCollection<Pin>), typeof(BindingPinsBehavior), null,
                BindingMode.OneWayToSource,
                propertyChanged: (bindable, oldValue, newValue) =>
                    ((BindingPinsBehavior)bindable).OnValueChanged((ObservableCollection<Pin>)oldValue, (ObservableCollection<Pin>)newValue),
                defaultValueCreator: bindable => ((BindingPinsBehavior)bindable).CreateValue());

        public ObservableCollection<Pin> Value
        {
            get => (ObservableCollection<Pin>)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        protected override void OnAttachedTo(Map bindable)
        {
            base.OnAttachedTo(bindable);
            Mirror();
        }

        private ObservableCollection<Pin> CreateValue()
        {
            var value = new ObservableCollection<Pin>();
            value.CollectionChanged += OnValueCollectionChanged;
            return value;
        }

        private void OnValueChanged(ObservableCollection<Pin> oldValue, ObservableCollection<Pin> newValue)
        {
            if (oldValue != null)
            {
                oldValue.CollectionChanged -= OnValueCollectionChanged;
            }

            if (newValue != null)
            {
                newValue.CollectionChanged += OnValueCollectionChanged;
            }

            Mirror();
        }

        private void OnValueCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Mirror();
        }

        private void Mirror()
        {
            var map = AssociatedObject;
            if (map == null)
            {
                return;
            }

            var pins = Value?.ToList();
            map.Pins.Clear();
            if (pins != null)
            {
                foreach (var pin in pins)
                {
                    map.Pins.Add(pin);
                }
            }
        }
    }

    public class AnimateCameraBehavior : MapBehavior
    {
        public static readonly BindableProperty RequestProperty =
            BindableProperty.Create(nameof(Request), typeof(AnimateCameraRequest), typeof(AnimateCameraBehavior), null,
                propertyChanged: (bindable, oldValue, newValue) =>
                    ((AnimateCameraBehavior)bindable).OnRequestChanged((AnimateCameraRequest)oldValue, (AnimateCameraRequest)newValue));

        public AnimateCameraRequest Request
        {
            get => (AnimateCameraRequest)GetValue(RequestProperty);
            set => SetValue(RequestProperty, value);
        }

        protected override void OnAttachedTo(Map bindable)
        {
            base.OnAttachedTo(bindable);
            OnRequestChanged(null, Request);
        }

        protected override void OnDetachingFrom(Map bindable)
        {
            OnRequestChanged(Request, null);
            base.OnDetachingFrom(bindable);
        }

        private void OnRequestChanged(AnimateCameraRequest oldValue, AnimateCameraRequest newValue)
        {
            if (oldValue != null)
            {
                oldValue.Handler = null;
            }

            var map = AssociatedObject;
            if (newValue != null && map != null)
            {
                newValue.Handler = (cameraUpdate, duration) => map.AnimateCamera(cameraUpdate, duration);
            }
        }
    }
}

// Stand-in for MvvmCross (not served here): MvvmCross.Converters (value converter bases) and
// MvvmCross.Binding (MvxBindingConstant).
using System;
using System.Globalization;
using MvvmCross.Binding;

namespace MvvmCross.Binding
{
    public static class MvxBindingConstant
    {
        // "No value": the binding engine puts default(targetType) into the target.
        public static readonly object UnsetValue = new object();
    }
}

namespace MvvmCross.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class MvxValueConverter : IMvxValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return MvxBindingConstant.UnsetValue;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return MvxBindingConstant.UnsetValue;
        }
    }

    // Typed: a value that is not a TFrom (null only when TFrom can be null) gives UnsetValue.
    public abstract class MvxValueConverter<TFrom, TTo> : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TFrom typed)
            {
                return Convert(typed, targetType, parameter, culture);
            }
            if (value == null && default(TFrom) == null)
            {
                return Convert(default(TFrom), targetType, parameter, culture);
            }
            return MvxBindingConstant.UnsetValue;
        }

        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException(GetType().Name + " does not implement Convert");
        }
    }

    public abstract class MvxValueConverter<TFrom> : MvxValueConverter<TFrom, object>
    {
    }
}

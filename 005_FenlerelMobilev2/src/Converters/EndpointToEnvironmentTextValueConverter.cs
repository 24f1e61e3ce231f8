/*
 * Turns an EnvironmentType into the short label a binding shows, with one switch case for each of
 * the enum's five members.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace Fenlerel.Mobile.v2.Converters
{
    /// <summary>
    /// The server environment as SettingsViewModel's environment sheet names it (NAKED is "Prod").
    /// </summary>
    public class EndpointToEnvironmentTextValueConverter : MvxValueConverter<EnvironmentType, string>
    {
        protected override string Convert(EnvironmentType value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case EnvironmentType.DEV:
                    return "Dev";
                case EnvironmentType.UAT:
                    return "UAT";
                case EnvironmentType.STAGING:
                    return "Staging";
                case EnvironmentType.NAKED:
                    return "Prod";
                case EnvironmentType.LOCAL:
                    return "Local";
                default:
                    // Reached only by an int cast to EnvironmentType outside the five members; for
                    // example, (EnvironmentType)7 shows "7".
                    return value.ToString();
            }
        }
    }
}

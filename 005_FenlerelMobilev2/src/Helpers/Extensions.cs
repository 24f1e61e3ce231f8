using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Fenlerel.Mobile.v2.Helpers
{
    public static class Extensions
    {
        /// <summary>
        /// The [Description] of an enum value, looked up over every member name of that value
        /// (aliases share values); the value's name when none has one.
        /// </summary>
        public static string GetDescriptionFromValue(this Enum value)
        {
            return value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(field => Equals(field.GetValue(null), value))
                .Select(field => field.GetCustomAttribute<DescriptionAttribute>()?.Description)
                .FirstOrDefault(description => description != null) ?? value.ToString();
        }

        /// <summary>
        /// Plain text of an HTML fragment: line and paragraph breaks become new lines, other tags
        /// are dropped and entities decoded.
        /// </summary>
        public static string HtmlToText(this string html)
        {
            if (html == null)
                return null;

            var text = Regex.Replace(html, @"<\s*(br|/p|/div|/li|/h\d)\s*/?>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", string.Empty);
            return WebUtility.HtmlDecode(text).Trim();
        }
    }
}

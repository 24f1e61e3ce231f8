using System;

namespace Fenlerel.Mobile.v2
{
    public static class PresenterExtensions
    {
        /// <summary>
        /// Runs the configuration on the item and returns the same item.
        /// </summary>
        public static T Build<T>(this T item, Action<T> configure)
        {
            configure(item);
            return item;
        }
    }
}

/*
 * Returns the item count of any sequence bound to a view. It reads ICollection.Count when the
 * value has it, and otherwise enumerates the sequence to count it.
 */
using System;
using System.Collections;
using System.Globalization;
using MvvmCross.Converters;

namespace Fenlerel.Mobile.v2.Converters
{
    /// <summary>
    /// The number of items in a collection; null counts as 0.
    /// </summary>
    public class CollectionCountValueConverter : MvxValueConverter<IEnumerable, int>
    {
        protected override int Convert(IEnumerable value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return 0;
            }

            if (value is ICollection collection)
            {
                return collection.Count;
            }

            // This path is taken only for sequences without ICollection, such as a LINQ query or
            // an iterator. Each call walks the whole sequence, so an endless one never returns.
            var count = 0;
            foreach (var item in value)
            {
                count++;
            }
            return count;
        }
    }
}

/*
 * Supplies a binding converter that removes duplicates from a bound sequence, treating two items
 * as equal when their ToString results match, so items of different types with the same text
 * collapse into one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using QUARATOR.Collection.Builder;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Equality is by text: two nulls are equal, and a null and a non-null never are. GetHashCode
    /// gives 0 for null, so equal items always hash alike.
    /// </summary>
    public class RObjectComparer : IEqualityComparer<Object>
    {
        public bool Equals(Object x, Object y)
        {
            if (x != null && y != null)
            {
                return x.ToString() == y.ToString();
            }
            else if(x==null && y==null)
            {
                return true;
            }
            return false;
        }

        public int GetHashCode(Object obj)
        {
            return obj == null ? 0 : (obj.ToString() ?? string.Empty).GetHashCode();
        }
    }
    public class StringDistinctConverter : IValueConverter
    {
        private class RValueCollectionComparer : IEqualityComparer<RValueCollection>
        {
            public bool Equals(RValueCollection x, RValueCollection y)
            {
                return x.ValuesStr == y.ValuesStr;
            }

            public int GetHashCode(RValueCollection obj)
            {
                return obj.ValuesStr.GetHashCode();
            }
        }

        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Through covariance only sequences of reference-type elements pass this cast. A List
            // of strings qualifies, while a List of ints gives null here and the converter returns
            // null. The Distinct result is lazy and keeps the first item of each text in source
            // order.
            IEnumerable<Object> lSource = value as IEnumerable<Object>;
            if (lSource != null)
            {
                return lSource.Distinct(new RObjectComparer());
            }
            return null;
        }

        public object ConvertBack(object value, Type targetTypes,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

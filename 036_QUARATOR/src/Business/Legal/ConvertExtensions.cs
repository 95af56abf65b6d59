using System;
using System.Globalization;

namespace QUARATOR.Business.Legal
{
    /// <summary>
    /// Conversion of a stored value to the key type a collection is searched by.
    /// </summary>
    public static class ConvertExtensions
    {
        /// <summary>
        /// Converts the value to T; an empty value gives the default of T.
        /// </summary>
        public static T ConvertTo<T>(this object value)
        {
            if (value == null || value is DBNull)
                return default(T);
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}

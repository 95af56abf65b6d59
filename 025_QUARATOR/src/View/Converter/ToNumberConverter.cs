/*
 * Converts bound values to a number type named by the converter parameter, Int32 by default, and
 * back to the binding's target type. Null, DBNull and blank strings give null both ways. Convert
 * silently drops conversion failures, while ConvertBack shows them through REnvironment.
 */
using System;
using System.Windows.Data;
using QUARATOR.Common;

namespace QUARATOR.View.Converter
{
	public class ToNumberConverter : IValueConverter
	{
		static Type g_Int32Type;
		static ToNumberConverter()
		{
			g_Int32Type = typeof(int);
		}
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			object retVal = null;
			Type type = g_Int32Type;
			if (parameter != null)
			{
				string sType = System.Convert.ToString(parameter);
				// The name is tried as given and then with "System." in front, so "Decimal" finds
				// System.Decimal; an unknown name falls back to Int32.
				type = Type.GetType(sType, false);
				if (type == null)
					type = Type.GetType("System." + sType, false);
				if (type == null)
					type = g_Int32Type;
			}
			bool isString = value is string;
			if ((value != null && value != System.DBNull.Value && !isString) ||
				 (isString && !string.IsNullOrWhiteSpace(value.ToString())))
			{
				try
				{
					// ChangeType uses the thread culture, not the culture argument; a failure
					// leaves null.
					retVal = System.Convert.ChangeType(value, type);
				}
				catch
				{ }
			}
			return retVal;
		}
		public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			object retVal = null;
			// Defaults to the target's full type name; a parameter overrides it but gets no
			// "System." fallback, so an unknown name falls back to Int32.
			string sType = targetTypes.FullName;
			if (parameter != null)
				sType = System.Convert.ToString(parameter);
			Type type = null;
			if (type == null)
				type = Type.GetType(sType, false);
			if (type == null)
				type = typeof(int);
			// ChangeType cannot produce a Nullable, so int? is converted as Int32, e.g. "42"
			// becomes 42.
			type = Nullable.GetUnderlyingType(type) ?? type;
			if (value != null && value != System.DBNull.Value &&
				!(value is string && string.IsNullOrWhiteSpace((string)value)))
			{
				try
				{
					retVal = System.Convert.ChangeType(value, type);
				}
				catch (Exception ex)
				{
					// The error is shown to the user and null is returned.
					REnvironment.Current.ShowExceptionMessage(ex);
				}
			}
			return retVal;
		}
	}
}

/*
 * Shows an enum value by the display name EnumUtility gives it; conversion back is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows;
using QUARATOR.Core;

namespace QUARATOR.View.Converter
{
	public class EnumElementNameConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			string retVal = string.Empty;
			// Null, WPF's UnsetValue marker and non-enum values give an empty string.
			if (value != null && value != DependencyProperty.UnsetValue)
			{
				Type type = value.GetType();
				if (type.IsEnum)
				{
					var map = EnumUtility.GetDictionary(type);
					// Rebuilds the type's whole dictionary on every call; a NoDisplay value or one
					// missing from the map sets retVal to null, not empty.
					map.TryGetValue(value, out retVal);
				}
			}
			return retVal;
		}

		public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion IValueConverter Members
	}
}

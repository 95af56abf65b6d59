/*
 * Shows a DateTime as its date part by cutting its text to the first ten characters unless a
 * converter parameter is given; ConvertBack passes the value through unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;
using QUARATOR.Business.Core;

namespace QUARATOR.View.Converter
{
	[ValueConversion(typeof(DateTime), typeof(string))]
	public class CutTimeFromDateTimeConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			string retVal = string.Empty;
			// Null, or a value whose text equals this default-date literal, shows as empty; other
			// values use the thread culture's ToString, not the culture argument.
			retVal = (value == null || value.ToString() == "01.01.0001 0:00:00") ? retVal : value.ToString();
			//Проверяем, что функция нужна
			if ((parameter != null) || (retVal.Length <= 0))
			{
				// Any non-null parameter keeps the full text with time, as does empty text;
				// otherwise a dd.MM.yyyy rendering keeps its ten-character date.
				return retVal;
			}
			//Временно отрезаем.
			return (retVal.Substring(0, 10));
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return value;
		}
	}
}

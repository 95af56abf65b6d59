/*
 * WPF value converter that shows a string with every underscore turned into X and, on the way
 * back, turns every X into an underscore; a null value becomes an empty string both ways.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace QUARATOR.Legal.Applications.ViewModels
{
	[ValueConversion(typeof(String), typeof(String))]
	public class CardRangeConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string res = value == null ? String.Empty : value.ToString();
			if (!String.IsNullOrEmpty(res))
				res = res.Replace('_', 'X');
			return res;
		}

		public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
		{
			string res = value == null ? String.Empty : value.ToString();
			if (!String.IsNullOrEmpty(res))
				res = res.Replace('X', '_');

			return res;
		}

		#endregion
	}
}

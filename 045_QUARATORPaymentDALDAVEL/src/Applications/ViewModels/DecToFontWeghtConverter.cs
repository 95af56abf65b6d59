/*
 * Turns a bound decimal into a font weight for WPF bindings: exactly 1 gives bold, while other
 * numbers, null or non-decimal values give normal.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels {
	[ValueConversion(typeof(decimal), typeof(FontWeight))]
	public class DecToFontWeghtConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			decimal? val = value as decimal?;
			// Decimal equality ignores scale, so 1.00m also counts as 1 and is bold.
			return val == 1 && val.HasValue ? FontWeights.Bold : FontWeights.Normal;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			return null;
		}
	}
}

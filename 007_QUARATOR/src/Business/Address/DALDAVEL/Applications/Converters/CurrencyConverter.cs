/*
 * Formats a currency for display as name, short name in angle brackets and ID in parentheses, so
 * Name "Euro", ShortName "EUR", ID 978 gives "Euro <EUR> (978)"; anything else gives null, and
 * converting back throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using QUARATOR.Business.Address.DALDAVEL.Applications.ViewModels;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;
using QUARATOR.Core;

namespace QUARATOR.Business.Address.DALDAVEL.Applications.Converters
{
	internal class CurrencyConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var objCurrency = value as ICurrency;
			if (objCurrency != null)
				return objCurrency.Name + " <" + objCurrency.ShortName + "> (" + objCurrency.ID + ")";
			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}

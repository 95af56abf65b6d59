/*
 * Converts between a QR-code parameter identifier and a display label for WPF bindings by looking
 * the value up in the standard collection of QR-code parameters. Convert turns an identifier into
 * a label, ConvertBack turns a matching label back into its identifier, and text that matches
 * nothing passes through unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using QUARATOR.Collection;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
	/// <summary>
	/// Конвертер вывода названия параметра QR-кода
	/// </summary>
	public class QRCodeTemplateParameterConverter : IValueConverter
	{
		#region IValueConverter Members

		/// <inheritdoc />
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A null value yields an empty string rather than null.
			string result = string.Empty;
			if (value != null)
			{
				string id = value.ToString();
				bool found = false;
				foreach (RStandardCollectionItem item in RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TnQRCodeParameters))
				{
					if (item.StringID == id)
					{
						// The first match wins; an item with StringID "P1" and Name "Sum" yields
						// "P1 (Sum)".
						result = item.StringID + " (" + item.Name + ")";
						found = true;
						break;
					}
				}
				if (!found)
				{
					result = id;
				}
			}
			return result;
		}

		/// <inheritdoc />
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			string result = string.Empty;
			if (value != null)
			{
				string id = value.ToString();
				bool found = false;
				foreach (RStandardCollectionItem item in RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TnQRCodeParameters))
				{
					// The label is rebuilt exactly as Convert formats it, so only labels produced
					// by Convert map back to an identifier.
					if (item.StringID  + " (" + item.Name + ")" == id)
					{
						result = item.StringID;
						found = true;
						break;
					}
				}
				if (!found)
				{
					// Unmatched input, such as a bare identifier, is returned as typed.
					result = id;
				}
			}
			return result;
		}

		#endregion
	}
}

using System;
using System.Collections.Generic;
using System.Windows.Data;
using QUARATOR.Business.Accounting;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
	/// <summary>
	/// Конвертер, возвращает значение, указывающее, имеется ли в словаре ключ.
	/// </summary>
	[ValueConversion(typeof(Dictionary<string, RAccountingSumOrFactor>), typeof(bool))]
	public class RAccountingSumDictionaryExistsConverter : IValueConverter
	{
		/// <summary>
		/// Метод преобразавания типа данных.(Конвертация)
		/// </summary>
		/// <param name="value">Преобразуемое значение.</param>
		/// <param name="targetType">Тип результата преобразования.</param>
		/// <param name="parameter">Использует преобразователь.</param>
		/// <param name="culture">Культура для использования в преобразователе.</param>
		/// <returns></returns>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var result = false;
			// A value of another type throws on the cast; null gives false.
			var dictionary = (Dictionary<string, RAccountingSumOrFactor>)value;
			if (dictionary != null)
			{
				var key = parameter as string;
				// The converter parameter is the key; a missing or non-string parameter gives a
				// null key, and ContainsKey throws on that.
				result = dictionary.ContainsKey(key);
			}

			return result;
		}

		/// <summary>
		/// Этот метод не должен вызываться, т.к. преобразователь предназначен 
		/// для использования только к свойствам, доступным для чтения.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="targetType">Type of the target.</param>
		/// <param name="parameter">The parameter.</param>
		/// <param name="culture">The culture.</param>
		/// <returns></returns>
		/// <exception cref="System.NotImplementedException"></exception>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The converter is for read-only bindings only.
			throw new NotImplementedException();
		}
	}
}

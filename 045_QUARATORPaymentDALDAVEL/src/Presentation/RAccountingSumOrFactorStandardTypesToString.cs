namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    using System;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Data;
	using QUARATOR.Business.Accounting;
	using QUARATOR.Core;

	/// <summary>
	/// Конвертер перечисления стоимости в строку
	/// </summary>
	[ValueConversion(typeof(RAccountingSumOrFactorStandardTypes), typeof(string))]
	public class RAccountingSumOrFactorStandardTypesToString : IValueConverter
	{
		/// <summary>
		/// Метод преобразавания типа данных.(Конвертация)
		/// </summary>
		/// <param name="value">Преобразуемое значение.</param>
		/// <param name="targetType">Тип результата преобразования.</param>
		/// <param name="parameter">Использует преобразователь.</param>
		/// <param name="culture">Культура для использования в преобразователе.</param>
		/// <returns></returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string result = string.Empty;
			// A direct cast: null or a value of another type throws instead of giving an empty
			// string.
			RAccountingSumOrFactorStandardTypes stdt = (RAccountingSumOrFactorStandardTypes)value;
            if (stdt == RAccountingSumOrFactorStandardTypes.None)
            {
                // The None member gets its own caption instead of a dictionary entry.
                result = @"<Все незаполненные>";
            }
			else
            {
				// A value not found in the dictionary leaves the result as an empty string.
				var dictionary = EnumUtility.GetDictionary<RAccountingSumOrFactorStandardTypes>(false);
				foreach (var pair in dictionary)
				{
					if (pair.Key == stdt)
                    {
                        result = pair.Value;
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Метод преобразавания типа данных.(Обратная конвертация)
		/// </summary>
		/// <param name="value">Преобразуемое значение.</param>
		/// <param name="targetType">Тип результата преобразования.</param>
		/// <param name="parameter">Использует преобразователь.</param>
		/// <param name="culture">Культура для использования в преобразователе.</param>
		/// <returns></returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The converter is one-way; a TwoWay binding that uses it throws here.
			throw new NotImplementedException();
		}
	}
}

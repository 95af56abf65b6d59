namespace QUARATOR.Financial.DALDAVEL.Presentation
{
	using System;
	using System.Windows.Data;

	using QUARATOR.Business.Financial;

	/// <summary>
	/// Класс конвертора значений типа счета в асимвольное наименование
	/// </summary>
	[ValueConversion(typeof(IAccountType), typeof(string))]
	public class AccountTypeNameConverter : IValueConverter
	{
		#region IValueConverter Members

		/// <summary>
		/// Преобразование
		/// </summary>
		/// <param name="value">Значение</param>
		/// <param name="targetType">Целевой тип</param>
		/// <param name="parameter">Доп. параметры</param>
		/// <param name="culture"></param>
		/// <returns>Значение</returns>
		public object Convert(object value, Type targetType, object parameter,
			System.Globalization.CultureInfo culture)
		{
			string sResult = string.Empty;

			// Null, or a value that is not an IAccountType, gives an empty string. Otherwise the
			// type's ToString is shown.
			IAccountType type = value as IAccountType;
            if(type!=null)
            {
                sResult=type.ToString();
            }

			return sResult;
		}

		/// <summary>
		/// Не поддерживается
		/// </summary>
		/// <param name="value">Значение</param>
		/// <param name="targetTypes">Целевой тип</param>
		/// <param name="parameter">Доп. параметры</param>
		/// <param name="culture"></param>
		/// <returns>Нет</returns>
		/// <exception cref="System.NotSupportedException"></exception>
		object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter,
			System.Globalization.CultureInfo culture)
		{
			// One-way conversion only. A two-way binding would throw here.
			throw new NotSupportedException();
		}

		#endregion
	}
}

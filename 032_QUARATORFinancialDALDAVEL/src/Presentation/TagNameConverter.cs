namespace QUARATOR.Financial.DALDAVEL.Presentation
{
	using System;
	using System.Windows.Data;

	using QUARATOR.Collection;
	using QUARATOR.Collection.Tags;

	/// <summary>
	/// Класс конвертора значений ид меток доступа к счету в наименования меток
	/// </summary>
	[ValueConversion(typeof(Nullable<int>), typeof(string))]
	public class TagNameConverter : IValueConverter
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

			// Only a boxed int or null gives a usable value. Any other type, or a null, ends as an
			// empty string.
			Nullable<int> ACNC = value as Nullable<int>;
			if (ACNC.HasValue)
			{
				IStandardCollectionItem listItem =
					RUserCollectionPull.GetUserCollection(RUserCollectionTypes.AccessTagToAccount).FindByID(ACNC.Value);
				// An id missing from the access tag collection also gives an empty string.
				if (listItem != null)
				{
					sResult = listItem.FullName;
				}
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

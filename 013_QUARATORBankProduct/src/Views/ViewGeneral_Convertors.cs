namespace QUARATOR.BankProduct.Views
{
	using System;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Data;
	using QUARATOR.BankProduct.Product;
	using QUARATOR.Collection;
	using QUARATOR.Common;

	/// <summary>
	/// Видимость. Список данных.
	/// </summary>
	[ValueConversion(typeof(object), typeof(Visibility))]
	internal class RContractTerm_IsListValuesVisibility : IMultiValueConverter
	{
		/// <summary>
		/// Конвертор.
		/// </summary>
		public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
		{
			Visibility result = Visibility.Collapsed;

			RProductBase product = null;
			RContractTerms contractTerm = RContractTerms.None;

			if (value != null)
			{
				// Order matters. Items are tried as RProductBase until one matches. Every item
				// after that is unboxed to RContractTerms, and the last one wins. A later item of
				// another type throws InvalidCastException.
				foreach (object item in value)
				{
					if (product == null)
						product = item as RProductBase;
					else
						contractTerm = (RContractTerms)item;
				}

				// Visible only for LimitedListValues together with product TypeID 170. If no product
				// was found, the term keeps its None default, so this test fails before TypeID is
				// read.
				if (contractTerm == RContractTerms.LimitedListValues && product.TypeID == 170)
					result = Visibility.Visible;
			}

			return result;
		}
		object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

	}

	/// <summary>
	/// Видимость. Календарная дата.
	/// </summary>
	[ValueConversion(typeof(object), typeof(Visibility))]
	internal class RContractTerm_IsCalendDateVisibility : IMultiValueConverter
	{
		/// <summary>
		/// Конвертор.
		/// </summary>
		public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
		{
			Visibility result = Visibility.Collapsed;

			RProductBase product = null;
			RContractTerms contractTerm = RContractTerms.None;

			if (value != null)
			{
				// Same pairing rule as the list converter: product first, then the term. The last
				// term item wins.
				foreach (object item in value)
				{
					if (product == null)
						product = item as RProductBase;
					else
						contractTerm = (RContractTerms)item;
				}

				// Visible only for Date together with product TypeID 170. Any other term or
				// type collapses the field.
				if (contractTerm == RContractTerms.Date && product.TypeID == 170)
					result = Visibility.Visible;
			}

			return result;
		}
		object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	///  Видимость. Период или календарная дата.
	/// </summary>
	[ValueConversion(typeof(RContractTerms), typeof(Visibility))]
	internal class RContractTerm_IsPeriodVisibility : IValueConverter
	{
		/// <summary>
		/// Конвертор.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			Visibility result = Visibility.Collapsed;

			if (value != null)
			{
				RContractTerms contractTerm = (RContractTerms)value;

				// Only Limited makes this visible. Date, LimitedListValues and None all collapse
				// it.
				if (contractTerm == RContractTerms.Limited)
					result = Visibility.Visible;
			}

			return result;
		}
		object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Доступность. Календарная дата.
	/// </summary>
	[ValueConversion(typeof(RContractTerms), typeof(bool))]
	internal class RIsAgreeDurationDateControlsEnabled : IValueConverter
	{
		/// <summary>
		/// Конвертор.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			bool result = false;

			if (value != null)
			{
				RContractTerms contractTerm = (RContractTerms)value;

				// Only Date enables the date controls. Null enables nothing.
				if (contractTerm == RContractTerms.Date)
					result = true;
			}

			return result;
		}
		object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Доступность. Список данных.
	/// </summary>
	[ValueConversion(typeof(RContractTerms), typeof(bool))]
	internal class RIsAgreeDurationListValuesControlsEnabled : IValueConverter
	{
		/// <summary>
		/// Конвертор.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			bool result = false;

			if (value != null)
			{
				RContractTerms contractTerm = (RContractTerms)value;

				// Only LimitedListValues enables the list controls.
				if (contractTerm == RContractTerms.LimitedListValues)
					result = true;
			}

			return result;
		}
		object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Доступность дополнительных полей при дополнительных параметрах.
	/// </summary>
	[ValueConversion(typeof(RContractTerms), typeof(bool))]
	internal class RIsAgreeDurationExtFiledsEnabled : IValueConverter
	{
		/// <summary>
		/// Конвертор.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			bool result = false;

			if (value != null)
			{
				RContractTerms contractTerm = (RContractTerms)value;

				// Both Limited and LimitedListValues enable the extra fields. Date and None leave
				// them disabled.
				if (contractTerm == RContractTerms.Limited || contractTerm == RContractTerms.LimitedListValues)
					result = true;
			}

			return result;
		}
		object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Доступность.
	/// </summary>
	[ValueConversion(typeof(RContractTerms), typeof(bool))]
	internal class RIsAgreeDurationControlsEnabled : IValueConverter
	{
		/// <summary>
		/// Конвертор.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			bool result = false;

			if (value != null)
			{
				RContractTerms contractTerm = (RContractTerms)value;

				// Only Limited enables these controls. LimitedListValues has its own converter.
				if (contractTerm == RContractTerms.Limited)
					result = true;
			}

			return result;
		}
		object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Доступность списка установления ставки типовой карточки.
	/// </summary>
	[ValueConversion(typeof(RPosibleLinkingCard), typeof(bool))]
	internal class RIsCanShowGroupTypicalCardParamsEnabled : IValueConverter
	{
		/// <summary>
		/// Конвертор.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			bool result = true;

			// No null check. Unboxing a null value throws NullReferenceException, and a value of
			// another type throws InvalidCastException.
			RPosibleLinkingCard type = (RPosibleLinkingCard)value;

			// Both Prohibited and None disable the list. Every other member enables it.
			if (type == RPosibleLinkingCard.Prohibited || type == RPosibleLinkingCard.None)
				result = false;

			return result;
		}
		object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}

/*
 * Turns values supplied by WPF bindings into text, visibility and enabled state for the bank
 * product group view. Three converters pick one '|'-separated part of a collection item's Name,
 * chosen by a count. One joins labels for five tariff flags, one decides whether a menu entry is
 * enabled from the credit method and the menu caption, and the rest show a panel only when the
 * selected TreeMenuItem has one exact name. Multi-value converters read their inputs by position,
 * so bindings must supply them in the order each Convert reads them. ConvertBack throws
 * NotImplementedException in every converter, so bindings must be one-way.
 */
namespace QUARATOR.BankProduct.DALDAVEL.Views
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using QUARATOR.Collection;
	using QUARATOR.Business.Core;
    using QUARATOR.BankProduct.Product;
	using QUARATOR.BankProduct.DALDAVEL.ViewModels;

	/// <summary>
	/// Конвертор. Дательный суффикс.
	/// </summary>
	[ValueConversion(typeof(IStandardCollectionItem), typeof(Visibility))]
	internal class RSuffixDativeConverter : IValueConverter
	{
		/// <summary>
		/// Конвертор.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// An empty string is returned for null or for a value that is not an
			// IStandardCollectionItem.
			string result = string.Empty;

			if (value != null)
			{
				IStandardCollectionItem sci = value as IStandardCollectionItem;
				if (sci != null)
				{
					// Name must hold at least four '|'-separated parts, because index 3 is read
					// directly; with fewer parts the indexer throws IndexOutOfRangeException.
					string[] strs = sci.Name.Split('|');
					result = strs[3];
				}
			}

			return result;
		}
		object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Конвертор. Период.
	/// </summary>
	[ValueConversion(typeof(object), typeof(string))]
	internal class RSuffixPeriodConverter : IMultiValueConverter
	{
		/// <summary>
		/// Конвертор.
		/// </summary>
		public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
		{
			string result = string.Empty;

			if (value != null)
			{
				// Inputs are read by position: the item, then two counts, so the array needs at
				// least three elements. A count bound as a boxed int rather than a decimal becomes
				// null through 'as decimal?', which sends the choice to part 3.
				IStandardCollectionItem sci = value[0] as IStandardCollectionItem;
				decimal? number = value[1] as decimal?;
				decimal? teen = value[2] as decimal?;

				if (sci != null)
				{
					string[] strs = sci.Name.Split('|');

					// Part 3 is used when both counts equal 1 or when either count is missing,
					// otherwise part 4. Example: number 1 and teen 1 give part 3, number 1 and
					// teen 2 give part 4, and a null teen gives part 3 whatever number is. When
					// part 4 can be chosen, Name needs at least five parts.
					if (number.HasValue && teen.HasValue)
					{
						if (number == 1 && teen == 1)
							result = strs[3];
						else
							result = strs[4];
					}
					else
						result = strs[3];
				}
			}

			return result;
		}
		object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Конвертор. Окочание.
	/// </summary>
	[ValueConversion(typeof(object), typeof(string))]
	internal class RSuffixConverter : IMultiValueConverter
	{
		/// <summary>
		/// Конвертор.
		/// </summary>
		public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
		{
			string result = string.Empty;

			if (value != null)
			{
				// Only the item and one count are read here, so two elements suffice.
				IStandardCollectionItem sci = value[0] as IStandardCollectionItem;
				decimal? number = value[1] as decimal?;

				if (sci != null)
				{
					string[] strs = sci.Name.Split('|');
					// A missing count picks part 2. Example: 1 gives part 2, 3 gives part 3, 7 or
					// 21 give part 4, 0 or a negative count give part 2, and 4.5 lies between 1
					// and 5, so it gives part 3.
					if (!number.HasValue)
						result = strs[2];
					else
					{
						if (number > 1 && number < 5)
							result = strs[3];
						else if (number >= 5)
							result = strs[4];
						else
							result = strs[2];
					}
				}
			}

			return result;
		}
		object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Конвертор. Окончание тарифа.
	/// </summary>
	[ValueConversion(typeof(object), typeof(string))]
	internal class RTariffPropertiesToNameConverter : IMultiValueConverter
	{
		/// <summary>
		/// Конвертор.
		/// </summary>
		public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
		{
			// An empty string comes back for a null array or when no flag is true; the array needs
			// at least five elements, since each index is read directly.
			string result = string.Empty;

			if (value != null)
			{
				bool? isOper = value[0] as bool?;
				// A flag counts only when it is a boxed true; false, null or a non-bool value adds
				// nothing.
				if ((bool?)isOper == true)
				{
					result = "операционный тариф";
				}

				// Each true flag appends its label in this fixed order, the first one found
				// starting the string and later ones joined with ', '. Example: only flags 0 and 2
				// true give 'операционный тариф, пск'.
				bool? isAttached = value[1] as bool?;
				if ((bool?)isAttached == true)
				{
					if (string.IsNullOrEmpty(result))
						result = "не привязан к счёту";
					else
						result += ", не привязан к счёту";
				}

				bool? isPSK = value[2] as bool?;
				if ((bool?)isPSK == true)
				{
					if (string.IsNullOrEmpty(result))
						result = "пск";
					else
						result += ", пск";
				}
				
				bool? isProfit = value[3] as bool?;
				if ((bool?)isProfit == true)
				{
					if (string.IsNullOrEmpty(result))
						result = "материальная выгода";
					else
						result += ", материальная выгода";
				}

				bool? isFix = value[4] as bool?;
				if ((bool?)isFix == true)
				{
					if (string.IsNullOrEmpty(result))
						result = "ставки фикс";
					else
						result += ", ставки фикс";
				}
			}

			return result;
		}
		object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Видимость. Пункт меню Метрика.
	/// </summary>
	[ValueConversion(typeof(TreeMenuItem), typeof(Visibility))]
	internal class RAccountAFMenuItem_Visibility : IValueConverter
	{
		/// <summary>
		/// Конвертор.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Collapsed is kept for null and for any item whose Name differs; the direct cast
			// throws InvalidCastException for a non-null value that is not a TreeMenuItem.
			Visibility result = Visibility.Collapsed;

			if (value != null)
			{
				TreeMenuItem tmi = (TreeMenuItem)value;
				// The string comparison is exact and case-sensitive, so the menu caption must
				// match character for character.
				if (tmi.Name == "Метрика")
				{
					result = Visibility.Visible;
				}
			}

			return result;
		}
		object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Видимость. Пункт меню Основные.
	/// </summary>
	[ValueConversion(typeof(TreeMenuItem), typeof(Visibility))]
	internal class RMainMenuItem_Visibility : IValueConverter
	{
		/// <summary>
		/// Конвертор.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			Visibility result = Visibility.Collapsed;

			if (value != null)
			{
				TreeMenuItem tmi = (TreeMenuItem)value;
				// Same pattern as the converter above, keyed to a different caption; each of these
				// visibility converters shows its panel for exactly one menu name.
				if (tmi.Name == "Основные")
				{
					result = Visibility.Visible;
				}
			}

			return result;
		}
		object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Доступность пунктов меню.
	/// </summary>
	[ValueConversion(typeof(object), typeof(bool))]
	internal class RIsMenuItemEnabled : IMultiValueConverter
	{
		/// <summary>
		/// Конвертор.
		/// </summary>
		public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
		{
			// Enabled unless one of the two caption rules below disables it; a null array and any
			// caption other than the three named ones stay enabled.
			bool result = true;

			// объявление
			string strValue = null;
			bool? boolValue = null;
			decimal? decValue = null;
			RMethodOfCreditTypes mct = RMethodOfCreditTypes.None;
			IStandardCollectionItem sci = null;

			if (value != null)
			{
				// Positions: 0 is a flag, 1 the credit method as a decimal, 2 a collection item
				// and 3 the menu caption, so at least four elements are required.
				strValue = value[3] as string;
				boolValue = value[0] as bool?;
				decValue = value[1] as decimal?;
				// The decimal is truncated toward zero into an int before the enum cast, so 2.9
				// becomes 2; a value outside the int range throws OverflowException. A missing or
				// non-decimal value gives None.
				if(decValue.HasValue)
					mct = (RMethodOfCreditTypes)(int)decValue.Value;
				else
					mct = RMethodOfCreditTypes.None;
				sci = value[2] as IStandardCollectionItem;
				
				// приходных операций для метода МО нет + меню "График ссуды", приходных операций для метода МВ нет + меню "График %%"
				if (strValue == "График ссуды" || strValue == "График %%")
				{
					// 'boolValue == false' holds only for a real false, so a null flag does not
					// disable. For these two captions a null collection item also disables the
					// entry.
					if (boolValue == false || mct == RMethodOfCreditTypes.LinearPayment || sci == null)
					{
						result = false;
					}
				}

				// приходных операций для метода МО нет + меню "Погашения"
				else if (strValue == "Погашения")
				{
					// Same rule as above but without the collection-item test, so a null item
					// leaves this entry enabled.
					if (boolValue == false || mct == RMethodOfCreditTypes.LinearPayment)
					{
						result = false;
					}
				}
			}

			return result;
		}
		object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Видимость. Пункт меню Расчётов.
	/// </summary>
	[ValueConversion(typeof(TreeMenuItem), typeof(Visibility))]
	internal class RAccountSetlMenuItem_Visibility : IValueConverter
	{
		/// <summary>
		/// Конвертор.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			Visibility result = Visibility.Collapsed;

			if (value != null)
			{
				TreeMenuItem tmi = (TreeMenuItem)value;
				if (tmi.Name == "Расчёты")
				{
					result = Visibility.Visible;
				}
			}

			return result;
		}
		object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Видимость. Пункт меню Тарифов.
	/// </summary>
	[ValueConversion(typeof(TreeMenuItem), typeof(Visibility))]
	internal class RAccountTariffMenuItem_Visibility : IValueConverter
	{
		/// <summary>
		/// Конвертор.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			Visibility result = Visibility.Collapsed;

			if (value != null)
			{
				TreeMenuItem tmi = (TreeMenuItem)value;
				if (tmi.Name == "Тарифы")
				{
					result = Visibility.Visible;
				}
			}

			return result;
		}
		object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Видимость. Пункт меню Пониженная СН.
	/// </summary>
	[ValueConversion(typeof(TreeMenuItem), typeof(Visibility))]
	internal class RAccountSISMenuItem_Visibility : IValueConverter
	{
		/// <summary>
		/// Конвертор.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			Visibility result = Visibility.Collapsed;

			if (value != null)
			{
				TreeMenuItem tmi = (TreeMenuItem)value;
				if (tmi.Name == "Пониженная СН")
				{
					result = Visibility.Visible;
				}
			}

			return result;
		}
		object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Видимость. Пункт меню Основная СН.
	/// </summary>
	[ValueConversion(typeof(TreeMenuItem), typeof(Visibility))]
	internal class RAccountMISMenuItem_Visibility : IValueConverter
	{
		/// <summary>
		/// Конвертор.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			Visibility result = Visibility.Collapsed;

			if (value != null)
			{
				TreeMenuItem tmi = (TreeMenuItem)value;
				if (tmi.Name == "Основная СН")
				{
					result = Visibility.Visible;
				}
			}

			return result;
		}
		object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Видимость. Пункт меню Классификация ЦБ.
	/// </summary>
	[ValueConversion(typeof(TreeMenuItem), typeof(Visibility))]
	internal class RAccountCBMenuItem_Visibility : IValueConverter
	{
		/// <summary>
		/// Конвертор.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			Visibility result = Visibility.Collapsed;

			if (value != null)
			{
				TreeMenuItem tmi = (TreeMenuItem)value;
				if (tmi.Name == "Классификация ЦБ")
				{
					result = Visibility.Visible;
				}
			}

			return result;
		}
		object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Видимость. Пункт меню Счета - Банковские счета или Ссуды.
	/// </summary>
	[ValueConversion(typeof(TreeMenuItem), typeof(Visibility))]
	internal class RAccountMainMenuItem_Visibility : IValueConverter
	{
		/// <summary>
		/// Конвертор.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			Visibility result = Visibility.Collapsed;

			if (value != null)
			{
				TreeMenuItem tmi = (TreeMenuItem)value;
				if (tmi.Name == "Счета")
				{
					result = Visibility.Visible;
				}
			}

			return result;
		}
		object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}

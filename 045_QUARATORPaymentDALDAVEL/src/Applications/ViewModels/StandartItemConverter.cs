/*
 * Provides two pieces for the payment screens: a one-way WPF converter that shows a collection
 * item as its Name text, and a service adapter that sends a bank correspondent account and a
 * visible-area ID as inputs and declares an agreement ID as output. The adapter's properties are
 * tied to named service parameters through RServiceProperty attributes rather than through code.
 */
using System;
using System.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using QUARATOR.Collection;
using QUARATOR.Business.Core;
using QUARATOR.Common;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
	#region StandartItemConverter
	/// <summary>
	/// Конвертер для документов для добавления в группу
	/// </summary>
	[ValueConversion(typeof(object), typeof(string))]
	public class StandardItemConverter : IValueConverter
	{
		/// <summary>
		/// Конвертер в text
		/// </summary>
		/// <param name="value">Объект</param>
		/// <param name="targetType">Тип</param>
		/// <param name="parameter">Параметр</param>
		/// <param name="culture">Региональные стандарты</param>
		/// <returns>Целевой объект</returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// если объект не определен
			string converted = "";

			// A null value leaves the empty string, so an unset binding shows blank text.
			if (value != null)
			{
				// The value must implement both interfaces; any other object throws
				// InvalidCastException instead of yielding empty text.
				converted = ((IName)(IStandardCollectionItem)value).Name;
			}

			return converted;
		}

		/// <summary>
		/// Конвертер из text
		/// </summary>
		/// <param name="value">Целевой объект</param>
		/// <param name="targetTypes">Тип</param>
		/// <param name="parameter">Параметр</param>
		/// <param name="culture">Региональные стандарты</param>
		/// <returns>Объект</returns>
		public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
		{
			// Conversion back is not supported; a two-way binding would write null to its source.
			return null;
		}
	}
	#endregion StandartItemConverter
	
	#region RGroups
#pragma warning disable 1591

	[RServiceName("PAY_TEMPLATE.GetAgreeIDByBKAC", AutoAddErrorParam = true)]
    public class RGetAgreeIDByBKAC : RExecServiceAdapter
    {



        #region конструкторы
        /// <summary>
        /// Only the two inputs are set here; ResultAgreeID keeps its default 0 within this class.
        /// </summary>
        public RGetAgreeIDByBKAC(string BankKorrAccount, decimal VisibleAreaID)
        {
            this.BankKorrAccount = BankKorrAccount;
            this.VisibleAreaID = VisibleAreaID;
        }
        #endregion

        [RServiceProperty("p_nN43BKAC", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Varchar2)]
        public string BankKorrAccount { get; set; }
        [RServiceProperty("p_nN30VAID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal VisibleAreaID { get; set; }
        /// <summary>
        /// Marked Output, so it is the one property read from the service's parameter rather than
        /// sent to it.
        /// </summary>
        [RServiceProperty("p_nN30AGID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
        public decimal ResultAgreeID { get; set; }
    }
#pragma warning restore 1591
	#endregion RGroups
}

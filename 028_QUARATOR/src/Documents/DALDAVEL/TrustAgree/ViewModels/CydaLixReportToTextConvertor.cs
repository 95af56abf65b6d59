/*
 * Turns a selected CydaLixReport into display text for a WPF binding. A report shows as its
 * ShortName and Name joined by a comma. Any other value, null included, shows the placeholder.
 * ConvertBack returns null for any input.
 */
using System;
using System.Windows.Data;
using System.Globalization;

using QUARATOR.Helpers;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Collection;

namespace QUARATOR.Documents.DALDAVEL.TrustAgree.ViewModels
{
    /// <summary>
    /// Конвертер для вывода выбранного отчета операции в текст
    /// </summary>
    public class CydaLixReportToTextConvertor: IValueConverter
    {
        /// <summary> 
        /// Возвращает или задает значение CalcBinding.FalseToVisibility
        /// </summary>
        public QUARATOR.View.Core.CalcBinding.FalseToVisibility FalseToVisibility
        {
            get;
            set;
        }

        #region Члены IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This text stays when the value is not a CydaLixReport. For example, ShortName "R1"
            // and Name "Balance" give "R1, Balance".
            string result = "< не задан >";

            CydaLixReport item = value as CydaLixReport;
            if (item != null)
            {
                    result = String.Format("{0}, {1}", item.ShortName, item.Name);
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}

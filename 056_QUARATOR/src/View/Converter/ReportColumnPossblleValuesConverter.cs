/*
 * Looks up the list of possible values of a report column, with the report and column named in a
 * "Report.Column" binding parameter. The first converter returns the whole list for a selector to
 * bind to. The second maps a stored column value to its display name from that list. Both resolve
 * the report through CydaLixReport.GetReport and the column through FindByName, and throw with a
 * message when the parameter, report, column or list is missing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using QUARATOR.Business.Settings.ReportSettings;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.View.Converter
{    
    using Environment = System.Environment;
    /// <summary>
    /// Конвертер для возможных значений колонок в настройках отчета
    /// </summary>
    [ValueConversion(typeof(string), typeof(System.Collections.IEnumerable))]
    public class ReportColumnPossblleValuesConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter == null)
            {
                throw new NullReferenceException("parameter должн  быть строкой содержащая имя отчетаи имя колонки, разделитель 'точка' .");
            }

            // Only the first two '.'-separated parts are used, so a column name containing a dot
            // is cut at that dot; for example, "R.A.B" asks for column "A".
            string[] lParamArr = parameter.ToString().Split(new char[] { '.' });
            if (lParamArr.Length < 2)
            {
                throw new System.Exception(string.Format("parameter должн быть строкой содержащая имя отчета и имя колонки, разделитель 'точка' .{0} Передана '{1}'", Environment.NewLine, parameter));
            }
            // The bound value is ignored; the list depends only on the parameter.
            return Convert(lParamArr[0], lParamArr[1]);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion

        /// <summary>
        /// Can be called directly with the two names; the binding path above calls it after
        /// splitting the parameter.
        /// </summary>
        public System.Collections.IEnumerable  Convert(string reportName, string parametrName)
        {
            if (!REnvironment.Current.SQLInitialized)
            {
                // Before SQL initialization an empty list is returned and no report is looked up.
                return new List<object>();
            }

            CydaLixReport lRe;
            try
            {
                lRe = CydaLixReport.GetReport(reportName);
            }
            catch (Exception)
            {
                // Any failure from GetReport is replaced by a "report not found" exception; the
                // original exception is not kept as the inner exception.
                throw new System.Exception(string.Format("Не найден отчет '{0}'", reportName));
            }
            RReportColumn lCol = lRe.Columns.FindByName(parametrName);                    
                        
            if (lCol == null)
            {
                throw new System.Exception(string.Format("В отчёте '{0}'  найдена колонка '{1}'", reportName, parametrName));
            }
            if (!lCol.HasPossibleValues)
            {
                throw new System.Exception(string.Format("В отчёте '{0}' колонка '{1}' не имеет списка возможных значений", reportName, parametrName));
            }

            return lCol.PossibleValues;
         }
    }

    /// <summary>
    /// Конвертер для возможных значений выбанной колонки в настройках отчета
    /// </summary>    
    [ValueConversion(typeof(string), typeof(string))]
    public class ReportColumnSelectedPossblleValuesConverterOld : IValueConverter
    {
        #region IValueConverter Members        
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                // A null value returns null before the parameter is checked, so a missing
                // parameter only throws once a value arrives.
                return null;
            }
            if (parameter == null)
            {
                throw new NullReferenceException("parameter должн  быть строкой содержащая имя отчетаи имя колонки, разделитель 'точка' .");
            }

            string[] lParamArr = parameter.ToString().Split(new char[] { '.' });
            if (lParamArr.Length < 2)
            {
                throw new System.Exception(string.Format("parameter должн быть строкой содержащая имя отчета и имя колонки, разделитель 'точка' .{0} Передана '{1}'", Environment.NewLine, parameter));
            }

            string lRpName = lParamArr[0];
            string lColName = lParamArr[1];            
            CydaLixReport lRe;
            try
            {
                // Unlike the first converter, this one has no SQL-initialization check, so the
                // report is looked up at once.
                lRe = CydaLixReport.GetReport(lRpName);
            }
            catch (Exception)
            {
                throw new System.Exception(string.Format("Не найден отчет '{0}'", lRpName));
            }
            RReportColumn lCol = lRe.Columns.FindByName(lColName);

            if (lCol == null)
            {
                throw new System.Exception(string.Format("В отчёте '{0}'  найдена колонка '{1}'", lRpName, lColName));
            }
            if (!lCol.HasPossibleValues)
            {
                throw new System.Exception(string.Format("В отчёте '{0}' колонка '{1}' не имеет списка возможных значений", lRpName, lColName));
            }

            foreach (INamedValue lIt in lCol.PossibleValues)
            {
                // Values are compared by their ToString text, so the number 5 matches the text
                // "5". The first match returns its Name, and no match returns the value unchanged.
                if (lIt.Value.ToString() == value.ToString())
                {
                    return lIt.Name;
                }
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}

/*
 * Backs a window that lists a report's errors and warnings and lets the user either confirm saving
 * or abandon it. It also supplies a converter that turns the type names of error sources into
 * Russian labels for display. The window passes itself in. OkCommand marks the report for saving
 * and closes the window, while CancelCommand only closes it. After the window is gone, whoever
 * holds the model can read SaveReport to learn which button was used.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using QUARATOR.Core;
using QUARATOR.Common;
using System.Windows.Data;
using System.Windows.Controls;

namespace QUARATOR.ReportGeneration.ReportEditor.Editor
{
    public class WarningInfoModel
    {
        private Window parent;
        /// <summary>
        /// Starts false and is set only by Ok, and nothing here resets it, so one model records a
        /// single decision.
        /// </summary>
        private bool saveReport;
        private RErrorCollection allErrorsAndWarnings;

        public RErrorCollection AllErrorsAndWarnings
        {
            get { return allErrorsAndWarnings; }
            set { allErrorsAndWarnings = value; }
        }

        public bool SaveReport
        {
            get { return saveReport; }
        }

        public WarningInfoModel(Window parent, RErrorCollection allErrorsAndWarnings)
        {
            this.parent = parent;
            this.allErrorsAndWarnings = allErrorsAndWarnings;
        }

        #region Сохранение отчета
        private ICommand okCommand;
        /// <summary>
        /// Created on first read and cached, so every binding receives the same command instance.
        /// </summary>
        public ICommand OkCommand
        {
            get
            {
                if (okCommand == null)
                    okCommand = new RDelegateCommand(new Action(Ok));
                return okCommand;
            }
        }

        private void Ok()
        {
            // The flag is set before Close, so it is already true by the time the window closes.
            saveReport = true;
            parent.Close();
        }



        #endregion

        #region Отмена изменений
        private ICommand cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                    cancelCommand = new RDelegateCommand(new Action(Cancel));
                return cancelCommand;
            }
        }

        private void Cancel()
        {
            parent.Close();
        }




        #endregion

    }

    /// <summary>
    /// One-way converter that compares value.ToString() with known type names. For example,
    /// "RReportColumn" becomes "Колонка", and all seven template and form kinds share the label
    /// "Форма".
    /// </summary>
    public class ReportErrorTypeConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string returnString = string.Empty;
            if (value != null) {
                switch (value.ToString()) {
                    case "CydaLixReport":
                        returnString = "Отчет";
                        break;
                    case "RReportColumn":
                        returnString = "Колонка";
                        break;
                    case "RReportParameter":
                        returnString = "Параметр";
                        break;
                    case "RReportTransition":
                        returnString = "Переход";
                        break;
                    case "RReportTableForm":
                    case "RReportFormForm":
                    case "RReportFilterForm":
                    case "RReportCrystalTemplateForm":
                    case "RReportWordTemplateForm":
                    case "RReportGuptaTemplateForm":
                    case "RReportExcelTemplateForm":
                        returnString = "Форма";
                        break;


                    // Unknown names pass through as their own text, and a null value skips the
                    // switch and yields an empty string.
                    default:
                        returnString = value.ToString();
                        break;
                }
            }
            return returnString;
        }

        /// <summary>
        /// Several names share "Форма", so labels cannot be mapped back, and a two-way binding gets
        /// NotSupportedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}

/*
 * Holds the state of one report shown in the UI: its name, its parameter list, the loaded report
 * object, the data collection that runs its query, and what the user has selected. The report and
 * its collection are created lazily on first read from ReportName and ParametersString. Assigning
 * either ReportName or Report clears the cached load error, so the next read tries the load again.
 * Parameter changes and fill completion arrive as events from the collection and become either a
 * refill or this object's CollectionFilled event. A view calls FillCollection to load the data and
 * RaiseSelectionChanged to pass on the user's selection, which also recomputes SelectedID and
 * SelectedTypeID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Business.Core;
using System.Text.RegularExpressions;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using System.Windows.Controls;
using QUARATOR.Activity.Core;
using QUARATOR.Reports;
using QUARATOR.Business.DataProvider.SQL;
using QUARATOR.ReportGeneration.Export.WordExport;
using QUARATOR.Core.OperationEngine;
using System.Linq.Expressions;
using QUARATOR.Common;
using QUARATOR.Controls.Xaml;

namespace QUARATOR.ReportGeneration
{   
    public class RReportContext : ObservableObject
    {
        public IActivity Activity { get; set; }
        /// <summary>
        /// Обновить только по событию внутри 
        /// </summary>
        public bool RefreshOnlyByMyEvents { get; set; }

        /// <summary>
        /// Names of report parameters whose change triggers a refill; each is compared with the
        /// changed parameter's Name by exact, case-sensitive string equality in
        /// Parameters_ParameterValueChanged.
        /// </summary>
        List<string> _refrechOnParameterChandedList = new List<string>();
        /// <summary>
        /// Обновлять(перезаливать) при изменении параметров отчета, указанных в этом списке
        /// </summary>
        public List<string> RefrechOnParameterChandedList
        {
            get { return _refrechOnParameterChandedList; }
            set { _refrechOnParameterChandedList = value; }
        }

        /// <summary>
        /// Kept apart from the grid, so a source set before the grid exists is applied when
        /// DataGrid is assigned.
        /// </summary>
        public IEnumerable _dataGridItemsSource = null;
        /// <summary>
        /// ItemsSource для таблицы
        /// </summary>
        public IEnumerable DataGridItemsSource
        {
            get
            {
                return _dataGridItemsSource;
            }
            set
            {
                _dataGridItemsSource = value;
            }
        }
        /// <summary>
        /// Таблица отчета
        /// </summary>
        public RDataGrid _dataGrid;
        /// <summary>
        /// Таблица отчета
        /// </summary>
        public RDataGrid DataGrid
        {
            get
            {
                return _dataGrid;
            }
            set
            {
                // Assigning the grid pushes any stored items source into it; a null items source
                // leaves the grid's own ItemsSource untouched.
                _dataGrid = value;
                if (DataGridItemsSource != null)
                    _dataGrid.ItemsSource = DataGridItemsSource;
            }
        }

        public bool IsInit { get; set; }
        /// <summary>
        /// Если тип отчета word - Вьювер отчета
        /// </summary>
        public QUARATOR.ReportGeneration.Export.WordExport.RDocumentViewer DocumentViewer { get; set; }
        /// <summary>
        /// Если тип отчета RReportType.CrystalReports - Вьювер отчета
        /// </summary>
        public QUARATOR.Reports.RCrystalReportViewer CrystalReportViewer { get; set; }

        public event EventHandler CollectionFilled;
        public event SelectionChangedEventHandler SelectedChanged;
    
        /// <summary>
        /// Caches the message of a failed report load; while it is set, the Report getter returns
        /// null without retrying, until ReportName or Report is assigned again.
        /// </summary>
        private string _error;
        private CydaLixReport _report;
        public IScriptState ScriptState { get; set; }
        public CydaLixReport Report
        {
            get
            {
                if (_report == null)
                {
                    // Loads only when a name is known and no earlier load failed; an exception is
                    // swallowed into _error, so callers see a null Report rather than the
                    // exception.
                    if (ReportName != null && string.IsNullOrEmpty(_error))
                    {
                        try
                        {
                            _report = CydaLixReport.GetReport(ReportName);
                        }
                        catch (Exception ex)
                        {
                            _error = ex.Message;
                        }
                    }
                }
                return _report;
            }
            set
            {
                _report = value;
                // Keeps ReportName in step with the assigned report and clears any cached load
                // error.
                if (_report != null)
                    ReportName = _report.ShortName;
                _error = null;
            }
        }

        private string _reportName;
        public string ReportName
        {
            get { return _reportName; }
            set
            {
                _reportName = value;
                _error = null;
            }
        }

        private string _reportTempl;
        public string ReportTemplateName
        {
            get { return _reportTempl; }
            set { _reportTempl = value; }
        }


        List<NamedValue> _parameterList;
        public string ParametersString
        {
            get
            {
                // Rebuilt from ParameterList on each read, so it reflects changes made to the list
                // directly.
                return CydaLixReport.GetParameterString(ParameterList);
            }
            set
            {
                // The list is cleared first, so a null value leaves no parameters.
                ParameterList.Clear();
                if (value != null)
                {
                    // Each ';'-separated segment must look like name=value; parsing stops at the
                    // first blank segment, so "a=1;;b=2" yields only a, and a trailing ';' is
                    // harmless.
                    var parStrings = value.Split(new char[] { ';' });
                    foreach (string parString in parStrings)
                    {
                        if (string.IsNullOrWhiteSpace(parString))
                            break;

                        // The first group is greedy, so the split is at the last '=': "a=b=c"
                        // gives name "a=b" and value "c". The trimmed value is passed to
                        // NamedValue first and the name second.
                        Match match = Regex.Match(parString, @"(.*)=(.*)");
                        
                        if (match.Success)
                        {
                            ParameterList.Add(new NamedValue(match.Groups[2].Value.Trim(), match.Groups[1].Value.Trim()));
                        }
                        else
                        {
                            // A segment without '=' aborts the assignment with an exception, and
                            // the parameters parsed before it stay in the list.
                            throw new Exception("Не могу преобразовать " + parString + " в параметр ");
                        }

                    }
                }
            }


        }
        /// <summary>
        /// Created on first access, so it is never null.
        /// </summary>
        public List<NamedValue> ParameterList
        {
            get
            {
                if (_parameterList == null)
                    _parameterList = new List<NamedValue>();
                return _parameterList;
            }
        }

        internal CYDALIXCollection _sqlCollection;
        public CYDALIXCollection SqlCollection
        {
            get
            {
                // The collection is built only once a report is available; it takes the current
                // ParametersString and subscribes the fill and parameter-change handlers.
                if (_sqlCollection == null && Report != null)
                {
                    _sqlCollection = new CYDALIXCollection(Report);
                    _sqlCollection.ParseParametersString(ParametersString);
                    _sqlCollection.CollectionFilled += _sqlCollection_CollectionFilled;
                    _sqlCollection.Parameters.ParameterValueChanged += Parameters_ParameterValueChanged;
                    if (SqlCollection != null && Report != null)
                    {
                        // A null FetchCount uses the default maximum and a positive one is used as
                        // is; zero or a negative count leaves the collection's own setting.
                        if (Report.FetchCount == null)
                            SqlCollection.MaxRecordsFetchAtTime = CommonExt.GetDefaultMaxRecord();
                        else if (Report.FetchCount > 0 && Report.FetchCount != null)
                            SqlCollection.MaxRecordsFetchAtTime = Report.FetchCount.Value;

                    }
                }
                return _sqlCollection;
            }
            set
            {
                // Handlers are removed from the old collection before it is replaced, so a
                // swapped-out collection no longer refills or raises events through this context.
                if (_sqlCollection != null)
                {
                    _sqlCollection.CollectionFilled -= _sqlCollection_CollectionFilled;
                    _sqlCollection.Parameters.ParameterValueChanged -= Parameters_ParameterValueChanged;

                }
                _sqlCollection = value;
                if (_sqlCollection != null)
                {
                    if (_sqlCollection.Report != null)
                    {
                        // ReportName is taken from the collection's report through
                        // IReportReference.
                        this.ReportName = ((_sqlCollection.Report as IReportReference).ShortName);
                        // Set through the field, not the Report setter. If the report is not an
                        // CydaLixReport this stays null, and the Report getter later loads it by
                        // ReportName.
                        this._report = _sqlCollection.Report as CydaLixReport;
                    }
                    _sqlCollection.CollectionFilled += _sqlCollection_CollectionFilled;
                    _sqlCollection.Parameters.ParameterValueChanged += Parameters_ParameterValueChanged;
                }

            }
        }

        private void Parameters_ParameterValueChanged(object sender, EventArgs e)
        {
            // Refills only when the changed parameter is listed in RefrechOnParameterChandedList
            // and the whole parameter set is valid; any other change is ignored.
            var par = sender as CydaLixParameter;
            if (RefrechOnParameterChandedList != null)
            {
                var found = false;
                foreach (string name in RefrechOnParameterChandedList)
                {
                    if (name == par.Name)
                    {
                        found = true;
                        break;
                    }
                }
                if (found)
                {
                    if (_sqlCollection.Parameters.IsValid)
                        SqlCollection.Fill();
                }
            }
        }

        private void _sqlCollection_CollectionFilled(object sender, EventArgs e)
        {
            // Re-raised with this context as the sender, so subscribers need no reference to the
            // collection.
            if (CollectionFilled != null)
            CollectionFilled(this, EventArgs.Empty);
        }

        /// <summary>
        /// Новый контекст отчета
        /// </summary>
        public RReportContext()
        {

        }

        public RReportContext(string reportName, string parameterString)
        {
            this.ReportName = reportName;
            // Setting ParametersString parses it at once, so a malformed string makes the
            // constructor throw.
            this.ParametersString = parameterString;

        }

        public RReportContext(string reportName)
            : this(reportName, null)
        {
        }

        public RReportContext(IEnumerable<NamedValue> paramList)
        {
            // ReportName stays null here, so Report and SqlCollection remain null until a name or
            // a report is set.
            ParameterList.AddRange(paramList);
        }


        private IList _selectedItems;
        /// <summary>
        /// Набор выбранных пользователем объектов отчета
        /// </summary>
        public IList SelectedItems
        {
            get { return _selectedItems; }
            set
            {
                _selectedItems = value;
                RaisePropertyChanged(() => SelectedItems);
            }
        }

        private object _selectedItem;
        /// <summary>
        /// Выбранный пользователем объект отчета
        /// </summary>
        public object SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                RaisePropertyChanged(() => SelectedItem);
                // The IDs are reset first, so they end up null when the item is null, when there
                // is no collection, or when a column name is blank.
                _selectedID = null;
                _selectedTypeID = null;
                if (_selectedItem != null)
                {
                    // Reading SqlCollection here may build the collection if it does not exist
                    // yet.
                    if (this.SqlCollection != null)
                    {
                        if (!string.IsNullOrWhiteSpace(this.SqlCollection.ObjectIDColumnName))
                        {
                            _selectedID = GetSelectedDecimalValue(SqlCollection.ObjectIDColumnName);
                        }

                        if (!string.IsNullOrWhiteSpace(this.SqlCollection.TypeIDColumnName))
                        {
                            _selectedTypeID = GetSelectedDecimalValue(SqlCollection.TypeIDColumnName);
                        }
                    }
                }
                // Both ID notifications are raised even when nothing changed, so bindings re-read
                // the IDs after each selection.
                RaisePropertyChanged(() => SelectedID);
                RaisePropertyChanged(() => SelectedTypeID);
            }
        }
        private decimal? GetSelectedDecimalValue(string name)
        {
            decimal result;
            // The column value goes through its ToString text and is parsed as a decimal in the
            // current culture; a missing or non-numeric value gives null. For example, "42" gives
            // 42 and "abc" gives null.
            object o = ObjectHelper.GetSubItem(SelectedItem, name);
            if (o != null)
            {
                if (decimal.TryParse(o.ToString(), out result))
                {
                    return result;
                }
            }
            return null;
        }
        private decimal? _selectedID;
        public decimal? SelectedID
        {
            get { return _selectedID; }
        }
        private decimal? _selectedTypeID;
        public decimal? SelectedTypeID
        {
            get { return _selectedTypeID; }
        }

        /// <summary>
        /// Захлестнуть данные отчета
        /// </summary>
        public string FillCollection()
        {
            // Returns null on success or an error message otherwise; exceptions inside the fill
            // are also turned into a message instead of propagating.
            string error = null;
            try
            {
                // Parameters are re-parsed from ParametersString before each fill, so the fill
                // uses the current ParameterList values.
                this.SqlCollection.ParseParametersString(this.ParametersString);
                var invalidParams = SqlCollection.Parameters.GetNotValidParamsToString();
                // Invalid parameters stop the fill before any query runs.
                if (!string.IsNullOrEmpty(invalidParams))
                {
                    error = "В отчете " + this.ReportName + "ошибка  параметров " + Environment.NewLine + invalidParams;
                    return error;

                }
                SqlCollection.Fill(true, true);

            }
            catch (Exception ex)
            {
                error = "Ошибка выполнения запроса отчета " + this.ReportName + " " + ex.Message;
                return error;
            }
            return error;
        }

        /// <summary>
        /// Вызвать событие изменения выбранных пользователем объектов таблицы rReportControl
        /// </summary>
        public void RaiseSelectionChanged(object selItem, IList selectedItems, SelectionChangedEventArgs e)
        {
            // SelectedItems is set before SelectedItem, and SelectedItem recomputes the IDs, so
            // SelectedChanged handlers see all of them updated.
            this.SelectedItems = selectedItems;
            this.SelectedItem = selItem;
            if (SelectedChanged != null)
                try
                {
                    // An exception from a handler is shown to the user in a message box instead of
                    // propagating.
                    SelectedChanged(this, e);
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message);
                }
        }



    }
}

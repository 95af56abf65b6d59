/*
 * Shows a report's data in a grid as one phase of a workflow, either as a WPF element built from
 * the report's table form or as a WinForms MDI child window. OnGetViewModel runs
 * SetReportAndCollection, which finds the report, creates and sizes its collection and picks the
 * table and filter forms. It then builds a DataGridViewModel once. OnGetView uses that state to
 * find or create the grid. It wires the grid to the collection and view model through InitGrid,
 * SetGridValues and SetFilterArea, or through InitWinFormGrid and SetWinFormGridValues. Setup
 * errors set the _error flag through ErrorAndTerminate, and OnStarted acts on it. Parameter edits
 * can refill the collection after a 300 ms settle time, and OnTerminating stops any load that is
 * still running.
 */
namespace QUARATOR.CoreActivities.DataGrid
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Input;
	using System.Windows.Threading;
	using QUARATOR.Activity.Core;
	using QUARATOR.Business.TypeManager.Report;
	using QUARATOR.Collection;
	using QUARATOR.Collection.Builder;
	using QUARATOR.Common;
	using QUARATOR.Controls.Xaml;
	using QUARATOR.Controls.Xaml.EditParameter;
	using QUARATOR.Controls.Xaml.FilterForm;
	using QUARATOR.Core;
	using QUARATOR.Core.OperationEngine;
	using QUARATOR.View.Core;
	using QUARATOR.View.Core.Mdi;
	using QUARATOR.ViewModel.Core;
	using WinFormsDataGridView = System.Windows.Forms.DataGridView;
	using WinFormsDataGridViewSelectionMode = System.Windows.Forms.DataGridViewSelectionMode;

	public class DataGridActivity : RBasePhaseActivity, IDataGridActivity
	{
		#region Своийства

        #region OldParam

        /// <summary>
        /// Replaces the base ScriptState, which every error path in this class writes to
        /// (FilterCollectionBehavior, ErrorAndTerminate, the lazy TableConteiner and FilterElement
        /// getters, OnStarting, OnStarted).
        /// </summary>
        public void SetScriptState(IScriptState ss)
        {
            base.ScriptState = ss;
        }

        /// <summary>
        /// Plain-string view of the ReportName wrapper. Because the ReportName getter creates the
        /// wrapper on demand, reading or writing this never dereferences a null field.
        /// </summary>
        public string Report_Name
        {
            get { return this.ReportName.Value; }
            set { this.ReportName.Value = value; }
        }

		/// <summary>
		/// Lazily created backing field. Assigning null is allowed, and the next read makes a fresh
		/// empty wrapper.
		/// </summary>
		QUARATOR.Core.StringWrapper _reportName;
		[ActivityParameter(AlternativeName = "ИмяОтчета")]
		public QUARATOR.Core.StringWrapper ReportName
		{
			get
			{
				if (_reportName == null)
					_reportName = new QUARATOR.Core.StringWrapper();
				return _reportName;
			}
			set
			{
				_reportName = value;
			}
		}

        /// <summary>
        /// String view of TableFormName. A non-blank value makes SetReportAndCollection pass true
        /// for the test flag to GetFormsEnabled, and the name goes to ReportHelper.SetFrom to pick
        /// the table form.
        /// </summary>
        public string TableForm_Name
        {
            get { return this.TableFormName.Value; }
            set { this.TableFormName.Value = value; }
        }

        /// <summary>
        /// Created eagerly, and the getter also recreates it if it was set to null, so
        /// TableFormName.Value can be read without a null check.
        /// </summary>
        StringWrapper _tableFormName = new QUARATOR.Core.StringWrapper();
        [ActivityParameter(AlternativeName = "ИмяФормыТаблицы")]
        public virtual QUARATOR.Core.StringWrapper TableFormName
        {
            get
            {
                if (_tableFormName == null)
                    _tableFormName = new QUARATOR.Core.StringWrapper();
                return _tableFormName;
            }
            set
            {
                _tableFormName = value;
            }
        }

        /// <summary>
        /// String view of FilterFormName, whose value ReportHelper.SetFrom uses to pick the filter
        /// form.
        /// </summary>
        public string FilterForm_Name
        {
            get { return this.FilterFormName.Value; }
            set { this.FilterFormName.Value = value; }
        }

        /// <summary>
        /// Created eagerly, and the getter recreates it after a null assignment.
        /// </summary>
        StringWrapper _filterFormName = new QUARATOR.Core.StringWrapper();
        [ActivityParameter(AlternativeName = "ИмяФормыФильтра")]
        public virtual QUARATOR.Core.StringWrapper FilterFormName
        {
            get
            {
                if (_filterFormName == null)
                    _filterFormName = new QUARATOR.Core.StringWrapper();
                return _filterFormName;
            }
            set
            {
                _filterFormName = value;
            }
        }

        /// <summary>
        /// String view of ReportParameters. InitGrid and InitWinFormGrid give this text to
        /// ParameterExt.ParseParametersString to fill the collection's parameters, and a parse
        /// exception goes to ErrorAndTerminate.
        /// </summary>
        public string Report_Parameters
        {
            get { return this.ReportParameters.Value; }
            set { this.ReportParameters.Value = value; }
        }
		/// <summary>
		/// Lazily created like the other string wrappers.
		/// </summary>
		QUARATOR.Core.StringWrapper _reportParameters;
		[ActivityParameter(AlternativeName = "ПараметрыОтчета")]
		public virtual QUARATOR.Core.StringWrapper ReportParameters
		{
			get
			{
				if (_reportParameters == null)
					_reportParameters = new QUARATOR.Core.StringWrapper();
				return _reportParameters;
			}
			set
			{
				_reportParameters = value;
			}
		}

        /// <summary>
        /// Recomputed on every read. If FilterBehavior holds a value, it is converted to int and
        /// overwrites the cached field; otherwise the field keeps its default of 1. With a
        /// ScriptState, a value outside 0..4 adds an ERROR_PARAMS error and calls Terminate, but
        /// the value is still returned. For example, a FilterBehavior of 7 logs the error,
        /// terminates and returns 7. Values 0 to 3 select a case in SetGridValues and
        /// SetWinFormGridValues, and any other value reaches their default branch.
        /// </summary>
        public int FilterCollectionBehavior
        {
            get
            {
                if (FilterBehavior != null && !FilterBehavior.IsNull)
                    _filterCollectionBehavior = Convert.ToInt32(FilterBehavior.Value.Value);
                if (ScriptState != null)
                {
                    if (_filterCollectionBehavior < 0 ||
                        _filterCollectionBehavior > 4)
                    {
                        ScriptState.AddError(RError.ERROR_PARAMS,
                                             string.Format(
                                                 "Параметр \"ПоказыватьФильтр\" не может принимать значение={0}",
                                                 _filterCollectionBehavior));
                        Terminate();
                    }
                }
                return _filterCollectionBehavior;
            }
        }

        /// <summary>
        /// Default 1 means the MainWindow collection behavior with the grid's own filter shown.
        /// </summary>
        int _filterCollectionBehavior = 1;
        [ActivityParameter(AlternativeName = "ПоказыватьФильтр")]
        public virtual QUARATOR.Core.NumberWrapper FilterBehavior { get; set; }

        /// <summary>
        /// Reads true only when the wrapper's Value compares equal to true. It switches the grids
        /// into selection mode: full-row selection, double-click runs OkCommand, and the selection
        /// wrappers are shared with the view model.
        /// </summary>
        public bool Select_Object
        {
            get { return SelectObject.Value == true; }
            set
            {
                SelectObject.Value = value;
            }
        }

		/// <summary>
		/// Lazily created with false, so selection mode is off unless the parameter is given.
		/// </summary>
		QUARATOR.Core.BoolWrapper _selectObject;
		[ActivityParameter(AlternativeName = "ВыбиратьОбъект")]
		public virtual QUARATOR.Core.BoolWrapper SelectObject
		{
			get
			{
				if (_selectObject == null)
					_selectObject = new QUARATOR.Core.BoolWrapper(false);
				return _selectObject;
			}
			set
			{
				_selectObject = value;
			}
		}

        /// <summary>
        /// Тип, выделенного объекта.
        /// </summary>
        [ActivityParameter(AlternativeName = "ТипВыбранногоОбъекта")]
        public virtual QUARATOR.Core.NumberWrapper TypeSelectedObject { get { return typeSelectedObject; } set { typeSelectedObject = value; } }
        /// <summary>
        /// This wrapper instance is assigned to dataGridViewModel.TypeSelectedObject in selection
        /// mode, so the activity and the view model hold the same object.
        /// </summary>
        QUARATOR.Core.NumberWrapper typeSelectedObject = new QUARATOR.Core.NumberWrapper();

        /// <summary>
        /// Идентификатор выбранного объекта.
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдентификаторВыбранногоОбъекта")]
        public virtual QUARATOR.Core.NumberWrapper IdSelectedObject { get { return idSelectedObject; } set { idSelectedObject = value; } }
        /// <summary>
        /// Shared with dataGridViewModel.IdSelectedObject in selection mode, in the same way as
        /// TypeSelectedObject.
        /// </summary>
        QUARATOR.Core.NumberWrapper idSelectedObject = new QUARATOR.Core.NumberWrapper();

        /// <summary>
        /// Дополнительные параметры выбранного обхекта.
        /// </summary>
        [ActivityParameter(AlternativeName = "ДополнительныеПараметрыВыбранногоОбъекта")]
        public virtual QUARATOR.Core.StringWrapper DopParamsSelectedObject { get { return _dopParamsSelectedObject; } set { _dopParamsSelectedObject = value; } }
        /// <summary>
        /// Shared with dataGridViewModel.DopParamsSelectedObject in selection mode.
        /// </summary>
        QUARATOR.Core.StringWrapper _dopParamsSelectedObject = new QUARATOR.Core.StringWrapper();

        /// <summary>
        /// True only when InsertFilterInTable is set, holds a value and that value is not false.
        /// OnGetView passes it as insertFilterInTable, which decides whether InitGrid wraps the
        /// table in Filter_Base2 or calls SetFilterArea to stack the filter element above the
        /// table.
        /// </summary>
        public bool _InsertFilterInTable
        {
            get
            {
                if (InsertFilterInTable != null && !InsertFilterInTable.IsNull)
                    if (InsertFilterInTable.Value != false)
                        return true;
                return false;
            }
        }

        /// <summary>
        /// Встраивать фильтр в таблицу.
        /// </summary>
        [ActivityParameter(AlternativeName = "ВстраиватьФильтрВТаблицу")]
        public virtual QUARATOR.Core.BoolWrapper InsertFilterInTable { get; set; }

        /// <summary>
        /// Это параметр комбинированный обновлять коллекцию при изменении параметра.
        /// </summary>
        [ActivityParameter(AlternativeName = "ОбновлятьКоллекциюПриИзмененииПараметра")]
        public virtual QUARATOR.Core.BoolWrapper ResetCollectionWhenParameterChanged
        {
            // When the wrapped value is true, InitGrid and InitWinFormGrid subscribe
            // param_ValueChanged to every collection parameter. Edits then refill the collection
            // through the debounce in StartTimerOrFillCollection.
            get { return resetCollectionWhenParameterChanged; }
            set { resetCollectionWhenParameterChanged = value; }
        }
        /// <summary>
        /// Defaults to false, so parameter edits do not refill the collection unless the parameter
        /// is set.
        /// </summary>
        QUARATOR.Core.BoolWrapper resetCollectionWhenParameterChanged = new QUARATOR.Core.BoolWrapper(false);

        /// <summary>
        /// Заголовок окна этапа.
        /// </summary>
        [ActivityParameter(AlternativeName = "ЗаголовокОкнаЭтапа")]
        public virtual QUARATOR.Core.StringWrapper PhaseWindowHeader { get; set; }

        /// <summary>
        /// Устанавливать настройки
        /// </summary>
        [ActivityParameter(AlternativeName = "УстанавливатьНастройки")]
        public virtual QUARATOR.Core.BoolWrapper SetDefaultSettingOnStart { get; set; }

        /// <summary>
        /// Used only in selection mode. True gives single-row selection in WPF and MultiSelect off
        /// in WinForms; false allows extended or multiple selection.
        /// </summary>
        bool _selectOnlyOneObject = true;
        public bool SelectOnlyOneObject
        {
            get { return _selectOnlyOneObject; }
            set
            {
                _selectOnlyOneObject = value;
            }
        }

        /// <summary>
        /// Backing field for ShowMenuFlags. It has no default, so when the parameter is absent
        /// OnGetView leaves the view model's ShowMetaDataMenu untouched.
        /// </summary>
        QUARATOR.Core.NumberWrapper _showMetaDataMenu;
        /// <summary>
        /// OnGetView formats this number with "{0:0#}" and parses it into RShowMenuFlags, so a
        /// value of 5 becomes the string "05" before parsing. A value that fails to parse throws an
        /// exception listing the meaning of the three bits.
        /// </summary>
        [ActivityParameter(AlternativeName = "ФлагиНастройкиМеню")]
        public QUARATOR.Core.NumberWrapper ShowMenuFlags
        {
            get { return _showMetaDataMenu; }
            set { _showMetaDataMenu = value; }
        }

        #endregion OldParam

		/// <summary>
		/// When true, ErrorAndTerminate and OnGetViewModel show errors through ShowExceptionMessage
		/// instead of adding them to ScriptState. SetReportAndCollection passes it on to
		/// GetFormsEnabled, and the view model is created with the same flag.
		/// </summary>
		bool _forTest = false;
		internal bool ForTest
		{
			get { return this._forTest; }
			set { this._forTest = value; }
		}

		#endregion Своийства

		#region Дополнительные свойствава

        /// <summary>
        /// Optional filter activity. SetGridValues copies it onto the RDataGrid's FilterFormAcivity
        /// whenever the two differ.
        /// </summary>
        QUARATOR.Controls.Xaml.FilterActivity _filterFormAcivity = null;
        /// <summary>
        /// Активити для работы с формами фильтра.
        /// </summary>
        public QUARATOR.Controls.Xaml.FilterActivity CustomFilterFormAcivity
        {
            get { return _filterFormAcivity; }
            set
            {
                _filterFormAcivity = value;
            }
        }

        /// <summary>
        /// Set to true as the very last step of OnTerminating, after the base termination has run.
        /// </summary>
        public bool IsTerminated { get; set; }

        /// <summary>
        /// SetReportAndCollection creates this only when it is still null, so a collection assigned
        /// beforehand is kept and only gets its fetch size and row limit adjusted.
        /// </summary>
        protected CYDALIXCollection m_SqlCollection = null;
        public CYDALIXCollection SqlCollection { get { return this.m_SqlCollection; } set { this.m_SqlCollection = value; } }

        /// <summary>
        /// SetReportAndCollection writes this field directly, which bypasses the Report setter and
        /// so leaves ReportName unchanged.
        /// </summary>
        CydaLixReport report = null;

        /// <summary>
        /// Отчет с коллекцией.
        /// </summary>
        public CydaLixReport Report
        {
            get { return report;}
            // Assigning a non-null report replaces ReportName with a new wrapper holding the
            // report's ShortName. The ReportName getter never returns null, so the check passes
            // whenever the report is non-null.
            set
            {
                report = value;
                if (report != null && ReportName != null)
                    ReportName = new StringWrapper(report.ShortName);
            }
        }

        /// <summary>
        /// Filled by InitGrid through a ref argument with the first DataGrid found in the table
        /// container, and cleared in OnTerminating.
        /// </summary>
        DataGrid m_dataGrid = null;
        protected DataGrid DataGrid
        {
            get { return this.m_dataGrid; }
            set { this.m_dataGrid = value; }
        }

        /// <summary>
        /// The same grid cast to RDataGrid, or null for a plain DataGrid. The context menu and
        /// Enter key handlers use it to reach the dynamic menu and the filter view model.
        /// </summary>
        protected RDataGrid RDataGrid
        {
            get { return this.DataGrid as RDataGrid; }
        }
        #endregion Дополнительные свойствава

		#region Дополнительные переменные
        /// <summary>
        /// Builds the table element once from _tableForm. If GetElement reports an error, the
        /// message is shown, added to ScriptState and kept in _tableConteinerError, which stops
        /// later reads from trying again. OnGetView writes the wrapped container back through the
        /// setter.
        /// </summary>
        public FrameworkElement TableConteiner
        {
            get
            {
                if (_conteiner == null && _tableForm != null && String.IsNullOrEmpty(_tableConteinerError))
                {
                    _conteiner = _tableForm.GetElement(out _tableConteinerError);
                    if (!String.IsNullOrEmpty(_tableConteinerError))
                    {
                        REnvironment.Current.ShowExceptionMessage(new Exception(_tableConteinerError));
                        base.ScriptState.AddError(RError.SYS_ERROR, _tableConteinerError);
                    }
                }
                return _conteiner;
            }
            set { _conteiner = value; }
        }
        /// <summary>
        /// A non-empty value here blocks any further GetElement calls for the table form.
        /// </summary>
        string _tableConteinerError = null;
        protected FrameworkElement _conteiner;

        /// <summary>
        /// Builds the filter element from _filterForm on demand. Unlike TableConteiner, a stored
        /// error does not block later attempts, so each read while the element is still null calls
        /// GetElement again and may report the error again.
        /// </summary>
        public FrameworkElement FilterElement
        {
            get
            {
                if (_filterElement == null && _filterForm != null)
                {
                    _filterElement = _filterForm.GetElement(out _filterError);
                    if (!String.IsNullOrEmpty(_filterError))
                    {
                        REnvironment.Current.ShowExceptionMessage(new Exception(_filterError));
                        base.ScriptState.AddError(RError.SYS_ERROR, _filterError);
                    }
                }
                return _filterElement;
            }
            set { _filterElement = value; }
        }
        string _filterError = null;
        FrameworkElement _filterElement;

        /// <summary>
        /// Both forms are chosen by ReportHelper.SetFrom in SetReportAndCollection. A null
        /// _tableForm there ends setup with an error.
        /// </summary>
        protected RReportXamlForm _tableForm = null;
        RReportXamlForm _filterForm = null;

        /// <summary>
        /// The name actually used for the lookup, taken from ReportName or else from
        /// Report.ShortName.
        /// </summary>
        private string reportName;
        /// <summary>
        /// Created once in OnGetViewModel and then used by both grid paths, the context menu
        /// handlers and the filter wiring.
        /// </summary>
        protected DataGridViewModel dataGridViewModel;

        public System.Collections.IList SelectedItems { get; internal set; }

        /// <summary>
        /// Set by ErrorAndTerminate when an error was recorded without throwing. OnStarted checks
        /// it, terminates child activities and then terminates this activity.
        /// </summary>
        bool _error = false;
        System.Exception _errorException = null;
        public Exception ErrorException { get { return _errorException; } }

        /// <summary>
        /// A background-priority timer used to delay refills until parameter edits have stopped for
        /// 300 ms.
        /// </summary>
        private DispatcherTimer _dispatcherTimer = new DispatcherTimer(DispatcherPriority.Background);
        /// <summary>
        /// Time of the most recent parameter change, or null before the first one.
        /// </summary>
        private DateTime? _lactChanded = null;

        #endregion Дополнительные переменные

		#region Конструкторы
		/// <param name="scriptState">устанавливается в качестве прав пользователя</param>
		public DataGridActivity(IScriptState scriptState) : base(scriptState)
		{
		}
		/// <summary>
		/// Passes a null ScriptState. Until SetScriptState is called, ErrorAndTerminate (outside
		/// test mode) throws instead of recording errors.
		/// </summary>
		public DataGridActivity() : this(null)
		{
		}

		#endregion Конструкторы

		#region Методы
        /// <summary>
        /// Finds the report in this order: the ReportName wrapper, then Report.ShortName, then the
        /// first operation document's PrimaryObjectID, then a lookup by name. It then sets up the
        /// collection and chooses the forms. ErrorAndTerminate usually returns rather than throws,
        /// so execution can continue past a failed step.
        /// </summary>
        protected void SetReportAndCollection()
		{
            // The wrapper's name takes precedence; Report.ShortName is used only when the wrapper
            // is null.
            if(ReportName != null)
                reportName = ReportName.Value;
            else if (Report!=null)
                reportName = Report.ShortName;

            decimal id;
            // With no name and no report, falls back to the first operation document's primary
            // object id. Only RReportNotFoundException is caught here, and it is turned into an
            // error message that includes the id.
            if (String.IsNullOrWhiteSpace(reportName) && report == null)
            {
                if (ScriptState.OperationDocuments.Count > 0)
                {
                    id =-1;
                    try
                    {
                        id = ScriptState.OperationDocuments[0].PrimaryObjectID;
                        report = CydaLixReport.GetReport(id);
                    }
                    catch (RReportNotFoundException)
                    {
                        ErrorAndTerminate("Не найден отчет"+id+" переданный через N02");
                    }
                }
                if (report == null)
                    ErrorAndTerminate("Пустое имя отчета");
            }

            // Looks the report up by name. Any exception is swallowed and treated as "not found",
            // which produces the error that quotes the name.
            if (report == null)
            {
                CydaLixReport reportNew = null;
                try
                {
                    reportNew = CydaLixReport.GetReport(reportName);
                }
                catch (Exception)
                {
                }
                if (reportNew == null)
                    ErrorAndTerminate("Отчет с именем \"" + reportName + "\" не найден");
                report = reportNew;
            }


            if (SqlCollection == null && Report!=null)
                SqlCollection = new CYDALIXCollection(Report);

            // Fetch size: a null FetchCount uses the default from CommonExt, a positive one is
            // copied, and zero or a negative value leaves the collection's own setting. For
            // example, FetchCount 200 fetches 200 rows at a time, and 0 changes nothing.
            if(SqlCollection!=null&& Report != null)
            {
                if (Report.FetchCount == null)
                    SqlCollection.MaxRecordsFetchAtTime = CommonExt.GetDefaultMaxRecord();
                else
                {
                    if (Report.FetchCount > 0)
                        SqlCollection.MaxRecordsFetchAtTime = Report.FetchCount.Value;
                }
            }

            // Зададим лимит на количество отборанных данных из коллекции
            long? limit = QUARATOR.Common.REnvironment.Current.SystemPreferences.GetGridActivityRowsLimit();
            // A limit from the system preferences caps the total number of rows the collection may
            // hold.
            if (limit.HasValue)
                SqlCollection.MaxRows = limit.Value;

            // Forms are chosen only once. The test flag given to GetFormsEnabled is true when
            // ForTest is set or a table form name is given. The collection's current parameter
            // values are passed along, and a failure in SetFrom is only written to the protocol,
            // leaving the forms null for the check below.
            if (_tableForm == null)
            {
                bool ForTest_Internal = ForTest;
                // пока исключение если выяснится что это не работает отдель для тестов ищем
                if (!ForTest_Internal)
                    if (!System.String.IsNullOrWhiteSpace(TableFormName.Value))
                        ForTest_Internal = true;
                var paramList = SqlCollection.SqlParametersToNamedValues();
                var reportForms = report.GetFormsEnabled(ScriptState, ForTest_Internal, paramList);
                try
                {
                    ReportHelper.SetFrom(reportForms, out _tableForm, out _filterForm, TableFormName.Value, FilterFormName.Value);
                }
                catch (System.Exception ex)
                {
                    REnvironment.Current.Protocol.PutExceptionMessage(ex);
                }
            }
            // With no table form the activity cannot show anything, so it records the error,
            // naming the requested form if there was one, and stops.
            if (_tableForm == null)
            {
                if (System.String.IsNullOrWhiteSpace(TableFormName.Value))
                    ErrorAndTerminate("Нет разрешенной табличной формы");
                else
                    ErrorAndTerminate(string.Format("Нет разрешенной табличной формы c именем '{0}'", TableFormName.Value));
                return;
            }
		}

        /// <summary>
        /// Reports an error by the first route that applies: shown on screen in test mode, added to
        /// ScriptState, or thrown and kept in ErrorException when there is no ScriptState. It does
        /// not call Terminate itself. In the first two routes it sets _error so that OnStarted ends
        /// the activity.
        /// </summary>
        private void ErrorAndTerminate(string error)
        {
            if (ForTest)
                REnvironment.Current.ShowExceptionMessage(error, null);
            else if (ScriptState != null)
                ScriptState.AddError(RError.ERROR_PARAMS, error);
            else
            {
                _errorException = new Exception(error);
                throw _errorException;
            }
            _error = true;
        }

        /// <summary>
        /// Uses state that only OnGetViewModel sets (_tableForm, SqlCollection, dataGridViewModel).
        /// A table form marked UseWinForm gets a WinForms MDI child window of 900×500 with a docked
        /// RDataGridView; otherwise the WPF container from the form is used.
        /// </summary>
        protected override IView OnGetView()
        {
            #region To Win Form
            if (_tableForm != null && _tableForm.UseWinForm)
            {
                RMdiChildForm nform = new RMdiChildForm();
                nform.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                RDataGridView dataGridView = new RDataGridView();
                // On a remote machine the WinForms grid uses a scrollbar mode meant for a
                // connected data source.
                if (REnvironment.Current.IsRemoteMachine)
                    dataGridView.dataGridView.ScrollBarMode = DataGridViewScrollBarMode.EnableWithoutBindingOnConnectedDataSource;
                dataGridView.ItemsSource = this.SqlCollection;
                dataGridView.CreateColumns(_tableForm as RReportTableForm);
                dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
                nform.Controls.Add(dataGridView);
                nform.Width = 900;
                nform.Height = 500;
                InitWinFormGrid(this.Report, this.SqlCollection, this.Report_Parameters, this.FilterCollectionBehavior, dataGridView, dataGridViewModel, gridForm_KeyDown, _InsertFilterInTable);
                return nform;
            }
            #endregion To Win Form
            // Reading TableConteiner builds the element if needed. The local copy goes in by ref
            // because InitGrid may replace it with a wrapper, and it is written back at the end.
            FrameworkElement tableConteiner = this.TableConteiner;
            InitGrid(this.Report, this.SqlCollection, this.Report_Parameters, this.FilterCollectionBehavior, ref m_dataGrid, ref tableConteiner, dataGridViewModel, gridForm_KeyDown, _InsertFilterInTable);
            // On a remote machine the WPF grid uses deferred scrolling, a 500 scrollbar interval
            // and column virtualization. The scrollbar delay is set to 0 in every case.
            if (this.RDataGrid != null)
            {
                if (REnvironment.Current.IsRemoteMachine)
                {
                    this.RDataGrid.SetValue(ScrollViewer.IsDeferredScrollingEnabledProperty, true);
                    RDataGrid.VerticalScrollBarInterval = 500;
                    this.RDataGrid.EnableColumnVirtualization = true;
                }
                RDataGrid.VerticalScrollBarDelay = 0;
            }
            // Устанавливаем параметр отображения меню встроенных объектов
            RShowMenuFlags flags;
            // Applies the menu flags only when the parameter has a value, and throws if the
            // formatted number does not parse.
            if (ShowMenuFlags != null && !ShowMenuFlags.IsNull)
            {
                string showMetaDataMenuFs = string.Format("{0:0#}", ShowMenuFlags.Value);
                if (RShowMenuFlags.TryParse(showMetaDataMenuFs, out flags))
                    dataGridViewModel.ShowMetaDataMenu = flags;
                else
                    throw new Exception(string.Format("Не смог преобразовать {0} в RShowMenuFlags {1}допустимые значения1 bit  пункты меню конструктора {1}2 bit  пункты меню для выделенных обхектов{1}3 bit  пункты меню начитанные из отчета"
                        , ShowMenuFlags.Value, Environment.NewLine));
            }

            // Stores the possibly wrapped container, so later reads of TableConteiner return the
            // wrapper and not the raw form element.
            TableConteiner = tableConteiner;
            IView view = ReportHelper.SetIViewAsRoot(tableConteiner);
            return view;
        }

        /// <summary>
        /// Runs the report and collection setup first. Any exception other than
        /// RTerminateActivityException is reported (shown in test mode, otherwise added as
        /// ERROR_PARAMS). Every exception then terminates the activity and returns no view model.
        /// </summary>
        protected override IViewModel OnGetViewModel()
		{
            try
            {
                this.SetReportAndCollection();
            }
            catch (Exception e)
            {
                if (!(e is RTerminateActivityException))
                    if (ForTest)
                        QUARATOR.Common.REnvironment.Current.ShowExceptionMessage(e);
                    else
                        base.ScriptState.AddError(RError.ERROR_PARAMS, e.Message);
                Terminate();
                return null;
            }
            // The view model is built only once and keeps the collection and report current at
            // that moment.
            if(dataGridViewModel ==null)
                dataGridViewModel = new DataGridViewModel(this, SqlCollection, report) { ForTest = ForTest };

            // Тут устанвавливается заголовок из параметров
            if (PhaseWindowHeader != null && !PhaseWindowHeader.IsNull && dataGridViewModel != null &&
                !string.IsNullOrWhiteSpace(PhaseWindowHeader.Value))
                dataGridViewModel.Title = PhaseWindowHeader.Value;

            // The parameter's Value is itself nullable, so Value.Value throws when the wrapper
            // reports a value but holds none.
            if (SetDefaultSettingOnStart != null && !SetDefaultSettingOnStart.IsNull)
                dataGridViewModel.SetDefaultSettingOnStart = SetDefaultSettingOnStart.Value.Value;

			return dataGridViewModel;
		}

        /// <summary>
        /// The WinForms counterpart of InitGrid. Parameter handlers are attached before the
        /// parameter string is parsed, so any ValueChanged raised while parsing reaches
        /// param_ValueChanged, and FillCollection ignores it unless the activity is Started.
        /// </summary>
        protected void InitWinFormGrid(CydaLixReport report, CYDALIXCollection sqlCollection, string reportParameters, int filterCollectionBehavior,
            RDataGridView dataGridView, DataGridViewModel dataGridViewModel, KeyEventHandler gridForm_KeyDown, bool insertFilterInTable
            )
        {
            // Обработаем параметры отчета
            if (resetCollectionWhenParameterChanged.Value == true)
                foreach (CydaLixParameter sqlParameter in SqlCollection.Parameters)
                    sqlParameter.ValueChanged += new EventHandler(param_ValueChanged);
            try
            {
                QUARATOR.Common.ParameterExt.ParseParametersString(sqlCollection, reportParameters, false);
            }
            catch (Exception ex)
            {
                this.ErrorAndTerminate(ex.Message);
            }
            // ins is false here, so cases 0 and 1 in SetWinFormGridValues always show the grid's
            // built-in filter.
            bool ins = false;
            #region set values
            SetWinFormGridValues(report, sqlCollection, filterCollectionBehavior, ins,
                dataGridView, dataGridViewModel, this, ContextMenuOpening, ContextMenuClosing, FilterElement);
            // Selection mode: full-row selection, double-click runs OkCommand, and the selection
            // wrappers are shared with the view model. Otherwise double-click runs
            // DefaultTransitionCommand.
            if (Select_Object)
            {
                dataGridView.dataGridView.SelectionMode = WinFormsDataGridViewSelectionMode.FullRowSelect;
                if (this.SelectOnlyOneObject)
                    dataGridView.dataGridView.MultiSelect = false;
                else
                    dataGridView.dataGridView.MultiSelect = true;

                dataGridView.RowDoubleClickCommand = dataGridViewModel.OkCommand;

                //Задаем типо и ид(к сожалению передаем через datacontext для события нажатия на ссылку) обхекта
                dataGridViewModel.SelectObject = new BoolWrapper(Select_Object);
                dataGridViewModel.TypeSelectedObject = TypeSelectedObject;
                dataGridViewModel.IdSelectedObject = IdSelectedObject;
                dataGridViewModel.DopParamsSelectedObject = DopParamsSelectedObject;

                dataGridView.SelectObjectMode = true;
            }
            else
            {
                dataGridView.SelectObjectMode = false;
                dataGridView.RowDoubleClickCommand = dataGridViewModel.DefaultTransitionCommand;
            }

            #endregion set values
        }

        /// <summary>
        /// Maps the behavior number onto the WinForms grid: 0 loads only changed parameters with
        /// the filter shown, 1 uses MainWindow with the filter shown, 2 uses PopupWindow with the
        /// filter hidden, and 3 loads only changed parameters with the filter hidden. Any other
        /// value only shows a message and leaves the grid's behavior as it was. The view model's
        /// SelectedItems is then cast to ObservableCollectionAdv, which throws if the grid returns
        /// another type.
        /// </summary>
        internal static void SetWinFormGridValues(CydaLixReport report, CYDALIXCollection sqlCollection, int filterCollectionBehavior, bool ins,
            RDataGridView dataGrid, DataGridViewModel dataGridViewModel, RBasePhaseActivity activity,
            ContextMenuEventHandler contextMenuOpening, ContextMenuEventHandler contextMenuClosing,
            FrameworkElement filterElement
            )
        {
            switch (filterCollectionBehavior)
            {
                case 0:
                    dataGrid.SqlCollectionBehavior = CollectionBehavior.LoadOnlyChangedParamaters;
                    if (!ins) dataGrid.ShowFilter = true;
                    break;

                case 1:
                    dataGrid.SqlCollectionBehavior = CollectionBehavior.MainWindow;
                    if (!ins) dataGrid.ShowFilter = true;
                    break;

                case 2:
                    dataGrid.SqlCollectionBehavior = CollectionBehavior.PopupWindow;
                    dataGrid.ShowFilter = false;
                    break;

                case 3:
                    dataGrid.SqlCollectionBehavior = CollectionBehavior.LoadOnlyChangedParamaters;
                    dataGrid.ShowFilter = false;
                    break;

                default:
                    REnvironment.Current.ShowExceptionMessage(new Exception("Параметр filterCollectionBehavior может принимать значение 0-2 "));
                    break;
            }

            dataGrid.DataContext = dataGridViewModel;
            dataGrid.FilterViewModel = dataGridViewModel.FilterViewModel;
            dataGrid.FilterForm = filterElement;
            dataGrid.ParentActivity = activity;

            dataGrid.ExternalToolBarSource = dataGridViewModel.ToolBarItems;
            dataGrid.DynamicContextMenuSource = dataGridViewModel.ContextMenu;
            dataGridViewModel.SelectedItems = (ObservableCollectionAdv<object>) dataGrid.SelectedItems;
            dataGrid.dataGridView.SelectionChanged += dataGridViewModel.DataGrid_SelectionChanged;
        }
        /// <summary>
        /// Finds the first DataGrid inside the table container. If there is no logical node named
        /// FilterArea and the filter is not being inserted, the container is wrapped in
        /// Filter_Base2; otherwise SetFilterArea wires the filter. SetGridValues runs even when no
        /// grid is found, and in that case it fills the collection directly.
        /// </summary>
        private void InitGrid(CydaLixReport report, CYDALIXCollection sqlCollection, string reportParameters, int filterCollectionBehavior, ref DataGrid dataGrid, ref FrameworkElement tableConteiner, DataGridViewModel dataGridViewModel, KeyEventHandler gridForm_KeyDown, bool insertFilterInTable)
		{
			// Обработаем параметры отчета
            if (resetCollectionWhenParameterChanged.Value == true)
                foreach (CydaLixParameter sqlParameter in SqlCollection.Parameters)
                    sqlParameter.ValueChanged += new EventHandler(param_ValueChanged);
			try
			{
                QUARATOR.Common.ParameterExt.ParseParametersString(sqlCollection, reportParameters, false);
			}
			catch (Exception ex)
			{
				this.ErrorAndTerminate(ex.Message);
			}

            dataGrid = Helper.FindFirstChildElement<DataGrid>(tableConteiner);

            if (dataGrid == null)
                dataGrid = Helper.FindFirstChildElement<DataGrid>(tableConteiner);
			#region set values
			if (dataGrid != null)
			{
                FrameworkElement filterArea = LogicalTreeHelper.FindLogicalNode(tableConteiner, "FilterArea") as FrameworkElement;
				if (!insertFilterInTable && filterArea == null)
				{
                    Filter_Base2 filter_Base = new Filter_Base2();
                    filter_Base.FilterContent.Content = tableConteiner;
                    tableConteiner = filter_Base;
				}
				else
					SetFilterArea(dataGrid, ref tableConteiner, FilterElement, dataGridViewModel, gridForm_KeyDown, insertFilterInTable, filterArea);
			}
			SetGridValues(report, sqlCollection, filterCollectionBehavior, insertFilterInTable, dataGrid, dataGridViewModel, this, ContextMenuOpening, ContextMenuClosing, FilterElement);
			if (dataGrid != null)
			{
				RDataGrid rDataGrid = dataGrid as RDataGrid;

                if (Select_Object)
                {
                    dataGrid.SelectionUnit = System.Windows.Controls.DataGridSelectionUnit.FullRow;
                    if (SelectOnlyOneObject)
                        dataGrid.SelectionMode = DataGridSelectionMode.Single;
                    else
                        dataGrid.SelectionMode = DataGridSelectionMode.Extended;
                    if (rDataGrid != null)
                        rDataGrid.RowDoubleClickCommand = dataGridViewModel.OkCommand;
                    //Задаем типо и ид(к сожалению передаем через datacontext для события нажатия на ссылку) обхекта
                    dataGridViewModel.SelectObject = new BoolWrapper(Select_Object);
                    dataGridViewModel.TypeSelectedObject = TypeSelectedObject;
                    dataGridViewModel.IdSelectedObject = IdSelectedObject;
                    dataGridViewModel.DopParamsSelectedObject = DopParamsSelectedObject;

                    // In selection mode, a container without a NextEvent button is wrapped in
                    // Filter_Base2. This can wrap a container that was already wrapped above.
                    Button btnEvent = LogicalTreeHelper.FindLogicalNode(tableConteiner, "NextEvent") as Button;
                    if (btnEvent == null)
                    {
                        Filter_Base2 filter_Base = new Filter_Base2();
                        filter_Base.FilterContent.Content = tableConteiner;
                        tableConteiner = filter_Base;
                    }
                }
                else
                    if (rDataGrid != null)
                        rDataGrid.RowDoubleClickCommand = dataGridViewModel.DefaultTransitionCommand;
			}
			#endregion set values
		}

        /// <summary>
        /// Binds ItemsSource one-way to the collection. For an RDataGrid it also sets the load
        /// behavior from filterCollectionBehavior (same mapping as SetWinFormGridValues), the
        /// filter view model and the filter form. A plain DataGrid, or no grid at all, gets no
        /// behavior, and the collection is filled at once instead.
        /// </summary>
        internal static void SetGridValues(CydaLixReport report, CYDALIXCollection sqlCollection, int filterCollectionBehavior, bool ins,
            DataGrid dataGrid, DataGridViewModel dataGridViewModel, RBasePhaseActivity activity,
            ContextMenuEventHandler contextMenuOpening, ContextMenuEventHandler contextMenuClosing,
            FrameworkElement FilterElement
            )
        {
            if (dataGrid != null)
            {
                Binding b = new Binding();
                b.Source = sqlCollection;
                b.Mode = BindingMode.OneWay;
                b.AsyncState = true;
                dataGrid.SetBinding(DataGrid.ItemsSourceProperty, b);
            }
            RDataGrid rDataGrid = dataGrid as RDataGrid;
            if (rDataGrid != null)
            {
                switch (filterCollectionBehavior)
                {
                    case 0:
                        rDataGrid.SqlCollectionBehavior = CollectionBehavior.LoadOnlyChangedParamaters;
                        if (!ins) rDataGrid.ShowFilter = true;
                        break;

                    case 1:
                        rDataGrid.SqlCollectionBehavior = CollectionBehavior.MainWindow;
                        if (!ins) rDataGrid.ShowFilter = true;
                        break;

                    case 2:
                        rDataGrid.SqlCollectionBehavior = CollectionBehavior.PopupWindow;
                        rDataGrid.ShowFilter = false;
                        break;

                    case 3:
                        rDataGrid.SqlCollectionBehavior = CollectionBehavior.LoadOnlyChangedParamaters;
                        rDataGrid.ShowFilter = false;
                        break;

                    default:
                        REnvironment.Current.ShowExceptionMessage(new Exception("Параметр filterCollectionBehavior может принимать значение 0-2 "));
                        break;
                }
                rDataGrid.ParentActivity = activity;
                rDataGrid.Report = report;
            }

            if (rDataGrid != null)
            {
                rDataGrid.FilterViewModel = dataGridViewModel.FilterViewModel;

                // Exceptions while copying the custom filter activity are swallowed, so a failure
                // here never stops grid setup.
                try
                {
                    if (activity is DataGridActivity)
                    {
                        DataGridActivity oootask = activity as DataGridActivity;
                        if (oootask != null && oootask.CustomFilterFormAcivity != null)
                            if (!oootask.CustomFilterFormAcivity.Equals(rDataGrid.FilterFormAcivity))
                                rDataGrid.FilterFormAcivity = oootask.CustomFilterFormAcivity;
                    }
    
                }
                catch (Exception)
                {
                }
                
                rDataGrid.FilterForm = FilterElement;
            }
            else
            {
                sqlCollection.Fill();
            }

            // Each call assigns a fresh empty ContextMenu and adds the opening and closing
            // handlers. The dynamic menu items come from the view model through
            // DynamicContextMenuSource.
            if (dataGrid != null)
            {
                dataGridViewModel.SelectedItems = dataGrid.SelectedItems;
                dataGrid.ContextMenu = new System.Windows.Controls.ContextMenu();
                if (contextMenuOpening != null)
                    dataGrid.ContextMenuOpening += contextMenuOpening;
                if (contextMenuClosing != null)
                    dataGrid.ContextMenuClosing += contextMenuClosing;
                if (rDataGrid != null)
                {
                    rDataGrid.ExternalToolBarSource = dataGridViewModel.ToolBarItems;
                    rDataGrid.DynamicContextMenuSource = dataGridViewModel.ContextMenu;
                }
                dataGrid.SelectionChanged += dataGridViewModel.DataGrid_SelectionChanged;
            }
        }

        /// <summary>
        /// Returns true when a filter area was wired. An existing FilterArea node wins. Otherwise,
        /// if inserting is requested and a filter element exists, a two-row Grid is built with the
        /// filter in the auto-height row and the table in the star row. WPF throws if either
        /// element already has a parent. The chosen area gets the Enter key handler, the grid's
        /// cursor and the filter view model as DataContext, and the RDataGrid's own filter is
        /// hidden.
        /// </summary>
        internal static bool SetFilterArea(DataGrid dataGrid, ref FrameworkElement tableConteiner,FrameworkElement filterElement, DataGridViewModel dataGridViewModel, KeyEventHandler gridForm_KeyDown, bool insertFilterInTable, FrameworkElement filterArea)
        {
            FrameworkElement filterArea2 = null;
            if (filterArea != null)
                filterArea2 = filterArea;
            else
                if (insertFilterInTable && filterElement != null)
                {
                    Grid grid = new Grid();
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    grid.RowDefinitions.Add(new RowDefinition());
                    Grid.SetRow(filterElement, 0);
                    Grid.SetRow(tableConteiner, 1);
                    grid.Children.Add(filterElement);
                    grid.Children.Add(tableConteiner);
                    tableConteiner = grid;

                    filterArea2 = filterElement;
                }
            if (filterArea2 != null)
            {
                filterArea2.KeyDown += gridForm_KeyDown;
                filterArea2.Cursor = dataGrid.Cursor;
                filterArea2.DataContext = dataGridViewModel.FilterViewModel;
                dataGridViewModel.FilterViewModel.NextEvent += dataGridViewModel.FilterViewModel_NextEvent;
                RDataGrid rDataGrid = (dataGrid as RDataGrid);
                if (rDataGrid != null)
                    rDataGrid.ShowFilter = false;
            }
            return filterArea2 != null;
        }

        /// <summary>
        /// Debounces parameter edits, with the timestamp updated after the check. Example: a single
        /// change at t=0 starts the timer, the tick at about 0.3 s sees 0.3 s have passed and fills
        /// the collection. A further change at t=0.25 makes the tick restart the timer, and the
        /// fill happens at about 0.6 s. A change more than 0.3 s after the previous one fills the
        /// collection immediately.
        /// </summary>
        void param_ValueChanged(object sender, EventArgs e)
        {
            if (SqlCollection == null)
                return;
            if (!_lactChanded.HasValue)
                _lactChanded = DateTime.Now;
            StartTimerOrFillCollection(_lactChanded.Value);
            _lactChanded = DateTime.Now;
        }

        /// <summary>
        /// Fills the collection if at least 0.3 s have passed since the given time; otherwise it
        /// arms the timer for 300 ms and attaches the tick handler, which removes itself when it
        /// runs.
        /// </summary>
        void StartTimerOrFillCollection(DateTime lactChanded)
        {
            if ((DateTime.Now - lactChanded).TotalSeconds < 0.3)
            {
                _dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 300);
                _dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
                _dispatcherTimer.Start();
                return;
            }
            FillCollection();
        }

        /// <summary>
        /// Detaches itself and stops the timer before checking again against the latest change
        /// time, so each tick either fills the collection or arms the timer once more.
        /// </summary>
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer dt = sender as DispatcherTimer;
            dt.Tick -= dispatcherTimer_Tick;
            dt.Stop();
            StartTimerOrFillCollection(_lactChanded.Value);
        }

        /// <summary>
        /// Refills only when the parameters are valid, the activity is Started and the collection
        /// is in InitContext, Loaded or Sleep. Any other state, such as a running load, skips the
        /// refill.
        /// </summary>
        private void FillCollection()
        {
            if (this.SqlCollection == null)
                return;
            if (SqlCollection.Parameters.IsValid && State == ActivityState.Started)
            {
                if (SqlCollection.State == RAsyncCollectionState.InitContext ||
                    SqlCollection.State == RAsyncCollectionState.Loaded ||
                    SqlCollection.State == RAsyncCollectionState.Sleep
                )
                {
                    QUARATOR.Common.ParameterExt.GetParametersString(SqlCollection, true, false);
                    SqlCollection.Fill();
                }
            }
        }

        /// <summary>
        /// Ignores right-clicks on column headers. In an editable grid, it commits the pending edit
        /// and clears the report transition cache before the menu is rebuilt and handed to the
        /// RDataGrid. Errors are shown, not thrown.
        /// </summary>
        void ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            try
            {
                if (IsColumnHeaderContextMenu(e))
                    return;
                if (!DataGrid.IsReadOnly)
                {
                    DataGrid.CommitEdit();
                    dataGridViewModel.ResetReportTransitionCache();
                }
                dataGridViewModel.ReSetContextMenu();
                var rDataGrid = this.DataGrid as RDataGrid;
                if (rDataGrid != null)
                    rDataGrid.DynamicContextMenuSource = dataGridViewModel.ContextMenu;
            }
            catch (Exception ex)
            {
                QUARATOR.Common.REnvironment.Current.ShowExceptionMessage("Ошибка поднятия контекстного меню!", ex);
            }
        }

        /// <summary>
        /// Reads the non-public TargetElement of the event args through ObjectHelper and checks
        /// whether it is a DataGridColumnHeader.
        /// </summary>
        private static bool IsColumnHeaderContextMenu(ContextMenuEventArgs e)
        {
            var item = QUARATOR.Common.ObjectHelper.GetObjectSubItem(e, "TargetElement", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (item is System.Windows.Controls.Primitives.DataGridColumnHeader)
                return true;
            return false;
        }

        /// <summary>
        /// Skips column-header menus, like the opening handler, and shows any error instead of
        /// throwing it.
        /// </summary>
        void ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            try
            {
                if (IsColumnHeaderContextMenu(e))
                    return;
                dataGridViewModel.ContextMenuClosed();
            }
            catch (Exception ex)
            {
                QUARATOR.Common.REnvironment.Current.ShowExceptionMessage("Ошибка pr контекстного меню!", ex);
            }
        }

        /// <summary>
        /// Attached to the filter area by SetFilterArea. Enter runs the filter's OkCommand when it
        /// can execute, and only when the grid is an RDataGrid that has a filter view model.
        /// </summary>
        protected void gridForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)//ENTER
            {
                RDataGrid rDataGrid = this.DataGrid as RDataGrid;
                if (rDataGrid != null && rDataGrid.FilterViewModel != null)
                    if (rDataGrid.FilterViewModel.OkCommand.CanExecute(null))
                        rDataGrid.FilterViewModel.OkCommand.Execute(null);
            }
        }
				
		/// <summary>
		/// Enforces a global cap on grid activities. If the factory reports more IDataGridActivity
		/// instances than the limit (for example 4 against a limit of 3), it drops USER_CANCEL,
		/// adds GRID_LIMIT_EXCEEDING with the limit and terminates. base.OnStarting still runs
		/// afterwards.
		/// </summary>
		protected override void OnStarting(IActivityParameters parameters)
		{
            // Проверк	а на количество строчек в активити
            int? gridActivityLimitCount = QUARATOR.Common.REnvironment.Current.SystemPreferences.GetGridActivityLimit();
            if (gridActivityLimitCount.HasValue)
            {
                ReadOnlyActivityCollection gridActivities = RActivityFactory.Current.GetAllActivities<IDataGridActivity>();
                if (gridActivities.Count > gridActivityLimitCount.Value)
                {
                    (base.ScriptState.ErrorCollection as QUARATOR.Common.RErrorCollection).Remove(RError.USER_CANCEL);
                    base.ScriptState.ErrorCollection.Add(new RError("GRID_LIMIT_EXCEEDING", gridActivityLimitCount.Value.ToString()));
                    base.Terminate();
                }
            }
			base.OnStarting(parameters);
		}

		/// <summary>
		/// After the base start, an error recorded by ErrorAndTerminate replaces USER_CANCEL with
		/// the real errors, terminates each child activity, logs the errors and terminates this
		/// activity.
		/// </summary>
		protected override void OnStarted()
		{
			base.OnStarted();
			if (this._error)
			{
				(base.ScriptState.ErrorCollection as QUARATOR.Common.RErrorCollection).Remove(RError.USER_CANCEL);
                if (this.ChildActivities != null)
                    foreach (IActivity activity in this.ChildActivities)
                        activity.Terminate();

                if (base.ScriptState.ErrorCollection.Count > 0)
                    REnvironment.Current.Protocol.PutDebugMessage("Закрываю по ошибке" + base.ScriptState.ErrorCollection.Errors);
				base.Terminate();
			}
		}
		/// <summary>
		/// Removes old parameter links and stops the collection if it is loading asynchronously or
		/// initializing. It drops the grid and filter element references before the base
		/// termination, and marks IsTerminated last.
		/// </summary>
		protected override void OnTerminating()
		{
            RParameterAdapter.RemoveOldLinks();
			if (SqlCollection != null)
			    if (SqlCollection.State == RAsyncCollectionState.RunAsync ||
			        SqlCollection.State == RAsyncCollectionState.InitContext)
			        SqlCollection.AsyncStop();

            DataGrid = null;
            FilterElement = null;

            base.OnTerminating();

            IsTerminated = true;
		}
		#endregion Методы
	}
}

/*
 * A WPF user control that shows a report's parameter input layout and keeps a parameter collection
 * and a parameter string in step with each other. Setting Report, or a ReportName that can be
 * looked up, parses the report's form or filter XAML into Content. That layout gets a lazily built
 * parameter view model as its DataContext. When a parameter value changes, the string is rebuilt
 * from the collection; when the string is set from outside, it is parsed into the collection and
 * normalized. The shared _flag field stops these two directions from feeding back into each other.
 * Read-only mode locks every parameter of the current collection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;


using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Core;
using QUARATOR.Interfaces;
using QUARATOR.DataExport.Reports;

using QUARATOR.View.Converter;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Activity.Core;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Interaction logic for RParameterView.xaml
    /// </summary>
    public partial class RParameterView : UserControl
    {
        /// <summary>
        /// Registers the control's dependency properties. Every one except IsParameterНаsError and
        /// ShowAllParamInParamString has a change callback, and those callbacks drive the logic
        /// below.
        /// </summary>
        static RParameterView()
        {
            IsParameterНаsErrorProperty = DependencyProperty.Register("IsParameterНаsError", typeof(bool), typeof(RParameterView),
            new FrameworkPropertyMetadata(false));

            IsCheckedProperty = DependencyProperty.Register(
            "IsChecked", typeof(bool), typeof(RParameterView),
            new FrameworkPropertyMetadata(false,
                new PropertyChangedCallback(OnIsCheckedChanged)));

            IsReadOnlyProperty = DependencyProperty.Register(
         "IsReadOnly", typeof(bool), typeof(RParameterView),
         new UIPropertyMetadata(false,
             new PropertyChangedCallback(OnReadOnlyChanged)));

            // The field is named SqlCollectionProperty, but the property is registered as
            // "ParameterCollection", so XAML bindings and styles must use that name. Its callback
            // moves the value-change subscriptions to the new collection.
            SqlCollectionProperty = DependencyProperty.Register(
           "ParameterCollection", typeof(CydaLixParameterCollection), typeof(RParameterView),
           new FrameworkPropertyMetadata(null,
               new PropertyChangedCallback(OnParameterCollectionChanged)));

            ParameterStringProperty = DependencyProperty.Register(
           "ParameterString", typeof(string), typeof(RParameterView),
           new FrameworkPropertyMetadata(null,
               new PropertyChangedCallback(OnParameterStringChanged)));

            ShowCheckBoxesProperty = DependencyProperty.Register(
             "ShowCheckBoxes", typeof(bool), typeof(RParameterView),
             new FrameworkPropertyMetadata(false,
                 new PropertyChangedCallback(OnShowCheckBoxesChanged)));

            ShowAllParamInParamStringProperty = DependencyProperty.Register(
             "ShowAllParamInParamString", typeof(bool), typeof(RParameterView),
             new FrameworkPropertyMetadata(false));

            ReportProperty = DependencyProperty.Register(
           "Report", typeof(IReport), typeof(RParameterView),
           new FrameworkPropertyMetadata(null,
               new PropertyChangedCallback(OnReportChanged)));

            ReportNameProperty = DependencyProperty.Register(
           "ReportName", typeof(string), typeof(RParameterView),
           new FrameworkPropertyMetadata(null,
               new PropertyChangedCallback(OnReportNameChanged)));

            new UnBoolConverter();
            new UnBoolToVisibilityConverter();
        }

        public RParameterView()
        {
            InitializeComponent();
        }


        public static readonly DependencyProperty IsParameterНаsErrorProperty;

        public static readonly DependencyProperty IsCheckedProperty;
        /// <summary>
        /// In this code it is set only from Param_ValueChanged, using the view model's Error text,
        /// so XAML can bind to whether the current parameters are invalid.
        /// </summary>
        public bool IsParameterНаsError
        {
            get
            {
                return (bool)GetValue(IsParameterНаsErrorProperty);
            }
            set
            {
                SetValue(IsParameterНаsErrorProperty, value);
            }
        }

        public bool IsChecked
        {
            get
            {
                return (bool)GetValue(IsCheckedProperty);
            }
            set
            {
                SetValue(IsCheckedProperty, value);
            }
        }

        /// <summary>
        /// Locks the parameters again when IsChecked changes while the view is read-only; nothing
        /// else here reacts to IsChecked.
        /// </summary>
        private static void OnIsCheckedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            RParameterView _this = sender as RParameterView;
            if (_this.IsReadOnly)
                _this.SetReadOnly();
        }


        public static readonly DependencyProperty IsReadOnlyProperty;
        /// <summary>
        /// Получает или устанавливает значение, которое может управлять стоянием UserControl
        /// </summary>
        public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }
        /// <summary>
        /// Делает ParameterContainer ReadOnly
        /// </summary>
        private static void OnReadOnlyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to true is acted on: turning IsReadOnly off does not clear ReadOnly on
            // parameters that are already locked.
            RParameterView _this = sender as RParameterView;
            if (_this.IsReadOnly)
                _this.SetReadOnly();
        }

        /// <summary>
        /// Делает переданную коллекцию ReadOnly
        /// </summary>
        private void SetReadOnly()
        {
            // A null collection is skipped. Parameters added to the collection after this call
            // stay unlocked until SetReadOnly runs again, for example from SetReport.
            if (ParameterCollection != null)
                foreach (CydaLixParameter p in ParameterCollection)
                    p.ReadOnly = true;
        }

        /// <summary>
        /// Remembers which collection currently has Param_ValueChanged attached; the public
        /// ParameterCollection value itself lives in the dependency property.
        /// </summary>
        private CydaLixParameterCollection _parameterCollection;
        /// <summary>
        /// Планомерно уничтожает устаревшую коллекцию. Остальное делается по месту.
        /// </summary>
        private CydaLixParameterCollection parameterCollection
        {
            set
            {
                // Detaching from the old collection first stops the parameters of a replaced
                // collection from still rewriting this control's ParameterString. Only the
                // parameters present when the collection is assigned get the handler.
                if (_parameterCollection != null)
                    foreach (CydaLixParameter p in _parameterCollection)
                        p.ValueChanged -= Param_ValueChanged;
                _parameterCollection = value;
                if (_parameterCollection != null)
                    foreach (CydaLixParameter p in _parameterCollection)
                        p.ValueChanged += Param_ValueChanged;
            }
        }

        /// <summary>
        /// Re-entry guard shared by Param_ValueChanged and OnParameterStringChanged. While one
        /// direction of the string/collection sync runs, the other returns at once, so writing
        /// ParameterString does not parse it straight back and parsing does not rebuild the string
        /// halfway through.
        /// </summary>
        bool _flag = false;
        /// <summary>
        /// Пока есть изменения параметра, обновляем строку ParameterString
        /// </summary>
        private void Param_ValueChanged(object sender, EventArgs e)
        {
            if (_flag)
                return;
            _flag = true;
            // Nothing is written until the ParameterViewModel getter has built the view model, for
            // example during SetReport. Values set while a collection is first being filled
            // therefore do not overwrite ParameterString.
            if (_parameterViewModel != null)
            {
                // This assignment raises OnParameterStringChanged, which sees _flag set and skips
                // parsing.
                ParameterString = ParameterCollection.GetParametersString(false, false);
                // Пересчитать бинды
                IsParameterНаsError = !string.IsNullOrEmpty(ParameterViewModel.Error);
            }
            _flag = false;
        }

        /// <summary>
        /// Коллекция параметров.
        /// </summary>
        public static readonly DependencyProperty SqlCollectionProperty;
        /// <summary>
        /// Обязательно должен кудато привязаваться в поделяемую модель.
        /// </summary>
        public CydaLixParameterCollection ParameterCollection
        {
            get
            {
                return (CydaLixParameterCollection)GetValue(SqlCollectionProperty);
            }
            set
            {
                SetValue(SqlCollectionProperty, value);
            }
        }

        private static void OnParameterCollectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RParameterView _this = d as RParameterView;
            // Runs the parameterCollection setter so the handlers move from the old collection to
            // the new one; a null value only detaches.
            if (_this != null)
                _this.parameterCollection = _this.ParameterCollection; // Здесь  происходят все гадости с привязкой к контролу. Именно здесь происходит переключение на новую коллеция и изменения внутреннего ParameterCollection.
        }



        public static readonly DependencyProperty ParameterStringProperty;
        /// <summary>
        /// Обязательно должен кудато привязаваться в поделяемую модель.
        /// </summary>
        public string ParameterString { get { return (string)GetValue(ParameterStringProperty); } set { SetValue(ParameterStringProperty, value); } }


        private static void OnParameterStringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RParameterView _this = d as RParameterView;
            // Parsing is skipped for a null string, while a sync is already running, or when no
            // collection is bound yet. In the last case, the ParameterViewModel getter parses the
            // string later, when it builds a collection from the report.
            if (e.NewValue != null && !_this._flag && !_this._flag && _this.ParameterCollection != null)
            {
                _this._flag = true;
                // Parsing may change parameter values; any ValueChanged this raises returns early
                // in Param_ValueChanged because _flag is set.
                _this.ParameterCollection.ParseParametersString(_this.ParameterString, false, false);
                string ps = _this.ParameterCollection.GetParametersString(false, false); // Сгенерировать в новый формат
                // Writing back only when the text differs normalizes an incoming string to the
                // collection's own format. A string in another format is replaced by the rebuilt
                // one, while an identical string causes no extra set.
                if (ps != _this.ParameterString)
                    _this.ParameterString = ps;
                _this._flag = false;
            }
        }


        bool _showCheckBoxes;
        /// <summary>
        /// Mirror of ShowCheckBoxes that SetReport reads. Setting it forces a full rebuild:
        /// clearing _reportInit and Content makes SetReport parse the report's XAML again, using
        /// the filter layout when true and the form layout when false.
        /// </summary>
        private bool showCheckBoxes
        {
            get
            {
                return _showCheckBoxes;
            }
            set
            {
                _showCheckBoxes = value;
                _reportInit = false;
                Content = null;
                SetReport();
            }
        }

        public static readonly DependencyProperty ShowCheckBoxesProperty;
        /// <summary>
        /// Режим контрола.
        /// </summary>
        public bool ShowCheckBoxes { get { return (bool)GetValue(ShowCheckBoxesProperty); } set { SetValue(ShowCheckBoxesProperty, value); } }


        private static void OnShowCheckBoxesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RParameterView _this = d as RParameterView;
            if (e.NewValue != null)
                _this.showCheckBoxes = (bool)e.NewValue;

        }


        /// <summary>
        /// Показывать в строке все параметры отчета (иначе только отмеченные, если сборка ParameterCollection)
        /// </summary>
        public static readonly DependencyProperty ShowAllParamInParamStringProperty;

        public bool ShowAllParamInParamString { get { return (bool)GetValue(ShowAllParamInParamStringProperty); } set { SetValue(ShowAllParamInParamStringProperty, value); } }


        /// <summary>
        /// Built once and cached; nothing in this code clears it, so later Report changes keep the
        /// first view model as DataContext.
        /// </summary>
        ParameterViewModelBase _parameterViewModel;
        /// <summary>
        /// ViewModel для ParameterCollection
        /// </summary>
        public ParameterViewModelBase ParameterViewModel
        {
            get
            {
                // With neither a report nor a collection there is nothing to model, and nothing is
                // cached, so a later call can still build the view model.
                if (Report == null && ParameterCollection == null)
                    return null;

                if (_parameterViewModel == null)
                {
                    CYDALIXCollection sql = null;
                    // Without a bound collection, one is made from the report. Assigning
                    // sql.Parameters to ParameterCollection goes through
                    // OnParameterCollectionChanged, which attaches Param_ValueChanged. The current
                    // ParameterString is then parsed into the new collection, and
                    // Param_ValueChanged writes nothing back yet because _parameterViewModel is
                    // still null.
                    if (ParameterCollection == null)
                    {
                        sql = new CYDALIXCollection(Report as CydaLixReport);
                        ParameterCollection = sql.Parameters;
                        sql.ParseParametersString(ParameterString, false);
                    }
                    // sql stays null when a collection was bound from outside, so in that case the
                    // view model is made without an CYDALIXCollection.
                    _parameterViewModel = ParameterViewModelHelper.MadeViewModel_(null, sql);                    
                }
                return _parameterViewModel;
            }
        }

        /// <summary>
        /// Указывает отчет. Можно привязать.
        /// </summary>
        public IReport Report
        {
            get
            {
                return (IReport)GetValue(ReportProperty);
            }
            set
            {
                SetValue(ReportProperty, value);
            }
        }

        public static readonly DependencyProperty ReportProperty;

        public static void OnReportChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RParameterView _this = d as RParameterView;
            // A null report is ignored, so the layout built earlier stays in Content. Otherwise
            // the layout is dropped and rebuilt for the new report.
            if (e.NewValue != null)
            {
                _this._reportInit = false;
                _this.Content = null;
                _this.SetReport();
            }
        }



        public string ReportName
        {
            get
            {
                return (string)GetValue(ReportNameProperty);
            }
            set
            {
                SetValue(ReportNameProperty, value);
            }
        }

        public static readonly DependencyProperty ReportNameProperty;


        public static void OnReportNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RParameterView _this = d as RParameterView;
            if (e.NewValue != null)
            {
                // A name is looked up only when no Report is set and the environment reports SQL
                // as initialized, so a directly bound Report takes precedence. A failed lookup is
                // logged and Report stays null.
                IReport r = null;
                string rName = e.NewValue as string;
                // Будем пробовать получить отчет, если его не задали напрямую.
                if (!string.IsNullOrWhiteSpace(rName) && _this.Report == null && REnvironment.Current.IsSQLInitialized)
                {
                    try
                    {
                        r = CydaLixReport.GetReport(rName);
                        // Setting Report runs OnReportChanged and then SetReport, which may write
                        // the report's ShortName back into ReportName. That nested change finds
                        // Report already set and does no second lookup.
                        _this.Report = r;

                    }
                    catch (Exception ex)
                    {
                        REnvironment.Current.Protocol.PutExceptionMessage(ex);
                    }
                }
            }
        }


        bool _reportInit;
        private void SetReport()
        {
            // Builds the layout at most once per Report or ShowCheckBoxes change, because both
            // callers clear _reportInit and Content first. If SQL is not initialized yet, nothing
            // happens and _reportInit stays false.
            if (REnvironment.Current.SQLInitialized && Report != null && !_reportInit)
            {
                // Keeps ReportName equal to the report's ShortName; the resulting
                // OnReportNameChanged does nothing because Report is already set.
                if (ReportName != ((IReportReference)Report).ShortName)
                    ReportName = ((IReportReference)Report).ShortName;
                try
                {
                    // XAML is parsed only when Content is empty. Both callers clear Content before
                    // calling, so the layout always matches the current report and mode.
                    if (Content == null)
                    {
                        if (showCheckBoxes)
                            Content = XamlReader.Parse(Report.AnyFilterXAML);
                        else
                            Content = XamlReader.Parse(Report.AnyFormXAML);
                    }
                    // Reading ParameterViewModel here builds the collection and view model when
                    // none exist. A root element that is not a FrameworkElement gets no
                    // DataContext.
                    FrameworkElement fe = Content as FrameworkElement;
                    if (fe != null)
                        fe.DataContext = ParameterViewModel;
                    // Parameters of a new layout, including a collection that the view model has
                    // just built from the report, must be locked when the view is read-only.
                    if (IsReadOnly)
                        SetReadOnly();
                }
                catch (Exception _E)
                {
                    // The log entry carries the full XAML text for diagnosis, while the message
                    // shown to the user carries only the report name.
                    string s;
                    if (showCheckBoxes)
                        s = Report.AnyFilterXAML;
                    else
                        s = Report.AnyFormXAML;
                    REnvironment.Current.Protocol.PutExceptionMessage(new Exception(string.Format("Ошибка разбора XAML отчета \"{0}\"  {1} ", ((IReportReference)Report).ShortName, s), _E));
                    // If showing the message itself throws, the error is logged again instead of
                    // escaping from a property-changed callback.
                    try
                    {
                        REnvironment.Current.ShowExceptionMessage(string.Format("Ошибка разбора XAML отчета \"{0}\"", ((IReportReference)Report).ShortName), _E);
                    }
                    catch
                    {
                        REnvironment.Current.Protocol.PutExceptionMessage(new Exception(string.Format("Ошибка разбора XAML отчета \"{0}\"", ((IReportReference)Report).ShortName), _E));
                    }
                }
                // Set even after a failed parse, so the same broken XAML is not parsed again until
                // Report or ShowCheckBoxes changes.
                _reportInit = true;
            }
        }
    }
}

/*
 * Hosts one report inside a WPF Grid, driven by an RReportContext. Setting ReportContext runs
 * Init. Init loads the report, builds its presentation form into the content area through
 * xHeleper.SetForm, and gives the context the form's data collection and grid; when AutoInit is
 * true, it also fills the data and starts any Crystal or Word viewer. Display options are mostly
 * nullable dependency properties whose callbacks all go through SetGridProperty, which copies only
 * the set values onto the data grid. Selection is kept in step between the data grid, the context
 * and this control's SelectedItem, with the _selectedItems_inner_Changed flag breaking the
 * feedback loop, and errors are shown in ErrorText instead of being thrown.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;


using QUARATOR.XamlControls;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.XamlControls.TypedDataGrid;
using QUARATOR.Collection;
using QUARATOR.XamlControls.Controls;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core.OperationEngine;



namespace QUARATOR.ReportGeneration
{
    /// <summary>
    /// Interaction logic for rReportControl.xaml
    /// Table on window or page, witch select report.<br/>
    /// </summary>
    public partial class RReportControl : Grid, IDisposable
    {
        internal xHeleper XHeleper { get; set; }
        /// <summary>
        /// When true (the default), Init fills the report data and starts the viewers; when false,
        /// Init only builds the form and its wiring.
        /// </summary>
        public static readonly DependencyProperty AutoInitProperty = DependencyProperty.Register("AutoInit", typeof(bool), typeof(RReportControl), new UIPropertyMetadata(true));
        public bool AutoInit
        {
            get
            {
                return (bool)GetValue(AutoInitProperty);
            }
            set
            {
                SetValue(AutoInitProperty, value);
            }
        }
        /// <summary>
        /// A value set from outside is pushed into the data grid by OnSelectedItemChanged; a
        /// selection made in the grid is written back here by _dataGrid_SelectionChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(RReportControl), new FrameworkPropertyMetadata(null, OnSelectedItemChanged));
        public object SelectedItem
        {
            get
            {
                return (object)GetValue(SelectedItemProperty);
            }
            set
            {
                SetValue(SelectedItemProperty, value);
            }
        }

        static void OnSelectedItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var grid = sender as RReportControl;
            // Pushes the value into the grid only when it differs from the context's selection and
            // the change did not start in this control. The flag is raised around the assignment
            // because setting the grid's SelectedItem can fire SelectionChanged, which would
            // otherwise call back into the context.
            if (grid != null && grid.ReportContext != null && grid.ReportContext.SelectedItem != e.NewValue)
            {
                if (grid._dataGrid != null && !grid._selectedItems_inner_Changed)
                {
                    grid._selectedItems_inner_Changed = true;
                    grid._dataGrid.SelectedItem = e.NewValue;
                    grid._selectedItems_inner_Changed = false;
                }
            }
        }



        /// <summary>
        /// Показывать возможные действия над отчетом (обновление отчета, фильтр, группировка) внутри грида
        /// </summary>
        public static readonly DependencyProperty ShowInnerToolBarItemsProperty = DependencyProperty.Register("ShowInnerToolBarItems", typeof(bool), typeof(RReportControl), new UIPropertyMetadata(true, OnExternalToolBarSourceChanged));
        /// <summary>
        /// Показывать возможные действия над отчетом (обновление отчета, фильтр, группировка) внутри грида
        /// </summary>
        public bool ShowInnerToolBarItems
        {
            get
            {
                return (bool)GetValue(ShowInnerToolBarItemsProperty);
            }
            set
            {
                SetValue(ShowInnerToolBarItemsProperty, value);
            }
        }

        /// <summary>
        /// A null source is never copied to the grid, so clearing it leaves the grid's previous
        /// source in place.
        /// </summary>
        public static readonly DependencyProperty ExternalToolBarSourceProperty = DependencyProperty.Register("ExternalToolBarSource", typeof(ObservableCollection<object>), typeof(RReportControl), new FrameworkPropertyMetadata(OnExternalToolBarSourceChanged));
        public ObservableCollection<object> ExternalToolBarSource
        {
            get
            {
                return (ObservableCollection<object>)GetValue(ExternalToolBarSourceProperty);
            }
            set
            {
                SetValue(ExternalToolBarSourceProperty, value);
            }
        }
        /// <summary>
        /// Re-applies every grid option, not only the one that changed.
        /// </summary>
        static void OnExternalToolBarSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RReportControl rgrid = d as RReportControl;
            rgrid.SetGridProperty();
        }

        /// <summary>
        /// Declared as decimal? and converted to double when applied; null means the grid keeps its
        /// own font size.
        /// </summary>
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(decimal?), typeof(RReportControl), new UIPropertyMetadata(null, OnFontSizeChanged));
        public decimal? FontSize
        {
            get
            {
                return (decimal?)GetValue(FontSizeProperty);
            }
            set
            {
                SetValue(FontSizeProperty, value);
            }
        }
        static void OnFontSizeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Setting the value back to null is ignored and does not restore the grid's earlier
            // size.
            if (e.NewValue == null)
                return;
            var grd = sender as RReportControl;
            if (grd != null)
            {
                var dataGrid = grd._dataGrid;
                if (dataGrid != null)
                {
                    dataGrid.FontSize = (double)(decimal)e.NewValue;
                }
            }
        }

        /// <summary>
        /// This and the nullable bool options below follow one rule: null leaves the grid's own
        /// setting, while true or false is copied to the grid by SetGridProperty.
        /// </summary>
        public static readonly DependencyProperty CanUserSortColumnsProperty = DependencyProperty.Register("CanUserSortColumns", typeof(bool?), typeof(RReportControl), new UIPropertyMetadata(null, OnCanUserSortColumnsChanged));
        public bool? CanUserSortColumns
        {
            get
            {
                return (bool?)GetValue(CanUserSortColumnsProperty);
            }
            set
            {
                SetValue(CanUserSortColumnsProperty, value);
            }
        }
        static void OnCanUserSortColumnsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var grd = sender as RReportControl;
            if (grd != null)
            {
                grd.SetGridProperty();
            }
        }

        public static readonly DependencyProperty ShowContextMenuProperty = DependencyProperty.Register("ShowContextMenu", typeof(bool?), typeof(RReportControl), new UIPropertyMetadata(null, OnShowContextMenuChanged));
        public bool? ShowContextMenu
        {
            get
            {
                return (bool?)GetValue(ShowContextMenuProperty);
            }
            set
            {
                SetValue(ShowContextMenuProperty, value);
            }
        }
        static void OnShowContextMenuChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var grd = sender as RReportControl;
            if (grd != null)
            {
                grd.SetGridProperty();
            }
        }

        public static readonly DependencyProperty ShowRefreshProperty = DependencyProperty.Register("ShowRefresh", typeof(bool?), typeof(RReportControl), new UIPropertyMetadata(null, OnShowRefreshChanged));
        public bool? ShowRefresh
        {
            get
            {
                return (bool?)GetValue(ShowRefreshProperty);
            }
            set
            {
                SetValue(ShowRefreshProperty, value);
            }
        }

        static void OnShowRefreshChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var grd = sender as RReportControl;
            if (grd != null)
            {
                grd.SetGridProperty();
            }
        }

        public static readonly DependencyProperty ShowFilterProperty = DependencyProperty.Register("ShowFilter", typeof(bool?), typeof(RReportControl), new UIPropertyMetadata(null, OnShowFilterChanged));
        public bool? ShowFilter
        {
            get
            {
                return (bool?)GetValue(ShowFilterProperty);
            }
            set
            {
                SetValue(ShowFilterProperty, value);
            }
        }

        static void OnShowFilterChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var grd = sender as RReportControl;
            if (grd != null)
            {
                grd.SetGridProperty();
            }
        }

        public static readonly DependencyProperty ShowToolBarProperty = DependencyProperty.Register("ShowToolBar", typeof(bool?), typeof(RReportControl), new UIPropertyMetadata(null, OnShowToolBarChanged));
        public bool? ShowToolBar
        {
            get
            {
                return (bool?)GetValue(ShowToolBarProperty);
            }
            set
            {
                SetValue(ShowToolBarProperty, value);
            }
        }

        static void OnShowToolBarChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var grd = sender as RReportControl;
            if (grd != null)
            {
                grd.SetGridProperty();
            }
        }

        public static readonly DependencyProperty ShowStatusBarProperty = DependencyProperty.Register("ShowStatusBar", typeof(bool?), typeof(RReportControl), new UIPropertyMetadata(null, OnShowStatusBarChanged));
        public bool? ShowStatusBar
        {
            get
            {
                return (bool?)GetValue(ShowStatusBarProperty);
            }
            set
            {
                SetValue(ShowStatusBarProperty, value);
            }
        }
        static void OnShowStatusBarChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var grd = sender as RReportControl;
            if (grd != null)
            {
                grd.SetGridProperty();
            }
        }

        /// <summary>
        /// Assigning a non-null context runs Init; assigning null does nothing, so the previous
        /// form stays on screen.
        /// </summary>
        public static readonly DependencyProperty ReportContextProperty = DependencyProperty.Register("ReportContext", typeof(RReportContext), typeof(RReportControl), new UIPropertyMetadata(null, OnReportContextChanged));
        public RReportContext ReportContext
        {
            get
            {
                return (RReportContext)GetValue(ReportContextProperty);
            }
            set { SetValue(ReportContextProperty, value); }
        }
        static void OnReportContextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                return;
            var grd = sender as RReportControl;
            if (grd != null)
            {
                grd.Init();
            }
        }

        /// <summary>
        /// Таблица данных выбранного отчета
        /// </summary>
        private RDataGrid _dataGrid;

        /// <summary>
        /// Конструктор грида для отчета
        /// </summary>
        public RReportControl()
        {
            InitializeComponent();
        }

        public void Init()
        {
            // Nothing happens until the context has a non-blank ReportName.
            if (this.ReportContext != null && !string.IsNullOrWhiteSpace(this.ReportContext.ReportName))
            {

                if (!string.IsNullOrWhiteSpace(this.ReportContext.ReportName))
                {
                    try
                    {
                        // Only a missing report is loaded. A RReportNotFoundException puts a
                        // message into ErrorText and stops the setup; other exceptions from the
                        // load propagate to the caller.
                        if (ReportContext.Report==null)
                        {
                            ReportContext.Report = CydaLixReport.GetReport(ReportContext.ReportName);
                            ErrorText.Text = null;
                        }
                    }
                    catch (RReportNotFoundException)
                    {
                        string message = "Не найден отчет " + ReportContext.ReportName;
                        ErrorText.Text = message;
                        return;
                    }
                }
                // Setup continues only while ErrorText is empty; it is cleared only when the
                // report is loaded here, so text left from an earlier run also stops it.
                if (string.IsNullOrEmpty(ErrorText.Text))
                {
                    // The form is built with generated UI and change tracking, using the context's
                    // ReportTemplateName and ScriptState.
                    var reportForm = ReportContext.Report.GetPresentationFrom(ReportContext.ReportTemplateName, ReportContext.ScriptState,RReportFormFlags.GenerateUI | RReportFormFlags.TrackChanges);

                    // SetForm places the form into the content element and returns the helper that
                    // exposes the form's collection and grid.
                    this.XHeleper = xHeleper.SetForm(ReportContext, reportForm, this.content);
                    try
                    {
                        // The field is checked, not the property, because the SqlCollection getter
                        // would build a new collection from the report instead of using the form's
                        // one. The context's ParameterList values are then added to that
                        // collection.
                        if (ReportContext._sqlCollection == null)
                        {
                            ReportContext.SqlCollection = this.XHeleper.SqlCollection;
                            ReportContext.SqlCollection.AddParamValues(ReportContext.ParameterList);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while taking the collection is reported in ErrorText and
                        // ends Init, so no handlers are attached.
                        string errorText = ("В отчете " + ReportContext.ReportName + " " + ex.Message);
                        ErrorText.Text = (errorText);
                        return;
                    }

                    // Lets the control react when the context's SelectedItem changes.
                    this.ReportContext.PropertyChanged += ReportContext_PropertyChanged;


                    _dataGrid = this.XHeleper.DataGrid;
                    if (_dataGrid != null)
                    {
                        // Grid selection changes drive RaiseSelectionChanged on the context.
                        _dataGrid.SelectionChanged += _dataGrid_SelectionChanged;
                    }
                    if (this.AutoInit)
                    {
                        // Subscribed before the fill, so the result of this fill is reported in
                        // ErrorText.
                        ReportContext.SqlCollection.CollectionFilled += SqlCollection_CollectionFilled;
                        // FillCollection returns null on success; any message is shown and ends
                        // setup, which skips the viewers and SetGridProperty.
                        ErrorText.Text = this.ReportContext.FillCollection();
                        if (!string.IsNullOrWhiteSpace(ErrorText.Text))
                            return;

                        // A Crystal viewer takes priority; the Word viewer starts only when there
                        // is no Crystal viewer.
                        if (this.ReportContext.CrystalReportViewer != null)
                            this.ReportContext.CrystalReportViewer.Init();

                        else if (this.ReportContext.DocumentViewer != null)
                            this.ReportContext.DocumentViewer.Init(false);
                    }
                    // Also runs when AutoInit is false, applying the option properties that were
                    // set before the grid existed.
                    this.SetGridProperty();
                }

            }
        }
        void ReportContext_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Reacts only to SelectedItem. When the context's selection changes and this control
            // did not start the change, the grid's current selection is written back into the
            // context, and the flag blocks the nested notification.
            if (e.PropertyName == "SelectedItem")
            {
                if (this._dataGrid != null && !_selectedItems_inner_Changed)
                {
                    this._selectedItems_inner_Changed = true;
                    ReportContext.SelectedItem = this._dataGrid.SelectedItem;
                    this._selectedItems_inner_Changed = false;
                }
            }
        }

        void SqlCollection_CollectionFilled(object sender, EventArgs e)
        {
            // Dispatcher.Invoke runs the update synchronously on the UI thread, whatever thread
            // raised the event, because ErrorText is a UI element.
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
            {
                // On a failed fill, the exception is shown through the environment and its message
                // stays in ErrorText; any other state clears ErrorText.
                if (this.ReportContext.SqlCollection!=null && this.ReportContext.SqlCollection.State == RAsyncCollectionState.ErrorInFill)
                {
                    REnvironment.Current.ShowExceptionMessage(ReportContext.SqlCollection.FillException);
                    ErrorText.Text = ReportContext.SqlCollection.FillException.Message;
                }
                else ErrorText.Text = string.Empty;
            }));

        }
        private void SetGridProperty()
        {
            // Does nothing before Init has built the grid; Init calls it again afterwards.
            if (_dataGrid != null)
            {
                _dataGrid.ShowInnerToolBarItems = this.ShowInnerToolBarItems;

                if (this.ExternalToolBarSource != null)
                {
                    _dataGrid.ExternalToolBarSource = this.ExternalToolBarSource;
                }
                if (this.FontSize != null)
                {
                    _dataGrid.FontSize = (double)FontSize.Value;
                }
                if (this.ShowFilter != null)
                {
                    _dataGrid.ShowFilter = this.ShowFilter.Value;

                }
                if (this.ShowContextMenu != null)
                {
                    _dataGrid.ShowContextMenu = this.ShowContextMenu.Value;

                }
                if (this.ShowRefresh != null)
                {
                    _dataGrid.ShowRefresh = this.ShowRefresh.Value;

                }
                if (this.ShowToolBar != null)
                {
                    _dataGrid.ShowToolBar = this.ShowToolBar.Value;

                }
                if (ShowStatusBar != null)
                {
                    _dataGrid.ShowStatusBar = this.ShowStatusBar.Value;

                }
                if (this.CanUserSortColumns != null)
                {
                    _dataGrid.CanUserSortColumns = this.CanUserSortColumns.Value;
                }

                // Handing the grid to the context applies any items source stored there.
                ReportContext.DataGrid = _dataGrid;
            }

        }

        /// <summary>
        /// Set while this control is itself changing a selection, so the handlers and property
        /// callback that fire in response skip their own sync.
        /// </summary>
        bool _selectedItems_inner_Changed = false;
        private void _dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (_dataGrid != null && !_selectedItems_inner_Changed)
                {
                    if (ReportContext != null)
                    {
                        // The context is updated first, then this control's SelectedItem.
                        // OnSelectedItemChanged sees the flag and does not write the value back
                        // into the grid.
                        _selectedItems_inner_Changed = true;
                        ReportContext.RaiseSelectionChanged(_dataGrid.SelectedItem, _dataGrid.SelectedItems, e);
                        this.SelectedItem = _dataGrid.SelectedItem;
                        _selectedItems_inner_Changed = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from selection handling are logged to the protocol instead of
                // reaching WPF.
                REnvironment.Current.Protocol.PutExceptionMessage(ex);
            }

        }




        public void Dispose()
        {
            // Disposes only the viewers the context holds; the context and its collection are left
            // as they are.
            if (this.ReportContext != null)
            {
                if (this.ReportContext.CrystalReportViewer != null)
                {
                    this.ReportContext.CrystalReportViewer.Dispose();
                }
                if (this.ReportContext.DocumentViewer != null)
                {
                    this.ReportContext.DocumentViewer.Dispose();
                }
            }
        }
    }


}

/*
 * View model that shows several reports as tabs of one TabControl, placed in the view's grid named
 * content. Init creates one tab per report name, each holding a report control that does not
 * initialize itself. A value-changed handler on each tab's IsSelected fills that report on the
 * dispatcher the first time the tab is selected with an SQL collection present. Fill errors appear
 * in the control's ErrorText and, unless IgioreTabErrors is set, are also added to the script
 * state. Dispose unhooks the handlers and disposes the tab contents on the UI thread.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.ReportGeneration
{
    using Controls = System.Windows.Controls;


    //-------------------------------------------------------------------
    public class MultiReportModel : RBaseEditablePhaseViewModel
    {

        private string _tableFormName;

        public string ReportName { get; set; }

        public virtual string TableFormName 
        {
            get { return _tableFormName; }
            set { _tableFormName = value; } 
        }

        public QUARATOR.CoreActivities.DataGrid.RShowMenuFlags ShowMetaDataMenu { 
            get { return _showMetaDataMenu; } 
            set { _showMetaDataMenu = value; } 
        }
        /// <summary>
        /// By default the constructor menu, the selected-objects menu and the report menu are
        /// shown.
        /// </summary>
        private QUARATOR.CoreActivities.DataGrid.RShowMenuFlags _showMetaDataMenu = RShowMenuFlags.ShowConstructor | RShowMenuFlags.ShowSelectedObjectsMenu | RShowMenuFlags.ShowReportMenu;

        public string ReportParameters { get; set; }

		private Controls.TabControl _tabComtrol;

        /// <summary>
        /// When true, a report that fails to fill keeps its error only in the tab's ErrorText and
        /// adds nothing to ScriptState.
        /// </summary>
        public bool IgioreTabErrors { get; set; }

        /// <summary>Расположение ярлыков отчетов. Возможные значения: System.Windows.Controls.Dock
        /// </summary>
        public Dock TabStripPlacement { get; set; }

        public string PhaseWindowHeader { get; set; }

        
        public MultiReportModel(QUARATOR.Activity.Core.IActivity activity) : base(activity)
        {
        }

        /// <summary>
        /// Builds a tab for each report named in ReportName (names separated by commas): an RReportControl
        /// of the report with the report parameters and the table form given. A tab's report is filled
        /// the first time the tab is selected.
        /// </summary>
        public void Init()
        {
            var content = Content;
            // Nothing is built when the content grid is missing or no report name is given. A
            // missing grid has already been reported as ERROR_PARAMS by the Content getter.
            if (content == null || string.IsNullOrWhiteSpace(ReportName))
                return;

            _tabComtrol = new Controls.TabControl { TabStripPlacement = TabStripPlacement };
            // Empty entries are removed and each name is trimmed, so "A, B,,C" gives three tabs
            // with headers A, B and C.
            foreach (string name in ReportName.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var context = new RReportContext(name.Trim(), ReportParameters)
                {
                    Activity = Activity,
                    ScriptState = ScriptState,
                    ReportTemplateName = TableFormName
                };
                // AutoInit false leaves loading to IsSelectedProperty, so reports on tabs that are
                // never opened are not filled.
                var repControl = new RReportControl { AutoInit = false };
                repControl.ReportContext = context;
                var tabItem = new Controls.TabItem { Header = name.Trim(), Content = repControl };
                // Registers the handler through the shared descriptor. Dispose removes it with the
                // same descriptor and the same handler.
                _tabItemIsSelectedPropertyDescriptor.AddValueChanged(tabItem, IsSelectedProperty);
                _tabComtrol.Items.Add(tabItem);
            }
            content.Children.Add(_tabComtrol);
            // Selects the first tab when at least one report name produced a tab.
            if (_tabComtrol.Items.Count > 0)
                _tabComtrol.SelectedIndex = 0;
        }

        //-------------------------------------------------------------------
        private readonly DependencyPropertyDescriptor _tabItemIsSelectedPropertyDescriptor =
            DependencyPropertyDescriptor.FromProperty(Controls.TabItem.IsSelectedProperty, typeof(FrameworkElement));

        //-------------------------------------------------------------------
        private void IsSelectedProperty(object sender, EventArgs e)
        {
            // Runs on every IsSelected change, selection and deselection alike. The context's
            // IsInit flag limits the fill to once per context.
            var tabItem = sender as Controls.TabItem;
            var repControl = tabItem.Content as RReportControl;
           	if (repControl == null) { 
               	throw new Exception("детем TabItem должен быть RReportControl");
            }

            var context = repControl.ReportContext;
            // Initialized contexts are skipped, and so are contexts without a SqlCollection. The
            // latter stay uninitialized, so a later selection checks them again.
            if (context == null || context.IsInit)
                return;
            if (context.SqlCollection == null)
                return;

            // Set before the queued work runs, so re-selecting the tab before the fill starts does
            // not queue a second fill.
            context.IsInit = true;
            // The fill is queued at Background priority on the application dispatcher, so it runs
            // on the UI thread where ErrorText and the viewers can be touched.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
                                                                                                       {
                                                                                                           // FillCollection returns error text, and an empty
                                                                                                           // result means success. On success the
                                                                                                           // CrystalReportViewer is initialized if present,
                                                                                                           // otherwise the DocumentViewer.
                                                                                                           repControl.ErrorText.Text = context.FillCollection();
                                                                                                           if (string.IsNullOrEmpty(repControl.ErrorText.Text))
                                                                                                           {
                                                                                                               if (context.CrystalReportViewer != null)
                                                                                                                   context.CrystalReportViewer.Init();
                                                                                                               else if (context.DocumentViewer != null)
                                                                                                                   context.DocumentViewer.Init(false);
                                                                                                           }
                                                                                                           else
                                                                                                           {
                                                                                                               if (!IgioreTabErrors)
                                                                                                                   ScriptState.AddError("ERROR_TAB", repControl.ErrorText.Text);
                                                                                                           }
                                                                                                       })
                );
        }

        // ------------------------------------------------------------------
        //  Освобождение ресурсов, когда ViewModel закрывают
        // ----------------------------------------------------------------------
        internal void Dispose()
        {
            // Nothing needs releasing when Init returned early without creating the tab control.
            if (_tabComtrol != null)
            {
                foreach (Controls.TabItem tabItem in _tabComtrol.Items)
                {
                    // удаляю евент на свойство IsSelected
                    _tabItemIsSelectedPropertyDescriptor.RemoveValueChanged(tabItem, IsSelectedProperty);

                    // Copies the loop variable for the delegate. Invoke is synchronous, so each
                    // tab's content is disposed on the UI thread before the next tab is handled.
                    var currentItem = tabItem;
                    System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate
                            {
                                // Only contents that implement IDisposable are disposed.
                                var disposable = currentItem.Content as IDisposable;
                                if (disposable != null)
                                    disposable.Dispose();
                            }
                        );
                }
             }
        }

        private FrameworkElement _mainConteiner;
        public FrameworkElement MainConteiner
        {
            get
            {
                // Created on first access as a MultyReportView, unless a container was assigned
                // through the setter.
                if (_mainConteiner == null)
                {
                    _mainConteiner = new MultyReportView();
                }
                return _mainConteiner;
            }
            set { _mainConteiner = value; }
        }

        private System.Windows.Controls.Grid _content;

        public System.Windows.Controls.Grid Content
        {
            get
            {
                if (_content == null)
                {
                    // Looked up by name in the logical tree of MainConteiner, so reading Content
                    // may create the default view. When the grid is absent, an error is added and
                    // null is returned; the lookup repeats on every later read, adding the error
                    // again.
                    _content = LogicalTreeHelper.FindLogicalNode(MainConteiner, "content") as System.Windows.Controls.Grid;
                    if (_content == null)
                    {
                        this.ScriptState.AddError("ERROR_PARAMS", @"В главном вью не найден Grid с именем ""content""");
                    }
                }
                return _content;
            }

        }

    }
}

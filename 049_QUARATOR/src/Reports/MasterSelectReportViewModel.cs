/*
 * Backs the report-selection master: it loads the report menu tree, lets the user search it by
 * regular expression, and resolves a chosen item's ToolTip to a CydaLixReport. Choosing an item
 * sets SelectedReportItemMenu, whose setter collapses the tree, expands the item's ancestors and
 * sets ReportName, which in turn loads Report; Report gates NextCommand. A second click on the
 * selected item within the system double-click time, or NextCommand, starts the report. It starts
 * either as a new RBaseReportActivity with its filter shown or through RReportTransitionService.
 * RReportsHierarchicalMenu reads the menu rows through its RReadCollection query when built with a
 * base type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;

using QUARATOR.Common;



using QUARATOR.Core;
using QUARATOR.Core.DataAccess;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.Exceptions;
using QUARATOR.Activity.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.ReportGeneration;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Controls.TreeView.HierarchicalMenu;
using QUARATOR.Controls.TreeView.Report;
using System.Text.RegularExpressions;

namespace QUARATOR.Reports
{
    public class MasterReportSelectViewModel : RBasePhaseViewModel
    {
        /// <summary>
        /// Leaf items matched by the last search, in tree order; Find makes the first of them the
        /// selection.
        /// </summary>
        List<RTypicalMenuItem> findCollection = new List<RTypicalMenuItem>();
        /// <summary>
        /// Time of the previous click, compared by SelectReport(object) against the system
        /// double-click interval; it starts at construction time.
        /// </summary>
        DateTime _clickTime = DateTime.Now;

        public List<RTypicalMenuItem> FindCollection
        {
            get
            {
                return findCollection;

            }
            set
            {

                findCollection = value;
                RaisePropertyChanged(() => this.FindCollection);
            }

        }

        bool showPopUp;
        public bool ShowPopUp
        {
            get { return showPopUp; }
            set
            {
                showPopUp = value;
                RaisePropertyChanged(() => this.ShowPopUp);
            }
        }

        /// <summary>
        /// Built on first read with REnvironment.Current.ReportMenuID, and that constructor loads
        /// the rows at once, so later searches and tree walks use this one loaded tree.
        /// </summary>
        RReportsHierarchicalMenu reportsMenu;
       public RReportsHierarchicalMenu ReportsMenu
        {
            get
            {
                if (reportsMenu == null)
                {
                    reportsMenu = new RReportsHierarchicalMenu(REnvironment.Current.ReportMenuID);
                }
                return reportsMenu;
            }
           
        }

        /// <summary>
        /// Regular-expression pattern typed by the user; it is read only when FindCommand runs.
        /// </summary>
        public string FindText { get; set; }
      


       RTypicalMenuItem _selectedReportItemMenu;
        public RTypicalMenuItem SelectedReportItemMenu
        {
            get
            {
                return _selectedReportItemMenu;
            }
            set
            {
                _selectedReportItemMenu = value;
                if (_selectedReportItemMenu != null)
                {
                    // The typed argument binds to the private SelectReport(RTypicalMenuItem)
                    // overload, so this highlights the item in the tree and is not counted as a
                    // click.
                    SelectReport(_selectedReportItemMenu);
                    // The ToolTip holds the report's name. If loading it throws, the error is
                    // shown and the change notification below is still raised, while Report keeps
                    // its earlier value.
                    try
                    {
                        ReportName = _selectedReportItemMenu.ToolTip;
                    }
                    catch (Exception ex)
                    {
                        REnvironment.Current.ShowExceptionMessage(new Exception("Не найден отчет "+_selectedReportItemMenu.ToolTip, ex));

                    }
                    
                }
                RaisePropertyChanged(() => this.SelectedReportItemMenu);
            }

        }


        /// <summary>
        /// Click handler reached through SelectReportCommand with the clicked item as object.
        /// Example: with a 500 ms double-click time, two clicks on the same item 300 ms apart
        /// select it on the first and run it on the second. A click on a different item only
        /// selects it, and a non-menu argument is ignored but still resets the click clock.
        /// </summary>
        void SelectReport(object Parameter)
        {
            TimeSpan dd = DateTime.Now - _clickTime;
            _clickTime = DateTime.Now;

            RTypicalMenuItem item = Parameter as RTypicalMenuItem;
            if (item != null)
            {
                if (item.Equals(SelectedReportItemMenu))
                {
                    if (dd.TotalMilliseconds < System.Windows.Forms.SystemInformation.DoubleClickTime)
                    {
                        RunReport(null);
                    }
                }
                else
                {
                    SelectedReportItemMenu = item;
                }

            }

        }

        bool CanSelectReport()
        {
            if (SelectedReportItemMenu == null)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// An empty pattern does nothing, and an invalid one makes the Regex constructor throw,
        /// which is reported in a message box. Example: three matches select the first and open the
        /// pop-up list; one match selects it with the pop-up closed; none leaves the selection and
        /// closes the pop-up.
        /// </summary>
        void Find()
        {
               
           if (string.IsNullOrEmpty(FindText)==false)
            {
                try
                {
                    Regex r = new Regex(FindText, RegexOptions.IgnoreCase);
                    FindCollection = FindIn(r, ReportsMenu);
                    if (FindCollection.Count > 0)
                    {
                        SelectedReportItemMenu = FindCollection[0];

                    }
                    if (FindCollection.Count > 1)
                    {
                        ShowPopUp = true;

                    }
                    else
                    {
                        ShowPopUp = false;

                    }
                }
                catch (Exception exx)
                {
                    System.Windows.MessageBox.Show("ошибка задания строки поиска "+exx.Message);

                }
            }
        }

        /// <summary>
        /// Clears every selection and expansion, marks the item selected, then expands each
        /// ancestor up to the root. Each step of that walk rescans the tree from the top through
        /// FindParent, and any exception is swallowed.
        /// </summary>
        private void SelectReport(RTypicalMenuItem item)
        {
            try
            {
                CollapseAll(ReportsMenu);
                item.IsSelected = true;
                RTypicalMenuItem ancestor = item;
                do
                {
                    ancestor = FindParent(ancestor, ReportsMenu);
                    if (ancestor != null)
                    {
                        ancestor.IsExpanded = true;
                    }
                }
                while (ancestor != null);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Depth-first, parents before children: every node is tested against both ToolTip and
        /// Name, but only leaves are collected, and children are searched whether or not their
        /// parent matched.
        /// </summary>
        private List<RTypicalMenuItem> FindIn(Regex Reg, RHierarchicalObjectCollection<RTypicalMenuItem> HierarchicalCollection)
        {
            List<RTypicalMenuItem> List = new List<RTypicalMenuItem>();
            foreach (RTypicalMenuItem val in HierarchicalCollection)
            {
                if (Reg.IsMatch(val.ToolTip) || Reg.IsMatch(val.Name))
                {
                    if (val.IsLeaf)
                    {
                        List.Add(val);
                    }
                }
                List<RTypicalMenuItem> item = FindIn(Reg, val.ChildrenItems);
                List.AddRange(item);
            }
            return List;
        }

        /// <summary>
        /// Returns the node whose ID equals the item's ParentItemID, searching depth-first and
        /// stopping at the first hit; null means no parent in this tree, which ends the upward walk
        /// in SelectReport.
        /// </summary>
        private RTypicalMenuItem FindParent(RTypicalMenuItem MenuItem, RHierarchicalObjectCollection<RTypicalMenuItem> HierarchicalCollection)
        {
            RTypicalMenuItem Request = null;
            foreach (RTypicalMenuItem val in HierarchicalCollection)
            {
                if (MenuItem.ParentItemID == val.ID)
                {
                    Request = val;
                    break;
                }
                Request = FindParent(MenuItem, val.ChildrenItems);
                if (Request != null)
                {
                    break;
                }
            }
            return Request;
        }

        private void CollapseAll(RHierarchicalObjectCollection<RTypicalMenuItem> HierarchicalCollection)
        {
            foreach (RTypicalMenuItem val in HierarchicalCollection)
            {
                val.IsSelected = false;
                val.IsExpanded = false;
                CollapseAll(val.ChildrenItems);
            }
        }

       
        string _reportName;
        /// <summary>
        /// A non-empty name loads the report by it, and an empty or null name clears Report. If the
        /// load throws, the name is already stored and no change notification is raised.
        /// </summary>
        public string ReportName
        {
            get
            {
                return _reportName;
            }
            set
            {
                _reportName = value;
                if (string.IsNullOrEmpty(_reportName))
                {
                    Report = null;
                }
                else
                {
                    Report = CydaLixReport.GetReport(_reportName);
                }
                RaisePropertyChanged(() => this.ReportName);
            }
        }


        CydaLixReport report;
        public CydaLixReport Report
        {
            get
            {
                return report;
            }
            set
            {
                report = value;
                RaisePropertyChanged(() => this.Report);
            }
        }

        #region Команды

        ICommand _SelectReportCommand;
        public ICommand SelectReportCommand
        {
            get
            {
                if (_SelectReportCommand == null)
                {
                    _SelectReportCommand = new RDelegateCommand((p) => SelectReport(p));
                }
                return _SelectReportCommand;
            }
        }



        ICommand _FindCommand;
        public ICommand FindCommand
        {
            get
            {
                if (_FindCommand == null)
                {
                    _FindCommand = new RDelegateCommand(() => Find());
                }
                return _FindCommand;
            }
        }



        ICommand _nextCommand;
        public ICommand NextCommand
        {
            get
            {
                if (_nextCommand == null)
                {
                    _nextCommand = new RDelegateCommand(x => RunReport(x), CanRunReport);
                }
                return _nextCommand;
            }
        }
        /// <summary>
        /// Without a report nothing happens. A null or blank argument, as from a double-click,
        /// opens a new RBaseReportActivity with the filter shown and CloseMasterWindowIfOkBase
        /// false, the opposite of what PrintReportByOperationActivity sets. Any other argument runs
        /// the report through RReportTransitionService with an empty parameter string, and failures
        /// are shown wrapped with the report's name.
        /// </summary>
        private void RunReport(object x)
        {
            try
            {
                if (Report == null) return;
                if (x == null || String.IsNullOrWhiteSpace(x.ToString()))
                {
                    var t = new RBaseReportActivity(this.ScriptState);
                    t.ShowFilterBase = "Show";
                    t.ReportNameBase = Report.ShortName;
                    t.CloseMasterWindowIfOkBase = false;

                    t.Title = "Выполнение отчета \"" + Report.Name + "\"";
                    ActivityParameters at = new ActivityParameters();
                    t.Start(at);

                }
                else RReportTransitionService.RunReportOperation(Report.ShortName, String.Empty, true, "Выполнение отчета «" + ReportName + "» из мастера");
            }
            catch (Exception ex)
            {
                REnvironment.Current.ShowExceptionMessage(new Exception("Oшибка запуска отчета \"" + Report.Name + "\"", ex));
            }


        }
        /// <summary>
        /// Enables NextCommand only once ReportName has produced a loaded report.
        /// </summary>
        private bool CanRunReport(object x)
        {
            return Report != null;
        }
        #endregion


        public MasterReportSelectViewModel(IActivity activity)
            : base(activity)
        {

        }

    }

    #region Многоуровневая Колллекция меню отчетов
    /// <summary>
    /// Rows come from MENU_MANAGER.GetReportsMenu with a :BaseType placeholder; the hierarchy
    /// attribute names the children and parent-link members that FindIn and FindParent also use.
    /// </summary>
    [RReadCollection("select  N13ITID,N13ORDN,N13HKEY,N13PRID,N13OPTP,N13NAME,N13MNTP,N13PICT,N13TIPS,N13PARM,N13FLAG,N13MNMD,N13NIMG,N13LEVL,N13PRFL from table (MENU_MANAGER.GetReportsMenu(:BaseType,1))"
        , ColID = "N13ITID", ThisOnly = true, Method = RReadMethod.Direct)]
    [RHierarchicalCollectionProperties("ChildrenItems", "OrdinalNumber", "ParentItemID")]
    public class RReportsHierarchicalMenu : RHierarchicalObjectCollection<RTypicalMenuItem>
    {
        decimal m_baseType;

        /// <summary>
        /// Leaves the base type at 0 and loads nothing, unlike the constructor below, which loads
        /// immediately.
        /// </summary>
        public RReportsHierarchicalMenu()
        {
            m_baseType = 0;
        }
        public RReportsHierarchicalMenu(decimal BaseType)
        {
            m_baseType = BaseType;
            Load();
        }
        /// <summary>
        /// Its RServiceProperty name matches the :BaseType placeholder in the query.
        /// </summary>
        [RServiceProperty("BaseType")]
        public decimal BaseType
        {
            get { return m_baseType; }
            set { m_baseType = value; }
        }
    }
    #endregion
}

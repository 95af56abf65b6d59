/*
 * Lays a report grid over a data collection and ties it to the report's transitions and the script
 * running it. Setting SqlCollection subscribes to its fill and change events and hands its
 * parameters to a transition service that is resolved lazily. The selection, the menus and the
 * commands all draw on the same cached list of selected objects. Selection changes and server
 * events clear that cache. Server events also refresh or add the affected rows in batches. OnClose
 * stops the collection and drops the cached state.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using QUARATOR;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Collection;
using QUARATOR.Navigation;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core.Event;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Types;
using QUARATOR.Controls.Xaml;
using QUARATOR.Business.TypeManager;
using QUARATOR.DataExport;
using QUARATOR.Activity.Script;
using QUARATOR.ViewModel.XamlControls;
using QUARATOR.TypeManager.Common;
using QUARATOR.Protocol.Core;

namespace QUARATOR.CoreActivities.DataGrid
{
    /// <summary>
    /// Keeps m_SelectedObjects as a shared cache of the selected rows as object references;
    /// anything that changes the selection or the rows must clear it.
    /// </summary>
    public abstract class DataGridViewModelBase : RBaseEditablePhaseViewModel
    {
        private IReportTransitionService m_ReportTransitionService;

        /// <summary>
        /// Transitions of the report over the selected rows: a service bound to this model on first use
        /// </summary>
        public IReportTransitionService ReportTransitionService
        {
            get
            {
                // Resolved on first read and bound to this model, so the SqlCollection and Report
                // setters and the constructor create it as a side effect.
                if (m_ReportTransitionService == null)
                    m_ReportTransitionService = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<IReportHelper>().GetReportTransitionService(this);
                return m_ReportTransitionService;
            }
        }

        public bool ForTest { get; set; }


        private CYDALIXCollection m_sqlCollection;

		public CYDALIXCollection SqlCollection
        {
            get { return m_sqlCollection; }
            set 
            {
                // The old collection is detached before the new one is attached, so a replaced
                // collection no longer triggers cache resets, audits or command checks here.
                if (m_sqlCollection != null)
                {
                    m_sqlCollection.CollectionFillStarted -= sqlCollection_CollectionFillStarted;
                    m_sqlCollection.CollectionFilled -= sqlCollection_CollectionFilled;
                    m_sqlCollection.CollectionChanged -= sqlCollection_CollectionChanged;

                    ReportTransitionService.CollectionParameters = null;
                }

                m_sqlCollection = value;

                if (m_sqlCollection != null)
                {
                    m_sqlCollection.CollectionFillStarted += sqlCollection_CollectionFillStarted;
                    m_sqlCollection.CollectionFilled += sqlCollection_CollectionFilled;
                    m_sqlCollection.CollectionChanged += sqlCollection_CollectionChanged;

                    // The transition service reads the same parameter list the collection is
                    // filled with; a null collection leaves it cleared.
                    ReportTransitionService.CollectionParameters = m_sqlCollection.Parameters;
                }
                RaisePropertyChanged(() => SqlCollection);
            }
		}

        protected virtual void sqlCollection_CollectionFillStarted(object sender, EventArgs e)
        {
            // A new fill makes the cached operation data and command states stale, so both are
            // reset before any rows arrive.
            OperationEngineHelper.ResetCache();
            ValidateCommands();
        }

        protected virtual void sqlCollection_CollectionFilled(object sender, EventArgs e)
        {
            // Each completed fill is audited once a script is running; the last argument is false
            // when auditing is enabled for the report's short name and true otherwise.
            if (ScriptState != null && m_sqlCollection != null)
            {
                RAuditManager auditManager = new RAuditManager();
                if (Report.ShortName != "" && auditManager.IsAuditInReportEnabled(Report.ShortName))
                {
                    auditManager.AuditReportCollection(m_sqlCollection, Report, ScriptState, false);
                }
                else
                {					
					auditManager.AuditReportCollection(m_sqlCollection, Report, ScriptState, true);
				}
            }
        }

        protected virtual void sqlCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

        }



        public bool RefreshOnlyByMyEvents { get; set; }

        private CydaLixReport m_report;
		public CydaLixReport Report
        {
            get { return m_report; }
            set 
            {
                m_report = value;
                ReportTransitionService.Report= m_report;
                RaisePropertyChanged(() => Report);
            }
		}


        /// <summary>
        /// The parameter object is created before the collection and report are set, because the
        /// transition commands reuse it on every check.
        /// </summary>
        public DataGridViewModelBase(IActivity activity, CYDALIXCollection sqlCollection, CydaLixReport report)
            : base(activity)
        {
            m_SimpleTransitionParam = new QUARATOR.Core.OperationEngine.RExecuteTransitionForObjectParameter();
            SqlCollection = sqlCollection;
            Report = report;
        }


        private ParameterViewModelBase _filterViewModel;
        public virtual ParameterViewModelBase FilterViewModel
        {
            get
            {
                if (_filterViewModel == null)
                {
                    // Built from Activity and SqlCollection on first read, so the collection must
                    // already be set; a later change of SqlCollection does not rebuild it.
                    _filterViewModel = ParameterViewModelHelper.MadeViewModel_(Activity, SqlCollection);
                    _filterViewModel.SetDefaultSettingOnStart = SetDefaultSettingOnStart;
                }

                return _filterViewModel;
            }
            set
            {
                _filterViewModel = value;
                RaisePropertyChanged(() => FilterViewModel);
            }
        }

        

        internal void FilterViewModel_NextEvent(object sender, EventArgs e)
        {
            // Starts an asynchronous refill, which raises the fill-started and filled handlers
            // above in turn.
            SqlCollection.AsyncFill();
        }


        private IList _selectedItems;
        public IList SelectedItems
        {
            get 
            {
                return _selectedItems;
            }
            set 
            {
                // The change subscription moves from the old list to the new one, so edits inside
                // the bound list also clear the cache.
                INotifyCollectionChanged inc = _selectedItems as INotifyCollectionChanged;
                if (inc != null) inc.CollectionChanged -= new NotifyCollectionChangedEventHandler(SelectedItems_CollectionChanged);
                
                _selectedItems = value;

                inc = value  as INotifyCollectionChanged;
                if (inc != null) inc.CollectionChanged += new NotifyCollectionChangedEventHandler(SelectedItems_CollectionChanged);

                // The service is given the default view of the current collection together with
                // the new selection before the cache is cleared.
                ReportTransitionService.CollectionView = System.Windows.Data.CollectionViewSource.GetDefaultView(SqlCollection);
                ReportTransitionService.SelectedItems = SelectedItems;
                VirtOnSelectedItemsChanged();
                RaisePropertyChanged(() => SelectedItems);
            }
        }

        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            VirtOnSelectedItemsChanged();
        }


        /// <summary>
        /// Clearing the list forces GetContextMenuObjectList to rebuild it from SelectedItems on
        /// its next call.
        /// </summary>
        protected internal void ResetReportTransitionCache()
        {
            m_SelectedObjects  = null;
        }

        protected virtual void VirtOnSelectedItemsChanged()
        {
            ResetReportTransitionCache();
        }


        protected override void ValidateCommands()
        {
            // Only commands already created are refreshed; those not yet read have no bindings to
            // notify.
            if (m_ContextMenuOpenedCommand != null) m_ContextMenuOpenedCommand.RaiseCanExecuteChanged();
            if (m_SimpleTransitionCommand != null) m_SimpleTransitionCommand.RaiseCanExecuteChanged();

            base.ValidateCommands();
        }

        /// <summary>
        /// Splits the references into chunks of at most partSize. With 2500 objects and partSize
        /// 1000, N is ceil(2.5) = 3 and the chunks cover 0–999, 1000–1999 and 2000–2499.
        /// </summary>
        private ICollection<IBDObjectReference>[] SplitCollectionBy(IList<IBDObjectReference> objects, int partSize)
        {
            int nCollectionSize = objects.Count;
            // With an empty list N is 0, so an empty array is returned.
            int N = (int)Math.Ceiling(((double)nCollectionSize)/((double)partSize));
            ICollection<IBDObjectReference>[] x = new ICollection<IBDObjectReference>[N];
            if (nCollectionSize > 0 && nCollectionSize <= partSize)
            {
                // A list that fits in one chunk is passed on as is, without copying.
                x[0] = objects;
            }
            else
            {
                for(int i = 0; i < N; i++)
                {
                    int nPartStart = i * partSize;
                    // End index is inclusive and clamped to the list length, so the last chunk may
                    // be shorter.
                    int nPartEnd = Math.Min(nCollectionSize, nPartStart + partSize) - 1;

                    List<IBDObjectReference> part = new List<IBDObjectReference>(nPartEnd - nPartStart + 1);

                    for (int j = nPartStart; j <= nPartEnd; j++)
                    {
                        part.Add(objects[j]);
                    }
                    x[i] = part;
                }
            }
            return x;
        }

        protected override void OnEvent(IEvent e)
        {
            // With RefreshOnlyByMyEvents set, events from other workstations are ignored
            // completely, including the base handling.
            if (RefreshOnlyByMyEvents && e.SourceWorkstationID != REnvironment.Current.WorkstationID)
            {
                return;
            }

            // Events with object type 202 and events arriving when no collection is set leave the
            // rows and the selection cache untouched.
            if ((long)e.ObjectType != 202 && SqlCollection != null)
            {
                ResetReportTransitionCache();
                m_SelectedObjects = null;

                if (e.EventType == REventType.Edit || e.EventType == REventType.Delete)
                {
                    // Edited or deleted objects are re-read from the source in chunks of 1000
                    // references.
                    ICollection<IBDObjectReference>[] splittedCollection = SplitCollectionBy(e.GetObjectReferences(), 1000);
                    for (int i = 0; i < splittedCollection.Length; i ++)
                    {
                        SqlCollection.Refresh(splittedCollection[i]);
                    }
                }
                else if (e.EventType == REventType.Insert)
                {
                    // Inserts made on this workstation are added to the collection, and inserts
                    // from elsewhere are re-read through Refresh.
                    if (e.SourceWorkstationID == REnvironment.Current.Workstation.ID)
                    {
						ICollection<IBDObjectReference>[] splittedCollection = SplitCollectionBy(e.GetObjectReferences(), 1000);
						for (int i = 0; i < splittedCollection.Length; i++)
						{
							SqlCollection.AddObjects(splittedCollection[i]);
						}
					}
                    else
                    {
						ICollection<IBDObjectReference>[] splittedCollection = SplitCollectionBy(e.GetObjectReferences(), 1000);
						for (int i = 0; i < splittedCollection.Length; i++)
						{
							SqlCollection.Refresh(splittedCollection[i]);
						}
					}
                }
            }

            base.OnEvent(e);
        }

        protected override void OnClose()
        {
            m_ContextMenuOpenedCommand = null;
            m_SimpleTransitionCommand = null;


            // The field is swapped to null in one step, so a second close finds nothing and Stop
            // runs at most once.
            var oldSql = Interlocked.Exchange(ref m_sqlCollection, null);
            if (oldSql != null)
            {
                try
                {
                    oldSql.Stop();
                }
                catch (Exception ex)
                {
                    // A failure while stopping is logged and the close goes on.
                    REnvironment.Current.Protocol.PutExceptionMessage(ex);
                }
            }

            _filterViewModel = null;
            _selectedItems = null;
            _toolBarItems = null;

            m_ContextMenuItems = null;

            m_SimpleTransitionParam = null;
            
            base.OnClose();
        }

        private ObservableCollection<object> _toolBarItems;
        public ObservableCollection<object> ToolBarItems
        {
            get
            {
                if (_toolBarItems == null)
                {
                    _toolBarItems = GetToolBarItems();
                }
                return _toolBarItems;
            }
        }

        /// <summary>
        /// The grid's context menu, rebuilt after ReSetContextMenu.
        /// </summary>
        public ObservableCollection<object> ContextMenu
        {
            get { return GetContextMenuItems(); }
        }

        /// <summary>
        /// Transitions of the given report over the given rows; null parameters keep the collection's own.
        /// </summary>
        protected ObservableCollection<IViewModelMenuItem> GetReportTransitionsContextMenuItems(IReport report, IList selectedItems, IEnumerable<ICheckedNamedValue> collectionParameters)
        {
            // Reassigns the report only when it differs, then points the service at the given rows
            // before asking for its menu.
            IReportTransitionService service = ReportTransitionService;
            if (service.Report != report)
                service.Report = report;
            service.SelectedItems = selectedItems;
            if (collectionParameters != null)
                service.CollectionParameters = collectionParameters;
            return service.GetReportTransitionsContextMenuItems();
        }

        /// <summary>
        /// Toolbar operations of a base type: its constructor menu.
        /// </summary>
        private RMenuItems GetToolbarMenuItems(long baseTypeID)
        {
            // The pooled provider and the reader are disposed as soon as the menu items are
            // loaded.
            using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                RBaseCommand command = new RBaseCommand(@"select N13ITID,N13ORDN,N13HKEY,N13PRID,N13OPTP,N13NAME,N13MNTP,N13PICT,N13TIPS,N13PARM,N13FLAG,N13MNMD,N13LEVL,N13NIMG,N13ENAB,N13PRFL from table (STATE_MACHINE.GetConstructorMenu(:baseType))");
                // The base type goes in as a bind parameter of the menu table function, not as
                // text in the SQL.
                command.Parameters.Add("baseType", baseTypeID);
                using (var reader = provider.ExecuteReader(command.SQL, command.Parameters))
                {
                    return RMenuItems.Load(reader);
                }
            }
        }

        protected ObservableCollection<object> m_ContextMenuItems;
        protected bool m_bRebuildMenu = false;


        protected override ObservableCollection<object> VirtGetContextMenuItems()
        {
            // The menu is rebuilt only after ReSetContextMenu sets the flag; otherwise the
            // previous list is returned, which is null before the first rebuild.
            if (m_bRebuildMenu)
            {
                m_ContextMenuItems = new ObservableCollection<object>();
                m_bRebuildMenu = true;
                ObservableCollection<object> menuItems = new ObservableCollection<object>();

				// Constant items come first and dynamic items after them; either hook may return
				// null to add nothing.
				ObservableCollection<IViewModelMenuItem> constantItems = VirtGetConstantPartContextMenuItems();
                if (constantItems != null)
                {
                    foreach (IViewModelMenuItem item in constantItems)
                    {
                        menuItems.Add(item);
                    }
                }

				ObservableCollection<IViewModelMenuItem> dynamicItems = VirtGetDynamicPartContextMenuItems();

                if (dynamicItems != null)
                {
                    foreach (IViewModelMenuItem item in dynamicItems)
                    {
                        menuItems.Add(item);
                    }
                }

                if (menuItems != null)
                {
                    foreach (object menuItem in menuItems)
                    {
                        m_ContextMenuItems.Add(menuItem);
                    }
                }
                // Clearing the flag here means later reads reuse this list until the menu is
                // opened again.
                m_bRebuildMenu = false;
            }
			return m_ContextMenuItems;
        }


		protected virtual ObservableCollection<IViewModelMenuItem> VirtGetConstantPartContextMenuItems()
        {
            return null;
        }

		protected virtual ObservableCollection<IViewModelMenuItem> VirtGetDynamicPartContextMenuItems()
        {
            return null;
        }

        protected override ObservableCollection<object> VirtGetToolBarItems()
        {
            ObservableCollection<object> items = base.VirtGetToolBarItems();

            // Needs SqlCollection to be set; the constructor menu is looked up for its base type.
            RMenuItems menuItems = GetToolbarMenuItems(this.SqlCollection.BaseTypeID);

            if (menuItems != null && menuItems.Count > 0)
            {
                // Each toolbar item is bound to ExecuteTransitionCommand, and its header doubles
                // as its tooltip.
                ObservableCollection<IViewModelMenuItem> viewModelMenuItems = menuItems.GetViewModelCollection(ExecuteTransitionCommand);
                if (viewModelMenuItems != null && viewModelMenuItems.Count > 0)
                {
                    foreach (RViewModelMenuItem item in viewModelMenuItems)
                    {
                        item.ToolTip = item.Header;
                    }

					items.AddRange(viewModelMenuItems);
                }
            }

            return items;
        }






        /// <summary>
        /// Returns the cached list when there is one. Otherwise it builds references from the
        /// selected rows using the collection's ID and type-ID columns, then stores the result.
        /// With no usable columns or no selection the result stays null and is rebuilt next time.
        /// Rows with type ID 0 are skipped. A row whose values fail to convert is logged and
        /// skipped.
        /// </summary>
        protected override IList<IBDObjectReference> GetContextMenuObjectList()
        {
            IList<IBDObjectReference> ret = m_SelectedObjects;
            if (ret == null)
            {

				string objectIdColumnName = this.SqlCollection != null ? this.SqlCollection.ObjectIDColumnName : string.Empty;
				string typeIdColumnName = this.SqlCollection != null ? this.SqlCollection.TypeIDColumnName : string.Empty;

				if (!string.IsNullOrEmpty(objectIdColumnName) && !string.IsNullOrEmpty(typeIdColumnName))
                {
                    IList selectedItems = SelectedItems;
                    if (selectedItems != null && selectedItems.Count > 0)
                    {
                        ret = new List<IBDObjectReference>(selectedItems.Count);

                        // The first item only checks that both columns exist in the rows' table;
                        // if it is not a row wrapper, an empty list is cached.
                        CYDALIXDataRowWrapper sampleItem = selectedItems[0] as CYDALIXDataRowWrapper;

                        if (sampleItem != null)
                        {
                            DataColumn colId = sampleItem.Row.Table.Columns[objectIdColumnName];
                            DataColumn colTypeID = sampleItem.Row.Table.Columns[typeIdColumnName];

                            if (colId != null && colTypeID != null)
                            {
                                foreach (CYDALIXDataRowWrapper item in selectedItems)
                                {
                                    try
                                    {
                                        decimal id = Convert.ToDecimal(ObjectHelper.GetSubItem(item, objectIdColumnName));
                                        object typeIDObject = ObjectHelper.GetSubItem(item, typeIdColumnName);
                                        long typeId = Convert.ToInt64(typeIDObject);
                                        if (typeId != 0)
                                        {
                                            var objRef = new RLightWeightObjectRefernce(id, typeId);
                                            ret.Add(objRef);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        REnvironment.Current.Protocol.PutExceptionMessage(e);
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                }

                m_SelectedObjects = ret;
            }

            return ret;
        }



        internal void DataGrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            VirtOnSelectedItemsChanged();
        }


        internal void DataGrid_SelectionChanged(object sender, EventArgs e)
        {
            VirtOnSelectedItemsChanged();
        }

		private RDelegateCommand m_ContextMenuOpenedCommand;
		public virtual ICommand ContextMenuOpenedCommand
		{
			get
			{
				if (m_ContextMenuOpenedCommand == null)
				{
					// Opening the menu only marks it for rebuilding; the items are built when they
					// are next read.
					m_ContextMenuOpenedCommand = new RDelegateCommand(ReSetContextMenu);
				}
				return m_ContextMenuOpenedCommand;
			}
		}

		public virtual void ReSetContextMenu()
		{
			m_bRebuildMenu = true;

			m_bContextMenuOpened = true;
		}

		public void ContextMenuClosed()
		{
			m_bContextMenuOpened = false;
			VirtOnContextMenuClosed();
		}

		protected virtual void VirtOnContextMenuClosed()
		{
		}



		private bool m_bContextMenuOpened = false;
		protected bool IsContextMenuOpened { get { return m_bContextMenuOpened; } }
		


		RDelegateCommand m_SimpleTransitionCommand;
		public ICommand SimpleTransitionCommand
		{
			get
			{
				if (m_SimpleTransitionCommand == null)
				{
					// Both delegates take the transition name as the command parameter.
					m_SimpleTransitionCommand = new RDelegateCommand(p => ExecuteSimpleTransition(p), p => CanExecuteSimpleTransition(p));
				}
				return m_SimpleTransitionCommand;
			}
		}

		private IList<IBDObjectReference> m_SelectedObjects;
		private RExecuteTransitionForObjectParameter m_SimpleTransitionParam;

		protected void ExecuteSimpleTransition(object parameter)
		{
			if (CanExecuteSimpleTransition(parameter))
			{
				// The name is parsed ignoring case, and the reference list is rebuilt from the
				// current selection before execution.
				TransitionSystemName transitionSystemName = (TransitionSystemName)Enum.Parse(typeof(TransitionSystemName), parameter.ToString(), true);

				m_SimpleTransitionParam.TransitionSystemNameID = transitionSystemName;
				m_SimpleTransitionParam.Objects = new List<IBDObjectReference>();
                foreach (object item in SelectedItems)
                {
                    decimal id = Convert.ToDecimal(ObjectHelper.GetSubItem(item, this.SqlCollection.ObjectIDColumnName));
                    long typeId = Convert.ToInt64(ObjectHelper.GetSubItem(item, this.SqlCollection.TypeIDColumnName));
                    m_SimpleTransitionParam.Objects.Add(new RLightWeightObjectRefernce(id, typeId));
                }

				ExecuteTransitionCommand.Execute(m_SimpleTransitionParam);
			}
		}

		/// <summary>
		/// Rejects the command when nothing is selected, there is no parameter or the ID columns
		/// are missing. Otherwise it parses the transition name, fills the shared parameter with
		/// references to the selected rows whose type ID is not 0, and defers the answer to
		/// ExecuteTransitionCommand. Each check overwrites m_SimpleTransitionParam.
		/// </summary>
		protected bool CanExecuteSimpleTransition(object parameter)
		{
            bool bRet = true;
			if (!IsClosed)
			{
                if (SelectedItems == null || parameter == null || SelectedItems.Count == 0 || this.SqlCollection == null
                    || string.IsNullOrEmpty(this.SqlCollection.ObjectIDColumnName)
                    || string.IsNullOrEmpty(this.SqlCollection.TypeIDColumnName))
                {
                    bRet = false;
                }
                


                TransitionSystemName transitionSystemName = default(TransitionSystemName);
                if (bRet)
                {
                    bRet = Enum.TryParse<TransitionSystemName>(parameter.ToString(), out transitionSystemName);
                }

				if (bRet && m_SimpleTransitionParam != null)
				{
					m_SimpleTransitionParam.TransitionSystemNameID = transitionSystemName;
					m_SimpleTransitionParam.Objects = new List<IBDObjectReference>();

					foreach (object item in SelectedItems)
					{
						decimal id = Convert.ToDecimal(ObjectHelper.GetSubItem(item, this.SqlCollection.ObjectIDColumnName));
						long typeId = Convert.ToInt64(ObjectHelper.GetSubItem(item, this.SqlCollection.TypeIDColumnName));
						if (typeId != 0)
						{
							m_SimpleTransitionParam.Objects.Add(new RLightWeightObjectRefernce(id, typeId));
						}
					}
					bRet = ExecuteTransitionCommand.CanExecute((object)m_SimpleTransitionParam);
				}
			}
			return bRet;
		}



		protected bool CanExecuteThis(TransitionSystemName transitionSystemName)
		{
			return REnvironment.Current.OperationEngineHelper.CanExecuteTransitionBySystemName(this.Report, transitionSystemName);
		}


		private ICommand _defaultTransitionCommand;
        public ICommand DefaultTransitionCommand
        {
            get
            {
                if (_defaultTransitionCommand == null)
                    _defaultTransitionCommand = new RDelegateCommand(p => DefaultTransitionExecute(p), p => CanDefaultTransitionExecute(p));

                return _defaultTransitionCommand;
            }
            set { _defaultTransitionCommand = value; }
        }

		/// <summary>
		/// Checks only that the window is open and that the collection exposes both ID columns.
		/// </summary>
		protected virtual bool CanDefaultTransitionExecute(object param)
		{
			return !IsClosed && (this.SqlCollection != null)
				&& !string.IsNullOrEmpty(this.SqlCollection.ObjectIDColumnName)
				&& !string.IsNullOrEmpty(this.SqlCollection.TypeIDColumnName);
		}

		/// <summary>
		/// Runs the default transition of the first selected row. A failure in the transition is
		/// shown to the user, and the information message is logged afterwards either way. A
		/// missing or empty selection, or a value that cannot be converted, ends in the outer catch
		/// and is logged as an error.
		/// </summary>
		protected virtual void DefaultTransitionExecute(object param)
		{
            if (!string.IsNullOrEmpty(this.SqlCollection.ObjectIDColumnName)
                && !string.IsNullOrEmpty(this.SqlCollection.TypeIDColumnName))
            {
                try
                {
                    long idDoc = Convert.ToInt64(ObjectHelper.GetSubItem(SelectedItems[0], this.SqlCollection.ObjectIDColumnName));
                    long idType = Convert.ToInt64(ObjectHelper.GetSubItem(SelectedItems[0], this.SqlCollection.TypeIDColumnName));


                    try
                    {
                        OperationEngineHelper.ExecuteDefaultTransition(new RLightWeightObjectRefernce(idDoc, idType));
                    }
                    catch (Exception e)
                    {
                        REnvironment.Current.ShowExceptionMessage(new Exception("ошибка ОperationEngineHelper.ExecuteDefaultTransition(ID=" + idDoc.ToString() +
                            " TypeID="+idType.ToString() + ") по двойному клику мышкой  \n вызова построителя контекстного меню \n", e));
                    }

                    REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Information,
                        "Вызвали операцию по двойному клику мышкой построителя контекстного меню\n"
                        + "ID = " + idDoc.ToString() + ", TypeID=" + idType.ToString());

                }
                catch (Exception e)
                {
                    REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Error, "OnMouseDoubleClick создала исключение \n" + e.Message);
                }
            }
		}

        protected override void OnCloseCommand()
        {
            if (ScriptState != null)
            {
                // Records a USER_CANCEL error so the running script can see that the window was
                // closed by the user, before the base close runs.
                ScriptState.AddError("USER_CANCEL", string.Empty);
            }
            base.OnCloseCommand();
        }
    }
}

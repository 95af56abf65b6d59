/*
 * Drives an operations monitor grid. A low-priority background thread wakes every two seconds,
 * takes the bank operation IDs that OnEvent has queued, refreshes only those rows in the SQL
 * collection under SyncObject, and then re-evaluates command availability. The operations behind
 * the selected rows, and their phases, are loaded from the database on first demand and cached
 * until the selection changes or the context menu closes. The context menu joins constructor,
 * transition, administrator and report items. Each administrator command runs its service calls in
 * one transaction per invocation and rolls all of them back on any exception. OnClose stops the
 * thread before closing the base.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.Security;
using QUARATOR.Protocol.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.Core.Service.Internal;
using QUARATOR.ViewModel.OperationEngine.Internal.Service;

namespace QUARATOR.ViewModel.OperationEngine
{
	/// <summary>
	/// Grid view model for the operations monitor. It adds background row refresh, a cached
	/// selection of bank operations and phases, and administrator commands on top of the base data
	/// grid.
	/// </summary>
	internal class OperationsMonitorViewModel : QUARATOR.CoreActivities.DataGrid.DataGridViewModel
	{
		/// <summary>
		/// Set once by StartRefresherThread. OnClose clears it atomically, so the running thread is
		/// aborted at most once.
		/// </summary>
		private Thread m_RefresherThread;
		/// <summary>
		/// IDs of bank operations reported as changed. OnEvent fills the set and the refresher
		/// thread drains it, both under a lock on this set. Because it is a set, repeated events
		/// for one operation within a period produce a single refresh.
		/// </summary>
		private HashSet<decimal> m_ChangedOPIDs;
		/// <summary>
		/// Operations loaded for the current selection. Null means not yet loaded, and the next
		/// Get... call will load them.
		/// </summary>
		IList<IBankOperation> m_SelectedBankOperations;
		/// <summary>
		/// Phases filled in the same reader loop as m_SelectedBankOperations, one per row. An entry
		/// is null when the row's N04OPID was DB null.
		/// </summary>
		ICollection<IBankPhase> m_SelectedBankOperationPhases;

		/// <summary>
		/// Each command is created lazily by its property getter. ValidateCommands skips any that
		/// are still null.
		/// </summary>
		private RDelegateCommand m_SQLTraceCommand = null;
		private RDelegateCommand m_DebugModeCommand = null;
		private RDelegateCommand m_UnlinkChildOperationCommand = null;
		private RDelegateCommand m_MakeAnyWorkplaceCommand = null;
		private RDelegateCommand m_ClearRollbackDeniedFlagCommand = null;
		private RDelegateCommand m_MoveToStateERRORCommand = null;
		private RDelegateCommand m_ChangeOperDateCommand = null;
		private RDelegateCommand m_RepeatlyExecuteReadOnlyPhasesCommand = null;
		private RDelegateCommand m_CopySelectedItemCommand = null;
		OperationPropertiesViewModel m_SelectedOperationPropertiesViewModel = null;

		/// <summary>
		/// Конструктор.
		/// </summary>
		public OperationsMonitorViewModel(IVisualActivity Activity, string filterFormXaml,
			CYDALIXCollection sqlCollection, CydaLixReport report)
			: base(Activity, sqlCollection, report)
		{
			// Created here because OnEvent and the refresher thread both lock on this instance. It
			// must never be replaced, or the two would lock different objects.
			m_ChangedOPIDs = new HashSet<decimal>();
		}

		void ResetSelectedBankOperations()
		{
			// Both caches are dropped together so they never describe different selections. The
			// next GetSelectedBankOperations or GetSelectedBankOperationPhases call reloads them.
			m_SelectedBankOperations = null;
			m_SelectedBankOperationPhases = null;
		}

		/// <summary>
		/// Это событие генерируется непосредственно после инициализации модели представления.
		/// </summary>
		protected override void OnInitialize()
		{
			base.OnInitialize();

			// StartRefresherThread does nothing if a thread already exists, so repeated
			// initialization does not start a second refresher.
			StartRefresherThread();
			RegisterOperationEventHandler();
		}

		/// <summary>
		/// Запускает поток монитора операций.
		/// </summary>
		void StartRefresherThread()
		{
			if (m_RefresherThread == null)
			{
				// The period is in milliseconds and is passed boxed inside an object array.
				// RefresherThread unboxes element 0 as int, so the value must stay an int.
				int period = 2000;
				m_RefresherThread = new Thread(RefresherThread);
				m_RefresherThread.Name = "OperationsMonitorRefresher";
				m_RefresherThread.Priority = ThreadPriority.Lowest;
				m_RefresherThread.Start(new object[] { period });
			}
		}

		/// <summary>
		/// This event is raised when the model is being closed.
		/// </summary>
		protected override void OnClose()
		{
			// Exchange takes the thread and nulls the field in one step. A second OnClose then
			// sees null and does nothing.
			Thread th = Interlocked.Exchange(ref m_RefresherThread, null);
			if (th != null)
			{
				try
				{
					if (th.IsAlive)
					{
						// Abort raises ThreadAbortException inside RefresherThread, whose outer
						// handler resets it and logs. Join waits at most 10*1000 ms. Any failure
						// is logged rather than thrown, so base.OnClose still runs.
						th.Abort();
						th.Join(10*1000);
					}
				}
				catch (Exception exc)
				{
					RProtocolManager.Current.PutExceptionMessage(exc);
				}
			}
			base.OnClose();
		}

		#region SelectedOperationInfo

		public OperationPropertiesViewModel SelectedOperationInfo
		{
			get { return m_SelectedOperationPropertiesViewModel; }
			set
			{
				m_SelectedOperationPropertiesViewModel = value;
				// Notifies bindings on every assignment, even when the same instance is set again.
				RaisePropertyChanged(() => SelectedOperationInfo);
			}
		} 
		#endregion


		/// <summary>
		/// Поток обновления данных монитора.
		/// </summary>
		void RefresherThread(object param)
		{
			// b_poll is cleared only in the abort handler. The inner catch swallows every other
			// exception, so only an abort ends the loop.
			bool b_poll = true;
			object[] _param = param as object[];
			int period = (int)_param[0];

			RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug,
				string.Format("Монитор операций: Поток обновления запущен с приоритетом {0}",
					System.Threading.Thread.CurrentThread.Priority));
			RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug,
				string.Format("Монитор операций: Минимальный период обновления {0} сек.", period / 1000));

			try
			{
				while (b_poll)
				{
					try
					{
					// Sleeping first means the first refresh comes one period after start, and
					// events that arrive during the sleep are batched together.
					Thread.Sleep(period);
					List<IBDObjectReference> refs = null;

					// The pending IDs are copied into references and the set is cleared under the
					// same lock. IDs that OnEvent adds during the database refresh therefore wait
					// for the next round and are not lost. Example: events for 10, 11 and 10 leave
					// {10, 11} and produce two references.
					lock (m_ChangedOPIDs)
					{
						if (m_ChangedOPIDs.Count > 0)
						{
							refs = new List<IBDObjectReference>();
							foreach (decimal l_id in m_ChangedOPIDs)
								refs.Add(new RLightWeightObjectRefernce(l_id, (long)RObjectStandardTypes.BankOperation));

							m_ChangedOPIDs.Clear();
						}
					}

					// Если есть, что обновлять.
					if ((refs != null) && (SqlCollection != null))
					{
						foreach (RLightWeightObjectRefernce rf in refs)
						{
							RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug,
								string.Format("Монитор операций: Обновить операцию {0}", Convert.ToInt64(rf.ID)));
						}

						// Refreshes under SyncObject, the lock FillSelectedBankOperations also
						// takes, so selection loading never runs while these rows are being
						// replaced.
						lock (SyncObject)
						{
							SqlCollection.Refresh(refs);
						}
						// Row states may have changed, so every created command re-queries
						// CanExecute.
						ValidateCommands();
					}
					}
					catch (ThreadAbortException)
					{
						// The abort is rethrown to the outer handler. Any other exception is
						// logged, and polling continues after the next sleep.
						throw;
					}
					catch (Exception exc)
					{
						RProtocolManager.Current.PutExceptionMessage(exc);
					}
				}
			}
			catch (ThreadAbortException)
			{
				b_poll = false;
				// ResetAbort stops the runtime from rethrowing the abort at the end of this catch,
				// so the thread falls through, logs "finished" and exits normally.
				Thread.ResetAbort();
				RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug,
					"Монитор операций: Поток обновления прерван");
			}
			catch (Exception exc)
			{
				RProtocolManager.Current.PutExceptionMessage(exc);
			}
			RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug,
				"Монитор операций: Поток обновления завершен");
		}

		/// <summary>
		/// Это событие обрабатывете глобальные события.
		/// </summary>
		protected override void OnEvent(IEvent e)
		{
			// Only bank operation events are handled. The report transition cache is reset at
			// once, but the row refresh is deferred to the refresher thread.
			if (e.ObjectType == RObjectStandardTypes.BankOperation)
			{
				ResetReportTransitionCache();

				lock (m_ChangedOPIDs)
				{
					foreach (IEventObject objInfo in e.Objects)
						m_ChangedOPIDs.Add((decimal)objInfo.ObjectID);
				}
			}
		}

		void FillSelectedBankOperations()
		{
			// Double-checked load: the field is read without a lock, then read again under
			// SyncObject. Concurrent callers therefore load only once, and a loaded cache costs no
			// lock.
			IList<IBankOperation> ops = m_SelectedBankOperations;

			if (ops == null)
			{
				lock (SyncObject)
				{
					ops = m_SelectedBankOperations;

					if (ops == null)
					{
						// Nothing is loaded when there are no context-menu objects, so both caches
						// stay null and the Get... methods return null.
						var cmObjects = GetContextMenuObjectList();
						if (cmObjects != null && cmObjects.Count > 0)
						{
							IList<IBDObjectReference> refs = new List<IBDObjectReference>(cmObjects.Count);
							IList items = this.SelectedItems;
							for (int i = 0; i < cmObjects.Count; i++)
							{
								// Each reference pairs the object's ID with the N04PHID value of
								// the selected row at the same index.
								CYDALIXDataRowWrapper data = items[i] as CYDALIXDataRowWrapper;
								int phase = Convert.ToInt32(data["N04PHID"]);
								refs.Add(new RLightWeightObjectRefernce(cmObjects[i].ID, phase));
							}

							ROperationEngineHelper helper = OperationEngineHelper as ROperationEngineHelper;
							// A pooled save provider is locked for the whole load. The helper
							// receives the references through this provider, and the load service
							// then reads results back through the same provider.
							using (IRSaveProvider sp = REnvironment.Current.SaveProviderPool.GetProvider())
							{
								List<IBankPhase> phases = new List<IBankPhase>();

								lock (sp)
								{
									helper.FillObjectsToSelectedObjects(sp, refs);

									ops = new List<IBankOperation>();

									RLoadSelectedBankOperationsService op = new RLoadSelectedBankOperationsService();
									using (IRDataReader reader = op.GetDataReader(sp))
									{
										while (reader.Read())
										{
											// Every reader row yields an operation. A phase is
											// built from the same row only when N04OPID is not DB
											// null.
											var binfo = new RBankOperation();
											binfo.Load(reader);
											ops.Add(binfo);

											RBankPhase binfoPhase = null;
											object n04opid = reader["N04OPID"];
											if (n04opid != System.DBNull.Value)
											{
												binfoPhase = new RBankPhase(binfo);
												binfoPhase.Load(reader);
											}
											// A null phase is still added. Commands that inspect
											// phases treat a null entry as disqualifying: the
											// status methods return null and the CanExecute checks
											// return false.
											phases.Add(binfoPhase);
										}
									}
								}
								// The caches are assigned only after the reader finishes. If
								// loading throws, both fields stay null and the next call retries.
								m_SelectedBankOperationPhases = phases;
								m_SelectedBankOperations = ops;
							}
							refs = null;
						}
					}
				}
			}
		}

		IList<IBankOperation> GetSelectedBankOperations()
		{
			// May return null when nothing is selected or the menu has no objects.
			FillSelectedBankOperations();
			return m_SelectedBankOperations;
		}

		ICollection<IBankPhase> GetSelectedBankOperationPhases()
		{
			// Shares the single load with GetSelectedBankOperations, so both results always come
			// from the same query.
			FillSelectedBankOperations();
			return m_SelectedBankOperationPhases;
		}


		protected override void VirtOnSelectedItemsChanged()
		{
			// Invalidates the cache before the base reacts, so any command queried afterwards
			// loads the new selection.
			ResetSelectedBankOperations();
			base.VirtOnSelectedItemsChanged();
		}

		protected override void VirtOnContextMenuClosed()
		{
			// After the menu closes, the next opening rereads the operations and phases from the
			// database.
			ResetSelectedBankOperations();
			base.VirtOnContextMenuClosed();
		}

		protected ObservableCollection<IViewModelMenuItem> GetAdministratorContextMenuItems()
		{
			ObservableCollection<IViewModelMenuItem> menuItems = null;
			// The administrator submenu is offered only when the script's typical operation is
			// MPOperationsView. Otherwise null is returned and VirtGetContextMenuItems adds
			// nothing.
			if ((int)ScriptState.BankOperation.TypicalOperation.SystemName ==
				(int)TypicalOperationSystemName.MPOperationsView)
			{
				menuItems = new ObservableCollection<IViewModelMenuItem>();
				RViewModelMenuItem menuItem = new RViewModelMenuItem();

				// "Администратор"
				menuItem.Header = "Администратор";
				// Children are built only when something is selected. Otherwise the menu shows a
				// disabled "Администратор" header with no children.
				menuItem.Enabled = (SelectedItems != null) && (SelectedItems.Count > 0);
				if (menuItem.Enabled)
				{
					RViewModelMenuItem itemUnlinkChild = new RViewModelMenuItem();
					// "Отвязать от родительской"
					itemUnlinkChild.Header = "Отвязать от родительской";
					itemUnlinkChild.ItemCommand = UnlinkChildOperationCommand;
					menuItem.ChildrenItems.Add(itemUnlinkChild);

					RViewModelMenuItem itemMakeAnyWorkplace = new RViewModelMenuItem();
					// "Доступен на рабочем месте, настроенном в типовой операции"
					itemMakeAnyWorkplace.Header = "Доступен на рабочем месте, настроенном в типовой операции";
					itemMakeAnyWorkplace.ItemCommand = MakeAnyWorkplaceCommand;
					menuItem.ChildrenItems.Add(itemMakeAnyWorkplace);

					// "Разрешить откат этапа"
					RViewModelMenuItem itemClearRollbackDenied = new RViewModelMenuItem();
					itemClearRollbackDenied.Header = "Разрешить откат этапа";
					itemClearRollbackDenied.ItemCommand = ClearRollbackDeniedFlagCommand;
					menuItem.ChildrenItems.Add(itemClearRollbackDenied);

					RViewModelMenuItem itemChangeOperDate = new RViewModelMenuItem();
					// "Установить опердень для операции..."
					itemChangeOperDate.Header = "Установить опердень для операции...";
					itemChangeOperDate.ItemCommand = ChangeOperDateCommand;
					menuItem.ChildrenItems.Add(itemChangeOperDate);

					RViewModelMenuItem itemMoveToStateError = new RViewModelMenuItem();
					itemMoveToStateError.Header = "Перевести в состояние 'Ошибка'";
					itemMoveToStateError.ItemCommand = MoveToStateERRORCommand;
					menuItem.ChildrenItems.Add(itemMoveToStateError);

					RViewModelMenuItem itemDebugMode = new RViewModelMenuItem();
					// "Режим отладки"
					itemDebugMode.Header = "Режим отладки";
					itemDebugMode.ItemCommand = DebugModeCommand;
					menuItem.ChildrenItems.Add(itemDebugMode);

					RViewModelMenuItem itemSQLTrace = new RViewModelMenuItem();
					// "SQL трассировка"
					itemSQLTrace.Header = "SQL трассировка";
					itemSQLTrace.ItemCommand = SQLTraceCommand;
					menuItem.ChildrenItems.Add(itemSQLTrace);


					RViewModelMenuItem itemSpecialParameters = new RViewModelMenuItem();
					// "Специальные параметры операции..."
					itemSpecialParameters.Header = "Специальные параметры операции...";
					// This entry is added disabled and has no command bound.
					itemSpecialParameters.Enabled = false;
					menuItem.ChildrenItems.Add(itemSpecialParameters);
				}
				menuItems.Add(menuItem);
			}
			return menuItems;
		}

		protected override ObservableCollection<object> VirtGetContextMenuItems()
		{
			var menuItems = new ObservableCollection<object>();
			// Items are built only while the menu is open. Each non-empty group gets a separator
			// before it, in the order constructor, transitions, administrator, reports.
			if (IsContextMenuOpened)
			{
				ObservableCollection<IViewModelMenuItem> m = null;
				m = GetConstructorContextMenuItems();
				if (m != null && m.Count > 0)
				{
					RViewModelSeparator separator = RViewModelSeparator.Empty;
					menuItems.Add(separator);
					foreach (IViewModelMenuItem mi in m)
						menuItems.Add(mi);
				}

				// Преходы
				m = GetBusinessObjectTransitionsContextMenuItems();
				if (m != null && m.Count > 0)
				{
					menuItems.Add(RViewModelSeparator.Empty);
					foreach (IViewModelMenuItem mi in m)
						menuItems.Add(mi);
				}

				// Команды администратора.
				m = GetAdministratorContextMenuItems();
				if (m != null && m.Count > 0)
				{
					var separator = RViewModelSeparator.Empty;
					menuItems.Add(separator);
					foreach (IViewModelMenuItem mi in m)
						menuItems.Add(mi);
				}

				m = GetReportTransitionsContextMenuItems();
				if (m != null && m.Count > 0)
				{
					RViewModelSeparator separator = RViewModelSeparator.Empty;
					menuItems.Add(separator);
					foreach (IViewModelMenuItem mi in m)
						menuItems.Add(mi);
				}

				// Clearing m_bRebuildMenu marks the menu as current after this rebuild.
				m_bRebuildMenu = false;
			}
			return menuItems;
		}

		#region SQLTraceCommand
		public ICommand SQLTraceCommand
		{
			get
			{
				if (m_SQLTraceCommand == null)
				{
					// The third delegate supplies the checked state shown on the menu item.
					m_SQLTraceCommand = new RDelegateCommand(
						ExecuteSQLTraceCommand, CanExecuteSQLTraceCommand, IsCheckedSQLTraceCommand);
					m_SQLTraceCommand.Text = "SQL трассировка";
				}
				return m_SQLTraceCommand;
			}
		}

		void ExecuteSQLTraceCommand(object param)
		{
			// Re-checked because a command can be invoked without its CanExecute having been
			// consulted.
			if (CanExecuteSQLTraceCommand(param))
			{
				bool? status = GetSQLTraceStatus(param);
				if (status.HasValue)
				{
					Exception exc = null;
					// Loaded before the provider is taken. On a cache miss,
					// FillSelectedBankOperations uses its own pooled provider.
					var helper = GetSelectedBankOperationPhases();
					
					using (IRSaveProvider sp = REnvironment.Current.SaveProviderPool.GetProvider())
					{
						lock (sp)
						{
							Cursor oldCursor = Mouse.OverrideCursor;

							// All flag changes share one transaction. Any exception rolls back
							// every change, and the cursor is restored in finally. Errors are
							// shown only after the provider has been released.
							sp.BeginTransaction(null);
							try
							{
								Mouse.OverrideCursor = Cursors.Wait;

								// Toggles the flag: the new value is the inverse of the state all
								// phases share. Example: three phases all traced gives false, and
								// flag 15 is written as false on each.
								bool value = !status.Value;
								foreach (RBankPhase bp in helper)
								{
									RChangePhaseFlagsService op = new RChangePhaseFlagsService(
										bp.OperationID, bp.OrderNumber,
										15,
										value);
									op.Execute(sp);
								}

								sp.Commit();
							}
							catch (Exception transactionException)
							{
								exc = transactionException;
								sp.Rollback();
							}
							finally
							{
								Mouse.OverrideCursor = oldCursor;
							}
						}
					}

					if (exc != null)
						ShowErrors(exc);
				}
			}
		}

		/// <summary>
		/// Reduces the phases to one shared IsSQLTrace value. Examples: [true, true] gives true,
		/// [true, false] gives null, a null phase gives null, and no selection gives null.
		/// </summary>
		bool? GetSQLTraceStatus(object param)
		{
			bool? status = null;
			ICollection<IBankPhase> helper = GetSelectedBankOperationPhases();
			if (helper != null)
			{
				foreach (IBankPhase cmItem in helper)
				{
					if (cmItem == null)
					{
						status = null;
						break;
					}
					else if (!status.HasValue)
						status = cmItem.IsSQLTrace;
					else if (status != cmItem.IsSQLTrace)
					{
						status = null;
						break;
					}
				}
			}
			return status;
		}

		bool CanExecuteSQLTraceCommand(object param)
		{
			bool? status = null;

			if (!IsClosed && IsContextMenuOpened)
			{
				// Users of type User never get the command. Mixed states also disable it, because
				// the status comes back null.
				if (ScriptState.User.UserType != RUserType.User)
					status = GetSQLTraceStatus(param);
			}
			return status != null;
		}

		private bool IsCheckedSQLTraceCommand(object param)
		{
			bool? status = null;

			// Checked only while the menu is open and every selected phase is traced.
			if (IsContextMenuOpened)
				status = GetSQLTraceStatus(param);
			if (status == null)
				return false;
			return status.Value;
		}
		#endregion


		#region DebugModeCommand
		public ICommand DebugModeCommand
		{
			get
			{
				if (m_DebugModeCommand == null)
				{
					m_DebugModeCommand = new RDelegateCommand(
						ExecuteDebugModeCommand, CanExecuteDebugModeCommand, IsCheckedDebugModeCommand);
					m_DebugModeCommand.Text = "Режим отладки";
				}
				return m_DebugModeCommand;
			}
		}

		/// <summary>
		/// The same reduction as GetSQLTraceStatus, applied to IsLogging. A null entry or any
		/// disagreement yields null.
		/// </summary>
		bool? GetDebugModeStatus(object param)
		{
			bool? status = null;

			ICollection<IBankPhase> helper = GetSelectedBankOperationPhases();
			if (helper != null)
			{
				foreach (IBankPhase cmItem in helper)
				{
					if (cmItem == null)
					{
						status = null;
						break;
					}
					else if (!status.HasValue)
						status = cmItem.IsLogging;
					else if (status != cmItem.IsLogging)
					{
						status = null;
						break;
					}
				}
			}
			return status;
		}
		
		void ExecuteDebugModeCommand(object param)
		{
			if (CanExecuteDebugModeCommand(param))
			{
				bool? status = GetDebugModeStatus(param);
				if (status.HasValue)
				{
					Exception exc = null;
					var helper = GetSelectedBankOperationPhases();

					using (IRSaveProvider sp = REnvironment.Current.SaveProviderPool.GetProvider())
					{
						lock (sp)
						{
							Cursor oldCursor = Mouse.OverrideCursor;

							sp.BeginTransaction(null);
							try
							{
								Mouse.OverrideCursor = Cursors.Wait;

								// Inverts the shared IsLogging state and writes flag 7 with that
								// value on each phase.
								bool value = !status.Value;
								foreach (RBankPhase bp in helper)
								{
									RChangePhaseFlagsService op = new RChangePhaseFlagsService(
										bp.OperationID, bp.OrderNumber,
										7,
										value);
									op.Execute(sp);
								}

								sp.Commit();
							}
							catch (Exception transactionException)
							{
								exc = transactionException;
								sp.Rollback();
							}
							finally
							{
								Mouse.OverrideCursor = oldCursor;
							}
						}
					}

					if (exc != null)
						ShowErrors(exc);
				}
			}
		}

		bool CanExecuteDebugModeCommand(object param)
		{
			bool? status = null;

			if (!IsClosed && IsContextMenuOpened)
			{
				if (ScriptState.User.UserType != RUserType.User)
					status = GetDebugModeStatus(param);
			}
			return status != null;
		}

		bool IsCheckedDebugModeCommand(object param)
		{
			bool? status = null;

			// Shows as checked only when every selected phase has IsLogging true.
			if (IsContextMenuOpened)
				status = GetDebugModeStatus(param);
			if (status == null)
				return false;
			return status.Value;
		}
		#endregion
		
		#region UnlinkChildOperationCommand
		public ICommand UnlinkChildOperationCommand
		{
			get
			{
				if (m_UnlinkChildOperationCommand == null)
				{
					m_UnlinkChildOperationCommand = new RDelegateCommand(
						ExecuteUnlinkCommand, CanExecuteUnlinkCommand);
				}
				return m_UnlinkChildOperationCommand;
			}
		}

		/// <summary>
		/// Needs the right on the MPUnlinkChild typical operation. It is enabled when at least one
		/// selected operation is a child, is not denied unlinking, and has a current phase outside
		/// Commit and InRollback.
		/// </summary>
		bool CanExecuteUnlinkCommand(object param)
		{
			bool status = false;

			if (!IsClosed && IsContextMenuOpened)
			{
				ITypicalOperation typop = REnvironment.Current.SystemPreferences.TypicalOperationManager.
				GetTypicalOperation(TypicalOperationSystemName.MPUnlinkChild);
				if (typop != null && typop.HasRight)
				{
					var helper = GetSelectedBankOperations();
					if (helper != null)
					{
						foreach (IBankOperation op in helper)
						{
							if (op.IsChildOperation && !op.IsDeniedUnlink &&
								op.CurrentPhase.State != BankPhaseState.Commit &&
								op.CurrentPhase.State != BankPhaseState.InRollback)
							{
								status = true;
								break;
							}
						}
					}
				}
			}
			return status;
		}

		void ExecuteUnlinkCommand(object param)
		{
			if (CanExecuteUnlinkCommand(param))
			{
				Exception exc = null;
				IList<IBankOperation> ops = GetSelectedBankOperations();
				using (IRSaveProvider sp = REnvironment.Current.SaveProviderPool.GetProvider())
				{
					lock (sp)
					{
						Cursor oldCursor = Mouse.OverrideCursor;

						sp.BeginTransaction(null);
						try
						{
							Mouse.OverrideCursor = Cursors.Wait;

							// The eligibility test is repeated per operation, so ineligible
							// operations in a mixed selection are skipped instead of being sent to
							// the service.
							foreach (IBankOperation op in ops)
							{
								if (op.IsChildOperation && !op.IsDeniedUnlink &&
									op.CurrentPhase.State != BankPhaseState.Commit &&
									op.CurrentPhase.State != BankPhaseState.InRollback)
								{
									RUnlinkOperationService so = new RUnlinkOperationService(op.ID);
									so.Execute(sp);
								}
							}
							sp.Commit();
						}
						catch (Exception transactionException)
						{
							exc = transactionException;
							sp.Rollback();
						}
						finally
						{
							Mouse.OverrideCursor = oldCursor;
						}
					}
				}

				if (exc != null)
					ShowErrors(exc);
			}
		}
		#endregion


		#region MakeAnyWorkplaceCommand
		public ICommand MakeAnyWorkplaceCommand
		{
			get
			{
				if (m_MakeAnyWorkplaceCommand == null)
				{
					m_MakeAnyWorkplaceCommand = new RDelegateCommand(
						ExecuteMakeAnyPlaceCommand, CanExecuteMakeAnyPlaceCommand);
				}
				return m_MakeAnyWorkplaceCommand;
			}
		}

		/// <summary>
		/// All-or-nothing: every selected phase must be non-null and outside Commit and InRollback.
		/// An empty or null selection gives false.
		/// </summary>
		bool CanExecuteMakeAnyPlaceCommand(object param)
		{
			bool status = false;

			if (!IsClosed && IsContextMenuOpened)
			{
				var helper = GetSelectedBankOperationPhases();
				if (helper != null && helper.Count > 0)
				{
					status = true;
					foreach (IBankPhase cmItem in helper)
					{
						if (cmItem == null || cmItem.State == BankPhaseState.Commit ||
							cmItem.State == BankPhaseState.InRollback)
						{
							status = false;
							break;
						}
					}
				}
			}
			return status;
		}

		void ExecuteMakeAnyPlaceCommand(object param)
		{
			if (CanExecuteMakeAnyPlaceCommand(param))
			{
				var helper = GetSelectedBankOperationPhases();
				if (helper != null)
				{
					Exception exc = null;
					using (IRSaveProvider sp = REnvironment.Current.SaveProviderPool.GetProvider())
					{
						lock (sp)
						{
							Cursor oldCursor = Mouse.OverrideCursor;
							sp.BeginTransaction(null);
							try
							{
								// Стандартный курсор состояния ожидания ("песочные часы")
								Mouse.OverrideCursor = Cursors.Wait;

								// Для выбранного этапа
								foreach (RBankPhase bp in helper)
								{
									if (bp.State != BankPhaseState.Commit && bp.State != BankPhaseState.InRollback)
									{
										RMakeAnyPlaceService so = new RMakeAnyPlaceService(
											bp.OperationID, bp.OrderNumber);
										so.Execute(sp);
									}
								}
								sp.Commit();
							}
							catch (Exception transactionException)
							{
								exc = transactionException;
								sp.Rollback();
							}
							finally
							{
								Mouse.OverrideCursor = oldCursor;
							}
						}
					}
					if (exc != null)
						ShowErrors(exc);
				}
			}
		}
		#endregion


		#region ClearRollbackDeniedFlagCommand
		public ICommand ClearRollbackDeniedFlagCommand
		{
			get
			{
				if (m_ClearRollbackDeniedFlagCommand == null)
				{
					m_ClearRollbackDeniedFlagCommand = new RDelegateCommand(
						ExecuteClearRollbackDeniedFlagCommand, CanExecuteClearRollbackDeniedFlagCommand);
				}
				return m_ClearRollbackDeniedFlagCommand;
			}
		}

		/// <summary>
		/// Only Support and Administrator users qualify. Every phase must be non-null and outside
		/// Commit and InRollback, and at least one must have IsRollbackDenied. Example: flags false
		/// and true enable the command.
		/// </summary>
		bool CanExecuteClearRollbackDeniedFlagCommand(object param)
		{
			bool status = false;

			if (!IsClosed && IsContextMenuOpened)
			{
				if (ScriptState.User.UserType == RUserType.Support
					|| ScriptState.User.UserType == RUserType.Administrator)
				{
					var helper = GetSelectedBankOperationPhases();
					if (helper != null && helper.Count > 0)
					{
						status = true;
						foreach (IBankPhase bp in helper)
						{
							if (bp == null || bp.State == BankPhaseState.Commit || bp.State == BankPhaseState.InRollback)
							{
								status = false;
								break;
							}
						}
						if (status)
						{
							status = false;
							foreach (IBankPhase bp in helper)
								status |= bp.IsRollbackDenied;
						}
					}
				}
			}
			return status;
		}

		void ExecuteClearRollbackDeniedFlagCommand(object param)
		{
			if (CanExecuteClearRollbackDeniedFlagCommand(param))
			{
				var helper = GetSelectedBankOperationPhases();
				if (helper != null && helper.Count > 0)
				{
					Exception exc = null;
					using (IRSaveProvider sp = REnvironment.Current.SaveProviderPool.GetProvider())
					{
						lock (sp)
						{
							Cursor oldCursor = Mouse.OverrideCursor;
							sp.BeginTransaction(null);
							try
							{
								Mouse.OverrideCursor = Cursors.Wait;

								foreach (RBankPhase bp in helper)
								{
									// Writes flag 2 as false on every selected phase, including
									// phases where it is already clear.
									RChangePhaseFlagsService so = new RChangePhaseFlagsService(
										bp.OperationID, bp.OrderNumber, 2,
										false);
									so.Execute(sp);
								}
								sp.Commit();
							}
							catch (Exception transactionException)
							{
								exc = transactionException;
								sp.Rollback();
							}
							finally
							{
								Mouse.OverrideCursor = oldCursor;
							}
						}
					}
					if (exc != null)
						ShowErrors(exc);
				}
			}
		}
		#endregion


		#region MoveToStateERRORCommand
		public ICommand MoveToStateERRORCommand
		{
			get
			{
				if (m_MoveToStateERRORCommand == null)
				{
					m_MoveToStateERRORCommand = new RDelegateCommand(
						ExecuteMoveToStateERRORCommand, CanExecuteMoveToStateERRORCommand);
				}
				return m_MoveToStateERRORCommand;
			}
		}

		/// <summary>
		/// The state test is the opposite of MakeAnyWorkplace: every phase must be in Commit or
		/// InRollback. Users of type User are also limited to phases whose User.ID equals
		/// ScriptState.EMID.
		/// </summary>
		bool CanExecuteMoveToStateERRORCommand(object param)
		{
			bool status = false;

			if (!IsClosed && IsContextMenuOpened)
			{
				var helper = GetSelectedBankOperationPhases();
				if (helper != null && helper.Count > 0)
				{
					status = true;

					foreach (IBankPhase bp in helper)
					{
						if (bp == null || (bp.State != BankPhaseState.Commit && bp.State != BankPhaseState.InRollback))
						{
							status = false;
							break;
						}
						if ((ScriptState.User.UserType == RUserType.User) &&
							(bp.User.ID != ScriptState.EMID))
						{
							status = false;
							break;
						}
					}
				}
			}
			return status;
		}

		void ExecuteMoveToStateERRORCommand(object param)
		{
			if (CanExecuteMoveToStateERRORCommand(param))
			{
				var helper = GetSelectedBankOperationPhases();
				if (helper != null && helper.Count > 0)
				{
					Exception exc = null;
					using (IRSaveProvider sp = REnvironment.Current.SaveProviderPool.GetProvider())
					{
						lock (sp)
						{
							Cursor oldCursor = Mouse.OverrideCursor;
							sp.BeginTransaction(null);
							try
							{
								Mouse.OverrideCursor = Cursors.Wait;

								foreach (RBankPhase bp in helper)
								{
									// Each selected phase is moved to BankPhaseState.Died within
									// the shared transaction.
									RChangeStateDiedPhaseService so = new RChangeStateDiedPhaseService(
										bp.OperationID, bp.OrderNumber,
										BankPhaseState.Died);
									so.Execute(sp);
								}
								sp.Commit();
							}
							catch (Exception transactionException)
							{
								exc = transactionException;
								sp.Rollback();
							}
							finally
							{
								Mouse.OverrideCursor = oldCursor;
							}
						}
					}
					if (exc != null)
						ShowErrors(exc);
				}
			}
		}
		#endregion


		#region ChangeOperDateCommand
		public ICommand ChangeOperDateCommand
		{
			get
			{
				if (m_ChangeOperDateCommand == null)
				{
					m_ChangeOperDateCommand = new RDelegateCommand(
						ExecuteChangeOperDateCommand, CanExecuteChangeOperDateCommand);
				}
				return m_ChangeOperDateCommand;
			}
		}

		/// <summary>
		/// Needs the right on the SetOpDate typical operation. A phase blocks the command only when
		/// its state is not None and its PreviousOrderNumber is non-zero. A null phase also blocks
		/// it.
		/// </summary>
		bool CanExecuteChangeOperDateCommand(object param)
		{
			bool status = false;


			if (!IsClosed && IsContextMenuOpened)
			{
				ITypicalOperation typop = REnvironment.Current.SystemPreferences.TypicalOperationManager.
				GetTypicalOperation(TypicalOperationSystemName.SetOpDate);
				if (typop != null && typop.HasRight)
				{
					var helper = GetSelectedBankOperationPhases();
					if (helper != null && helper.Count > 0)
					{
						status = true;

						foreach (IBankPhase bp in helper)
						{
							if (bp == null || (bp.State != BankPhaseState.None && bp.PreviousOrderNumber != 0))
							{
								status = false;
								break;
							}
						}
					}
				}
			}
			return status;
		}

		void ExecuteChangeOperDateCommand(object param)
		{
			if (CanExecuteChangeOperDateCommand(param))
			{
				IList<IBankOperation> ops = GetSelectedBankOperations();

				ITypicalOperation to = REnvironment.Current.SystemPreferences.TypicalOperationManager.
				GetTypicalOperation(1658L);
				List<IDraftOperationDocument> docs = new List<IDraftOperationDocument>();
				RDraftOperationDocument doc;
				// One draft document is built per selected operation, with the operation as its
				// primary BankOperation object. A single service operation is then started over
				// all of the documents.
				foreach (IBankOperation op in ops)
				{
					doc = new RDraftOperationDocument();
					doc.PrimaryObjectID = op.ID;
					doc.PrimaryObjectBaseTypeID = (long)RObjectStandardTypes.BankOperation;
					docs.Add(doc);
				}
				OperationEngineHelper.StartServiceBankOperation(this, to, null, docs);
			}
		}
		#endregion


		#region RepeatlyExecuteReadOnlyPhasesCommand
		public ICommand RepeatlyExecuteReadOnlyPhasesCommand
		{
			get
			{
				if (m_RepeatlyExecuteReadOnlyPhasesCommand == null)
				{
					m_RepeatlyExecuteReadOnlyPhasesCommand = new RDelegateCommand(
						ExecuteRepeatlyExecuteReadOnlyPhasesCommand, CanExecuteRepeatlyExecuteReadOnlyPhasesCommand);
				}
				return m_RepeatlyExecuteReadOnlyPhasesCommand;
			}
		}

		/// <summary>
		/// Unlike most commands here, this one does not require the context menu to be open. It
		/// needs the right on typical operation 1662L and a non-empty loaded selection.
		/// </summary>
		bool CanExecuteRepeatlyExecuteReadOnlyPhasesCommand(object param)
		{
			bool status = false;

			if (!IsClosed)
			{
				ITypicalOperation typop = REnvironment.Current.SystemPreferences.TypicalOperationManager.
				GetTypicalOperation(1662L);
				if (typop != null && typop.HasRight)
				{
					var helper = GetSelectedBankOperations();
					status = helper != null && helper.Count > 0;
				}
			}
			return status;
		}

		void ExecuteRepeatlyExecuteReadOnlyPhasesCommand(object param)
		{
			if (CanExecuteRepeatlyExecuteReadOnlyPhasesCommand(param))
			{
				IList<IBankOperation> ops = GetSelectedBankOperations();

				ITypicalOperation typop = REnvironment.Current.SystemPreferences.TypicalOperationManager.
				GetTypicalOperation(1662L);

				// Starts a separate bank operation for each selected operation, each with its own
				// one-document list.
				foreach (IBankOperation op in ops)
				{
					// DraftOperationDocument
					List<IDraftOperationDocument> docs = new List<IDraftOperationDocument>();
					RDraftOperationDocument doc = new RDraftOperationDocument();

					doc.PrimaryObjectID = op.ID;
					doc.PrimaryObjectBaseTypeID = (long)RObjectStandardTypes.BankOperation;
					docs.Add(doc);

					OperationEngineHelper.StartBankOperation(typop.ID, docs, null);
				}
			}
		}
		#endregion


		#region CopySelectedItemCommand
		public ICommand CopySelectedItemCommand
		{
			get
			{
				if (m_CopySelectedItemCommand == null)
				{
					m_CopySelectedItemCommand = new RDelegateCommand(
						ExecuteCopySelectedItemCommand, CanExecuteCopySelectedItemCommand);
				}
				return m_CopySelectedItemCommand;
			}
		}

		/// <summary>
		/// Accepts two parameter shapes: a FrameworkElement whose DataContext is a ListBox with
		/// selected items, or an OperationPropertiesViewModel. Anything else gives false.
		/// </summary>
		bool CanExecuteCopySelectedItemCommand(object param)
		{
			bool status = false;

			if (!IsClosed)
			{
				FrameworkElement src = param as FrameworkElement;
				if (src != null)
				{
					ListBox src_list = src.DataContext as ListBox;
					if (src_list != null)
					{
						IList items = src_list.SelectedItems;
						if (items != null && items.Count > 0)
						{
							status = true;
						}
					}
				}
				else
				{
					status = param is OperationPropertiesViewModel;
				}
			}
			return status;
		}

		void ExecuteCopySelectedItemCommand(object param)
		{
			if (CanExecuteCopySelectedItemCommand(param))
			{
				StringBuilder buffer = new StringBuilder();
				FrameworkElement src = param as FrameworkElement;
				if (src != null)
				{
					ListBox src_list = src.DataContext as ListBox;
					IList items = src_list.SelectedItems;

					foreach (object item in items)
					{
						// A newline goes before every item after the first. Error entries already
						// end with AppendLine, so they are followed by a blank line, and items of
						// other types add only the separator.
						if (buffer.Length > 0)
							buffer.AppendLine();

						RBankOperationParameter bp = item as RBankOperationParameter;
						if (bp != null)
						{
							// Produces text such as "Name (Type, этап 2) = Value", where the phase
							// comes from PhaseNumberAssignedValue.
							buffer.Append(string.Format("{0} ({1}, этап {2}) = {3}",
								bp.Name, bp.StrType, bp.PhaseNumberAssignedValue, bp.Value));
						}
						else
						{
							IError error = item as IError;
							if (error != null)
							{
								buffer.Append(error.Code);
								buffer.Append(':');
								buffer.Append(' ');
								buffer.AppendLine(error.Text);
							}
						}
					}
				}
				else
				{
					OperationPropertiesViewModel bp = param as OperationPropertiesViewModel;
					if (bp != null)
					{
						buffer.Append(bp.Caption);
					}
				}

				if (buffer.Length > 0)
				{
					try
					{
						// Clipboard failures are logged to the protocol rather than shown to the
						// user.
						Clipboard.SetText(buffer.ToString(), TextDataFormat.Text);
					}
					catch (Exception exc)
					{
						REnvironment.Current.Protocol.PutExceptionMessage(exc);
					}
				}
				buffer = null;
			}
		}

		#endregion

		/// <summary>
		/// Only commands that have already been created are told to re-query CanExecute. The
		/// refresher thread calls this after every refresh.
		/// </summary>
		protected override void ValidateCommands()
		{
			base.ValidateCommands();

			if (m_SQLTraceCommand != null)
				m_SQLTraceCommand.RaiseCanExecuteChanged();

			if (m_DebugModeCommand != null)
				m_DebugModeCommand.RaiseCanExecuteChanged();

			if (m_UnlinkChildOperationCommand != null)
				m_UnlinkChildOperationCommand.RaiseCanExecuteChanged();

			if (m_MakeAnyWorkplaceCommand != null)
				m_MakeAnyWorkplaceCommand.RaiseCanExecuteChanged();

			if (m_ClearRollbackDeniedFlagCommand != null)
				m_ClearRollbackDeniedFlagCommand.RaiseCanExecuteChanged();

			if (m_MoveToStateERRORCommand != null)
				m_MoveToStateERRORCommand.RaiseCanExecuteChanged();

			if (m_ChangeOperDateCommand != null)
				m_ChangeOperDateCommand.RaiseCanExecuteChanged();
			
			if (m_RepeatlyExecuteReadOnlyPhasesCommand != null)
				m_RepeatlyExecuteReadOnlyPhasesCommand.RaiseCanExecuteChanged();
		}
	}
}

/*
 * Grid view model that watches the operation documents of the script's current operation. OnEvent
 * collects the IDs of changed documents, and a low-priority background thread wakes every second
 * to refresh only those rows. The context menu runs Execute or Rollback by starting one
 * ROperationEngineLightActivity child per selected document. It can also move the selection into a
 * new operation inside a single save-provider transaction. Closing is refused while such children
 * exist; when it goes ahead, ScriptState errors are set from the prospective phase state if a move
 * happened, and from USER_CANCEL otherwise. OnClose aborts and joins the refresher thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Bank.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.OperationEngine.Internal.Service;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Protocol.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.OperationEngine;

namespace QUARATOR.ViewModel.OperationEngine
{
	internal class OperationDocumentsMonitorViewModel : DataGridViewModel
	{
		/// <summary>
		/// Created only by StartRefresherThread. OnClose swaps it to null atomically, so the thread
		/// is aborted at most once.
		/// </summary>
		private Thread m_RefresherThread;
		/// <summary>
		/// Shared between OnEvent and the refresher thread, and both lock on the set itself. Being
		/// a set, repeated events for one document between passes cause a single row refresh.
		/// </summary>
		private HashSet<decimal> m_ChangedSEIDs;

		private RDelegateCommand m_MoveOperDocsToNewOperationCommand;
		private RDelegateCommand m_ExecuteCommand;
		private RDelegateCommand m_RollbackCommand;
		/// <summary>
		/// Set only after a move commits. OnCloseCommand uses it to choose between querying the
		/// phase state and reporting a user cancel.
		/// </summary>
		private bool m_bAnyChanges = false;
		/// <summary>
		/// Read once in OnInitialize, so later changes to the bank operation setting are not seen.
		/// </summary>
		private bool m_IsExcludingOperationDocumentsToOtherOperationDenied;
		
		public OperationDocumentsMonitorViewModel(IVisualActivity Activity, string filterFormXaml, CYDALIXCollection sqlCollection, CydaLixReport report)
			: base(Activity, sqlCollection, report)
		{
			m_ChangedSEIDs = new HashSet<decimal>();
			base.SelectObject = new BoolWrapper(true);
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();

			// The result also feeds CanExecuteMoveOperDocsToNewOperationCommand, which disables
			// the move command when this flag is set.
			m_IsExcludingOperationDocumentsToOtherOperationDenied = base.ScriptState.BankOperation.IsExcludingOperationDocumentsToOtherOperationDenied;
			if (m_IsExcludingOperationDocumentsToOtherOperationDenied)
				REnvironment.Current.Protocol.PutDebugMessage(string.Format("Монитор операционных документов: Операция {0} не допускает выделение операционых документов в отдельную операцию", Convert.ToInt64(base.ScriptState.OPID)));

			// Start Refresher Thread
			this.StartRefresherThread();
		}

		private void StartRefresherThread()
		{
			// This guard keeps repeated calls from starting a second thread.
			if (m_RefresherThread == null)
			{
				// The period, in milliseconds, is boxed into an object array; RefresherThread
				// unpacks element 0.
				int value = 1000;// 1 second by default

				m_RefresherThread = new Thread(RefresherThread);
				m_RefresherThread.Priority = ThreadPriority.Lowest;
				m_RefresherThread.Start(new object[] { value });
			}
		}

		#region Close Command
		/// <summary>
		/// Even when the base allows closing, close is refused while any child activity is an
		/// ROperationEngineLightActivity, the type started by the Execute and Rollback commands.
		/// </summary>
		protected override bool OnCanCloseCommand()
		{
			bool result = base.OnCanCloseCommand();
			if (result)
			{
				IActivity Activity = base.Activity;
				if (Activity != null)
				{
					IActivityCollection childActivities = Activity.ChildActivities;
					foreach (IActivity activity in childActivities)
					{
						if (activity is ROperationEngineLightActivity)
						{
							result = false;
							break;
						}
					}
				}
			}
			return result;
		}

		private bool IsAnyChanges
		{
			get
			{
				return m_bAnyChanges;
			}
			set
			{
				m_bAnyChanges = value;
			}
		}

		protected override void OnCloseCommand()
		{
			// The check is repeated here because the command may be invoked directly.
			if (this.OnCanCloseCommand())
			{
				if (base.Activity as RMonitorActivity != null)
				{
					RMonitorActivity monitorActicstyIstance = (RMonitorActivity)base.Activity;
					monitorActicstyIstance.ExitCode = (int)ExitCode.Exit;
				}
				if (this.IsAnyChanges)
				{
					// The prospective phase state is queried only after documents were moved,
					// using the script's OPID, PHID and rollback mode.
					RGetProspectivePhaseStateService getProspectivePhaseStateService = new RGetProspectivePhaseStateService(base.ScriptState.OPID, base.ScriptState.PHID, base.ScriptState.Rollback);
					getProspectivePhaseStateService.Execute();

					BankPhaseState ProspectiveState = (BankPhaseState)getProspectivePhaseStateService.ProspectiveState;

					// The collection is cleared first so that only the outcome mapped below
					// remains.
					base.ScriptState.ErrorCollection.Clear();

					// In rollback mode, PsPassed copies the service's error text and parameters,
					// PsFailed records USER_CANCEL, and any other state leaves no error.
					if (base.ScriptState.Rollback)
					{
						switch (ProspectiveState)
						{
							case BankPhaseState.PsPassed:
								base.ScriptState.AddError(getProspectivePhaseStateService.Errors, getProspectivePhaseStateService.ErrorParameters);
								break;

							case BankPhaseState.PsFailed:
								base.ScriptState.ErrorCollection.Add(RError.USER_CANCEL);
								break;
						}
					}
					else
					{
						// In forward mode, PsPassed copies the service errors, PsFailed adds
						// nothing, and any other state records NOT_ALL_ELEMENTS_PROCESSED.
						switch (ProspectiveState)
						{
							case BankPhaseState.PsPassed:
								base.ScriptState.AddError(getProspectivePhaseStateService.Errors, getProspectivePhaseStateService.ErrorParameters);
								break;

							case BankPhaseState.PsFailed:
								break;

							default:
								base.ScriptState.AddError("NOT_ALL_ELEMENTS_PROCESSED", string.Empty);
								break;
						}
					}
				}
				else
				{
					base.ScriptState.ErrorCollection.Clear();
					base.ScriptState.ErrorCollection.Add(RError.USER_CANCEL);
				}

				// Terminate runs after the errors are set, so the activity ends with the outcome
				// already recorded.
				base.Activity.Terminate();
			}
		}
		#endregion

		#region Close
		protected override void OnClose()
		{
			// Taking the field with Interlocked.Exchange means only one caller gets the thread to
			// stop, even if OnClose runs twice.
			Thread refresherThread = Interlocked.Exchange(ref m_RefresherThread, null);
			if (refresherThread != null)
			{
				try
				{
					if (refresherThread.IsAlive)
					{
						// Abort raises ThreadAbortException inside the refresher loop, and Join
						// waits until the thread has logged its exit; any exception from either is
						// logged rather than thrown.
						refresherThread.Abort();
						refresherThread.Join();
					}
				}
				catch (Exception x)
				{
					RProtocolManager.Current.PutExceptionMessage(x);
				}
			}

			base.OnClose();
		}
		#endregion

		/// <summary>
		/// Loops until aborted. The changed set is copied and cleared under its lock, then the
		/// refresh runs under SyncObject, so new events can queue while rows reload. Any other
		/// exception is logged and the next pass goes on.
		/// </summary>
		private void RefresherThread(object param)
		{
			bool bChanged = true;

			object[] arrParam = param as object[];
			// For example, the default 1000 is logged below as 1000 / 1000 = 1 second, since the
			// division is on integers.
			int nMinimalPeriod = (int)arrParam[0];

			RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Service, string.Format("Монитор операционных документов: Поток обновления запущен с приоритетом {0}", Thread.CurrentThread.Priority));
			RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Service, string.Format("Монитор операционных документов: Минимальный период обновления {0} сек.", (nMinimalPeriod / 1000)));

			List<IBDObjectReference> SEIDs;
			try
			{
				while (bChanged)
				{
					try
					{
					// The sleep comes before each pass, so the first refresh happens at least one
					// period after start, and events pile up in the set while the thread sleeps.
					Thread.Sleep(nMinimalPeriod);

					SEIDs = null;

					lock (m_ChangedSEIDs)
					{
						// When nothing is pending, SEIDs stays null and the pass skips the
						// refresh.
						if (m_ChangedSEIDs.Count > 0)
						{
							SEIDs = new List<IBDObjectReference>();
							foreach (decimal seid in m_ChangedSEIDs)
								SEIDs.Add(new RLightWeightObjectRefernce(seid, (long)RObjectStandardTypes.OperationDocument));
							m_ChangedSEIDs.Clear();
						}
					}

					if (SEIDs != null && base.SqlCollection != null)
					{
						lock (base.SyncObject)
						{
							base.SqlCollection.Refresh(SEIDs);
						}
					}
					}
					catch (ThreadAbortException)
					{
						throw;
					}
					catch (Exception x)
					{
						RProtocolManager.Current.PutExceptionMessage(x);
					}
				}
			}
			catch (ThreadAbortException)
			{
				bChanged = false;
				// ResetAbort stops the abort from propagating further, so the method goes on to
				// log its exit message.
				Thread.ResetAbort();
			}
			catch (Exception x)
			{
				RProtocolManager.Current.PutExceptionMessage(x);
			}

			RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Service, "Монитор операционных документов: Поток обновления завершен");
		}

		protected override void OnEvent(IEvent e)
		{
			// Events for other object types are ignored.
			if (e.ObjectType == RObjectStandardTypes.OperationDocument)
			{
				lock (m_ChangedSEIDs)
				foreach (IEventObject eObj in e.Objects)
					if ((decimal) eObj.ParentObjectID == ScriptState.OPID)
					{
						ResetReportTransitionCache();
						m_ChangedSEIDs.Add((decimal)eObj.ObjectID);
					}
			}
		}

		protected override ObservableCollection<object> VirtGetContextMenuItems()
		{
			ObservableCollection<object> result = new ObservableCollection<object>();

			// Если меню открыто, то можем занятся его построением.
			if (IsContextMenuOpened)
			{
				ObservableCollection<IViewModelMenuItem> reportTransitions = null;
				result.Add(RViewModelSeparator.Empty);

				result.Add(new RViewModelMenuItem
				{
					Header = ((RDelegateCommand)ExecuteCommand).Text,
					ItemCommand = ExecuteCommand
				});

				result.Add(new RViewModelMenuItem
				{
					Header = ((RDelegateCommand)RollbackCommand).Text,
					ItemCommand = RollbackCommand
				});

				result.Add(new RViewModelMenuItem
				{
					Header = ((RDelegateCommand)MoveOperDocsToNewOperationCommand).Text,
					ItemCommand = MoveOperDocsToNewOperationCommand
				});

				reportTransitions = GetReportTransitionsContextMenuItems();
				if (reportTransitions != null && reportTransitions.Count > 0)
				{
					result.Add(RViewModelSeparator.Empty);
					foreach (IViewModelMenuItem item in reportTransitions)
						result.Add(item);
				}

				m_bRebuildMenu = false;
			}

			return result;
		}

		#region MoveOperDocsToNewOperationCommand
		public ICommand MoveOperDocsToNewOperationCommand
		{
			get
			{
				if (this.m_MoveOperDocsToNewOperationCommand == null)
				{
					this.m_MoveOperDocsToNewOperationCommand = new RDelegateCommand(new Action<object>(this.ExecuteMoveOperDocsToNewOperationCommand), new Func<object, bool>(this.CanExecuteMoveOperDocsToNewOperationCommand));
					this.m_MoveOperDocsToNewOperationCommand.Text = "Выделить в отдельную операцию";
				}
				return this.m_MoveOperDocsToNewOperationCommand;
			}
		}

		private void ExecuteMoveOperDocsToNewOperationCommand(object param)
		{
			// The move is re-checked here because the command may be invoked without going through
			// CanExecute.
			if (CanExecuteMoveOperDocsToNewOperationCommand(param))
			{
				IList<IBDObjectReference> primaryObjects = GetContextMenuObjectList();
				Exception exc = null;
				long newOpId = 0;
				
				using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
				{
					// The provider is locked for the whole transaction. The wait cursor is shown
					// during the call, and the previous cursor is restored in finally whether the
					// call succeeds or fails.
					lock (saveProvider)
					{
						Cursor cursor = Mouse.OverrideCursor;
						saveProvider.BeginTransaction(null);

						try
						{
							RCreateOperation4OperDocsService service;

							Mouse.OverrideCursor = Cursors.Wait;
							
							service = new RCreateOperation4OperDocsService((long)ScriptState.OPID, (long)ScriptState.EMID,
								(long)ScriptState.OFID, (long)ScriptState.OWID, ScriptState.Rollback, primaryObjects);
							
							service.Execute(saveProvider);
							
							// NewOPID and IsAnyChanges are set only after Commit succeeds. Any
							// exception, including one from Commit, rolls back and is kept in exc.
							saveProvider.Commit();

							newOpId = service.NewOPID;
							
							IsAnyChanges = true;
						}
						catch (Exception e)
						{
							exc = e;
							saveProvider.Rollback();
						}
						finally
						{
							Mouse.OverrideCursor = cursor;
						}
					}
				}

				// Errors and messages are shown after the provider is released. If the service
				// returns 0, no message appears even though the move counted as a change.
				if (exc != null)
					ShowErrors(exc);
				else if (newOpId != 0)
					ShowMessageWindow(string.Format("Создана операция: {0}", newOpId), "Сообщение", MessageBoxServiceButton.OK, MessageBoxServiceImage.Information);
			}
		}

		/// <summary>
		/// The move is enabled only when the view is not closed, the context menu is open, the bank
		/// operation allows it, and at least one object is selected.
		/// </summary>
		private bool CanExecuteMoveOperDocsToNewOperationCommand(object param)
		{
			bool result = false;

			if (!base.IsClosed && base.IsContextMenuOpened)
			{
				result = !m_IsExcludingOperationDocumentsToOtherOperationDenied;
				if (result)
				{
					IList<IBDObjectReference> primaryObjects = GetContextMenuObjectList();
					result = (primaryObjects != null && primaryObjects.Count > 0);
				}
			}
			return result;
		}
		#endregion
		#region Execute
		public ICommand ExecuteCommand
		{
			get
			{
				if (this.m_ExecuteCommand == null)
				{
					this.m_ExecuteCommand = new RDelegateCommand(new Action<object>(this.ExecuteExecuteCommand), new Func<object, bool>(this.CanExecuteExecuteCommand));
					this.m_ExecuteCommand.Text = "Выполнить";
				}
				return this.m_ExecuteCommand;
			}
		}

		/// <summary>
		/// Execute is enabled when the view is open, the selection is non-empty, and
		/// OperationEngineHelper allows the TN_EXECUTE_FOR_OBJECT transition for the whole
		/// selection.
		/// </summary>
		private bool CanExecuteExecuteCommand(object param)
		{
			bool result = !IsClosed;

			if (result)
			{
				IList<IBDObjectReference> primaryObjects = GetContextMenuObjectList();
				if (primaryObjects == null || primaryObjects.Count == 0)
					result = false;

				if (result)
				{
					RExecuteTransitionForObjectParameter parameter = new RExecuteTransitionForObjectParameter();
					parameter.TransitionSystemNameID = TransitionSystemName.TN_EXECUTE_FOR_OBJECT;
					parameter.Objects = primaryObjects;
					result = OperationEngineHelper.CanExecuteTransitionBySystemName(parameter);
				}
			}

			return result;
		}

		private void ExecuteExecuteCommand(object param)
		{
			if (CanExecuteExecuteCommand(param))
			{
				IList<IBDObjectReference> primaryObjects = GetContextMenuObjectList();
				if (primaryObjects != null)
				{
					foreach (IBDObjectReference item in primaryObjects)
					{
						// One light activity is started per selected document, with false meaning
						// a forward run. It is added as a child before Start, which is what makes
						// OnCanCloseCommand refuse to close.
						ROperationEngineLightActivity oelight = new ROperationEngineLightActivity(ScriptState.BankOperation, false,
							ScriptState.User, ScriptState.Workstation, ScriptState.Department, item.ID);
						base.Activity.AddChildActivity(oelight);
						oelight.Start(this.Activity.Parameters);
					}
				}
			}
		}
		#endregion
		#region Rollback
		public ICommand RollbackCommand
		{
			get
			{
				if (this.m_RollbackCommand == null)
				{
					this.m_RollbackCommand = new RDelegateCommand(new Action<object>(this.ExecuteRollbackCommand), new Func<object, bool>(this.CanExecuteRollbackCommand));
					this.m_RollbackCommand.Text = "Откатить";
				}
				return this.m_RollbackCommand;
			}
		}

		/// <summary>
		/// The same checks as Execute apply, but against the TN_ROLLBACK_FOR_OBJECT transition.
		/// </summary>
		private bool CanExecuteRollbackCommand(object param)
		{
			bool result = !IsClosed;

			if (result)
			{
				IList<IBDObjectReference> primaryObjects = GetContextMenuObjectList();
				if (primaryObjects == null || primaryObjects.Count == 0)
					result = false;

				if (result)
				{
					RExecuteTransitionForObjectParameter parameter = new RExecuteTransitionForObjectParameter();
					parameter.TransitionSystemNameID = TransitionSystemName.TN_ROLLBACK_FOR_OBJECT;
					parameter.Objects = primaryObjects;
					result = OperationEngineHelper.CanExecuteTransitionBySystemName(parameter);
				}
			}

			return result;
		}

		private void ExecuteRollbackCommand(object param)
		{
			if (CanExecuteRollbackCommand(param))
			{
				IList<IBDObjectReference> primaryObjects = GetContextMenuObjectList();
				if (primaryObjects != null)
				{
					foreach (IBDObjectReference item in primaryObjects)
					{
						// The flag is true here, so each child activity runs a rollback for its
						// document.
						ROperationEngineLightActivity oelight = new ROperationEngineLightActivity(ScriptState.BankOperation, true,
							ScriptState.User, ScriptState.Workstation, ScriptState.Department, item.ID);
						base.Activity.AddChildActivity(oelight);
						oelight.Start(this.Activity.Parameters);
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// The commands are created lazily by their properties, so only those already built are
		/// told to re-query CanExecute.
		/// </summary>
		protected override void ValidateCommands()
		{
			base.ValidateCommands();

			if (m_MoveOperDocsToNewOperationCommand != null)
			{
				m_MoveOperDocsToNewOperationCommand.RaiseCanExecuteChanged();
			}

			if (m_ExecuteCommand != null)
			{
				m_ExecuteCommand.RaiseCanExecuteChanged();
			}

			if (m_RollbackCommand != null)
			{
				m_RollbackCommand.RaiseCanExecuteChanged();
			}
		}
	}
}

/*
 * Shows reject messages in a grid and adds reject-specific context-menu commands. OPID and Mode
 * are fixed in the constructor: OPID gates the processing commands, and Mode decides whether their
 * menu items appear. Assign and remove processing ask for confirmation, then run
 * ChangeProcStateRejectAdapter once per selected row. Manual search opens a child message-list
 * activity per reject, kept in TblFinMessageActivity. When that child terminates, the picked
 * message is stored as the reject's original through AdapterSetOrigTranz and the grid is refilled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Card.DALDAVEL.Application.Activities;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Collection.Sequence;
using QUARATOR.Core.OperationEngine;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.CoreActivities.DataGridActivities.Report;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;

namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
	public partial class RRejectTblViewModel : DataGridViewModel
	{
		/// <summary>
		/// Only RejectWorkingMode.Processing adds the assign and remove processing items to the
		/// menu.
		/// </summary>
		protected readonly RejectWorkingMode Mode;
		protected readonly decimal OPID;
		private ITypicalOperation _reportS01;

		private Dictionary<decimal, RFinMessageListActivity> _tblFinMessageActivity;

		// команда - назначить на процессинг
		private ICommand _setProcessing;
		// команда - снять с процессинга
		private ICommand _delProcessing;

		public RRejectTblViewModel(IVisualActivity activity, 
						CYDALIXCollection sqlCollection, 
						CydaLixReport report,
						RejectWorkingMode nMode)
			: base(activity, sqlCollection, report)
		{
			RRejectTblActivity acit = (RRejectTblActivity)activity;

			// An Opid on the activity wins over the script-state operator. An OPID of 0 or less
			// disables both processing commands.
			OPID = acit.Opid != null ? (decimal)acit.Opid : acit.ScriptState.OPID;
			Mode = nMode;
		}

		protected IList<CYDALIXDataRowWrapper> SelectedRows
		{
			get
			{
				// Stays null, not empty, when no selected item is a wrapper with a value and at
				// least one column. The list is rebuilt on every read.
				IList<CYDALIXDataRowWrapper> result = null;

				if (IsExistSelectedItems)
				{
					foreach (var row in SelectedItems)
					{
						CYDALIXDataRowWrapper wrp = row as CYDALIXDataRowWrapper;
						if (wrp != null && wrp.Value != null && wrp.Row.ItemArray.Any())
						{
							if (result == null)
							{
								result = new List<CYDALIXDataRowWrapper>();
							}

							result.Add(wrp);
						}
					}
				}

				return result;
			}
		}

		protected bool IsExistSelectedItems
		{
			get
			{
				return SelectedItems != null && SelectedItems.Count > 0;
			}
		}

		protected bool IsExistSelectedRows
		{
			get
			{
				return SelectedRows != null && SelectedRows.Count > 0;
			}
		}

		public ITypicalOperation ReportS01
		{
			get
			{
				// Looked up once, then cached for later reads.
				if (_reportS01 == null)
				{
					_reportS01 = REnvironment.Current.SystemPreferences.TypicalOperationManager
							.GetTypicalOperation(TypicalOperationSystemName.S01_LIST);
				}
				return _reportS01;
			}
		}

		/// <summary>
		/// Keyed by the reject's ID column value, with one open search activity per reject. An
		/// entry lives from the start of its search until that child terminates.
		/// </summary>
		public Dictionary<decimal, RFinMessageListActivity> TblFinMessageActivity
		{
			get
			{
				if (_tblFinMessageActivity == null)
				{
					_tblFinMessageActivity =
						new Dictionary<decimal, RFinMessageListActivity>();
				}
				return _tblFinMessageActivity;
			}
		}

		protected override ObservableCollection<object> VirtGetContextMenuItems()
		{
			// The menu is rebuilt from scratch on every call, with m_bRebuildMenu raised while it
			// is built.
			m_ContextMenuItems = new ObservableCollection<object>();
			m_bRebuildMenu = true;

			var resMenuItems = new ObservableCollection<object>();

			ObservableCollection<IViewModelMenuItem> tmpList = null;

			tmpList = GetConstructorContextMenuItems();
			if (tmpList != null && tmpList.Count > 0)
			{
				resMenuItems.Add(RViewModelSeparator.Empty);

				foreach (var item in tmpList)
				{
					resMenuItems.Add(item);
				}
			}

			tmpList = GetBusinessObjectTransitionsContextMenuItems();
			if (tmpList != null && tmpList.Count > 0)
			{
				// Gathers edit, view and delete transitions, matched by transition id or by header
				// text, so they can be shown as their own group ahead of the other transitions.
				var redactItems = new ObservableCollection<IViewModelMenuItem>
				(
					tmpList.Where(
						p =>
						!p.IsSeparator &&
						p.ItemCommandParameter is RExecuteTransitionParameter &&
						(((RExecuteTransitionParameter)p.ItemCommandParameter).TransitionSystemNameID == TransitionSystemName.EDIT ||
						p.Header.Contains("Редактирование") ||
						((RExecuteTransitionParameter)p.ItemCommandParameter).TransitionSystemNameID == TransitionSystemName.VIEW ||
						p.Header.Contains("Просмотр") ||
						((RExecuteTransitionParameter)p.ItemCommandParameter).TransitionSystemNameID == TransitionSystemName.DELETE) ||
						p.Header.Contains ("Удалить")
					)
				);

				var itms = redactItems as IEnumerable<IViewModelMenuItem>;

				if (itms.Any())
				{
					resMenuItems.Add(RViewModelSeparator.Empty);

					resMenuItems.AddRange(redactItems);
				}

				// Removing them from tmpList keeps them from appearing a second time when the
				// remaining transitions are added further down.
				foreach (var it in redactItems)
				{
					tmpList.Remove(it);
				}
			}

			// Items that act on rows are added only when at least one usable row is selected.
			if (IsExistSelectedRows)
			{
				if (Mode == RejectWorkingMode.Processing)
				{
					resMenuItems.Add(RViewModelSeparator.Empty);

					resMenuItems.Add(
						new RViewModelMenuItem
						{
							Header = "Назначение на процессинг",
							ItemCommand = SetProcessing
						});

					resMenuItems.Add(
						new RViewModelMenuItem
						{
							Header = "Снятие с процессинга",
							ItemCommand = DelProcessing
						});
				}

				resMenuItems.Add(RViewModelSeparator.Empty);

				resMenuItems.Add(
						new RViewModelMenuItem
						{
							Header = "Ручной поиск оригинального сообщения для принятого отказа",
							ItemCommand = SearchOriginalTransactionForReject
						});
			}

			if (tmpList != null)
			{
				// A remainder made up only of separators adds nothing.
				if (tmpList.Any(it => !(it is RViewModelSeparator)))
				{
					foreach (var item in tmpList)
					{
						resMenuItems.Add(item);
					}
				}
			}
			// <Клиентские отчеты
			tmpList = GetReportTransitionsContextMenuItems(Report, SelectedItems, SqlCollection.Parameters);
			if (tmpList != null && tmpList.Count > 0)
			{
				resMenuItems.Add(RViewModelSeparator.Empty);

				foreach (var item in tmpList)
				{
					resMenuItems.Add(item);
				}
			}

			m_bRebuildMenu = false;
			if (resMenuItems != null)
			{
				foreach (var item in resMenuItems)
				{
					m_ContextMenuItems.Add(item);
				}
			}

			m_bRebuildMenu = false;

			return m_ContextMenuItems;
		}

		protected virtual void AssignProcessing( int mode ) 
		{
			StringBuilder error = null;
			UInt32 cnt = 0;

			decimal strf;

			// One adapter serves every row, and only strf changes per row. A mode of 1 assigns
			// processing and 0 removes it.
			var adp = new ChangeProcStateRejectAdapter (0, OPID, mode);

			foreach (var row in SelectedRows)
			{
				try
				{
					// A FormatException from parsing the ID counts the row as failed and appends
					// its ID to error.
					strf = Convert.ToDecimal(row["ID"].ToString());

					adp.strf = strf;

					// Each row gets its own provider and transaction, so rows committed before a
					// later failure stay committed.
					IRSaveProvider sp = REnvironment.Current.SaveProviderPool.GetProvider();
					try
					{
						lock (sp)
						{
							sp.BeginTransaction(ScriptState);
							adp.Execute(sp);
							sp.Commit();
						}
					}
					finally
					{
						if (sp != null) ((IDisposable)sp).Dispose();
					}
				}
				catch (FormatException)
				{
					cnt++;

					error = (error != null) ? error.Append("," + row["ID"].ToString()) : new StringBuilder(row["ID"].ToString());
				}
			}

			if (cnt > 0)
			{
				// The collected IDs are discarded and replaced by a count message. For example, 2
				// failures among 5 rows gives errors in 2 of 5 transactions. The mode picks the
				// wording: 0 for removal, anything else for assignment.
				if (error == null) error = new StringBuilder();
				else error.Clear();

				error.Append(
					mode==0
					?
					"В ходе выполнения операции по снятию с процессинга возникли ошибки в " + cnt
					+ " из " + SelectedRows.Count() + " транзакциях."
					: 
					"В ходе выполнения операции по назначению на процессинг возникли ошибки в " + cnt
					+ " из " + SelectedRows.Count() + " транзакциях."
					);


				System.Windows.MessageBox.Show(
						error.ToString(),
						"Ошибка выполнения операции",
						MessageBoxButton.OK,
						MessageBoxImage.Hand,
						MessageBoxResult.OK);
			}

		}

		protected virtual bool OnCanSetProcessing()
		{
			return OPID > 0 && IsExistSelectedRows;
		}

		protected virtual void OnSetProcessing()
		{
			var result = System.Windows.MessageBox.Show(
				"Будет произведено назначение на процессинг выделенных сообщений!\nВыполнить?",
				"",
				MessageBoxButton.YesNo,
				MessageBoxImage.Question,
				MessageBoxResult.No);

			// The default answer is No, so only an explicit Yes runs the operation.
			if (MessageBoxResult.Yes == result)
			{
				AssignProcessing(1);
			}
			
		}

		protected virtual bool OnCanDelProcessing()
		{
			return OPID > 0 && IsExistSelectedRows;
		}

		protected virtual void OnDelProcessing()
		{
			var result = System.Windows.MessageBox.Show(
				"Будет произведено снятие с процессинга выделенных сообщений!\nВыполнить?",
				"",
				MessageBoxButton.YesNo,
				MessageBoxImage.Question,
				MessageBoxResult.No);

			if (MessageBoxResult.Yes == result)
			{
				AssignProcessing(0);
			}
			
		}

		protected virtual bool OnCanSearchOriginalTransactionForReject()
		{
			if (IsExistSelectedRows)
			{
				// Enabled when any selected row has a non-empty SCDE equal to 0.
				return SelectedRows.Any(r => 
						!string.IsNullOrEmpty(r["SCDE"].ToString()) &&
						Convert.ToDecimal(r["SCDE"].ToString()) == 0);
			}

			return false;
		}

		/// <summary>
		/// Opens the message list to pick the original message of the first selected reject that
		/// has none (SCDE = 0); the pick is written in OnChildModalActivityTerminate.
		/// </summary>
		protected virtual void OnSearchOriginalTransactionForReject()
		{
			// Only the first matching row is handled on each call.
			var row = SelectedRows.FirstOrDefault(r =>
					!string.IsNullOrEmpty(r["SCDE"].ToString()) &&
					Convert.ToDecimal(r["SCDE"].ToString()) == 0);
			if (row == null)
				return;

			decimal strf = Convert.ToDecimal(row["ID"].ToString());
			// A search already open for this reject is not started again.
			if (TblFinMessageActivity.ContainsKey(strf))
				return;

			// Single-object selection, so IdSelectedObject carries at most one message id back.
			var search = new RFinMessageListActivity(ScriptState)
			{
				SelectObject = new BoolWrapper(true),
				SelectOnlyOneObject = true,
				FilterBehavior = new NumberWrapper(0),
				PhaseWindowHeader = new StringWrapper("Поиск оригинального сообщения для отказа")
			};
			// Registered before Start so that OnChildModalActivityTerminate can match the child by
			// reference.
			TblFinMessageActivity.Add(strf, search);
			search.Start(new ActivityParameters(), Activity as IVisualActivity, "Ожидание выбора оригинального сообщения");
		}

		/// <summary>
		/// Sets the message picked in the list as the original of its reject and refreshes the list.
		/// </summary>
		protected override void OnChildModalActivityTerminate(IActivity activity)
		{
			// Matching is by reference. A child not found in the dictionary goes straight to the
			// base handler.
			var search = TblFinMessageActivity.FirstOrDefault(p => ReferenceEquals(p.Value, activity));
			if (search.Value != null)
			{
				// Removed first, so a search closed without a pick also frees the reject for a new
				// search.
				TblFinMessageActivity.Remove(search.Key);
				NumberWrapper ostr = search.Value.IdSelectedObject;
				if (ostr != null && ostr.Value.HasValue)
				{
					using (IRSaveProvider sp = REnvironment.Current.SaveProviderPool.GetProvider())
					{
						sp.BeginTransaction(ScriptState);
						try
						{
							// The dictionary key is passed as the reject id and the picked id as
							// the original. On failure the transaction is rolled back, the
							// exception is rethrown and the refill is skipped.
							new AdapterSetOrigTranz(search.Key, ostr.Value.Value).Execute(sp);
							sp.Commit();
						}
						catch
						{
							sp.Rollback();
							throw;
						}
					}
					// Refills the grid so it shows the stored change.
					SqlCollection.Fill();
				}
			}
			base.OnChildModalActivityTerminate(activity);
		}

		/// <summary>
		/// Назначить на процессинг
		/// </summary>
		public ICommand SetProcessing
		{
			get
			{
				// Created once and cached in its field.
				return _setProcessing ??
					(_setProcessing =
					new RDelegateCommand(() => OnSetProcessing(), () => OnCanSetProcessing()));
			}
		}

		/// <summary>
		/// Снять с процессинга
		/// </summary>
		public ICommand DelProcessing
		{
			get
			{
				return _delProcessing ??
					(_delProcessing =
					new RDelegateCommand(() => OnDelProcessing(), () => OnCanDelProcessing()));
			}
		}

		/// <summary>
		/// Поиск оригинального сообщения для принятого отказа
		/// </summary>
		public ICommand SearchOriginalTransactionForReject
		{
			get
			{
				// Unlike the two commands above, a new command is created on every read.
				return new RDelegateCommand(
					() => OnSearchOriginalTransactionForReject(),
					() => OnCanSearchOriginalTransactionForReject());
			}
		}

	}
}

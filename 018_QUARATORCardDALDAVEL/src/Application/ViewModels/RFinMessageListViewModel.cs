/*
 * A data-grid view model for a list of messages that builds a context menu and the commands behind
 * it, all acting on the selected grid rows. The constructor copies the register id, status and
 * type and an OPID from the activity. These values, together with the working mode, decide which
 * menu items appear and which commands are enabled. Every can-execute and execute handler re-reads
 * the filtered SelectedRows. Handlers either start typical operations, resolved lazily through the
 * environment's TypicalOperationManager with comma-separated ids as parameters, or change each
 * row's processing state in its own save-provider transaction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Text;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Business.TypeManager.Report.ReportOperation;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Collection;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.ViewModel.Core;
using QUARATOR.Card.DALDAVEL.Application.Activities;

namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
    public class RFinMessageListViewModel: DataGridViewModel
    {
        #region === Constructors

        ///<summary>
        ///Конструктор.
        ///<param name="activity">Визуальный фазный контекст.</param>
        ///<param name="sqlCollection">Коллекция курсора SQL.</param>
        ///<param name="report">Отчет коллекции SQL курсора.</param>
        ///</summary>
        #pragma warning disable CS1573
        public RFinMessageListViewModel(IVisualActivity activity,
            CYDALIXCollection sqlCollection, CydaLixReport report, TransactionListWorkingMode nMode)
            : base(activity, sqlCollection, report)
        {
            RFinMessageListActivity act = (RFinMessageListActivity)activity;
            IdRegister = act.IdRegister;
            StatusRegister = act.StatusRegister;
            TypeRegister = act.TypeRegister;
            // When the activity has no Opid, the OPID from the activity's script state is used, so
            // OPID can end up 0, which disables both processing commands.
            OPID = act.Opid ?? ((RBasePhaseActivity)act).ScriptState.OPID;
            Mode = nMode;
        }

        #endregion

        #region === UI/UX ===

        #region --- Protected fields ---

        /// <summary>
        /// Mode is fixed at construction; only TransactionListWorkingMode.Processing adds the
        /// assign and remove processing items to the menu.
        /// </summary>
        protected readonly TransactionListWorkingMode Mode;
        /// <summary>
        /// OPID must be greater than 0 for the processing commands to be enabled, and it is passed
        /// to every ChangeProcStateTransAdapter.
        /// </summary>
        protected readonly decimal OPID;

        #endregion

        #region --- Protected properties ---

        /// <summary>
        /// The three register values gate slip creation: the menu item needs IdRegister &gt; 0 and
        /// StatusRegister &lt; 2, while the command also needs TypeRegister == 1, so with type 2
        /// the item is shown but disabled.
        /// </summary>
        protected decimal? IdRegister { get; set; }
        protected short? StatusRegister { get; set; }
        protected short? TypeRegister { get; set; }

        /// <summary>
        /// Rebuilt on every read. It keeps only CYDALIXDataRowWrapper items that have a non-null Value
        /// and a non-empty ItemArray. It returns null, not an empty list, when nothing qualifies,
        /// so callers must check through IsExistSelectedRows first.
        /// </summary>
        protected IList<CYDALIXDataRowWrapper> SelectedRows
        {
            get
            {
                IList<CYDALIXDataRowWrapper> selectedRows = null;
                if (IsExistSelectedItems)
                {
                    CYDALIXDataRowWrapper row;
                    foreach (object item in SelectedItems)
                    {
                        row = item as CYDALIXDataRowWrapper;
                        if (row != null && row.Value != null && row.Row.ItemArray.Any())
                        {
                            if (selectedRows == null)
                            {
                                selectedRows = new List<CYDALIXDataRowWrapper>();
                            }
                            selectedRows.Add(row);
                        }
                    }
                    
                }
                return selectedRows;
            }
        }

        protected bool IsExistSelectedItems
        {
            get { return SelectedItems != null && SelectedItems.Count > 0; }
        }

        /// <summary>
        /// Each read rebuilds SelectedRows twice, once for the null check and once for Count.
        /// </summary>
        protected bool IsExistSelectedRows
        {
            get { return SelectedRows != null && SelectedRows.Count > 0; }
        }

        #endregion

        #region --- Public properties ---

        /// <summary>
        /// The operation is looked up on first read and cached; if the manager returns null, the
        /// lookup repeats on the next read.
        /// </summary>
        public ITypicalOperation EditSlip
        {
            get
            {
                if (_editSlip == null)
                {
                    _editSlip = REnvironment.Current.SystemPreferences.TypicalOperationManager
                        .GetTypicalOperation(TypicalOperationSystemName.EDIT_SLIP);
                }
                return _editSlip;
            }
        }

        private ITypicalOperation _editSlip;

        /// <summary>
        /// Started by OnPackages for packets of rows with TPRF 1.
        /// </summary>
        public ITypicalOperation ReportC14
        {
            get
            {
                if (_reportC14 == null)
                {
                    _reportC14 = REnvironment.Current.SystemPreferences.TypicalOperationManager
                        .GetTypicalOperation(TypicalOperationSystemName.C14_LIST);
                }
                return _reportC14;
            }
        }

        private ITypicalOperation _reportC14;

        /// <summary>
        /// Started by OnPackages for packets of rows with TPRF 3.
        /// </summary>
        public ITypicalOperation ReportS07
        {
            get
            {
                if (_reportS07 == null)
                {
                    _reportS07 = REnvironment.Current.SystemPreferences.TypicalOperationManager
                        .GetTypicalOperation(TypicalOperationSystemName.S07_LIST);
                }
                return _reportS07;
            }
        }

        private ITypicalOperation _reportS07;

        /// <summary>
        /// Started by OnNoticeCalculation with the collected NDPID list.
        /// </summary>
        public ITypicalOperation ReportS43
        {
            get
            {
                if (_reportS43 == null)
                {
                    _reportS43 = REnvironment.Current.SystemPreferences.TypicalOperationManager
                        .GetTypicalOperation(TypicalOperationSystemName.S43_LIST);
                }
                return _reportS43;
            }
        }

        private ITypicalOperation _reportS43;

        /// <summary>
        /// Started by OnDecodingErrorCodes once per selected row that has an error code.
        /// </summary>
        public ITypicalOperation DecodingErrorCodesOperation
        {
            get
            {
                if (_decodingErrorCodesOperation == null)
                {
                    _decodingErrorCodesOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager
                        .GetTypicalOperation(TypicalOperationSystemName.DECODING_ERROR_TRANS);
                }
                return _decodingErrorCodesOperation;
            }
        }

        private ITypicalOperation _decodingErrorCodesOperation;

        #endregion

        #region --- Menu ---

        /// <summary>
        /// Rebuilds the menu on every call in a fixed order: slip creation, then edit/view/delete
        /// transitions, then processing items (Processing mode only), then error decoding, packages
        /// and notices, then the remaining business-object transitions, and finally report
        /// transitions.
        /// </summary>
        protected override ObservableCollection<object> VirtGetContextMenuItems()
        {
            m_ContextMenuItems = new ObservableCollection<object>();
            m_bRebuildMenu = true;
            ObservableCollection<object> list = new ObservableCollection<object>();
            ObservableCollection<IViewModelMenuItem> objectMenuItems = null;

            // All three register values must be non-null for the comparisons to mean anything; a
            // null StatusRegister would make StatusRegister < 2 false anyway.
            if (IdRegister != null && TypeRegister != null && StatusRegister != null && IdRegister > 0 && StatusRegister < 2)
            {
                list.Add(RViewModelSeparator.Empty);
                list.Add(new RViewModelMenuItem { Header = "Заведение слипа", ItemCommand = CreateCommand, 
                    Icon = Images.Create16X16BitmapImage, 
                    ToolTip = "Заведение нового слипа в существующем реестре(пакете) слипов.\n(Заведение возможно только в пакете с MBTP = 1)"});
            }

            objectMenuItems = GetBusinessObjectTransitionsContextMenuItems();
            {
                if (objectMenuItems != null && objectMenuItems.Count > 0)
                {
                    // Edit, view and delete transitions are picked either by their transition
                    // system name or by header text containing the Russian words for edit, view or
                    // delete. They are copied into a separate collection so they can be removed
                    // from objectMenuItems below.
                    IEnumerable<IViewModelMenuItem> menuItemsActions = new ObservableCollection<IViewModelMenuItem>(objectMenuItems.Where(p => !p.IsSeparator && p.ItemCommandParameter is RExecuteTransitionParameter &&
                         (((RExecuteTransitionParameter)p.ItemCommandParameter).TransitionSystemNameID == TransitionSystemName.Edit || p.Header.Contains("Редактирование") ||
                         ((RExecuteTransitionParameter)p.ItemCommandParameter).TransitionSystemNameID == TransitionSystemName.View || p.Header.Contains("Просмотр") ||
                         ((RExecuteTransitionParameter)p.ItemCommandParameter).TransitionSystemNameID == TransitionSystemName.Delete || p.Header.Contains("Удалить"))));
                    if (menuItemsActions.Any())
                    {
                        list.Add(RViewModelSeparator.Empty);
                    }
                    list.AddRange(menuItemsActions);
                    // Removing the picked items stops them from being added a second time when the
                    // remaining business-object items are appended further down.
                    foreach (IViewModelMenuItem itemAction in menuItemsActions)
                    {
                        objectMenuItems.Remove(itemAction);
                    }
                }

                // The row-dependent items are added only when at least one selected row passes the
                // SelectedRows filter; their commands still check row contents before enabling.
                if (IsExistSelectedRows)
                {
                    if (Mode == TransactionListWorkingMode.Processing)
                    {
                        list.Add(RViewModelSeparator.Empty);
                        list.Add(new RViewModelMenuItem
                                     {
                                         Header = "Назначение на процессинг",
                                         ItemCommand = SetProcessingTransaction
                                     });
                        list.Add(new RViewModelMenuItem
                                     {
                                         Header = "Снятие с процессинга",
                                         ItemCommand = DelProcessingTransaction
                                     });
                    }
                    list.Add(RViewModelSeparator.Empty);
                    list.Add(new RViewModelMenuItem
                    {
                        Header = "Расшифровка кодов ошибок",
                        ItemCommand = DecodingErrorCodes
                    });
                    list.Add(RViewModelSeparator.Empty);
                    list.Add(new RViewModelMenuItem
                    {
                        Header = "Пакеты",
                        ItemCommand = Packages
                    });
                    list.Add(new RViewModelMenuItem
                    {
                        Header = "Уведомления о расчётах",
                        ItemCommand = NoticeCalculation
                    });
                }

                // The remaining transitions are appended only if at least one of them is not a
                // separator, so a leftover group of bare separators is dropped.
                if (objectMenuItems != null && objectMenuItems.Any(it => !(it is RViewModelSeparator)))
                {
                    foreach (IViewModelMenuItem item in objectMenuItems)
                    {
                        list.Add(item);
                    }
                }
                // Report transitions receive the report, the raw selection and the SQL
                // collection's parameters, so they can depend on the current query.
                objectMenuItems = GetReportTransitionsContextMenuItems(Report, SelectedItems, SqlCollection.Parameters);
                if (objectMenuItems != null && objectMenuItems.Count > 0)
                {
                    list.Add(RViewModelSeparator.Empty);
                    foreach (IViewModelMenuItem userMenuItem in objectMenuItems)
                    {
                        list.Add(userMenuItem);
                    }
                }
                m_bRebuildMenu = false;

                // list is never null at this point; its items are copied one by one into
                // m_ContextMenuItems, which is the collection returned.
                if (list != null)
                {
                    foreach (object item in list)
                    {
                        m_ContextMenuItems.Add(item);
                    }
                }
                m_bRebuildMenu = false;
                return m_ContextMenuItems;
            }
        }

        /// <summary>
        /// mode 1 assigns the selected rows to processing and mode 0 removes them, as the two
        /// callers show. One adapter is reused and only its strf is changed per row. Each row runs
        /// in its own begin/execute/commit transaction, so rows that finished before a failure stay
        /// committed. Only FormatException is counted; any other exception escapes and stops the
        /// loop. The caller relies on the can-execute check, because with no qualifying rows
        /// SelectedRows is null.
        /// </summary>
        protected virtual void AssignProcessingTransaction(int mode)
        {
            StringBuilder notDeletedRowsId = null;
            uint countErrorDeleting = 0;
            var adapter = new ChangeProcStateTransAdapter(0, OPID, mode);
            foreach (var row in SelectedRows)
            {
                try
                {
                    // The ID goes through ToString and then Convert.ToDecimal, so non-numeric
                    // text, such as an empty string, throws FormatException and the row is counted
                    // as failed.
                    decimal strf = Convert.ToDecimal((row["ID"]).ToString());
                    adapter.strf = strf;
                    using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        // The lock holds the provider while begin, execute and commit run as one
                        // sequence; if Execute throws, Commit is skipped.
                        lock (provider)
                        {
                            provider.BeginTransaction(ScriptState);
                            adapter.Execute(provider);
                            provider.Commit();
                        }
                    }
                }
                catch (FormatException)
                {
                    countErrorDeleting++;
                    notDeletedRowsId = notDeletedRowsId != null ? notDeletedRowsId.Append(","+(row["ID"]).ToString()) : new StringBuilder((row["ID"]).ToString());
                }
            }
            if (countErrorDeleting > 0)
            {
                // The collected failed IDs are cleared before the message is written, so the
                // dialog reports only counts. For example, 3 selected rows where one ID is "abc"
                // give "... ошибки в 1 из 3 транзакциях.".
                notDeletedRowsId = notDeletedRowsId == null ? new StringBuilder() : notDeletedRowsId.Clear();
                notDeletedRowsId.Append(mode == 0 ? "В ходе выполнения операции по снятию с процессинга возникли ошибки в " + countErrorDeleting +
                                                    " из " + SelectedRows.Count() + " транзакциях." : "В ходе выполнения операции по назначению на процессинг возникли ошибки в " + countErrorDeleting +
                                                    " из " + SelectedRows.Count() + " транзакциях.");
                MessageBox.Show(notDeletedRowsId.ToString(), "Ошибка выполнения операции", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        protected virtual bool OnCanSetProcessingTransaction()
        {
            return OPID > 0 && IsExistSelectedRows;
        }

        protected virtual void OnSetProcessingTransaction()
        {
            // The confirmation defaults to No, so dismissing the dialog with Enter does nothing.
            if (MessageBoxResult.Yes == MessageBox.Show(
                "Будет произведено назначение на процессинг выделенных сообщений!\nВыполнить?", "", 
                MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No))
            {
                AssignProcessingTransaction(1);
            }
        }

        protected virtual bool OnCanDelProcessingTransaction()
        {
            return OPID > 0 && IsExistSelectedRows;
        }

        protected virtual void OnDelProcessingTransaction()
        {
            if (MessageBoxResult.Yes == MessageBox.Show(
                "Будет произведено снятие с процессинга выделенных сообщений!\nВыполнить?", "",
                MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No))
            {
                AssignProcessingTransaction(0);
            }
        }

        /// <summary>
        /// The new slip is bound to the current register through C14PacketId, which is 0 when
        /// IdRegister is null, and the operation is started with ModeOfWork_ set to 1.
        /// </summary>
        protected virtual void OnCreateCommand()
        {
            INamedNullableValueList parameters = new RNamedNullableValueList();
            parameters.Add("C14PacketId", IdRegister ?? 0);
            parameters.Add("ModeOfWork_", 1m);
            OperationEngineHelper.StartBankOperation(EditSlip, parameters);
        }

        /// <summary>
        /// This requirement is stricter than the menu condition because of the extra TypeRegister
        /// == 1 check.
        /// </summary>
        protected virtual bool OnCanCreateCommand()
        {
            return IdRegister != null && IdRegister > 0 && TypeRegister != null && TypeRegister == 1 
                && StatusRegister != null && StatusRegister < 2;;
        }

        protected void OnDecodingErrorCodes()
        {
            // One decoding operation is started per row whose ERRORCODE is not empty. For example,
            // 3 selected rows of which 2 have codes start 2 operations, each with that row's ID.
            foreach (CYDALIXDataRowWrapper row in SelectedRows.Where(r => !String.IsNullOrEmpty(r["ERRORCODE"].ToString())))
            {
                INamedNullableValueList parameters;
                parameters = new RNamedNullableValueList();
                parameters.Add("ID_Message", Convert.ToDecimal(row["ID"]));
                OperationEngineHelper.StartBankOperation(DecodingErrorCodesOperation, parameters);  
            }
        }

        /// <summary>
        /// Enabled when at least one filtered selected row has a non-empty ERRORCODE.
        /// </summary>
        protected bool OnCanDecodingErrorCodes()
        {
            if (IsExistSelectedRows)
            {
                return SelectedRows.Any(r => !String.IsNullOrEmpty(r["ERRORCODE"].ToString()));
            }
            return false;
        }

        /// <summary>
        /// Packet numbers are split by TPRF into two comma-separated lists. For example, TPRF 1
        /// rows with packets 10 and 11 and a TPRF 3 row with packet 20 start ReportC14 with "10,11"
        /// and ReportS07 with "20". Each report starts only if its list has at least one entry.
        /// </summary>
        protected void OnPackages()
        {
            StringBuilder notpbtchSelectedPackages = null;
            StringBuilder pbtchlistSelectedPackages = null;
            // Rows here are chosen by TPRF alone; Convert.ToInt16 throws on a TPRF that is not
            // numeric, which ends the handler before any report starts.
            foreach (CYDALIXDataRowWrapper row in SelectedRows.Where
                (r => !String.IsNullOrEmpty(r["TPRF"].ToString()) && Convert.ToInt16(r["TPRF"].ToString()) == 1))
            {
                if (notpbtchSelectedPackages == null)
                {
                    notpbtchSelectedPackages = new StringBuilder((row["PACKETNUMBER"]).ToString());
                }
                else
                {
                    notpbtchSelectedPackages.Append(","+row["PACKETNUMBER"]);
                }
            }

            foreach (CYDALIXDataRowWrapper row in SelectedRows.Where
                (r => !String.IsNullOrEmpty(r["TPRF"].ToString()) && Convert.ToInt16(r["TPRF"].ToString()) == 3))
            {
                if (pbtchlistSelectedPackages == null)
                {
                    pbtchlistSelectedPackages = new StringBuilder((row["PACKETNUMBER"]).ToString());
                }
                else
                {
                    pbtchlistSelectedPackages.Append(","+row["PACKETNUMBER"]);
                }
            }
            if (notpbtchSelectedPackages != null)
            {
                INamedNullableValueList parameters = null;
                parameters = new RNamedNullableValueList();
                parameters.Add("btchlist", notpbtchSelectedPackages.ToString());
                parameters.Add("tblmode", 1m);
                OperationEngineHelper.StartBankOperation(ReportC14, parameters);
            }

            if (pbtchlistSelectedPackages != null)
            {
                INamedNullableValueList parameters = null;
                parameters = new RNamedNullableValueList();
                parameters.Add("btchlist", pbtchlistSelectedPackages.ToString());
                parameters.Add("tblmode", 1m);
                OperationEngineHelper.StartBankOperation(ReportS07, parameters);
            }
        }

        /// <summary>
        /// Enabled when any selected row has a positive numeric PACKETNUMBER and a TPRF of 1 or 3,
        /// the same two kinds that OnPackages routes to reports.
        /// </summary>
        protected bool OnCanPackages()
        {
            if (IsExistSelectedRows)
            {
                return SelectedRows.Any(r => !String.IsNullOrEmpty(r["PACKETNUMBER"].ToString())
                    && !String.IsNullOrEmpty(r["TPRF"].ToString()) && 
                    Convert.ToDecimal(r["PACKETNUMBER"].ToString()) > 0 &&
                    (Convert.ToInt16(r["TPRF"].ToString()) == 1 || Convert.ToInt16(r["TPRF"].ToString()) == 3));
            }
            return false;
        }

        /// <summary>
        /// Joins the NDPID of every selected row with NDPID &gt; 0 and TPRF 1, 3 or 6 into one
        /// comma-separated list. For example, NDPIDs 5 and 7 give "5,7". ReportS43 is always
        /// started, and the can-execute check makes sure at least one row qualifies.
        /// </summary>
        protected void OnNoticeCalculation()
        {
            StringBuilder ndpidlist = new StringBuilder();
            INamedNullableValueList parameters = null;
            foreach (CYDALIXDataRowWrapper row in SelectedRows.Where(r => !String.IsNullOrEmpty(r["NDPID"].ToString())
                && Convert.ToDecimal(r["NDPID"].ToString()) > 0 && !String.IsNullOrEmpty(r["TPRF"].ToString()) && 
                (Convert.ToInt16(r["TPRF"].ToString()) == 1 || Convert.ToInt16(r["TPRF"].ToString()) == 3 || Convert.ToInt16(r["TPRF"].ToString()) == 6)))
            {
                if (ndpidlist.Length == 0)
                {
                    ndpidlist.Append(row["NDPID"]);
                }
                else
                {
                    ndpidlist.Append("," + row["NDPID"]);
                }
            }
            parameters = new RNamedNullableValueList();
            parameters.Add("dpidlist", ndpidlist.ToString());
            parameters.Add("tblmode", 1m);
            OperationEngineHelper.StartBankOperation(ReportS43, parameters);
        }

        /// <summary>
        /// Uses the same row filter as OnNoticeCalculation, so an enabled command always produces a
        /// non-empty NDPID list.
        /// </summary>
        protected bool OnCanNoticeCalculation()
        {
            if (IsExistSelectedRows)
            {
                return SelectedRows.Any(r => !String.IsNullOrEmpty(r["NDPID"].ToString()) && Convert.ToDecimal(r["NDPID"].ToString()) > 0 
                    && !String.IsNullOrEmpty(r["TPRF"].ToString()) && 
                    (Convert.ToInt16(r["TPRF"].ToString()) == 1 || Convert.ToInt16(r["TPRF"].ToString()) == 3 || Convert.ToInt16(r["TPRF"].ToString()) == 6));
            }
            return false;
        }


        /// <summary>
        /// Unlike the other commands, the two processing commands are created once and cached, so
        /// bindings keep the same instance.
        /// </summary>
        public ICommand SetProcessingTransaction
        {
            get
            {
                if (_setProcessingTransaction == null)
                {
                    _setProcessingTransaction = new RDelegateCommand(
                        () => OnSetProcessingTransaction(),
                        () => OnCanSetProcessingTransaction());
                }
                return _setProcessingTransaction;
            }
        }
        private ICommand _setProcessingTransaction;

        public ICommand DelProcessingTransaction
        {
            get
            {
                if (_delProcessingTransaction == null)
                {
                    _delProcessingTransaction = new RDelegateCommand(
                        () => OnDelProcessingTransaction(),
                        () => OnCanDelProcessingTransaction());
                }
                return _delProcessingTransaction;
            }
        }
        private ICommand _delProcessingTransaction;

        /// <summary>
        /// A new RDelegateCommand is created on every read, so each binding or menu build gets its
        /// own instance; the same holds for the three commands below.
        /// </summary>
        public ICommand CreateCommand
        {
            get
            {
                return new RDelegateCommand(OnCreateCommand, OnCanCreateCommand);
            }
        }

        public ICommand DecodingErrorCodes
        {
            get
            {
                return new RDelegateCommand(OnDecodingErrorCodes, OnCanDecodingErrorCodes);
            }
        }

        public ICommand Packages
        {
            get
            {
                return new RDelegateCommand(OnPackages, OnCanPackages);
            }
        }

        public ICommand NoticeCalculation
        {
            get
            {
                return new RDelegateCommand(OnNoticeCalculation, OnCanNoticeCalculation);
            }
        }

        #endregion

        #endregion
    }
}

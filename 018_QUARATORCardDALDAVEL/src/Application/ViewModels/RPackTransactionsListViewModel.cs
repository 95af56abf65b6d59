/*
 * Shows the processing registers for one transaction in a data grid and offers context-menu
 * commands on the selected rows. The constructor fixes the working mode and, only in Processing
 * mode, the operation ID. The menu builder combines constructor items, a filtered set of
 * business-object transitions, row commands and report items. The row commands either start the
 * message operation for the selected register numbers or, through ChangeStateMesPackAdapter,
 * assign or remove each selected register from processing in its own provider transaction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Collection;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Client;
using QUARATOR.Business.DataManager;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Core.Logging;
using QUARATOR.Card.DALDAVEL.Application.Activities;

namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
    /// <summary>
    /// Модель представления списка реестров по одной транзакции
    /// </summary>
    public class RPackTransactionsListViewModel : DataGridViewModel
    {
        /// <summary>
        /// Set once in the constructor; it decides whether the processing assign/remove items
        /// appear in the context menu.
        /// </summary>
        protected readonly PackTransWorkingMode Mode;
        /// <summary>
        /// Stays null outside Processing mode, and so do the processing commands that test OPID
        /// &gt; 0, because a lifted comparison with null is false.
        /// </summary>
        protected readonly decimal? OPID;

        public RPackTransactionsListViewModel(IVisualActivity activity, CYDALIXCollection sqlCollection, CydaLixReport report, 
            PackTransWorkingMode nMode)
            : base(activity, sqlCollection, report)
        {
            // A direct cast, so an activity of any other type throws InvalidCastException here.
            var param = (RPackTransactionsListActivity) activity;

            Mode = nMode;
            // The activity's own Opid wins; ScriptState.OPID is used only when it is null.
            if (Mode == PackTransWorkingMode.Processing)
                OPID = param.Opid ?? param.ScriptState.OPID;
        }

        #region Свойства для доступа к выбранным строкам

        /// <summary>
        /// Коллекция выбранных строк
        /// </summary>
        protected IList<CYDALIXDataRowWrapper> SelectedRows
        {
            // Built again on every read from SelectedItems, so repeated use inside one method
            // walks the selection each time.
            get
            {
                IList<CYDALIXDataRowWrapper> selectedRows = null;

                if (IsExistSelectedItems)
                    foreach (var row in SelectedItems)
                    {
                        var rowWrapper = row as CYDALIXDataRowWrapper;
                        // Skips anything that is not a row wrapper, has a null Value, or has an
                        // empty ItemArray.
                        if (rowWrapper != null && rowWrapper.Value != null && rowWrapper.Row.ItemArray.Any())
                        {
                            if (selectedRows == null)
                                selectedRows = new List<CYDALIXDataRowWrapper>();
                            selectedRows.Add(rowWrapper);
                        }
                    }

                // Null, not an empty list, when nothing qualifies, so callers go through
                // IsExistSelectedRows first.
                return selectedRows;
            }
        }

        protected bool IsExistSelectedItems =>
            SelectedItems != null && SelectedItems.Count > 0;

        protected bool IsExistSelectedRows =>
            SelectedRows != null && SelectedRows.Count > 0;

        #endregion

        /// <summary>
        /// Looked up once on the first read of ReportS01 and cached for the life of the view model.
        /// </summary>
        private ITypicalOperation _reportS01;

        /// <summary>
        /// Депозитарная операция сообщений MES
        /// </summary>
        public ITypicalOperation ReportS01 => _reportS01 ??
                                              (_reportS01 =
                                                  REnvironment.Current.SystemPreferences.TypicalOperationManager.
                                                      GetTypicalOperation(TypicalOperationSystemName.RegCoreMess));

        /// <summary>
        /// Builds the menu in this order: constructor items, row commands, the remaining
        /// transitions, then report items, with a separator before each group except the
        /// transitions.
        /// </summary>
        protected override ObservableCollection<object> VirtGetContextMenuItems()
        {
            m_ContextMenuItems = new ObservableCollection<object>();

            m_bRebuildMenu = true;

            var items = new ObservableCollection<object>();

            ObservableCollection<IViewModelMenuItem> constMenu = null;
            constMenu = GetConstructorContextMenuItems();
            // The separator comes before the constructor items, so the menu starts with a
            // separator whenever such items exist.
            if (constMenu != null && constMenu.Count > 0)
            {
                items.Add(RViewModelSeparator.Empty);
                foreach (IViewModelMenuItem it in constMenu)
                    items.Add(it);
            }

            ObservableCollection<IViewModelMenuItem> menuitemstrans = GetBusinessObjectTransitionsContextMenuItems();
            if (menuitemstrans != null && menuitemstrans.Count > 0)
            {
                // Removes edit, view and delete transitions, and any item whose header contains
                // one of the three words; the delete-word test does not depend on the separator or
                // parameter checks. ToList takes a copy first, because removing from the
                // collection while it is being enumerated would throw.
                foreach (var p in menuitemstrans
                    .Where(p => !p.IsSeparator && p.ItemCommandParameter is RExecuteTransitionParameter
                    && (((RExecuteTransitionParameter)p.ItemCommandParameter).TransitionSystemNameID == 
                    TransitionSystemName.EDIT
                    || p.Header.Contains("Редактирование") 
                    || ((RExecuteTransitionParameter)p.ItemCommandParameter).TransitionSystemNameID == 
                    TransitionSystemName.VIEW
                    || p.Header.Contains("Просмотр")
                    || ((RExecuteTransitionParameter)p.ItemCommandParameter).TransitionSystemNameID == 
                    TransitionSystemName.DELETE)
                    || p.Header.Contains("Удалить")).ToList())
                    menuitemstrans.Remove(p);
            }

            #region Выделенный реестр

            // Row commands appear only when at least one valid row is selected.
            if (IsExistSelectedRows)
            {
                items.Add(RViewModelSeparator.Empty);
                items.Add(new RViewModelMenuItem { Header = "Сообщения", ItemCommand = Messages });

                // Assign/remove items are added only in Processing mode, which is also the only
                // mode that gets a non-null OPID.
                if (Mode == PackTransWorkingMode.Processing)
                {
                    items.Add(RViewModelSeparator.Empty);
                    items.Add(new RViewModelMenuItem { Header = "Назначение на процессинг", ItemCommand = SetProcessing });
                    items.Add(new RViewModelMenuItem { Header = "Снятие с процессинга", ItemCommand = DelProcessing });
                }
            }

            #endregion

            // элементы операций над бизнес-объектом
            if (menuitemstrans != null && menuitemstrans.Any(it => !(it is RViewModelSeparator)))
            {
                // This group is added only if it holds at least one item that is not a separator.
                foreach (var it in menuitemstrans)
                    items.Add(it);
            }

            // элементы операций отчета
            IEnumerable<IViewModelMenuItem> reportitems = GetReportTransitionsContextMenuItems(Report, SelectedItems,
                SqlCollection.Parameters);
            if (reportitems != null && reportitems.Count() > 0)
            {
                items.Add(RViewModelSeparator.Empty);
                foreach (IViewModelMenuItem it in reportitems)
                    items.Add(it);
            }

            m_bRebuildMenu = false;

            if (items != null)
            {
                foreach (var it in items)
                    m_ContextMenuItems.Add(it);
            }

            m_bRebuildMenu = false;

            // The returned collection is the one stored in m_ContextMenuItems, which is built anew
            // on each call.
            return m_ContextMenuItems;
        }

        /// <summary>
        /// Назначение/снатие с процессинга
        /// </summary>
        /// <param name="mode">= 0 - снять, = 1 - назначить на процессинг</param>
        protected virtual void AssignProcessing(short mode)
        {
            // errbatches and errcntr collect rows whose CBTCH value fails to parse as a decimal.
            StringBuilder errbatches = null;
            uint errcntr = 0;
            var batch = 0m;
            var cpid = 0m;

            // One adapter is reused for every row; only btch changes per row. A null OPID is sent
            // as 0.
            var pack = new ChangeStateMesPackAdapter(cpid, OPID ?? 0, mode);

            // Обработка транзакций
            foreach (var row in SelectedRows)
                try
                {
                    // A value that will not parse throws FormatException, and that row is counted
                    // as an error.
                    batch = Convert.ToDecimal(row["CBTCH"].ToString());
                    pack.btch = batch;
                    // Each register is committed in its own transaction, so rows handled before a
                    // failure stay committed. Exceptions other than FormatException are not caught
                    // and end the loop.
                    using (var prov = REnvironment.Current.SaveProviderPool.GetProvider())
                        lock (prov)
                        {
                            prov.BeginTransaction(ScriptState);
                            pack.Execute(prov);
                            prov.Commit();
                        }
                }
                // перехватывать только ошибку формата номера реестра
                catch (FormatException)
                {
                    errcntr++;
                    errbatches = errbatches != null ? errbatches.Append("," + row["CBTCH"]) : new StringBuilder(row["CBTCH"].ToString());
                }
            // выводить о пользователю список реестров с ошибками
            if (errcntr > 0)
            {
                // The collected numbers are cleared here; the message shows only the counts, for
                // example "2 из 5" when two of five selected rows failed.
                if (errbatches == null) errbatches = new StringBuilder();
                else errbatches.Clear();

                errbatches.Append(mode == 0
                    ? "В ходе выполнения операции по снятию с процессинга возникли ошибки в " + errcntr + " из " +
                      SelectedRows.Count() + " транзакциях."
                    : "В ходе выполнения операции по назначению на процессинг возникли ошибки в " + errcntr + " из " +
                      SelectedRows.Count() + " транзакциях.");
                System.Windows.MessageBox.Show(errbatches.ToString(), "Ошибка выполнения операции",
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            }
        }

        protected virtual bool OnCanSetProcessing()
        {
            // OnCanDelProcessing applies the same test: a positive OPID and at least one valid
            // selected row.
            return OPID > 0 && IsExistSelectedRows;
        }

        protected virtual void OnSetProcessing()
        {
            // Nothing happens unless the user answers Yes; No is the default button.
            if (MessageBoxResult.Yes ==
                MessageBox.Show("Будет произведено назначение на процессинг выделенных реестров!\nВыполнить?", "",
                    MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No))
            {
                // Назначение на процессинг
                AssignProcessing(1);
            }
        }

        protected virtual bool OnCanDelProcessing()
        {
            return OPID > 0 && IsExistSelectedRows;
        }

        protected virtual void OnDelProcessing()
        {
            if (MessageBoxResult.Yes ==
                MessageBox.Show("Будет произведено снятие с процессинга выделенных реестров!\nВыполнить?", "",
                    MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No))
            {
                // Снять процессинг
                AssignProcessing(0);
            }
        }

        /// <summary>
        /// На выход фоновой депозитарной операции
        /// </summary>
        protected void OnMessages()
        {
            var sbbatches = new StringBuilder();

            // Only rows with a non-empty CBTCH that parses to a number above zero are sent.
            foreach (CYDALIXDataRowWrapper row in SelectedRows.Where(r => !string.IsNullOrEmpty(r["CBTCH"].ToString()) && Convert.ToDecimal(r["CBTCH"].ToString()) > 0))
                try
                {
                    // The numbers are separated by commas, so for several rows
                    // the values form a list.
                    var value = Convert.ToDecimal(row["CBTCH"]);
                    // Rows with CBTCH 12, 0 and 15 give the list "12,15"; the 0 is dropped by the
                    // filter above.
                    if (sbbatches.Length > 0) sbbatches.Append(',');
                    sbbatches.Append(value);
                }
                catch (FormatException)
                {
                }

            if (sbbatches.Length > 0)
            {
                // The operation is started only when the list is non-empty; tblmode is always 1.
                var l = new RNamedNullableValueList();
                l.Add("btchlist", sbbatches.ToString());
                l.Add("tblmode", 1m);
                OperationEngineHelper.StartBankOperation(ReportS01, l);
            }
        }

        protected bool OnCanMessages()
        {
            // Uses the same filter as OnMessages, so the command is enabled exactly when
            // OnMessages would start the operation.
            return IsExistSelectedRows && SelectedRows.Any(r => !string.IsNullOrEmpty(r["CBTCH"].ToString()) && Convert.ToDecimal(r["CBTCH"].ToString()) > 0);
        }

        #region Команды контекстного меню

        private ICommand _setProcessing;
        private ICommand _delProcessing;

        /// <summary>
        /// SetProcessing and DelProcessing are created once and cached; the Messages property below
        /// makes a new command on every read.
        /// </summary>
        public ICommand SetProcessing => _setProcessing ??
                                         (_setProcessing = new RDelegateCommand(() => OnSetProcessing(), () => OnCanSetProcessing()));

        public ICommand DelProcessing => _delProcessing ??
                                         (_delProcessing = new RDelegateCommand(() => OnDelProcessing(), () => OnCanDelProcessing()));


        /// <summary>
        /// Сообщения
        /// </summary>
        public ICommand Messages => new RDelegateCommand(() => OnMessages(), () => OnCanMessages());

        #endregion
    }

    /// <summary>
    /// Адаптер изменения состояния месседжей
    /// </summary>
    [RServiceName("TRANZ_PROCESS.ChangeProcStatePack", AutoAddErrorParam = false, ThisOnly = true)]
    class ChangeStateMesPackAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// mode 0 removes a register from processing and 1 assigns it, as used by AssignProcessing.
        /// </summary>
        internal ChangeStateMesPackAdapter(decimal btch, decimal opid, short mode)
        {
            this.btch = btch;
            this.mode = mode;
            this.opid = opid;
        }

        /// <summary>
        /// Each property is passed as the like-named input parameter of the service named in the
        /// class attribute.
        /// </summary>
        [RServicePropertyAttribute("P_BTCH", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        internal decimal btch { get; set; }

        [RServicePropertyAttribute("P_OPID", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        internal decimal opid { get; set; }

        [RServicePropertyAttribute("P_MODE", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Short)]
        internal short mode { get; set; }
    }
}

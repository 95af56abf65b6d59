/*
 * A WPF data-grid view model for a list of registers that builds the grid's context menu and runs
 * commands on the selected rows. Selected grid items are filtered into SelectedRows. In Processing
 * mode, two commands read each row's MBNM and pass it, with OPID and a mode of 1 or 0, to a
 * database service through ChangeStateMesRegisterAdapter, using one committed transaction per row.
 * A third command starts the typical operation from ReportS01 once per eligible row, with
 * parameters taken from MBNM, NBSTC and NMBTP. OPID is fixed in the constructor and must be
 * positive for the processing commands to be enabled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;

using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Card.DALDAVEL.Application.Activities;
using QUARATOR.Card.DALDAVEL.ViewModels;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
    public class RRegisterFinMessageListViewModel : DataGridViewModel
    {
        #region Поля
        /// <summary>
        /// Set once in the constructor; only RegisterWorkingMode.Processing adds the assign and
        /// remove processing items to the menu.
        /// </summary>
        protected readonly RegisterWorkingMode Mode;
        /// <summary>
        /// Sent as P_OPID with every processing call; a value of zero or less disables both
        /// processing commands.
        /// </summary>
        protected readonly decimal OPID;
        /// <summary>
        /// Filled on the first read of ReportS01 and reused after that.
        /// </summary>
        private ITypicalOperation _reportS01;
        /// <summary>
        /// Both command fields are created on first access, so every binding gets the same
        /// instance.
        /// </summary>
        private ICommand _setProcessing;
        private ICommand _delProcessing;
        #endregion

        #region Конструктор
        public RRegisterFinMessageListViewModel(IVisualActivity activity, CYDALIXCollection sqlCollection, CydaLixReport report, RegisterWorkingMode nMode)
            : base(activity, sqlCollection, report)
        {
            // The cast throws InvalidCastException unless the activity is an
            // RRegisterFinMessageListActivity.
            var registerActivity = (RRegisterFinMessageListActivity)activity;
            // Uses the activity's own Opid when it is set, otherwise the OPID in its ScriptState.
            OPID = registerActivity.Opid ?? ((RBasePhaseActivity)registerActivity).ScriptState.OPID;
            Mode = nMode;
        }
        #endregion

        #region Свойства
        /// <summary>
        /// Returns null, not an empty list, when nothing usable is selected, so callers must check
        /// for null. Only CYDALIXDataRowWrapper items with a non-null Value and at least one column
        /// are kept. The list is built again on every read.
        /// </summary>
        protected IList<CYDALIXDataRowWrapper> SelectedRows
        {
            get
            {
                IList<CYDALIXDataRowWrapper> retval = null;
                if (IsExistSelectedItems)
                {
                    CYDALIXDataRowWrapper temp;
                    foreach (var value in SelectedItems)
                    {
                        temp = value as CYDALIXDataRowWrapper;
                        if (temp != null && temp.Value != null && temp.Row.ItemArray.Any())
                        {
                            if (retval == null) retval = new List<CYDALIXDataRowWrapper>();
                            retval.Add(temp);
                        }
                    }
                }
                return retval;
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
                // Each read of SelectedRows filters the selection again, so this check builds the
                // list twice; the null test is needed because an empty result comes back as null.
                return SelectedRows != null && SelectedRows.Count > 0;
            }
        }

        public ITypicalOperation ReportS01 
        { 
            get 
            {
                // If the manager returns null, the lookup is retried on the next read, because
                // only a non-null result is cached.
                if (_reportS01 == null) _reportS01 = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.F59Create);
                return _reportS01;
            }
        }
        #endregion

        #region Методы
        protected override ObservableCollection<object> VirtGetContextMenuItems()
        {
            // A fresh collection is built on every call, and m_bRebuildMenu stays true while the
            // items are assembled.
            m_ContextMenuItems = new ObservableCollection<object>();
            m_bRebuildMenu = true;

            ObservableCollection<object> innerMenuItems = new ObservableCollection<object>();
            ObservableCollection<IViewModelMenuItem> itemsToAdd = null;

            // Menu order is constructor items, then the edit, view, copy and delete transitions,
            // then selection items, then the remaining transitions, then report transitions, and
            // each group that adds items starts with a separator.
            itemsToAdd = GetConstructorContextMenuItems();
            if (itemsToAdd != null && itemsToAdd.Count > 0)
            {
                innerMenuItems.Add(RViewModelSeparator.Empty);
                foreach (var itemToAdd in itemsToAdd)
                {
                    innerMenuItems.Add(itemToAdd);
                }
            }

            itemsToAdd = GetBusinessObjectTransitionsContextMenuItems();
            if (itemsToAdd != null && itemsToAdd.Count > 0)
            {
                //выделим транзации редактирования, просмотра, копирования и удаления объекта
                var trans = new ObservableCollection<IViewModelMenuItem>(itemsToAdd.Where(p => 
                    !p.IsSeparator && p.ItemCommandParameter is RExecuteTransitionParameter && 
                    (((RExecuteTransitionParameter)p.ItemCommandParameter).TransitionSystemNameID == TransitionSystemName.Edit || p.Header.Contains("Редактирование") ||
                    ((RExecuteTransitionParameter)p.ItemCommandParameter).TransitionSystemNameID == TransitionSystemName.View || p.Header.Contains("Просмотр") ||
                    ((RExecuteTransitionParameter)p.ItemCommandParameter).TransitionSystemNameID == TransitionSystemName.CREATE_AS)
                    || p.Header.Contains("Удалить")));
                // Because of how the conditions are grouped, any item whose header contains the
                // delete text is picked, whatever its parameter type; the others need an
                // RExecuteTransitionParameter with Edit, View or CREATE_AS, or an edit or view
                // header.
                if (trans.Any())
                    innerMenuItems.Add(RViewModelSeparator.Empty);

                innerMenuItems.AddRange(trans);

                // Picked items are taken out of itemsToAdd so the later loop over the remaining
                // transitions does not add them a second time.
                foreach (var temp in trans)
                    itemsToAdd.Remove(temp);
            }

            // если есть выделенные элементы
            if (IsExistSelectedRows)
            {
                innerMenuItems.Add(RViewModelSeparator.Empty);
                // MessagesRegister returns a new command on each read, so this item gets its own
                // instance.
                innerMenuItems.Add(new RViewModelMenuItem { Header = "Сообщения реестра", ItemCommand = MessagesRegister });

                // если открыт процессинг
                if (Mode == RegisterWorkingMode.Processing)
                {
                    //то показываем пункты по назначению на процессинг и снятию с процессинга
                    innerMenuItems.Add(RViewModelSeparator.Empty);
                    innerMenuItems.Add(new RViewModelMenuItem { Header = "Назначение на процессинг", ItemCommand = SetProcessing });
                    innerMenuItems.Add(new RViewModelMenuItem { Header = "Снятие с процессинга", ItemCommand = DelProcessing });
                }
            }

            // дополнительные скрипты
            if (itemsToAdd != null)
            {
                // Whatever transitions are left are added without their separators and with no
                // leading separator of their own.
                if (itemsToAdd.Any(it => !(it is RViewModelSeparator)))
                {
                    foreach (var temp in itemsToAdd.Where(i => !(i is RViewModelSeparator)))
                        innerMenuItems.Add(temp);
                }
            }

            //другие зарегистрированные в системе транзации над объектом
            itemsToAdd = GetReportTransitionsContextMenuItems(Report, SelectedItems, SqlCollection.Parameters);
            // Report transitions are asked for with the current selection and the collection's
            // parameters.
            if (itemsToAdd != null && itemsToAdd.Count > 0)
            {
                innerMenuItems.Add(RViewModelSeparator.Empty);
                foreach (var itemToAdd in itemsToAdd)
                {
                    innerMenuItems.Add(itemToAdd);
                }
            }

            m_bRebuildMenu = false;
            // для привязки к визуальному уровню
            if (innerMenuItems != null)
                foreach (object temp in innerMenuItems) m_ContextMenuItems.Add(temp);

            m_bRebuildMenu = false;

            return m_ContextMenuItems;
        }

        /// <summary>
        /// Назначает на процессинг выбранные реестры
        /// </summary>
        /// <param name="mode"></param>
        protected virtual void AssignProcessing(short mode)
        {
            // The IDs of failing rows are gathered here, but the builder is cleared before the
            // message is shown, so the user sees only the counts.
            StringBuilder errorMessage = null;
            uint numLogErr = 0;
            decimal mbnm = 0;

            // One adapter serves every row, and only mbnm changes between rows; callers pass 1 to
            // assign and 0 to remove.
            ChangeStateMesRegisterAdapter adapter = new ChangeStateMesRegisterAdapter(0, OPID, mode);

            // Runs only after the command's CanExecute has confirmed that usable rows exist.
            foreach (var item in SelectedRows)
            {
                try
                {
                    // An empty or non-numeric MBNM throws FormatException, and that row is counted
                    // as failed. Any other exception, such as one from the provider, is not
                    // caught: it ends the loop and leaves earlier rows already committed.
                    mbnm = Convert.ToDecimal(item["MBNM"].ToString());

                    adapter.mbnm = mbnm;

                    // Each row gets its own pooled provider and transaction, so rows that succeed
                    // stay committed even when later rows fail.
                    using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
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
                    numLogErr++;
                    errorMessage = errorMessage != null ? errorMessage.Append("," + item["ID"].ToString()) : new StringBuilder(item["ID"].ToString());
                }
            }

            if (numLogErr > 0)
            {
                errorMessage = errorMessage == null ? new StringBuilder() : errorMessage.Clear();
                // For example, if 2 of 5 rows fail in mode 1, the message reports errors in 2 of 5
                // transactions. The total comes from SelectedRows read again.
                errorMessage.Append(mode == 0 ? string.Format("В ходе выполнения операции по снятию с процессинга возникли ошибки в {0} из {1} транзакциях.", numLogErr, SelectedRows.Count()) : string.Format("В ходе выполнения операции по назначению на процессинг возникли ошибки в {0} из {1} транзакциях.", numLogErr, SelectedRows.Count()));
                MessageBox.Show(errorMessage.ToString(), "Ошибка выполнения операции", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            }
        }

        protected virtual bool OnCanSetProcessing()
        {
            // Same rule as OnCanDelProcessing: a positive OPID and at least one usable selected
            // row.
            return OPID > 0 && IsExistSelectedRows;
        }

        protected virtual void OnSetProcessing()
        {
            // The question defaults to No, and only an explicit Yes runs the assignment.
            if (MessageBoxResult.Yes == MessageBox.Show("Будет произведено назначение на процессинг выделенных реестров!\nВыполнить?", "", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No))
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
            if (MessageBoxResult.Yes == MessageBox.Show("Будет произведено снятие с процессинга выделенных реестров!\nВыполнить?", "", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No))
            {
                // Mode 0 tells the service to take the registers off processing.
                AssignProcessing(0);
            }
        }

        protected void OnMessagesRegister()
        {
            StringBuilder sbId = new StringBuilder();
            StringBuilder sbStatus = new StringBuilder();
            StringBuilder sbType = new StringBuilder();
            INamedNullableValueList par;
            // Rows with an empty MBNM, or an MBNM of zero or less, are skipped, and each remaining
            // row starts its own operation.
            foreach (var item in SelectedRows.Where(r => !string.IsNullOrEmpty(r["MBNM"].ToString()) && Convert.ToDecimal(r["MBNM"].ToString()) > 0))
            {
                // The builders are cleared so that each row's parameters contain only its own
                // values.
                sbId.Clear();
                sbStatus.Clear();
                sbType.Clear();
                try
                {
                    // If MBNM converts but NBSTC or NMBTP does not, the exception is swallowed and
                    // the operation still starts, with the remaining values empty.
                    sbId.Append(Convert.ToDecimal(item["MBNM"]).ToString());
                    sbStatus.Append(Convert.ToInt16(item["NBSTC"]).ToString());
                    sbType.Append(Convert.ToInt16(item["NMBTP"]).ToString());
                }
                catch (FormatException) { }
                catch (InvalidCastException) { }
                // sbId is empty only when MBNM itself failed to convert, and then nothing is
                // started for that row.
                if (sbId.Length > 0)
                {
                    par = new RNamedNullableValueList();
                    par.Add("btchlist", sbId.ToString());
                    par.Add("Register_state", sbStatus.ToString());
                    par.Add("Register_type", sbType.ToString());
                    // The decimal 1 in tblmode hides the register header in the report.
                    par.Add("tblmode", (Decimal)1); //Сокрытие заголовка реестра
                    OperationEngineHelper.StartBankOperation(ReportS01, par);
                }
            }
        }

        protected bool OnCanMessagesRegister()
        {
            // Stricter than OnMessagesRegister: at least one row must also have non-empty NBSTC
            // and NMBTP, but once enabled, rows without them are still processed.
            if (IsExistSelectedRows)
                return (SelectedRows.Any(r => 
                    !string.IsNullOrEmpty(r["MBNM"].ToString()) && Convert.ToDecimal(r["MBNM"].ToString()) > 0 &&
                    !string.IsNullOrEmpty(r["NBSTC"].ToString()) && !string.IsNullOrEmpty(r["NMBTP"].ToString())));
            return false;
        }

        #endregion

        #region Команды

        public ICommand SetProcessing
        {
            get { return _setProcessing ?? (_setProcessing = new RDelegateCommand(()=>OnSetProcessing(), ()=>OnCanSetProcessing())); }
        }

        public ICommand DelProcessing
        {
            get { return _delProcessing ?? (_delProcessing = new RDelegateCommand(() => OnDelProcessing(), () => OnCanDelProcessing())); }
        }

        public ICommand MessagesRegister
        {
            // Unlike the two processing commands, this one is not cached.
            get { return new RDelegateCommand(() => OnMessagesRegister(), () => OnCanMessagesRegister()); }
        }

        #endregion
    }

    /// <summary>
    /// Адаптер перевода реестра на процессинг (назначить на процессинг, снять с процессинга)
    /// </summary>
    [RServiceName("TRANZ_PROCESS.ChangeProcStateRegister", AutoAddErrorParam = false, ThisOnly = true)]
    class ChangeStateMesRegisterAdapter : RExecServiceAdapter
    {
        #region Конструктор
        /// <summary>
        /// The view model builds it with mbnm 0 and then sets mbnm for each row before Execute.
        /// </summary>
        internal ChangeStateMesRegisterAdapter(decimal mbnm, decimal opid, short mode)
        {
            this.mbnm = mbnm;
            this.mode = mode;
            this.opid = opid;
        }
        #endregion

        #region Свойства
        /// <summary>
        /// Each RServiceProperty marks a property as an input parameter of the service named on the
        /// class, here P_MBNM as a number.
        /// </summary>
        [RServiceProperty("P_MBNM", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        internal decimal mbnm { get; set; }

        [RServiceProperty("P_OPID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        internal decimal opid { get; set; }

        /// <summary>
        /// P_MODE is sent as an integer: 1 from OnSetProcessing, 0 from OnDelProcessing.
        /// </summary>
        [RServiceProperty("P_MODE", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Integer)]
        internal short mode { get; set; }


        #endregion
    }
}

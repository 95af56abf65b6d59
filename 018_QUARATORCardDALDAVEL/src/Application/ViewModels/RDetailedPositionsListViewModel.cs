/*
 * Backs a data grid of detailed positions: it builds the grid's context menu and runs commands on
 * the selected rows. The constructor fixes the operation id and the working mode. SelectedRows
 * narrows the grid selection to wrapped rows that carry data, and menu building and every
 * command's can-execute check read it. In Processing mode the menu also offers assigning and
 * removing processing, which call ChangeProcStateDetPosAdapter once per selected row. The document
 * and message commands join the selected ids into a comma-separated string and start a report task
 * that is looked up on first use and then cached.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.Utils;

namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
    using System;
    using QUARATOR.Activity.Core;
    using QUARATOR.Collection;
    using QUARATOR.Core;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using QUARATOR.ViewModel.Core;
    using QUARATOR.CoreActivities.DataGrid;
    using QUARATOR.Card.DALDAVEL.Application.Activities;
    using System.Windows;
    using QUARATOR.Common;
    using QUARATOR.Business.TypeManager.Report;
    using System.Data;
    using System.Windows.Input;
    using System.Text;

    public class RDetailedPositionsListViewModel : DataGridViewModel
    {
        #region fields
        /// <summary>
        /// Set once in the constructor; only the Processing value adds the assign and remove menu
        /// items.
        /// </summary>
        protected readonly DetailedPositionsWorkingMode Mode;
        /// <summary>
        /// Sent to the service as P_OPID; both processing commands stay disabled unless it is above
        /// zero.
        /// </summary>
        protected readonly decimal OPID;
        private ITypicalOperation _reportS01; //отчет о сообщениях (S01)
        private ITypicalOperation _reportN02; //отчет об операционных документах (N02)
        private ICommand _setProcessing; //команда назначения на процессинг
        private ICommand _delProcessing; //команда снятия с процессинга
        #endregion
        #region ctor
        public RDetailedPositionsListViewModel(IVisualActivity activity, CYDALIXCollection sqlCollection, CydaLixReport report, DetailedPositionsWorkingMode nMode) : base(activity, sqlCollection, report)
        {
            RDetailedPositionsListActivity act = (RDetailedPositionsListActivity)activity;
            // The activity's own Opid wins when it has a value; otherwise the script state's OPID
            // is used. The cast throws InvalidCastException if a different activity type is
            // passed.
            OPID = act.Opid.HasValue ? act.Opid.GetValueOrDefault() : act.ScriptState.OPID;
            Mode = nMode; // Режим работы детализации позиций
        }
        #endregion

        #region properties
        /// <summary>
        /// Skips items that are not row wrappers, have a null Value or have an empty ItemArray. It
        /// returns null rather than an empty list when nothing qualifies. Each read rebuilds the
        /// list from SelectedItems, so callers that read it twice filter the selection twice.
        /// </summary>
        protected IList<CYDALIXDataRowWrapper> SelectedRows
        {
            get
            {
                IList<CYDALIXDataRowWrapper> rows = null;
                if (this.IsExistSelectedItems)
                {
                    foreach (object row in SelectedItems)
                    {
                        CYDALIXDataRowWrapper wrappedRow = row as CYDALIXDataRowWrapper;
                        if (wrappedRow != null && wrappedRow.Value != null && wrappedRow.Row.ItemArray.Any())
                        {
                            if (rows == null)
                                rows = new List<CYDALIXDataRowWrapper>();
                            rows.Add(wrappedRow);
                        }
                    }
                }
                return rows;
            }
        }

        protected bool IsExistSelectedItems
        {
            get { return SelectedItems != null && SelectedItems.Count > 0; }
        }

        /// <summary>
        /// Reads SelectedRows up to twice, and each read rebuilds the filtered list.
        /// </summary>
        protected bool IsExistSelectedRows
        {
            get { return SelectedRows != null && SelectedRows.Count > 0; }
        }
        // Получение задачи отчета о сообщениях
        public ITypicalOperation ReportS01
        {
            get
            {
                // The lookup runs on first access and the result is cached; a null result is
                // looked up again on the next access.
                if (_reportS01 == null)
                {
                    _reportS01 = Common.REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.DetailedPositionsMessageList);
                }

                return _reportS01;
            }
        }

        // Получение задачи отчета об операционных документах
        public ITypicalOperation ReportN02
        {
            get
            {
                if (_reportN02 == null)
                {
                    _reportN02 = Common.REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.DetailedPositionsOperationalDocumentList);
                }

                return _reportN02;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Builds the menu in this order: edit, view and delete transitions taken out of the
        /// object's transitions; the processing commands (Processing mode only); the document and
        /// message commands (only when rows are selected); the remaining object transitions; then
        /// the report transitions. Separators divide the groups.
        /// </summary>
        protected override ObservableCollection<object> VirtGetContextMenuItems()
        {
            // A fresh collection is used on every build, so items from earlier menus do not carry
            // over.
            m_ContextMenuItems = new ObservableCollection<object>();
            m_bRebuildMenu = true;
            ObservableCollection<object> menuItems = new ObservableCollection<object>();
            // Если есть коллекция пунктов меню, созданная по переходам объекта.
            ObservableCollection<IViewModelMenuItem> businessObjectTransitions = null;
            businessObjectTransitions = GetBusinessObjectTransitionsContextMenuItems();
            if (businessObjectTransitions != null && businessObjectTransitions.Count > 0)
            {
                // Keeps non-separator items whose parameter is a transition parameter with the
                // EDIT, VIEW or Delete id, or whose header contains the edit or view text. The
                // test for the delete text sits outside the parameter check, so an item with that
                // header is kept whatever its parameter is.
                IEnumerable<IViewModelMenuItem> query = new ObservableCollection<IViewModelMenuItem>(businessObjectTransitions.Where(p => !p.IsSeparator && p.ItemCommandParameter is RExecuteTransitionParameter && (((RExecuteTransitionParameter)p.ItemCommandParameter).TransitionSystemNameID == TransitionSystemName.EDIT || p.Header.Contains("Редактирование") || ((RExecuteTransitionParameter)p.ItemCommandParameter).TransitionSystemNameID == TransitionSystemName.VIEW || p.Header.Contains("Просмотр") || ((RExecuteTransitionParameter)p.ItemCommandParameter).TransitionSystemNameID == TransitionSystemName.Delete) || p.Header.Contains("Удалить")));

                if (query.Any())
                {
                    // The leading separator is added only when at least one matching item exists.
                    menuItems.Add(RViewModelSeparator.Empty);
                }

                menuItems.AddRange(query);
                // The query was copied into its own collection above, so removing these items from
                // businessObjectTransitions does not disturb this enumeration.
                foreach (IViewModelMenuItem item in query)
                {
                    businessObjectTransitions.Remove(item);
                }
            }
            // Создание команд для выделенных строк
            if (IsExistSelectedRows)
            {
                if (Mode == DetailedPositionsWorkingMode.Processing)
                { // Если режим работы детализации позиций - процессинг
                    //стандартное разделение меню
                    menuItems.Add(RViewModelSeparator.Empty);
                    //Команды назначения и снятия с процессинга
                    menuItems.Add(new RViewModelMenuItem { Header = "Назначение на процессинг", ItemCommand = SetProcessing });
                    menuItems.Add(new RViewModelMenuItem { Header = "Снятие с процессинга", ItemCommand = DelProcessing });
                }
                //стандартное разделение меню
                menuItems.Add(RViewModelSeparator.Empty);
                //Команды "Операционные документы" и "Сообщения"
                menuItems.Add(new RViewModelMenuItem { Header = "Операционные документы", ItemCommand = OperationDocuments });
                menuItems.Add(new RViewModelMenuItem { Header = "Сообщения", ItemCommand = Messages });
            }
            // The remaining transitions are appended only if at least one of them is not a
            // separator, which keeps the menu from ending in a bare separator group.
            if (businessObjectTransitions != null)
            {
                // если в коллекции есть элементы, не являющиеся разделителями.
                if (businessObjectTransitions.Any(it => !(it is RViewModelSeparator)))
                {
                    //стандартное разделение меню
                    menuItems.Add(RViewModelSeparator.Empty);
                    //добавляем содержимое коллекции меню операций в коллекцию главного меню.
                    foreach (IViewModelMenuItem item in businessObjectTransitions)
                    {
                        menuItems.Add(item);
                    }
                }
            }
            // Создание пунктов меню переходов отчета
            businessObjectTransitions = GetReportTransitionsContextMenuItems(this.Report, SelectedItems, SqlCollection.Parameters);
            if (businessObjectTransitions != null && businessObjectTransitions.Count > 0)
            {
                menuItems.Add(RViewModelSeparator.Empty);
                foreach (IViewModelMenuItem item in businessObjectTransitions)
                    menuItems.Add(item);
            }
            m_bRebuildMenu = false;
            if (menuItems != null)
            {
                // Copies the built items into the collection that the method returns.
                foreach (object it in menuItems)
                {
                    m_ContextMenuItems.Add(it);
                }

            }
            m_bRebuildMenu = false;
            return m_ContextMenuItems;
        }

        #region Процедуры назначения и снятия с процессинга
        /// <summary>
        /// Gets a provider from the pool for each selected row, then begins a transaction, runs the
        /// service and commits it. Rows whose CDPID text is not a decimal raise FormatException and
        /// are counted; only that exception is caught here. For example, 2 bad rows out of 5
        /// produce a message reporting 2 of 5. A mode of 0 selects the removal wording and any
        /// other value the assignment wording.
        /// </summary>
        protected virtual void AssignProcessing(int mode)
        {
            StringBuilder builder = null;
            uint exceptionCount = 0;
            // The 0 passed for dpid is replaced by each row's value inside the loop.
            ChangeProcStateDetPosAdapter sp = new ChangeProcStateDetPosAdapter(0M, OPID, mode);
            foreach (CYDALIXDataRowWrapper row in SelectedRows)
            {
                try
                {
                    decimal dpidvalue = System.Convert.ToDecimal(row["CDPID"].ToString());
                    sp.dpid = dpidvalue;
                    using (Common.IRSaveProvider provider = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        lock (provider)
                        {
                            provider.BeginTransaction(this.ScriptState);
                            sp.Execute(provider);
                            provider.Commit();
                        }
                    }
                }
                catch (FormatException)
                {
                    exceptionCount++;
                    // Builds a comma-separated list of the failing CDPID values.
                    builder = builder != null ? builder.Append("," + row["CDPID"].ToString()) : new StringBuilder(row["CDPID"].ToString());
                }
            }
            if (exceptionCount > 0)
            {
                // The collected id list is cleared before the summary is written, so the message
                // shows only the counts.
                builder = builder == null ? new StringBuilder() : builder.Clear();
                // SelectedRows is read again here, so the total reflects the selection at the time
                // of the message.
                builder.Append(mode == 0 ? $"В ходе выполнения операции по снятию с процессинга возникли ошибки в {exceptionCount} из {SelectedRows.Count()} уведомлениях о расчетах." : $"В ходе выполнения операции по назначению на процессинг возникли ошибки в {exceptionCount} из {SelectedRows.Count()} уведомлениях о расчетах.");
                MessageBox.Show(builder.ToString(), "Ошибка выполнения операции", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
            }
        }
        #endregion

        #region Проверка возможности использования стандартных для мультиселекторов команд и их сами
        protected virtual bool OnCanSetProcessing()
        {
            // The processing commands require a positive operation id and at least one qualifying
            // row.
            return OPID > 0M && IsExistSelectedRows;
        }

        protected virtual void OnSetProcessing()
        {
            // No is the default button, so dismissing the dialog with the default choice makes no
            // change; 1 selects assignment.
            if (MessageBoxResult.Yes == MessageBox.Show("Будет произведено назначение на процессинг выделенных сообщений!\nВыполнить?", "",
                    MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No))
            {
                AssignProcessing(1);
            }
        }

        protected virtual bool OnCanDelProcessing()
        {
            return OPID > 0M && IsExistSelectedRows;
        }

        protected virtual void OnDelProcessing()
        {
            // Same confirmation as assignment, but 0 selects removal.
            if (MessageBoxResult.Yes == MessageBox.Show("Будет произведено снятие с процессинга выделенных сообщений!\nВыполнить?", "",
                    MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No))
            {
                AssignProcessing(0);
            }
        }

        protected void OnOperationDocuments()
        {
            string CSEIDs = string.Empty;
            // Rows with empty CSEID text are skipped. For example, CSEIDs 7, empty and 9 give
            // "7,9".
            foreach (CYDALIXDataRowWrapper row in SelectedRows.Where(r => !string.IsNullOrEmpty(r["CSEID"].ToString())))
            {
                CSEIDs += string.IsNullOrEmpty(CSEIDs) ? row["CSEID"].ToString() : "," + row["CSEID"].ToString();
            }
            // The N02 report starts only when at least one id was collected, with the list passed
            // as its single named parameter.
            if (!string.IsNullOrEmpty(CSEIDs))
            {
                INamedNullableValueList parameters = new RNamedNullableValueList();
                parameters.Add("ОперационныйДокумент", CSEIDs);
                OperationEngineHelper.StartBankOperation(ReportN02, parameters);
            }
        }

        protected bool OnCanOperationDocuments()
        {
            if (IsExistSelectedRows)
            {
                // Enables the command when at least one qualifying row has non-empty CSEID text,
                // which matches the filter the command itself applies.
                return SelectedRows.Any(r => !string.IsNullOrEmpty(r["CSEID"].ToString()));
            }
            return false;
        }

        protected void OnMessages()
        {
            StringBuilder builder = new StringBuilder();
            // Joins only rows whose CDPID text is non-empty and converts to a value above zero.
            // For example, CDPIDs 12, 0 and 15 give "12,15".
            foreach (CYDALIXDataRowWrapper row in SelectedRows.Where(r => !string.IsNullOrEmpty(r["CDPID"].ToString()) && Convert.ToDecimal(r["CDPID"].ToString()) > 0))
            {
                try
                {
                    if (builder.Length == 0)
                        builder.Append(row["CDPID"].ToString());
                    else
                        builder.Append("," + row["CDPID"].ToString());
                }
                catch (FormatException)
                { }
            }
            // The S01 report receives the id list as dpidlist together with tblmode set to 1.
            if (builder.Length > 0)
            {
                INamedNullableValueList parameters = new RNamedNullableValueList();
                parameters.Add("dpidlist", builder.ToString());
                parameters.Add("tblmode", 1M);
                OperationEngineHelper.StartBankOperation(ReportS01, parameters);
            }
        }

        protected bool OnCanMessages()
        {
            if (IsExistSelectedRows)
            {
                // Uses the same CDPID filter as OnMessages, so the command is enabled exactly when
                // that method would start the report.
                return SelectedRows.Any(r => !string.IsNullOrEmpty(r["CDPID"].ToString()) && Convert.ToDecimal(r["CDPID"].ToString()) > 0);
            }
            return false;
        }
        #endregion
        #endregion

        #region Commands
        //команда Назначения на процессинг
        public ICommand SetProcessing
        {
            get
            {
                if (_setProcessing == null)
                    _setProcessing = new RDelegateCommand(new Action(() => { OnSetProcessing(); }), new Func<bool>(() => { return OnCanSetProcessing(); }));
                return _setProcessing;
            }
        }
        //команда Снятия с процессинга
        public ICommand DelProcessing
        {
            get
            {
                if (_delProcessing == null)
                    _delProcessing = new RDelegateCommand(new Action(() => { OnDelProcessing(); }), new Func<bool>(() => { return OnCanDelProcessing(); }));
                return _delProcessing;
            }
        }

        public ICommand OperationDocuments
        {
            // Unlike the processing commands, this getter builds a new command object on every
            // read.
            get { return new RDelegateCommand(new Action(() => OnOperationDocuments()), new Func<bool>(() => OnCanOperationDocuments())); }
        }

        public ICommand Messages
        {
            get { return new RDelegateCommand(new Action(() => OnMessages()), new Func<bool>(() => OnCanMessages())); }
        }
        #endregion
    }
}

/*
 * Drives a grid of agreement rows. It offers commands that start related bank operations for the
 * selected rows, a context menu laid out by mode number, and a mode 5 step that marks and saves
 * draft operation documents. Each command pairs a can-execute check on the current selection with
 * an execute step. That step builds a parameter list from a mapping string such as
 * "agreelist=N30AGID;" and starts an operation fetched from the typical operation manager.
 * SelectedRowsWrappers is rebuilt from SelectedItems on every read, so checks and fillers always
 * see the live selection. The constructor's mode value picks the ordinary or correspondent
 * operation variant, the menu layout and whether the mode 5 commands are enabled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Agree.DALDAVEL.Activity;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.Collection;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    public partial class RSelectAgreeViewModel : DataGridViewModel
    {
        /// <summary>
        /// Mode number from the constructor. The code here compares it with 0, -1, -2 and 5 and
        /// tests it for being negative. The result picks the menu layout, the operation variant and
        /// whether the exclude and continue commands are enabled. Each operation property reads it
        /// only on its first access, so changing it later does not alter an operation already
        /// cached.
        /// </summary>
        protected int nMode;

        /// <summary>
        /// When it equals TblSelAgreeMode, pr_canShowCommand returns false. That disables Show and,
        /// outside select-object mode, the default transition too.
        /// </summary>
        private RContextMenuMode u_contextMenuMode;
        /// <summary>
        /// When false, VirtGetContextMenuItems returns an empty collection, so even the
        /// business-object, report and constructor transitions are left out of the menu.
        /// </summary>
        private bool b_formContextMenu;

        /// <summary>
        /// Backs SelectObjectMode. While false, the default transition first opens the agreement
        /// through pr_showCommand; while true, only the base class behaviour applies to both the
        /// check and the execution.
        /// </summary>
        private bool b_selectObjectMode;

        /// <summary>
        /// Hands the activity, data collection and report to the base grid view model and keeps the
        /// remaining three values for later checks. Nothing is validated: any integer is accepted
        /// as the mode, and values outside those tested fall to the last branch of each choice
        /// (mini menu, correspondent clients list, ordinary portfolio list and so on).
        /// </summary>
        public RSelectAgreeViewModel(IVisualActivity activity, CYDALIXCollection sqlCollection, CydaLixReport report, RContextMenuMode contextMenuMode, int Mode, bool formContextMenu)
            : base(activity, sqlCollection, report)
        {
            u_contextMenuMode = contextMenuMode;
            nMode = Mode;
            b_formContextMenu = formContextMenu;
        }

        public bool SelectObjectMode
        {
            get { return b_selectObjectMode; }
            set { b_selectObjectMode = value; }
        }

        #region Методы доступа к выделенным строкам грида

        /// <summary>
        /// Returns null, not an empty list, when nothing is selected; the *Exist properties and the
        /// can-execute checks rely on that. Items that are not CYDALIXDataRowWrapper are dropped, so
        /// the list can be empty while still not null.
        /// </summary>
        protected IList<CYDALIXDataRowWrapper> SelectedRowsWrappers
        {
            get
            {
                if (SelectedItems == null)
                    return null;

                if (SelectedItems != null && SelectedItems.Count == 0)
                    return null;

                // A new list is built on every read, in the order SelectedItems enumerates, so it
                // is a snapshot: changing it does not change the grid selection, and two reads in
                // one method may be separate lists.
                IList<CYDALIXDataRowWrapper> items = new List<CYDALIXDataRowWrapper>();
                foreach (object item in SelectedItems)
                {
                    CYDALIXDataRowWrapper wrapper = item as CYDALIXDataRowWrapper;
                    if (wrapper != null)
                        items.Add(wrapper);
                }
                return items;
            }
        }

        protected CYDALIXDataRowWrapper SelectedRowWrapper
        {
            get
            {
                // Only a selection holding exactly one wrapper row yields a row; two or more
                // selected rows give null just as no selection does. Each of the reads here
                // rebuilds the wrapper list.
                if (SelectedRowsWrappers == null || SelectedRowsWrappers.Count != 1)
                    return null;

                return SelectedRowsWrappers[0];
            }
        }

        protected Boolean SelectedRowExist
        {
            // Single-row test behind Show, the default transition and
            // pr_getselectedRowColumnValue; it is false for a multi-row selection even though
            // every row there is valid.
            get { return SelectedRowWrapper != null; }
        }

        protected Boolean SelectedRowsExist
        {
            // True even when the selection holds no CYDALIXDataRowWrapper items; the list is then
            // empty and the fill methods return false.
            get { return SelectedRowsWrappers != null; }
        }

        #endregion

        #region Show

        ICommand u_ShowCommand;
        /// <summary>
        /// Created on the first read and returned as the same instance afterwards; its can-execute
        /// delegate is re-run whenever queried, so its answer follows the current selection and
        /// mode.
        /// </summary>
        public ICommand ShowCommand
        {
            get
            {
                if (u_ShowCommand == null)
                    u_ShowCommand = new RDelegateCommand(
                        () =>
                        {
                            pr_showCommand();
                        },
                        () => { return pr_canShowCommand(); });
                return u_ShowCommand;
            }
        }

        /// <summary>
        /// Needs exactly one selected wrapper row and a context menu mode other than
        /// TblSelAgreeMode. Example: with two rows selected the result is false in every mode,
        /// because SelectedRowExist requires one row.
        /// </summary>
        private Boolean pr_canShowCommand()
        {
            if (u_contextMenuMode != RContextMenuMode.TblSelAgreeMode && SelectedRowExist)
                return true;

            return false;
        }

        /// <summary>
        /// Each read of ShowAgreeOperationParameters builds a new list, so the null test and the
        /// call each build one from the current row. Null means N30AGID could not be read from a
        /// single selected row; the user then sees the error "parameter list is empty" and no
        /// operation starts.
        /// </summary>
        private void pr_showCommand()
        {
            if (ShowAgreeOperationParameters != null)
                OperationEngineHelper.StartBankOperation(ShowAgreeOperation, ShowAgreeOperationParameters);
            else
                ShowErrors(new Exception("Список параметров пуст"));
        }

        ITypicalOperation u_ShowAgreeOperation;
        /// <summary>
        /// Fetched by the AGREE_EDIT system name on the first read and kept in
        /// u_ShowAgreeOperation. Only a non-null result is kept, so a null lookup is repeated on
        /// the next read.
        /// </summary>
        public ITypicalOperation ShowAgreeOperation
        {
            get
            {
                if (u_ShowAgreeOperation == null)
                    u_ShowAgreeOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.AGREE_EDIT);
                return u_ShowAgreeOperation;
            }
        }

        /// <summary>
        /// Uses the single-row filler, so the result holds one entry, GL_AGID, taken from the
        /// N30AGID column. It is typed by the operation's declared parameter type, or is a string
        /// when the operation does not declare GL_AGID. Example: N30AGID 42 with a Number parameter
        /// gives GL_AGID = NumberWrapper(42). With zero or several rows selected the filler fails
        /// and this returns null.
        /// </summary>
        public RNamedNullableValueListBase ShowAgreeOperationParameters
        {
            get
            {
                RNamedNullableValueListBase parameters;
                if (pr_tryFillParametersForOperation("GL_AGID=N30AGID;", ShowAgreeOperation, out parameters))
                    return parameters;
                else
                    return null;
            }
        }

        #endregion

        #region Filter

        ICommand u_FilterCommand;
        public ICommand FilterCommand
        {
            get
            {
                if (u_FilterCommand == null)
                    u_FilterCommand = new RDelegateCommand(
                        () =>
                        {
                            pr_FilterCommand();
                        },
                        () => { return pr_canFilterCommand(); });
                return u_FilterCommand;
            }
        }

        private Boolean pr_canFilterCommand()
        {
            // Filtering depends only on having a data collection; the selection and the mode play
            // no part.
            return SqlCollection != null;
        }

        /// <summary>
        /// Reloads the grid with the filter's current parameter values.
        /// </summary>
        private void pr_FilterCommand()
        {
            SqlCollection.AsyncFill();
        }

        #endregion

        #region Refresh

        ICommand u_RefreshCommand;
        public ICommand RefreshCommand
        {
            get
            {
                if (u_RefreshCommand == null)
                    u_RefreshCommand = new RDelegateCommand(
                        () =>
                        {
                            pr_RefreshCommand();
                        },
                        () => { return pr_canRefreshCommand(); });
                return u_RefreshCommand;
            }
        }

        private Boolean pr_canRefreshCommand()
        {
            // Both the check and the execution go to the base refresh logic with a null argument,
            // so this command behaves exactly like the base class refresh.
            return CanExecuteRefresh(null);
        }

        private void pr_RefreshCommand()
        {
            Refresh(null);
        }

        #endregion

        #region Clients
        ICommand u_ClientsCommand;
        public ICommand ClientsCommand
        {
            get
            {
                if (u_ClientsCommand == null)
                    u_ClientsCommand = new RDelegateCommand(
                        () =>
                        {
                            pr_ShowClientsCommand();
                        },
                        () => { return pr_canShowClientsCommand(); });
                return u_ClientsCommand;
            }
        }

        private Boolean pr_canShowClientsCommand()
        {
            // Any non-null selection enables it, including several rows; the multi-row filler then
            // sends the values of all of them in one entry.
            return SelectedRowsExist;
        }

        private void pr_ShowClientsCommand()
        {
            if (ShowClientListOperationParameters != null)
                OperationEngineHelper.StartBankOperation(ShowClientListOperation, ShowClientListOperationParameters);
            else
                ShowErrors(new Exception("Список параметров пуст"));
        }

        ITypicalOperation u_ShowClientListOperation;
        public ITypicalOperation ShowClientListOperation
        {
            get
            {
                if (u_ShowClientListOperation == null)
                {
                    // nMode 0 and -2 take AgreeClientsList. Every other value, -1 and 5 included,
                    // takes AgreeCorrClientList. The choice is made once, on the first read.
                    if (nMode == 0 || nMode == -2)
                        u_ShowClientListOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.AgreeClientsList);
                    else
                        u_ShowClientListOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.AgreeCorrClientList);
                }
                return u_ShowClientListOperation;
            }
        }

        /// <summary>
        /// Builds one "clientlist" entry from the N30CLID column of every selected row, joined with
        /// commas into a string. Example: rows holding 7 and 9 give "7,9". It is null when no row
        /// supplies a value.
        /// </summary>
        public RNamedNullableValueListBase ShowClientListOperationParameters
        {
            get
            {
                RNamedNullableValueListBase parameters;
                if (pr_tryFillParametersForOperationEx("clientlist=N30CLID;", ShowClientListOperation, out parameters))
                    return parameters;
                else
                    return null;
            }
        }

        #endregion

        #region Счета

        ICommand u_AgreeAccountsCommand;
        /// <summary>
        /// Представление счетов договора
        /// </summary>
        public ICommand AgreeAccountsCommand
        {
            get
            {
                if (u_AgreeAccountsCommand == null)
                    u_AgreeAccountsCommand = new RDelegateCommand(
                        () =>
                        {
                            pr_AgreeAccountsCommand();
                        },
                        () => { return pr_canAgreeAccountsCommand(); });
                return u_AgreeAccountsCommand;
            }
        }

        private Boolean pr_canAgreeAccountsCommand()
        {
            return SelectedRowsExist;
        }

        private void pr_AgreeAccountsCommand()
        {
            if (ShowAgreeAccountsOperationParameters != null)
                OperationEngineHelper.StartBankOperation(ShowAgreeAccountsOperation, ShowAgreeAccountsOperationParameters);
            else
                ShowErrors(new Exception("Список параметров пуст"));
        }

        ITypicalOperation u_ShowAgreeAccountsOperation;
        public ITypicalOperation ShowAgreeAccountsOperation
        {
            get
            {
                if (u_ShowAgreeAccountsOperation == null)
                {
                    // The same accounts operation is used for every mode; only the selection
                    // decides what is shown.
                    u_ShowAgreeAccountsOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.ShowAgreeAccounts);
                }
                return u_ShowAgreeAccountsOperation;
            }
        }

        /// <summary>
        /// Same multi-row filling as the clients list, but keyed "agreelist" and taken from
        /// N30AGID; three rows with 10, 20 and 30 give "10,20,30".
        /// </summary>
        public RNamedNullableValueListBase ShowAgreeAccountsOperationParameters
        {
            get
            {
                RNamedNullableValueListBase parameters;
                if (pr_tryFillParametersForOperationEx("agreelist=N30AGID;", ShowAgreeAccountsOperation, out parameters))
                    return parameters;
                else
                    return null;
            }
        }

        #endregion

        #region Доверенности

        ICommand u_AuthorityCommand;
        /// <summary>
        /// Представление доверенностей по договору
        /// </summary>
        public ICommand AuthorityCommand
        {
            get
            {
                if (u_AuthorityCommand == null)
                    u_AuthorityCommand = new RDelegateCommand(
                        () =>
                        {
                            pr_AuthorityCommand();
                        },
                        () => { return pr_canAuthorityCommand(); });
                return u_AuthorityCommand;
            }
        }

        private Boolean pr_canAuthorityCommand()
        {
            return SelectedRowsExist;
            
        }

        private void pr_AuthorityCommand()
        {
            if (AuthorityOperationParameters != null)
                OperationEngineHelper.StartBankOperation(AuthorityOperation, AuthorityOperationParameters);
            else
                ShowErrors(new Exception("Список параметров пуст"));
        }

        ITypicalOperation u_AuthorityOperation;
        public ITypicalOperation AuthorityOperation
        {
            get
            {
                if (u_AuthorityOperation == null)
                {
                    // Only nMode 0 takes the ordinary powers-of-attorney list. -1, -2, 5 and any
                    // other value take the correspondent list. In the clients and tariffs choices,
                    // by contrast, -2 also takes the ordinary variant.
                    if (nMode == 0)
                        u_AuthorityOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.RContractPowersOfAttorneyList);
                    else
                        u_AuthorityOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.RCorrContractPowersOfAttorneyList);

                }
                return u_AuthorityOperation;
            }
        }

        public RNamedNullableValueListBase AuthorityOperationParameters
        {
            get
            {
                RNamedNullableValueListBase parameters;
                if (pr_tryFillParametersForOperationEx("agreelist=N30AGID;", AuthorityOperation, out parameters))
                {
                    // parameters[0] is the "agreelist" entry just built. The mapping string
                    // creates only that entry, so index 0 exists once the filler has returned
                    // true. Its value is the joined text, for example "10,20" for two selected
                    // agreements.
                    object agid = parameters[0].Value.GetValue();
                    // The filter entry embeds that whole list after "ИДДоговора^ReadOnly=", giving
                    // "ИДДоговора^ReadOnly=10,20" for the example above. The next entry sends 0
                    // under "ПоказыватьФильтр"; both are added after agreelist, so the list ends
                    // with three entries.
                    parameters.Add(new RNamedNullableValue("ПараметрыФильтра", new StringWrapper("ИДДоговора^ReadOnly=" + agid.ToString())));
                    parameters.Add(new RNamedNullableValue("ПоказыватьФильтр", new NumberWrapper(0))); 
                    return parameters;
                }
                else
                    return null;
            }
        }

        #endregion

        #region Тарифы
        ICommand u_AgreeTarifsCommand;
        public ICommand AgreeTarifsCommand
        {
            get
            {
                if (u_AgreeTarifsCommand == null)
                    u_AgreeTarifsCommand = new RDelegateCommand(
                        () =>
                        {
                            pr_AgreeTarifsCommand();
                        },
                        () => { return pr_canAgreeTarifsCommand(); });
                return u_AgreeTarifsCommand;
            }
        }

        private Boolean pr_canAgreeTarifsCommand()
        {
            return SelectedRowsExist;
        }

        private void pr_AgreeTarifsCommand()
        {
            if (AgreeTarifsOperationParameters != null)
                OperationEngineHelper.StartBankOperation(AgreeTarifsOperation, AgreeTarifsOperationParameters);
            else
                ShowErrors(new Exception("Список параметров пуст"));
        }

        ITypicalOperation u_AgreeTarifsOperation;
        public ITypicalOperation AgreeTarifsOperation
        {
            get
            {
                if (u_AgreeTarifsOperation == null)
                {
                    // nMode 0 and -2 take AgreesTarifs; every other value takes CorrAgreesTarifs,
                    // fixed on the first read.
                    if (nMode == 0 || nMode == -2)
                        u_AgreeTarifsOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.AgreesTarifs);
                    else
                        u_AgreeTarifsOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.CorrAgreesTarifs);
                }
                return u_AgreeTarifsOperation;
            }
        }

        public RNamedNullableValueListBase AgreeTarifsOperationParameters
        {
            get
            {
                RNamedNullableValueListBase parameters;
                if (pr_tryFillParametersForOperationEx("agreelist=N30AGID;", AgreeTarifsOperation, out parameters))
                {
                    //код объекта "Тарифный план" для фильтра отобраения
                    parameters.Add(new RNamedNullableValue("mbst", new NumberWrapper(101))); 
                    return parameters;
                }
                else
                    return null;
            }
        }

        #endregion

        #region LongTasks

        ICommand u_LongTasksCommand;
        public ICommand LongTasksCommand
        {
            get
            {
                if (u_LongTasksCommand == null)
                    u_LongTasksCommand = new RDelegateCommand(
                        () =>
                        {
                            pr_LongTasksCommand();
                        },
                        () => { return pr_canLongTasksCommand(); });
                return u_LongTasksCommand;
            }
        }

        private Boolean pr_canLongTasksCommand()
        {
            return SelectedRowsExist;
        }

        private void pr_LongTasksCommand()
        {
            if (LongTasksOperationParameters != null)
                OperationEngineHelper.StartBankOperation(LongTasksOperation, LongTasksOperationParameters);
            else
                ShowErrors(new Exception("Список параметров пуст"));
        }

        ITypicalOperation u_LongTasksOperation;
        public ITypicalOperation LongTasksOperation
        {
            get
            {
                // The same long-tasks operation is used for every mode.
                if (u_LongTasksOperation == null)
                    u_LongTasksOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.LongTasksList); 
                return u_LongTasksOperation;
            }
        }

        public RNamedNullableValueListBase LongTasksOperationParameters
        {
            get
            {
                RNamedNullableValueListBase parameters;
                // The key before "=" becomes the parameter name that is sent, so here the N30AGID
                // values go out as "agidlist", not as "agreelist" as in the accounts and tariffs
                // commands.
                if (pr_tryFillParametersForOperationEx("agidlist=N30AGID;", LongTasksOperation, out parameters))
                    return parameters;
                else
                    return null;
            }
        }

        #endregion

        #region PortfolioOfLoans
        ICommand u_PortfolioOfLoansCommand;
        public ICommand PortfolioOfLoansCommand
        {
            get
            {
                if (u_PortfolioOfLoansCommand == null)
                    u_PortfolioOfLoansCommand = new RDelegateCommand(
                        () =>
                        {
                            pr_PortfolioOfLoansCommand();
                        },
                        () => { return pr_canPortfolioOfLoansCommand(); });
                return u_PortfolioOfLoansCommand;
            }
        }

        private Boolean pr_canPortfolioOfLoansCommand()
        {
            // Every selected row must have an N69PORT value that converts to a non-empty string.
            // The loop returns false at the first row that fails, so one row without a portfolio
            // disables the command for the whole selection.
            if (!SelectedRowsExist)
                return false;
            string subject;
            foreach (CYDALIXDataRowWrapper row in SelectedRowsWrappers)
            {
               if (!pr_getselectedRowColumnValueEx("N69PORT", row, out subject))
                   return false;
               if (String.IsNullOrEmpty(subject))
                   return false;
            }
            return true;
    }

        private void pr_PortfolioOfLoansCommand()
        {
            if (PortfolioOfLoansOperationParameters != null)
                OperationEngineHelper.StartBankOperation(PortfolioOfLoansOperation, PortfolioOfLoansOperationParameters);
            else
                ShowErrors(new Exception("Список параметров пуст"));
        }

        ITypicalOperation u_PortfolioOfLoansOperation;
        public ITypicalOperation PortfolioOfLoansOperation
        {
            get
            {
                if (u_PortfolioOfLoansOperation == null)
                {
                    // Any negative mode (-1, -2) takes the correspondent portfolio list. 0, 5 and
                    // every other non-negative value take the ordinary list. This tests the sign,
                    // not the explicit values used for clients and tariffs.
                    if (nMode < 0)
                        u_PortfolioOfLoansOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.CorAgrCreditPortfoliosList);
                    else
                        u_PortfolioOfLoansOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.CreditPortfoliosList); 
                }
                return u_PortfolioOfLoansOperation;
            }
        }

        public RNamedNullableValueListBase PortfolioOfLoansOperationParameters
        {
            get
            {
                RNamedNullableValueListBase parameters;
                // Values come from N69PORT, not N30AGID, but are still sent under the "agreelist"
                // key; the can-execute check has ensured every selected row has one.
                if (pr_tryFillParametersForOperationEx("agreelist=N69PORT;", PortfolioOfLoansOperation, out parameters))
                    return parameters;
                else
                    return null;
            }
        }
        #endregion

        #region Open Credit Requests

        ICommand u_OpenCredirRequestsCommand;
        /// <summary>
        /// Заявки на открытие кредита
        /// </summary>
        public ICommand OpenCredirRequestsCommand
        {
            get
            {
                if (u_OpenCredirRequestsCommand == null)
                    u_OpenCredirRequestsCommand = new RDelegateCommand(
                        () =>
                        {
                            pr_OpenCredirRequestsCommand();
                        },
                        () => { return pr_canOpenCredirRequestsCommand(); });
                return u_OpenCredirRequestsCommand;
            }
        }

        private Boolean pr_canOpenCredirRequestsCommand()
        {
            // Unlike most checks here, one selected row with a non-empty N30OBID is enough. The
            // loop visits every row and never returns early. Example: rows with OBID "" and "5"
            // give true; rows with only "" give false.
            if (!SelectedRowsExist)
                return false;
            Boolean b_Res = false;
            string s_OBID;
            foreach (CYDALIXDataRowWrapper row in SelectedRowsWrappers)
            {
                if (pr_getselectedRowColumnValueEx("N30OBID", row, out s_OBID) && !String.IsNullOrEmpty(s_OBID))
                    b_Res = true;
            }
            return b_Res;
        }

        private void pr_OpenCredirRequestsCommand()
        {
            if (OpenCredirRequestsOperationParameters != null)
                OperationEngineHelper.StartBankOperation(OpenCredirRequestsOperation, OpenCredirRequestsOperationParameters);
            else
                ShowErrors(new Exception("Список параметров пуст"));
        }

        ITypicalOperation u_OpenCredirRequestsOperation;
        public ITypicalOperation OpenCredirRequestsOperation
        {
            get
            {
                if (u_OpenCredirRequestsOperation == null)
                {
                    u_OpenCredirRequestsOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.OpenCreditRequestsList);
                }
                return u_OpenCredirRequestsOperation;
            }
        }

        public RNamedNullableValueListBase OpenCredirRequestsOperationParameters
        {
            get
            {
                RNamedNullableValueListBase parameters;
                // Rows whose N30OBID does not convert contribute nothing. How the remaining rows
                // are treated depends on whether the operation declares "obidlist", as traced in
                // pr_tryFillParametersForOperationEx.
                if (pr_tryFillParametersForOperationEx("obidlist=N30OBID;", OpenCredirRequestsOperation, out parameters))
                    return parameters;
                else
                    return null;
            }
        }

        #endregion

        #region Subordinate Agree

        ICommand u_SubAgreeCommand;
        /// <summary>
        /// Подчиненные договоры
        /// </summary>
        public ICommand SubAgreeCommand
        {
            get
            {
                if (u_SubAgreeCommand == null)
                    u_SubAgreeCommand = new RDelegateCommand(
                        () =>
                        {
                            pr_SubAgreeCommand();
                        },
                        () => { return pr_canSubAgreeCommand(); });
                return u_SubAgreeCommand;
            }
        }

        private Boolean pr_canSubAgreeCommand()
        {
            return true;
        }

        private void pr_SubAgreeCommand()
        {
        }

        #endregion


        #region "Список траншей по кредитной линии"

        ICommand u_CreditTranshLineListCommand;
        /// <summary>
        /// Список траншей по кредитной линии
        /// </summary>
        public ICommand CreditTranshLineListCommand
        {
            get
            {
                if (u_CreditTranshLineListCommand == null)
                    u_CreditTranshLineListCommand = new RDelegateCommand(
                        () =>
                        {
                            pr_CreditTranshLineListCommand();
                        },
                        () => { return pr_canCreditTranshLineListCommand(); });
                return u_CreditTranshLineListCommand;
            }
        }

        private Boolean pr_canCreditTranshLineListCommand()
        {
            // Every selected row's T31BACP must convert to an int equal to 12. Any other value, or
            // a value that fails to convert, disables the command. Example: rows with 12 and 14
            // give false; two rows with 12 give true.
            if (!SelectedRowsExist)
                return false;
            int n_bacp;
            foreach (CYDALIXDataRowWrapper row in SelectedRowsWrappers)
            {
                if (!pr_getselectedRowColumnValueEx("T31BACP", row, out n_bacp))
                    return false;
                if (n_bacp != 12)
                    return false;
            }
            return true;
        }

        private void pr_CreditTranshLineListCommand()
        {
            if (CreditTranshLineListOperationParameters != null)
                OperationEngineHelper.StartBankOperation(CreditTranshLineListOperation, CreditTranshLineListOperationParameters);
            else
                ShowErrors(new Exception("Список параметров пуст"));
        }

        ITypicalOperation u_CreditTranshLineListOperation;
        public ITypicalOperation CreditTranshLineListOperation
        {
            get
            {
                if (u_CreditTranshLineListOperation == null)
                {
                    // Negative modes take CorAgrCreditsByCreditLine, others CreditsByCreditLine.
                    // The same pair, chosen by the same test, also serves the provision,
                    // transh/provision, overdraft, deposit and insurance commands below; only the
                    // parameters and checks differ.
                    if (nMode < 0)
                        u_CreditTranshLineListOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.CorAgrCreditsByCreditLine);
                    else
                        u_CreditTranshLineListOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.CreditsByCreditLine);
                }
                return u_CreditTranshLineListOperation;
            }
        }

        public RNamedNullableValueListBase CreditTranshLineListOperationParameters
        {
            get
            {
                RNamedNullableValueListBase parameters;
                // The selected agreements go out as "creditlinelist", followed by a fixed
                // "bacplist" of "15". The selected rows themselves were required to carry 12.
                if (pr_tryFillParametersForOperationEx("creditlinelist=N30AGID;", CreditTranshLineListOperation, out parameters))
                {
                    parameters.Add(new RNamedNullableValue("bacplist", new StringWrapper("15")));
                    return parameters;
                }
                else
                    return null;
            }
        }       

        #endregion 

        #region "Список договоров обеспечения физ.лиц"
        ICommand u_PhysProvisionAgreeListCommand;
        /// <summary>
        /// Список договоров обеспечения физ.лиц
        /// </summary>
        public ICommand PhysProvisionAgreeListCommand
        {
            get
            {
                if (u_PhysProvisionAgreeListCommand == null)
                    u_PhysProvisionAgreeListCommand = new RDelegateCommand(
                        () =>
                        {
                            pr_PhysProvisionAgreeListCommand();
                        },
                        () => { return pr_canPhysProvisionAgreeListCommand(); });
                return u_PhysProvisionAgreeListCommand;
            }
        }

        private Boolean pr_canPhysProvisionAgreeListCommand()
        {
            // Every selected row's ISCRED must convert to an int equal to 1. The
            // juridical-provision and insurance checks apply the same rule, so those three menu
            // items are enabled together.
            if (!SelectedRowsExist)
                return false;
            int n_iscred;
            foreach (CYDALIXDataRowWrapper row in SelectedRowsWrappers)
            {
                if (!pr_getselectedRowColumnValueEx("ISCRED", row, out n_iscred))
                    return false;
                if (n_iscred != 1)
                    return false;
            }
            return true;
        }

        private void pr_PhysProvisionAgreeListCommand()
        {
            if (PhysProvisionAgreeListOperationParameters != null)
                OperationEngineHelper.StartBankOperation(PhysProvisionAgreeListOperation, PhysProvisionAgreeListOperationParameters);
            else
                ShowErrors(new Exception("Список параметров пуст"));
        }

        ITypicalOperation u_PhysProvisionAgreeListOperation;
        public ITypicalOperation PhysProvisionAgreeListOperation
        {
            get
            {
                if (u_PhysProvisionAgreeListOperation == null)
                {
                    if (nMode < 0)
                        u_PhysProvisionAgreeListOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.CorAgrCreditsByCreditLine);
                    else
                        u_PhysProvisionAgreeListOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.CreditsByCreditLine);
                }
                return u_PhysProvisionAgreeListOperation;
            }
        }

        public RNamedNullableValueListBase PhysProvisionAgreeListOperationParameters
        {
            get
            {
                RNamedNullableValueListBase parameters;
                // Sends "creditlinelist" from N30AGID followed by a fixed "bacplist" of "14".
                if (pr_tryFillParametersForOperationEx("creditlinelist=N30AGID;", PhysProvisionAgreeListOperation, out parameters))
                {
                    parameters.Add(new RNamedNullableValue("bacplist", new StringWrapper("14")));
                    return parameters;
                }
                else
                    return null;
            }
        }

        #endregion

        #region "Список договоров обеспечения юр.лиц" 
        ICommand u_JurProvisionAgreeListCommand;
        /// <summary>
        /// Список договоров обеспечения юр.лиц
        /// </summary>
        public ICommand JurProvisionAgreeListCommand
        {
            get
            {
                if (u_JurProvisionAgreeListCommand == null)
                    u_JurProvisionAgreeListCommand = new RDelegateCommand(
                        () =>
                        {
                            pr_JurProvisionAgreeListCommand();
                        },
                        () => { return pr_canJurProvisionAgreeListCommand(); });
                return u_JurProvisionAgreeListCommand;
            }
        }

        private Boolean pr_canJurProvisionAgreeListCommand()
        {
            if (!SelectedRowsExist)
                return false;
            int n_iscred;
            foreach (CYDALIXDataRowWrapper row in SelectedRowsWrappers)
            {
                if (!pr_getselectedRowColumnValueEx("ISCRED", row, out n_iscred))
                    return false;
                if (n_iscred != 1)
                    return false;
            }
            return true;
        }

        private void pr_JurProvisionAgreeListCommand()
        {
            if (JurProvisionAgreeListOperationParameters != null)
                OperationEngineHelper.StartBankOperation(JurProvisionAgreeListOperation, JurProvisionAgreeListOperationParameters);
            else
                ShowErrors(new Exception("Список параметров пуст"));
        }

        ITypicalOperation u_JurProvisionAgreeListOperation;
        public ITypicalOperation JurProvisionAgreeListOperation
        {
            get
            {
                if (u_JurProvisionAgreeListOperation == null)
                {
                    if (nMode < 0)
                        u_JurProvisionAgreeListOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.CorAgrCreditsByCreditLine);
                    else
                        u_JurProvisionAgreeListOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.CreditsByCreditLine);
                }
                return u_JurProvisionAgreeListOperation;
            }
        }

        public RNamedNullableValueListBase JurProvisionAgreeListOperationParameters
        {
            get
            {
                RNamedNullableValueListBase parameters;
                // Sends "creditlinelist" from N30AGID followed by a fixed "bacplist" of "14".
                if (pr_tryFillParametersForOperationEx("creditlinelist=N30AGID;", JurProvisionAgreeListOperation, out parameters))
                {
                    parameters.Add(new RNamedNullableValue("bacplist", new StringWrapper("14")));
                    return parameters;
                }
                else
                    return null;
            }
        }

        #endregion

        #region "Кредитный договор по Траншу/договору обеспечения"

        ICommand u_CreditAgreeForTranshOrProvisonCommand;
        /// <summary>
        /// Кредитный договор по Траншу/договору обеспечения
        /// </summary>
        public ICommand CreditAgreeForTranshOrProvisonCommand
        {
            get
            {
                if (u_CreditAgreeForTranshOrProvisonCommand == null)
                    u_CreditAgreeForTranshOrProvisonCommand = new RDelegateCommand(
                        () =>
                        {
                            pr_CreditAgreeForTranshOrProvisonCommand();
                        },
                        () => { return pr_canCreditAgreeForTranshOrProvisonCommand(); });
                return u_CreditAgreeForTranshOrProvisonCommand;
            }
        }

        private Boolean pr_canCreditAgreeForTranshOrProvisonCommand()
        {
            // Every selected row's T31BACP must be 14 or 15, the values the provision lists and
            // the transh list send as "bacplist". Example: rows with 14 and 15 pass; a row with 12
            // fails them all.
            if (!SelectedRowsExist)
                return false;
            int n_bacp;
            foreach (CYDALIXDataRowWrapper row in SelectedRowsWrappers)
            {
                if (!pr_getselectedRowColumnValueEx("T31BACP", row, out n_bacp))
                    return false;
                if (n_bacp != 14 && n_bacp != 15)
                    return false;
            }
            return true;
        }

        private void pr_CreditAgreeForTranshOrProvisonCommand()
        {
            if (CreditAgreeForTranshOrProvisonOperationParameters != null)
                OperationEngineHelper.StartBankOperation(CreditAgreeForTranshOrProvisonOperation, CreditAgreeForTranshOrProvisonOperationParameters);
            else
                ShowErrors(new Exception("Список параметров пуст"));
        }

        ITypicalOperation u_CreditAgreeForTranshOrProvisonOperation;
        public ITypicalOperation CreditAgreeForTranshOrProvisonOperation
        {
            get
            {
                if (u_CreditAgreeForTranshOrProvisonOperation == null)
                {
                    if (nMode < 0)
                        u_CreditAgreeForTranshOrProvisonOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.CorAgrCreditsByCreditLine);
                    else
                        u_CreditAgreeForTranshOrProvisonOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.CreditsByCreditLine);
                }
                return u_CreditAgreeForTranshOrProvisonOperation;
            }
        }

        public RNamedNullableValueListBase CreditAgreeForTranshOrProvisonOperationParameters
        {
            get
            {
                RNamedNullableValueListBase parameters;
                // The selected agreements are sent as "transhlist" and, unlike the lists around
                // it, no "bacplist" entry is added.
                if (pr_tryFillParametersForOperationEx("transhlist=N30AGID;", CreditAgreeForTranshOrProvisonOperation, out parameters))
                    return parameters;
                else
                    return null;
            }
        }

        #endregion

        #region "Список овердрафтных договоров по депозиту"
        ICommand u_OverdraftOnDepositAgreeListListCommand;
        /// <summary>
        /// Список овердрафтных договоров по депозиту
        /// </summary>
        public ICommand OverdraftOnDepositAgreeListListCommand
        {
            get
            {
                if (u_OverdraftOnDepositAgreeListListCommand == null)
                    u_OverdraftOnDepositAgreeListListCommand = new RDelegateCommand(
                        () =>
                        {
                            pr_OverdraftOnDepositAgreeListListCommand();
                        },
                        () => { return pr_canOverdraftOnDepositAgreeListListCommand(); });
                return u_OverdraftOnDepositAgreeListListCommand;
            }
        }

        private Boolean pr_canOverdraftOnDepositAgreeListListCommand()
        {
            // Every selected row's ISDEP must convert to an int equal to 1; one row with 0, or
            // with a value that does not convert, disables the command.
            if (!SelectedRowsExist)
                return false;
            int n_isdep;
            foreach (CYDALIXDataRowWrapper row in SelectedRowsWrappers)
            {
                if (!pr_getselectedRowColumnValueEx("ISDEP", row, out n_isdep))
                    return false;
                if (n_isdep != 1)
                    return false;
            }
            return true;
        }

        private void pr_OverdraftOnDepositAgreeListListCommand()
        {
            if (OverdraftOnDepositAgreeListOperationParameters != null)
                OperationEngineHelper.StartBankOperation(OverdraftOnDepositAgreeListOperation, OverdraftOnDepositAgreeListOperationParameters);
            else
                ShowErrors(new Exception("Список параметров пуст"));
        }

        ITypicalOperation u_OverdraftOnDepositAgreeListOperation;
        public ITypicalOperation OverdraftOnDepositAgreeListOperation
        {
            get
            {
                if (u_OverdraftOnDepositAgreeListOperation == null)
                {
                    if (nMode < 0)
                        u_OverdraftOnDepositAgreeListOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.CorAgrCreditsByCreditLine);
                    else
                        u_OverdraftOnDepositAgreeListOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.CreditsByCreditLine);
                }
                return u_OverdraftOnDepositAgreeListOperation;
            }
        }

        public RNamedNullableValueListBase OverdraftOnDepositAgreeListOperationParameters
        {
            get
            {
                RNamedNullableValueListBase parameters;
                if (pr_tryFillParametersForOperationEx("creditlinelist=N30AGID;", OverdraftOnDepositAgreeListOperation, out parameters))
                {
                    // "bacplist" is "18,19", the same pair of T31BACP values the
                    // deposit-for-overdraft check accepts.
                    parameters.Add(new RNamedNullableValue("bacplist", new StringWrapper("18,19")));
                    return parameters;
                }
                else
                    return null;
            }
        }
        #endregion

        #region "Депозитный договор по договору овердрафта"

        ICommand u_DepositAgreeForOverdraftAgreeCommand;
        /// <summary>
        /// Депозитный договор по договору овердрафта
        /// </summary>
        public ICommand DepositAgreeForOverdraftAgreeCommand
        {
            get
            {
                if (u_DepositAgreeForOverdraftAgreeCommand == null)
                    u_DepositAgreeForOverdraftAgreeCommand = new RDelegateCommand(
                        () =>
                        {
                            pr_DepositAgreeForOverdraftAgreeCommand();
                        },
                        () => { return pr_canDepositAgreeForOverdraftAgreeCommand(); });
                return u_DepositAgreeForOverdraftAgreeCommand;
            }
        }

        private Boolean pr_canDepositAgreeForOverdraftAgreeCommand()
        {
            // Every selected row's T31BACP must be 18 or 19; the mirror of the overdraft list,
            // which sends those two values.
            if (!SelectedRowsExist)
                return false;
            int n_bacp;
            foreach (CYDALIXDataRowWrapper row in SelectedRowsWrappers)
            {
                if (!pr_getselectedRowColumnValueEx("T31BACP", row, out n_bacp))
                    return false;
                if (n_bacp != 18 && n_bacp != 19)
                    return false;
            }
            return true;
        }

        private void pr_DepositAgreeForOverdraftAgreeCommand()
        {
            if (DepositAgreeForOverdraftAgreeOperationParameters != null)
                OperationEngineHelper.StartBankOperation(DepositAgreeForOverdraftAgreeOperation, DepositAgreeForOverdraftAgreeOperationParameters);
            else
                ShowErrors(new Exception("Список параметров пуст"));
        }

        ITypicalOperation u_DepositAgreeForOverdraftAgreeOperation;
        public ITypicalOperation DepositAgreeForOverdraftAgreeOperation
        {
            get
            {
                if (u_DepositAgreeForOverdraftAgreeOperation == null)
                {
                    if (nMode < 0)
                        u_DepositAgreeForOverdraftAgreeOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.CorAgrCreditsByCreditLine);
                    else
                        u_DepositAgreeForOverdraftAgreeOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.CreditsByCreditLine);
                }
                return u_DepositAgreeForOverdraftAgreeOperation;
            }
        }

        public RNamedNullableValueListBase DepositAgreeForOverdraftAgreeOperationParameters
        {
            get
            {
                RNamedNullableValueListBase parameters;
                // Sent as "transhlist", with a fixed "bacplist" of "16,17" added after it.
                if (pr_tryFillParametersForOperationEx("transhlist=N30AGID;", DepositAgreeForOverdraftAgreeOperation, out parameters))
                {
                    parameters.Add(new RNamedNullableValue("bacplist", new StringWrapper("16,17")));
                    return parameters;
                }
                else
                    return null;
            }
        }

        #endregion

        #region "Список договоров страхования"

        ICommand u_EnshuarenceAgreeListCommand;
        /// <summary>
        /// Список договоров страхования
        /// </summary>
        public ICommand EnshuarenceAgreeListCommand
        {
            get
            {
                if (u_EnshuarenceAgreeListCommand == null)
                    u_EnshuarenceAgreeListCommand = new RDelegateCommand(
                        () =>
                        {
                            pr_EnshuarenceAgreeListCommand();
                        },
                        () => { return pr_canEnshuarenceAgreeListCommand(); });
                return u_EnshuarenceAgreeListCommand;
            }
        }

        private Boolean pr_canEnshuarenceAgreeListCommand()
        {
            // Same ISCRED rule as the provision lists: every selected row must convert to an int
            // equal to 1.
            if (!SelectedRowsExist)
                return false;
            int n_iscred;
            foreach (CYDALIXDataRowWrapper row in SelectedRowsWrappers)
            {
                if (!pr_getselectedRowColumnValueEx("ISCRED", row, out n_iscred))
                    return false;
                if (n_iscred != 1)
                    return false;
            }
            return true;
        }

        private void pr_EnshuarenceAgreeListCommand()
        {
            if (EnshuarenceAgreeListOperationParameters != null)
                OperationEngineHelper.StartBankOperation(EnshuarenceAgreeListOperation, EnshuarenceAgreeListOperationParameters);
            else
                ShowErrors(new Exception("Список параметров пуст"));
        }

        ITypicalOperation u_EnshuarenceAgreeListOperation;
        public ITypicalOperation EnshuarenceAgreeListOperation
        {
            get
            {
                if (u_EnshuarenceAgreeListOperation == null)
                {
                    if (nMode < 0)
                        u_EnshuarenceAgreeListOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.CorAgrCreditsByCreditLine);
                    else
                        u_EnshuarenceAgreeListOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.CreditsByCreditLine);
                }
                return u_EnshuarenceAgreeListOperation;
            }
        }

        public RNamedNullableValueListBase EnshuarenceAgreeListOperationParameters
        {
            get
            {
                RNamedNullableValueListBase parameters;
                // Sends "creditlinelist" from N30AGID followed by a fixed "bacplist" of "24".
                if (pr_tryFillParametersForOperationEx("creditlinelist=N30AGID;", EnshuarenceAgreeListOperation, out parameters))
                {
                    parameters.Add(new RNamedNullableValue("bacplist", new StringWrapper("24")));
                    return parameters;
                }
                else
                    return null;
            }
        }
        #endregion 

        #region Операционый документ CydalixOperationDocsForAgreeList2
        ICommand u_OperationDocsCommand;
        /// <summary>
        /// Представление операционных документов по договору
        /// </summary>
        public ICommand OperationDocsCommand
        {
            get
            {
                if (u_OperationDocsCommand == null)
                    u_OperationDocsCommand = new RDelegateCommand(
                        () =>
                        {
                            pr_OperationDocsCommand();
                        },
                        () => { return pr_canOperationDocsCommand(); });
                return u_OperationDocsCommand;
            }
        }

        private Boolean pr_canOperationDocsCommand()
        {
            return SelectedRowsExist;
        }

        /// <summary>
        /// Runs the report CydalixOperationDocsForAgreeList2 for the selected agreements.
        /// </summary>
        private void pr_OperationDocsCommand()
        {
            // Builds the list here instead of through the fillers. Each row's N30AGID is converted
            // to decimal and appended, with a comma before every value but the first. Rows that
            // fail conversion are skipped. Example: rows with 10 and 30 give "10,30", and the
            // report gets "agidlist=10,30".
            string agreeList = string.Empty;
            foreach (CYDALIXDataRowWrapper row in SelectedRowsWrappers)
            {
                decimal agid;
                if (pr_getselectedRowColumnValueEx("N30AGID", row, out agid))
                    agreeList += (agreeList.Length == 0 ? "" : ",") + agid.ToString();
            }
            // The error is shown only when no row supplied a value; otherwise a single report run
            // covers every selected agreement.
            if (agreeList.Length == 0)
                ShowErrors(new Exception("Список параметров пуст"));
            else
                RReportTransitionService.RunReportOperation("CydalixOperationDocsForAgreeList2", "agidlist=" + agreeList, false, "Операционные документы по договору");
        }

        #endregion

        #region Картследние опердни
        ICommand u_CardOperationsCommand;
        public ICommand CardOperationsCommand
        {
            get
            {
                if (u_CardOperationsCommand == null)
                    u_CardOperationsCommand = new RDelegateCommand(
                        () =>
                        {
                            pr_CardOperationsCommand();
                        },
                        () => { return pr_canCardOperationsCommand(); });
                return u_CardOperationsCommand;
            }
        }

        private Boolean pr_canCardOperationsCommand()
        {
            return SelectedRowsExist;
        }

        private void pr_CardOperationsCommand()
        {
            if (CardOperationsOperationParameters != null)
                OperationEngineHelper.StartBankOperation(CardOperationsOperation, CardOperationsOperationParameters);
            else
                ShowErrors(new Exception("Список параметров пуст"));
        }

        ITypicalOperation u_CardOperationsOperation;
        public ITypicalOperation CardOperationsOperation
        {
            get
            {
                if (u_CardOperationsOperation == null)
                    u_CardOperationsOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.CardLastOperDays); 
                return u_CardOperationsOperation;
            }
        }

        public RNamedNullableValueListBase CardOperationsOperationParameters
        {
            get
            {
                RNamedNullableValueListBase parameters;
                if (pr_tryFillParametersForOperationEx("agidlist=N30AGID;", CardOperationsOperation, out parameters))
                    return parameters;
                else
                    return null;
            }
        }

        #endregion

        #region ListOperationDocs
        ICommand u_OperationDocumentsForServiceClientsCommand;
        /// <summary>
        /// ОД обслуживания клиентов
        /// </summary>
        public ICommand OperationDocumentsForServiceClientsCommand
        {
            get
            {
                if (u_OperationDocumentsForServiceClientsCommand == null)
                    u_OperationDocumentsForServiceClientsCommand = new RDelegateCommand(
                        () =>
                        {
                            pr_OperationDocumentsForServiceClientsCommand();
                        },
                        () => { return pr_canOperationDocumentsForServiceClientsCommand(); });
                return u_OperationDocumentsForServiceClientsCommand;
            }
        }

        private Boolean pr_canOperationDocumentsForServiceClientsCommand()
        {
            return SelectedRowsExist;
        }

        private void pr_OperationDocumentsForServiceClientsCommand()
        {
            if (OperationDocumentsForServiceClientsOperationParameters != null)
                OperationEngineHelper.StartBankOperation(OperationDocumentsForServiceClientsOperation, OperationDocumentsForServiceClientsOperationParameters);
            else
                ShowErrors(new Exception("Список параметров пуст"));
        }

        ITypicalOperation u_OperationDocumentsForServiceClientsOperation;
        public ITypicalOperation OperationDocumentsForServiceClientsOperation
        {
            get
            {
                if (u_OperationDocumentsForServiceClientsOperation == null)
                    u_OperationDocumentsForServiceClientsOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.DoperoflistForServClient);
                return u_OperationDocumentsForServiceClientsOperation;
            }
        }

        public RNamedNullableValueListBase OperationDocumentsForServiceClientsOperationParameters
        {
            get
            {
                RNamedNullableValueListBase parameters;
                // Sends the N30AGID values under the key "dcidlist".
                if (pr_tryFillParametersForOperationEx("dcidlist=N30AGID;", OperationDocumentsForServiceClientsOperation, out parameters))
                    return parameters;
                else
                    return null;
            }
        }

        #endregion

        #region ListPaymentDocs

        ICommand u_OutPaymentDocumentsCommand;
        /// <summary>
        /// Исходящие ПД
        /// </summary>
        public ICommand OutPaymentDocumentsCommand
        {
            get
            {
                if (u_OutPaymentDocumentsCommand == null)
                    u_OutPaymentDocumentsCommand = new RDelegateCommand(
                        () =>
                        {
                            pr_OutPaymentDocumentsCommand();
                        },
                        () => { return pr_canOutPaymentDocumentsCommand(); });
                return u_OutPaymentDocumentsCommand;
            }
        }

        private Boolean pr_canOutPaymentDocumentsCommand()
        {
            return SelectedRowsExist;
        }

        private void pr_OutPaymentDocumentsCommand()
        {
            if (OutPaymentDocumentsOperationParameters != null)
                OperationEngineHelper.StartBankOperation(OutPaymentDocumentsOperation, OutPaymentDocumentsOperationParameters);
            else
                ShowErrors(new Exception("Список параметров пуст"));
        }

        ITypicalOperation u_OutPaymentDocumentsOperation;
        public ITypicalOperation OutPaymentDocumentsOperation
        {
            get
            {
                if (u_OutPaymentDocumentsOperation == null)
                    u_OutPaymentDocumentsOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.DocumentsList);
                return u_OutPaymentDocumentsOperation;
            }
        }

        public RNamedNullableValueListBase OutPaymentDocumentsOperationParameters
        {
            get
            {
                RNamedNullableValueListBase parameters;
                // Sends the N30AGID values under the key "dcidlist".
                if (pr_tryFillParametersForOperationEx("dcidlist=N30AGID;", OutPaymentDocumentsOperation, out parameters))
                    return parameters;
                else
                    return null;
            }
        }

        ICommand u_InPaymentDocumentsCommand;
        /// <summary>
        /// Входящие ПД
        /// </summary>
        public ICommand InPaymentDocumentsCommand
        {
            get
            {
                if (u_InPaymentDocumentsCommand == null)
                    u_InPaymentDocumentsCommand = new RDelegateCommand(
                        () =>
                        {
                            pr_InPaymentDocumentsCommand();
                        },
                        () => { return pr_canInPaymentDocumentsCommand(); });
                return u_InPaymentDocumentsCommand;
            }
        }

        private Boolean pr_canInPaymentDocumentsCommand()
        {
            return SelectedRowsExist;
        }

        private void pr_InPaymentDocumentsCommand()
        {
            if (InPaymentDocumentsOperationParameters != null)
                OperationEngineHelper.StartBankOperation(InPaymentDocumentsOperation, InPaymentDocumentsOperationParameters);
            else
                ShowErrors(new Exception("Список параметров пуст"));
        }

        ITypicalOperation u_InPaymentDocumentsOperation;
        public ITypicalOperation InPaymentDocumentsOperation
        {
            get
            {
                // Uses the same DocumentsList operation as outgoing documents, cached in its own
                // field. Only the key in InPaymentDocumentsOperationParameters differs: "sdidlist"
                // here against "dcidlist" there.
                if (u_InPaymentDocumentsOperation == null)
                    u_InPaymentDocumentsOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.DocumentsList);
                return u_InPaymentDocumentsOperation;
            }
        }

        public RNamedNullableValueListBase InPaymentDocumentsOperationParameters
        {
            get
            {
                RNamedNullableValueListBase parameters;
                if (pr_tryFillParametersForOperationEx("sdidlist=N30AGID;", InPaymentDocumentsOperation, out parameters))
                    return parameters;
                else
                    return null;
            }
        }

        #endregion

        #region MenuItems
        ICommand u_PercentCalculationCommand;
        /// <summary>
        /// Начисление процентов
        /// </summary>
        public ICommand PercentCalculationCommand
        {
            get
            {
                if (u_PercentCalculationCommand == null)
                    u_PercentCalculationCommand = new RDelegateCommand(
                        () =>
                        {
                            pr_PercentCalculationCommand();
                        },
                        () => { return pr_canPercentCalculationCommand(); });
                return u_PercentCalculationCommand;
            }
        }

        private Boolean pr_canPercentCalculationCommand()
        {
            return SelectedRowsExist;
        }

        private void pr_PercentCalculationCommand()
        {
            if (PercentCalculationOperationParameters != null)
                OperationEngineHelper.StartBankOperation(PercentCalculationOperation, PercentCalculationOperationParameters);
            else
                ShowErrors(new Exception("Список параметров пуст"));
        }

        ITypicalOperation u_PercentCalculationOperation;
        public ITypicalOperation PercentCalculationOperation
        {
            get
            {
                if (u_PercentCalculationOperation == null)
                    u_PercentCalculationOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.ShowPercentCalculations);
                return u_PercentCalculationOperation;
            }
        }

        public RNamedNullableValueListBase PercentCalculationOperationParameters
        {
            get
            {
                RNamedNullableValueListBase parameters;
                // Sends the N30AGID values under the key "dcidlist".
                if (pr_tryFillParametersForOperationEx("dcidlist=N30AGID;", PercentCalculationOperation, out parameters))
                    return parameters;
                else
                    return null;
            }
        }

        ICommand u_AccountsTarifsCommandCommand;
        /// <summary>
        /// Показать тарифы по договорам
        /// </summary>
        public ICommand AccountsTarifsCommandCommand
        {
            get
            {
                if (u_AccountsTarifsCommandCommand == null)
                    u_AccountsTarifsCommandCommand = new RDelegateCommand(
                        () =>
                        {
                            pr_AccountsTarifsCommandCommand();
                        },
                        () => { return pr_canAccountsTarifsCommandCommand(); });
                return u_AccountsTarifsCommandCommand;
            }
        }

        private Boolean pr_canAccountsTarifsCommandCommand()
        {
            return SelectedRowsExist;
        }

        private void pr_AccountsTarifsCommandCommand()
        {
            if (AccountsTarifsCommandOperationParameters != null)
                OperationEngineHelper.StartBankOperation(AccountsTarifsCommandOperation, AccountsTarifsCommandOperationParameters);
            else
                ShowErrors(new Exception("Список параметров пуст"));
        }

        ITypicalOperation u_AccountsTarifsCommandOperation;
        public ITypicalOperation AccountsTarifsCommandOperation
        {
            get
            {
                if (u_AccountsTarifsCommandOperation == null)
                    u_AccountsTarifsCommandOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.AgreeCTarfsRCGroupByAgree);
                return u_AccountsTarifsCommandOperation;
            }
        }

        public RNamedNullableValueListBase AccountsTarifsCommandOperationParameters
        {
            get
            {
                RNamedNullableValueListBase parameters;
                // Sends the N30AGID values under the key "dcidlist".
                if (pr_tryFillParametersForOperationEx("dcidlist=N30AGID;", AccountsTarifsCommandOperation, out parameters))
                    return parameters;
                else
                    return null;
            }
        }

        #endregion

        #region SetExcludeForSelectedRows

        ICommand u_SetExcludeForSelectedRowsCommand;

        public ICommand SetExcludeForSelectedRowsCommand
        {
            get
            {
                if (u_SetExcludeForSelectedRowsCommand == null)
                    u_SetExcludeForSelectedRowsCommand = new RDelegateCommand(
                        () =>
                        {
                            pr_SetExcludeForSelectedRowsCommand();
                        },
                        () => { return pr_canSetExcludeForSelectedRowsCommand(); });
                return u_SetExcludeForSelectedRowsCommand;
            }
        }

        private bool pr_canSetExcludeForSelectedRowsCommand()
        {
            // Only in mode 5, and only with a selection; the same rule enables the matching unset
            // command.
            return (nMode == 5) && SelectedRowsExist;
        }

        private void pr_SetExcludeForSelectedRowsCommand()
        {
            // Writes straight into each selected row's data. Nothing is saved here;
            // pr_ContinueCommandCommandCommand reads the flag back when it runs.
            foreach (CYDALIXDataRowWrapper row in SelectedRowsWrappers)
            {
                // ISSELECTED is set to 0 here and 1 below; pr_ContinueCommandCommandCommand
                // marks only documents of rows with ISSELECTED = 1, matched by SEID.
                pr_setColumnValueForRow(row, "ISSELECTED", 0);
            }
        }

        #endregion

        #region UnsetExcludeForSelectedRows

        ICommand u_UnSetExcludeForSelectedRowsCommand;
        public ICommand UnSetExcludeForSelectedRowsCommand
        {
            get
            {
                if (u_UnSetExcludeForSelectedRowsCommand == null)
                    u_UnSetExcludeForSelectedRowsCommand = new RDelegateCommand(
                        () =>
                        {
                            pr_UnSetExcludeForSelectedRowsCommand();
                        },
                        () => { return pr_canUnSetExcludeForSelectedRowsCommand(); });
                return u_UnSetExcludeForSelectedRowsCommand;
            }
        }

        private bool pr_canUnSetExcludeForSelectedRowsCommand()
        {
            return (nMode == 5) && SelectedRowsExist;
        }

        private void pr_UnSetExcludeForSelectedRowsCommand()
        {
            foreach (CYDALIXDataRowWrapper row in SelectedRowsWrappers)
            {
                // Setting 1 makes the row count again when pr_ContinueCommandCommandCommand looks
                // for rows whose documents get marked.
                pr_setColumnValueForRow(row, "ISSELECTED", 1);
            }
        }

        #endregion

        protected override bool CanDefaultTransitionExecute(object param)
        {
            // Outside select-object mode the default transition follows the Show rule: one
            // selected row and a context menu mode other than TblSelAgreeMode. In select-object
            // mode the base class decides alone.
            if (!SelectObjectMode) // режим "Выбор объекта" не задан
                return pr_canShowCommand();
            else
                return base.CanDefaultTransitionExecute(param);
        }

        protected override void DefaultTransitionExecute(object param)
        {
            // The base transition runs in both modes. Outside select-object mode the agreement
            // operation is started first and the base behaviour follows it.
            if (!SelectObjectMode) // режим "Выбор объекта" не задан
                pr_showCommand();
            base.DefaultTransitionExecute(param);
        }

        #region Loading

        ICommand u_ContinueCommandCommand;
        /// <summary>
        /// Перенести выделенное в основную таблицу
        /// </summary>
        public ICommand ContinueCommandCommand
        {
            get
            {
                if (u_ContinueCommandCommand == null)
                    u_ContinueCommandCommand = new RDelegateCommand(
                        () =>
                        {
                            pr_ContinueCommandCommandCommand();
                        },
                        () => { return pr_canContinueCommandCommandCommand(); });
                return u_ContinueCommandCommand;
            }
        }

        private bool pr_canContinueCommandCommandCommand()
        {
            // Depends only on mode 5, not on the selection, because it works on every row of the
            // collection.
            return (nMode == 5);
        }

        public void pr_ContinueCommandCommandCommand()
        {
            try
            {
                decimal n_SEID;
                decimal n_ISSELECTED;
                // Goes through the whole SqlCollection, not SelectedItems, so unselected rows with
                // ISSELECTED = 1 count as well. The foreach casts each item to
                // CYDALIXDataRowWrapper; an item of another type raises InvalidCastException,
                // which the outer catch shows.
                foreach (CYDALIXDataRowWrapper row in SqlCollection)
                {
                    // Rows whose SEID or ISSELECTED does not convert to decimal are skipped.
                    // Example: SEID 501 with ISSELECTED 1 qualifies; ISSELECTED 0 does not,
                    // whatever its SEID.
                    if (pr_getselectedRowColumnValueEx("SEID", row, out n_SEID) && pr_getselectedRowColumnValueEx("ISSELECTED", row, out n_ISSELECTED) && n_ISSELECTED == 1)
                    {
                        foreach (IOperationDocument operationDoc in ScriptState.OperationDocuments)
                        {
                            // Each document is cast to IDraftOperationDocument. The first whose
                            // SourceDocumentID equals the row's SEID gets "!MARKING!" = 1 and the
                            // search stops, so when two documents share an SEID only the first is
                            // marked.
                            if (((IDraftOperationDocument)operationDoc).SourceDocumentID == n_SEID)
                            {
                                ((IDraftOperationDocument)operationDoc).Parameters.Add(new RNamedNullableValue("!MARKING!", new NumberWrapper(1)));
                                break;
                            }
                        }
                    }
                }
                // Saving runs whenever any document exists, marked or not, and every document in
                // ScriptState.OperationDocuments is saved, not only the marked ones.
                if (ScriptState.OperationDocuments.Count > 0)
                {
                    // сохранение по транзакции группы ОД
                    using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        try
                        {
                            // A single provider and transaction cover all the saves, so the
                            // documents are committed or rolled back together.
                            provider.BeginTransaction(ScriptState);
                            foreach (IOperationDocument opDoc in ScriptState.OperationDocuments)
                            {
                                ((QUARATOR.BankOperation.ROperationDocument)opDoc).Save(provider);
                            }
                            provider.Commit();
                        }
                        catch (RGeneralException ex)
                        {
                            // On failure the transaction is rolled back, and the exception then
                            // leaves the using block, which disposes the provider. It reaches the
                            // outer catch, so OnOkCommand is not called.
                            provider.Rollback();
                            throw ex;
                        }
                        catch (Exception ex)
                        {
                            provider.Rollback();
                            throw ex;
                        }
                    }
                }                

                // Reached only when marking and saving succeeded, or when there were no documents
                // to save.
                base.OnOkCommand();
            }
            catch (RGeneralException e)
            {
                // The error is shown to the user and not rethrown; OnOkCommand is not called on
                // this path.
                ShowErrors(e);
            }
            catch (Exception e)
            {
                ShowErrors(e);
            }
        }           

        #endregion

        #region Контекстное меню

        /// <summary>
        /// Builds a new menu on every call. The mode picks this view's own items: 0, -1 and -2 get
        /// the full agreement menu, 5 gets the selection menu with the exclude items, and any other
        /// value gets only "Показать". Business-object, report and constructor transitions follow.
        /// Each group is preceded by a separator and added only when non-empty.
        /// </summary>
        protected override ObservableCollection<Object> VirtGetContextMenuItems()
        {
            ObservableCollection<Object> menuItems = new ObservableCollection<Object>();
            ObservableCollection<IViewModelMenuItem> currentContextMenu = null;

            if (!b_formContextMenu)
                return menuItems;

                if (nMode == 0 || nMode == -1 || nMode == -2)
                    currentContextMenu = pr_GetContextMenuTblAgree();
                else if (nMode == 5)
                    currentContextMenu = pr_GetContextMenuTblAgreeSel();
                else
                    currentContextMenu = pr_GetContextMenuTblAgreeMini();

                foreach (IViewModelMenuItem menuItem in currentContextMenu)
                {
                    menuItems.Add(menuItem);
                }

                // Переходы бизнес-объекта
                ObservableCollection<IViewModelMenuItem> items = GetBusinessObjectTransitionsContextMenuItems();
                if (items != null && items.Count > 0)
                {
                    // Разделитель
                    menuItems.Add(RViewModelSeparator.Empty);
                    foreach (IViewModelMenuItem item in items)
                        menuItems.Add(item);
                }
                // Переходы отчетов
                ObservableCollection<IViewModelMenuItem> reportItems = GetReportTransitionsContextMenuItems();
                if (reportItems != null && reportItems.Count > 0)
                {
                    // Разделитель
                    menuItems.Add(RViewModelSeparator.Empty);
                    foreach (IViewModelMenuItem item in reportItems)
                        menuItems.Add(item);
                }
                // Переходы конструкторов
                ObservableCollection<IViewModelMenuItem> constructorItems = GetConstructorContextMenuItems();
                if (constructorItems != null && constructorItems.Count > 0)
                {
                    // Разделитель
                    menuItems.Add(RViewModelSeparator.Empty);
                    foreach (IViewModelMenuItem item in constructorItems)
                        menuItems.Add(item);
                }
                return menuItems;
        }

        private ObservableCollection<IViewModelMenuItem> pr_GetContextMenuTblAgree()
        {
            // The top level holds eight command items, a separator, the "Подчиненные договоры"
            // submenu with seven children, a separator, and the "Операционные документы" submenu
            // with six children. Each item's availability follows its command's can-execute check.
            ObservableCollection<IViewModelMenuItem> menuItems = null;
            menuItems = new ObservableCollection<IViewModelMenuItem>();

            RViewModelMenuItem miShow = new RViewModelMenuItem();
            miShow.Header = "Показать";
            miShow.ItemCommand = ShowCommand;
            menuItems.Add(miShow);

            RViewModelMenuItem miClient = new RViewModelMenuItem();
            miClient.Header = "Клиенты";
            miClient.ItemCommand = ClientsCommand;
            menuItems.Add(miClient);

            RViewModelMenuItem miAgreeAccounts = new RViewModelMenuItem();
            miAgreeAccounts.Header = "Счета по договорам";
            miAgreeAccounts.ItemCommand = AgreeAccountsCommand;
            menuItems.Add(miAgreeAccounts);

            RViewModelMenuItem miPowers = new RViewModelMenuItem();
            miPowers.Header = "Доверенности";
            miPowers.ItemCommand = AuthorityCommand;
            menuItems.Add(miPowers);

            RViewModelMenuItem miTarifsOnAgree = new RViewModelMenuItem();
            miTarifsOnAgree.Header = "Тарифы по договорам";
            miTarifsOnAgree.ItemCommand = AgreeTarifsCommand;
            menuItems.Add(miTarifsOnAgree);

            RViewModelMenuItem miTasks = new RViewModelMenuItem();
            miTasks.Header = "Длительные поручения";
            miTasks.ItemCommand = LongTasksCommand;
            menuItems.Add(miTasks);

            RViewModelMenuItem miLoans = new RViewModelMenuItem();
            miLoans.Header = "Портфели однородных ссуд";
            miLoans.ItemCommand = PortfolioOfLoansCommand;
            menuItems.Add(miLoans);

            RViewModelMenuItem miCredit = new RViewModelMenuItem();
            miCredit.Header = "Заявки на открытие кредита";
            miCredit.ItemCommand = OpenCredirRequestsCommand;
            menuItems.Add(miCredit);

            menuItems.Add(RViewModelSeparator.Empty);

            RViewModelMenuItem miSubAgree = new RViewModelMenuItem();
            // This parent gets a header and child items but no ItemCommand of its own.
            miSubAgree.Header = "Подчиненные договоры";

            // Список траншей по кредитной линии
            RViewModelMenuItem miTranshLine = new RViewModelMenuItem();
            miTranshLine.Header = "Список траншей по кредитной линии";
            miTranshLine.ItemCommand = CreditTranshLineListCommand;
            miSubAgree.ChildrenItems.Add(miTranshLine);

            // Список договоров обеспечения физ.лиц
            RViewModelMenuItem miPhysProvision = new RViewModelMenuItem();
            miPhysProvision.Header = "Список договоров обеспечения физ.лиц";
            miPhysProvision.ItemCommand = PhysProvisionAgreeListCommand;
            miSubAgree.ChildrenItems.Add(miPhysProvision);

            // Список договоров обеспечения юр.лиц 
            RViewModelMenuItem miJurProvision = new RViewModelMenuItem();
            miJurProvision.Header = "Список договоров обеспечения юр.лиц";
            miJurProvision.ItemCommand = JurProvisionAgreeListCommand;
            miSubAgree.ChildrenItems.Add(miJurProvision);

            // Кредитный договор по Траншу/договору обеспечения
            RViewModelMenuItem miCreditTranshProvision = new RViewModelMenuItem();
            miCreditTranshProvision.Header = "Кредитный договор по Траншу/договору обеспечения";
            miCreditTranshProvision.ItemCommand = CreditAgreeForTranshOrProvisonCommand;
            miSubAgree.ChildrenItems.Add(miCreditTranshProvision);


            // Список овердрафтных договоров по депозиту
            RViewModelMenuItem miOverdraftDepositAgree = new RViewModelMenuItem();
            miOverdraftDepositAgree.Header = "Список овердрафтных договоров по депозиту";
            miOverdraftDepositAgree.ItemCommand = OverdraftOnDepositAgreeListListCommand;
            miSubAgree.ChildrenItems.Add(miOverdraftDepositAgree);

            // Депозитный договор по договору овердрафта
            RViewModelMenuItem miDepositOverdraftAgree = new RViewModelMenuItem();
            miDepositOverdraftAgree.Header = "Депозитный договор по договору овердрафта";
            miDepositOverdraftAgree.ItemCommand = DepositAgreeForOverdraftAgreeCommand;
            miSubAgree.ChildrenItems.Add(miDepositOverdraftAgree);

            // Список договоров страхования
            RViewModelMenuItem miInsurAgreeList = new RViewModelMenuItem();
            miInsurAgreeList.Header = "Список договоров страхования";
            miInsurAgreeList.ItemCommand = EnshuarenceAgreeListCommand;
            miSubAgree.ChildrenItems.Add(miInsurAgreeList);

            menuItems.Add(miSubAgree);

            menuItems.Add(RViewModelSeparator.Empty);

            RViewModelMenuItem miOperDocs = new RViewModelMenuItem();
            // Like the submenu above, this parent gets a header and child items but no
            // ItemCommand.
            miOperDocs.Header = "Операционные документы";

            // Операции по картам
            RViewModelMenuItem miCard = new RViewModelMenuItem();
            miCard.Header = "Операции по картам";
            miCard.ItemCommand = CardOperationsCommand;
            miOperDocs.ChildrenItems.Add(miCard);

            // Операционные документы по обслуживанию клиентов
            RViewModelMenuItem miListDocs = new RViewModelMenuItem();
            miListDocs.Header = "Операционные документы по обслуживанию клиентов";
            miListDocs.ItemCommand = OperationDocumentsForServiceClientsCommand;
            miOperDocs.ChildrenItems.Add(miListDocs);

            // Исходящие платежные документы
            RViewModelMenuItem miOutAll = new RViewModelMenuItem();
            miOutAll.Header = "Исходящие платежные документы";
            miOutAll.ItemCommand = OutPaymentDocumentsCommand;
            miOperDocs.ChildrenItems.Add(miOutAll);

            // Входящие платежные документы
            RViewModelMenuItem miInAll = new RViewModelMenuItem();
            miInAll.Header = "Входящие платежные документы";
            miInAll.ItemCommand = InPaymentDocumentsCommand;
            miOperDocs.ChildrenItems.Add(miInAll);

            RViewModelMenuItem miProcent = new RViewModelMenuItem();
            miProcent.Header = "Начисление процентов";
            miProcent.ItemCommand = PercentCalculationCommand;
            miOperDocs.ChildrenItems.Add(miProcent);

            RViewModelMenuItem miTarif = new RViewModelMenuItem();
            miTarif.Header = "Тарифы по счетам";
            miTarif.ItemCommand = AccountsTarifsCommandCommand;
            miOperDocs.ChildrenItems.Add(miTarif);

            menuItems.Add(miOperDocs);

            return menuItems;
        }

        private ObservableCollection<IViewModelMenuItem> pr_GetContextMenuTblAgreeMini()
        {
            // Show is the only item; in TblSelAgreeMode its command is never enabled.
            ObservableCollection<IViewModelMenuItem> menuItems = null;
            menuItems = new ObservableCollection<IViewModelMenuItem>();

            RViewModelMenuItem miShow = new RViewModelMenuItem();
            miShow.Header = "Показать";
            miShow.ItemCommand = ShowCommand;
            menuItems.Add(miShow);

            return menuItems;
        }

        private ObservableCollection<IViewModelMenuItem> pr_GetContextMenuTblAgreeSel()
        {
            // Mode 5 menu: the first six commands of the full menu, then the set and unset exclude
            // items, with no submenus.
            ObservableCollection<IViewModelMenuItem> menuItems = null;
            menuItems = new ObservableCollection<IViewModelMenuItem>();

            RViewModelMenuItem miShow = new RViewModelMenuItem();
            miShow.Header = "Показать";
            miShow.ItemCommand = ShowCommand;
            menuItems.Add(miShow);

            RViewModelMenuItem miClient = new RViewModelMenuItem();
            miClient.Header = "Клиенты";
            miClient.ItemCommand = ClientsCommand;
            menuItems.Add(miClient);

            RViewModelMenuItem miAgreeAccounts = new RViewModelMenuItem();
            miAgreeAccounts.Header = "Счета по договорам";
            miAgreeAccounts.ItemCommand = AgreeAccountsCommand;
            menuItems.Add(miAgreeAccounts);

            RViewModelMenuItem miPowers = new RViewModelMenuItem();
            miPowers.Header = "Доверенности";
            miPowers.ItemCommand = AuthorityCommand;
            menuItems.Add(miPowers);

            RViewModelMenuItem miTarifsOnAgree = new RViewModelMenuItem();
            miTarifsOnAgree.Header = "Тарифы по договорам";
            miTarifsOnAgree.ItemCommand = AgreeTarifsCommand;
            menuItems.Add(miTarifsOnAgree);

            RViewModelMenuItem miTasks = new RViewModelMenuItem();
            miTasks.Header = "Длительные поручения";
            miTasks.ItemCommand = LongTasksCommand;
            menuItems.Add(miTasks);

            RViewModelMenuItem miSetExclude = new RViewModelMenuItem();
            miSetExclude.Header = "Установить 'исключить' на выделенные строки";
            miSetExclude.ItemCommand = SetExcludeForSelectedRowsCommand;
            menuItems.Add(miSetExclude);

            RViewModelMenuItem miUnSetExclude = new RViewModelMenuItem();
            miUnSetExclude.Header = "Снять 'исключить' по выделенным строкам";
            miUnSetExclude.ItemCommand = UnSetExcludeForSelectedRowsCommand;
            menuItems.Add(miUnSetExclude);

                return menuItems;
        }

        #endregion

        #region Методы заполнения параметров

        /// <summary>
        /// Метод заполнения параметров в cответствии со шкалой соответствия 
        /// с одной выбранной строкой 
        /// </summary>
        /// <param name="paramsMatchList">Шкала соответствия параметров</param>
        /// <param name="operation">Операция</param>
        /// <param name="out parametersList">Заполненный список параметров для вызова операции</param>
        /// <returns>
        /// true-параметры заполенны,
        /// false-хотя бы один из параметров не заполнен
        /// </returns>
        private bool pr_tryFillParametersForOperation(string paramsMatchList, ITypicalOperation operation, out RNamedNullableValueListBase parametersList)
        {
            // A list is created first so the out parameter is never null, even when false is
            // returned; every caller here ignores the list in that case.
            parametersList = new RNamedNullableValueList();
            // The mapping is a sequence of "name=column;" pairs. Empty segments are dropped, so a
            // trailing ";" adds nothing. Example: "GL_AGID=N30AGID;" gives one pair, name GL_AGID
            // and column N30AGID.
            string[] splitParams = paramsMatchList.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < splitParams.Length; i++)
            {
                string[] splitParamWithField = splitParams[i].Split("=".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                // The operation's declared type for the name chooses both the conversion target
                // and the wrapper. A name the operation does not declare is still sent, as a
                // string.
                ITypicalOperationParameter opParam = operation.Parameters.FindByName(splitParamWithField[0]);
                if (opParam != null) // параметр найден в списке параметров операций
                {
                    switch (opParam.Type)
                    {
                        case TypeOfParameter.Boolean: 
                            {
                                bool columnValue;
                                // Every column read goes through the single selected row. With no
                                // row or several rows the read fails, the fill returns false, and
                                // any entries added so far are discarded with the list.
                                if (!pr_getselectedRowColumnValue(splitParamWithField[1], out columnValue))
                                    return false;
                                parametersList.Add(new RNamedNullableValue(string.Format("{0}", splitParamWithField[0]), new BoolWrapper(columnValue)));
                                break;
                            }
                        case TypeOfParameter.DateTime: 
                            {
                                DateTime columnValue;
                                if (!pr_getselectedRowColumnValue(splitParamWithField[1], out columnValue))
                                    return false;
                                parametersList.Add(new RNamedNullableValue(string.Format("{0}", splitParamWithField[0]), new DateWrapper(columnValue)));
                                break;
                            }
                        case TypeOfParameter.Number: 
                            {
                                decimal columnValue;
                                if (!pr_getselectedRowColumnValue(splitParamWithField[1], out columnValue))
                                    return false;
                                parametersList.Add(new RNamedNullableValue(string.Format("{0}", splitParamWithField[0]), new NumberWrapper(columnValue)));
                                break;
                            }
                        case TypeOfParameter.String: 
                            {
                                string columnValue;
                                if (!pr_getselectedRowColumnValue(splitParamWithField[1], out columnValue))
                                    return false;
                                parametersList.Add(new RNamedNullableValue(string.Format("{0}", splitParamWithField[0]), new StringWrapper(columnValue)));
                                break;
                            }
                        // A declared type other than the four handled ones fails the whole fill.
                        default: 
                            return false;
                    }

                }
                else // параметр не найден в списке просто добавляем по имени, тип string
                {
                    string stringColumnValue;
                    if (!pr_getselectedRowColumnValue(splitParamWithField[1], out stringColumnValue))
                        return false;
                    parametersList.Add(new RNamedNullableValue(string.Format("{0}", splitParamWithField[0]), new StringWrapper(stringColumnValue)));
                }
            }
            // True means every pair produced an entry, so the list holds one entry per pair, in
            // mapping order.
            return true;
        }

        /// <summary>
        /// Метод заполнения параметров в cответствии со шкалой соответствия 
        /// с одной выбранными строками по всем выбранным строкам 
        /// по списку разделенному зяпятой
        /// </summary>
        /// <param name="paramsMatchList">Шкала соответствия параметров</param>
        /// <param name="operation">Операция</param>
        /// <param name="out parametersList">Заполненный список параметров для вызова операции</param>
        /// <returns>
        /// true-параметры заполенны,
        /// false-хотя бы один из параметров не заполнен
        /// </returns>
        private bool pr_tryFillParametersForOperationEx(string paramsMatchList, ITypicalOperation operation, out RNamedNullableValueListBase parametersList)
        {
            parametersList = new RNamedNullableValueList();
            // Each pair produces one entry whose value joins the column values of all selected
            // rows with commas. It is always sent as a string, whatever type the operation
            // declares.
            string[] splitMasterParams = paramsMatchList.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < splitMasterParams.Length; i++)
            {
                // Collects "value," for each contributing row; the trailing comma is cut off after
                // the row loop.
                string paramsList = string.Empty;
                string oneParam = splitMasterParams[i];
                string[] splitParamWithField = oneParam.Split("=".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                // SelectedRowsWrappers is read again for each pair and must not be null here,
                // since foreach over null throws. Every command that calls this filler checks
                // SelectedRowsExist in its can-execute delegate.
                foreach (CYDALIXDataRowWrapper row in SelectedRowsWrappers)
                {
                    ITypicalOperationParameter opParam = operation.Parameters.FindByName(splitParamWithField[0]);

                    if (opParam != null) // параметр найден в списке параметров операций
                    {
                        switch (opParam.Type)
                        {
                            case TypeOfParameter.Boolean:
                                {
                                    bool columnValue;
                                    // continue leaves the switch and moves to the next row, so a
                                    // row whose value does not convert is skipped and later rows
                                    // still contribute. Example: decimals 10, a failing value and
                                    // 30 give "10,30".
                                    if (!pr_getselectedRowColumnValueEx(splitParamWithField[1], row, out columnValue))
                                        continue;
                                    // bool.ToString gives "True" or "False", so two rows might
                                    // send "True,False".
                                    paramsList += columnValue.ToString() + ",";
                                    break;
                                }
                            case TypeOfParameter.DateTime:
                                {
                                    DateTime columnValue;
                                    if (!pr_getselectedRowColumnValueEx(splitParamWithField[1], row, out columnValue))
                                        continue;
                                    // DateTime.ToString uses the current culture's format, so the
                                    // joined text depends on the machine's regional settings.
                                    paramsList += columnValue.ToString() + ",";
                                    break;
                                }
                            case TypeOfParameter.Number:
                                {
                                    decimal columnValue;
                                    if (!pr_getselectedRowColumnValueEx(splitParamWithField[1], row, out columnValue))
                                        continue;
                                    // decimal.ToString keeps the stored scale and uses the current
                                    // culture's decimal separator: a value stored as 10.00 is sent
                                    // as "10.00".
                                    paramsList += columnValue.ToString() + ",";
                                    break;
                                }
                            case TypeOfParameter.String:
                                {
                                    string columnValue;
                                    if (!pr_getselectedRowColumnValueEx(splitParamWithField[1], row, out columnValue))
                                        continue;
                                    paramsList += columnValue.ToString() + ",";
                                    break;
                                }
                            default:
                                // An unsupported declared type fails the whole fill at once, even
                                // if rows remain.
                                return false;
                        }
                    }
                    else // параметр не найден в списке просто добавляем по имени, тип string
                    {
                        string columnValue;
                        if (!pr_getselectedRowColumnValueEx(splitParamWithField[1], row, out columnValue))
                            break;
                        paramsList += columnValue.ToString() + ",";
                    }
                }
                // A pair that gathers nothing fails the whole fill, even when earlier pairs
                // succeeded.
                if (string.IsNullOrEmpty(paramsList))
                    return false;

                // Drops the final comma, so "10,30," becomes "10,30".
                string columnValuesList = paramsList.Substring(0, paramsList.Length - 1);
                parametersList.Add(new RNamedNullableValue(string.Format("{0}", splitParamWithField[0]), new StringWrapper(columnValuesList)));
            }
            return true;
        }

        #endregion

        #region Работа с гридом

        /// <summary>
        /// Reads a column of the single selected row and converts it with Convert.ChangeType. Any
        /// exception from the conversion becomes false with default(T) in the out value. With no
        /// row or several rows it returns false before reading anything.
        /// </summary>
        protected bool pr_getselectedRowColumnValue<T>(string columnName, out T columnValue) where T : IConvertible
        {
            columnValue = default(T);
            if (!SelectedRowExist)
                return false;
            // Only the conversion below sits inside the try; the column lookup on this line is
            // outside it.
            object value = SelectedRowWrapper.Row[columnName];
            try
            {
                // Narrowing to an integer rounds to even: decimal 12.0 becomes 12 and 12.5 becomes
                // 12. A null value with a value-type T throws InvalidCastException, which returns
                // false.
                var val = Convert.ChangeType(value, typeof(T));
                columnValue = (T)(val);
            }
            catch (System.InvalidCastException castException)
            {
                return false;
            }
            catch (System.Exception ex)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same conversion for a row the caller supplies, without any selection test. The multi-row
        /// fillers, the per-row can-execute checks and the continue step use it.
        /// </summary>
        protected bool pr_getselectedRowColumnValueEx<T>(string columnName, CYDALIXDataRowWrapper rowWrapper, out T columnValue) where T : IConvertible
        {
            columnValue = default(T);
            object value = rowWrapper.Row[columnName];
            try
            {
                var val = Convert.ChangeType(value, typeof(T));
                columnValue = (T)(val);
            }
            catch (System.InvalidCastException castException)
            {
                return false;
            }
            catch (System.Exception ex)
            {
                return false;
            }
            return true;
        }

        private void pr_setColumnValueForRow(CYDALIXDataRowWrapper rowWrapper, string ColumnName, object value)
        {
            // Writes the value as given, with no conversion; the exclude commands pass the int 0
            // or 1 for ISSELECTED.
            rowWrapper.Row[ColumnName] = value;
        }

        #endregion

        #region Перегрузка необходимых методов

        protected override void VirtOnBeforeStartingOperation(ITypicalOperation typicalOperation, INamedNullableValueList parameters)
        {
            string s_CLID;
            long l_CLID;

            // Looks up GL_CLID in the script's bank operation parameters and, when it is present,
            // copies it into the parameters passed in as a long.
            IBankOperationParameter bop = ScriptState.BankOperation.Parameters.Find("GL_CLID");
            if (bop != null)
            {
                // A leading "~" is stripped before parsing, so "~123" and "123" both give 123.
                if (bop.Value.StartsWith("~"))
                    s_CLID = bop.Value.Substring(1);
                else
                    s_CLID = bop.Value;

                // A value that does not parse as a long, such as an empty string or "12a", adds
                // nothing.
                if (long.TryParse(s_CLID, out l_CLID))
                    parameters.Add("GL_CLID", l_CLID);
            }
        }

        #endregion
    }
}

/*
 * Report view model over a grid of checks that lets the user annul the selected rows. A
 * context-menu command asks for confirmation and builds one RGroupCheckRKO per selected row from
 * its columns and ScriptState. It saves them in one transaction, then removes the rows from the
 * grid. A private flag records that a save was committed. On close, if no save was committed,
 * RError.USER_BREAK is added to ScriptState's error collection. Before an operation starts, the
 * filter's "ИдСчета" value is forwarded as a parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Financial.Banking.RWS.Core.Applications;
using QUARATOR.Financial.Banking.RWS.Core.Services;
using QUARATOR.Interfaces;
using QUARATOR.ViewModel.Core;
using System.Collections.ObjectModel;
using QUARATOR.Business.Financial;
using QUARATOR.ViewModel;
using QUARATOR.Business.Agree;
using QUARATOR.View.Core;
using System.Windows.Input;
using QUARATOR.Business.Financial.Services;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления отчета по чекам РКО
    /// </summary>
    public class CheckRKOReportViewModel : DataGridViewModel
    {        
        #region Constructor
        public CheckRKOReportViewModel(IVisualActivity activity, CYDALIXCollection sqlCollection, QUARATOR.Business.TypeManager.Report.CydaLixReport report) : base(activity, sqlCollection, report) 
        {
            // Starts false, so closing before any committed annulment is reported as a user break.
            IsOperCanceledRun = false;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Выполнялась ли операция аннулирования 
        /// </summary>
        private bool IsOperCanceledRun { get; set; }
        #endregion


        #region Methods
        /// <summary>
        /// Returns an empty list unless the menu is open. Otherwise the order is: separator, the
        /// annul command, then report-transition items behind a second copy of the same separator
        /// instance.
        /// </summary>
        protected override ObservableCollection<object> VirtGetContextMenuItems()
        {
            ObservableCollection<object> list = new ObservableCollection<object>();

            if (IsContextMenuOpened)
            {

                ObservableCollection<IViewModelMenuItem> subItem = null;

                var separator = RViewModelSeparator.Empty;
                list.Add(separator);

                var item = new RViewModelMenuItem();
                item.Header = ((RDelegateCommand)SetCanceledStateCommand).Text;
                item.ItemCommand = SetCanceledStateCommand;
                list.Add(item);

                // The separator and transition items are appended only when there is at least one
                // transition.
                subItem = GetReportTransitionsContextMenuItems();
                if (subItem != null && subItem.Count > 0)
                {
                    list.Add(separator);

                    foreach (var i in subItem)
                        list.Add(i);
                }

                m_bRebuildMenu = false;
            }
            return list;
        }

        protected override void VirtOnBeforeStartingOperation(QUARATOR.Business.TypeManager.ITypicalOperation typicalOperation, INamedNullableValueList parameters)
        {
            // Only a non-null account id is added to the operation parameters; otherwise they
            // reach the base call unchanged.
            var operId = (decimal?)FilterViewModel.ParameterCollection.GetByName("ИдСчета", false).Value;
            if (operId.HasValue)
                parameters.Add(new RNamedNullableValue("ИдСчета", new NumberWrapper(operId)));

            base.VirtOnBeforeStartingOperation(typicalOperation, parameters);
        }
        



        private void SetCanceledState(object param)
        {
            var provider = REnvironment.Current.SaveProviderPool.GetProvider();
            // Pending temporary errors stop the command before any prompt or transaction.
            if (GetTemporaryErrors.Count > 0)
            {
                ShowErrors(GetTemporaryErrors);
                return;
            }                

            // The count shown is the current selection size, and nothing is changed unless the
            // user answers Yes.
            if (ShowMessageWindow(String.Format("Выбранные чеки будут аннулированы ({0} шт.). Продолжить?", SelectedItems.Count), "Операция аннулирования чеков",
                MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question) == MessageBoxServiceResult.Yes)
            {
                try
                {
                    provider.BeginTransaction(ScriptState);
                    // All rows go into one list keyed by the current operation id, so they are
                    // saved together by the single Save call below.
                    RGroupCheckListByOperation list = new RGroupCheckListByOperation(ScriptState.OPID);
                    List<CYDALIXDataRowWrapper> itemsToDelete = new List<CYDALIXDataRowWrapper>();
                    foreach (CYDALIXDataRowWrapper item in SelectedItems)
                    {
                        RGroupCheckRKO GroupCheckRKO = new RGroupCheckRKO(true);
                        // Parent id, series, left range and account come from the row's N81CHID,
                        // N81CHSR, N81LRNG and N81ACNC columns. Employee, date and source come
                        // from ScriptState.
                        GroupCheckRKO.ParentObjectId = Convert.ToDecimal(ObjectHelper.GetSubItem(item, "N81CHID"));
                        GroupCheckRKO.Series = ((ObjectHelper.GetSubItem(item, "N81CHSR")).ToString());
                        GroupCheckRKO.LeftRange = Convert.ToDecimal(ObjectHelper.GetSubItem(item, "N81LRNG"));
                        GroupCheckRKO.EmployeeId = ScriptState.EMID;
                        GroupCheckRKO.AccountId = Convert.ToDecimal(ObjectHelper.GetSubItem(item, "N81ACNC"));
                        GroupCheckRKO.OperationDate = ScriptState.BankOperation.OperDate;
                        GroupCheckRKO.ReceiveSourceId = ScriptState.OPID;
                        GroupCheckRKO.SourceTypeId = 3;
                        GroupCheckRKO.State = GroupCheckRKO.MetadataObject.ApplicationStates.FindByApplicationStateID(3);
                        list.Add(GroupCheckRKO);

                        // Rows are only collected here and removed from the grid after the commit,
                        // so a failed save leaves the grid untouched.
                        itemsToDelete.Add(item);
                    }

                    list.Save(provider);
                    provider.Commit(); 
                    // Set only after Commit succeeds, so a rolled-back attempt still counts as a
                    // user break on close.
                    IsOperCanceledRun = true;

                    // Removal runs after the commit, so its failure is not rolled back. Instead
                    // the collection is reloaded so the grid matches the saved data.
                    try
                    {
                        foreach (var item in itemsToDelete)
                        {   
                            SqlCollection.Remove(item);
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowErrors(ex);                        
                        SqlCollection.Load();
                    }
                }                
                catch (Exception ex)
                {
                    // Catches failures from building the list, Save or Commit. Removal errors
                    // never reach this handler because the inner catch handles them.
                    provider.Rollback();
                    ShowErrors(ex);                    
                }
            }
        }        
        #endregion

        #region SetCanceledStateCommand

        public ICommand SetCanceledStateCommand
        {
            get
            {
                // Created once on first access. Its Text doubles as the context-menu header.
                if (setCanceledStateCommand == null)
                {
                    setCanceledStateCommand = new RDelegateCommand(new Action<object>(SetCanceledState));
                    setCanceledStateCommand.Text = "Аннулирование";
                }
                return setCanceledStateCommand;
            }
        }
        private RDelegateCommand setCanceledStateCommand;

        #endregion

        protected override void OnCloseCommand()
        {
            // A close counts as a user break unless an annulment was committed during this view's
            // lifetime.
            if (!IsOperCanceledRun)
            {
                ScriptState.ErrorCollection.Add(RError.USER_BREAK);
            }

            base.OnCloseCommand();
        }

    }
}

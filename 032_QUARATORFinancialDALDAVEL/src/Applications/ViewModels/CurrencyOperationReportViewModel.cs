/*
 * Provides the grid view model for a currency-operation report: it builds the right-click menu and
 * starts bank operations 2215 (view), 780 (edit) and 779 (create) through OperationEngineHelper.
 * Each of these menu entries is offered only when the matching operation's HasRight is true, and
 * edit and create are also hidden when IsReadOnly is set. After them come the business-object
 * transitions, minus four transition kinds, and then the report transitions. The register id from
 * the filter parameter "ИдРеестра" goes to create and to every operation started through the base
 * hook, while edit and view send the selected row's "N11OBID". The commands are created on first
 * access and cached in private fields.
 */
using System;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Core;
using QUARATOR.Activity.Core;
using System.Collections.ObjectModel;
using System.Windows.Input;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core.BusinessObject;
using QUARATOR.Controls;
using QUARATOR.Collection;
using QUARATOR.Financial.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.TypeManager.Transaction;
using QUARATOR.Common;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    public class CurrencyOperationReportViewModel : DataGridViewModel
    {
        /// <summary>
        /// Hands the activity, collection and report to the base grid view model unchanged and adds
        /// no setup of its own.
        /// </summary>
        public CurrencyOperationReportViewModel(IVisualActivity activity
            , CYDALIXCollection sqlCollection, CydaLixReport report)
            : base(activity, sqlCollection, report)
        {
        }

        /// <summary>
        /// Read here only while building the context menu, where true drops the edit and create
        /// entries; the command properties stay reachable either way.
        /// </summary>
        public bool IsReadOnly {get; set;}
        /// <summary>
        /// Sent as a BoolWrapper under "РедактированиеПараметровКлиентаБанка" to create (779) and
        /// edit (780), but not to view (2215).
        /// </summary>
        public bool EditAttributeClient { get; set; }

        protected override ObservableCollection<object> VirtGetContextMenuItems()
        {
            ObservableCollection<object> result = new ObservableCollection<object>();
            // While the menu is closed an empty collection is returned and m_bRebuildMenu keeps
            // its value.
            if (IsContextMenuOpened)
            {
                ObservableCollection<IViewModelMenuItem> reportTransitionsContextMenuItems = null;

                // The same separator instance is added first and added again before the report
                // transitions.
                RViewModelSeparator s = RViewModelSeparator.Empty;
                result.Add(s);
               
                // This first instance is added only when right 2215 is granted; later entries get
                // fresh instances, so no item object is added twice.
                RViewModelMenuItem item = new RViewModelMenuItem();


                if (RTypicalOperation.GetOperation(2215).HasRight)
                {
                    item.Icon = Images.View16X16BitmapImage;
                    item.Header = ((RDelegateCommand)ROExecuteCommand).Text;
                    item.ItemCommand = ROExecuteCommand;
                    result.Add(item);
                }
             
                if (!IsReadOnly)
                {


                    if (RTypicalOperation.GetOperation(780).HasRight)
                    {
                        item = new RViewModelMenuItem();

                        item.Icon = Images.Edit16X16BitmapImage;
                        item.Header = ((RDelegateCommand)EditExecuteCommand).Text;
                        item.ItemCommand = EditExecuteCommand;
                        result.Add(item);
                    }

                    if (RTypicalOperation.GetOperation(779).HasRight)
                    {
                        item = new RViewModelMenuItem();

                        item.Icon = Images.Plus16X16BitmapImage;
                        item.Header = ((RDelegateCommand)NewExecuteCommand).Text;
                        item.ItemCommand = NewExecuteCommand;
                        result.Add(item);
                    }
                }
                // Transition items are appended after the view, edit and create entries and are
                // not affected by IsReadOnly.
                ObservableCollection<IViewModelMenuItem> businessObjectTransitionsContextMenuItems = GetBusinessObjectTransitionsContextMenuItems();
                if (businessObjectTransitionsContextMenuItems != null &&
                    businessObjectTransitionsContextMenuItems.Count > 0)
                {
                    // Each transition item must be an RViewModelMenuItem whose
                    // ItemCommandParameter is an RExecuteTransitionParameter, because both casts
                    // are unchecked.
                    foreach (RViewModelMenuItem transitionViewModelMenuItem in businessObjectTransitionsContextMenuItems)
                    {
                        // Leaves out ACTIVATE, Delete, ApproveToProcess and DocBuhCopy and keeps
                        // every other transition, so these four cannot be run from this menu.
                        if (((RExecuteTransitionParameter) transitionViewModelMenuItem.ItemCommandParameter).
                            TransitionSystemNameID != TransitionSystemName.ACTIVATE &&
                            ((RExecuteTransitionParameter) transitionViewModelMenuItem.ItemCommandParameter).
                                TransitionSystemNameID != TransitionSystemName.Delete &&
                            ((RExecuteTransitionParameter) transitionViewModelMenuItem.ItemCommandParameter).
                                TransitionSystemNameID != TransitionSystemName.ApproveToProcess &&
                            ((RExecuteTransitionParameter)transitionViewModelMenuItem.ItemCommandParameter).
                                TransitionSystemNameID != TransitionSystemName.DocBuhCopy)
                        {
                            result.Add(transitionViewModelMenuItem);
                        }
                    }
                }

                reportTransitionsContextMenuItems = GetReportTransitionsContextMenuItems();
                if (reportTransitionsContextMenuItems != null && reportTransitionsContextMenuItems.Count > 0)
                {
                    // The second separator appears only when at least one report transition
                    // exists, so no trailing separator is shown.
                    result.Add(s);

                    foreach (IViewModelMenuItem viewModelMenuItem in reportTransitionsContextMenuItems)
                    {
                        result.Add(viewModelMenuItem);
                    }
                }
                // Cleared only after a full build, so a menu requested while closed does not count
                // as rebuilt.
                m_bRebuildMenu = false;
            }
            return result;

        }

        protected override void VirtOnBeforeStartingOperation(ITypicalOperation typicalOperation, INamedNullableValueList parameters)
        {
            // The filter value must be a boxed decimal or null; null skips the parameter and any
            // other boxed type makes the cast throw.
            decimal? sR = (decimal?)FilterViewModel.ParameterCollection.GetByName("ИдРеестра", false).Value;
            if (sR != null)
            {
                // The operation receives the register id under the name "ИДРеестра".
                parameters.Add(new RNamedNullableValue("ИДРеестра",
                    new NumberWrapper(sR)));
            }
            // The base hook runs after the register id is added, so it sees the extended parameter
            // list.
            base.VirtOnBeforeStartingOperation(typicalOperation, parameters);
        }

        #region Добавление

        private RDelegateCommand m_ExecuteCommand;

        public ICommand NewExecuteCommand
        {
            get
            {
                // Created on first read and then reused, so the menu and any bindings share one
                // command and its Text.
                if (m_ExecuteCommand == null)
                {
                    m_ExecuteCommand = new RDelegateCommand(NewExecute);
                    m_ExecuteCommand.Text = "Создание";
                }
                return m_ExecuteCommand;
            }
        }

        private void NewExecute(object param)
        {
            // The child activity is created and attached before the register check, so it is added
            // even when no register is set and no operation starts.
            var activity = new CurrencyOperationActivity(ScriptState);
            Activity.AddChildActivity(activity);
            decimal? sR = (decimal?) FilterViewModel.ParameterCollection.GetByName("ИдРеестра", false).Value;
            // Without a register id nothing is started and nothing is reported to the user.
            if (sR != null)
            {
                var parameterList = new RNamedNullableValueList();
                parameterList.Add(new RNamedNullableValue("ИДРеестра",
                    new NumberWrapper(sR)));

                parameterList.Add(new RNamedNullableValue("РедактированиеПараметровКлиентаБанка", new BoolWrapper(EditAttributeClient)));

                // A failure to start is not rethrown but shown to the user, wrapped with a message
                // naming OPTP 779.
                try
                {

                    OperationEngineHelper.StartBankOperation(779m, parameterList);

                }
                catch (Exception exc)
                {
                    REnvironment.Current.ShowExceptionMessage(new Exception
                        (
                            "Ошибка запуска операции  OPTP=\"779\"",
                            exc
                        ));
                }
                
            }
        }
        #endregion

        #region Редактирование

        private RDelegateCommand m_EditExecuteCommand;

        public ICommand EditExecuteCommand
        {
            get
            {
                if (m_EditExecuteCommand == null)
                {
                    m_EditExecuteCommand = new RDelegateCommand(EditExecute);
                    // The Text set here is also used as the menu header in
                    // VirtGetContextMenuItems.
                    m_EditExecuteCommand.Text = "Редактирование";
                }
                return m_EditExecuteCommand;
            }
        }

        private void EditExecute(object param)
        {
            // Acts only when exactly one row is selected; zero or several selected rows do
            // nothing.
            if (SelectedItems != null && SelectedItems.Count == 1)
            {
                decimal? id = null;
                // If the row has no "N11OBID" value, id stays null and operation 780 still starts
                // with a null record id; a boxed int 42 becomes 42m.
                object oid = ObjectHelper.GetSubItem(this.SelectedItems[0], "N11OBID");
                if (oid != null)
                {
                    id = Convert.ToDecimal(oid);
                }

                RNamedNullableValueList parameterList = new RNamedNullableValueList();
                parameterList.Add(new RNamedNullableValue("ИДЗаписи",
                    new NumberWrapper(id)));
                parameterList.Add(new RNamedNullableValue("РедактированиеПараметровКлиентаБанка",new BoolWrapper(EditAttributeClient)));
                try
                {

                    // Failures are caught below and shown wrapped with a message naming OPTP 780.
                    OperationEngineHelper.StartBankOperation(780m, parameterList);

                }
                catch (Exception exc)
                {
                    REnvironment.Current.ShowExceptionMessage(new Exception
                        (
                            "Ошибка запуска операции  OPTP=\"780\"",
                            exc
                        ));
                }
            }
        }
        #endregion

        #region Просмотр

        private RDelegateCommand m_ROExecuteCommand;

        public ICommand ROExecuteCommand
        {
            get
            {
                if (m_ROExecuteCommand == null)
                {
                    m_ROExecuteCommand = new RDelegateCommand(ROExecute);
                    m_ROExecuteCommand.Text = "Просмотр";
                }
                return m_ROExecuteCommand;
            }
        }

        private void ROExecute(object param)
        {
            // Follows the same one-row rule and id extraction as EditExecute but omits the
            // client-attribute flag.
            if (SelectedItems != null && SelectedItems.Count == 1)
            {
                decimal? id = null;
                object oid = ObjectHelper.GetSubItem(this.SelectedItems[0], "N11OBID");
                if (oid != null)
                {
                    id = Convert.ToDecimal(oid);
                }

                RNamedNullableValueList parameterList = new RNamedNullableValueList();
                parameterList.Add(new RNamedNullableValue("ИДЗаписи",
                    new NumberWrapper(id)));

                try
                {

                    // Starts the view operation with the record id only, and failures are shown
                    // wrapped with OPTP 2215.
                    OperationEngineHelper.StartBankOperation(2215m, parameterList);

                }
                catch (Exception exc)
                {
                    REnvironment.Current.ShowExceptionMessage(new Exception
                        (
                            "Ошибка запуска операции  OPTP=\"2215\"",
                            exc
                        ));
                }
            }
        }
        #endregion
    }
}

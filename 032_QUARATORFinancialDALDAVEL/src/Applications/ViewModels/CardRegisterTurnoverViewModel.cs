/*
 * Backs a grid of card rows in which the user gives each card a source register (the D columns)
 * and a destination register (the C columns), then posts the cards as treasure turnovers.
 * Context-menu commands open RSelectRegisterActivity pickers. Destinations can also come from a
 * choice tree or from a preset CreditRegister after each collection fill, and every route writes
 * ID, type, name, department, numbering flag and a ROWC marker into row columns. The posting
 * commands call RunCalculate with a pMode code that decides which rows qualify. RunCalculate then
 * builds one operation document and groups the rows into complex turnovers inside a single
 * save-provider transaction. Mode decides which rows are posted, which menu items appear and how
 * the bank operation is obtained and finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Financial.DALDAVEL.Applications.Activities;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Financial.Services;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Controls;
using QUARATOR.Core.Help;
using LANVOVO.Financial.DALDAVEL.Service;
using QUARATOR.TypeManager.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.Collection;
using QUARATOR.Business.Core;
using QUARATOR.Core.TypicalKernel;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    public partial class CardRegisterTurnoverViewModel : QUARATOR.CoreActivities.DataGrid.DataGridViewModel
    {
        /// <summary>
        /// Holds the picker started by whichever of the three select commands ran last. Each
        /// Terminated handler reads the picked result from this field rather than from sender, and
        /// detaches itself from the same instance.
        /// </summary>
        RSelectRegisterActivity selectRegisterActivity;
        RDelegateCommand turnoverExecuteCommand;
        RDelegateCommand turnoverBrokenCardExecuteCommand;
        RDelegateCommand turnoverExternalExecuteCommand;
        RDelegateCommand selectCreditRegisterExecuteCommand;
        RDelegateCommand setExternalCreditRegisterExecuteCommand;
        RDelegateCommand selectCreditRegisterBrokenExecuteCommand;
        RDelegateCommand selectDebitRegisterExecuteCommand;
        RDelegateCommand clearCreditRegisterExecuteCommand;
        /// <summary>
        /// Backing fields for the three treasure-state properties. Null means "not set", and the
        /// property getters replace null with a fixed default the first time they are read.
        /// </summary>
        decimal? debitTreasureState = null;
        decimal? creditTreasureState = null;
        decimal? creditTreasureStateBroken = null;
        /// <summary>
        /// Cache behind DefineDestinationTree, loaded on first read from DefineDestinationTreeID.
        /// </summary>
        RNamedListOfChoice objDefineDestinationTree;
        /// <summary>
        /// Receives the treasure-state list that CurrentRegisterTypeID loads; each lookup step
        /// overwrites it.
        /// </summary>
        RRegistersTreasureStates objRegistersTreasureStates = null;
        /// <summary>
        /// 0 marks the current register type as not yet resolved. CurrentRegisterTypeID computes
        /// the type on first read and keeps it from then on.
        /// </summary>
        decimal currentRegisterTypeID = 0;
        /// <summary>
        /// Backing field of CurrentRegister. In any Mode other than 0, a null here makes the next
        /// read look the register up.
        /// </summary>
        public RObject currentRegister = null;

        /// <summary>
        /// Subscribes to CollectionFilled before any data arrives, so destination defaults from the
        /// tree or the preset CreditRegister are applied after every fill. It also sets the base
        /// class's SelectObject wrapper to true.
        /// </summary>
        public CardRegisterTurnoverViewModel(IVisualActivity activity, CYDALIXCollection sqlCollection, QUARATOR.Business.TypeManager.Report.CydaLixReport report)
            : base(activity, sqlCollection, report)
        {
            this.SqlCollection.CollectionFilled += new EventHandler(SqlCollection_CollectionFilled);
            SelectObject = new BoolWrapper(true);
        }

        #region Commands
        #region TurnoverExecuteCommand
        /// <summary>   
        /// Команда будет генерировать проводки передачи
        /// </summary>
        public ICommand TurnoverExecuteCommand
        {
            get
            {
                // Each command object is created once and cached, so its Text is assigned only on
                // first access. VirtGetContextMenuItems reads that Text as the menu item header,
                // so the same pattern is used by every command property below.
                if (turnoverExecuteCommand == null)
                {
                    turnoverExecuteCommand = new RDelegateCommand(TurnoverExecute);
                    turnoverExecuteCommand.Text = "Провести материальный учет выбранных карт";
                }
                return turnoverExecuteCommand;
            }
        }

        /// <summary>
        /// Translates the screen Mode into the pMode code RunCalculate uses: Mode 0 gives 1, Mode 1
        /// gives 3 and Mode 2 gives 4. Any other Mode does nothing. OtherRegistr is set to true
        /// first because RunCalculate's grouping lookup reads it to decide that rows are matched on
        /// the credit side.
        /// </summary>
        void TurnoverExecute(object param)
        {

            if (Mode == 0)
            {
                OtherRegistr = true;
                RunCalculate(1);
            }
            else if (Mode == 1)
            {
                OtherRegistr = true;
                RunCalculate(3);
            }
            else if (Mode == 2)
            {
                OtherRegistr = true;
                RunCalculate(4);
            }
        }
        #endregion TurnoverExecuteCommand

        #region TurnoverBrokenCardExecuteCommand

        /// <summary>   
        /// Команда будет генерировать проводки передачи, для испорченных карт
        /// </summary>
        public ICommand TurnoverBrokenCardExecuteCommand
        {
            get
            {
                if (turnoverBrokenCardExecuteCommand == null)
                {
                    turnoverBrokenCardExecuteCommand = new RDelegateCommand(TurnoverBrokenCardExecute);
                    turnoverBrokenCardExecuteCommand.Text = "Провести материальный учет по испорченным картам";
                }
                return turnoverBrokenCardExecuteCommand;
            }
        }

        /// <summary>
        /// Posts with pMode 2. RunCalculate's filter then accepts only rows that have a real
        /// destination (not the external -1) and BROKEN equal to 1, which are the rows set by the
        /// broken-card picker.
        /// </summary>
        void TurnoverBrokenCardExecute(object param)
        {

            OtherRegistr = true;
            RunCalculate(2);

        }
        #endregion TurnoverBrokenCardExecuteCommand

        #region TurnoverExternalExecuteCommand

        /// <summary>   
        /// Команда будет генерировать проводки передачи, для карт с регистра получателя внешний источник
        /// </summary>
        public ICommand TurnoverExternalExecuteCommand
        {
            get
            {
                if (turnoverExternalExecuteCommand == null)
                {
                    turnoverExternalExecuteCommand = new RDelegateCommand(TurnoverExternalExecute);
                    turnoverExternalExecuteCommand.Text = "Провести материальный учет карт на внешний источник";
                }
                return turnoverExternalExecuteCommand;
            }
        }

        /// <summary>
        /// Posts with pMode 5. RunCalculate's filter then accepts only rows whose destination is
        /// the external value -1 and that also have a source register.
        /// </summary>
        void TurnoverExternalExecute(object param)
        {

            OtherRegistr = true;
            RunCalculate(5);

        }
        #endregion TurnoverExternalExecuteCommand

        #region SelectCreditRegisterExecuteCommand

        /// <summary>   
        /// Команда выбора регистра получателя для ценностей 
        /// </summary>
        public ICommand SelectCreditRegisterExecuteCommand
        {
            get
            {
                if (selectCreditRegisterExecuteCommand == null)
                {
                    selectCreditRegisterExecuteCommand = new RDelegateCommand(SelectCreditRegisterExecute);
                    selectCreditRegisterExecuteCommand.Text = "Выбрать регистр получатель хранения ценности";
                }
                return selectCreditRegisterExecuteCommand;
            }
        }

        /// <summary>
        /// Opens the destination picker unless a destination tree ID is set and Mode is not 0. In
        /// that case the selected rows are matched against the tree instead. The picker is given
        /// the T75TRID of each selected row, CreditTreasureState, the allowed register types,
        /// DepartmentID, CreditRegisterTypeID and the preset CreditRegister.
        /// </summary>
        void SelectCreditRegisterExecute(object param)
        {
            if (!DefineDestinationTreeID.HasValue || Mode == 0)
            {
                List<decimal> list = new List<decimal>();
                foreach (object item in SelectedItems)
                {
                    // Convert.ToDecimal throws on DBNull, so a selected row without a T75TRID
                    // makes the command fail before the picker opens.
                    list.Add(Convert.ToDecimal(ObjectHelper.GetSubItem(item, "T75TRID")));
                }

                selectRegisterActivity = new RSelectRegisterActivity
                    (
                        ScriptState,
                        list,
                        CreditTreasureState,
                        ListRegistersTypesID,
                        DepartmentID,
                        CreditRegisterTypeID,
                        CreditRegister,
                        true
                    );
                selectRegisterActivity.Terminated += new TerminateEventHandler(SelectRegisterActivity_Terminated);
                selectRegisterActivity.ViewModel.Title = "Выбор регистра получателя";
                // The handler is attached before the child activity starts, so it is in place when
                // the picker terminates.
                StartChildActivityWithWait(selectRegisterActivity, LongActionText);
            }
            else
                DefineDestinationByTree(SelectedItems);
        }

        /// <summary>
        /// The handler is detached first because selectRegisterActivity is reused by all three
        /// pickers, and a stale handler would fire on the next dialog.
        /// </summary>
        /// <summary>
        /// The bank operation started in mode 0 has ended: the turnover is saved, so the screen closes as in the other modes
        /// </summary>
        private void activity_Terminated(IActivity sender)
        {
            // The callback does not look at sender.Result, so the screen closes whatever status
            // the bank operation ends with.
            this.OnOkCommand();
        }

        void SelectRegisterActivity_Terminated(IActivity sender)
        {
            selectRegisterActivity.Terminated -= new TerminateEventHandler(SelectRegisterActivity_Terminated);
            // Only a Completed picker changes rows. A cancelled or failed picker leaves every
            // column as it was.
            if (sender.Result.Status == ActivityResultStatus.Completed)
            {
                // The result list carries the chosen register object at index 0 and a nullable
                // numbering flag at index 1.
                List<object> obj = selectRegisterActivity.Result.ResultObject as List<object>;
                string registerName = string.Empty;
                decimal? creditRegisterID = null;
                decimal? registerTypeID = null;
                RObject departmentObject = null;
                if (obj[0] != null)
                {
                    // Types are compared exactly with GetType(), so an object of a subclass of
                    // these three types matches no branch. That object leaves creditRegisterID
                    // null and falls into the clearing branch below.
                    if (obj[0].GetType() == typeof(RWorkstation))
                    {
                        RWorkstation workstationID = obj[0] as RWorkstation;
                        creditRegisterID = workstationID.ID;
                        registerTypeID = workstationID.TypeID;
                        // Display text is "ID / name". For example, workstation 42 with work place
                        // name Desk A gives "42 / Desk A". Workstations use WorkPlaceName, and
                        // users and departments use Name.
                        registerName = creditRegisterID + " / " + workstationID.WorkPlaceName;
                        departmentObject = (RObject)workstationID.OwnerDepartment;
                    }
                    if (obj[0].GetType() == typeof(RUser))
                    {
                        RUser user = obj[0] as RUser;
                        creditRegisterID = user.ID;
                        registerTypeID = user.TypeID;
                        registerName = creditRegisterID + " / " + user.Name;
                        departmentObject = (RObject)user.RegistrationDepartment;
                    }
                    if (obj[0].GetType() == typeof(RShortDepartment))
                    {
                        RShortDepartment roundDepartment = obj[0] as RShortDepartment;
                        creditRegisterID = roundDepartment.ID;
                        registerTypeID = roundDepartment.TypeID;
                        registerName = creditRegisterID + " / " + roundDepartment.Name;
                        departmentObject = roundDepartment;
                    }
                    // An unrecognised register type is treated as no selection: the destination
                    // columns of the selected rows are emptied instead of being filled.
                    if (creditRegisterID == null)
                    {
                        ClearCreditRegisterExecute(null);
                        return;
                    }

                    //Определение О6РГ
                    bool? isNumberedEnumeration = obj[1] as bool?;

                    // Widens the string columns before writing so that the register name, the
                    // department name, the department ID text and the marker fit. The limits are
                    // 255 characters and 10 for ROWC.
                    SqlCollection.Columns["CREG"].MaxLength = 255;
                    SqlCollection.Columns["COWN"].MaxLength = 255;
                    SqlCollection.Columns["ROWC"].MaxLength = 10;
                    SqlCollection.Columns["COWID"].MaxLength = 255;
                    // The same destination is written to every selected row, so several cards can
                    // be assigned in one pick.
                    foreach (object ob in SelectedItems)
                    {
                        ObjectHelper.SetSubItem(ob, "CMBID", creditRegisterID);
                        ObjectHelper.SetSubItem(ob, "CMBST", registerTypeID);
                        ObjectHelper.SetSubItem(ob, "CREG", registerName);
                        ObjectHelper.SetSubItem(ob, "COWN", departmentObject.Name);
                        ObjectHelper.SetSubItem(ob, "COWID", departmentObject.ID);
                        // CTRNU becomes 1 only when the picker returned true. False, and a missing
                        // or non-bool value at index 1, both give 0. RunCalculate reads this flag
                        // to decide whether a per-card treasure record is created.
                        ObjectHelper.SetSubItem(ob, "CTRNU", isNumberedEnumeration == true ? 1 : 0);
                        // ROWC receives the marker for a normal destination. The broken-card
                        // picker writes a different marker, and SetEnabledMenuItem and
                        // RunCalculate tell the two cases apart by BROKEN rather than by this
                        // marker.
                        ObjectHelper.SetSubItem(ob, "ROWC", "#FF0000FF");
                    }
                }
            }
        }
        #endregion SelectCreditRegisterExecuteCommand

        #region SetExternalCreditRegisterExecuteCommand

        /// <summary>   
        /// Команда установки регистра получателя в виде внешнего источника для карт 
        /// </summary>
        public ICommand SetExternalCreditRegisterExecuteCommand
        {
            get
            {
                if (setExternalCreditRegisterExecuteCommand == null)
                {
                    setExternalCreditRegisterExecuteCommand = new RDelegateCommand(SetExternalCreditRegisterExecute);
                    setExternalCreditRegisterExecuteCommand.Text = "Установить регистр получатель - внешний источник";
                }
                return setExternalCreditRegisterExecuteCommand;
            }
        }

        /// <summary>
        /// Marks the selected rows as going to the external source. CMBID becomes the string "-1",
        /// which RunCalculate parses to the decimal -1 and SetEnabledMenuItem compares as text.
        /// Type, department and numbering columns are not changed, so a row keeps whatever CMBST or
        /// COWID it had before.
        /// </summary>
        void SetExternalCreditRegisterExecute(object param)
        {
            SqlCollection.Columns["ROWC"].MaxLength = 10;
            SqlCollection.Columns["CREG"].MaxLength = 255;
            foreach (object item in SelectedItems)
            {
                // A row is changed only when GetSubItem returns a non-null value for both n22roid
                // and t75trid.
                if ((ObjectHelper.GetSubItem(item, "n22roid") != null) && (ObjectHelper.GetSubItem(item, "t75trid") != null))
                {
                    ObjectHelper.SetSubItem(item, "CREG", "<Внешний источник>");
                    ObjectHelper.SetSubItem(item, "CMBID", "-1");
                    // The marker is set only when a source register is already present. An
                    // external destination without a source therefore stays unmarked until a
                    // source is picked.
                    if (ObjectHelper.GetSubItem(item, "DMBID") != DBNull.Value)
                    {
                        ObjectHelper.SetSubItem(item, "ROWC", "#FF0000FF");
                    }
                }
            }
        }
        #endregion SetExternalCreditRegisterExecuteCommand

        #region SelectCreditRegisterBrokenExecuteCommand

        /// <summary>   
        /// Команда выбора регистра получателя хранения ценности для испорченных карт
        /// </summary>
        public ICommand SelectCreditRegisterBrokenExecuteCommand
        {
            get
            {
                if (selectCreditRegisterBrokenExecuteCommand == null)
                {
                    selectCreditRegisterBrokenExecuteCommand = new RDelegateCommand(SelectCreditRegisterBrokenExecute);
                    selectCreditRegisterBrokenExecuteCommand.Text = "Выбрать регистр получатель хранения ценности для испорченных карт ";
                }
                return selectCreditRegisterBrokenExecuteCommand;
            }
        }

        /// <summary>
        /// Same flow as SelectCreditRegisterExecute, including the tree branch. The picker gets
        /// CreditTreasureStateBroken instead of CreditTreasureState, and the selection completes in
        /// SelectCreditRegisterBrokenActivity_Terminated.
        /// </summary>
        void SelectCreditRegisterBrokenExecute(object param)
        {
            if (!DefineDestinationTreeID.HasValue || Mode == 0)
            {
                List<decimal> list = new List<decimal>();
                foreach (object item in SelectedItems)
                {
                    list.Add(Convert.ToDecimal(ObjectHelper.GetSubItem(item, "T75TRID")));
                }
                selectRegisterActivity = new RSelectRegisterActivity
                    (
                        ScriptState, 
                        list, 
                        CreditTreasureStateBroken, 
                        ListRegistersTypesID, 
                        DepartmentID, 
                        CreditRegisterTypeID, 
                        CreditRegister, 
                        true
                    );
                selectRegisterActivity.Terminated +=new TerminateEventHandler(SelectCreditRegisterBrokenActivity_Terminated);
                selectRegisterActivity.ViewModel.Title = "Выбор регистра получателя для испорченных карт";
                StartChildActivityWithWait(selectRegisterActivity, LongActionText);
            }
            else
                DefineDestinationByTree(SelectedItems);
        }

        /// <summary>
        /// Handles the picked register exactly like the normal destination handler. It also sets
        /// BROKEN to 1 on each selected row and writes the broken-card marker instead of the normal
        /// one.
        /// </summary>
        void SelectCreditRegisterBrokenActivity_Terminated(IActivity sender)
        {
            selectRegisterActivity.Terminated -= new TerminateEventHandler(SelectCreditRegisterBrokenActivity_Terminated);
            if (sender.Result.Status == ActivityResultStatus.Completed)
            {
                List<object> obj = selectRegisterActivity.Result.ResultObject as List<object>;
                string registerName = string.Empty;
                decimal? creditRegisterID = null;
                decimal? registerTypeID = null;
                RObject departmentObject = null;
                if (obj[0] != null)
                {
                    if (obj[0].GetType() == typeof(RWorkstation))
                    {
                        RWorkstation workstationID = obj[0] as RWorkstation;
                        creditRegisterID = workstationID.ID;
                        registerTypeID = workstationID.TypeID;
                        registerName = creditRegisterID + " / " + workstationID.WorkPlaceName;
                        departmentObject = (RObject)workstationID.OwnerDepartment;
                    }
                    if (obj[0].GetType() == typeof(RUser))
                    {
                        RUser user = obj[0] as RUser;
                        creditRegisterID = user.ID;
                        registerTypeID = user.TypeID;
                        registerName = creditRegisterID + " / " + user.Name;
                        departmentObject = (RObject)user.RegistrationDepartment;
                    }
                    if (obj[0].GetType() == typeof(RShortDepartment))
                    {
                        RShortDepartment roundDepartment = obj[0] as RShortDepartment;
                        creditRegisterID = roundDepartment.ID;
                        registerTypeID = roundDepartment.TypeID;
                        registerName = creditRegisterID + " / " + roundDepartment.Name;
                        departmentObject = roundDepartment;
                    }
                    if (creditRegisterID == null)
                    {
                        ClearCreditRegisterExecute(null);
                        return;
                    }

                    //Определение О6РГ
                    bool? isNumberedEnumeration = obj[1] as bool?;

                    SqlCollection.Columns["CREG"].MaxLength = 255;
                    SqlCollection.Columns["COWN"].MaxLength = 255;
                    SqlCollection.Columns["ROWC"].MaxLength = 10;
                    SqlCollection.Columns["COWID"].MaxLength = 255;
                    foreach (object ob in SelectedItems)
                    {
                        ObjectHelper.SetSubItem(ob, "CMBID", creditRegisterID);
                        ObjectHelper.SetSubItem(ob, "CMBST", registerTypeID);
                        ObjectHelper.SetSubItem(ob, "CREG", registerName);
                        ObjectHelper.SetSubItem(ob, "COWN", departmentObject.Name);
                        ObjectHelper.SetSubItem(ob, "COWID", departmentObject.ID);
                        ObjectHelper.SetSubItem(ob, "CTRNU", isNumberedEnumeration == true ? 1 : 0);
                        // BROKEN = 1 sends these rows to pMode 2 and keeps them out of pMode 1,
                        // both in RunCalculate's filter and in SetEnabledMenuItem.
                        ObjectHelper.SetSubItem(ob, "BROKEN", 1);
                        // creditRegisterID cannot be null here, because the null case returned
                        // above, so the broken marker is written on each selected row.
                        if (creditRegisterID != null)
                        {
                            ObjectHelper.SetSubItem(ob, "ROWC", "#FFFF0000");
                        }
                    }
                }
            }
        }
        #endregion SelectCreditRegisterBrokenExecuteCommand

        #region SelectDebitRegisterExecuteCommand

        /// <summary>   
        /// Команда выбора регистра отправителя для ценностей
        /// </summary>
        public ICommand SelectDebitRegisterExecuteCommand
        {
            get
            {
                if (selectDebitRegisterExecuteCommand == null)
                {
                    selectDebitRegisterExecuteCommand = new RDelegateCommand(SelectDebitRegisterExecute);
                    selectDebitRegisterExecuteCommand.Text = "Выбрать регистр источник хранения ценности";
                }
                return selectDebitRegisterExecuteCommand;
            }
        }

        /// <summary>
        /// Opens the picker for the source side. It passes DebitTreasureState, DebitRegisterTypeID
        /// and CurrentRegister as the preselected register, and false as the last argument where
        /// the destination pickers pass true. Reading CurrentRegister can trigger its lookup, which
        /// throws when no storage means can be determined.
        /// </summary>
        void SelectDebitRegisterExecute(object param)
        {
            if (!DefineDestinationTreeID.HasValue || Mode == 0)
            {
                List<decimal> list = new List<decimal>();
                foreach (object item in SelectedItems)
                {
                    list.Add(Convert.ToDecimal(ObjectHelper.GetSubItem(item, "T75TRID")));
                }
                selectRegisterActivity = new RSelectRegisterActivity
                    (
                        ScriptState, 
                        list, 
                        DebitTreasureState, 
                        ListRegistersTypesID, 
                        DepartmentID, 
                        DebitRegisterTypeID, 
                        CurrentRegister, 
                        false
                    );
                selectRegisterActivity.Terminated += new TerminateEventHandler(SelectDebitRegisterActivity_Terminated);
                selectRegisterActivity.ViewModel.Title = "Выбор регистра отправителя";
                StartChildActivityWithWait(selectRegisterActivity, LongActionText);
            }
            else
                DefineDestinationByTree(SelectedItems);
        }

        /// <summary>
        /// Fills the D columns of the selected rows from the picked register, using the same
        /// exact-type dispatch as the destination handlers. When the type is not recognised it
        /// empties the source columns through ClearDebitRegisterExecute.
        /// </summary>
        void SelectDebitRegisterActivity_Terminated(IActivity sender)
        {
            selectRegisterActivity.Terminated -= new TerminateEventHandler(SelectDebitRegisterActivity_Terminated);
            if (sender.Result.Status == ActivityResultStatus.Completed)
            {
                List<object> obj = selectRegisterActivity.Result.ResultObject as List<object>;
                string registerName = string.Empty;
                decimal? debitRegisterID = null;
                decimal? registerTypeID = null;
                RObject departmentObject = null;
                if (obj[0] != null)
                {
                    if (obj[0].GetType() == typeof(RWorkstation))
                    {
                        RWorkstation workstationID = obj[0] as RWorkstation;
                        debitRegisterID = workstationID.ID;
                        registerTypeID = workstationID.TypeID;
                        registerName = debitRegisterID + " / " + workstationID.WorkPlaceName;
                        departmentObject = (RObject)workstationID.OwnerDepartment;
                    }
                    if (obj[0].GetType() == typeof(RUser))
                    {
                        RUser user = obj[0] as RUser;
                        debitRegisterID = user.ID;
                        registerTypeID = user.TypeID;
                        registerName = debitRegisterID + " / " + user.Name;
                        departmentObject = (RObject)user.RegistrationDepartment;
                    }
                    if (obj[0].GetType() == typeof(RShortDepartment))
                    {
                        RShortDepartment roundDepartment = obj[0] as RShortDepartment;
                        debitRegisterID = roundDepartment.ID;
                        registerTypeID = roundDepartment.TypeID;
                        registerName = debitRegisterID + " / " + roundDepartment.Name;
                        departmentObject = roundDepartment;
                    }
                    if (debitRegisterID == null)
                    {
                        ClearDebitRegisterExecute();
                        return;
                    }

                    //Определение О6РГ
                    bool? isNumberedEnumeration = obj[1] as bool?;

                    SqlCollection.Columns["DREG"].MaxLength = 255;
                    SqlCollection.Columns["DOWN"].MaxLength = 255;
                    SqlCollection.Columns["ROWC"].MaxLength = 10;
                    SqlCollection.Columns["DOWID"].MaxLength = 255;
                    foreach (object ob in SelectedItems)
                    {
                        // The nullable cast keeps the column value a decimal ID.
                        ObjectHelper.SetSubItem(ob, "DMBID", (decimal?)debitRegisterID);
                        ObjectHelper.SetSubItem(ob, "DMBST", registerTypeID);
                        ObjectHelper.SetSubItem(ob, "DREG", registerName);
                        ObjectHelper.SetSubItem(ob, "DOWN", departmentObject.Name);
                        ObjectHelper.SetSubItem(ob, "DOWID", departmentObject.ID);
                        // DTRNU follows the same rule as CTRNU: 1 only when the picker returned
                        // true.
                        ObjectHelper.SetSubItem(ob, "DTRNU", isNumberedEnumeration == true ? 1 : 0);
                        // The marker is written only when both a source and a destination are set.
                        // BROKEN then chooses which marker: 0 gives the normal one and any other
                        // number gives the broken one. Convert.ToDecimal needs BROKEN to hold a
                        // number at this point.
                        if (ObjectHelper.GetSubItem(ob, "DMBID") != DBNull.Value && ObjectHelper.GetSubItem(ob, "CMBID") != DBNull.Value)
                        {
                            if (Convert.ToDecimal(ObjectHelper.GetSubItem(ob, "BROKEN")) == 0)
                                ObjectHelper.SetSubItem(ob, "ROWC", "#FF0000FF");
                            else
                                ObjectHelper.SetSubItem(ob, "ROWC", "#FFFF0000");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Empties all source columns of the selected rows. ROWC is cleared only when the
        /// destination is the external -1, because that marker depended on a source being present.
        /// A row with a real destination keeps its marker. For example, CMBID -1 with DMBID 7 ends
        /// with DMBID and ROWC both DBNull.
        /// </summary>
        void ClearDebitRegisterExecute()
        {
            foreach (object ob in SelectedItems)
            {
                ObjectHelper.SetSubItem(ob, "DMBID", DBNull.Value);
                ObjectHelper.SetSubItem(ob, "DMBST", DBNull.Value);
                ObjectHelper.SetSubItem(ob, "DREG", DBNull.Value);
                ObjectHelper.SetSubItem(ob, "DOWN", DBNull.Value);
                ObjectHelper.SetSubItem(ob, "DOWID", DBNull.Value);
                ObjectHelper.SetSubItem(ob, "DTRNU", DBNull.Value);
                // The DBNull test comes first, so Convert.ToDecimal never receives DBNull.
                if (ObjectHelper.GetSubItem(ob, "CMBID") != DBNull.Value && Convert.ToDecimal(ObjectHelper.GetSubItem(ob, "CMBID")) == -1)
                {
                    ObjectHelper.SetSubItem(ob, "ROWC", DBNull.Value);
                }
            }
        }
        #endregion SelectDebitRegisterExecuteCommand

        #region ClearCreditRegisterExecuteCommand

        /// <summary>   
        /// Команда обнуления регистра получателя для ценностей
        /// </summary>
        public ICommand ClearCreditRegisterExecuteCommand
        {
            get
            {
                if (clearCreditRegisterExecuteCommand == null)
                {
                    clearCreditRegisterExecuteCommand = new RDelegateCommand(ClearCreditRegisterExecute);
                    clearCreditRegisterExecuteCommand.Text = "Обнулить регистр получатель хранения ценности";
                }
                return clearCreditRegisterExecuteCommand;
            }
        }

        /// <summary>
        /// Empties every destination column and the marker on the selected rows. It is called by
        /// the clear command and by the destination handlers when a pick is not recognised. BROKEN
        /// is reset only in Mode 0, the only mode whose menu offers the broken-card picker that
        /// sets it.
        /// </summary>
        void ClearCreditRegisterExecute(object param)
        {
            foreach (object ob in SelectedItems)
            {
                ObjectHelper.SetSubItem(ob, "CMBID", DBNull.Value);
                ObjectHelper.SetSubItem(ob, "CMBST", DBNull.Value);
                ObjectHelper.SetSubItem(ob, "CREG", DBNull.Value);
                ObjectHelper.SetSubItem(ob, "COWID", DBNull.Value);
                ObjectHelper.SetSubItem(ob, "COWN", DBNull.Value);
                ObjectHelper.SetSubItem(ob, "COWID", DBNull.Value);
                ObjectHelper.SetSubItem(ob, "CTRNU", DBNull.Value);
                ObjectHelper.SetSubItem(ob, "ROWC", DBNull.Value);
                if (Mode == 0)
                {
                    ObjectHelper.SetSubItem(ob, "BROKEN", DBNull.Value);
                }
            }
        }
        #endregion ClearCreditRegisterExecuteCommand
        #endregion Commands

        #region Properties

        public bool IsReadOnly { get; set; }

        public bool EditAttributeClient { get; set; }

        public List<decimal> ListRegistersTypesID { get; set; }

        /// <summary>
        /// Defaults to 3 when unset. Assigning null makes the next read return 3 again, so the
        /// getter never returns null and the (decimal) casts in RunCalculate and
        /// CreateTreasureComplexTurnover are safe from null.
        /// </summary>
        public decimal? DebitTreasureState
        {
            get
            {
                if (debitTreasureState == null)
                    debitTreasureState = 3;
                return debitTreasureState;
            }
            set
            {
                debitTreasureState = value;
            }
        }

        /// <summary>
        /// Defaults to 1 when unset. pModes 1 and 5 use it as the destination state, and
        /// RunCalculate and DefineDestinationByID use it as a fallback state.
        /// </summary>
        public decimal? CreditTreasureState
        {
            get
            {
                if (creditTreasureState == null)
                    creditTreasureState = 1;
                return creditTreasureState;
            }
            set
            {
                creditTreasureState = value;
            }
        }

        /// <summary>
        /// Defaults to 2 when unset. It is the destination state for broken cards under pMode 2.
        /// </summary>
        public decimal? CreditTreasureStateBroken
        {
            get
            {
                if (creditTreasureStateBroken == null)
                    creditTreasureStateBroken = 2;
                return creditTreasureStateBroken;
            }
            set
            {
                creditTreasureStateBroken = value;
            }
        }

        /// <summary>
        /// Screen mode. Modes 0, 1 and 2 each have their own menu layout, row set, bank-operation
        /// source and posting code. The posting command does nothing for any other value.
        /// </summary>
        public int Mode { get; set; }

        /// <summary>
        /// When set, the choice tree supplies destinations, both after each fill and in place of
        /// the pickers outside Mode 0.
        /// </summary>
        public decimal? DefineDestinationTreeID { get; set; }

        /// <summary>
        /// The getter loads the tree once by DefineDestinationTreeID when the ID is positive and
        /// caches it. A null or non-positive ID gives null. The setter keeps the ID in step with
        /// the object and raises the notification only when a different instance is assigned.
        /// </summary>
        public RNamedListOfChoice DefineDestinationTree
        {

            get
            {
                if (objDefineDestinationTree == null)
                {
                    if (DefineDestinationTreeID != null && DefineDestinationTreeID.Value > 0)
                    {
                        objDefineDestinationTree = RBusinessObjectFactory.Current.GetObject<RNamedListOfChoice>(DefineDestinationTreeID.Value);
                    }
                }
                return objDefineDestinationTree;
            }
            set
            {
                if (!ReferenceEquals(objDefineDestinationTree, value))
                {
                    objDefineDestinationTree = value;

                    if (objDefineDestinationTree == null)
                        DefineDestinationTreeID = null;
                    else
                        DefineDestinationTreeID = objDefineDestinationTree.ID;
                    this.NotifyPropertyChanged(() => objDefineDestinationTree);

                }
            }
        }

        /// <summary>
        /// Copied into each new complex turnover's IncompletedTurnover. When true, the credit side
        /// gets only its storing place, with no treasure, state, numbering or starting count.
        /// </summary>
        public bool MakeIncompleteTurn { get; set; }

        /// <summary>
        /// When true, RunCalculate's grouping matches on the credit turnover's treasure, state and
        /// storing place. When false, it matches on the debit turnover's treasure and state only.
        /// Each posting command sets it to true before calling RunCalculate.
        /// </summary>
        public bool OtherRegistr { get; set; }

        /// <summary>
        /// This flag and the other private IsEnable flags below are recomputed by
        /// SetEnabledMenuItem each time the context menu is built. They only feed the menu items'
        /// Enabled values.
        /// </summary>
        private bool IsEnableSetCreditRegister { get; set; }

        private bool IsEnableSetCreditExternalRegister { get; set; }

        private bool IsEnableSetCreditRegisterBroken { get; set; }

        /// <summary>
        /// Computed on every read rather than stored. It is true only in Mode 2, with no preset
        /// CreditRegister, when at least one selected row has a destination. The setter ignores the
        /// value it is given.
        /// </summary>
        private bool IsEnableClearCreditRegister
        {
            get
            {
                if (Mode == 2)
                {
                    if (CreditRegister == null)
                    {
                        foreach (object item in SelectedItems)
                        {
                            if (ObjectHelper.GetSubItem(item, "CMBID") != DBNull.Value)
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
            set
            {

            }
        }

        private bool IsEnableTurnoverExecute { get; set; }

        private bool IsEnableTurnoverExternalExecute { get; set; }

        private bool IsEnableTurnoverBrokenCardExecute { get; set; }

        /// <summary>
        /// Resolved once and then cached. It first looks for registered treasure states of the
        /// employee (ScriptState.EMID) as a user account, then of the workstation
        /// (ScriptState.OFID), and the first with any states wins. If neither has states it throws,
        /// and because the field stays 0 the lookup runs again on the next read.
        /// </summary>
        public decimal CurrentRegisterTypeID
        {
            get
            {
                if (currentRegisterTypeID == 0)
                {
                    RRegistersTreasureState registersTreasureState = new RRegistersTreasureState(ScriptState.EMID, (decimal)TypeId.T110userAccount);
                    objRegistersTreasureStates = new RRegistersTreasureStates(registersTreasureState);
                    objRegistersTreasureStates.Load();

                    if (objRegistersTreasureStates.Count > 0)
                    {
                        // The getter itself yields only the user-account or the workstation type.
                        // Any other type, such as the department, can come only from the setter.
                        currentRegisterTypeID = TypeId.T110userAccount;
                    }
                    else
                    {
                        registersTreasureState = new RRegistersTreasureState(ScriptState.OFID, (decimal)TypeId.T100treasurerWorkstation);
                        objRegistersTreasureStates = new RRegistersTreasureStates(registersTreasureState);
                        objRegistersTreasureStates.Load();
                        if (objRegistersTreasureStates.Count > 0)
                        {
                            currentRegisterTypeID = TypeId.T100treasurerWorkstation;
                        }
                        else
                            throw new RGeneralException("Не определено средство хранения или нет доступных видов ценностей, с которыми разрешена работа!" + '\n' + " Возможные причины:" + '\n' + "- для ценностей, по которым ведутся регистры для данного средства хранения нет зарегистрированных регистров," + '\n' + "- для ценностей, по которым регистры не ведутся для данного средства хранения не задано хранилище," + '\n' + "- для ценностей, по которым регистры не ведутся для данного средства хранения зарегистрированы регистры.");
                    }
                }
                return currentRegisterTypeID;
            }
            set
            {
                currentRegisterTypeID = value;
            }
        }

        public RObject CurrentRegister
        {
            get
            {
                // Looked up lazily outside Mode 0 by the resolved type: the user for EMID, the
                // workstation for OFID or the department for OWID. In Mode 0 it stays null unless
                // assigned. The department branch is reachable only after CurrentRegisterTypeID
                // was set to that type.
                if (currentRegister == null && Mode != 0)
                {
                    if (CurrentRegisterTypeID == TypeId.T110userAccount)
                        currentRegister = (RObject)QUARATOR.Business.BankTopology.RUser.GetUser(ScriptState.EMID);
                    else if (CurrentRegisterTypeID == TypeId.T100treasurerWorkstation)
                        currentRegister = RWorkstation.GetWorkstation(ScriptState.OFID);
                    else if (CurrentRegisterTypeID == TypeId.T132department)
                        currentRegister = RDepartment.GetDepartment(ScriptState.OWID);
                    else
                        throw new RGeneralException("Не определено средство хранения или нет доступных видов ценностей, с которыми разрешена работа!" + '\n' + " Возможные причины:" + '\n' + "- для ценностей, по которым ведутся регистры для данного средства хранения нет зарегистрированных регистров," + '\n' + "- для ценностей, по которым регистры не ведутся для данного средства хранения не задано хранилище," + '\n' + "- для ценностей, по которым регистры не ведутся для данного средства хранения зарегистрированы регистры.");
                }
                return currentRegister;
            }
            set
            {
                currentRegister = value;
            }
        }

        /// <summary>
        /// Builds a labelled "ID / name" text by register type, with workstations showing
        /// WorkPlaceName. A null register or any other type gives null. Reading it can trigger the
        /// CurrentRegister lookup and its exception.
        /// </summary>
        public string CurrentRegisterName
        {
            get
            {
                if (CurrentRegister != null)
                {
                    if (CurrentRegister.TypeID == TypeId.T110userAccount)
                        return "Сотрудник: " + CurrentRegister.ID + " / " + CurrentRegister.Name;
                    if (CurrentRegister.TypeID == TypeId.T100treasurerWorkstation)
                        return "Рабочее место: " + CurrentRegister.ID + " / " + ((RWorkstation)CurrentRegister).WorkPlaceName;
                    if (CurrentRegister.TypeID == TypeId.T132department)
                        return "Подразделение: " + CurrentRegister.ID + " / " + CurrentRegister.Name;
                }
                return null;
            }
        }

        /// <summary>
        /// Uses the same type dispatch as CurrentRegisterName to return the register's department.
        /// That is the registration department for a user, the owner department for a workstation,
        /// or the register itself for a department.
        /// </summary>
        public IDepartment CurrentRegisterDepartment
        {
            get
            {
                if (CurrentRegister != null)
                {
                    if (CurrentRegister.TypeID == TypeId.T110userAccount)
                        return ((RUser)CurrentRegister).RegistrationDepartment;
                    else if (CurrentRegister.TypeID == TypeId.T100treasurerWorkstation)
                        return ((RWorkstation)CurrentRegister).OwnerDepartment;
                    else if (CurrentRegister.TypeID == TypeId.T132department)
                        return (RDepartment)CurrentRegister;
                }
                return null;
            }
        }

        /// <summary>
        /// Preset destination. When set, DefineDestinationByID fills matching rows after each fill,
        /// the destination pickers start from it, and SetEnabledMenuItem disables the plain
        /// destination picker item.
        /// </summary>
        public RObject CreditRegister
        {
            get;
            set;
        }

        /// <summary>
        /// This ID and the two register type IDs below are passed unchanged to the register picker.
        /// </summary>
        public decimal? DepartmentID { get; set; }

        public long? CreditRegisterTypeID { get; set; }

        public long? DebitRegisterTypeID { get; set; }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Формирует меню 
        /// </summary>
        protected override ObservableCollection<object> VirtGetContextMenuItems()
        {
            ObservableCollection<object> contextMenuItems = new ObservableCollection<object>();
            if (IsContextMenuOpened)
            {
                // Runs before any item is created, because each item copies its flag's value once
                // at creation.
                SetEnabledMenuItem();
                //добавляем сепаратор
                contextMenuItems.Add(RViewModelSeparator.Empty);
                RViewModelMenuItem item = null;
                if (Mode == 0)
                {
                    item = new RViewModelMenuItem();
                    item.Header = ((RDelegateCommand)SelectCreditRegisterExecuteCommand).Text;
                    item.ItemCommand = SelectCreditRegisterExecuteCommand;
                    item.Enabled = IsEnableSetCreditRegister;
                    contextMenuItems.Add(item);

                    item = new RViewModelMenuItem();
                    item.Header = ((RDelegateCommand)SetExternalCreditRegisterExecuteCommand).Text;
                    item.ItemCommand = SetExternalCreditRegisterExecuteCommand;
                    item.Enabled = IsEnableSetCreditExternalRegister;
                    contextMenuItems.Add(item);

                    item = new RViewModelMenuItem();
                    item.Header = ((RDelegateCommand)SelectCreditRegisterBrokenExecuteCommand).Text;
                    item.ItemCommand = SelectCreditRegisterBrokenExecuteCommand;
                    item.Enabled = IsEnableSetCreditRegisterBroken;
                    contextMenuItems.Add(item);

                    contextMenuItems.Add(RViewModelSeparator.Empty);

                    item = new RViewModelMenuItem();
                    item.Header = ((RDelegateCommand)SelectDebitRegisterExecuteCommand).Text;
                    item.ItemCommand = SelectDebitRegisterExecuteCommand;
                    contextMenuItems.Add(item);
                    contextMenuItems.Add(RViewModelSeparator.Empty);
                }
                if (Mode == 2)
                {
                    item = new RViewModelMenuItem();
                    item.Header = ((RDelegateCommand)SelectCreditRegisterExecuteCommand).Text;
                    item.ItemCommand = SelectCreditRegisterExecuteCommand;
                    item.Enabled = IsEnableSetCreditRegister;
                    contextMenuItems.Add(item);

                    item = new RViewModelMenuItem();
                    // The clear item is the only one given an icon.
                    item.Icon = Images.Clear16X16BitmapImage;
                    item.Header = ((RDelegateCommand)ClearCreditRegisterExecuteCommand).Text;
                    item.ItemCommand = ClearCreditRegisterExecuteCommand;
                    item.Enabled = IsEnableClearCreditRegister;
                    contextMenuItems.Add(item);
                }

                // The main posting command appears in every Mode. Its Enabled value depends on the
                // rows as judged by SetEnabledMenuItem.
                item = new RViewModelMenuItem();
                item.Header = ((RDelegateCommand)TurnoverExecuteCommand).Text;
                item.ItemCommand = TurnoverExecuteCommand;
                item.Enabled = IsEnableTurnoverExecute;
                contextMenuItems.Add(item);

                if (Mode == 0)
                {
                    item = new RViewModelMenuItem();
                    item.Header = ((RDelegateCommand)TurnoverBrokenCardExecuteCommand).Text;
                    item.ItemCommand = TurnoverBrokenCardExecuteCommand;
                    item.Enabled = IsEnableTurnoverBrokenCardExecute;
                    contextMenuItems.Add(item);

                    item = new RViewModelMenuItem();
                    item.Header = ((RDelegateCommand)TurnoverExternalExecuteCommand).Text;
                    item.ItemCommand = TurnoverExternalExecuteCommand;
                    item.Enabled = IsEnableTurnoverExternalExecute;
                    contextMenuItems.Add(item);
                }

                contextMenuItems.Add(RViewModelSeparator.Empty);
                // Resets the base class's rebuild flag after a full build.
                m_bRebuildMenu = false;
            }
            return contextMenuItems;
        }

        #region RunCalculate
        /// <summary>
        /// Posts the grid in one transaction. It obtains the bank operation, filters rows by pMode
        /// and builds one operation document from the first accepted row. It then groups rows into
        /// complex turnovers, stamps source rows in Mode 0, saves and commits. An RGeneralException
        /// rolls back and is shown to the user; any other exception rolls back and propagates.
        /// </summary>
        void RunCalculate(int pMode)
        {
            #region local variable
            ROperationDocument tempOperDoc = null;
            RTreasureComplexTurnoverList objTreasureComplexTurnoverList = new RTreasureComplexTurnoverList();
            // The transaction is begun before the try block, so both catch blocks can roll it
            // back. The error collection is cleared so that only errors from this run are
            // reported.
            IRSaveProvider objSaveProvider = REnvironment.Current.SaveProviderPool.GetProvider();
            objSaveProvider.BeginTransaction(ScriptState);
            objSaveProvider.ErrorCollection.Clear();
            #endregion local variable
            try
            {

                // In Mode 0 a new bank operation is created inside this transaction. In the other
                // modes the running script's operation is reused.
                IBankOperation objBOType = GetBankOperation(objSaveProvider, pMode);
                // Mode 1 posts only the selected rows. Modes 0 and 2 walk the whole collection and
                // rely on the filter below to pick rows.
                foreach (object item in Mode == 1 ? SelectedItems : SqlCollection)
                {
                    decimal? CRegisterID = null;
                    decimal? DRegisterID = null;
                    decimal? COWID = null;
                    long? CRegisterTypeID = null;
                    decimal? DOWID = null;
                    long? DRegisterTypeID = null;
                    bool DIsNumberedEnumeration = false;
                    bool CIsNumberedEnumeration = false;

                    // -1 stands for "not given" for treasure and state. DBNull.ToString() returns
                    // an empty string, so empty cells leave these and the nullable IDs at their
                    // defaults.
                    decimal treasureStateID = -1;
                    decimal treasureID = -1;
                    if (!String.IsNullOrWhiteSpace((ObjectHelper.GetSubItem(item, "T75TRID")).ToString()))
                    {
                        treasureID = Convert.ToDecimal(ObjectHelper.GetSubItem(item, "T75TRID"));
                    }
                    if (!String.IsNullOrWhiteSpace((ObjectHelper.GetSubItem(item, "CMBID")).ToString()))
                    {
                        CRegisterID = Convert.ToDecimal(ObjectHelper.GetSubItem(item, "CMBID"));
                    }
                    if (!String.IsNullOrWhiteSpace((ObjectHelper.GetSubItem(item, "DMBID")).ToString()))
                    {
                        DRegisterID = Convert.ToDecimal((ObjectHelper.GetSubItem(item, "DMBID")).ToString());
                    }
                    //Если ИС && ИЦ && КС
                    if (!(CRegisterID != null && treasureID != -1 && DRegisterID != null && (pMode == 4 || pMode == 3)))
                    {
                        //Если ВО && МКР
                        if (!(pMode == 1 && CRegisterID != null && CRegisterID != ((decimal?)(-1)) && (ObjectHelper.GetSubItem(item, "BROKEN") == DBNull.Value || Convert.ToDecimal(ObjectHelper.GetSubItem(item, "BROKEN")) != 1)))
                        {
                            //Если МКР && ОТО 
                            if (!(pMode == 2 && CRegisterID != ((decimal?)(-1)) && CRegisterID != null && Convert.ToDecimal(ObjectHelper.GetSubItem(item, "BROKEN")) == 1))
                            {
                                //Если ВО-ВрС && ОТО && Пользовательский-МР 
                                if (!(pMode == 5 && ((CRegisterID == ((decimal?)(-1)) && (DRegisterID != null)))))
                                {
                                    // Reached only when the row meets none of the accepting rules.
                                    // Those rules are: pMode 3 or 4 with source, destination and
                                    // treasure all present; pMode 1 with a real destination and
                                    // BROKEN empty or not 1; pMode 2 with a real destination and
                                    // BROKEN 1; pMode 5 with destination -1 and a source. For
                                    // example, CMBID 10 with BROKEN 1 is skipped under pMode 1 and
                                    // accepted under pMode 2.
                                    continue;
                                }
                            }
                        }
                    }

                    // The row's own state wins. Otherwise pModes 1 and 5 fall back to
                    // CreditTreasureState and pMode 2 to CreditTreasureStateBroken, while pModes 3
                    // and 4 keep -1.
                    if ((ObjectHelper.GetSubItem(item, "T74TRST") != null) && (!String.IsNullOrWhiteSpace((ObjectHelper.GetSubItem(item, "T74TRST")).ToString())))
                    {
                        treasureStateID = Convert.ToDecimal(ObjectHelper.GetSubItem(item, "T74TRST"));
                    }
                    else if (pMode == 1 || pMode == 5)
                    {
                        treasureStateID = (decimal)CreditTreasureState;
                    }
                    else if (pMode == 2)
                    {
                        treasureStateID = (decimal)CreditTreasureStateBroken;
                    }
                    if (!String.IsNullOrWhiteSpace((ObjectHelper.GetSubItem(item, "COWID")).ToString()))
                    {
                        COWID = Convert.ToDecimal((ObjectHelper.GetSubItem(item, "COWID")).ToString());
                    }
                    if (!String.IsNullOrWhiteSpace((ObjectHelper.GetSubItem(item, "CMBST")).ToString()))
                    {
                        CRegisterTypeID = Convert.ToInt64((ObjectHelper.GetSubItem(item, "CMBST")).ToString());
                    }
                    if (!String.IsNullOrWhiteSpace((ObjectHelper.GetSubItem(item, "DOWID")).ToString()))
                    {
                        DOWID = Convert.ToDecimal((ObjectHelper.GetSubItem(item, "DOWID")).ToString());
                    }
                    if (!String.IsNullOrWhiteSpace((ObjectHelper.GetSubItem(item, "DMBST")).ToString()))
                    {
                        DRegisterTypeID = Convert.ToInt64((ObjectHelper.GetSubItem(item, "DMBST")).ToString());
                    }
                    if (!String.IsNullOrWhiteSpace((ObjectHelper.GetSubItem(item, "DTRNU")).ToString()))
                    {
                        // A numbering flag is true only for the text "1", which matches the 1 or 0
                        // written by the pickers and by DefineDestinationByID.
                        DIsNumberedEnumeration = ((ObjectHelper.GetSubItem(item, "DTRNU")).ToString()) == "1";
                    }
                    if (!String.IsNullOrWhiteSpace((ObjectHelper.GetSubItem(item, "CTRNU")).ToString()))
                    {
                        CIsNumberedEnumeration = ((ObjectHelper.GetSubItem(item, "CTRNU")).ToString()) == "1";
                    }
                    // The operation document is created from the first accepted row only, and
                    // every turnover in this run references it.
                    if (tempOperDoc == null)
                    {
                        tempOperDoc = CreateOperationDocument(objSaveProvider, objBOType, COWID, CRegisterTypeID, CRegisterID, DOWID, DRegisterTypeID, DRegisterID);
                    }
                    else if (Mode == 0)//проверка ДДО на соот
                    {
                        // In Mode 0 each further row must carry the same source/destination pair
                        // as the document, with an external -1 or a missing side compared as 0.
                        // For example, if the document came from source 7 with an external
                        // destination, a later row with source 8 throws and the whole run rolls
                        // back.
                        if (tempOperDoc.PrimaryObjectBaseTypeID == (DRegisterID == -1 ? 0 : DRegisterTypeID ?? 0)
                            && tempOperDoc.PrimaryObjectID == (DRegisterID == -1 ? 0 : DRegisterID ?? 0)
                            && tempOperDoc.SecondaryObjectBaseTypeID == (CRegisterID == -1 ? 0 : CRegisterTypeID ?? 0)
                            && tempOperDoc.SecondaryObjectID == (CRegisterID == -1 ? 0 : CRegisterID ?? 0))
                        {
                        }
                        else
                            throw new RGeneralException("В рамках учета карт пара регистр источник - регистр получатель должна быть уникальна.");
                    }

                    // Finds an existing complex turnover for this row. With OtherRegistr true, a
                    // match needs the same treasure and state on the credit side and the same
                    // storing place, where a null place matches only CRegisterID -1. It also needs
                    // the same register type unless the place is null. For example, three rows
                    // with treasure 5, state 1 and destination 10 share one turnover.
                    RTreasureComplexTurnover treasureComplexTurnover = objTreasureComplexTurnoverList.FirstOrDefault(t =>
                    {
                        decimal teasureID = OtherRegistr ? t.CreditTreasureTurnover.TypicalTreasure.ID : t.DebitTreasureTurnover.TypicalTreasure.ID;
                        if (teasureID == treasureID)
                        {
                            decimal teasureStateID = OtherRegistr ? t.CreditTreasureTurnover.TypicalTreasureState.TypicalState.StateID : t.DebitTreasureTurnover.TypicalTreasureState.TypicalState.StateID;
                            if (teasureStateID == treasureStateID)
                            {
                                if (!OtherRegistr || (t.CreditTreasureTurnover.TreasureStoringPlace == null ? CRegisterID == -1 : t.CreditTreasureTurnover.TreasureStoringPlace.ID == CRegisterID))
                                {
                                    if (!OtherRegistr || t.CreditTreasureTurnover.TreasureStoringPlace == null || t.CreditTreasureTurnover.TreasureStoringPlace.TypeID == CRegisterTypeID)
                                        return true;
                                }
                            }
                        }
                        return false;
                    });
                    // No match was found, so a new complex turnover is built for this combination
                    // and kept in the list for later rows.
                    if (treasureComplexTurnover == null)
                    {
                        treasureComplexTurnover = CreateTreasureComplexTurnover(DRegisterTypeID, DRegisterID, CRegisterTypeID,
                                                                                CRegisterID, DIsNumberedEnumeration,
                                                                                CIsNumberedEnumeration, treasureStateID,
                                                                                treasureID, tempOperDoc, pMode);

                        objTreasureComplexTurnoverList.Add(treasureComplexTurnover);
                    }

                    // A per-card treasure record carrying the card number from B31P002 is added
                    // only when either side keeps numbered registers.
                    if (CIsNumberedEnumeration || DIsNumberedEnumeration)
                    {
                        CreateTreasure(treasureComplexTurnover, (ObjectHelper.GetSubItem(item, "B31P002")).ToString(), tempOperDoc);
                    }

                    // Each accepted row adds one unit to each side that exists. In the example
                    // above, both counts end at 3.
                    if (treasureComplexTurnover.DebitTreasureTurnover != null)
                        treasureComplexTurnover.DebitTreasureTurnover.TreasureUnitCount = treasureComplexTurnover.DebitTreasureTurnover.TreasureUnitCount + 1;

                    if (treasureComplexTurnover.CreditTreasureTurnover != null)
                        treasureComplexTurnover.CreditTreasureTurnover.TreasureUnitCount = treasureComplexTurnover.CreditTreasureTurnover.TreasureUnitCount + 1;

                    // In Mode 0 the row's record in table N22 or B98 is stamped with the negated
                    // bank operation ID. A failed stamp throws and rolls everything back. Any
                    // other TableName is not stamped.
                    if (Mode == 0)
                    {
                        if ((ObjectHelper.GetSubItem(item, "TableName")).ToString() == "N22")
                        {
                            UpdateN22(objBOType, objSaveProvider, (ObjectHelper.GetSubItem(item, "TblRowid")).ToString());
                        }
                        else if ((ObjectHelper.GetSubItem(item, "TableName")).ToString() == "B98")
                        {
                            UpdateB98(objBOType, objSaveProvider, (ObjectHelper.GetSubItem(item, "TblRowid")).ToString());
                        }
                    }
                }
                ((IBaseObject)objBOType).Save(objSaveProvider);
                // Saved only after the loop: the bank operation first, then every complex
                // turnover, then the commit. Any exception thrown by a row therefore commits
                // nothing.
                objTreasureComplexTurnoverList.Save(objSaveProvider);
                objSaveProvider.Commit();
                if (Mode == 0)
                {
                    // Mode 0 hands the new bank operation to the operation engine, and the screen
                    // closes in activity_Terminated when it ends. The other modes close
                    // immediately.
                    OperationEngineHelper.ExecuteBankOperation(objBOType, activity_Terminated);
                }
                else
                {
                    this.OnOkCommand();
                }


            }
            catch (RGeneralException ex)
            {
                // Business errors are shown to the user after the rollback and are not rethrown.
                objSaveProvider.Rollback();
                ShowErrors(ex);
            }
            catch (Exception)
            {
                objSaveProvider.Rollback();
                throw;
            }
            finally
            {
                // The provider is disposed on success and on failure alike.
                objSaveProvider.Dispose();
            }
        }
        #endregion RunCalculate

        /// <summary>
        /// Does nothing outside Mode 0. In Mode 0 it throws when another row, compared through
        /// TblRowid, has the same destination and source IDs and types. Those four columns are
        /// compared as text.
        /// </summary>
        void CheckSourceDestination(object row)
        {
            if (Mode == 0)
            {
                foreach (CYDALIXDataRowWrapper item in SqlCollection)
                {
                    if ((ObjectHelper.GetSubItem(row, "CMBID")).ToString() == (ObjectHelper.GetSubItem(item, "CMBID")).ToString() &&
                        (ObjectHelper.GetSubItem(row, "DMBID")).ToString() == (ObjectHelper.GetSubItem(item, "DMBID")).ToString() &&
                        (ObjectHelper.GetSubItem(row, "CMBST")).ToString() == (ObjectHelper.GetSubItem(item, "CMBST")).ToString() &&
                        (ObjectHelper.GetSubItem(row, "DMBST")).ToString() == (ObjectHelper.GetSubItem(item, "DMBST")).ToString() &&
                        ObjectHelper.GetSubItem(row, "TblRowid") != ObjectHelper.GetSubItem(item, "TblRowid"))
                        throw new RGeneralException("В рамках учета карт пара регистр источник - регистр получатель должна быть уникальна.");
                }
            }
        }

        /// <summary>
        /// Writes the negated bank operation ID against the B98 row named by rowid. At least one
        /// record must be updated; if none is, it throws with the message that an accounting
        /// operation is already running for the card. It never returns false.
        /// </summary>
        bool UpdateB98(IBankOperation bankOperation, IRSaveProvider provider, string rowid)
        {
            RSetRegistOperationIDb98 rSetRegOperIDb98 = new RSetRegistOperationIDb98(-bankOperation.ID, rowid);
            rSetRegOperIDb98.Execute(provider);
            if (rSetRegOperIDb98.CountRecordUpdated > 0)
            {
                return true;
            }
            else
                throw new RGeneralException("По карте уже запущена операция учета на регистрах.");
        }

        /// <summary>
        /// Same contract as UpdateB98, applied to the N22 row named by rowid.
        /// </summary>
        bool UpdateN22(IBankOperation bankOperation, IRSaveProvider provider, string rowid)
        {
            RSetRegistOperationIDn22 rSetRegOperIDn22 = new RSetRegistOperationIDn22(-bankOperation.ID, rowid);
            rSetRegOperIDn22.Execute(provider);
            if (rSetRegOperIDn22.CountRecordUpdated > 0)
            {
                return true;
            }
            else
                throw new RGeneralException("По карте уже запущена операция учета на регистрах.");
        }

        /// <summary>
        /// In Mode 0 it maps pMode 1, 2 and 5 to three typical operations found by system name. It
        /// loads the chosen one and creates a new bank operation with default start options in the
        /// given provider. Any other pMode gives null. The other modes return
        /// ScriptState.BankOperation unchanged.
        /// </summary>
        IBankOperation GetBankOperation(IRSaveProvider provider, int pMode)
        {
            if (Mode == 0)
            {
                //тип операции
                decimal? typeOperation = null;
                if (pMode == 1)
                    typeOperation = (decimal)RTypicalOperation.GetOPTPBySystemName(TypicalOperationSystemName.KRKBParam27);
                else if (pMode == 2)
                    typeOperation = (decimal)RTypicalOperation.GetOPTPBySystemName(TypicalOperationSystemName.KRKB3925Param27);
                else if (pMode == 5)
                    typeOperation = (decimal)RTypicalOperation.GetOPTPBySystemName(TypicalOperationSystemName.KRKB3925OOParam27);

                if (typeOperation != null)
                {
                    RTypicalOperation operation = new RTypicalOperation((decimal)typeOperation);
                    operation.Load();
                    return this.OperationEngineHelper.CreateBankOperation(provider, operation, null, null, StartBankOperationOptions.Default);
                }
                else return null;
            }
            else
                return ScriptState.BankOperation;
        }


        /// <summary>
        /// Создает документ операции 
        /// </summary>
        /// <param name="CDepartmentID">Идентификатор департамента принявшего сторону для передачи ценностей и отвечающего за бухгалтерский учет</param>
        /// <param name="CRegisterTypeID">Тип объекта распорядителя учета на регистрах (счете П2) стороны-получателя ценности</param>
        /// <param name="CRegisterID">Идентификатор объекта распорядителя учета на регистрах (счете П2) стороны-получателя ценности</param>
        /// <param name="DDepartmentID">Идентификатор департамента принявшего сторону для передачи ценностей и отвечающего за бухгалтерский учет</param>
        /// <param name="DRegisterTypeID">Тип объекта распорядителя учета на регистрах (счете П2) стороны-отправителя ценности</param>
        /// <param name="DRegisterID">Идентификатор объекта распорядителя учета на регистрах (счете П2) стороны-отправителя ценности</param>
        ROperationDocument CreateOperationDocument(IRSaveProvider provider, IBankOperation bankOperation,
                                                   decimal? CDepartmentID, long? CRegisterTypeID, decimal? CRegisterID,
                                                   decimal? DDepartmentID, long? DRegisterTypeID, decimal? DRegisterID)
        {

            // The document is created as new for the given bank operation.
            ROperationDocument operationDocument = new ROperationDocument(bankOperation);
            operationDocument.New = true;

            // Each side is filled only for a real register: an external -1, or a missing ID or
            // type, leaves that side unassigned. The destination department is cast directly,
            // while the source department falls back to 0.
            if (CRegisterID != (-1) && CRegisterID != null && CRegisterTypeID != null)
            {
                operationDocument.SecondaryObjectDivisionID = (decimal)CDepartmentID;
                operationDocument.SecondaryObjectBaseTypeID = (long)CRegisterTypeID;
                operationDocument.SecondaryObjectID = (decimal)CRegisterID;
            }

            if (DRegisterID != (-1) && DRegisterID != null && DRegisterTypeID != null)
            {
                operationDocument.PrimaryObjectDivisionID = DDepartmentID ?? 0;
                operationDocument.PrimaryObjectBaseTypeID = (long)DRegisterTypeID;
                operationDocument.PrimaryObjectID = (decimal)DRegisterID;
            }
            // Outside Mode 0 the document type and phase come from the running script. In Mode 0
            // they come from the new bank operation, with phase 1.
            if (this.Mode != 0)
            {
                operationDocument.TypicalOperationDocumentID = ScriptState.IDTP;
                operationDocument.CreatedPhase = ScriptState.PHID;
            }
            else
            {
                operationDocument.TypicalOperationDocumentID = (decimal)bankOperation.TypicalOperationDocumentID;
                operationDocument.CreatedPhase = 1;
            }
            // Saved now within the caller's transaction. The turnovers and treasures built
            // afterwards copy its ID and CreatedPhase.
            operationDocument.Save(provider);
            return operationDocument;
        }

        /// <summary>
        /// Builds an unsaved complex turnover with a fresh sequence ID, tied to the document's
        /// operation, ID and phase. A credit side is added whenever CRegisterID is present, and a
        /// debit side when both the source ID and type are present. Unit counts start at 0 and
        /// RunCalculate raises them.
        /// </summary>
        RTreasureComplexTurnover CreateTreasureComplexTurnover(decimal? DRegisterTypeID, decimal? DRegisterID,
                                                                decimal? CRegisterTypeID, decimal? CRegisterID,
                                                                bool DIsNumberedEnumeration, bool CIsNumberedEnumeration,
                                                                decimal treasureStateID, decimal treasureID, ROperationDocument operDoc, int pMode)
        {
            // A sequence value is drawn on each call, which means once per distinct group in
            // RunCalculate.
            GetTreasureComplexTurnoverSeqID getTreasureComplexTurnoverSeqID = new GetTreasureComplexTurnoverSeqID();
            getTreasureComplexTurnoverSeqID.Execute();

            RTreasureComplexTurnover treasureComplexTurnover = new RTreasureComplexTurnover(true);
            treasureComplexTurnover.New = true;
            treasureComplexTurnover.ID = getTreasureComplexTurnoverSeqID.SeqID;
            treasureComplexTurnover.PhaseID = operDoc.CreatedPhase;
            treasureComplexTurnover.TypeID = TypeId.T1068treasureComplexTurnover;
            treasureComplexTurnover.OperationID = operDoc.BankOperation.ID;
            treasureComplexTurnover.OperationDocumentID = operDoc.ID;
            // IncompletedTurnover is taken from MakeIncompleteTurn for every turnover built in
            // this run.
            treasureComplexTurnover.IncompletedTurnover = MakeIncompleteTurn;
            RTypicalTreasure treasureType = RBusinessObjectFactory.Current.GetObject(treasureID, typeof(RTypicalTreasure)) as RTypicalTreasure;
            if (CRegisterID != null)
            {
                treasureComplexTurnover.CreditTreasureTurnover = new RTreasureTurnover(false, treasureComplexTurnover);
                // An external destination of -1 keeps a credit turnover without a storing place.
                // RunCalculate's grouping depends on that null place to recognise external rows.
                if (CRegisterID != (-1))
                {
                    treasureComplexTurnover.CreditTreasureTurnover.TreasureStoringPlace = new RObject((decimal)CRegisterID, (long)CRegisterTypeID);
                }

                // Incomplete turnovers skip the credit side's numbering, treasure, state and
                // count.
                if (!treasureComplexTurnover.IncompletedTurnover)
                {
                    treasureComplexTurnover.CreditTreasureTurnover.PiecesRegister = CIsNumberedEnumeration;
                    treasureComplexTurnover.CreditTreasureTurnover.TypicalTreasure = treasureType;
                    treasureComplexTurnover.CreditTreasureTurnover.TreasureUnitCount = 0;
                    // State choice for the credit side: pModes 1 and 5 use CreditTreasureState,
                    // pMode 2 uses CreditTreasureStateBroken, and pModes 3 and 4 use the row's own
                    // state.
                    if (pMode == 1 || pMode == 5)
                    {
                        treasureComplexTurnover.CreditTreasureTurnover.TypicalTreasureState = treasureType.States.Find((decimal)CreditTreasureState);
                    }
                    else if (pMode == 2)
                    {
                        treasureComplexTurnover.CreditTreasureTurnover.TypicalTreasureState = treasureType.States.Find((decimal)CreditTreasureStateBroken);
                    }
                    else
                        treasureComplexTurnover.CreditTreasureTurnover.TypicalTreasureState = treasureType.States.Find(treasureStateID);
                }
            }
            if (DRegisterID != null && DRegisterTypeID != null)
            {
                RTreasureTurnover debitTreasureTurnover = new RTreasureTurnover(true, treasureComplexTurnover);
                debitTreasureTurnover.TreasureStoringPlace = new RObject((decimal)DRegisterID, (long)DRegisterTypeID);
                debitTreasureTurnover.PiecesRegister = DIsNumberedEnumeration;
                debitTreasureTurnover.TypicalTreasure = treasureType;
                debitTreasureTurnover.TreasureUnitCount = 0;
                // State choice for the source side: DebitTreasureState for pModes 1, 2 and 5,
                // otherwise the row's own state.
                if (pMode == 1 || pMode == 2 || pMode == 5)
                {
                    debitTreasureTurnover.TypicalTreasureState = treasureType.States.Find((decimal)DebitTreasureState);
                }
                else
                    debitTreasureTurnover.TypicalTreasureState = treasureType.States.Find(treasureStateID);
                treasureComplexTurnover.DebitTreasureTurnover = debitTreasureTurnover;
            }
            return treasureComplexTurnover;
        }

        /// <summary>
        /// Adds a one-unit treasure record for a single card to the credit side's list, copying
        /// that side's treasure type and state. It reads CreditTreasureTurnover, so the complex
        /// turnover must have a credit side. Mode 0 flags the record Credit and the other modes
        /// Debit.
        /// </summary>
        void CreateTreasure(RTreasureComplexTurnover treasureComplexTurnover, string cardNumber, ROperationDocument operDoc)
        {
            RTreasure treasure = new RTreasure(true);
            treasure.New = true;
            treasure.PhaseID = operDoc.CreatedPhase;
            treasure.OperationID = operDoc.BankOperation.ID;
            treasure.TypeID = (long)TypeId.T17treasure;
            treasure.ComplexTurnover = treasureComplexTurnover;
            treasure.TypicalTreasure = treasureComplexTurnover.CreditTreasureTurnover.TypicalTreasure;
            treasure.DebitCredit = Mode == 0 ? TreasureDebitCreditFlag.Credit : TreasureDebitCreditFlag.Debit;
            treasure.State = treasureComplexTurnover.CreditTreasureTurnover.TypicalTreasureState;
            treasure.UnitCount = 1;
            // The card number is stored as the record's series range.
            treasure.SeriesRange = cardNumber;
            treasureComplexTurnover.CreditTreasureTurnover.TreasureList.Add(treasure);
        }
        /// <summary>
        /// Fills destination columns from the choice tree. It builds object references for all
        /// rows, passes them to FillSelectedObjects, and loads the card-to-recipient pairs for
        /// DefineDestinationTreeID, which must have a value. It then writes each recipient's
        /// register into rows whose B31OBID equals its CardID. A null selectedRows means every row.
        /// </summary>
        public void DefineDestinationByTree(IList selectedRows)
        {
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // References are built from the whole collection, even when only selected rows
                // will be updated.
                IList<IBDObjectReference> cardObjectList = GetCardObjectList();

                FillSelectedObjects(cardObjectList, provider);
                RGetCardRecipientByZ08 getCardRecipientInfo = new RGetCardRecipientByZ08(DefineDestinationTreeID.Value);
                getCardRecipientInfo.Load();

                SqlCollection.Columns["CREG"].MaxLength = 255;
                SqlCollection.Columns["COWN"].MaxLength = 255;
                SqlCollection.Columns["ROWC"].MaxLength = 10;
                SqlCollection.Columns["COWID"].MaxLength = 255;
                foreach (RCardRecipient item in getCardRecipientInfo)
                {
                    foreach (object i in selectedRows ?? SqlCollection)
                    {
                        if (ObjectHelper.GetSubItem(i, "B31OBID") != null && item.CardID == Convert.ToDecimal(ObjectHelper.GetSubItem(i, "B31OBID")))
                        {
                            // Only rows whose T21LRNG is DBNull receive a destination. Rows with a
                            // value there are left untouched.
                            if (ObjectHelper.GetSubItem(i, "T21LRNG") == DBNull.Value)
                            {
                                // The register is resolved by ID and type. The exact GetType
                                // checks below mirror the picker handlers.
                                RObject obj = RBusinessObjectFactory.Current.GetObject(item.RegisterID, item.RegisterTypeID) as RObject;
                                string registerName = string.Empty;
                                RObject departmentObject = null;
                                if (obj.GetType() == typeof(RWorkstation))
                                {
                                    registerName = item.RegisterID + " / " + ((RWorkstation)obj).WorkPlaceName;
                                    departmentObject = (RObject)((RWorkstation)obj).OwnerDepartment;
                                }
                                if (obj.GetType() == typeof(RUser))
                                {
                                    registerName = item.RegisterID + " / " + obj.Name;
                                    departmentObject = (RObject)((RUser)obj).RegistrationDepartment;
                                }
                                if (obj.GetType() == typeof(RShortDepartment))
                                {
                                    registerName = item.RegisterID + " / " + obj.Name;
                                    departmentObject = obj;
                                }

                                // Writes the same column set as the picker handlers, including the
                                // normal-destination marker, with CTRNU taken from the recipient's
                                // numbering flag.
                                ObjectHelper.SetSubItem(i, "CMBID", item.RegisterID);
                                ObjectHelper.SetSubItem(i, "CMBST", item.RegisterTypeID);
                                ObjectHelper.SetSubItem(i, "CTRNU", item.NumberedEnumeration == true ? 1 : 0);
                                ObjectHelper.SetSubItem(i, "CREG", registerName);
                                ObjectHelper.SetSubItem(i, "COWN", departmentObject.Name);
                                ObjectHelper.SetSubItem(i, "COWID", departmentObject.ID);
                                ObjectHelper.SetSubItem(i, "ROWC", "#FF0000FF");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one reference per row from b31obid and b31obtp for FillSelectedObjects. It
        /// returns null when the collection is null or empty, and an empty list when the first row
        /// is not a CYDALIXDataRowWrapper or either column is missing. Rows with type 0 are
        /// skipped. Rows whose values fail to convert are logged and skipped without stopping the
        /// loop.
        /// </summary>
        IList<IBDObjectReference> GetCardObjectList()
        {
            IList<IBDObjectReference> cardObjectList = null;
            string rowidColumn = SqlCollection != null ? "b31obid" : string.Empty;
            string originalTypeColumn = SqlCollection != null ? "b31obtp" : string.Empty;
            if (!string.IsNullOrEmpty(rowidColumn) && !string.IsNullOrEmpty(originalTypeColumn))
            {
                IList viewObjectlist = SqlCollection;
                if (viewObjectlist != null && viewObjectlist.Count > 0)
                {
                    // The capacity is sized to the row count, though skipped rows leave the list
                    // shorter.
                    cardObjectList = new List<IBDObjectReference>(viewObjectlist.Count);
                    CYDALIXDataRowWrapper temp = viewObjectlist[0] as CYDALIXDataRowWrapper;
                    if (temp != null)
                    {
                        DataColumn guidColumn = temp.Row.Table.Columns[rowidColumn];
                        DataColumn typeIdColumn = temp.Row.Table.Columns[originalTypeColumn];
                        if (guidColumn != null && typeIdColumn != null)
                        {
                            foreach (CYDALIXDataRowWrapper item in viewObjectlist)
                            {
                                try
                                {
                                    decimal guid = Convert.ToDecimal(ObjectHelper.GetSubItem(item, rowidColumn));
                                    object ograginalTypeID = ObjectHelper.GetSubItem(item, originalTypeColumn);
                                    long ograginalTypeIDlong = Convert.ToInt64(ograginalTypeID);
                                    if (ograginalTypeIDlong != 0)
                                    {
                                        RLightWeightObjectRefernce currentObject =
                                            new RLightWeightObjectRefernce(guid, ograginalTypeIDlong);
                                        cardObjectList.Add(currentObject);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    REnvironment.Current.Protocol.PutExceptionMessage(ex);
                                }
                            }
                        }
                    }

                }
            }
            return cardObjectList;
        }


        /// <summary>
        /// After each fill it applies tree destinations to all rows when a tree ID is set and rows
        /// exist. Then, outside Mode 1, it applies the preset CreditRegister. Because the preset
        /// runs second, it overwrites tree values on the rows it matches.
        /// </summary>
        void SqlCollection_CollectionFilled(object sender, EventArgs e)
        {
            if (DefineDestinationTreeID.HasValue && SqlCollection.Count > 0)
            {
                DefineDestinationByTree(null);
            }
            if (Mode != 1)
            {
                DefineDestinationByID();
            }

        }

        /// <summary>
        /// Assigns CreditRegister to every row whose treasure and state appear among that
        /// register's registered treasure states. Other rows keep their columns. It does nothing
        /// when CreditRegister is null.
        /// </summary>
        public void DefineDestinationByID()
        {
            if (CreditRegister != null)
            {
                string registerName = string.Empty;
                RObject departmentObject = null;
                if (CreditRegister.GetType() == typeof(RWorkstation))
                {
                    RWorkstation workstationID = CreditRegister as RWorkstation;
                    registerName = workstationID.ID + " / " + workstationID.WorkPlaceName;
                    departmentObject = (RObject)workstationID.OwnerDepartment;
                }
                if (CreditRegister.GetType() == typeof(RUser))
                {
                    RUser user = CreditRegister as RUser;
                    registerName = user.ID + " / " + user.Name;
                    departmentObject = (RObject)user.RegistrationDepartment;
                }
                if (CreditRegister.GetType() == typeof(RShortDepartment))
                {
                    RShortDepartment roundDepartment = CreditRegister as RShortDepartment;
                    registerName = roundDepartment.ID + " / " + roundDepartment.Name;
                    departmentObject = roundDepartment;
                }
                // The register's treasure states are loaded once and then searched for each row.
                RRegistersTreasureStates registerTreasureStates = new RRegistersTreasureStates();
                RRegisterTreasuresStates adapter = new RRegisterTreasuresStates(CreditRegister.ID, CreditRegister.TypeID);
                registerTreasureStates.Adapter = adapter;
                registerTreasureStates.Load();

                // Declared outside the loop, so a row with an empty T75TRID or a DBNull T74TRST
                // reuses the previous row's value. Before any row supplies a value, both start at
                // -1.
                decimal currentTreasureID = -1;
                decimal currentTreasureStateID = -1;

                SqlCollection.Columns["CREG"].MaxLength = 255;
                SqlCollection.Columns["COWN"].MaxLength = 255;
                SqlCollection.Columns["ROWC"].MaxLength = 10;
                SqlCollection.Columns["COWID"].MaxLength = 255;
                foreach (CYDALIXDataRowWrapper row in SqlCollection)
                {
                    if (!String.IsNullOrEmpty(ObjectHelper.GetSubItem(row, "T75TRID").ToString()))
                    {
                        currentTreasureID = Convert.ToDecimal(ObjectHelper.GetSubItem(row, "T75TRID"));
                    }
                    if (ObjectHelper.GetSubItem(row, "T74TRST") != DBNull.Value)
                    {
                        // A null value, as distinct from DBNull, falls back to
                        // CreditTreasureState.
                        currentTreasureStateID =
                            Convert.ToDecimal(
                                ObjectHelper.GetSubItem(row, "T74TRST") ?? CreditTreasureState);
                    }

                    // Picks the first registered state whose category state and treasure match the
                    // row. With no match, the row is left unchanged.
                    RRegistersTreasureState currentState = (from item in registerTreasureStates
                                                            where (item.TreasureCategoryStateID == currentTreasureStateID &&
                                                            item.TypicalTreasure.ID == currentTreasureID)
                                                            select item).FirstOrDefault();

                    if (currentState != null)
                    {
                        ObjectHelper.SetSubItem(row, "CMBID", CreditRegister.ID);
                        ObjectHelper.SetSubItem(row, "CMBST", CreditRegister.TypeID);
                        // The numbering flag comes from the matched register state rather than
                        // from a picker.
                        ObjectHelper.SetSubItem(row, "CTRNU", currentState.IsNumberedEnumeration == true ? 1 : 0);
                        ObjectHelper.SetSubItem(row, "CREG", registerName);
                        ObjectHelper.SetSubItem(row, "COWN", departmentObject.Name);
                        ObjectHelper.SetSubItem(row, "COWID", departmentObject.ID);
                        ObjectHelper.SetSubItem(row, "ROWC", "#FF0000FF");
                    }
                }
            }
        }

        /// <summary>
        /// Clears every flag, then enables items from Mode and the rows. The plain destination
        /// picker is enabled in Modes 0 and 2 only without a preset CreditRegister, and the
        /// external and broken pickers in Mode 0. Each posting flag turns on as soon as one row
        /// qualifies.
        /// </summary>
        void SetEnabledMenuItem()
        {
            IsEnableSetCreditRegister = false;
            IsEnableSetCreditExternalRegister = false;
            IsEnableSetCreditRegisterBroken = false;
            IsEnableTurnoverExecute = false;
            IsEnableTurnoverExternalExecute = false;
            IsEnableTurnoverBrokenCardExecute = false;
            if (Mode == 0 || Mode == 2)
            {
                if (CreditRegister == null)
                {
                    IsEnableSetCreditRegister = true;
                }
            }
            if (Mode == 0)
            {
                IsEnableSetCreditExternalRegister = true;
                IsEnableSetCreditRegisterBroken = true;
            }

            foreach (CYDALIXDataRowWrapper row in SqlCollection)
            {
                // In Mode 0, a real destination with BROKEN 0 enables normal posting, and BROKEN 1
                // enables broken posting. An external -1 with a source enables external posting.
                // BROKEN is read with Convert.ToDecimal, so it must hold a number on rows that
                // have a destination.
                if (Mode == 0)
                {
                    if (ObjectHelper.GetSubItem(row, "CMBID") != DBNull.Value)
                    {
                        if (ObjectHelper.GetSubItem(row, "CMBID").ToString() != "-1" && (Convert.ToDecimal(ObjectHelper.GetSubItem(row, "BROKEN"))) == 0)
                        {
                            IsEnableTurnoverExecute = true;
                        }
                        if ((ObjectHelper.GetSubItem(row, "CMBID")).ToString() == "-1" && ObjectHelper.GetSubItem(row, "DMBID") != DBNull.Value)
                        {
                            IsEnableTurnoverExternalExecute = true;
                        }
                        if (ObjectHelper.GetSubItem(row, "CMBID").ToString() != "-1" && (Convert.ToDecimal(ObjectHelper.GetSubItem(row, "BROKEN"))) == 1)
                        {
                            IsEnableTurnoverBrokenCardExecute = true;
                        }
                    }
                }
                else if (Mode == 1)
                {
                    // In Mode 1, any row with both a destination and a treasure enables posting,
                    // even though posting in this mode covers only the selected rows.
                    if ((ObjectHelper.GetSubItem(row, "CMBID") != DBNull.Value) && (ObjectHelper.GetSubItem(row, "T75TRID") != DBNull.Value))
                    {
                        IsEnableTurnoverExecute = true;
                    }
                }
                else if (Mode == 2)
                {
                    // In Mode 2, any row with a destination enables posting.
                    if (ObjectHelper.GetSubItem(row, "CMBID") != DBNull.Value)
                    {
                        IsEnableTurnoverExecute = true;
                    }
                }
            }
        }
        #endregion Methods
    }
}

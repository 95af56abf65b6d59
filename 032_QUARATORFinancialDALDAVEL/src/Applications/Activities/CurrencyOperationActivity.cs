/*
 * Starts the currency operation phase in one of three modes taken from the Режим parameter: 1
 * shows an existing operation read-only, 2 edits it and 3 prepares a new one. OnStarting first
 * checks that the needed identifiers exist and then fills CurrencyOperationViewModel. It copies in
 * the operation ID, operation date, register ID and client-editing flag, and sets the operation
 * type and the optional list of operation codes. It calls the base start last.
 * EditCurrencyOperationActivity, NewCurrencyOperationActivity and ROCurrencyOperationActivity
 * preset Mode in their constructors to select one of these branches.
 */
namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using QUARATOR.Activity.Core;
    using QUARATOR.Collection;
    using QUARATOR.Core; using QUARATOR.Core.OperationEngine;
    using QUARATOR.Business.BankOperation; using QUARATOR.Business.Core;
    using QUARATOR.Business.Financial.OperationDocuments;
    using QUARATOR.Common;
    using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
    using QUARATOR.Financial.DALDAVEL.Presentation;
    using QUARATOR.View.Core;
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// Parameter properties are lazily created wrappers, so OnStarting reads .Value without null
    /// checks; an unset parameter gives a null decimal? or bool?.
    /// </summary>
    internal class CurrencyOperationActivity : RBasePhaseActivity
    {
        private NumberWrapper objCurrencyOperID;
        private NumberWrapper objLOID;
        private StringWrapper objListOperID;
        private BoolWrapper bEditAttributeClient;
        private NumberWrapper objWorkMode;

    public CurrencyOperationActivity(IScriptState scriptState) : 
            base(scriptState)
        {
            return;
        }

    [ActivityParameter(AlternativeName="ИДЗаписи")]
        public NumberWrapper CurrencyOperID
    {
    get
        {
            if (null == objCurrencyOperID)
            {
                objCurrencyOperID = new NumberWrapper();
            }
    
            return objCurrencyOperID;
        }
        set
        {
            objCurrencyOperID = value;
        }
    }

    [ActivityParameter(AlternativeName="ИДРеестра")]
        public NumberWrapper ReestrID
    {
    get
        {
            if (null == objLOID)
            {
                objLOID = new NumberWrapper();
            }
    
            return objLOID;
        }
        set
        {
            objLOID = value;
        }
    }

    [ActivityParameter(AlternativeName="СписокКодовОпераций")]
        public StringWrapper ListOperID
    {
    get
        {
            if (null == objListOperID)
            {
                objListOperID = new StringWrapper();
            }
    
            return objListOperID;
        }
        set
        {
            objListOperID = value;
        }
    }

    [ActivityParameter(AlternativeName="РедактированиеПараметровКлиентаБанка")]
        public BoolWrapper EditAttributeClient
    {
    get
        {
            if (null == bEditAttributeClient)
            {
                bEditAttributeClient = new BoolWrapper();
            }
    
            return bEditAttributeClient;
        }
        set
        {
            bEditAttributeClient = value;
        }
    }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // With no document and no record ID, any mode other than 3, including no mode, needs a
            // register ID; without one, VBS04 is reported and the activity terminates.
            if ((base.ScriptState.OperationDocuments.Count == 0) && !this.CurrencyOperID.Value.HasValue)
            {
                decimal? value = this.Mode.Value;
                decimal newMode = 3M;
                if ((!((value.GetValueOrDefault() == newMode) & value.HasValue) ? 1 : 0) != 0)
                {
                    value = this.ReestrID.Value;
                    if (!value.HasValue)
                    {
                        base.ScriptState.AddError("VBS04", base.ScriptState.OPID.ToString());
                        base.Terminate();
                    }
                }
            }
            // More than one operation document is not supported: OPERDOC004 is reported with the
            // operation ID.
            if (base.ScriptState.OperationDocuments.Count > 1)
            {
                base.ScriptState.AddError("OPERDOC004", base.ScriptState.OPID.ToString());
                base.Terminate();
            }
            bool? flag;
            decimal? nullable = this.Mode.Value;
            decimal viewMode = 1M;
            // Mode 1, read-only. The record ID comes from ИДЗаписи when set, otherwise from the
            // PrimaryObjectID of the first operation document, and client attributes are not
            // editable in this mode.
            if ((!((nullable.GetValueOrDefault() == viewMode) & nullable.HasValue) ? 0 : 1) != 0)
            {
                ((CurrencyOperationViewModel) base.ViewModel).IsEditMode = false;
                CurrencyOperationViewModel viewModel = (CurrencyOperationViewModel) base.ViewModel;
                nullable = this.CurrencyOperID.Value;
                viewModel.CurrencyOperation.ID = nullable.HasValue ? nullable.GetValueOrDefault() : ((IDraftOperationDocument) base.ScriptState.OperationDocuments[0]).PrimaryObjectID;
                ((CurrencyOperationViewModel) base.ViewModel).OperDate = new DateTime?(((CurrencyOperationViewModel) base.ViewModel).CurrencyOperation.OperationDate);
                ((CurrencyOperationViewModel) base.ViewModel).EditAttributeClient = false;
            }
            else
            {
                nullable = this.Mode.Value;
                decimal editMode = 2M;
                // Mode 2, editing, with the same ID choice as mode 1; client attributes are
                // editable only when the parameter is true, a missing value counting as false.
                if ((!((nullable.GetValueOrDefault() == editMode) & nullable.HasValue) ? 0 : 1) != 0)
                {
                    ((CurrencyOperationViewModel) base.ViewModel).IsEditMode = true;
                    CurrencyOperationViewModel viewModel2 = (CurrencyOperationViewModel) base.ViewModel;
                    nullable = this.CurrencyOperID.Value;
                    viewModel2.CurrencyOperation.ID = nullable.HasValue ? nullable.GetValueOrDefault() : ((IDraftOperationDocument) base.ScriptState.OperationDocuments[0]).PrimaryObjectID;
                    ((CurrencyOperationViewModel) base.ViewModel).OperDate = new DateTime?(((CurrencyOperationViewModel) base.ViewModel).CurrencyOperation.OperationDate);
                    CurrencyOperationViewModel model2 = (CurrencyOperationViewModel) base.ViewModel;
                    flag = this.EditAttributeClient.Value;
                    model2.EditAttributeClient = flag.HasValue ? flag.GetValueOrDefault() : false;
                }
                else
                {
                    // Mode 3 creates a new operation; any other Mode value, or none, skips all
                    // three branches and leaves the mode flags and record ID unset.
                    nullable = this.Mode.Value;
                    decimal newMode = 3M;
                    if ((!((nullable.GetValueOrDefault() == newMode) & nullable.HasValue) ? 0 : 1) != 0)
                    {
                        nullable = this.ReestrID.Value;
                        // Without a register ID the user must belong to a depository department;
                        // otherwise an error naming the user is added and the activity terminates.
                        if (!nullable.HasValue && Equals(base.ScriptState.User.DepositoryDepartment, null))
                        {
                            base.ScriptState.AddError("Пользователь не зарегистрирован в кассовом подразелении!", base.ScriptState.User.Name);
                            base.Terminate();
                        }
                        ((CurrencyOperationViewModel) base.ViewModel).IsNew = true;
                        ((CurrencyOperationViewModel) base.ViewModel).IsEditMode = true;
                        ((CurrencyOperationViewModel) base.ViewModel).CurrencyOperation.ListOperationID = this.ReestrID.Value;
                        ((CurrencyOperationViewModel) base.ViewModel).OperDate = new DateTime?(base.ScriptState.ODDT.Add(REnvironment.Current.SystemPreferences.DBSysdate.TimeOfDay));
                        ((CurrencyOperationViewModel) base.ViewModel).PresenceClient = true;
                        CurrencyOperationViewModel model3 = (CurrencyOperationViewModel) base.ViewModel;
                        flag = this.EditAttributeClient.Value;
                        model3.EditAttributeClient = flag.HasValue ? flag.GetValueOrDefault() : false;
                    }
                }
            }
            ((CurrencyOperationViewModel) base.ViewModel).CurrencyOperation.TypeID = 0x33L;
            // The code list is split on commas without checking the entries, so "1,,2" gives "1",
            // "", "2"; an empty or missing value leaves ListOperID untouched.
            if (!string.IsNullOrEmpty(this.ListOperID.Value))
            {
                ((CurrencyOperationViewModel) base.ViewModel).ListOperID = this.ListOperID.Value.Split(new char[] { ',' }).ToList<string>();
            }
            // The base start runs only after the view model has been filled.
            base.OnStarting(activityParameters);
        }

    [ActivityParameter(AlternativeName="Режим")]
        public NumberWrapper Mode
    {
    get
        {
            if (null == objWorkMode)
            {
                objWorkMode = new NumberWrapper();
            }
    
            return objWorkMode;
        }
        set
        {
            objWorkMode = value;
        }
    }
    
        protected override IView OnGetView() => 
            new CurrencyOperationView();

        protected override IViewModel OnGetViewModel() => 
            new CurrencyOperationViewModel(this);
    }
}

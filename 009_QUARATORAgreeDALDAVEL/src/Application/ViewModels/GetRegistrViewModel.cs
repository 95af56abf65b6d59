/*
 * Lets the user pick a register by first choosing a register type (MBST) and optionally a
 * department, then writes the chosen register and type back to the activity on OK. Selection
 * cascades one way: setting MBST resets Department to 0, and setting Department resets Register to
 * -1 and rebuilds CurrRegisteres from the shared register list. The register, department and
 * register-type lists live in static fields, so they are loaded on first use and then shared by
 * all instances of this view model. RegisterTypes is trimmed to types that have at least one
 * register, and OnValidate rejects the -1 "nothing chosen" markers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Agree.DALDAVEL.Activity;
using QUARATOR.Business.Agree;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    class GetRegistrViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Static cache created on the first read of Registeres and reused by every later instance;
        /// RegisterTypes and the Department filter both read from it.
        /// </summary>
        private static Registeres _Registeres = null;
        private List<RRegister> _CurrRegisteres;
        private static TreasureDepartments _Departments = null;
        private static RegisterTypes _RegisterTypes = null;
        /// <summary>
        /// Holds the constructor's activity: the preset type is read from it and OnOkCommand writes
        /// the result into it.
        /// </summary>
        private GetRegistrActivity _activity { get; set; }
        public bool MBST_enabled { get; set; }
        private decimal _Register;
        /// <summary>
        /// 0 means "no department filter" in the query built by the Department setter.
        /// </summary>
        private decimal _Department = 0;
        /// <summary>
        /// -1 marks "no type chosen" until the constructor or the user sets one; OnValidate reports
        /// it.
        /// </summary>
        private decimal _MBST = -1;

        public GetRegistrViewModel(QUARATOR.Activity.Core.IActivity activity)
            : base(activity)
        {
            UseStandardUserConfirmFramework = true;
            base.ConfirmQuestionOnOk = false;
            _activity = (GetRegistrActivity)activity;
            MBST_enabled = true;
            // Without a preset, type 110 is preselected if it survived the RegisterTypes trim, and
            // the combo stays editable. A preset found in the list is applied and locked
            // (MBST_enabled false). A preset not in the list leaves MBST at -1 and editable, so
            // validation fails until the user picks a type.
            if (_activity.MBST.IsNull)
            {
                if (RegisterTypes.Where(o => o.ID == 110).Count() > 0)
                {
                    MBST = 110;
                };
            }
            else
            {
                if (RegisterTypes.Where(o => o.ID == _activity.MBST.Value.Value).Count() > 0)
                {
                    MBST = _activity.MBST.Value.Value;
                    MBST_enabled = false;
                }
            }
        }

        public Registeres Registeres
        {
            get
            {
                if (_Registeres == null)
                    _Registeres = new Registeres();
                return _Registeres;
            }
        }

        public List<RRegister> CurrRegisteres
        {
            get { return _CurrRegisteres; }
            set
            {
                _CurrRegisteres = value;
                base.RaisePropertyChanged("CurrRegisteres");
            }
        }

        public TreasureDepartments Departments
        {
            get
            {
                if (_Departments == null)
                    _Departments = new TreasureDepartments();
                return _Departments;
            }
        }

        public RegisterTypes RegisterTypes
        {
            get
            {
                if (_RegisterTypes == null)
                {
                    // Loads all types, then drops those with no register in Registeres. Example:
                    // types 110 and 120 with registers only of type 110 leaves just 110. Removal
                    // is done in a second loop because removing from the collection inside its own
                    // foreach would break the enumeration.
                    _RegisterTypes = new RegisterTypes();
                    List<RRegisterType> tmpRegisterTypes = new List<RRegisterType>();
                    foreach (var item in _RegisterTypes)
                    {
                        if (Registeres.Where(o => o.RegistrTypeID == item.ID).Count() == 0)
                        {
                            tmpRegisterTypes.Add(item);
                        }
                    }
                    foreach (var item in tmpRegisterTypes)
                    {
                        _RegisterTypes.Remove(item);
                    }

                }
                return _RegisterTypes;
            }
        }

        public decimal Register
        {
            get { return _Register; }
            set
            {
                _Register = value;
                base.RaisePropertyChanged("Register");
            }
        }

        public decimal Department
        {
            get { return _Department; }
            set
            {
                _Department = value;
                // Clearing Register forces a new register choice whenever the filter changes. The
                // list keeps registers of the current MBST type, and also filters by owner only
                // when Department is nonzero. Example: MBST 110 with Department 0 gives every
                // type-110 register; with Department 5 it gives only those whose RegistrOWID is 5.
                Register = -1;
                CurrRegisteres = Registeres.Where(o => (o.RegistrTypeID == MBST)
                    && (Department == 0 || o.RegistrOWID == Department)).ToList();
            }
        }

        public decimal MBST
        {
            get { return _MBST; }
            set
            {
                _MBST = value;
                // Going through the Department setter rebuilds CurrRegisteres for the new type,
                // which is how the constructor's MBST assignment fills the initial list.
                Department = 0;
            }
        }

        protected override void OnValidate()
        {
            base.OnValidate();

            if (MBST == -1)
                SetError("","Не задан тип средства хранения");
            if (Register == -1)
                SetError("", "Не задано средство хранения");
        }

        protected override void OnCloseCommand()
        {
            // With a null state or no errors nothing changes. A warnings-only collection is simply
            // cleared. If it holds any real error, it is cleared and left with USER_CANCEL alone.
            if (ScriptState != null && ScriptState.ErrorCollection.Count > 0)
            {
                if (ScriptState.ErrorCollection.ContainsOnlyWarnings)
                {
                    ScriptState.ErrorCollection.Clear();
                }
                else
                {
                    ScriptState.ErrorCollection.Clear();
                    ScriptState.ErrorCollection.Add(RError.USER_CANCEL);
                }
            }
            base.OnCloseCommand();
        }

        protected override void OnOkCommand()
        {
            // WorkMode 0 stores the result in MBID/MBST2 and WorkMode 1 in DBID/DBST. A null or
            // any other WorkMode writes nothing before the base OK runs.
            if (!_activity.WorkMode.IsNull)
                if (_activity.WorkMode.Value == 0)
                {
                    _activity.MBID.Value = Register;
                    _activity.MBST2.Value = MBST;
                }
            if (!_activity.WorkMode.IsNull)
                if (_activity.WorkMode.Value == 1)
                {
                    _activity.DBID.Value = Register;
                    _activity.DBST.Value = MBST;
                }
            base.OnOkCommand();
        }

    }
}

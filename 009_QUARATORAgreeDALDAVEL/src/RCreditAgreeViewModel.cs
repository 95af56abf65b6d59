/*
 * Presents a credit agreement for editing and records which of its limit and risk fields changed
 * during the edit. The constructor takes a snapshot of those fields for an existing agreement.
 * When OK is pressed, SetModifiedProperties compares the current values with that snapshot and
 * writes comma-joined change codes into the "#HP_DEBTS" bank-operation parameter. Validation and
 * pre-save checks are passed on to a credit-control wrapper that is built lazily. Nested types
 * wrap the agreement's liabilities for an editable list, with a shared list of period units and
 * per-field checks on the threshold sum, the period count and the unit.
 */
namespace QUARATOR.Agree.DALDAVEL
{
    using global::System;
    using global::System.Collections.ObjectModel;
    using global::System.Linq;
    using global::QUARATOR.Business.Agree;
    using global::QUARATOR.Collection;
    using global::QUARATOR.CoreActivities;
    using global::QUARATOR.Client.DALDAVEL.Infrastructure;
    using global::QUARATOR.Core.Description;
    using global::QUARATOR.Core.Metadata.Reflection;
    using global::QUARATOR.Legal.Core;
    using global::QUARATOR.Business.TypeManager;
    using global::QUARATOR.Collection.Factory;
    using global::QUARATOR.Common;
    using global::QUARATOR.Legal;
    using QUARATOR.TmplBizApp.MainBizApp.RWeb.BLL.Activities.WsdlActivity.InstructionActivity;
    using QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls;
    using Agree;
    using QUARATOR.Core.Metadata.Validate;
    using QUARATOR.Legal.Financial;
    using QUARATOR.Legal.Financial.Estimate;
    using QUARATOR.Client.DALDAVEL.Cash.ImageInspection;
    using QUARATOR.Checksgetter;
    using QUARATOR.Core.Description.Reflection;
    using ZALTAVAN.Common.RWS.Money;
    using QUARATOR.Money.Core.RWS;
    using Money.Core;
    using Money;
    using Core;
    using global::QUARATOR.Core;
    using ZALTAVAN.Money.RWS;
    using ZALTAVAN.Money.RWS.Converters;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Utils;
    using ZALTAVAN.Agree.RWS.Accounts;

    public class RCreditAgreeViewModel : RBaseAgreeViewModel
    {

        public RCreditAgreeViewModel(QUARATOR.Activity.Core.IActivity activity, RCreditAgreeBase agree)
            : base(activity, agree)
        {
            // The snapshot must be taken here, before any editing, because SetModifiedProperties
            // later compares against these Old* fields. For a new agreement nothing is stored, so
            // the fields keep null or zero.
            SaveInitialValue();
        }

        public RCreditControlWrapper CreditWrapper
        {
            get
            {
                // The wrapper is built on first read, and only when the bank product has a credit
                // part. Otherwise the getter returns null, and each later read repeats the check.
                if (creditWrapper == null && AgreeVM.BankProduct.CreditProductPart != null)
                {
                    creditWrapper = new RCreditControlWrapper(this.AgreeVM,
                        this.ModeOfWork,
                        this.ScriptState
                    );
                }
                return creditWrapper;
            }
        }
        /// <summary>
        /// This is the same object as AgreeVM, seen through RCreditAgreeBase. The "as" cast gives
        /// null if AgreeVM is of another type.
        /// </summary>
        RCreditAgreeBase CreditAgree { get { return this.AgreeVM as RCreditAgreeBase; } }

        /// <summary>
        /// The Old* fields hold the values read in SaveInitialValue. Amounts are stored as their
        /// nullable Amount, so a missing amount object and a null amount both become null.
        /// </summary>
        private DateTime? OldOverdraftDateEffective;
        private decimal? OldSumm;
        private decimal OldRiskGroupCode;
        private decimal? OldOvverdraft;
        private decimal? OldCreditLineSUM;
        private decimal? OldRezProcent;
        private RCreditControlWrapper creditWrapper;


        protected override void OnOkCommand()
        {
            // Change codes are written to the operation parameter first, so the parameter already
            // holds the current codes when base.OnOkCommand runs.
            SetModifiedProperties();
            base.OnOkCommand();

        }

        public override void ControlBeforeSaving(global::QUARATOR.Common.IRSaveProvider connection)
        {
            base.ControlBeforeSaving(connection);
            // The backing field is tested rather than the property. The wrapper therefore takes
            // part in saving only if CreditWrapper was already read and built, because reading the
            // property here could create it.
            if (this.creditWrapper != null)
            {
                this.CreditWrapper.BeforeSaving(connection);
            }
        }

        protected override void OnValidate()
        {
            // Wrapper errors are added ahead of those from base.OnValidate. As in
            // ControlBeforeSaving, nothing is checked when the wrapper was never built.
            if (this.creditWrapper != null)
                this.ErrorCollection.AddRange(this.CreditWrapper.Validate());
            base.OnValidate();
        }

        public override IErrorCollection Validate(IRSaveProvider provider)
        {
            // Base errors come first. The wrapper's provider-aware errors are appended to the same
            // collection, which is then returned.
            IErrorCollection col = base.Validate(provider);
            if (this.creditWrapper != null)
                col.AddRange(this.CreditWrapper.Validate(provider));
            return col;
        }
        /// <summary>
        /// Joins two terms with a separator and drops the separator when either side is empty:
        /// Concat(null, ",", "1") gives "1", and Concat("1", ",", "4") gives "1,4".
        /// </summary>
        private string Concat(string p_sTerm1, string p_sTerm, string p_sTerm2)
        {
            if (string.IsNullOrEmpty(p_sTerm2)) return p_sTerm1;
            if (string.IsNullOrEmpty(p_sTerm1)) return p_sTerm2;
            return p_sTerm1 + p_sTerm + p_sTerm2;
        }
        private void SaveInitialValue()
        {
            // For a new agreement the snapshot is skipped, so OldOverdraftDateEffective stays null
            // and SetModifiedProperties takes its first-time branch.
            if (!this.AgreeVM.New)
            {
                OldOverdraftDateEffective = CreditAgree.OverdraftDateEffective;
                OldSumm = CreditAgree.Summ != null ? CreditAgree.Summ.Amount : null;
                OldRiskGroupCode = CreditAgree.RiskGroupCode;
                OldOvverdraft = CreditAgree.Ovverdraft != null ? CreditAgree.Ovverdraft.Amount : null;
                OldCreditLineSUM = CreditAgree.CreditLineSUM != null ? CreditAgree.CreditLineSUM.Amount : null;
                OldRezProcent = CreditAgree.RezProcent;
            }
        }

        public void SetModifiedProperties()
        {
            // chngVal stays null unless at least one code is added. Codes are appended in the
            // order 1, 4, 2, 3, 6, 5, so changes to the sum, the overdraft limit and the
            // provisions give "1,2,5".
            string chngVal = null;

            // Without an overdraft effective date no codes are collected, and any existing
            // parameter is cleared below.
            if (this.AgreeVM.OverdraftDateEffective.HasValue)
            {
                // When no effective date was snapshotted, which includes every new agreement, each
                // field is checked against its empty state instead of the snapshot. For example, a
                // non-zero sum adds "1" and a risk group other than 0 adds "4". The overdraft code
                // "2" is skipped for products whose credit part is IsCredit.
                if (!this.OldOverdraftDateEffective.HasValue)
                {
                    //проверим, что сумма лимита была установлена в 0
                    if ((CreditAgree.Summ != null ? CreditAgree.Summ.Amount ?? 0 : 0) != 0) chngVal = Concat(chngVal, ",", "1");

                    if (CreditAgree.RiskGroupCode != 0) chngVal = Concat(chngVal, ",", "4");

                    //проверим, что лимит перерасхода в 0
                    if ((CreditAgree.Ovverdraft != null ? CreditAgree.Ovverdraft.Amount ?? 0 : 0) != 0 && !CreditAgree.BankProduct.CreditProductPart.IsCredit)
                        chngVal = Concat(chngVal, ",", "2");

                    //проверим, что лимит выдачи установлен в 0
                    if ((CreditAgree.CreditLineSUM != null ? CreditAgree.CreditLineSUM.Amount ?? 0 : 0) != 0)
                        chngVal = Concat(chngVal, ",", "3");

                    // Any RezProcent value counts here, 0 included, because only HasValue is
                    // tested.
                    if (CreditAgree.RezProcent.HasValue)
                        chngVal = Concat(chngVal, ",", "6");

                    // Code "5" is added whenever at least one provision exists.
                    if (CreditAgree.AgreeCreditProvisions.Count > 0)
                        chngVal = Concat(chngVal, ",", "5");
                }
                else
                {
                    // Summ, Ovverdraft and CreditLineSUM may be null, as in the branch above; an
                    // empty amount object compares as a null amount.
                    if ((this.AgreeVM.Summ != null ? this.AgreeVM.Summ.Amount : null) != OldSumm) chngVal = Concat(chngVal, ",", "1");
                    if (CreditAgree.RiskGroupCode != OldRiskGroupCode) chngVal = Concat(chngVal, ",", "4");
                    // Comparisons with the snapshot use nullable equality: a null amount against a
                    // stored 100 counts as a change, while null against null does not. As above,
                    // the overdraft code is skipped for IsCredit products.
                    if ((CreditAgree.Ovverdraft != null ? CreditAgree.Ovverdraft.Amount : null) != OldOvverdraft && !CreditAgree.BankProduct.CreditProductPart.IsCredit)
                        chngVal = Concat(chngVal, ",", "2");
                    if ((CreditAgree.CreditLineSUM != null ? CreditAgree.CreditLineSUM.Amount : null) != OldCreditLineSUM) chngVal = Concat(chngVal, ",", "3");
                    if (CreditAgree.RezProcent != OldRezProcent) chngVal = Concat(chngVal, ",", "6");
                    // Provisions are not part of the snapshot; the collection's own Changed flag
                    // decides code "5".
                    if (CreditAgree.AgreeCreditProvisions.Changed) chngVal = Concat(chngVal, ",", "5");
                }
            }

            // The lookup happens once, before branching, and serves both the set path and the
            // clear path.
            global::QUARATOR.BankOperation.RBankOperationParameter prm = ScriptState.BankOperation.Parameters.Find("#HP_DEBTS")
                as global::QUARATOR.BankOperation.RBankOperationParameter;
            if (!string.IsNullOrEmpty(chngVal))
            {
                if (prm == null)
                {
                    // The parameter is created only when there are codes to store. It is marked
                    // New, tagged with the current PHID as its phase, and added to the operation's
                    // parameters.
                    prm = new global::QUARATOR.BankOperation.RBankOperationParameter(ScriptState.BankOperation, "#HP_DEBTS");
                    prm.New = true;
                    prm.Value = chngVal;
                    prm.PhaseNumberAssignedValue = ScriptState.PHID;
                    ScriptState.BankOperation.Parameters.Add(prm);
                }
                else
                {
                    prm.Value = chngVal;
                }
            }
            else
            {
                // When nothing changed, an existing parameter is kept with its value set to null
                // rather than removed, and no new parameter is created.
                if (prm != null) prm.Value = null;
            }
        }

        protected override void SetValuesFromAnotherAgree()
        {
            // A SourceAgree greater than zero is the ID of an agreement to copy from. That
            // agreement is loaded in full, and the codes in SourceAgreeParam choose which fields
            // are copied.
            if (SourceAgree > 0)
            {
                RCreditAgreeBase TheOldAgree = new RCreditAgreeBase(SourceAgree);
                TheOldAgree.Load();
                if (SourceAgreeParam.Contains("CMPC_JAID"))
                {
                    AgreeVM.LegalUnitCode = TheOldAgree.LegalUnitCode;
                    AgreeVM.JuridicalAgreementID = TheOldAgree.JuridicalAgreementID;
                }
                if (SourceAgreeParam.Contains("DTEX"))
                {
                    AgreePeriod.AgreeDeActivateDate = TheOldAgree.AgreeDeActivateDate;
                }
                // TAGO works the other way round. When it is absent, the access group is reset to
                // an item with ID 0 instead of being copied; when it is present, the access group
                // is left as it is.
                if (!SourceAgreeParam.Contains("TAGO"))
                {
                    AgreeVM.AccessGroup = new RStandardCollectionItem(0, "0", "<не задано>", "<не задано>");
                }

                if (SourceAgreeParam.Contains("DSRV"))
                    CreditAgree.DebitService = TheOldAgree.DebitService;
                if (SourceAgreeParam.Contains("FINR"))
                    CreditAgree.ClientFinancingRating = TheOldAgree.ClientFinancingRating;
                if (SourceAgreeParam.Contains("QGAR"))
                    CreditAgree.CollateralQuality = TheOldAgree.CollateralQuality;
                if (SourceAgreeParam.Contains("RGRC"))
                    CreditAgree.RiskGroupCode = TheOldAgree.RiskGroupCode;
                // RZPR also clears: without it, RezProcent is set to null rather than left
                // unchanged.
                if (SourceAgreeParam.Contains("RZPR")) CreditAgree.RezProcent = TheOldAgree.RezProcent;
                else CreditAgree.RezProcent = null;
            }
        }

        protected override void AfterCreateAgreeCommand()
        {

            base.AfterCreateAgreeCommand();
            // Liabilities are loaded only after base.AfterCreateAgreeCommand has run.
            CreditAgree.AgreeLiabilities.Load();
        }

        /// <summary>
        /// Wraps one agreement liability for an editable list. It exposes the threshold sum, the
        /// period unit and the period count as validated properties, and keeps the
        /// addedFromInterface flag given at construction.
        /// </summary>
        public class _RAgreeLiablilituWrapper : RBaseObject
        {

            /// <summary>
            /// This counter is shared by every wrapper instance. It grows by one for each wrapper
            /// created with addedFromInterface true, so such rows get IDs 1, 2, 3 and so on, and an
            /// ID is never reused.
            /// </summary>
            static int _s_id = 0;
            public int _ID { get; private set; }
            RAgreeLiability u_agreeLiability;

            public _RAgreeLiablilituWrapper(RAgreeLiability agreeLiability, bool addedFromInterface, QUARATOR.Business.Money.ICurrency agreeCurrency)
            {
                this.AgreeLiability = agreeLiability;
                this.AddedFromInterface = addedFromInterface;
                // The liability's threshold currency is always overwritten with the agreement
                // currency passed in.
                this.AgreeLiability.ThresholdMinSumCurrency = agreeCurrency;
                if (addedFromInterface)
                {
                    _s_id++;
                    _ID = _s_id;
                }
                // Finds the unit whose code matches the stored one, with null treated as the whole
                // term; an unknown code is kept as a unit of its own.
                this.SelectedUnitOFTime = UnitOfTimeMeasureValueCollection
                    .FirstOrDefault(i => i.SelectedValuePath == (this.AgreeLiability.UnitOfTimeMeasureValue ?? string.Empty))
                    ?? new UnitOFTime(this.AgreeLiability.UnitOfTimeMeasureValue, this.AgreeLiability.UnitOfTimeMeasureValue);
                // For a newly added row the unit is forced to the first list entry, which has the
                // empty code. That entry's setter also clears the period count and the day offset.
                // The threshold sum is cleared too, so it fails its required check until a value
                // is entered.
                if (addedFromInterface)
                {
                    SelectedUnitOFTime = UnitOfTimeMeasureValueCollection[0];
                    TreshHoldMinSumm = null;
                    UnitOfTimeMeasureNumber = null;
                }
            }

            public RAgreeLiability AgreeLiability
            {
                get { return u_agreeLiability; }
                set
                {
                    u_agreeLiability = value;
                    RaisePropertyChanged(() => this.AgreeLiability);
                }
            }

            /// <summary>
            /// Reads and writes go straight through to the liability, and nothing is cached in the
            /// wrapper.
            /// </summary>
            [RValidateProperty]
            public decimal? TreshHoldMinSumm
            {
                get
                {
                    return this.AgreeLiability.ThresholdMinSum;
                }
                set
                {
                    this.AgreeLiability.ThresholdMinSum = value;
                    RaisePropertyChanged(() => this.TreshHoldMinSumm);
                }
            }

            public bool AddedFromInterface { get; set; }

            /// <summary>
            /// Marks the row rather than removing it: only the liability's Deleted flag is set.
            /// </summary>
            public bool IsDelete
            {
                get
                {
                    return this.AgreeLiability.Deleted;
                }
                set
                {
                    this.AgreeLiability.Deleted = value;
                    RaisePropertyChanged(() => this.IsDelete);
                }
            }
            /// <summary>
            /// Built once, on first read, and shared by all wrappers. Its first entry carries the
            /// empty code, which the SelectedUnitOFTime setter treats as having no period.
            /// </summary>
            private static ObservableCollection<UnitOFTime> _unitOfTimeMeasureValueCollection;
            public static ObservableCollection<UnitOFTime> UnitOfTimeMeasureValueCollection
            {
                get
                {
                    if (_unitOfTimeMeasureValueCollection == null)
                    {
                        _unitOfTimeMeasureValueCollection = new ObservableCollection<UnitOFTime>();

                        _unitOfTimeMeasureValueCollection.AddRange(new UnitOFTime[]
                         {
                            new UnitOFTime("весь срок", string.Empty),
                            new UnitOFTime("день", "D"),
                            new UnitOFTime("неделя", "W"),
                            new UnitOFTime("декада", "T"),
                            new UnitOFTime("полумесяц", "H"),
                            new UnitOFTime("месяц", "M"),
                            new UnitOFTime("квартал", "Q"),
                            new UnitOFTime("год", "Y")
                         });
                    }
                    return _unitOfTimeMeasureValueCollection;
                }
            }
            /// <summary>
            /// Gives raw access to the same liability field that SelectedUnitOFTime writes. Setting
            /// it does not update _selectedUnit.
            /// </summary>
            public string SelectedUnitOfTimeMeasure
            {
                get
                {
                    return this.AgreeLiability.UnitOfTimeMeasureValue;
                }
                set
                {
                    this.AgreeLiability.UnitOfTimeMeasureValue = value;
                    RaisePropertyChanged(() => this.SelectedUnitOfTimeMeasure);
                }
            }

            UnitOFTime _selectedUnit;
            [RValidateProperty]
            public UnitOFTime SelectedUnitOFTime
            {
                get
                {
                    return _selectedUnit;
                }
                set
                {
                    // Choosing "M" stores "M" in the liability and enables the day offset.
                    // Choosing "D" keeps any period count but clears the day offset. Choosing the
                    // empty-code entry clears both. DayOffsetIsEnabled is a plain auto-property,
                    // so its change notice is raised here by hand.
                    _selectedUnit = value;
                    AgreeLiability.UnitOfTimeMeasureValue = value.SelectedValuePath;
                    RaisePropertyChanged(() => this.SelectedUnitOFTime);

                    if (string.IsNullOrEmpty(value.SelectedValuePath))
                    {
                        UnitOfTimeMeasureNumber = null;
                        this.AgreeLiability.DayOffset = null;
                        this.DayOffsetIsEnabled = false;
                    }
                    else if (value.SelectedValuePath == "D")
                    {
                        this.AgreeLiability.DayOffset = null;
                        this.DayOffsetIsEnabled = false;
                    }
                    else
                    {
                        this.DayOffsetIsEnabled = true;
                    }
                    RaisePropertyChanged(() => this.DayOffsetIsEnabled);
                }
            }


            [RValidateProperty]
            public decimal? UnitOfTimeMeasureNumber
            {
                get
                {
                    return this.AgreeLiability.UnitOfTimeMeasureNumber;
                }
                set
                {
                    this.AgreeLiability.UnitOfTimeMeasureNumber = value;
                    this.RaisePropertyChanged(() => this.UnitOfTimeMeasureNumber);
                }
            }

            public bool DayOffsetIsEnabled { get; set; }

            /// <summary>
            /// Rows added from the interface compare by their ID and loaded rows compare by their
            /// liabilities; a loaded row never equals an added one.
            /// </summary>
            public override bool Equals(object obj)
            {
                var other = obj as _RAgreeLiablilituWrapper;
                if (other == null)
                {
                    return false;
                }
                if (this.AddedFromInterface && other.AddedFromInterface)
                {
                    return this._ID == other._ID;
                }
                if (!this.AddedFromInterface && !other.AddedFromInterface)
                {
                    return ((RBaseObject)this.AgreeLiability).Equals(other.AgreeLiability);
                }
                return false;
            }

            /// <summary>
            /// Public entry point to the base class's protected before-saving validation.
            /// </summary>
            public IErrorCollection ValidateBeforeSaving(IRSaveProvider provider)
            {
                return this.VirtValidateBeforeSaving(provider);
            }

            /// <summary>
            /// Adds field-specific checks on top of the base result. The case labels must match the
            /// property names exactly, since propName arrives as a string.
            /// </summary>
            protected override IErrorCollection VirtCheckValue(string propName, object propValue)
            {
                var valCol = base.VirtCheckValue(propName, propValue);
                switch (propName)
                {
                    case "TreshHoldMinSumm":
                        // A null threshold is an error and a negative one is an error; zero
                        // passes.
                        var minVal = propValue as decimal?;
                        if (!minVal.HasValue)
                        {
                            valCol.Add(new RError("TEXT", "Не задана минимальная сумма задолженности"));
                        }
                        else if (minVal < 0.0m)
                        {
                            valCol.Add(new RError("TEXT", "Задана отрицательная минимальная сумма задолженности"));
                        }
                        break;
                    case "UnitOfTimeMeasureNumber":
                        // With unit "M", a null count gives a warning, -1 gives an error and 3
                        // passes. With the empty unit, a null count passes and a positive count
                        // raises the SelectedUnitOFTime change notice instead of adding a message,
                        // while a negative count is still an error.
                        var periodVal = propValue as decimal?;
                        if (!periodVal.HasValue && !string.IsNullOrEmpty(SelectedUnitOFTime.SelectedValuePath))
                        {
                            valCol.Add(new RWarning("TEXT", "Не задано количество единиц измерения в периоде"));
                        }
                        else if (periodVal > 0.00m && periodVal.HasValue && string.IsNullOrEmpty(SelectedUnitOFTime.SelectedValuePath))
                        {
                            this.RaisePropertyChanged(() => this.SelectedUnitOFTime);
                        }
                        else if (periodVal < 0.0m && periodVal.HasValue)
                        {
                            valCol.Add(new RError("TEXT", "Задано отрицательное количество единиц измерения в периоде"));
                        }

                        break;
                    case "SelectedUnitOFTime":
                        // The reverse of the count warning: a set count together with the
                        // empty-code unit gives a warning.
                        var unittVal = propValue as UnitOFTime;
                        if (UnitOfTimeMeasureNumber.HasValue && string.IsNullOrEmpty(unittVal.SelectedValuePath))
                        {
                            valCol.Add(new RWarning("TEXT", "Не задана единица измерения периода погашения"));
                        }
                        break;
                }
                return valCol;
            }
        }

        /// <summary>
        /// Builds one wrapper for each liability already on the agreement, each marked as not added
        /// from the interface and given the agreement currency.
        /// </summary>
        public class _RAgreeLiablilituWrapperCollection : RBaseObjectCollection<_RAgreeLiablilituWrapper>
        {
            public _RAgreeLiablilituWrapperCollection(RCreditAgreeBase creditAgree)
            {
                foreach (var agreeLiability in creditAgree.AgreeLiabilities)
                {
                    this.Add(new _RAgreeLiablilituWrapper(agreeLiability, false, creditAgree.AgreeCurrency));
                }
            }
        }

        /// <summary>
        /// Pairs a display name with a code. Two units are equal when their codes match, whatever
        /// their names, and ToString shows the name.
        /// </summary>
        public class UnitOFTime
        {
            public string DisplayMemberPath { get; set; }
            public string SelectedValuePath { get; set; }
            public UnitOFTime(string displayPath, string selectedPath)
            {
                DisplayMemberPath = displayPath;
                SelectedValuePath = selectedPath;
            }

            public override string ToString()
            {
                return DisplayMemberPath;
            }
            public override bool Equals(object obj)
            {
                var another = obj as UnitOFTime;
                if (another == null)
                {
                    return false;
                }
                return another.SelectedValuePath == SelectedValuePath;
            }
        }
    }
}

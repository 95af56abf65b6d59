/*
 * Prepares the early-repayment source document screen. It checks that the operation has exactly
 * one document and copies named activity parameters onto EarlyRepaymentSourceDocViewModel before
 * the base start logic runs. The Mode parameter defaults to 1 and picks three view model flags: 0
 * sets create and edit, 2 sets edit only, 3 sets cancellation only, and 1 clears all three. Five
 * parameter properties lazily create a default wrapper. The other parameter properties may stay
 * null, which is why OnStarting null-checks them before reading.
 */
#pragma warning disable 1591

namespace QUARATOR.Business.Repayment.DALDAVEL.Activities {
    
    
    internal class EarlyRepaymentSourceDocActivity : QUARATOR.Activity.Core.RBasePhaseActivity {
        
        /// <summary>
        /// Backs Mode, and is created empty on the first read of Mode.
        /// </summary>
        private QUARATOR.Core.NumberWrapper objWorkMode;
        
        /// <summary>
        /// Backs IsSourceEnable, and its lazy default is a wrapper holding false.
        /// </summary>
        private QUARATOR.Core.BoolWrapper objIsSourceVisibly;
        
        private QUARATOR.Core.StringWrapper objCodeDebtList;
        
        private QUARATOR.Core.NumberWrapper objIDCreditAgree;
        
        private QUARATOR.Core.NumberWrapper objRecalScheduleTypeDefault;
        
        /// <summary>
        /// Backs AccountingTransactionDate with no lazy default, so it stays null unless the
        /// parameter is assigned.
        /// </summary>
        private QUARATOR.Core.DateWrapper objAccountingTransactionDate;
        
        /// <summary>
        /// Backs IsShowAttributeValueViewer with no lazy default, so the getter can return null.
        /// </summary>
        private QUARATOR.Core.BoolWrapper _IsShowAttributeValueViewer;
        
        private QUARATOR.Core.BoolWrapper _IsShowAllAvailableMoney;
        
        public EarlyRepaymentSourceDocActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState) : 
                base(scriptState) {
        }
        
        protected override QUARATOR.View.Core.IView OnGetView() {
            return new QUARATOR.Repayment.DALDAVEL.EarlyRepaymentSourceDocView();
        }
        
        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel() {
            return new QUARATOR.Business.Repayment.DALDAVEL.ViewModels.EarlyRepaymentSourceDocViewModel(this);
        }
        
        /// <summary>
        /// The order matters: the Mode default is applied first, then the document count is
        /// checked, then the parameters are copied to the view model, and base.OnStarting runs
        /// last. Each cast of ViewModel expects the EarlyRepaymentSourceDocViewModel that
        /// OnGetViewModel builds, and any other type would throw InvalidCastException.
        /// </summary>
        protected override void OnStarting(QUARATOR.Activity.Core.IActivityParameters activityParameters) {
            // Reading Mode creates an empty wrapper if needed. A mode with no value becomes 1, so
            // the branch below clears all three view model flags.
            if ((Mode.IsNull == true)) {
                Mode.Value = ((decimal)(1));
            }
            // The operation must carry exactly one document. None adds VBS04, and more than one
            // adds OPERDOC004, each with the operation ID as the argument. Terminate is not
            // followed by a return, so the rest of this method still runs after either error.
            if ((ScriptState.OperationDocuments.Count == 0)) {
                ScriptState.AddError("VBS04", ScriptState.OPID.ToString());
                base.Terminate();
            }
            else {
                if ((ScriptState.OperationDocuments.Count > 1)) {
                    ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
                    base.Terminate();
                }
            }
            // Mode 0 turns on create and edit together. It is the only mode that passes the
            // recalculation type, transaction date, all-money switch and client identifiers to the
            // view model.
            if ((Mode.Value == ((decimal)(0)))) {
                ((QUARATOR.Business.Repayment.DALDAVEL.ViewModels.EarlyRepaymentSourceDocViewModel)(this.ViewModel)).IsCreateMode = true;
                ((QUARATOR.Business.Repayment.DALDAVEL.ViewModels.EarlyRepaymentSourceDocViewModel)(this.ViewModel)).IsEditMode = true;
                ((QUARATOR.Business.Repayment.DALDAVEL.ViewModels.EarlyRepaymentSourceDocViewModel)(this.ViewModel)).IsCancelationMode = false;
                // Only 0 and 1 pass this check. For example, a value of 2 adds SM047 with "2"
                // followed by a fixed suffix and terminates, yet 2 is still copied to the view
                // model afterwards. After the check, -1 is passed when the wrapper is null or has
                // no value. A missing date, or one that is not a date, becomes null. The all-money
                // switch becomes true unless a boolean value is given. IDClient and
                // IDClientIdentDoc become null unless they hold numbers.
                if (((((RecalScheduleTypeDefault.IsNull == false) 
                            && (RecalScheduleTypeDefault.Value != null)) 
                            && ((RecalScheduleTypeDefault.Value < ((decimal)(0))) 
                            || (RecalScheduleTypeDefault.Value > ((decimal)(1))))) == true)) {
                    ScriptState.AddError("SM047", (RecalScheduleTypeDefault.Value.ToString() + "^СпособПересчетаГрафика^1003"));
                    base.Terminate();
                }
                ((QUARATOR.Business.Repayment.DALDAVEL.ViewModels.EarlyRepaymentSourceDocViewModel)(this.ViewModel)).RecalScheduleTypeDefault = ((RecalScheduleTypeDefault.IsNull == true)
                            || RecalScheduleTypeDefault.Value == null) ? ((decimal)(-1)) : (RecalScheduleTypeDefault.Value.Value);
                ((QUARATOR.Business.Repayment.DALDAVEL.ViewModels.EarlyRepaymentSourceDocViewModel)(this.ViewModel)).AccountingTransactionDate = ((AccountingTransactionDate == null) 
                            || ((AccountingTransactionDate.IsNull == true) || AccountingTransactionDate.IsDate == false)) ? ((System.Nullable<System.DateTime>)(null)) : (AccountingTransactionDate.Value);
                ((QUARATOR.Business.Repayment.DALDAVEL.ViewModels.EarlyRepaymentSourceDocViewModel)(this.ViewModel)).IsShowAllAvailableMoney = ((IsShowAllAvailableMoney != null) 
                            && ((IsShowAllAvailableMoney.IsNull == false) 
                            && (IsShowAllAvailableMoney.IsBoolean && IsShowAllAvailableMoney.Value.HasValue))) ? IsShowAllAvailableMoney.Value.Value : true;
                ((QUARATOR.Business.Repayment.DALDAVEL.ViewModels.EarlyRepaymentSourceDocViewModel)(this.ViewModel)).IDClient = ((IDClient != null) 
                            && (IDClient.IsNull == false) 
                            && (IDClient.IsNumber && IDClient.Value != null)) ? IDClient.Value.Value : ((System.Nullable<decimal>)(null));
                ((QUARATOR.Business.Repayment.DALDAVEL.ViewModels.EarlyRepaymentSourceDocViewModel)(this.ViewModel)).IDClientIdentDoc = ((IDClientIdentDoc != null) 
                            && (IDClientIdentDoc.IsNull == false) 
                            && (IDClientIdentDoc.IsNumber && IDClientIdentDoc.Value != null)) ? IDClientIdentDoc.Value.Value : ((System.Nullable<decimal>)(null));
            }
            else {
                // Any mode other than 0 to 3 sets none of the three flags and leaves the view
                // model's own values in place.
                if ((Mode.Value == ((decimal)(1)))) {
                    ((QUARATOR.Business.Repayment.DALDAVEL.ViewModels.EarlyRepaymentSourceDocViewModel)(this.ViewModel)).IsCreateMode = false;
                    ((QUARATOR.Business.Repayment.DALDAVEL.ViewModels.EarlyRepaymentSourceDocViewModel)(this.ViewModel)).IsEditMode = false;
                    ((QUARATOR.Business.Repayment.DALDAVEL.ViewModels.EarlyRepaymentSourceDocViewModel)(this.ViewModel)).IsCancelationMode = false;
                }
                else {
                    if ((Mode.Value == ((decimal)(2)))) {
                        ((QUARATOR.Business.Repayment.DALDAVEL.ViewModels.EarlyRepaymentSourceDocViewModel)(this.ViewModel)).IsCreateMode = false;
                        ((QUARATOR.Business.Repayment.DALDAVEL.ViewModels.EarlyRepaymentSourceDocViewModel)(this.ViewModel)).IsEditMode = true;
                        ((QUARATOR.Business.Repayment.DALDAVEL.ViewModels.EarlyRepaymentSourceDocViewModel)(this.ViewModel)).IsCancelationMode = false;
                    }
                    else {
                        if ((Mode.Value == ((decimal)(3)))) {
                            ((QUARATOR.Business.Repayment.DALDAVEL.ViewModels.EarlyRepaymentSourceDocViewModel)(this.ViewModel)).IsCreateMode = false;
                            ((QUARATOR.Business.Repayment.DALDAVEL.ViewModels.EarlyRepaymentSourceDocViewModel)(this.ViewModel)).IsEditMode = false;
                            ((QUARATOR.Business.Repayment.DALDAVEL.ViewModels.EarlyRepaymentSourceDocViewModel)(this.ViewModel)).IsCancelationMode = true;
                        }
                    }
                }
            }
            // The source section is shown only when the parameter is a boolean holding true; a
            // null, non-boolean or valueless parameter hides it. The property's lazy default holds
            // false, so without the parameter the result is also false.
            if (((IsSourceEnable != null) 
                        && ((IsSourceEnable.IsNull == false) && IsSourceEnable.IsBoolean))) {
                ((QUARATOR.Business.Repayment.DALDAVEL.ViewModels.EarlyRepaymentSourceDocViewModel)(this.ViewModel)).IsSourceVisibly = (IsSourceEnable.Value.HasValue && IsSourceEnable.Value.Value);
            }
            else {
                ((QUARATOR.Business.Repayment.DALDAVEL.ViewModels.EarlyRepaymentSourceDocViewModel)(this.ViewModel)).IsSourceVisibly = false;
            }
            // An absent or non-string debt list is passed as an empty string instead.
            if (((CodeDebtList != null) 
                        && ((CodeDebtList.IsNull == false) && CodeDebtList.IsString))) {
                ((QUARATOR.Business.Repayment.DALDAVEL.ViewModels.EarlyRepaymentSourceDocViewModel)(this.ViewModel)).CodeDebtList = CodeDebtList.Value;
            }
            else {
                ((QUARATOR.Business.Repayment.DALDAVEL.ViewModels.EarlyRepaymentSourceDocViewModel)(this.ViewModel)).CodeDebtList = "";
            }
            // IsNumber is read from the field objIDCreditAgree, which the IDCreditAgree getter
            // call just before has created if it was null. Without a numeric ID, the view model's
            // IDCreditAgree is left untouched.
            if (((IDCreditAgree != null) 
                        && ((IDCreditAgree.IsNull == false) && objIDCreditAgree.IsNumber))) {
                ((QUARATOR.Business.Repayment.DALDAVEL.ViewModels.EarlyRepaymentSourceDocViewModel)(this.ViewModel)).IDCreditAgree = IDCreditAgree.Value;
            }
            // The null check comes first because this getter has no lazy default. The flag is
            // copied only when a boolean value is present; otherwise the view model keeps its own
            // value.
            if (((IsShowAttributeValueViewer != null) 
                        && ((IsShowAttributeValueViewer.IsNull == false) && IsShowAttributeValueViewer.IsBoolean))) {
                if ((IsShowAttributeValueViewer.Value != null)) {
                    ((QUARATOR.Business.Repayment.DALDAVEL.ViewModels.EarlyRepaymentSourceDocViewModel)(this.ViewModel)).IsShowAttributeValueViewer = IsShowAttributeValueViewer.Value.Value;
                }
            }
            // ACGNList and BACPList are copied in every mode, but only when they hold strings;
            // otherwise the view model keeps what it had.
            if (((ACGNList != null) 
                        && ((ACGNList.IsNull == false) && ACGNList.IsString))) {
                ((QUARATOR.Business.Repayment.DALDAVEL.ViewModels.EarlyRepaymentSourceDocViewModel)(this.ViewModel)).ACGNList = ACGNList.Value;
            }
            if (((BACPList != null) 
                        && ((BACPList.IsNull == false) && BACPList.IsString))) {
                ((QUARATOR.Business.Repayment.DALDAVEL.ViewModels.EarlyRepaymentSourceDocViewModel)(this.ViewModel)).BACPList = BACPList.Value;
            }
            // Runs on every path, including after Terminate, and only after the view model has
            // been filled.
            base.OnStarting(activityParameters); 
        }
        
        /// <summary>
        /// The getter never returns null, because assigning null makes the next read create a fresh
        /// empty wrapper.
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName="Режим")]
        public QUARATOR.Core.NumberWrapper Mode {
            get {
                if ((this.objWorkMode == null)) {
                    this.objWorkMode = new QUARATOR.Core.NumberWrapper();
                }
                return this.objWorkMode;
            }
            set {
                this.objWorkMode = value;
            }
        }
        
        /// <summary>
        /// Feeds the view model's IsSourceVisibly, with a lazy default wrapper holding false.
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName="ПоказыватьИсточникПогашения")]
        public QUARATOR.Core.BoolWrapper IsSourceEnable {
            get {
                if ((this.objIsSourceVisibly == null)) {
                    this.objIsSourceVisibly = new QUARATOR.Core.BoolWrapper(false);
                }
                return this.objIsSourceVisibly;
            }
            set {
                this.objIsSourceVisibly = value;
            }
        }
        
        /// <summary>
        /// Список задолженностей, при передаче сообщения.
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName="СписокЗадолженностей")]
        public QUARATOR.Core.StringWrapper CodeDebtList {
            // Lazily creates an empty string wrapper, so this getter never returns null.
            get {
                if ((this.objCodeDebtList == null)) {
                    this.objCodeDebtList = new QUARATOR.Core.StringWrapper();
                }
                return this.objCodeDebtList;
            }
            set {
                this.objCodeDebtList = value;
            }
        }
        
        /// <summary>
        /// Ид кредитного договора
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName="ИДКредитныйДоговор")]
        public QUARATOR.Core.NumberWrapper IDCreditAgree {
            // The wrapper created here is what OnStarting later reads through the field
            // objIDCreditAgree.
            get {
                if ((this.objIDCreditAgree == null)) {
                    this.objIDCreditAgree = new QUARATOR.Core.NumberWrapper();
                }
                return this.objIDCreditAgree;
            }
            set {
                this.objIDCreditAgree = value;
            }
        }
        
        /// <summary>
        /// The default wrapper holds the declared default 0, so with no parameter mode 0 passes 0
        /// on; the -1 is passed only for a parameter given without a value.
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName="СпособПересчетаГрафика")]
        public QUARATOR.Core.NumberWrapper RecalScheduleTypeDefault {
            // Because the lazy default is 0, OnStarting's range check accepts it.
            get {
                if ((this.objRecalScheduleTypeDefault == null)) {
                    this.objRecalScheduleTypeDefault = new QUARATOR.Core.NumberWrapper(((decimal)(0)));
                }
                return this.objRecalScheduleTypeDefault;
            }
            set {
                this.objRecalScheduleTypeDefault = value;
            }
        }
        
        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName="ДатаДосрочногоПогашения")]
        public QUARATOR.Core.DateWrapper AccountingTransactionDate {
            // With no lazy default, this returns null until the parameter is assigned.
            get {
                return this.objAccountingTransactionDate;
            }
            set {
                this.objAccountingTransactionDate = value;
            }
        }
        
        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName="ПоказатьДопИнформацию")]
        public QUARATOR.Core.BoolWrapper IsShowAttributeValueViewer {
            get {
                return this._IsShowAttributeValueViewer;
            }
            set {
                this._IsShowAttributeValueViewer = value;
            }
        }
        
        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName="РазрешитьВсеСредства")]
        public QUARATOR.Core.BoolWrapper IsShowAllAvailableMoney {
            // A null or valueless wrapper here makes OnStarting pass true to the view model in
            // mode 0.
            get {
                return this._IsShowAllAvailableMoney;
            }
            set {
                this._IsShowAllAvailableMoney = value;
            }
        }
        
        /// <summary>
        /// IDClient and IDClientIdentDoc are read only in mode 0, where a missing or non-numeric
        /// value reaches the view model as null.
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName="ИДКлиента")]
        public QUARATOR.Core.NumberWrapper IDClient { get; set; }
        
        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName="ИДТипДокумента")]
        public QUARATOR.Core.NumberWrapper IDClientIdentDoc { get; set; }
        
        /// <summary>
        /// ACGNList and BACPList are auto-properties that stay null unless assigned.
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName="СписокИдACGNПогашения")]
        public QUARATOR.Core.StringWrapper ACGNList { get; set; }
        
        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName="СписокBACPПогашения")]
        public QUARATOR.Core.StringWrapper BACPList { get; set; }
    }
}
#pragma warning restore 1591

/*
 * View model for editing a bank guarantee agreement, built on the legal credit agreement view
 * model, whose agreement object it reads through GuaranteeAgree. It fills pick lists from standard
 * and user collections and forwards the chosen IDs to the agreement. It works out field visibility
 * and edit rights through the agreement service, and derives the reserve percentage bounds from
 * the risk group and normative rates. It lets the user pick or create a beneficiary legal entity,
 * and checks the amount, reserve percentage and beneficiary in VirtCheckValue. The reserve bounds
 * must be recomputed whenever the risk group or bank product changes, before the reserve
 * percentage is reset or validated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using QUARATOR.Core;
using QUARATOR.Business;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Full.WPF;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Activity.Core;
using QUARATOR.Notify;
using QUARATOR.Business.Client;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.BankOperation;
using QUARATOR.Activity.Cancellable;
using QUARATOR.Business.BankOperation;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Commands;
using QUARATOR.Core.Events;
using QUARATOR.Scripting;
using QUARATOR.Business.UnifiedInstrument;
using QUARATOR.BankProduct;
using QUARATOR.Core.UserTypeSystem;
using QUARATOR.Business.Legal.Document.LegalAgree;
using QUARATOR.Business.Core;
using QUARATOR.Unity.Core;
using System.Web;
using QUARATOR.Business.LegalAgreeBase;
using QUARATOR.Business.LIPSBase;
using QUARATOR.Business.BankProductBase;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.BankTopology;
using QUARATOR.Core.UserReport;
using QUARATOR.Financial.NormativeRates.Services;
using QUARATOR.Business.Address;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Staff;
using QUARATOR.SpecialControls;
using QUARATOR.Business.Payment.Document;
using QUARATOR.Financial.IssuesBonds;
using QUARATOR.Business.Legal;


namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels.LegalAgree
{
    /// <summary>
    /// Adds guarantee-specific fields (risk group, debit service, client financing rating,
    /// collateral quality, reserve percentage, guarantee amount, beneficiary) to the credit
    /// agreement screen. Most access flags are cached on first read and never cleared, so they
    /// reflect the rights at that moment.
    /// </summary>
    public class RBankGuaranteesViewModel : RLegalCreditAgreeViewModel
    {
        /// <summary>
        /// Holds the running activity started by GetNewBeneficiary so that its Terminated handler
        /// can unsubscribe itself when the activity ends.
        /// </summary>
        private IOperationEngineActivity getClientActivity;

        /// <summary>
        /// For a new agreement, DebitService and ClientFinancingRating default to the first entry
        /// of their lists, and LINQ First throws if a list is empty. An existing agreement already
        /// has a risk group, so only the reserve bounds are computed here.
        /// </summary>
        public RBankGuaranteesViewModel(QUARATOR.Activity.Core.IActivity activity,
            RBankGuaranteeAgree agree)
            : base(activity, agree)
        {
            if (agree.New)
            {
                this.DebitService = (from g in this.DebetServiceList
                                     select g).First().ID;
                this.ClientFinancingRating = (from g in this.FinancialPositionList
                                              select g).First().ID;

            }
            else
            {
                this.SetMaxMinRezProcent();

            }

        }

        /// <summary>
        /// Typed view of the base AgreeVM; every property below reads and writes the agreement
        /// through it.
        /// </summary>
        RBankGuaranteeAgree GuaranteeAgree { get { return AgreeVM as RBankGuaranteeAgree; } }

        private ObservableCollection<CutObject> _riskGroupList;
        /// <summary>
        /// Built once from the standard collection and reused; its IDs are the risk group codes,
        /// and RiskGroupDefault looks names up in it.
        /// </summary>
        public ObservableCollection<CutObject> RiskGroupList
        {
            get
            {
                if (_riskGroupList == null)
                {
                    _riskGroupList = new ObservableCollection<CutObject>();
                    List<IStandardCollectionItem> _stndrCol = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.SystemSheduleDocumentPaternRisk);
                    foreach (IStandardCollectionItem _item in _stndrCol)
                    {
                        _riskGroupList.Add(new CutObject() { ID = _item.ID, Name = _item.Name });
                    }
                }
                return _riskGroupList;
            }
        }

        /// <summary>
        /// The setter recomputes the reserve bounds before anything else, so that the reset below
        /// uses the new group's minimum. For example, moving to group 5 while a percentage is set
        /// gives bounds 100/100 and resets RezProcent to 100. If no percentage was set, it stays
        /// unset.
        /// </summary>
        public decimal RiskGroupCode
        {
            get
            {
                return GuaranteeAgree.RiskGroupCode;
            }
            set
            {
                GuaranteeAgree.RiskGroupCode = value;
                // Must come before the reset of RezProcent, which reads MinRezProcent.
                this.SetMaxMinRezProcent();
                if (this.IsRezProcentEnabled)
                {
                    RezProcent = MinRezProcent ?? 0;
                }
                this.RaisePropertyChanged(() => RiskGroupCode);
            }
        }

        private Boolean? b_RiskGroupVisibility = null;
        /// <summary>
        /// Computed once and cached. TypeID is swapped to the bank guarantee type only for the
        /// duration of the rights check and then put back, so the check is made against the
        /// guarantee type. This swap-check-restore pattern repeats in every rights property below,
        /// with true passed for visibility checks and false for edit checks.
        /// </summary>
        public Boolean? RiskGroupVisibility
        {
            get
            {
                if (!b_RiskGroupVisibility.HasValue)
                {
                    Int64 _tmpTypeID = GuaranteeAgree.TypeID;
                    GuaranteeAgree.TypeID = (Int64)LegalAgreesTypes.BankGuarantee;
                    b_RiskGroupVisibility = _agrSrv.CheckAttributeAccessRights(GuaranteeAgree, "RiskGroup", true);
                    GuaranteeAgree.TypeID = _tmpTypeID;
                }
                return this.b_RiskGroupVisibility;
            }
        }

        private Boolean? b_RiskGroupEdit = null;
        /// <summary>
        /// Like the visibility flag, the result is cached once computed.
        /// </summary>
        public Boolean? RiskGroupEdit
        {
            get
            {
                if (!b_RiskGroupEdit.HasValue)
                {
                    // A read-only screen gives false without caching it, so a later switch to
                    // edit mode asks again.
                    if (!this.IsEditObject)
                    {
                        return false;
                    }
                    // AccessChanges holds the allowed debt changes. When it is present and has no
                    // "4", risk group editing is denied without asking the agreement service. When
                    // it is empty or null, the service decides.
                    if (!string.IsNullOrEmpty(AccessChanges) && AccessChanges.IndexOf("4") < 0)
                    {
                        this.b_RiskGroupEdit = false;
                    }
                    else
                    {
                        Int64 _tmpTypeID = GuaranteeAgree.TypeID;
                        GuaranteeAgree.TypeID = (Int64)LegalAgreesTypes.BankGuarantee;
                        this.b_RiskGroupEdit = _agrSrv.CheckAttributeAccessRights(GuaranteeAgree, "RiskGroup", false);
                        GuaranteeAgree.TypeID = _tmpTypeID;
                    }
                }
                return this.b_RiskGroupEdit;
            }
        }

        public string riskGroupDefault;
        /// <summary>
        /// Builds a label naming the product's default loan quality category, looked up by ID in
        /// RiskGroupList. First throws if that ID is not in the list. With no default category the
        /// field stays null, so the lookup is retried on every read.
        /// </summary>
        public string RiskGroupDefault
        {
            get
            {
                if (string.IsNullOrEmpty(riskGroupDefault))
                {
                    if (GuaranteeAgree.BankProduct.BankGuaranteesProductPart.DefaultLoanQualityCategoryID.HasValue)
                    {
                        riskGroupDefault = "Категория качества ссуды по продукту: " + RiskGroupList.First(i => i.ID == GuaranteeAgree.BankProduct.BankGuaranteesProductPart.DefaultLoanQualityCategoryID).Name;
                    }
                }
                return riskGroupDefault;
            }
        }

        private ObservableCollection<CutObject> _debetServiceList;
        /// <summary>
        /// Loaded once from the user collection and used as the source of the DebitService choice.
        /// The constructor also takes its first item as the default for new agreements.
        /// </summary>
        public ObservableCollection<CutObject> DebetServiceList
        {
            get
            {
                if (_debetServiceList == null)
                {
                    _debetServiceList = new ObservableCollection<CutObject>();
                    IList<IStandardCollectionItem> _stndrCol = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.RelationsCustomerRationgBank);
                    foreach (IStandardCollectionItem _item in _stndrCol)
                    {
                        _debetServiceList.Add(new CutObject() { ID = _item.ID, Name = _item.Name });
                    }
                }
                return _debetServiceList;
            }
        }

        public decimal DebitService
        {
            get
            {
                return GuaranteeAgree.DebitService;
            }
            set
            {
                GuaranteeAgree.DebitService = value;
                this.RaisePropertyChanged(() => DebitService);
            }
        }

        private Boolean? b_debitServiceVisibility = null;
        /// <summary>
        /// Cached after the first check, using the same TypeID swap as the other rights properties.
        /// </summary>
        public Boolean? DebitServiceVisibility
        {
            get
            {
                if (!b_debitServiceVisibility.HasValue)
                {
                    Int64 _tmpTypeID = GuaranteeAgree.TypeID;
                    GuaranteeAgree.TypeID = (Int64)LegalAgreesTypes.BankGuarantee;

                    b_debitServiceVisibility = _agrSrv.CheckAttributeAccessRights(GuaranteeAgree, "DebitService", true);

                    GuaranteeAgree.TypeID = _tmpTypeID;
                }
                return this.b_debitServiceVisibility;
            }
        }

        private Boolean? b_debitServiceEdit = null;
        /// <summary>
        /// Unlike RiskGroupEdit, the read-only test runs before the cache, so a cached true is
        /// still hidden while the screen is not in edit mode.
        /// </summary>
        public Boolean? DebitServiceEdit
        {
            get
            {
                if (!this.IsEditObject)
                {
                    return false;
                }
                if (!b_debitServiceEdit.HasValue)
                {
                    Int64 _tmpTypeID = GuaranteeAgree.TypeID;
                    GuaranteeAgree.TypeID = (Int64)LegalAgreesTypes.BankGuarantee;

                    b_debitServiceEdit = _agrSrv.CheckAttributeAccessRights(GuaranteeAgree, "DebitService", false);

                    GuaranteeAgree.TypeID = _tmpTypeID;
                }
                return this.b_debitServiceEdit;
            }
        }

        private ObservableCollection<CutObject> _financialPosition;
        /// <summary>
        /// Source of the ClientFinancingRating choice, loaded once; its first item is the default
        /// for new agreements.
        /// </summary>
        public ObservableCollection<CutObject> FinancialPositionList
        {
            get
            {
                if (_financialPosition == null)
                {
                    _financialPosition = new ObservableCollection<CutObject>();
                    IList<IStandardCollectionItem> _stndrCol = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.RelationsCustomerRatingSegment);
                    foreach (IStandardCollectionItem _item in _stndrCol)
                    {
                        _financialPosition.Add(new CutObject() { ID = _item.ID, Name = _item.Name });
                    }
                }
                return _financialPosition;
            }
        }

        public decimal ClientFinancingRating
        {
            get
            {
                return GuaranteeAgree.ClientFinancingRating;
            }
            set
            {
                GuaranteeAgree.ClientFinancingRating = value;
                this.RaisePropertyChanged(() => ClientFinancingRating);
            }
        }

        private Boolean? b_ClientFinancingVisibility = null;
        public Boolean? ClientFinancingVisibility
        {
            get
            {
                if (!b_ClientFinancingVisibility.HasValue)
                {
                    Int64 _tmpTypeID = GuaranteeAgree.TypeID;
                    GuaranteeAgree.TypeID = (Int64)LegalAgreesTypes.BankGuarantee;

                    b_ClientFinancingVisibility = _agrSrv.CheckAttributeAccessRights(GuaranteeAgree, "ClientFinancing", true);

                    GuaranteeAgree.TypeID = _tmpTypeID;
                }
                return this.b_ClientFinancingVisibility;
            }
        }

        private Boolean? b_ClientFinancingEdit = null;
        /// <summary>
        /// The edit-mode test comes first, so the cached rights answer only applies while the
        /// screen is editable.
        /// </summary>
        public Boolean? ClientFinancingEdit
        {
            get
            {
                if (!this.IsEditObject)
                {
                    return false;
                }
                if (!b_ClientFinancingEdit.HasValue)
                {
                    Int64 _tmpTypeID = GuaranteeAgree.TypeID;
                    GuaranteeAgree.TypeID = (Int64)LegalAgreesTypes.BankGuarantee;

                    b_ClientFinancingEdit = _agrSrv.CheckAttributeAccessRights(GuaranteeAgree, "ClientFinancing", false);

                    GuaranteeAgree.TypeID = _tmpTypeID;
                }
                return this.b_ClientFinancingEdit;
            }
        }

        private ObservableCollection<CutObject> _collateralQualityList;
        /// <summary>
        /// Loaded once from the user collection; the selected ID is stored in CollateralQuality.
        /// </summary>
        public ObservableCollection<CutObject> CollateralQualityList
        {
            get
            {
                if (_collateralQualityList == null)
                {
                    _collateralQualityList = new ObservableCollection<CutObject>();
                    IList<IStandardCollectionItem> _stndrCol = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.StateCollection);
                    foreach (IStandardCollectionItem _item in _stndrCol)
                    {
                        _collateralQualityList.Add(new CutObject() { ID = _item.ID, Name = _item.Name });
                    }
                }
                return _collateralQualityList;
            }
        }
        public decimal CollateralQuality
        {
            get
            {
                return GuaranteeAgree.CollateralQuality;
            }
            set
            {
                GuaranteeAgree.CollateralQuality = value;
                this.RaisePropertyChanged(() => CollateralQuality);
            }
        }

        private Boolean _RezPersentIsEnabled = true;
        /// <summary>
        /// Reserve percentage input is enabled only when all three hold: the screen is in edit
        /// mode, the user has edit rights on RezPercent, and the local flag set through the setter
        /// is true.
        /// </summary>
        public Boolean RezPersentIsEnabled
        {
            get
            {
                return this.IsEditObject && this.RezProcentEdit && this._RezPersentIsEnabled;
            }
            set
            {
                this._RezPersentIsEnabled = value;
                this.RaisePropertyChanged(() => RezPersentIsEnabled);
            }
        }

        private Boolean? b_RezProcentVisibility = null;
        /// <summary>
        /// A null result from the rights check is reported as false, so an unknown answer hides the
        /// field.
        /// </summary>
        private Boolean RezProcentVisibility
        {
            get
            {
                if (!b_RezProcentVisibility.HasValue)
                {
                    Int64 _tmpTypeID = GuaranteeAgree.TypeID;
                    GuaranteeAgree.TypeID = (Int64)LegalAgreesTypes.BankGuarantee;

                    b_RezProcentVisibility = _agrSrv.CheckAttributeAccessRights(GuaranteeAgree, "RezPercent", true);

                    GuaranteeAgree.TypeID = _tmpTypeID;
                }
                return this.b_RezProcentVisibility ?? false;
            }
        }

        private Boolean? b_RezProcentEdit = null;
        /// <summary>
        /// Feeds RezPersentIsEnabled. As with visibility, a null answer counts as no edit right.
        /// </summary>
        private Boolean RezProcentEdit
        {
            get
            {
                if (!b_RezProcentEdit.HasValue)
                {
                    Int64 _tmpTypeID = GuaranteeAgree.TypeID;
                    GuaranteeAgree.TypeID = (Int64)LegalAgreesTypes.BankGuarantee;

                    b_RezProcentEdit = _agrSrv.CheckAttributeAccessRights(GuaranteeAgree, "RezPercent", false);

                    GuaranteeAgree.TypeID = _tmpTypeID;
                }
                return this.b_RezProcentEdit ?? false;
            }
        }

        /// <summary>
        /// Whether a reserve percentage is set at all is stored only as RezProcent being non-null.
        /// Switching on fills in the current minimum (or 0 when no minimum is known), and switching
        /// off clears the value.
        /// </summary>
        public Boolean IsRezProcentEnabled
        {
            get
            {
                return this.RezProcent.HasValue;
            }
            set
            {
                if (!value)
                {
                    RezProcent = null;
                }
                else
                {
                    RezProcent = MinRezProcent ?? 0;
                }
                this.RaisePropertyChanged(() => IsRezProcentEnabled);
            }
        }

        [RValidateProperty]
        public Decimal? RezProcent
        {
            get
            {
                return GuaranteeAgree.RezProcent;
            }
            set
            {
                GuaranteeAgree.RezProcent = value;
                this.RaisePropertyChanged(() => RezProcent);
            }
        }

        private Decimal? minRezProcent;
        /// <summary>
        /// Lower bound for RezProcent, set by SetMaxMinRezProcent. It is null when the normative
        /// rate could not be read, and callers treat null as 0.
        /// </summary>
        public Decimal? MinRezProcent
        {
            get { return minRezProcent; }
            set { minRezProcent = value; this.RaisePropertyChanged(() => MinRezProcent); }
        }
        public Decimal? maxRezProcent;
        /// <summary>
        /// Upper bound for RezProcent, set alongside MinRezProcent. It is null when the rate lookup
        /// failed.
        /// </summary>
        public Decimal? MaxRezProcent
        {
            get { return maxRezProcent; }
            set { maxRezProcent = value; this.RaisePropertyChanged(() => MaxRezProcent); }
        }

        private Boolean _CreditSummIsEnabled = true;
        /// <summary>
        /// The amount field is editable only in edit mode and when the local flag allows it.
        /// ValidCreditSumm skips all checks when this is false.
        /// </summary>
        public Boolean CreditSummIsEnabled
        {
            get
            {
                return this.IsEditObject && this._CreditSummIsEnabled;
            }
            set
            {
                this._CreditSummIsEnabled = value;
                this.RaisePropertyChanged(() => CreditSummIsEnabled);
            }
        }

        /// <summary>
        /// Wraps the amount of the agreement's credit line sum, and is validated by
        /// ValidCreditSumm.
        /// </summary>
        [RValidateProperty]
        public Decimal? CreditSumm
        {
            get
            {
                return GuaranteeAgree.CreditLineSUM.Amount;
            }
            set
            {
                GuaranteeAgree.CreditLineSUM.Amount = value;
                this.RaisePropertyChanged(() => CreditSumm);
            }
        }

        /// <summary>
        /// Hint text built from the product's amount limits, where 0 means no limit on that side.
        /// For example, min 1000 and max 0 gives "не менее  1000"; min 0 and max 5000 gives "не
        /// более  5000"; both set gives "1000 - 5000"; both 0 gives an empty string.
        /// </summary>
        public String CreditSumLimits
        {
            get
            {
                Decimal maxVal = GuaranteeAgree.BankProduct.BankGuaranteesProductPart.MaxBankGuaranteesAmount;
                if (GuaranteeAgree.BankProduct.BankGuaranteesProductPart.MinBankGuaranteesAmount > 0 & maxVal == 0)
                {
                    return "не менее  " + GuaranteeAgree.BankProduct.BankGuaranteesProductPart.MinBankGuaranteesAmount;
                }
                else if (GuaranteeAgree.BankProduct.BankGuaranteesProductPart.MinBankGuaranteesAmount == 0 & maxVal > 0)
                {
                    return "не более  " + maxVal;
                }
                else if ((GuaranteeAgree.BankProduct.BankGuaranteesProductPart.MinBankGuaranteesAmount > 0 & maxVal > 0))
                {
                    return GuaranteeAgree.BankProduct.BankGuaranteesProductPart.MinBankGuaranteesAmount + " - " + maxVal;
                }
                else return string.Empty;
            }
        }

        #region Customers
        private RBankOperationParameter accessChanges;
        /// <summary>
        /// The parameter object, not its value, is cached, so later changes to the parameter's
        /// value are seen. If the parameter is not found, the lookup repeats on each read and null
        /// is returned.
        /// </summary>
        public string AccessChanges
        {
            get
            {
                //получаем параметр с доступными изменениями в долговое обработать
                if (accessChanges == null)
                {
                    accessChanges = (RBankOperationParameter)ScriptState.BankOperation.Parameters.Find("#HP_DEBTS");
                }
                if (accessChanges != null)
                    return accessChanges.Value;
                return null;
            }
        }

        /// <summary>
        /// Cache of the loaded legal entity, kept in step with GuaranteeAgree.JuridicalAgreementID.
        /// </summary>
        private ILegal beneficiary;
        [RValidateProperty]
        public ILegal Beneficiary
        {
            // The entity is reloaded through the factory only when the stored ID has changed. An
            // ID of 0 or less clears the cache and returns null.
            get
            {
                if (GuaranteeAgree.JuridicalAgreementID > 0)
                {
                    if (beneficiary == null || beneficiary.ID != GuaranteeAgree.JuridicalAgreementID)
                    {
                        beneficiary = (ILegal)RObject.CallFactory(GuaranteeAgree.JuridicalAgreementID, 0, typeof(ILegal));
                    }
                }
                else
                {
                    beneficiary = null;
                }

                return beneficiary;
            }
            // Only the ID is written to the agreement; the getter loads the entity again on the
            // next read. Null stores 0, which the getter reads as no beneficiary.
            set
            {
                if (value != null)
                {
                    if (this.GuaranteeAgree.JuridicalAgreementID != value.ID)
                    {
                        this.GuaranteeAgree.JuridicalAgreementID = value.ID;
                    }
                }
                else
                {
                    this.GuaranteeAgree.JuridicalAgreementID = 0;
                }
                this.RaisePropertyChanged(() => Beneficiary);
            }
        }

        private ITypicalOperation getBeneficiaryOperation;
        /// <summary>
        /// The legal search operation is looked up once and reused for every beneficiary search.
        /// </summary>
        public ITypicalOperation GetBeneficiaryOperation
        {
            get
            {
                if (getBeneficiaryOperation == null)
                {
                    getBeneficiaryOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.LegalSearch);
                }
                return getBeneficiaryOperation;
            }
        }


        private RNamedNullableValueListBase getBeneficiaryOperationParameters;
        /// <summary>
        /// A fresh list is built on every read, so it always carries the current bank product ID
        /// under the name GL_AGTP.
        /// </summary>
        public RNamedNullableValueListBase GetBeneficiaryOperationParameters
        {
            get
            {
                getBeneficiaryOperationParameters = new RNamedNullableValueList();
                RNamedNullableValue _productID = new RNamedNullableValue("GL_AGTP", new NumberWrapper(this.GuaranteeAgree.BankProduct.ID));
                this.getBeneficiaryOperationParameters.Add(_productID);
                return getBeneficiaryOperationParameters;
            }
        }

        private ICommand createBeneficiaryCommand;
        /// <summary>
        /// Created lazily on first binding; running it starts creation of a new legal entity
        /// through GetNewBeneficiary.
        /// </summary>
        public ICommand CreateBeneficiaryCommand
        {
            get
            {
                if (createBeneficiaryCommand == null)
                    createBeneficiaryCommand = new RDelegateCommand(p => GetNewBeneficiary(p));
                return createBeneficiaryCommand;
            }
        }

        #endregion
        #region methods

        /// <summary>
        /// During a safe start the handler returns before calling the base handler as well, so no
        /// change is processed. A BankProduct change recomputes the reserve bounds before the base
        /// logic runs.
        /// </summary>
        protected virtual void _agree_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (base.b_safeStarted)
            {
                return;
            }
            string propertyName = e.PropertyName;
            if (propertyName != null && propertyName == "BankProduct")
            {
                this.SetMaxMinRezProcent();
            }
            base._agree_PropertyChanged(sender, e);
        }
        /// <summary>
        /// Marks the view as busy and starts the legal entity add operation with an empty parameter
        /// list. The result comes back asynchronously in GetClientActivity_Terminated.
        /// </summary>
        private void GetNewBeneficiary(object p)
        {
            RNamedNullableValueListBase list = new RNamedNullableValueList();
            IsLongAction = true;
            LongActionText = "Создание бенефицара";
            ITypicalOperation genotipLegalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.LegalAdd);
            getClientActivity = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
            // Subscribes before Start so that the termination event cannot be missed.
            getClientActivity.Terminated += new TerminateEventHandler(GetClientActivity_Terminated);
            getClientActivity.Start(genotipLegalOperation, list);

        }
        /// <summary>
        /// Detaches itself first, using delegate equality on target and method, so each started
        /// activity is handled once. On success, the operation result value is the new entity's ID,
        /// which is loaded and assigned to Beneficiary. The busy flag is cleared on every path, and
        /// conversion or load errors are shown to the user.
        /// </summary>
        void GetClientActivity_Terminated(IActivity sender)
        {
            getClientActivity.Terminated -= new TerminateEventHandler(GetClientActivity_Terminated);
            try
            {
                if (sender.Result.Status == ActivityResultStatus.Successful)
                {
                    Decimal id = Convert.ToDecimal(((IBankOperationResult)sender.Result.ResultObject).Value);
                    this.Beneficiary = (ILegal)RObject.CallFactory(id, 0, typeof(ILegal));
                }
                IsLongAction = false;
            }
            catch (Exception ex)
            {
                IsLongAction = false;
                ShowErrors(ex);
            }
        }
        private void SetMaxMinRezProcent()
        {
            int rezMinGroup = 0;
            int rezMaxGroup = 0;

            if (GuaranteeAgree.RiskGroupCode == 1)
            {
                this.MinRezProcent = 0;
                this.MaxRezProcent = 0;
            }

            if (GuaranteeAgree.RiskGroupCode == 2)
            {
                rezMinGroup = (int)NormativeType.ReservePrc2I;
                rezMaxGroup = (int)NormativeType.ReservePrc2M;
            }
            if (GuaranteeAgree.RiskGroupCode == 3)
            {
                rezMinGroup = (int)NormativeType.ReservePrc3I;
                rezMaxGroup = (int)NormativeType.ReservePrc3M;
            }
            if (GuaranteeAgree.RiskGroupCode == 4)
            {
                rezMinGroup = (int)NormativeType.ReservePrc4I;
                rezMaxGroup = (int)NormativeType.ReservePrc4M;
            }
            if (GuaranteeAgree.RiskGroupCode == 5)
            {
                this.MinRezProcent = 100;
                this.MaxRezProcent = 100;
            }
            // A zero group means the code was not 2, 3 or 4, so no rates are read.
            if (rezMinGroup != 0)
            {
                RGetNormativRate normativeRateReserve = new RGetNormativRate(rezMinGroup, this.ScriptState.BankOperation.OperDate);
                try
                {
                    normativeRateReserve.Execute();
                    this.MinRezProcent = normativeRateReserve.Rate;
                }
                catch (RDBSavedException)
                {
                    this.MinRezProcent = null;
                }
                // The same rate request is reused with only its rate type switched to the maximum.
                // A failure on either read nulls only that bound.
                try
                {
                    normativeRateReserve.RateType = rezMaxGroup;
                    normativeRateReserve.Execute();
                    this.MaxRezProcent = normativeRateReserve.Rate;
                }
                catch (RDBSavedException)
                {
                    this.MaxRezProcent = null;
                }
            }
        }

        /// <summary>
        /// Base checks run first, and guarantee-specific problems are added to the same collection.
        /// For the beneficiary, a missing value or an entity whose IsCashServices is false is
        /// reported as an error rather than a warning.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection _listErrors = base.VirtCheckValue(propName, propValue);
            if (propName != null)
            {
                switch (propName)
                {
                    case "CreditSumm":
                        _listErrors = this.ValidCreditSumm(_listErrors, propValue);
                        break;
                    case "RezProcent":
                        _listErrors = this.ValidRezProcent(_listErrors, propValue);
                        break;
                    case "Beneficiary":
                        if (propValue == null)
                        {
                            _listErrors.Add(new RError("TEXT", "Не задано юр. лицо Бенефициара"));
                        }
                        else if (!(propValue as RLegal).IsCashServices)
                        {
                            _listErrors.Add(new RError("TEXT", "Заданное юр. лицо не имеет вид деятельноси 'расчетно-кассовое обслуживание'"));
                        }
                        break;
                }
            }
            return _listErrors;
        }

        /// <summary>
        /// Runs only while the amount field is enabled. A missing or negative amount is an error
        /// and stops the checks. Going past a non-zero product maximum or under a non-zero minimum
        /// only adds a warning. For example, min 100000, max 0 and amount 50000 gives a single
        /// "less than allowed" warning.
        /// </summary>
        private IErrorCollection ValidCreditSumm(IErrorCollection errCol, object propValue)
        {
            Decimal? propSumm = propValue as Decimal?;

            if (this.CreditSummIsEnabled)
            {
                if (!propSumm.HasValue)
                {
                    errCol.Add(new RError("TEXT", "Не задано значение"));
                    return errCol;
                }

                if (propSumm < 0 && propSumm.HasValue)
                {
                    errCol.Add(new RError("TEXT", "Отрицательное значение"));
                    return errCol;
                }
                if (GuaranteeAgree.BankProduct.BankGuaranteesProductPart.MaxBankGuaranteesAmount != 0)
                {
                    if (propSumm > GuaranteeAgree.BankProduct.BankGuaranteesProductPart.MaxBankGuaranteesAmount && propSumm.HasValue)
                    {
                        errCol.Add(new RWarning("TEXT", @"Сумма больше допустимой. Величина не должна превышать значение в продукте: " + GuaranteeAgree.BankProduct.BankGuaranteesProductPart.MaxBankGuaranteesAmount));
                    }
                }
                if (GuaranteeAgree.BankProduct.BankGuaranteesProductPart.MinBankGuaranteesAmount != 0)
                {
                    if (propSumm < GuaranteeAgree.BankProduct.BankGuaranteesProductPart.MinBankGuaranteesAmount && propSumm.HasValue)
                    {
                        errCol.Add(new RWarning("TEXT", @"Сумма меньше допустимой. Величина не должна быть меньше значения в продукте: " + GuaranteeAgree.BankProduct.BankGuaranteesProductPart.MinBankGuaranteesAmount));
                    }
                }

            }
            return errCol;
        }
        /// <summary>
        /// An unset percentage passes. Otherwise the value is compared with the bounds, with a null
        /// bound treated as 0, and at most one warning is added, checking the minimum first. For
        /// example, bounds 1/20 and an entry of 25 gives the "greater than maximum" warning.
        /// </summary>
        private IErrorCollection ValidRezProcent(IErrorCollection errCol, object propValue)
        {
            Decimal? propSumm = propValue as Decimal?;


            if (propSumm.HasValue)
            {
                if (propSumm < (MinRezProcent ?? 0) && propSumm.HasValue)
                {
                    errCol.Add(new RWarning("TEXT", "Введенная ставка резервирования меньше минимальной ставки"));
                }
                else
                if (propSumm > (MaxRezProcent ?? 0) && propSumm.HasValue)
                {
                    errCol.Add(new RWarning("TEXT", "Введенная ставка резервирования больше максимальной ставки"));
                }
            }
            return errCol;
        }
        #endregion
    }
}

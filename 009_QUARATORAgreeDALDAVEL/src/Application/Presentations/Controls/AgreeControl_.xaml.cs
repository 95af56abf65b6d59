/*
 * Backs a WPF agreement control with a view model over one RBaseAgree, exposing the deposit and
 * credit "special parameters" as bindable properties. The constructor reads the bank product's
 * deposit and credit parts, switches the matching field groups on, seeds defaults for new
 * agreements and locks fields for tranche categories. Most getters and setters then read or write
 * straight through to the agreement and raise change notices for the properties derived from them.
 * Access-right checks, reference lists and sub-agreement lists are worked out on first read and
 * cached in fields. Validation goes through VirtCheckValue, which dispatches by property name to
 * one Valid method per field, and the commands open child activities or bank operations under
 * ParentActivity.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.BankOperation;
using QUARATOR.Business.Agree;
using QUARATOR.Collection;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core.Metadata.Reflection;
using System.Windows.Input;
using QUARATOR.BankProduct.Product;
using QUARATOR.Core.Reflection;
using QUARATOR.Business.Security;
using QUARATOR.Business.Core;
using QUARATOR.ViewModel.Wpf.Core;
using System.Collections;
using QUARATOR.Controls;
using QUARATOR.Business.Money;
using QUARATOR.Common.DataBase;
using System.Windows.Controls;
using System.ComponentModel;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Payments;
using QUARATOR.Financial.NormativeRates.Services;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls
{
	/// <summary>
	/// View model for one agreement's special parameters; the properties marked RValidateProperty
	/// are checked by the VirtCheckValue override further down, which adds field rules to the base
	/// result.
	/// </summary>
	public class SpecialParamsContextObject : RValidateableObject
	{
        /// <summary>
        /// Holds the service view model made by the most recent MOP or LPK link command, so that
        /// command's catch handlers can report errors through it.
        /// </summary>
        private _serviceViewModel srvModel;
        /// <summary>
        /// Cached results of access-right checks, one visibility and one edit flag per attribute;
        /// null means not yet asked. Each getter fills its flag once and nothing here clears it, so
        /// the rights stay fixed for the object's lifetime.
        /// </summary>
        private System.Nullable<bool> b_RiskGroupVisibility = null;
        private System.Nullable<bool> b_RiskGroupEdit = null;
        private System.Nullable<bool> b_RezProcentVisibility = null;
        private System.Nullable<bool> b_RezProcentEdit = null;
        private System.Nullable<bool> b_debitServiceVisibility = null;
        private System.Nullable<bool> b_debitServiceEdit = null;
        private System.Nullable<bool> b_ClientFinancingVisibility = null;
        private System.Nullable<bool> b_ClientFinancingEdit = null;


        /// <summary>
        /// The order of assignments matters: ModeOfWork and Agree come first because the IsEnabled
        /// setters fold IsEditMode and Agree.StateID into their stored flags, and IsCredit must be
        /// true before anything reads CreditAgree, which returns null until then.
        /// </summary>
        public SpecialParamsContextObject(RBaseAgree agree, decimal modeOfWork, IActivity parentActivity, System.Nullable<decimal> baseAgreeID)
		{
            TranshIsEnabled = true;
            ModeOfWork = modeOfWork;
			Agree = agree;
            // Value is read without a check, so the product must carry a typical agreement
            // category; BACP then drives IsTransh, IsInsurance, IsTechOverdraft and several
            // visibility rules below.
            BACP = agree.BankProduct.TypicalAgreeCategoryID.Value;
            Product = Agree.BankProduct;
            ParentActivity = parentActivity;
			// The deposit and credit blocks are independent tests, so a product with both parts
			// switches on both field groups.
			if (Agree.BankProduct.DepositProductPart != null)
			{
				IsDebit = true;
				DepositProduct = Agree.BankProduct.DepositProductPart;
				// Through their setters, InSummIsEnabled ends up true only in edit mode with
				// Agree.StateID 0, while FixRemain and Prolongation need only edit mode.
				InSummIsEnabled = true;
				InSummIsVisible = true;
				FixRemainIsEnabled = true;
				FixRemainIsVisible = true;
				ProlongationIsEnabled = true;
				ProlongationIsVisible = true;
			}
			if (Agree.BankProduct.CreditProductPart != null)
			{
				IsCredit = true;
				CreditProduct = Agree.BankProduct.CreditProductPart;
				SsydaQualityIsEnabled = true;
				SsydaQualityIsVisible = true;
				RezPersentIsVisible = true;
				RezPersentIsEnabled = true;
				DebetSsrviceIsEnabled = true;
				DebetSsrviceIsVisible = true;
                // Only a new agreement takes the first list entry as its default; reading
                // DebetServiceList here loads it from the user collection on first access, and an
                // empty list leaves the agreement's value as it is.
                if (Agree.New && DebetServiceList.Count > 0)
				    DebitService = DebetServiceList[0].ID;
				ClientFinancingRatingIsEnabled = true;
				ClientFinancingRatingIsVisible = true;
                if (Agree.New && FinancialPositionList.Count > 0)
                	ClientFinancingRating = FinancialPositionList[0].ID;
                CollateralQualityIsEnabled = true;
				CollateralQualityIsVisible = true;
                if (Agree.New && CollateralQualityList.Count > 0)
                	CollateralQuality = CollateralQualityList[0].ID;
				// A scheme ID of 0 means the agreement has no scheme, so the link is hidden;
				// LPKSchema uses the same rule and turns 0 into null.
				MopShemaIsVisible = CreditAgree.CompulsoryPaymentSchemeID != 0;
                LPKShemaIsVisible = CreditAgree.GracePeriodSchemeID != 0;

                // Fills MinRezProcent and MaxRezProcent from the current RiskGroupCode, so the
                // reserve-rate limits exist before RezProcent is validated or reset.
                SetMaxMinRezProcent();

                // For tranche categories (BACP 15, 26 or 28) the loan quality, servicing,
                // collateral and rating fields are locked; the reserve rate stays editable only
                // for 26 and 28.
                if (IsTransh)
                {
                    SsydaQualityIsEnabled = false;
                    DebetSsrviceIsEnabled = false;
                    CollateralQualityIsEnabled = false;
                    ClientFinancingRatingIsEnabled = false;
                    RezPersentIsEnabled = (BACP == 26 || BACP == 28);
                    // A base agreement with no credit line amount, null or 0, marks the tranche as
                    // unlimited, and ValidCreditSumm then skips the product minimum and maximum
                    // warnings.
                    if (CreditLineSumBaseAgree == 0 || !CreditLineSumBaseAgree.HasValue)
                        IsUnlimitedCreditSumm = true;

                }
            }

            // Agree has already been dereferenced above, so this test only guards the
            // subscription; the handler keeps InSumm, CreditSumm and FixRemain in step when the
            // agreement changes those amounts itself.
            if (Agree != null)
                Agree.PropertyChanged += new PropertyChangedEventHandler(Agree_PropertyChanged);
		}

        /// <summary>
        /// Yields the agreement as RCreditAgreeBase only for credit products, and null for other
        /// products or for an agreement of another class; setters that use it without a test expect
        /// a credit agreement.
        /// </summary>
        public RCreditAgreeBase CreditAgree
        {
            get
            {
                if (IsCredit)
                    return Agree as RCreditAgreeBase;
                else
                    return null;
            }
        }

        public RBaseAgree Agree { get; private set; }
        public bool IsCredit { get; private set; }
        public bool IsDebit { get; private set; }
        public decimal BACP { get; private set; }

        public RDepositProductPart DepositProduct { get; private set; }
        public RCreditProductPart CreditProduct { get; private set; }
        public RProductBase Product { get; private set; }
        public decimal ModeOfWork { get; private set; }
        /// <summary>
        /// ModeOfWork is fixed in the constructor; most IsEnabled properties combine their own flag
        /// with this test, some in the getter and some in the setter.
        /// </summary>
        public bool IsEditMode { get { return ModeOfWork == 1; } }
        public IActivity ParentActivity { get; private set; }
        /// <summary>
        /// Casts ParentActivity without a check, so the parent must be an RBasePhaseActivity
        /// whenever AccessChanges, the rate lookup in SetMaxMinRezProcent or the transh graph
        /// command read the script state.
        /// </summary>
        public IScriptState ScriptState { get { return ((RBasePhaseActivity)ParentActivity).ScriptState; } }

        /// <summary>
        /// These test IsCredit first, so for deposit-only products they give false instead of
        /// reading a null CreditProduct.
        /// </summary>
        public bool IsCreditLine { get { return IsCredit && CreditProduct.IsCreditLine; } }
        public bool IsPotrebCredit { get { return IsCredit && CreditProduct.IsCredit; } }
        public bool IsOverdraft { get { return IsCredit && CreditProduct.IsOverdraft; } }
        /// <summary>
        /// Tranche categories are 15, 26 and 28; besides the constructor's locking, 26 and 28 get
        /// their own sum label and are excluded from the date and transh graph sections.
        /// </summary>
        public bool IsTransh
        {
            get
            {
                return BACP == 15 ||
                        BACP == 26 ||
                        BACP == 28;
            }
        }
        public bool IsInsurance { get { return BACP == 24; } }
        public bool IsProvision { get { return Agree.BankProduct.IsEnsuring; } }
        public bool IsTechOverdraft { get { return BACP == 19; } }

        /// <summary>
        /// Set only in the constructor, for tranches whose base agreement has no credit line
        /// amount.
        /// </summary>
        public bool IsUnlimitedCreditSumm { get; private set; }

        #region InSumm

        /// <summary>
        /// The getter shows a missing Agree.Summ as 0, while the setter writes into Summ and so
        /// needs it to exist.
        /// </summary>
        [RValidateProperty]
        public System.Nullable<decimal> InSumm
		{
			get
			{
				if (Agree.Summ == null)
				{
					return 0;
				}
				return Agree.Summ.Amount;
			}
			set
			{
				Agree.Summ.Amount = value;
				RaisePropertyChanged(() => InSumm);
                // DefMinBallanceAmount is computed from InSumm, so its hint text is refreshed with
                // every new amount.
                RaisePropertyChanged(() => DefMinBallanceAmount);
                if (IsDebit && DepositProduct.MaintenanceMarginRequirementPercentage > 0)
                {
                    // The fixed remainder becomes the larger of the margin share of the sum and
                    // the product minimum, with nulls as 0: sum 200000, 5% and minimum 15000 give
                    // max(10000, 15000) = 15000.
                    FixRemain = Math.Max((value ?? 0) * (DepositProduct.MaintenanceMarginRequirementPercentage ?? 0) / 100, (DepositProduct.MinBallanceAmount ?? 0));
                }
                // Casting is safe only because tranche categories use RCreditTranshLineAgreeBase;
                // the graph entry's TranshSumm follows the new sum in minimal units, read back
                // from Summ after the write above.
                if (IsTransh && ((RCreditTranshLineAgreeBase)Agree).TrushForCreditLine != null)
                    ((RCreditTranshLineAgreeBase)Agree).TrushForCreditLine.TranshSumm = Agree.Summ.AmountInMinimalUnit;
			}
		}

		private bool _InSummIsEnabled;
		public bool InSummIsEnabled
		{
			get
			{
				return _InSummIsEnabled;
			}
			set
			{
				// The stored flag already includes edit mode and StateID 0, so a later change of
				// the agreement's state is not reflected until this setter runs again.
				_InSummIsEnabled = value && IsEditMode && Agree.StateID == 0;
				RaisePropertyChanged(() => InSummIsEnabled);
			}
		}

		private bool _InSummIsVisible;
		public bool InSummIsVisible
		{
			get
			{
				return _InSummIsVisible;
			}
			set
			{
				_InSummIsVisible = value;
				RaisePropertyChanged(() => InSummIsVisible);
			}
		}

        #endregion

        #region FixRemain

        /// <summary>
        /// Mirrors Agree.MinimumBalance.Amount, showing a missing balance as 0; writes for
        /// non-deposit products are dropped without any change notice.
        /// </summary>
        [RValidateProperty]
        public System.Nullable<decimal> FixRemain
		{
			get
			{
				if (Agree.MinimumBalance == null)
				{
					return 0;
				}
				return Agree.MinimumBalance.Amount;
			}
			set
			{
				if (IsDebit)
				{
					Agree.MinimumBalance.Amount = value;
					RaisePropertyChanged(() => FixRemain);
				}
			}
		}

		private bool _FixRemainIsEnabled;
		public bool FixRemainIsEnabled
		{
			get
			{
				return _FixRemainIsEnabled;
			}
			set
			{
				_FixRemainIsEnabled = value && IsEditMode;
				RaisePropertyChanged(() => FixRemainIsEnabled);
			}
		}

		private bool _FixRemainIsVisible;
		public bool FixRemainIsVisible
		{
			get
			{
				return _FixRemainIsVisible;
			}
			set
			{
				_FixRemainIsVisible = value;
				RaisePropertyChanged(() => FixRemainIsVisible);
			}
		}

		/// <summary>
		/// Hint text next to the fixed remainder: with a margin percentage it shows the percentage
		/// in N6 format, the amount it yields on the current InSumm, and the product minimum if
		/// any; without a percentage it shows only the minimum, and with neither it returns null.
		/// </summary>
		public string DefMinBallanceAmount
		{
			get
			{
				if (DepositProduct != null)
				{
					if (DepositProduct.MaintenanceMarginRequirementPercentage > 0)
					{
						// With percentage 5 and InSumm 200000 the parentheses hold 10000; a null
						// third argument is formatted as an empty string, so the text then ends
						// with a space.
						return
							string.Format("{0:N6}% ({1}) {2}",
							DepositProduct.MaintenanceMarginRequirementPercentage,
							InSumm * DepositProduct.MaintenanceMarginRequirementPercentage / 100,
							DepositProduct.MinBallanceAmount > 0 ? "и не менее " + DepositProduct.MinBallanceAmount : null);
					}
					else if (DepositProduct.MinBallanceAmount > 0)
					{
						return "не менее " + DepositProduct.MinBallanceAmount;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Returns an empty string, never null; with both limits set the clauses are joined, so
		/// minimum 1000 and maximum 50000 produce the "not less than 1000 and not more than 50000"
		/// wording.
		/// </summary>
		public string DefMinDepositAmount
		{
			get
			{
				string result = string.Empty;
				// Consumer-credit products get no deposit hint even when they also carry a deposit
				// part.
				if (!IsPotrebCredit && DepositProduct != null)
				{
					if (DepositProduct.MinDepositAmount > 0)
					{
						result = "не менее " + DepositProduct.MinDepositAmount;
					}
					if (DepositProduct.MaxBalanceAmount > 0)
					{
						result += (string.IsNullOrEmpty(result) ? "не более " : " и не более ") + DepositProduct.MaxBalanceAmount;
					}
				}
				return result;
			}
		}

        #endregion

        #region Prolongation

        private bool _ProlongationIsEnabled;
		public bool ProlongationIsEnabled
		{
			get
			{
				return _ProlongationIsEnabled;
			}
			set
			{
				_ProlongationIsEnabled = value && IsEditMode;
				RaisePropertyChanged(() => ProlongationIsEnabled);
			}
		}

		private bool _ProlongationIsVisible;
		public bool ProlongationIsVisible
		{
			get
			{
				return _ProlongationIsVisible;
			}
			set
			{
				_ProlongationIsVisible = value;
				RaisePropertyChanged(() => ProlongationIsVisible);
			}
		}

		/// <summary>
		/// Built once, on first read, and only for deposit products; for others it stays null and
		/// is retried on each read. The item IDs are the values AgreementProductNextCode takes: 0
		/// for closing, the deposit product's own ID for prolongation, and the renewal product's ID
		/// when that differs.
		/// </summary>
		List<CutObject> _prolongationActionList;
		public List<CutObject> ProlongationActionList
		{
			get
			{
				if (_prolongationActionList == null && IsDebit)
				{
					_prolongationActionList = new List<CutObject>();
					_prolongationActionList.Add(new CutObject() { ID = 0, TypeID = -1, Name = "Закрытие" });
					_prolongationActionList.Add(new CutObject() { ID = DepositProduct.ID, TypeID = -1, Name = "Пролонгация" });
					if (DepositProduct.RenewProduct != null && DepositProduct.RenewProduct.ID != DepositProduct.ID)
					{
						CutObject p = new CutObject() { ID = DepositProduct.RenewProduct.ID, TypeID = -1, Name = string.Format("Переоформление на продукт: ({0}) {1}", DepositProduct.RenewProduct.ID, DepositProduct.RenewProduct.Name) };
						_prolongationActionList.Add(p);
					}
				}
				return _prolongationActionList;
			}
		}

        /// <summary>
        /// When the agreement has no next code yet, the getter derives one and stores it on Agree,
        /// so a plain read changes the agreement and later reads return the stored value; without a
        /// deposit part it returns null and stores nothing.
        /// </summary>
        public System.Nullable<decimal> AgreementProductNextCode
		{
			get
			{
				if (Agree.AgreementProductNextCode == null)
				{
					if (DepositProduct != null)
					{
						// No prolongation limit (null or 0): renew to the renewal product when it
						// differs from the agreement's product, otherwise prolong on the same
						// product; with no renewal product the code is 0.
						if ((DepositProduct.ProlongMaxCount ?? 0) == 0)
						{
							if (DepositProduct.RenewProduct != null)
							{
								if (DepositProduct.RenewProduct.ID != Agree.BankProduct.ID)
									Agree.AgreementProductNextCode = DepositProduct.RenewProduct.ID;
								else
									Agree.AgreementProductNextCode = Agree.BankProduct.ID;
							}
							else
							{
								Agree.AgreementProductNextCode = 0;
							}
						}
						else
						{
							// With a limit, prolongation stays on the agreement's product until
							// ProlongationCount reaches it, then moves to a different renewal
							// product or falls back to 0. Example: limit 3 with count 2 keeps the
							// product; count 3 switches to the renewal product.
							if (Agree.ProlongationCount >= DepositProduct.ProlongMaxCount)
							{
								if (DepositProduct.RenewProduct != null && DepositProduct.RenewProduct.ID != Agree.BankProduct.ID)
									Agree.AgreementProductNextCode = DepositProduct.RenewProduct.ID;
								else
									Agree.AgreementProductNextCode = 0;
							}
							else
							{
								Agree.AgreementProductNextCode = Agree.BankProduct.ID;
							}
						}
					}
				}
				return Agree.AgreementProductNextCode;
			}
			set
			{
				Agree.AgreementProductNextCode = value;
				RaisePropertyChanged(() => AgreementProductNextCode);
			}
		}

        #endregion

        #region SsydaQuality

        /// <summary>
        /// Unlike InSummIsEnabled, edit mode is tested on every read here rather than folded into
        /// the stored flag.
        /// </summary>
        private bool _SsydaQualityIsEnabled;
		public bool SsydaQualityIsEnabled
		{
			get
			{
				return IsEditMode && _SsydaQualityIsEnabled;
			}
			set
			{
				_SsydaQualityIsEnabled = value;
				RaisePropertyChanged(() => SsydaQualityIsEnabled);
			}
		}

		private bool _SsydaQualityIsVisible;
		public bool SsydaQualityIsVisible
		{
			get
			{
				return _SsydaQualityIsVisible;
			}
			set
			{
				_SsydaQualityIsVisible = value;
				RaisePropertyChanged(() => SsydaQualityIsVisible);
			}
		}

		/// <summary>
		/// Loaded once from the SSYDA_QUALITY_RATING standard collection and cached;
		/// RiskGroupDefault looks up its label by ID here.
		/// </summary>
		ObservableCollection<CutObject> _riskGroupList;
		public ObservableCollection<CutObject> RiskGroupList
		{
			get
			{
				if (_riskGroupList == null)
				{
					_riskGroupList = new ObservableCollection<CutObject>();
					IEnumerable<IStandardCollectionItem> ssydaGroup = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.SSYDA_QUALITY_RATING);
					foreach (IStandardCollectionItem s in ssydaGroup)
					{
						_riskGroupList.Add(new CutObject() { ID = s.ID, Name = s.Name });
					}
				}
				return _riskGroupList;
			}
		}

		/// <summary>
		/// Reads -1 for non-credit products; the setter expects a credit agreement.
		/// </summary>
		public decimal RiskGroupCode 
		{ 
			get 
			{
				if (IsCredit)
					return CreditAgree.RiskGroupCode;
				return -1;
			}
			set 
			{ 
				CreditAgree.RiskGroupCode = value;
                // A new group changes the reserve-rate limits, and if a rate is set it is reset to
                // the new minimum (0 when unknown), so a group change replaces any manually
                // entered rate.
                SetMaxMinRezProcent();
                if (IsRezProcentEnabled)
                    RezProcent = MinRezProcent ?? 0;
                RaisePropertyChanged(() => RiskGroupCode);
			}
		}

        /// <summary>
        /// Agree.TypeID is set to 816 only for the duration of the rights call and then put back,
        /// and the answer is cached on first read; the true argument asks for visibility, the
        /// paired Edit properties pass false.
        /// </summary>
        public System.Nullable<bool> RiskGroupVisibility
        {
            get
            {
                if (!b_RiskGroupVisibility.HasValue)
                {
                    long prevTypeId = Agree.TypeID;
                    Agree.TypeID = 816;

                    b_RiskGroupVisibility = _agrSrv.CheckAttributeAccessRights(Agree, "RiskGroup", true);
                    Agree.TypeID = prevTypeId;
                }
                return b_RiskGroupVisibility;
            }
        }

        public System.Nullable<bool> RiskGroupEdit
        {
            get
            {
                // When the operation parameter from AccessChanges is non-empty and holds no
                // character 4, editing is refused without calling the rights service; an empty or
                // absent parameter goes on to the rights check.
                if (!b_RiskGroupEdit.HasValue)
                {
                    // Проверим параметры изменений
                    if (!String.IsNullOrEmpty(AccessChanges) && AccessChanges.IndexOf("4") < 0)
                    {
                        b_RiskGroupEdit = false;
                    }
                    else
                    {
                        long prevTypeId = Agree.TypeID;
                        Agree.TypeID = 816;
                        b_RiskGroupEdit = _agrSrv.CheckAttributeAccessRights(Agree, "RiskGroup", false);
                        Agree.TypeID = prevTypeId;
                    }
                }
                return b_RiskGroupEdit;
            }
        }

        /// <summary>
        /// Label built from the product's loan quality category, looked up by ID in RiskGroupList;
        /// First throws when that ID is not in the list. A non-empty result is cached in
        /// riskGroupDefault, an empty one is worked out again on each read.
        /// </summary>
        public string RiskGroupDefault
        {
            get
            {
                if (String.IsNullOrEmpty(riskGroupDefault))
                {
                    if (IsCredit && Agree.BankProduct.CreditProductPart.LoanQualityCategory != null)
                    {
                        riskGroupDefault = "Категория качества ссуды по продукту: " + RiskGroupList.First(i => i.ID == Agree.BankProduct.CreditProductPart.LoanQualityCategory.ID).Name;
                    }
                }
                return riskGroupDefault;
            }
        }

        /// <summary>
        /// Cache for RiskGroupDefault; it is public, so outside code can preset it.
        /// </summary>
        public string riskGroupDefault;

		#endregion

        #region RezPersent

        private bool _RezPersentIsEnabled;
        public bool RezPersentIsEnabled
        {
            get
            {
                // The && chain short-circuits, so the RezPercent edit right is only fetched from
                // the rights service when edit mode holds.
                return IsEditMode && RezProcentEdit && _RezPersentIsEnabled;
            }
            set
            {
                _RezPersentIsEnabled = value;
                RaisePropertyChanged(() => RezPersentIsEnabled);
            }
        }

        private bool _RezPersentIsVisible;
        public bool RezPersentIsVisible
        {
            get
            {
                // Visibility needs both the cached RezPercent visibility right and the flag set in
                // the constructor.
                return RezProcentVisibility && _RezPersentIsVisible;
            }
            set
            {
                _RezPersentIsVisible = value;
                RaisePropertyChanged(() => RezPersentIsVisible);
            }
        }

        /// <summary>
        /// Same TypeID-swapping, cached rights check as RiskGroupVisibility, but an undetermined
        /// answer counts as false.
        /// </summary>
        private bool RezProcentVisibility
        {
            get
            {
                if (!b_RezProcentVisibility.HasValue)
                {
                    long prevTypeId = Agree.TypeID;
                    Agree.TypeID = 816;

                    b_RezProcentVisibility = _agrSrv.CheckAttributeAccessRights(Agree, "RezPercent", true);
                    Agree.TypeID = prevTypeId;
                }
                return b_RezProcentVisibility ?? false;
            }
        }

        private bool RezProcentEdit
        {
            get
            {
                if (!b_RezProcentEdit.HasValue)
                {
                    long prevTypeId = Agree.TypeID;
                    Agree.TypeID = 816;

                    b_RezProcentEdit = _agrSrv.CheckAttributeAccessRights(Agree, "RezPercent", false);
                    Agree.TypeID = prevTypeId;
                }
                return b_RezProcentEdit ?? false;
            }
        }

        /// <summary>
        /// Backs a check box: a reserve rate counts as enabled whenever RezProcent has a value;
        /// turning it off clears the rate, turning it on sets it to the current minimum, or 0
        /// without one.
        /// </summary>
        public bool IsRezProcentEnabled
        {
            get { return RezProcent.HasValue; }
            set
            {
                if (!value)
                    RezProcent = null;
                else
                    RezProcent = MinRezProcent == null ? 0 : MinRezProcent.Value;

                RaisePropertyChanged(() => IsRezProcentEnabled);
            }
        }
        
        /// <summary>
        /// null for non-credit products; the setter ignores non-credit agreements but still raises
        /// the change notice.
        /// </summary>
        [RValidateProperty]
        public System.Nullable<decimal> RezProcent
        {
            get
            {
                if (IsCredit)
                    return CreditAgree.RezProcent;
                return null;
            }
            set
            {
                if (Agree != null && IsCredit)
                {
                    CreditAgree.RezProcent = value;
                }
                RaisePropertyChanged(() => RezProcent);
            }
        }

        /// <summary>
        /// Lower bound for ValidRezProcent, set by SetMaxMinRezProcent; null after a failed rate
        /// lookup.
        /// </summary>
        System.Nullable<decimal> minRezProcent = null;
        public System.Nullable<decimal> MinRezProcent
        {
            get
            {
                return minRezProcent;
            }
            set
            {
                minRezProcent = value;
                RaisePropertyChanged(() => MinRezProcent);
            }
        }

        /// <summary>
        /// Upper bound for ValidRezProcent, set by SetMaxMinRezProcent; null after a failed rate
        /// lookup.
        /// </summary>
        public System.Nullable<decimal> maxRezProcent = null;
        public System.Nullable<decimal> MaxRezProcent
        {
            get
            {
                return maxRezProcent;
            }
            set
            {
                maxRezProcent = value;
                RaisePropertyChanged(() => MaxRezProcent);
            }
        }


        #endregion

        #region DebetSsrvice

        private bool _DebetSsrviceIsEnabled;
		public bool DebetSsrviceIsEnabled
		{
			get
			{
				// Edit mode is tested on each read, as for the other credit rating fields.
				return IsEditMode && _DebetSsrviceIsEnabled;
			}
			set
			{
				_DebetSsrviceIsEnabled = value;
				RaisePropertyChanged(() => DebetSsrviceIsEnabled);
			}
		}

		private bool _DebetSsrviceIsVisible;
		public bool DebetSsrviceIsVisible
		{
			get
			{
				return _DebetSsrviceIsVisible;
			}
			set
			{
				_DebetSsrviceIsVisible = value;
				RaisePropertyChanged(() => DebetSsrviceIsVisible);
			}
		}

		ObservableCollection<CutObject> _debetServiceList;
		/// <summary>
		/// Loaded once from the LOAN_SERVICING_QUALITY user collection; the constructor takes its
		/// first entry as the default for a new agreement.
		/// </summary>
		public ObservableCollection<CutObject> DebetServiceList
		{
			get
			{
				if (_debetServiceList == null)
				{
					_debetServiceList = new ObservableCollection<CutObject>();
					IEnumerable<IStandardCollectionItem> loanServicingList = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.LOAN_SERVICING_QUALITY);
					foreach (IStandardCollectionItem s in loanServicingList)
					{
						_debetServiceList.Add(new CutObject() { ID = s.ID, Name = s.Name });
					}
				}
				return _debetServiceList;
			}
		}

        /// <summary>
        /// Reads -1 for non-credit products; the setter expects a credit agreement.
        /// </summary>
        public decimal DebitService
        {
            get
            {
                if (IsCredit)
                    return CreditAgree.DebitService;
                return -1;
            }
			set
			{
				CreditAgree.DebitService = value;
				RaisePropertyChanged(() => DebitService);
			}
        }

        /// <summary>
        /// Same cached, TypeID-swapping rights check as RiskGroupVisibility, for the DebitService
        /// attribute.
        /// </summary>
        public System.Nullable<bool> DebitServiceVisibility
        {
            get
            {
                if (!b_debitServiceVisibility.HasValue)
                {
                    long prevTypeId = Agree.TypeID;
                    Agree.TypeID = 816;

                    b_debitServiceVisibility = _agrSrv.CheckAttributeAccessRights(Agree, "DebitService", true);
                    Agree.TypeID = prevTypeId;
                }
                return b_debitServiceVisibility;
            }
        }

        /// <summary>
        /// Edit-right counterpart of DebitServiceVisibility, cached on first read; unlike
        /// RiskGroupEdit it does not consult AccessChanges.
        /// </summary>
        public System.Nullable<bool> DebitServiceEdit
        {
            get
            {
                if (!b_debitServiceEdit.HasValue)
                {
                    long prevTypeId = Agree.TypeID;
                    Agree.TypeID = 816;

                    b_debitServiceEdit = _agrSrv.CheckAttributeAccessRights(Agree, "DebitService", false);
                    Agree.TypeID = prevTypeId;
                }
                return b_debitServiceEdit;
            }
        }

		#endregion

        #region ClientFinancingRating

        private bool _ClientFinancingRatingIsEnabled;
		public bool ClientFinancingRatingIsEnabled
		{
			get
			{
				return IsEditMode && _ClientFinancingRatingIsEnabled;
			}
			set
			{
				_ClientFinancingRatingIsEnabled = value;
				RaisePropertyChanged(() => ClientFinancingRatingIsEnabled);
			}
		}

		private bool _ClientFinancingRatingIsVisible;
		public bool ClientFinancingRatingIsVisible
		{
			get
			{
				return _ClientFinancingRatingIsVisible;
			}
			set
			{
				_ClientFinancingRatingIsVisible = value;
				RaisePropertyChanged(() => ClientFinancingRatingIsVisible);
			}
		}

		ObservableCollection<CutObject> _financialPosition;
		/// <summary>
		/// Loaded once from the CLIENT_FINANCIAL_POSITION user collection; the constructor takes
		/// its first entry as the default rating of a new agreement.
		/// </summary>
		public ObservableCollection<CutObject> FinancialPositionList
		{
			get
			{
				if (_financialPosition == null)
				{
					_financialPosition = new ObservableCollection<CutObject>();
					IEnumerable<IStandardCollectionItem> posFin = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.CLIENT_FINANCIAL_POSITION);
					foreach (IStandardCollectionItem s in posFin)
					{
						_financialPosition.Add(new CutObject() { ID = s.ID, Name = s.Name });
					}
				}
				return _financialPosition;
			}
		}

		/// <summary>
		/// Reads -1 for non-credit products; the setter expects a credit agreement.
		/// </summary>
		public decimal ClientFinancingRating 
		{ 
			get 
			{
				if (IsCredit)
					return CreditAgree.ClientFinancingRating;
				return -1;
			}
			set 
			{ 
				CreditAgree.ClientFinancingRating = value;
				RaisePropertyChanged(() => ClientFinancingRating);
			}
		}

        /// <summary>
        /// Same cached, TypeID-swapping rights check as RiskGroupVisibility, for the
        /// ClientFinancing attribute.
        /// </summary>
        public System.Nullable<bool> ClientFinancingVisibility
        {
            get
            {
                if (!b_ClientFinancingVisibility.HasValue)
                {
                    long prevTypeId = Agree.TypeID;
                    Agree.TypeID = 816;

                    b_ClientFinancingVisibility = _agrSrv.CheckAttributeAccessRights(Agree, "ClientFinancing", true);
                    Agree.TypeID = prevTypeId;
                }
                return b_ClientFinancingVisibility;
            }
        }

        /// <summary>
        /// Edit-right counterpart of ClientFinancingVisibility, cached on first read.
        /// </summary>
        public System.Nullable<bool> ClientFinancingEdit
        {
            get
            {
                if (!b_ClientFinancingEdit.HasValue)
                {
                    long prevTypeId = Agree.TypeID;
                    Agree.TypeID = 816;

                    b_ClientFinancingEdit = _agrSrv.CheckAttributeAccessRights(Agree, "ClientFinancing", false);
                    Agree.TypeID = prevTypeId;
                }
                return b_ClientFinancingEdit;
            }
        }


		#endregion

        #region CollateralQuality

        private bool _CollateralQualityIsEnabled;
		public bool CollateralQualityIsEnabled
		{
			get
			{
				return IsEditMode && _CollateralQualityIsEnabled;
			}
			set
			{
				_CollateralQualityIsEnabled = value;
				RaisePropertyChanged(() => CollateralQualityIsEnabled);
			}
		}

		private bool _CollateralQualityIsVisible;
		public bool CollateralQualityIsVisible
		{
			get
			{
				return _CollateralQualityIsVisible;
			}
			set
			{
				_CollateralQualityIsVisible = value;
				RaisePropertyChanged(() => CollateralQualityIsVisible);
			}
		}

		ObservableCollection<CutObject> _collateralQualityList;
		/// <summary>
		/// Loaded once from the CollateralQuality user collection; the constructor takes its first
		/// entry as the default for a new agreement.
		/// </summary>
		public ObservableCollection<CutObject> CollateralQualityList
		{
			get
			{
				if (_collateralQualityList == null)
				{
					_collateralQualityList = new ObservableCollection<CutObject>();
					IEnumerable<IStandardCollectionItem> qualitySensivity = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.CollateralQuality);
					foreach (IStandardCollectionItem s in qualitySensivity)
					{						
						_collateralQualityList.Add(new CutObject() { ID = s.ID, Name = s.Name});
					}
				}
				return _collateralQualityList;
			}
		}

		/// <summary>
		/// Unlike the other rating setters this one tests IsCredit first, so on a deposit product
		/// it only raises the change notice.
		/// </summary>
		public decimal CollateralQuality 
		{ 
			get 
			{
				if (IsCredit)
					return CreditAgree.CollateralQuality;
				return -1;
			}
			set 
			{
				if (IsCredit)
					CreditAgree.CollateralQuality = value;
				RaisePropertyChanged(() => CollateralQuality);
			}
		}

        #endregion

        #region Overdraft

        /// <summary>
        /// Starts enabled; the getter still requires edit mode.
        /// </summary>
        private bool _OverdraftIsEnabled = true;
		public bool OverdraftIsEnabled
		{
			get
			{
				return IsEditMode && _OverdraftIsEnabled;
			}
			set
			{
				_OverdraftIsEnabled = value;
				RaisePropertyChanged(() => OverdraftIsEnabled);
			}
		}

        /// <summary>
        /// True only for a credit product that is neither a technical overdraft nor a plain credit
        /// and that has a debt limit, is an overdraft, or has a positive maximum overdraft sum.
        /// Example: a credit line with MaxOverdraftSum 500000 qualifies; category 19 never does.
        /// </summary>
        public bool OverdraftIsImportant
        {
            get
            {
                if (!IsCredit || IsTechOverdraft || CreditProduct.IsCredit)
                    return false;
                if (CreditProduct.IsDebtLimitSet || CreditProduct.IsOverdraft || CreditProduct.MaxOverdraftSum > 0)
                {
                    return true;
                }

                return false;
            }
        }

		/// <summary>
		/// Reads CreditAgree.Ovverdraft and gives null for non-credit products or a missing
		/// overdraft object.
		/// </summary>
		[RValidateProperty]
		public System.Nullable<decimal> Overdraft
		{
			get
			{
				if (!IsCredit)
					return null;
				if (CreditAgree.Ovverdraft != null)
				{
					return CreditAgree.Ovverdraft.Amount;
				}
				return null;
			}
			set 
			{
				// A null value is passed to CreditAgree.Overdraft; any other value goes into
				// CreditAgree.Ovverdraft.Amount, which must then exist.
				if (!value.HasValue)
					CreditAgree.Overdraft = null;
				else
					CreditAgree.Ovverdraft.Amount = value;
				RaisePropertyChanged(() => Overdraft);
				// The date fields and the set-date button depend on Overdraft > 0, so they are
				// refreshed after every change.
				RaisePropertyChanged(() => StartDateEnabled);
				RaisePropertyChanged(() => EndDateEnabled);
                RaisePropertyChanged(() => EndDateEnabled);
                RaisePropertyChanged(() => BtnSetDateEnabled);
			}
		}

		#endregion

        #region CreditSum

        public string CreditSumLimits
        {
            get
            {
                if (Agree.BankProduct.IsCredit)
                {
                    decimal? maxSumm = CreditProduct.CreditMaxSum;
                    // Доп. проверка при транше КЛ
                    if (IsTransh)
                    {
                        var creditLineAgree = ((IDependentAgree)Agree).BaseAgree as RCreditAgreeBase;
                        if (creditLineAgree != null && maxSumm > 0)
                            maxSumm = Math.Min(maxSumm.Value, Math.Max(0, (creditLineAgree.CreditLineSUM.Amount ?? 0) - creditLineAgree.GivenSumm));
                        else if (creditLineAgree != null)
                            maxSumm = Math.Max(0, (creditLineAgree.CreditLineSUM.Amount ?? 0) - creditLineAgree.GivenSumm);
                        if (creditLineAgree != null && creditLineAgree.Ovverdraft.Amount > 0)
                            maxSumm = Math.Min(maxSumm ?? 0, Math.Max(0, (creditLineAgree.Ovverdraft.Amount ?? 0) - creditLineAgree.CurentNotPaidSumm));
                    }
                    // With minimum 10000 and that maximum the text is "10000 - 250000"; with
                    // neither bound set nothing matches and the getter falls through to an empty
                    // string.
                    if (CreditProduct.CreditMinSum > 0 && (maxSumm ?? 0) == 0)
                        return "не менее  " + CreditProduct.CreditMinSum;
                    else if ((CreditProduct.CreditMinSum ?? 0) == 0 && (maxSumm ?? 0) > 0)
                        return "не более  " + maxSumm;
                    else if (CreditProduct.CreditMinSum > 0 && (maxSumm ?? 0) > 0)
                        return CreditProduct.CreditMinSum + " - " + maxSumm;
                }
                else if (Agree.BankProduct.IsEnsuring)
                {
                    // Ensuring products show only their minimum amount; insurance and other
                    // products get an empty string.
                    if (Agree.BankProduct.EnsuringProductPart.MinEnsuringAmount > 0)
                        return "не менее  " + Agree.BankProduct.EnsuringProductPart.MinEnsuringAmount;
                }
                return string.Empty;
            }
        }


		/// <summary>
		/// Backed by _CreditSummIsEnabled, declared further down and starting true; ValidCreditSumm
		/// checks nothing while this is false.
		/// </summary>
		public bool CreditSummIsEnabled
        {
			get
			{
				return IsEditMode && _CreditSummIsEnabled;
			}
			set
			{
				_CreditSummIsEnabled = value;
				RaisePropertyChanged(() => CreditSummIsEnabled);
			}
        }

        bool _CreditSummIsVisible;
		public bool CreditSummIsVisible
		{
			get
			{
                // Visibility is recomputed on every read, and the stored value from the setter is
                // overwritten. Hidden cases are non-credit products, technical overdrafts, and
                // overdraft or credit-line products with no issue limit and no positive min or max
                // sum.
                if (IsCredit && !IsTechOverdraft)
                {
                    if (CreditProduct.IsOverdraft || CreditProduct.IsCreditLine)
                    {
                        if (!CreditProduct.IsIssuingCreditLimitSet && (CreditProduct.CreditMinSum ?? 0) <= 0 && (CreditProduct.CreditMaxSum ?? 0) <= 0)
                        {
                            _CreditSummIsVisible = false;
                            // Hiding also disables the field through its setter, which raises a
                            // change notice from inside this getter and turns off ValidCreditSumm
                            // for it.
                            CreditSummIsEnabled = false;
                        }
                        else
                            _CreditSummIsVisible = true;
                    }
                    else
                        _CreditSummIsVisible = true;
                }
                else
                {
                    _CreditSummIsVisible = false;
                    CreditSummIsEnabled = false;
                }

                return _CreditSummIsVisible;
            }
			set
			{
				_CreditSummIsVisible = value;
				RaisePropertyChanged(() => CreditSummIsVisible);
			}
        }

        string creditSumName = null;
        /// <summary>
        /// Label for the sum field, also used in validation messages; chosen once and cached. The
        /// tests run credit line, then overdraft, then tranche, so a credit line that is also a
        /// tranche gets the credit-line label; a product that is none of credit, ensuring or
        /// insurance leaves it null and it is worked out again on each read.
        /// </summary>
        public string CreditSumName
        {
            get
            {
                if (creditSumName == null)
                {
                    if (Agree.BankProduct.IsCredit)
                    {
                        if (Agree.BankProduct.CreditProductPart.IsCreditLine)
                        {
                            creditSumName = "Лимит выдачи кредитной линии";
                        }
                        else if (Agree.BankProduct.CreditProductPart.IsOverdraft)
                        {
                            creditSumName = "Сумма лимита выдачи";
                        }
                        else if (IsTransh)
                        {
                            creditSumName = (BACP == 26 || BACP == 28)
                                            ? "Сумма сделки" : "Сумма выдаваемого транша";
                        }
                        else
                        {
                            creditSumName = "Сумма выдаваемого кредита";
                        }
                    }
                    else if (Agree.BankProduct.IsEnsuring)
                    {
                        creditSumName = "Сумма обеспечения";
                    }
                    else if (IsInsurance)
                    {
                        creditSumName = "Сумма страхования";
                    }
                }
                return creditSumName;
            }
        }


        /// <summary>
        /// Maps to Agree.CreditLineSUM, shown as 0 when absent; the setter needs CreditLineSUM to
        /// exist.
        /// </summary>
        public System.Nullable<decimal> CreditSum
        {
            get
            {
                if (Agree.CreditLineSUM == null)
                {
                    return 0;
                }
                return Agree.CreditLineSUM.Amount;
            }
            set
            {
				Agree.CreditLineSUM.Amount = value;
				RaisePropertyChanged(() => CreditSum);
            }
        }

        /// <summary>
        /// For tranches, the credit line amount of the base agreement; null otherwise. The
        /// constructor uses it to set IsUnlimitedCreditSumm.
        /// </summary>
        public System.Nullable<decimal> CreditLineSumBaseAgree
        {
            get
            {
                if (IsTransh)
                    return ((IDependentAgree)Agree).BaseAgree.CreditLineSUM.Amount;
                return null;
            }
        }

        System.Nullable<decimal> estimatedSummaTransh = null;
        /// <summary>
        /// For tranches whose base agreement is an RCreditLineAgree, the sum of its planned tranche
        /// amounts, computed once: amounts 100000 and 200000 give 300000. A null amount makes the
        /// lifted addition null, and since the cache is then null it is recomputed on the next
        /// read.
        /// </summary>
        public System.Nullable<decimal> EstimatedSummaTransh
        {
            get
            {
                if (IsTransh && estimatedSummaTransh == null)
                {
                    var bankagree = ((IDependentAgree)Agree).BaseAgree as RCreditLineAgree;
                    if (bankagree != null)
                    {
                        estimatedSummaTransh = 0;
                        foreach (var tranchGraph in bankagree.TranshGraphics)
                        {
                            estimatedSummaTransh += tranchGraph.TranshSum.Amount;
                        }

                    }
                }
                return estimatedSummaTransh;
            }
        }

        bool _CreditSummIsEnabled = true;

        /// <summary>
        /// Routes to one of two agreement amounts: consumer credit, insurance and tranches use Summ
        /// through InSumm, whose setter also updates the fixed remainder and the tranche graph
        /// entry; all other products use CreditLineSUM.
        /// </summary>
        [RValidateProperty]
        public System.Nullable<decimal> CreditSumm
        {
            get
            {
                if (IsPotrebCredit || IsInsurance || IsTransh)
                    return InSumm;
                else
                    return CreditSum;
            }
            set
            {
                if (IsPotrebCredit || IsInsurance || IsTransh)
                    InSumm = value;
                else
                    CreditSum = value;
                RaisePropertyChanged(() => CreditSumm);
            }
        }

        #endregion

        #region Dates

        /// <summary>
        /// Stored as the agreement's overdraft effective date; EndDate is refreshed because its
        /// validation compares against this value, and the button caption depends on it.
        /// </summary>
        [RValidateProperty]
        public System.Nullable<DateTime> StartDate
        {
            get
            {
                return Agree.OverdraftDateEffective;
            }
            set
            {
                Agree.OverdraftDateEffective = value;
                RaisePropertyChanged(() => StartDate);
                RaisePropertyChanged(() => EndDate);
                RaisePropertyChanged(() => BtnSetDateContext);
            }
        }

        /// <summary>
        /// Stored as the agreement's overdraft expiration date; StartDate is refreshed because its
        /// validation compares against this value.
        /// </summary>
        [RValidateProperty]
        public System.Nullable<DateTime> EndDate
        {
            get
            {
                return Agree.OverdraftDateExpiration;
            }
            set
            {
                Agree.OverdraftDateExpiration = value;
                RaisePropertyChanged(() => EndDate);
                RaisePropertyChanged(() => StartDate);
            }
        }

        /// <summary>
        /// The caption follows what pr_caclDateCommand will do: set the dates while StartDate is
        /// null, clear them otherwise.
        /// </summary>
        public string BtnSetDateContext
        {
            get
            {
                return StartDate == null ? "Установить" : "Очистить";
            }
        }

        public bool BtnSetDateVisibile
        {
            get
            {
                // && binds tighter than ||, so the test reads: edit mode and (credit with no start
                // date, or credit line, or tranche).
                if (IsEditMode && (IsCredit && StartDate == null || IsCreditLine || IsTransh))
                    return true;
                return false;
            }
        }

        public bool BtnSetDateEnabled
        {
            get
            {
                // Same grouping as the visibility test, but a plain credit needs a positive
                // overdraft instead of an empty start date; a null overdraft fails the lifted
                // comparison.
                if (IsEditMode && ((IsCredit && Overdraft > 0) || IsCreditLine || IsTransh))
                    return true;
                return false;
            }
        }

        public bool DateIsVisible
        {
            get
            {
                // Dates are shown for credit products except categories 25 to 28 and technical
                // overdrafts.
                if (IsCredit && BACP != 25 && BACP != 26 &&
                     BACP != 27 && BACP != 28 && 
                     !IsTechOverdraft) 
                    return true;
                return false;
            }
        }

        public string StartDateName
        {
            get
            {
                if (IsCreditLine) return "Дата начала выдачи 1-го транша:";
                else if (IsCredit) return "Дата начала выдачи:";
                return null;
            }
        }

        public string EndDateName
        {
            get
            {
                if (IsCreditLine) return "Дата окончания выдачи 1-го транша:";
                else if (IsCredit) return "Дата окончания выдачи:";
                return null;
            }
        }

        public bool StartDateEnabled
        {
            get
            {
                // The start date is editable only for overdraft products with a positive overdraft
                // in edit mode; ValidStartDate checks nothing while this is false.
                if (IsEditMode && Agree.BankProduct.IsCredit && Agree.BankProduct.CreditProductPart.IsOverdraft && Overdraft > 0)
                    return true;
                return false;
            }
        }

        public bool EndDateEnabled
        {
            get
            {
                // Adds credit lines and tranches to the start-date rule; ValidEndDate does not
                // test this flag.
                if (IsEditMode && (((Agree.BankProduct.IsCredit && Agree.BankProduct.CreditProductPart.IsOverdraft && Overdraft > 0) || IsCreditLine || IsTransh)))
                    return true;
                return false;
            }
        }

        #endregion

        #region Погашения %

        public bool PogasheniaIsImportant
        {
            get
            {
                // Repayment fields are marked important for credit products other than credit
                // lines and categories 26 and 28.
                if (IsCredit && !IsCreditLine && BACP != 26 && 
                    BACP != 28)
                    return true;
                return false;
            }
        }

        #endregion

        #region График выдачи (траншей)

        #region График выдачи (траншей) КП

        ObservableCollection<object> col_extObjects;
        /// <summary>
        /// Toolbar items for the repayment grid, built once and only for credit agreements, so it
        /// stays null otherwise. Up and down carry F8 and F9 gestures; reading each command
        /// property here creates and caches that command.
        /// </summary>
        public ObservableCollection<object> ExtObjects
        {
            get
            {
                if (col_extObjects == null && IsCredit)
                {

                    col_extObjects = new ObservableCollection<object>();

                    col_extObjects.Add(new RViewModelMenuItem()
                    {
                        Icon = Images.Up32X32BitmapImage,
                        ToolTip = ("Вверх"),
                        ItemCommand = this.UpRepaymentCommand,
                        HotKeyText = "F8",
                        Gesture = new KeyGesture(Key.F8)
                    });
                    col_extObjects.Add(new RViewModelMenuItem()
                    {
                        Icon = Images.Down32X32BitmapImage,
                        ToolTip = ("Вниз"),
                        ItemCommand = this.DownRepaymentCommand,
                        HotKeyText = "F9",
                        Gesture = new KeyGesture(Key.F9)
                    });
                    col_extObjects.Add(new RViewModelMenuItem()
                    {
                        Icon = Images.Plus32X32BitmapImage,
                        ToolTip = ("Добавить"),
                        ItemCommand = this.AddRepaymentCommand
                    });
                    col_extObjects.Add(new RViewModelMenuItem()
                    {
                        Icon = Images.Delete32X32BitmapImage,
                        ToolTip = ("Удалить"),
                        ItemCommand = this.DeleteRepaymentCommand
                    });
                }

                return col_extObjects;
            }
        }

        /// <summary>
        /// Loads the base credit line's tranche graph once, keyed by the base agreement's ID; null
        /// for non-tranches.
        /// </summary>
        public RTranshGraphForCreditLineAgreeCollection TranshGraphics
        {
            get
            {
                if (IsTransh && col_transhGraphics == null)
                {
                    decimal id = ((IDependentAgree)Agree).BaseAgree.ID;
                    col_transhGraphics = new RTranshGraphForCreditLineAgreeCollection(id);
                    col_transhGraphics.Load();
                }
                return col_transhGraphics;
            }
        }

        private RTranshGraphForCreditLineAgreeCollection col_transhGraphics;

        #region TranshIsEnabled
        private bool _TranshIsEnabled;
        public bool TranshIsEnabled
        {
            get
            {
                return _TranshIsEnabled;
            }
            set
            {
                _TranshIsEnabled = value;
                RaisePropertyChanged(() => TranshIsEnabled);
            }

        }
        #endregion

        #region TranshIsVisible
        public bool TranshIsVisible
        {
            get
            {
                // Shown for credit lines and tranches, except categories 25 to 28.
                if ((IsCreditLine || IsTransh) &&
                    BACP != 25 &&
                    BACP != 26 &&
                    BACP != 27 &&
                    BACP != 28)
                    return true;

                return false;
            }
        }
        #endregion

        #endregion

        #endregion

        #region Ссылки на структуру
        /// <summary>
        /// Set in the constructor from the compulsory payment scheme ID; 0 keeps the MOP link
        /// hidden.
        /// </summary>
        private bool _MopShemaIsVisible;
        public bool MopShemaIsVisible 
        {
            get 
            {
                return _MopShemaIsVisible;
            }
            set 
            {
                _MopShemaIsVisible = value;
                RaisePropertyChanged(() => MopShemaIsVisible); 
            } 
        }

        private bool _LPKShemaIsVisible;
        public bool LPKShemaIsVisible
        {
            get
            {
                return _LPKShemaIsVisible;
            }
            set
            {
                _LPKShemaIsVisible = value;
                RaisePropertyChanged(() => LPKShemaIsVisible);
            }
        }

        /// <summary>
        /// Grace period scheme ID with 0 turned into null; LPKOperationParameters passes it to the
        /// operation.
        /// </summary>
        public System.Nullable<decimal> LPKSchema
        {
            get
            {
                if (IsCredit)
                    return CreditAgree.GracePeriodSchemeID == 0 
                        ? null 
                        : new System.Nullable<decimal>(CreditAgree.GracePeriodSchemeID);
                return null;
            }
        }

        /// <summary>
        /// Flipped by both ProvisionAgreeCommand and CloseProvisionAgreeCommand; the collection
        /// notice lets a bound list fetch it when the panel opens.
        /// </summary>
        bool b_showProvisionAgree = false;
        public bool ShowProvisionAgree
        {
            get
            {
                return b_showProvisionAgree;
            }
            set
            {
                b_showProvisionAgree = value;
                RaisePropertyChanged(() => ShowProvisionAgree);
                RaisePropertyChanged(() => ProvisionAgreeCollection);
            }
        }

        ObservableCollection<RBaseAgree> _provisionAgreeCollection;
        /// <summary>
        /// Copy of the sub-agreements with an ensuring product, taken on first read; the
        /// ObservableCollection copies the filtered items, so later changes to SubAgreeCollection
        /// are not reflected. Building it raises notices for the total and the visibility flag,
        /// which are derived from it.
        /// </summary>
        public ObservableCollection<RBaseAgree> ProvisionAgreeCollection
        {
            get
            {
                if (_provisionAgreeCollection == null && Agree != null)
                {
                    _provisionAgreeCollection = new ObservableCollection<RBaseAgree>(
                        Agree.SubAgreeCollection
                            .Where(delegate(RBaseAgree i) { return i != null && i.BankProduct.IsEnsuring; }));
                    RaisePropertyChanged(() => ProvisionAgreeTotalSum);
                    RaisePropertyChanged(() => ProvisionAgreeIsVisible);
                }
                return _provisionAgreeCollection;
            }
        }

        /// <summary>
        /// Adds the minimal-unit amounts of all provision sub-agreements and passes the total, with
        /// the agreement's currency, to RSum: 150000 and 50000 give 200000. Each sub-agreement's
        /// Summ must have a value, since .Value is read.
        /// </summary>
        public ISum ProvisionAgreeTotalSum
        {
            get
            {
                if (ProvisionAgreeCollection != null)
                {
                    return new RSum(Agree.AgreeCurrency, ProvisionAgreeCollection.Sum(i => i.Summ.AmountInMinimalUnit.Value));
                }
                return null;
            }
        }

        public bool ProvisionAgreeIsVisible
        {
            get
            {
                // Reading the collection here builds it on first use.
                return ProvisionAgreeCollection != null && ProvisionAgreeCollection.Count > 0;
            }
        }

        bool b_showOverdraftAgree = false;
        public bool ShowOverdraftAgree
        {
            get
            {
                return b_showOverdraftAgree;
            }
            set
            {
                b_showOverdraftAgree = value;
                RaisePropertyChanged(() => ShowOverdraftAgree);
            }
        }

        ObservableCollection<RBaseAgree> _OverdraftAgreeCollection;
        /// <summary>
        /// Sub-agreements of category 18, cached on first read; ToList runs the filter once before
        /// the collection copies it.
        /// </summary>
        public ObservableCollection<RBaseAgree> OverdraftAgreeCollection
        {
            get
            {
                if (_OverdraftAgreeCollection == null)
                {
                    _OverdraftAgreeCollection = new ObservableCollection<RBaseAgree>(
                        Agree.SubAgreeCollection
                            .Where(delegate(RBaseAgree i) { return i != null && i.BankProduct.TypicalAgreeCategoryID.Value == 18; })
                            .ToList());
                }
                return _OverdraftAgreeCollection;
            }
        }

        public bool BtnOverdraftIsVisible
        {
            get
            {
                // Shown only for saved overdraft agreements that have such sub-agreements.
                return !Agree.New && IsOverdraft && OverdraftAgreeCollection != null && OverdraftAgreeCollection.Count > 0;
            }
        }

        bool b_showTehOverdraftAgree = false;
        public bool ShowTehOverdraftAgree
        {
            get
            {
                return b_showTehOverdraftAgree;
            }
            set
            {
                b_showTehOverdraftAgree = value;
                RaisePropertyChanged(() => ShowTehOverdraftAgree);
            }
        }

        ObservableCollection<RBaseAgree> _TehOverdraftAgreeCollection;
        /// <summary>
        /// Sub-agreements of category 19, the category IsTechOverdraft tests, cached on first read.
        /// </summary>
        public ObservableCollection<RBaseAgree> TehOverdraftAgreeCollection
        {
            get
            {
                if (_TehOverdraftAgreeCollection == null)
                {
                    _TehOverdraftAgreeCollection = new ObservableCollection<RBaseAgree>(
                        Agree.SubAgreeCollection
                            .Where(delegate(RBaseAgree i) { return i != null && i.BankProduct.TypicalAgreeCategoryID.Value == 19; })
                            .ToList());
                }
                return _TehOverdraftAgreeCollection;
            }
        }

        public bool BtnTehOverdraftIsVisible
        {
            get
            {
                // Shown only for saved overdraft agreements that have technical overdraft
                // sub-agreements.
                return !Agree.New && IsOverdraft && TehOverdraftAgreeCollection != null && TehOverdraftAgreeCollection.Count > 0;
            }
        }

        public IStandardCollectionItem TypesOfCollateral  
        { 
            get 
            {
                return Agree.BankProduct.TypesOfCollateral;
            } 
        }

        #endregion

        /// <summary>
        /// Looks up the #HP_DEBTS parameter of the current bank operation once and returns its
        /// value, or null when there is no such parameter; a missing parameter keeps the cache
        /// null, so it is searched again on the next read.
        /// </summary>
        public string AccessChanges
        {
            get
            {
                if (accessChanges == null)
                {
                    accessChanges = (RBankOperationParameter)ScriptState.BankOperation.Parameters.Find(
                        "#HP_DEBTS");
                }
                if (accessChanges != null)
                    return accessChanges.Value;
                else
                    return null;
            }
        }
        private RBankOperationParameter accessChanges;

        public string ModifiedProperties { get; set; }

        #region Methods

        /// <summary>
        /// Forwards agreement-side changes to the bound properties that read them; other names are
        /// ignored, and each case string must match the name the agreement raises exactly.
        /// </summary>
        private void Agree_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Summ":
                    RaisePropertyChanged(() => InSumm);
                    RaisePropertyChanged(() => CreditSumm);
                    break;
                case "CreditLineSum":
                    RaisePropertyChanged(() => CreditSumm);
                    break;
                case "MinimumBalance":
                    RaisePropertyChanged(() => FixRemain);
                    break;
            }
        }

        /// <summary>
        /// Maps the risk group to the normative rate types that bound the reserve percentage on the
        /// operation date: group 1 gives 0 to 0, group 5 gives 100 to 100, and groups 2, 3 and 4
        /// look up types 7 and 8, 8 and 9, and 9 and 16. Any other group leaves the previous limits
        /// unchanged.
        /// </summary>
        private void SetMaxMinRezProcent() 
        {
            int rateTypeIndexMin = 0;
            int rateTypeIndexMax = 0;
            if (CreditAgree.RiskGroupCode == 1 || !IsCredit)
            {
                MinRezProcent = 0;
                MaxRezProcent = 0;
            }

            if (CreditAgree.RiskGroupCode == 2)
            {
                rateTypeIndexMin = 7;
                rateTypeIndexMax = 8;
            }
            if (CreditAgree.RiskGroupCode == 3)
            {
                rateTypeIndexMin = 8;
                rateTypeIndexMax = 9;
            }
            if (CreditAgree.RiskGroupCode == 4)
            {
                rateTypeIndexMin = 9;
                rateTypeIndexMax = 16;
            }
            if (CreditAgree.RiskGroupCode == 5)
            {
                MinRezProcent = 100;
                MaxRezProcent = 100;
            }
            // rateTypeIndexMin stays 0 unless group 2, 3 or 4 matched, so only those groups reach
            // the rate lookup.
            if (rateTypeIndexMin != 0)
            {
                RGetNormativRate normativRate = new RGetNormativRate(rateTypeIndexMin,
                    ScriptState.BankOperation.OperDate);
                // A failed lookup (RDBSavedException) clears only that bound; the maximum reuses
                // the same request with RateType switched and is tried even when the minimum
                // failed, and ValidRezProcent treats a null bound as 0.
                try
                {
                    normativRate.Execute();
                    MinRezProcent = normativRate.Rate;
                }
                catch (RDBSavedException)
                {
                    MinRezProcent = null;
                }
                try
                {
                    normativRate.RateType = rateTypeIndexMax;
                    normativRate.Execute();
                    MaxRezProcent = normativRate.Rate;
                }
                catch (RDBSavedException)
                {
                    MaxRezProcent = null;
                }
            }
        }

        #region Повышение/понижение приоритета выдачи (погашения) основного долга КП

        private ICommand _UpRepaymentCommand;

        /// <summary>
        /// Повышение приоритета выдачи (погашения) траншей
        /// </summary>
        public ICommand UpRepaymentCommand
        {
            get
            {
                if (_UpRepaymentCommand == null)
                {
                    _UpRepaymentCommand = new RDelegateCommand(delegate(object p)
                    {
                        // Moves the selected repayment row up; whether it can run depends only on
                        // the repayment collection existing.
                        CreditAgree.RepaymentCollection.UpRepay();
                    }, delegate(object p)
                    {
                        return pr_canMoveRepay();
                    });
                }
                return _UpRepaymentCommand;
            }
        }

        private ICommand _DownRepaymentCommand;

        /// <summary>
        /// Понижение приоритета выдачи (погашения) траншей
        /// </summary>
        public ICommand DownRepaymentCommand
        {
            get
            {
                if (_DownRepaymentCommand == null)
                {
                    _DownRepaymentCommand = new RDelegateCommand(delegate(object p)
                    {
                        // Moves the selected repayment row down, under the same condition as the
                        // up command.
                        CreditAgree.RepaymentCollection.DownRepay();
                    }, delegate(object p)
                    {
                        return pr_canMoveRepay();
                    });
                }
                return _DownRepaymentCommand;

            }
        }

        /// <summary>
        /// Shared by the up, down and add commands; it reads CreditAgree, so these commands are
        /// meant for credit agreements.
        /// </summary>
        private bool pr_canMoveRepay()
        {
            if (CreditAgree.RepaymentCollection == null)
                return false;

            return true;
        }

        private ICommand addRepaymentCommand;

        /// <summary>
        /// Добавить трана
        /// </summary>
        public ICommand AddRepaymentCommand
        {
            get
            {
                if (addRepaymentCommand == null)
                {
                    addRepaymentCommand = new RDelegateCommand(delegate()
                    {
                        // Adds a repayment row, under the same condition as moving rows.
                        CreditAgree.RepaymentCollection.AddRepay();
                    }, delegate()
                    {
                        return pr_canMoveRepay();
                    });
                }

                return addRepaymentCommand;
            }
        }

        private ICommand deleteRepaymentCommand;

        /// <summary>
        /// Удалить трана
        /// </summary>
        public ICommand DeleteRepaymentCommand
        {
            get
            {
                if (deleteRepaymentCommand == null)
                {
                    deleteRepaymentCommand = new RDelegateCommand(delegate()
                    {
                        CreditAgree.RepaymentCollection.DeleteRepay();
                    }, delegate()
                    {
                        return CanDeleteRepayment();
                    });
                }
                return deleteRepaymentCommand;
            }
        }

        /// <summary>
        /// Deletion needs a selected setting row in the repayment collection.
        /// </summary>
        private bool CanDeleteRepayment()
        {
            if (CreditAgree.RepaymentCollection.SelectedSettingRepayment == null)
                return false;

            return true;
        }
        #endregion

        #endregion

        #region Методы проверки

        /// <summary>
        /// Nothing in this class assigns it; when it holds errors, VirtCheckValue joins their texts
        /// into one error for TranshGraphCommand.
        /// </summary>
        public IErrorCollection TranshGrafErrors { get; set;}
        #region График выдачи (траншей)
        private ICommand _transhGraphCommand;

        /// <summary>
        /// Marked for validation so VirtCheckValue is asked about it under the name
        /// TranshGraphCommand.
        /// </summary>
        [RValidateProperty()]
        public ICommand TranshGraphCommand
        {
            get
            {
                if (_transhGraphCommand == null)
                {
                    _transhGraphCommand = new RDelegateCommand(delegate()
                    {
                        pr_transhGraphCommand();
                    }, delegate()
                    {
                        return pr_canTranshGraphCommand();
                    });
                }
                return _transhGraphCommand;
            }
            set
            {
                _transhGraphCommand = value;
                RaisePropertyChanged(() => TranshGraphCommand);
            }
        }

        private bool pr_canTranshGraphCommand()
        {
            // Available for credit lines and tranches, the same products that show the transh
            // graph.
            return (IsCreditLine || IsTransh);
        }

        /// <summary>
        /// For a credit line the graph opens on this agreement in its own ModeOfWork. For a tranche
        /// with a graph entry it opens on the base credit line agreement in mode 0 with that entry,
        /// whose start date is first seeded from StartDate when the entry is new; a tranche without
        /// an entry opens on its own agreement.
        /// </summary>
        private void pr_transhGraphCommand()
        {
            RCreditAgreeBase tAgreement = CreditAgree;
            RTranshGraphForCreditLineAgree tTranshGraphForCreditLineAgree = null;
            var transAgree = Agree as RCreditTranshLineAgreeBase;
            if (IsTransh && transAgree != null)
            {
                tTranshGraphForCreditLineAgree = transAgree.TrushForCreditLine;
                if (tTranshGraphForCreditLineAgree != null)
                {
                    if (tTranshGraphForCreditLineAgree.New)
                    {
                        tTranshGraphForCreditLineAgree.DateEffective = StartDate;
                    }
                    var newAgree = transAgree.BaseAgree as RCreditAgreeBase;
                    if (newAgree != null)
                    {
                        tAgreement = newAgree;
                    }
                    else
                    {
                        // A base agreement that is not RCreditAgreeBase stops here with a message,
                        // and no activity is started.
                        REnvironment.Current.ShowExceptionMessage(new Exception("базовый договор не является договором кредитной линии"));
                        return;
                    }
                }
            }
            // Mode 0 is passed for anything that is not a credit line; the child is registered
            // with ParentActivity and hooked for termination before it starts.
            var proc = new RCreditLineTranshGraphicActivity(ScriptState, IsCreditLine ? (int)ModeOfWork : 0, tAgreement, tTranshGraphForCreditLineAgree);
            ParentActivity.AddChildActivity(proc);
            proc.Terminated += new TerminateEventHandler(TranshGraphicActivity_Terminated);
            proc.Start(new ActivityParameters(), ParentActivity as IVisualActivity, "График выдачи траншей");
        }

        /// <summary>
        /// Unhooks itself when the child ends, so the finished activity no longer refers to this
        /// object.
        /// </summary>
        private void TranshGraphicActivity_Terminated(IActivity sender)
        {
            sender.Terminated -= TranshGraphicActivity_Terminated;
        }

        #endregion

        /// <summary>
        /// Starts from the base result and adds field rules; each Valid method returns at its first
        /// blocking error, while warnings may pile up. The Valid methods test propValue, the value
        /// under check, against the other fields' current values; names not listed keep the base
        /// result.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection result = base.VirtCheckValue(propName, propValue);
            switch (propName)
            {
                    case "TranshGraphCommand":
                    #region TranshGraphCommand
                    // All graph error texts become one error, each followed by CR LF.
                    if (TranshGrafErrors != null && TranshGrafErrors.Count > 0)
                    {
                        string text = string.Empty;
                        foreach (var e in TranshGrafErrors)
                        {
                            text += e.Text + "\r\n";
                        }
                        result.Add(new RError("TEXT", text));
                    }
                    #endregion
                    break;
                case "FixRemain":
                    #region FixRemain
                    result = ValidFixRemain(result, propValue);
                    #endregion
                    break;

                case "EndDate":
                    #region EndDate
                    result = ValidEndDate(result, propValue);
                    #endregion
                    break;

                case "StartDate":
                    #region StartDate
                    result = ValidStartDate(result, propValue);
                    #endregion
                    break;

                case "CreditSumm":
                    #region CreditSumm
                    result = ValidCreditSumm(result, propValue);
                    #endregion
                    break;

                case "Overdraft":
                    #region Overdraft
                    result = ValidOverdraft(result, propValue);
                    #endregion
                    break;

                case "InSumm":
                    #region InSumm
                    result = ValidInSumm(result, propValue);
                    #endregion
                    break;
                    
                case "RezProcent":
                    #region RezProcent
                    result = ValidRezProcent(result, propValue);
                    #endregion
                    break;
            }

            return result;
        }

        #region ValidProperties
        /// <summary>
        /// Applies only to non-ensuring deposits with a minimum balance or margin percentage. Below
        /// the floor, severity comes from the MINB_INCORRECT functionality setting: an error
        /// quoting the floor and currency, a warning with only the message, or nothing when the
        /// setting is absent. Example: InSumm 200000, 5% and minimum 15000 give floor 15000, so
        /// 12000 is reported.
        /// </summary>
        private IErrorCollection ValidFixRemain(IErrorCollection errCol, object propValue)
        {
           System.Nullable<decimal>  fixRemain = propValue as System.Nullable<decimal> ;
           if (IsDebit && ((DepositProduct.MinBallanceAmount ?? 0) != 0 || (DepositProduct.MaintenanceMarginRequirementPercentage ?? 0) != 0) && 
               !Agree.BankProduct.IsEnsuring)
           {
               if (!fixRemain.HasValue)
                {
                    errCol.Add(new RError("TEXT", "Не задана сумма неснижаемого остатка!"));
                    return errCol;
                }
                else if (fixRemain < 0)
                {
                    errCol.Add(new RError("TEXT", "Отрицательная сумма неснижаемого остатка!"));
                    return errCol;
                }
               else if (fixRemain < Math.Max((this.InSumm ?? 0) * (DepositProduct.MaintenanceMarginRequirementPercentage ?? 0) / 100, (DepositProduct.MinBallanceAmount ?? 0)))
               {
                   RFunctionalityErrorLevel errFunc = RFunctionalityErrorLevelCollectionPull.Get(RFunctionalityTypes.DEPOSIT_PRODUCT_SERVICE_OPERATIONS, "MINB_INCORRECT");
                   if (errFunc != null)
                   {
                       if (errFunc.ErrorLevel == RFunctionalityErrorLevels.Error)
                           errCol.Add(new RError("TEXT", errFunc.GetErrorMessage() + " " + Math.Max((this.InSumm ?? 0) * (DepositProduct.MaintenanceMarginRequirementPercentage ?? 0) / 100, (DepositProduct.MinBallanceAmount ?? 0)).ToString() + " " + Agree.AgreeCurrency.ShortName));
                       else if (errFunc.ErrorLevel == RFunctionalityErrorLevels.Warning)
                           errCol.Add(new RWarning("TEXT", errFunc.GetErrorMessage()));
                   }
               }
            }
           return errCol;
        }

        /// <summary>
        /// For credit agreements other than tranches the end date must lie within the agreement's
        /// activation period and not before StartDate; a null end date passes each check, because
        /// lifted comparisons with null are false.
        /// </summary>
        private IErrorCollection ValidEndDate(IErrorCollection errCol, object propValue)
        {
            System.Nullable<DateTime>  endDate = propValue as System.Nullable<DateTime> ;
            if (IsCredit && !IsTransh)
                    {
                        if (Agree.AgreeActivateDate != null && Agree.AgreeActivateDate > endDate)
                        {
                            errCol.Add(new RError("TEXT", EndDateName + " меньше даты начала действия договора: " +
                                Agree.AgreeActivateDate));
                            return errCol;
                        }
                        if (Agree.AgreeDeActivateDate != null && Agree.AgreeDeActivateDate < endDate)
                        {
                            errCol.Add(new RError("TEXT", EndDateName + " больше даты окончания действия договора: " +
                                Agree.AgreeDeActivateDate));
                            return errCol;
                        }
                        if (StartDate != null && endDate < StartDate)
                        {
                            errCol.Add(new RError("TEXT", 
                                EndDateName + " " + endDate.Value.ToString("dd.MM.yyyy") + " меньше чем "
                                    + StartDateName + " " + StartDate.Value.ToString("dd.MM.yyyy"))
                                );
                            return errCol;
                        }
                    }
            return errCol;
        }
        /// <summary>
        /// Applies only while the start date is editable and not for technical overdrafts; a
        /// missing start date is an error only when an end date is set, and the new value is
        /// compared with the current EndDate.
        /// </summary>
        private IErrorCollection ValidStartDate(IErrorCollection errCol, object propValue)
        {
            System.Nullable<DateTime>  startDate = propValue as System.Nullable<DateTime> ;
            if (StartDateEnabled && !IsTechOverdraft)
                    {
                        if (startDate == null && EndDate != null)
                        {
                            errCol.Add(new RError("TEXT", StartDateName + " не задана"));
                            return errCol;
                        }

            
                        if (Agree.AgreeActivateDate != null && Agree.AgreeActivateDate > startDate)
                        {
                            errCol.Add(new RError("TEXT", StartDateName + " меньше даты начала действия договора: " +
                                Agree.AgreeActivateDate));
                            return errCol;
                        }
                        if (Agree.AgreeDeActivateDate != null && Agree.AgreeDeActivateDate < startDate)
                        {
                            errCol.Add(new RError("TEXT", StartDateName + " больше даты окончания действия договора: " +
                                Agree.AgreeDeActivateDate));
                            return errCol;
                        }
                        if (EndDate != null && startDate > EndDate)
                        {
                            errCol.Add(new RError("TEXT", StartDateName + " " + startDate.Value.ToString("dd.MM.yyyy") +
                                " больше " + EndDateName + " " + EndDate.Value.ToString("dd.MM.yyyy")));
                            return errCol;
                        }
                    }
            return errCol;
        }

        /// <summary>
        /// Skipped while the field is disabled, which CreditSummIsVisible forces for hidden fields,
        /// and for technical overdrafts. Null and negative sums are errors; tranche and credit-line
        /// limits are errors too, while product min and max give only warnings.
        /// </summary>
        private IErrorCollection ValidCreditSumm(IErrorCollection errCol, object propValue)
        {
            System.Nullable<decimal>  cSum = propValue as System.Nullable<decimal> ;
            if (CreditSummIsEnabled && !IsTechOverdraft)
            {
                if (!cSum.HasValue)
                {
                    errCol.Add(new RError("TEXT", "Не задано значение: " + CreditSumName));
                    return errCol;
                }

                if (cSum < 0)
                {
                    errCol.Add(new RError("TEXT", "Отрицательное значение: " + CreditSumName));
                    return errCol;
                }

                if (IsTransh)
                {
                    var creditLineAgree = ((IDependentAgree)Agree).BaseAgree as RCreditAgreeBase;
                    if (creditLineAgree != null && creditLineAgree.Ovverdraft.Amount > 0)
                    {
                        // The unused debt limit of the base line caps the tranche: limit 400000
                        // with 150000 unpaid allows 250000, so 260000 is an error.
                        decimal toCanCredit = Math.Max(0, (creditLineAgree.Ovverdraft.Amount ?? 0) - creditLineAgree.CurentNotPaidSumm);
                        if (cSum > toCanCredit)
                        {
                            errCol.Add(new RError("TEXT", "По договору кредитной линии превышена сумма лимита задолженности: " + toCanCredit.ToString()));
                            return errCol;
                        }
                    }

                    if (creditLineAgree != null)
                    {
                        decimal? toIssue = null;
                        if (CreditProduct.CreditMaxSum > 0)
                            toIssue = Math.Min(CreditProduct.CreditMaxSum.Value,
                                Math.Max(0, (creditLineAgree.CreditLineSUM.Amount ?? 0) - creditLineAgree.GivenSumm));
                        else
                            toIssue = Math.Max(0, (creditLineAgree.CreditLineSUM.Amount ?? 0) - creditLineAgree.GivenSumm);

                        if (cSum > toIssue)
                        {
                            errCol.Add(new RError("TEXT", "По договору кредитной линии превышена сумма лимита выдачи: " + toIssue.ToString()));
                            return errCol;
                        }
                    }
                }

                if (IsCreditLine)
                {
                    // A positive sum below the debt limit is an error, e.g. sum 300000 with limit
                    // 400000. A null sum maps to decimal.MaxValue and a null overdraft to
                    // decimal.MinValue, so neither can trigger it.
                    if ((cSum ?? decimal.MaxValue) > 0 && (Overdraft ?? decimal.MinValue) > (cSum ?? decimal.MaxValue))
                    {
                        errCol.Add(new RError("TEXT", "Кредитная линия не может быть меньше лимита задолжности"));
                        return errCol;
                    }
                }

                if (!IsUnlimitedCreditSumm)
                {
                    // A null product limit passes the != 0 test, but the lifted comparison with
                    // null is false, so a null limit never warns; both warnings can be added
                    // together.
                    if (CreditProduct.CreditMaxSum != 0 && cSum > CreditProduct.CreditMaxSum)
                        errCol.Add(new RWarning("TEXT", (CreditSumName + " больше допустимой. ")
                                                        + "Величина не должна превышать значение в продукте: " + CreditProduct.CreditMaxSum));
                    if (CreditProduct.CreditMinSum != 0 && cSum < CreditProduct.CreditMinSum)
                        errCol.Add(new RWarning("TEXT", (CreditSumName + " меньше допустимой. ") 
                                                        + "Величина не должна быть меньше значения в продукте: " + CreditProduct.CreditMinSum));
                }
            }
            return errCol;
        }

        /// <summary>
        /// Applies only when the product sets a positive maximum overdraft sum; null and negative
        /// limits are errors, a limit above the maximum only a warning quoting the maximum and
        /// currency.
        /// </summary>
        private IErrorCollection ValidOverdraft(IErrorCollection errCol, object propValue)
        {
            System.Nullable<decimal>  overdraft = propValue as System.Nullable<decimal> ;
            if (IsCredit && !IsTechOverdraft
                && this.Agree.BankProduct.CreditProductPart.MaxOverdraftSum > 0)
            {
                if (!overdraft.HasValue)
                {
                    errCol.Add(new RError("TEXT", "Не задан лимит задолженности!"));
                    return errCol;
                }
                else if (overdraft < 0)
                {
                    errCol.Add(new RError("TEXT", "Отрицательная сумма лимита задолженности!"));
                    return errCol;
                }
                else if (overdraft > this.Agree.BankProduct.CreditProductPart.MaxOverdraftSum)
                {
                    errCol.Add(new RWarning("TEXT", string.Format("Лимит задолженности больше допустимого ({0} {1})",
                        this.Agree.BankProduct.CreditProductPart.MaxOverdraftSum,
                        this.Agree.AgreeCurrency.ShortName)));
                }
            }
            return errCol;
        }

        /// <summary>
        /// A null MinDepositAmount also passes the != 0 test, so the null and negative checks run,
        /// while the lifted below-minimum comparison is then false. Below the minimum, severity
        /// comes from the MIND_INCORRECT setting as in ValidFixRemain.
        /// </summary>
        private IErrorCollection ValidInSumm(IErrorCollection errCol, object propValue)
        {
            System.Nullable<decimal>  inSumm = propValue as System.Nullable<decimal> ;
            if (IsDebit && !Agree.BankProduct.IsEnsuring)
            {
                if (DepositProduct.MinDepositAmount != 0)
                {
                    if (!inSumm.HasValue)
                    {
                        errCol.Add(new RError("TEXT", "Не задана сумма первоначального взноса!"));
                        return errCol;
                    }
                    else if (inSumm < 0)
                    {
                        errCol.Add(new RError("TEXT", "Отрицательная сумма первоначального взноса!"));
                        return errCol;
                    }
                    else if (inSumm < DepositProduct.MinDepositAmount)
                    {
                        RFunctionalityErrorLevel errMIND = RFunctionalityErrorLevelCollectionPull.Get(RFunctionalityTypes.DEPOSIT_PRODUCT_SERVICE_OPERATIONS, "MIND_INCORRECT");
                        if (errMIND != null)
                        {
                            if (errMIND.ErrorLevel == RFunctionalityErrorLevels.Error)
                                errCol.Add(new RError("TEXT", errMIND.GetErrorMessage() + " " + DepositProduct.MinDepositAmount.ToString() + " " + Agree.AgreeCurrency.ShortName));
                            else if (errMIND.ErrorLevel == RFunctionalityErrorLevels.Warning)
                                errCol.Add(new RWarning("TEXT", errMIND.GetErrorMessage()));
                        }
                    }
                }
                // Exceeding the product's maximum balance is always an error, checked after the
                // minimum block unless that block already returned.
                if (DepositProduct.MaxBalanceAmount > 0)
                {
                    if (DepositProduct.MaxBalanceAmount < inSumm)
                    {
                        errCol.Add(new RError("TEXT", "Cумма первоначального взноса превышает максимально возможную сумму дипозита!"));
                        return errCol;
                    }
                }
            }
            return errCol;
        }

        /// <summary>
        /// A null rate is accepted; a rate outside the limits gives a warning, and null limits
        /// count as 0, so when no maximum was found any positive rate warns. Example: limits 1 and
        /// 20 with rate 25 give the above-maximum warning.
        /// </summary>
        private IErrorCollection ValidRezProcent(IErrorCollection errCol, object propValue)
        {
            System.Nullable<decimal>  value = propValue as System.Nullable<decimal> ;
            if (value != null)
            {
                if (value < (MinRezProcent ?? 0))
                { errCol.Add(new RWarning("TEXT", "Введенная ставка резервирования меньше минимальной ставки")); }
                else if (value > (MaxRezProcent ?? 0))
                { errCol.Add(new RWarning("TEXT", "Введенная ставка резервирования больше максимальной ставки")); }
            }
            return errCol;
        }

        #endregion
        #endregion
        #region Special Parameters #4447

        #region CommandsForProvision

        /// <summary>
        /// The open and close commands share one toggle, so each flips ShowProvisionAgree instead
        /// of setting a state; both run only when provision sub-agreements exist.
        /// </summary>
        private ICommand _provisionAgreeCommand;
        public ICommand ProvisionAgreeCommand
        {
            get
            {
                if (_provisionAgreeCommand == null)
                {
                    _provisionAgreeCommand = new RDelegateCommand(delegate()
                    {
                        pr_provisionAgreeCommand();
                    }, delegate()
                    {
                        return pr_canProvisionAgreeCommand();
                    });
                }
                return _provisionAgreeCommand;
            }
        }

        private bool pr_canProvisionAgreeCommand()
        {
            return (ProvisionAgreeCollection != null && ProvisionAgreeCollection.Count > 0);
        }

        private void pr_provisionAgreeCommand()
        {
            ShowProvisionAgree = !ShowProvisionAgree;
        }

        private ICommand _CloseProvisionAgreeCommand;
        public ICommand CloseProvisionAgreeCommand
        {
            get
            {
                if (_CloseProvisionAgreeCommand == null)
                {
                    _CloseProvisionAgreeCommand = new RDelegateCommand(delegate()
                    {
                        pr_provisionAgreeCommand();
                    }, delegate()
                    {
                        return pr_canProvisionAgreeCommand();
                    });
                }
                return _CloseProvisionAgreeCommand;

            }
        }

        private ICommand _overdraftAgreeCommand;
        /// <summary>
        /// Has no can-execute test; it and its close counterpart flip ShowOverdraftAgree.
        /// </summary>
        public ICommand OverdraftAgreeCommand
        {
            get
            {
                if (_overdraftAgreeCommand == null)
                {
                    _overdraftAgreeCommand = new RDelegateCommand(delegate()
                    {
                        pr_overdraftAgreeCommand();
                    });
                }
                return _overdraftAgreeCommand;
            }
        }

        private void pr_overdraftAgreeCommand()
        {
            ShowOverdraftAgree = !ShowOverdraftAgree;
        }

        private ICommand _CloseOverdraftAgreeCommand;
        public ICommand CloseOverdraftAgreeCommand
        {
            get
            {
                if (_CloseOverdraftAgreeCommand == null)
                {
                    _CloseOverdraftAgreeCommand = new RDelegateCommand(delegate()
                    {
                        pr_overdraftAgreeCommand();
                    });
                }
                return _CloseOverdraftAgreeCommand;

            }
        }

        private ICommand _tehoverdraftAgreeCommand;
        /// <summary>
        /// Has no can-execute test; it and its close counterpart flip ShowTehOverdraftAgree.
        /// </summary>
        public ICommand TehOverdraftAgreeCommand
        {
            get
            {
                if (_tehoverdraftAgreeCommand == null)
                {
                    _tehoverdraftAgreeCommand = new RDelegateCommand(delegate()
                    {
                        pr_tehoverdraftAgreeCommand();
                    });
                }
                return _tehoverdraftAgreeCommand;
            }
        }

        private void pr_tehoverdraftAgreeCommand()
        {
            ShowTehOverdraftAgree = !ShowTehOverdraftAgree;
        }

        private ICommand _CloseTehOverdraftAgreeCommand;
        public ICommand CloseTehOverdraftAgreeCommand
        {
            get
            {
                if (_CloseTehOverdraftAgreeCommand == null)
                {
                    _CloseTehOverdraftAgreeCommand = new RDelegateCommand(delegate()
                    {
                        pr_tehoverdraftAgreeCommand();
                    });
                }
                return _CloseTehOverdraftAgreeCommand;

            }
        }

        private ICommand _calcDateCommand;
        /// <summary>
        /// Always available; what it does depends on whether StartDate is set.
        /// </summary>
        public ICommand CalcDateCommand
        {
            get
            {
                if (_calcDateCommand == null)
                {
                    _calcDateCommand = new RDelegateCommand(delegate()
                    {
                        pr_caclDateCommand();
                    }, delegate()
                    {
                        return pr_canCalcDateCommand();
                    });
                }
                return _calcDateCommand;
            }
        }

        private bool pr_canCalcDateCommand()
        {
            return true;
        }

        /// <summary>
        /// Works as a toggle: with a start date it clears both dates; without one it starts at the
        /// agreement's activation date, which must then be set, and derives the end date from the
        /// product's credit duration.
        /// </summary>
        private void pr_caclDateCommand()
        {
            if (StartDate != null)
            {
                // Очищаем
                StartDate = null;
                EndDate = null;
            }
            else
            {
                // определяем даты
                if (StartDate == null)
                    StartDate = Agree.AgreeActivateDate;
                // A null unit count is treated like a nonzero one and goes through
                // RDatePeriodDuration; only an explicit 0 takes the deactivation date directly.
                if (CreditProduct.CreditDurationUnitCount != 0 || CreditProduct.CreditDurationUnitCount == null)
                {
                    RDatePeriodDuration duration = new RDatePeriodDuration(
                                                                CreditProduct.CreditDurationUnitType,
                                                                CreditProduct.CreditDurationUnitCount,
                                                                CreditProduct.CreditDurationAdditionDays);
                    EndDate = duration.GetFinishPeriodDate(StartDate.Value, false, CreditProduct.IsAlignCreditDatesByMonth);
                    // The derived end date is capped at the agreement's deactivation date when
                    // that date exists.
                    if (Agree.AgreeDeActivateDate != null && EndDate > Agree.AgreeDeActivateDate)
                        EndDate = Agree.AgreeDeActivateDate;
                }
                else if (CreditProduct.CreditDurationUnitCount == 0)
                {
                    EndDate = Agree.AgreeDeActivateDate;
                }
            }
        }


        #endregion

        #region CollectionPogashenie
        private bool _PogashenieIsOpen;
        /// <summary>
        /// Set by the two commands below; unlike the provision and overdraft toggles they set a
        /// fixed open or closed state.
        /// </summary>
        public bool PogashenieIsOpen
        {
            get
            {
                return _PogashenieIsOpen;
            }
            set
            {
                _PogashenieIsOpen = value;
                RaisePropertyChanged(() => PogashenieIsOpen);
            }
        }


        private ICommand _PogashenieIsOpenCommand;
        public ICommand PogashenieIsOpenCommand
        {
            get
            {
                if (_PogashenieIsOpenCommand == null)
                {
                    _PogashenieIsOpenCommand = new RDelegateCommand(delegate()
                    {
                        pr_openPogasheniCommand();
                    });
                }
                return _PogashenieIsOpenCommand;
            }
        }

        private void pr_openPogasheniCommand()
        {
            PogashenieIsOpen = true;
        }


        private ICommand _PogashenieIsCloseCommand;
        public ICommand PogashenieIsCloseCommand
        {
            get
            {
                if (_PogashenieIsCloseCommand == null)
                {
                    _PogashenieIsCloseCommand = new RDelegateCommand(delegate()
                    {
                        pr_clPogasheniCommand();
                    }, delegate()
                    {
                        return pr_canClPogashenieCommand();
                    });
                }
                return _PogashenieIsCloseCommand;
            }
        }

        private bool pr_canClPogashenieCommand()
        {
            return true;
        }

        private void pr_clPogasheniCommand()
        {
            PogashenieIsOpen = false;
        }
        #endregion

        #region CommandLinks
        private ICommand _mopAgreeCommand;
        public ICommand mopAgreeCommand
        {
            get
            {
                if (_mopAgreeCommand == null)
                {
                    _mopAgreeCommand = new RDelegateCommand(delegate()
                    {
                        pr_mopAgreeCommand();
                    }, delegate()
                    {
                        return pr_canmopAgreeCommand();
                    });
                }
                return _mopAgreeCommand;
            }
        }

        private bool pr_canmopAgreeCommand()
        {
            // Needs a saved credit agreement, since the command passes its compulsory payment
            // scheme ID.
            return CreditAgree != null && !CreditAgree.New;
        }

        /// <summary>
        /// Starts the SERV_VMOP typical operation with the compulsory payment scheme ID as
        /// schemeId, through a fresh service view model that is kept in srvModel.
        /// </summary>
        private void pr_mopAgreeCommand()
        {
            try
            {
                // Made first, so that the handlers below can show an error of any step.
                srvModel = new _serviceViewModel(ParentActivity);
                ITypicalOperation tOper = REnvironment.Current.SystemPreferences.TypicalOperationManager
                                .GetTypicalOperation(TypicalOperationSystemName.SERV_VMOP);
                RNamedNullableValueListBase nParams = new ActivityParameters();
                nParams.Add(new RNamedNullableValue("schemeId", new NumberWrapper(CreditAgree.CompulsoryPaymentSchemeID)));

                srvModel.StartBankOperation(tOper, nParams);
            }
            catch (RGeneralException ex)
            {
                srvModel.ShowErrors(ex);
            }
            catch (Exception ex)
            {
                srvModel.ShowErrors(ex);
            }
        }

        private ICommand _lpkAgreeCommand;
        public ICommand LPKAgreeCommand
        {
            get
            {
                if (_lpkAgreeCommand == null)
                {
                    _lpkAgreeCommand = new RDelegateCommand(delegate()
                    {
                        pr_lpkAgreeCommand();
                    }, delegate()
                    {
                        return pr_canlpkAgreeCommand();
                    });
                }
                return _lpkAgreeCommand;
            }
        }

        private bool pr_canlpkAgreeCommand()
        {
            // Needs only a saved agreement; the scheme ID comes through LPKSchema, which is null
            // for non-credit products.
            return Agree != null && !Agree.New;
        }

        /// <summary>
        /// Starts the SERV_VLPK operation with the grace period scheme, reporting any exception
        /// through the new service view model.
        /// </summary>
        private void pr_lpkAgreeCommand()
        {
            try
            {
                srvModel = new _serviceViewModel(ParentActivity);
                srvModel.StartBankOperation(LPKOperation, LPKOperationParameters);
            }
            catch (RGeneralException ex)
            {
                srvModel.ShowErrors(ex);
            }
            catch (Exception ex)
            {
                srvModel.ShowErrors(ex);
            }
        }


        ITypicalOperation u_LPKOperation;

        /// <summary>
        /// Looks up SERV_VLPK on every read and stores it in u_LPKOperation, which is only ever
        /// overwritten.
        /// </summary>
        public ITypicalOperation LPKOperation
        {
            get
            {
                u_LPKOperation = 
                    REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.SERV_VLPK);
                return u_LPKOperation;
            }
        }

        /// <summary>
        /// Builds a new parameter list on each read, with schemeId wrapping LPKSchema, which is
        /// null for scheme 0.
        /// </summary>
        public RNamedNullableValueListBase LPKOperationParameters
        {
            get
            {
                RNamedNullableValueListBase paramData = new ActivityParameters();
                paramData.Add(new RNamedNullableValue("schemeId", new NumberWrapper(LPKSchema)));
                return paramData;
            }
        }

        #endregion

        #endregion
	}
}

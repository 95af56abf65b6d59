/*
 * Exposes the credit part of a bank product to the editing view as bindable properties, mostly
 * reading and writing fields of CreditProductPart and raising change notifications after each
 * write. Sum-like values read back as null when they are missing, not positive, or when the
 * product has no currency, and writing zero or a negative value stores null. The minimum and
 * maximum credit sums validate each other through AddError and RemoveError under both property
 * keys. The debt and overdue-debt account selections are kept in step with flags on the entries of
 * ProductAccountVMList, and lookup lists and dictionaries are built once and cached in backing
 * fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Localization;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core.Extensions;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Core.UserInteraction;
using QUARATOR.Money;
using QUARATOR.Collection;
using QUARATOR.Card;
using QUARATOR.Financial;
using QUARATOR.Business.Financial;
using QUARATOR.DataExport;
using QUARATOR.CoreActivities;
using QUARATOR.BankProduct;
using QUARATOR.BankProduct.Product;


namespace QUARATOR.BankProduct.DALDAVEL.ViewModels
{
    public partial class RBankProductViewModel : RBaseEditablePhaseViewModel
    {
        #region PROPERTIES

        #region CREDIT PART

        /// <summary>
        /// A new product is always editable. In Edit mode it stays editable unless
        /// TypicalAgreeCategoryID is 15, 18 or 19; a null category stays editable. Every other
        /// case, such as a saved product outside Edit mode, is read-only.
        /// </summary>
        public bool IsMethodOfCreditEditable
        {
            get
            {
                if (Product.New)
                {
                    return true;
                }
                if (EditMode == ViewModelEditMode.Edit)
                {
                    if ((Product.TypicalAgreeCategoryID != null) && (Product.TypicalAgreeCategoryID == 15)
                        || (Product.TypicalAgreeCategoryID != null) && (Product.TypicalAgreeCategoryID == 18)
                        || ((Product.TypicalAgreeCategoryID != null) && (Product.TypicalAgreeCategoryID == 19)))
                        return false;

                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The getter returns null when there is no credit part, when the stored sum is null, zero
        /// or negative, or when Product.Currency is null. A stored 500 therefore reads as null
        /// until a currency is chosen. The setter assumes CreditProductPart is set.
        /// </summary>
        public decimal? CreditMinSum
        {
            get
            {
                return this.CreditProductPart == null ? null :
                    this.CreditProductPart.CreditMinSum == null || this.CreditProductPart.CreditMinSum <= 0 || this.Product.Currency == null ? null :
                    this.CreditProductPart.CreditMinSum;
            }
            set
            {
                // Zero and negative input are stored as null, so entering -5 leaves the field
                // empty rather than keeping an invalid sum.
                if (value == null || value <= 0)
                {
                    this.CreditProductPart.CreditMinSum = null;
                }
                else
                {
                    this.CreditProductPart.CreditMinSum = value;
                }
                // Both sides are read through the getters, so a missing currency makes them null
                // and clears the errors. Example: max 100 and a new min of 500 give 100 < 500, so
                // the same message is added under both keys. A new min of 50 removes both errors.
                if (this.CreditMaxSum < this.CreditMinSum && this.CreditMaxSum != null && this.CreditMinSum != null)
                {
                    AddError("CreditMaxSum", "Минимальная сумма кредита не должна превышать максимальную");
                    AddError("CreditMinSum", "Минимальная сумма кредита не должна превышать максимальную");
                }
                else
                {
                    RemoveError("CreditMaxSum");
                    RemoveError("CreditMinSum");
                }
                // Only CreditMinSum is announced here; the CreditMaxSum error state changes
                // through the shared keys.
                RaisePropertyChanged(() => CreditMinSum);
            }
        }
        /// <summary>
        /// The getter applies the same null, non-positive and missing-currency rules as
        /// CreditMinSum, and the setter again assumes CreditProductPart is set.
        /// </summary>
        public decimal? CreditMaxSum
        {
            get
            {
                return this.CreditProductPart == null ? null :
                    this.CreditProductPart.CreditMaxSum == null || this.CreditProductPart.CreditMaxSum <= 0 || this.Product.Currency == null ? null :
                    this.CreditProductPart.CreditMaxSum;
            }
            set
            {
                // A non-positive maximum is stored as null. The error check below then sees a null
                // maximum and clears both keys.
                if (value == null || value <= 0)
                {
                    this.CreditProductPart.CreditMaxSum = null;
                }
                else
                {
                    this.CreditProductPart.CreditMaxSum = value;
                }
                // Here the errors are added only when both sums are set and cleared otherwise. For
                // example, max 100 and min 500 add the error, and max 600 with min 500 clears it.
                if (this.CreditMaxSum != null)
                {
                    if (this.CreditMinSum != null)
                    {
                        if (this.CreditMaxSum < this.CreditMinSum)
                        {
                            AddError("CreditMaxSum", "Минимальная сумма кредита не должна превышать максимальную");
                            AddError("CreditMinSum", "Минимальная сумма кредита не должна превышать максимальную");
                        }
                        else
                        {
                            RemoveError("CreditMaxSum");
                            RemoveError("CreditMinSum");
                        }
                    }
                    else
                    {
                        RemoveError("CreditMaxSum");
                        RemoveError("CreditMinSum");
                    }
                }
                else
                {
                    RemoveError("CreditMaxSum");
                    RemoveError("CreditMinSum");
                }
                RaisePropertyChanged(() => CreditMaxSum);
            }
        }

        /// <summary>
        /// Shares the single CreditSumForNewlyAgree value with
        /// IsUseMaxIssuingSumAsDefaultForNewlyAgree, so at most one of the two flags can read true.
        /// Setting this flag to true selects MinCreditSum and thereby turns the max flag off.
        /// </summary>
        public bool IsUseMinIssuingSumAsDefaultForNewlyAgree
        {
            get
            {
                return this.CreditProductPart != null &&
                   this.CreditProductPart.CreditSumForNewlyAgree == RCreditSumForNewlyAgreePeriod.MinCreditSum;
            }
            set
            {
                if (value)
                {
                    this.CreditProductPart.CreditSumForNewlyAgree = RCreditSumForNewlyAgreePeriod.MinCreditSum;
                }
                else
                {
                    // Unchecking falls back to NotAssign only when the max option is not active.
                    // Unchecking min while max is selected leaves MaxCreditSum in place.
                    if (!IsUseMaxIssuingSumAsDefaultForNewlyAgree)
                    {
                        this.CreditProductPart.CreditSumForNewlyAgree = RCreditSumForNewlyAgreePeriod.NotAssign;
                    }
                }
                RaisePropertyChanged(() => IsUseMinIssuingSumAsDefaultForNewlyAgree);
            }
        }

        /// <summary>
        /// Mirror of the min flag over the same CreditSumForNewlyAgree value. Setting it to true
        /// replaces MinCreditSum with MaxCreditSum.
        /// </summary>
        public bool IsUseMaxIssuingSumAsDefaultForNewlyAgree
        {
            get
            {
                return this.CreditProductPart != null &&
                   this.CreditProductPart.CreditSumForNewlyAgree == RCreditSumForNewlyAgreePeriod.MaxCreditSum;
            }
            set
            {
                if (value)
                {
                    this.CreditProductPart.CreditSumForNewlyAgree = RCreditSumForNewlyAgreePeriod.MaxCreditSum;
                }
                else
                {
                    // Resets to NotAssign only if min is not the current choice, so clearing an
                    // unselected flag does not wipe the other one.
                    if (!IsUseMinIssuingSumAsDefaultForNewlyAgree)
                    {
                        this.CreditProductPart.CreditSumForNewlyAgree = RCreditSumForNewlyAgreePeriod.NotAssign;
                    }
                }
                RaisePropertyChanged(() => IsUseMaxIssuingSumAsDefaultForNewlyAgree);
            }
        }

        /// <summary>
        /// Same normalisation as the credit sums. There is no cross-check against any other value.
        /// </summary>
        public decimal? MaxOverdraftSum
        {
            get
            {
                return this.CreditProductPart == null ? null :
                    this.CreditProductPart.MaxOverdraftSum == null || this.CreditProductPart.MaxOverdraftSum <= 0 || this.Product.Currency == null ? null :
                    this.CreditProductPart.MaxOverdraftSum;
            }
            set
            {
                if (value == null || value <= 0)
                {
                    this.CreditProductPart.MaxOverdraftSum = null;
                }
                else
                {
                    this.CreditProductPart.MaxOverdraftSum = value;
                }
                RaisePropertyChanged(() => MaxOverdraftSum);
            }

        }

        /// <summary>
        /// "Set" means CreditDurationUnitCount is not null, and the getter returns false when there
        /// is no credit part.
        /// </summary>
        public bool IsCreditDurationSet
        {
            get
            {
                return this.CreditProductPart != null ? (this.CreditProductPart.CreditDurationUnitCount != null) : false;
            }
            set
            {
                // Turning the duration on stores 0 as a non-null marker. Both branches reset the
                // unit type, the addition days and the three dependent flags, so toggling either
                // way, even to the current state, discards earlier duration settings.
                if (value == true)
                {
                    this.CreditProductPart.CreditDurationUnitCount = 0;
                    this.CreditProductPart.CreditDurationUnitType = null;
                    this.CreditProductPart.CreditDurationAdditionDays = null;
                    this.CreditProductPart.IsNotRequaredLoanFullRepaymentAtOverdraftEndDate = false;
                    this.CreditProductPart.IsAlignCreditDatesByMonth = false;
                    this.CreditProductPart.IsAlignInterestPeriodByOverdraftEndDate = false ;
                }
                else
                {
                    this.CreditProductPart.CreditDurationUnitCount = null;
                    this.CreditProductPart.CreditDurationUnitType = null;
                    this.CreditProductPart.CreditDurationAdditionDays = null;
                    this.CreditProductPart.IsNotRequaredLoanFullRepaymentAtOverdraftEndDate = false;
                    this.CreditProductPart.IsAlignCreditDatesByMonth = false;
                    this.CreditProductPart.IsAlignInterestPeriodByOverdraftEndDate = false;
                }
                RaisePropertyChanged(() => IsCreditDurationSet);
            }
        }

        /// <summary>
        /// Loaded on first access and ordered by ID. Later reads return the same cached list and
        /// never reload it.
        /// </summary>
        public List<IStandardCollectionItem> LoanQualityCategoryList
        {
            get
            {
                if (objLoanQualityCategoryList == null)
                {
                    objLoanQualityCategoryList = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.LoanQualityCategory).OrderBy((entry) => entry.ID).ToList();
                }
                return objLoanQualityCategoryList;
            }
        }

        /// <summary>
        /// Follows the same pattern as the credit sums. Non-positive input becomes null, and the
        /// getter hides the value while there is no currency.
        /// </summary>
        public decimal? MinPledgeSum
        {
            get
            {
                return this.CreditProductPart == null ? null :
                    this.CreditProductPart.MinPledgeSum == null || this.CreditProductPart.MinPledgeSum <= 0 || this.Product.Currency == null ? null :
                    this.CreditProductPart.MinPledgeSum;
            }
            set
            {
                if (value == null || value <= 0)
                {
                    this.CreditProductPart.MinPledgeSum = null;
                }
                else
                {
                    this.CreditProductPart.MinPledgeSum = value;
                }
                RaisePropertyChanged(() => MinPledgeSum);
            }
        }

        /// <summary>
        /// Although this is a count of periods, it uses the same rules as the sums: null when not
        /// positive, and null when the product has no currency.
        /// </summary>
        public decimal? ScheduleMaxRepayPeriods
        {
            get
            {
                return this.CreditProductPart == null ? null :
                    this.CreditProductPart.ScheduleMaxRepayPeriods == null || this.CreditProductPart.ScheduleMaxRepayPeriods <= 0 || this.Product.Currency == null ? null :
                    this.CreditProductPart.ScheduleMaxRepayPeriods;
            }
            set
            {
                if (value == null || value <= 0)
                {
                    this.CreditProductPart.ScheduleMaxRepayPeriods = null;
                }
                else
                {
                    this.CreditProductPart.ScheduleMaxRepayPeriods = value;
                }
                RaisePropertyChanged(() => ScheduleMaxRepayPeriods);
            }
        }

        /// <summary>
        /// Resolved lazily while the backing field is null, from the ProductAccountVMList entries
        /// flagged IsLoanDebtAccount. The setter moves that flag from the old account to the new
        /// one. If no registered entry matches, the field stays null and the lookup runs again on
        /// the next read.
        /// </summary>
        [RValidateProperty]
        public RProductAccountShortVM SelectedDebtAccount
        {
            get
            {
                if (objSelectedDebtAccount == null)
                {

                    List<RProductAccountVM> objFindedAccount = ProductAccountVMList.Where(
                        (entry) => entry.ProductAccount.IsLoanDebtAccount == true).ToList() ;

                    // With exactly one flagged account, the matching entry in
                    // RegisteredProductAccountTypes is sought by account type and currency, where
                    // a null currency on both sides counts as a match. It is cached only when the
                    // match is unique.
                    if (objFindedAccount.Count() ==1)
                    {
                        List<RProductAccountShortVM> objFindedAccountShortVM = this.RegisteredProductAccountTypes.Where(
                            (entry) => entry.AccountType.Equals(objFindedAccount[0].SelectedAccountType) &&
                                       (entry.Currency != null && entry.Currency.Equals(objFindedAccount[0].SelectedCurrency) ||
                                       objFindedAccount[0].SelectedCurrency == null && entry.Currency == null)
                            ).ToList();

                        if (objFindedAccountShortVM.Count() == 1)
                        {
                            objSelectedDebtAccount = objFindedAccountShortVM[0];
                        }

                        // Attaches SelectedDebtAccount_PropertyChanged to the flagged account's
                        // model so the view model hears later changes to it.
                        objFindedAccount[0].ProductAccount.PropertyChanged += new PropertyChangedEventHandler(SelectedDebtAccount_PropertyChanged);
                    }
                    else
                    {
                        // With zero or several flagged accounts, the selection falls back to the
                        // registered Empty entry, provided there is exactly one.
                        List<RProductAccountShortVM> objFindedAccountShortVM = this.RegisteredProductAccountTypes.Where(
                              (entry) => entry.AccountType.Equals(RAccountType.Empty)
                          ).ToList();

                        if (objFindedAccountShortVM.Count() == 1)
                        {
                            objSelectedDebtAccount = objFindedAccountShortVM[0];
                        }
                    }
                }
                return objSelectedDebtAccount;
            }
            set
            {
                // The old selection is undone first, but only if it exists and is not Empty. The
                // first product account with the same type and currency loses its flag and
                // handler.
                if (objSelectedDebtAccount != null && !objSelectedDebtAccount.AccountType.Equals(RAccountType.Empty))
                {
                    List<RProductAccountVM> objFindedAccount = ProductAccountVMList.Where(
                        (entry) => entry.SelectedAccountType != null && entry.SelectedAccountType.Equals(objSelectedDebtAccount.AccountType) &&
                                   (entry.SelectedCurrency == null && objSelectedDebtAccount.Currency == null ||
                                    entry.SelectedCurrency != null && entry.SelectedCurrency.Equals(objSelectedDebtAccount.Currency))
                    ).ToList();

                    if (objFindedAccount.Count() > 0)
                    {
                        objFindedAccount[0].ProductAccount.IsLoanDebtAccount = false;
                        // Removing a new delegate instance works because delegates compare equal
                        // by target and method, so this detaches the handler added earlier.
                        objFindedAccount[0].ProductAccount.PropertyChanged -= new PropertyChangedEventHandler(SelectedDebtAccount_PropertyChanged);
                    }
                }

                // Stored before the search below, because the lambda reads objSelectedDebtAccount
                // and must see the new value.
                objSelectedDebtAccount = value ;

                // Only the first matching account is flagged and subscribed. If none matches, the
                // new selection is kept but no account carries the flag.
                if (objSelectedDebtAccount != null )
                {
                    List<RProductAccountVM> objFindedAccount = ProductAccountVMList.Where(
                        (entry) => entry.SelectedAccountType != null && entry.SelectedAccountType.Equals(objSelectedDebtAccount.AccountType) &&
                                   (entry.SelectedCurrency == null && objSelectedDebtAccount.Currency == null ||
                                    entry.SelectedCurrency != null && entry.SelectedCurrency.Equals(objSelectedDebtAccount.Currency))
                    ).ToList();

                    if (objFindedAccount.Count() > 0)
                    {
                        objFindedAccount[0].ProductAccount.IsLoanDebtAccount = true;
                        objFindedAccount[0].ProductAccount.PropertyChanged += new PropertyChangedEventHandler(SelectedDebtAccount_PropertyChanged);
                    }
                }

                RaisePropertyChanged(() => SelectedDebtAccount);
            }
        }

        /// <summary>
        /// Works exactly like SelectedDebtAccount, but uses IsOverdueLoanDebtAccount and its own
        /// handler, so the two selections are tracked independently.
        /// </summary>
        [RValidateProperty]
        public RProductAccountShortVM SelectedOverdueDebtAccount
        {
            get
            {
                if (objSelectedOverdueDebtAccount == null)
                {
                    List<RProductAccountVM> objFindedAccount = ProductAccountVMList.Where(
                        (entry) => entry.ProductAccount.IsOverdueLoanDebtAccount == true).ToList();

                    // With one flagged account the match goes by type and currency, where two null
                    // currencies count as equal. Otherwise the unique Empty entry is used.
                    if (objFindedAccount.Count() == 1)
                    {
                        List<RProductAccountShortVM> objFindedAccountShortVM = this.RegisteredProductAccountTypes.Where(
                            (entry) => entry.AccountType.Equals(objFindedAccount[0].SelectedAccountType) &&
                                       (entry.Currency != null && entry.Currency.Equals(objFindedAccount[0].SelectedCurrency) ||
                                       objFindedAccount[0].SelectedCurrency == null && entry.Currency == null)
                            ).ToList();

                        if (objFindedAccountShortVM.Count() == 1)
                        {
                            objSelectedOverdueDebtAccount = objFindedAccountShortVM[0];
                        }

                        // The subscription lets SelectedOverdueDebtAccount_PropertyChanged follow
                        // changes on the flagged account.
                        objFindedAccount[0].ProductAccount.PropertyChanged += new PropertyChangedEventHandler(SelectedOverdueDebtAccount_PropertyChanged);
                    }
                    else
                    {
                        List<RProductAccountShortVM> objFindedAccountShortVM = this.RegisteredProductAccountTypes.Where(
                               (entry) => entry.AccountType.Equals(RAccountType.Empty)
                           ).ToList();

                        if (objFindedAccountShortVM.Count() == 1)
                        {
                            objSelectedOverdueDebtAccount = objFindedAccountShortVM[0];
                        }
                    }

                }
                return objSelectedOverdueDebtAccount;
            }
            set
            {
                // Clears the overdue flag on the first account matching the previous non-Empty
                // selection and detaches its handler.
                if (objSelectedOverdueDebtAccount != null && !objSelectedOverdueDebtAccount.AccountType.Equals(RAccountType.Empty))
                {
                    List<RProductAccountVM> objFindedAccount = ProductAccountVMList.Where(
                        (entry) => entry.SelectedAccountType != null && entry.SelectedAccountType.Equals(objSelectedOverdueDebtAccount.AccountType) &&
                                   (entry.SelectedCurrency == null && objSelectedOverdueDebtAccount.Currency == null ||
                                    entry.SelectedCurrency != null && entry.SelectedCurrency.Equals(objSelectedOverdueDebtAccount.Currency))
                        ).ToList();

                    if (objFindedAccount.Count() > 0)
                    {
                        objFindedAccount[0].ProductAccount.IsOverdueLoanDebtAccount = false;
                        objFindedAccount[0].ProductAccount.PropertyChanged -= new PropertyChangedEventHandler(SelectedOverdueDebtAccount_PropertyChanged);
                    }
                }

                // Must be assigned before the search, since the filter lambda reads this field.
                objSelectedOverdueDebtAccount = value;

                if (objSelectedOverdueDebtAccount != null)
                {
                    List<RProductAccountVM> objFindedAccount = ProductAccountVMList.Where(
                        (entry) => entry.SelectedAccountType != null && entry.SelectedAccountType.Equals(objSelectedOverdueDebtAccount.AccountType) &&
                                   (entry.SelectedCurrency == null && objSelectedOverdueDebtAccount.Currency == null ||
                                    entry.SelectedCurrency != null && entry.SelectedCurrency.Equals(objSelectedOverdueDebtAccount.Currency))
                    ).ToList();

                    // Flags and subscribes only the first account that matches on type and
                    // currency.
                    if (objFindedAccount.Count() > 0)
                    {
                        objFindedAccount[0].ProductAccount.IsOverdueLoanDebtAccount = true;
                        objFindedAccount[0].ProductAccount.PropertyChanged += new PropertyChangedEventHandler(SelectedOverdueDebtAccount_PropertyChanged);
                    }
                }

                RaisePropertyChanged(() => SelectedOverdueDebtAccount);
            }

        }

        /// <summary>
        /// Returns null while there is no credit part. Otherwise each schedule item's StringID is
        /// parsed as an int, which throws FormatException if it is not numeric, and cast to
        /// RMethodOfCreditTypes. An item is kept where BitUtility.BitGet against
        /// CreditProductPart.MethodOfCredit returns true, and the result is sorted by name. Once
        /// built, the list is not refiltered by the getter.
        /// </summary>
        public List<IStandardCollectionItem> TypeOfRepaymentScheduleList
        {
            get
            {
                if (CreditProductPart != null && objTypeOfRepaymentScheduleList == null)
                {
                    objTypeOfRepaymentScheduleList = RStandardCollectionPull.GetStandardCollection(
                        RStandardCollectionTypes.TypeOfRepaymentLoanSchedule).Where(
                        (entry) => BitUtility.BitGet((RMethodOfCreditTypes)int.Parse(entry.StringID), CreditProductPart.MethodOfCredit)).
                        OrderBy((entry) => entry.Name).ToList();

                }
                return objTypeOfRepaymentScheduleList;
            }
            // The private setter lets code in this class replace the cached list, for example with
            // null to force a rebuild, while notifying the view.
            private set
            {
                objTypeOfRepaymentScheduleList = value;
                RaisePropertyChanged(() => TypeOfRepaymentScheduleList);
            }
        }

        #region ANNUITY PROPERTIES

        /// <summary>
        /// Перечень доступных формул аннуитетного графика
        /// </summary>
        public IDictionary<RAnnuityFormulaTypes, string> AnnuityFormulaTypeList
        {
            // Built once from the enum, with None removed so it cannot be offered as a formula.
            get
            {
                if (objAnnuityFormulaTypeList == null)
                {
                    objAnnuityFormulaTypeList = EnumUtility.GetDictionary<RAnnuityFormulaTypes>();
                    objAnnuityFormulaTypeList.Remove(RAnnuityFormulaTypes.None);
                }
                return objAnnuityFormulaTypeList;
            }
        }
        /// <summary>
        /// выбранная формула аннуитетного графика погашения
        /// </summary>
        public RAnnuityFormulaTypes SelectedAnnuityFormulaType
        {
            // A formula is reported only for the Annuity method with schedule type ID 4; every
            // other case gives None. When both flags are false the result is Standard. The
            // first-payment flag is tested before the first-and-last flag, so it takes precedence
            // if both are set.
            get
            {
                if (CreditProductPart != null)
                {
                    if (CreditProductPart.MethodOfCredit == RMethodOfCreditTypes.Annuity &&
                        CreditProductPart.ScheduleTypeOfLoanRepayment != null && CreditProductPart.ScheduleTypeOfLoanRepayment.ID == 4)
                    {
                        if (CreditProductPart.IsUseAnnuityFormulaWithFirstNotAnnuityPayment == false &&
                            CreditProductPart.IsUseAnnuityFormulaWithFirstAndLastNotAnnuityPayment == false)
                        {
                            return RAnnuityFormulaTypes.Standard;
                        }
                        else if (CreditProductPart.IsUseAnnuityFormulaWithFirstNotAnnuityPayment == true)
                        {
                            return RAnnuityFormulaTypes.FirstPaymentNotAnnuity;
                        }
                        else if (CreditProductPart.IsUseAnnuityFormulaWithFirstAndLastNotAnnuityPayment == true)
                        {
                            return RAnnuityFormulaTypes.FirstAndLastPaymentNotAnnuity;
                        }
                        else
                        {
                            return RAnnuityFormulaTypes.None;
                        }
                    }
                    else
                    {
                        return RAnnuityFormulaTypes.None;
                    }
                }
                return RAnnuityFormulaTypes.None;
            }
            set
            {
                // A value of 0 or None clears both flags. FirstPaymentNotAnnuity sets only the
                // first-payment flag, and any other value sets only the first-and-last flag. The
                // two flags are always written as a pair, so at most one ends up true. The setter
                // assumes CreditProductPart is set.
                if (value == 0 || value == RAnnuityFormulaTypes.None)
                {
                    CreditProductPart.IsUseAnnuityFormulaWithFirstAndLastNotAnnuityPayment = false;
                    CreditProductPart.IsUseAnnuityFormulaWithFirstNotAnnuityPayment = false;
                }
                else
                {
                    if (value == RAnnuityFormulaTypes.FirstPaymentNotAnnuity)
                    {
                        CreditProductPart.IsUseAnnuityFormulaWithFirstAndLastNotAnnuityPayment = false;
                        CreditProductPart.IsUseAnnuityFormulaWithFirstNotAnnuityPayment = true;
                    }
                    else
                    {
                        CreditProductPart.IsUseAnnuityFormulaWithFirstAndLastNotAnnuityPayment = true;
                        CreditProductPart.IsUseAnnuityFormulaWithFirstNotAnnuityPayment = false;
                    }
                }
                NotifyPropertyChanged(() => SelectedAnnuityFormulaType);
            }
        }
        #endregion
        #region SCHEDULE PROPERTIES

        public IDictionary<RScheduleSumRoundingTypes, string> ScheduleSumRoundingTypesList
        {
            get
            {
                // Built once from every value of the enum. Unlike the annuity and date-correction
                // dictionaries, no entry is removed.
                if (objScheduleSumRoundingTypesList == null)
                {
                    objScheduleSumRoundingTypesList = EnumUtility.GetDictionary<RScheduleSumRoundingTypes>();
                }
                return objScheduleSumRoundingTypesList;
            }
        }

        /// <summary>
        /// словарь методов корректировки дат договора
        /// </summary>
        public IDictionary<RDateCorrectionMethodsExtended, string> ScheduleLoanDateCorrectionMethodList
        {
            get
            {
                // The dictionary is built on first access and then reused for the lifetime of the
                // view model.
                if (objScheduleLoanDateCorrectionMethodList == null)
                {
                    objScheduleLoanDateCorrectionMethodList = EnumUtility.GetDictionary<RDateCorrectionMethodsExtended>();
                    // None is removed so users cannot choose it as a date correction
                    // method.
                    objScheduleLoanDateCorrectionMethodList.Remove(RDateCorrectionMethodsExtended.None);
                }
                return objScheduleLoanDateCorrectionMethodList;
            }
        }
        
        #endregion
        #endregion


        #endregion


    }

}

/*
 * Holds one repayment-order setting of a credit product: which debt type is repaid, in what order,
 * with which account types, currency, loan quality category, tariff and method of finding the
 * outstanding sum. Each reference is kept twice, as a saved numeric ID read through CheckLoad and
 * as an object resolved on first read from the business object factory or from a standard or user
 * collection. The object setters write the ID back and raise change notices for both properties.
 * The product link also listens to the product's own change events, so this setting follows the
 * product's ID, New and Deleted state. Two booleans are bits of one saved flags number, and
 * VirtCheckValue supplies the validation messages for the properties marked RValidateProperty.
 */
using System;
using QUARATOR.Core;
using QUARATOR.Core.Aspects;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;
using QUARATOR.Business.ProvisioningWithExternalIssue;
using QUARATOR.Business.Financial;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Collection;
using QUARATOR.BusinessFactory;
using QUARATOR.Logging;
using QUARATOR.TypeManager;

namespace QUARATOR.BankProduct.Product
{
    /// <summary>
    /// Saved through the repayment-order save procedure and deleted through the delete procedure;
    /// the operation, phase, employee and session context values go along as parameters.
    /// </summary>
    [RSavedProcedure("PRODUCT.RepaymentOrder_Save", AutoAddErrorParam = true, ThisOnly = true)]
    [RDeleteProcedure("PRODUCT.RepaymentOrder_Delete", AutoAddErrorParam = true, ThisOnly = true)]
    [RSavedClassProperty("", "p_bNew", "New")]
    [RContextParameter(RContextParameter.OPID, "p_nOPID", "p_nOPID")]
    [RContextParameter(RContextParameter.PHID, "p_nPHID", "p_nPHID")]
    [RContextParameter(RContextParameter.EMID, "p_nEMID", "p_nEMID")]
    [RContextParameter(RContextParameter.SEID, "p_nSEID", "p_nSEID")]
    public class RSettignUpRepaymentOnCredit : RBaseObject
    {
        /// <summary>
        /// The ID fields are the values mapped to the save procedure; each paired object field is
        /// filled on first read of its object property or by that property's setter, while the ID
        /// setters write only the ID field.
        /// </summary>
        private decimal nProductID;
        private RCreditProductPart objProduct;
        private decimal? nDebtAccountTypeID;
        private IAccountType objDebtAccountType;
        private decimal nCurrencyID;
        private ICurrency objCurrency;
        private decimal? nOutstandingSumCalcTypeID;
        private decimal? nOrderNumber;
        /// <summary>
        /// nARH backs the private ArchiveID, which is mapped for saving but raises no change
        /// notice.
        /// </summary>
        private decimal nARH;
        private decimal? nInterestAccountTypeID;
        private IAccountType objInterestAccountType;
        private decimal nRepaymentTypeID;
        private IStandardCollectionItem objRepaymentType;
        private decimal nLoanQualityCategoryID;
        private IStandardCollectionItem objLoanQualityCategory;
        /// <summary>
        /// nFlags packs two booleans: Bit0 is IsRepaymentFromEnsuringAccount and Bit1 is
        /// IsEarlyRepaymentAllowed.
        /// </summary>
        private decimal nFlags;
        private decimal? nTariffTypeID;
        private IStandardCollectionItem objTariffType;

        public RSettignUpRepaymentOnCredit()
            : base()
        {
        }

        /// <summary>
        /// The flag goes to the base constructor; the class attribute maps the New property to the
        /// save parameter p_bNew.
        /// </summary>
        public RSettignUpRepaymentOnCredit(bool p_bNew)
            : base(p_bNew)
        {
        }

        public RSettignUpRepaymentOnCredit(RCreditProductPart p_objProduct, bool p_bNew)
            : this(p_bNew)
        {
            // Going through the Product setter rather than the field copies the product's ID and
            // subscribes to its change events; passing a null product throws here.
            this.Product = p_objProduct;
        }

        /// <summary>
        /// One of the three values also passed to the delete procedure, together with
        /// RepaymentTypeID and LoanQualityCategoryID.
        /// </summary>
        [RSavedProperty("T48AGRC", "p_nAGRC", DeleteName = "p_nAGRC")]
        public decimal ProductID
        {
            get 
            {
                // Each saved-property getter in this class calls CheckLoad before returning its
                // field; the setters do not call it.
                this.CheckLoad();
                return this.nProductID;
            }
            set
            {
                this.nProductID = value;
                this.NotifyPropertyChanged(() => this.ProductID);
                // Product is notified as well because its value is resolved from the same ID.
                this.NotifyPropertyChanged(() => this.Product);
            }
        }

        public RCreditProductPart Product
        {
            get
            {
                // Resolved once: while objProduct is null and ProductID is positive, the factory
                // fetches the product by ID and this object subscribes to it; with ID 0 the getter
                // returns null and tries again on the next read.
                if (this.objProduct == null)
                {
                    if (this.ProductID > 0)
                    {
                        this.objProduct = RBusinessObjectFactory.Current.GetObject<RCreditProductPart>(this.ProductID);
                        this.objProduct.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(CreditProduct_PropertyChanged);
                    }
                }

                return this.objProduct;
            }
            set
            {
                // Null is rejected, so once a product is attached it can be replaced but not
                // cleared.
                if (value == null)
                    throw new ArgumentNullException("Не допустимое значение для свойства Product объекта класса RSettignUpRepaymentOnCredit");

                if (this.objProduct != value)
                {
                    // Detach from the old product first, so its later ID, New or Deleted changes
                    // no longer reach this setting.
                    if (this.objProduct != null)
                        this.objProduct.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(CreditProduct_PropertyChanged);

                    this.objProduct = value;
                    if (this.objProduct != null)
                    {
                        // The ID is copied at attach time; later ID changes of the product are
                        // copied by CreditProduct_PropertyChanged.
                        this.nProductID = this.objProduct.ID;
                        this.objProduct.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(CreditProduct_PropertyChanged);
                    }
                    else
                        this.nProductID = 0;

                    this.NotifyPropertyChanged(() => this.ProductID);
                    this.NotifyPropertyChanged(() => this.Product);
                }
            }
        }

        /// <summary>
        /// Keeps this setting in step with its product: a new product ID is copied into nProductID
        /// without a change notice, and a product turning New or Deleted marks this setting the
        /// same way. A product going back to not New or not Deleted leaves this setting unchanged,
        /// and any other property name is ignored.
        /// </summary>
        private void CreditProduct_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ID")
            {
                this.nProductID = this.Product.ID;
            }
            else if (e.PropertyName == "New")
            {
                if (this.Product.New)
                    this.New = true;
            }
            else if (e.PropertyName == "Deleted")
            {
                if (this.Product.Deleted)
                    this.Deleted = true;
            }
            else return;
        }

        /// <summary>
        /// Null means no debt account type; the collection's duplicate check compares this value as
        /// it is, so two nulls count as equal.
        /// </summary>
        [RSavedProperty("T48ACGN", "p_nACGN")]
        public decimal? DebtAccountTypeID
        {
            get
            {
                this.CheckLoad();
                return this.nDebtAccountTypeID;
            }
            set
            {
                this.nDebtAccountTypeID = value;
                this.NotifyPropertyChanged(() => this.DebtAccountTypeID);
                this.NotifyPropertyChanged(() => this.DebtAccountType);
            }
        }

        public IAccountType DebtAccountType
        {
            get
            {
                if (this.objDebtAccountType == null)
                {
                    // The lifted comparison is false for null, so a null or non-positive ID leaves
                    // the cached object null; HasValue then guards the Value call.
                    if (this.DebtAccountTypeID > 0 && this.DebtAccountTypeID.HasValue)
                    {
                        this.objDebtAccountType = RBusinessObjectFactory.Current.GetObject<IAccountType>(this.DebtAccountTypeID.Value);
                    }
                }

                return this.objDebtAccountType;
            }
            set
            {
                // Only a different instance is applied; assigning null sets the ID to null.
                if (this.objDebtAccountType != value)
                {
                    this.objDebtAccountType = value;
                    if (this.objDebtAccountType != null)
                        this.nDebtAccountTypeID = this.objDebtAccountType.ID;
                    else
                        this.nDebtAccountTypeID = null;

                    this.NotifyPropertyChanged(() => this.DebtAccountTypeID);
                    this.NotifyPropertyChanged(() => this.DebtAccountType);
                }
            }
        }

        [RSavedProperty("T48ACRC", "p_nACRC")]
        public decimal CurrencyID
        {
            get
            {
                this.CheckLoad();
                return this.nCurrencyID;
            }
            set
            {
                this.nCurrencyID = value;
                this.NotifyPropertyChanged(() => this.CurrencyID);
                this.NotifyPropertyChanged(() => this.Currency);
            }
        }

        public ICurrency Currency
        {
            get
            {
                if (this.objCurrency == null)
                {
                    // A CurrencyID of 0 means no currency, and the getter returns null without
                    // calling the factory.
                    if (this.CurrencyID > 0)
                    {
                        this.objCurrency = RBusinessObjectFactory.Current.GetObject<ICurrency>(this.CurrencyID);
                    }
                }

                return this.objCurrency;
            }
            set
            {
                // There is no equality check here, so assigning the same currency still raises
                // both notices; null sets the ID to 0.
                this.objCurrency = value; 
                if (this.objCurrency != null)
                    this.nCurrencyID = this.objCurrency.ID;
                else
                    this.nCurrencyID = 0;

                this.NotifyPropertyChanged(() => this.CurrencyID);
                this.NotifyPropertyChanged(() => this.Currency);
            }
        }

        /// <summary>
        /// Holds the numeric value of ROutstandingSumCalcTypes; OutstandingSumCalcType converts it
        /// in both directions.
        /// </summary>
        [RSavedProperty("T48OSTP", "p_nOSTP")]
        public decimal? OutstandingSumCalcTypeID
        {
            get
            {
                this.CheckLoad();
                return this.nOutstandingSumCalcTypeID;
            }
            set
            {
                this.nOutstandingSumCalcTypeID = value;
                this.NotifyPropertyChanged(() => this.OutstandingSumCalcTypeID);
                this.NotifyPropertyChanged(() => this.OutstandingSumCalcType);
            }
        }

        [RValidateProperty]
        public ROutstandingSumCalcTypes OutstandingSumCalcType
        {
            get
            {
                // A null ID reads as None, which VirtCheckValue reports as no method chosen; any
                // other value is cast straight to the enum.
                if (this.OutstandingSumCalcTypeID == null)
                    return ROutstandingSumCalcTypes.None;
                return (ROutstandingSumCalcTypes)this.OutstandingSumCalcTypeID.Value;
            }
            set
            {
                // None is stored as null rather than as its numeric value, so the saved parameter
                // is empty when no method is set.
                if (value == ROutstandingSumCalcTypes.None)
                    this.nOutstandingSumCalcTypeID = null;
                else
                    this.nOutstandingSumCalcTypeID = (decimal)value;

                // Each method keeps only the extra reference it uses: the debt-account-balance
                // methods clear both the interest account type and the tariff, the interest-debt
                // methods clear the tariff, and TariffDebtAccount clears the interest account
                // type. Any other value, None and TariffDebtAccountAndInterestAccountbalance
                // included, clears nothing. The clears go through the object setters, so they also
                // reset the saved IDs and raise their own notices.
                if (value == ROutstandingSumCalcTypes.DebtAccountBallance || value == ROutstandingSumCalcTypes.DebtAccountBallanceSectionalPeriods)
                {
                    this.InterestAccountType = null;
                    this.TariffType = null;
                }
                else if (value == ROutstandingSumCalcTypes.InterestDebtAccount || value == ROutstandingSumCalcTypes.InterestDebtAccountAndBalanceInterestAccountBalance)
                {
                    this.TariffType = null;
                }
                else if (value == ROutstandingSumCalcTypes.TariffDebtAccount)
                {
                    this.InterestAccountType = null;
                }

                this.NotifyPropertyChanged(() => this.OutstandingSumCalcTypeID);
                this.NotifyPropertyChanged(() => this.OutstandingSumCalcType);
            }
        }

        [RValidateProperty]
        [RSavedProperty("T48ORDR", "p_nORDR")]
        public decimal? OrderNumber
        {
            get
            {
                this.CheckLoad();
                return this.nOrderNumber;
            }
            set
            {
                this.nOrderNumber = value;
                this.NotifyPropertyChanged(() => this.OrderNumber);
            }
        }

        /// <summary>
        /// Saved under the column t48_arh; nothing in this class reads or writes it besides the
        /// saved-property mapping.
        /// </summary>
        [RSavedProperty("t48_arh", "p_nARH")]
        private decimal ArchiveID
        {
            get
            {
                this.CheckLoad();
                return this.nARH;
            }
            set
            {
                this.nARH = value;
            }
        }

        /// <summary>
        /// Private: callers change it through InterestAccountType; this setter notifies only the
        /// object property.
        /// </summary>
        [RSavedProperty("T48AAGN", "p_nAAGN")]
        private decimal? InterestAccountTypeID
        {
            get
            {
                this.CheckLoad();
                return this.nInterestAccountTypeID;
            }
            set 
            {
                this.nInterestAccountTypeID = value;
                this.NotifyPropertyChanged(() => this.InterestAccountType);
            }
        }

        public IAccountType InterestAccountType
        {
            get
            {
                if (this.objInterestAccountType == null)
                {
                    if (this.InterestAccountTypeID > 0 && this.InterestAccountTypeID.HasValue)
                    {
                        this.objInterestAccountType = RBusinessObjectFactory.Current.GetObject<IAccountType>(this.InterestAccountTypeID.Value);
                    }
                }

                return this.objInterestAccountType;
            }
            set
            {
                // Clearing it here is how OutstandingSumCalcType drops the interest account for
                // methods that don't use one; null sets the ID to null.
                if (this.objInterestAccountType != value)
                {
                    this.objInterestAccountType = value;
                    if (this.objInterestAccountType != null)
                        this.nInterestAccountTypeID = this.objInterestAccountType.ID;
                    else
                        this.nInterestAccountTypeID = null;

                    this.NotifyPropertyChanged(() => this.InterestAccountType);
                }
            }
        }

        /// <summary>
        /// Also a delete parameter, and the value the collection's duplicate checks collect and
        /// list in their messages.
        /// </summary>
        [RSavedProperty("T48CODE", "p_nCODE", DeleteName="p_nCODE")]
        public decimal RepaymentTypeID
        {
            get
            {
                this.CheckLoad();
                return this.nRepaymentTypeID;
            }
            set
            {
                this.nRepaymentTypeID = value;
                this.NotifyPropertyChanged(() => this.RepaymentTypeID);
                this.NotifyPropertyChanged(() => this.RepaymentType);
            }
        }

        public IStandardCollectionItem RepaymentType
        {
            get
            {
                if (this.objRepaymentType == null)
                {
                    // The ID is cast to int and looked up first in the user collection of account
                    // group types, then, if not found there, in the standard collection of debt
                    // types; if neither has it, the object stays null and the lookup repeats on
                    // the next read.
                    if (this.RepaymentTypeID > 0)
                    {
                        this.objRepaymentType = QUARATOR.Collection.RUserCollectionPull.GetUserCollection(RUserCollectionTypes.BranchGrattedCreditIssuanceAccountGroupType).FindByID((int)this.RepaymentTypeID);
                        if (this.objRepaymentType == null)
                            this.objRepaymentType = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.DebtTypeForCreditRepaymentOrderAndStreamIncoming).FindByID((int)this.RepaymentTypeID);
                    }
                }

                return this.objRepaymentType;
            }
            set
            {
                // Null throws only when it differs from the cached item; with nothing cached,
                // assigning null changes nothing and raises no notice.
                if (this.objRepaymentType != value)
                {
                    if (value == null)
                        throw new ArgumentNullException("Не допустимое значение для свойства RepaymentType объекта класса RSettignUpRepaymentOnCredit");

                    this.objRepaymentType = value;
                    if (this.objRepaymentType != null)
                        this.nRepaymentTypeID = this.objRepaymentType.ID;

                    this.NotifyPropertyChanged(() => this.RepaymentTypeID);
                    this.NotifyPropertyChanged(() => this.RepaymentType);
                }
            }
        }

        [RSavedProperty("T48RGRC", "p_nRGRC", DeleteName = "p_nRGRC")]
        public decimal LoanQualityCategoryID
        {
            get
            {
                this.CheckLoad();
                return this.nLoanQualityCategoryID;
            }
            set
            {
                this.nLoanQualityCategoryID = value;
                this.NotifyPropertyChanged(() => this.LoanQualityCategoryID);
                this.NotifyPropertyChanged(() => this.LoanQualityCategory);
            }
        }

        public IStandardCollectionItem LoanQualityCategory
        {
            get
            {
                if (this.objLoanQualityCategory == null)
                {
                    if (this.LoanQualityCategoryID > 0)
                    {
                        // Resolved from the standard credit quality category collection; a
                        // non-positive ID gives null.
                        this.objLoanQualityCategory = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.CreditQualityCategory).FindByID((int)this.LoanQualityCategoryID);
                    }
                }

                return this.objLoanQualityCategory;
            }
            set
            {
                // Null always throws, and there is no equality check, so assigning the same item
                // again still raises both notices.
                if (value != null)
                {
                    this.objLoanQualityCategory = value;
                    this.nLoanQualityCategoryID = this.objLoanQualityCategory.ID;
                }
                else
                    throw new ArgumentNullException("Не допустимое значение для свойства LoanQualityCategory объекта класса RSettignUpRepaymentOnCredit");

                this.NotifyPropertyChanged(() => this.LoanQualityCategoryID);
                this.NotifyPropertyChanged(() => this.LoanQualityCategory);
            }
        }

        /// <summary>
        /// Private: the bits are reached through the two boolean properties, and any write notifies
        /// both of them since either bit may have changed.
        /// </summary>
        [RSavedProperty("T48FLAG", "p_nFLAG")]
        private decimal Flags
        {
            get
            {
                this.CheckLoad();
                return this.nFlags;
            }
            set
            {
                this.nFlags = value;
                this.NotifyPropertyChanged(() => this.IsRepaymentFromEnsuringAccount);
                this.NotifyPropertyChanged(() => this.IsEarlyRepaymentAllowed);
            }
        }

        /// <summary>
        /// Casts between the saved decimal and the bit enum so BitUtility can work on typed flags;
        /// writes go through Flags and so raise its notices.
        /// </summary>
        private RSettignUpRepaymentOnCreditProperties FlagsEnumeration
        {
            get
            {
                return (RSettignUpRepaymentOnCreditProperties)this.Flags;
            }
            set
            {
                this.Flags = (decimal)value;
            }
        }

        public bool IsRepaymentFromEnsuringAccount
        {
            get
            {
                return BitUtility.BitGet(this.FlagsEnumeration, RSettignUpRepaymentOnCreditProperties.Bit0);
            }
            set
            {
                // An unchanged value is skipped, so Flags is not rewritten and no notice fires; a
                // change is applied through BitUtility.SetFlag and stored back through Flags.
                if (value != this.IsRepaymentFromEnsuringAccount)
                {
                    this.FlagsEnumeration = BitUtility.SetFlag(this.FlagsEnumeration, RSettignUpRepaymentOnCreditProperties.Bit0, value);
                    this.NotifyPropertyChanged(() => this.IsRepaymentFromEnsuringAccount);
                }
            }
        }

        public bool IsEarlyRepaymentAllowed
        {
            get
            {
                return BitUtility.BitGet(this.FlagsEnumeration, RSettignUpRepaymentOnCreditProperties.Bit1);
            }
            set
            {
                if (value != this.IsEarlyRepaymentAllowed)
                {
                    this.FlagsEnumeration = BitUtility.SetFlag(this.FlagsEnumeration, RSettignUpRepaymentOnCreditProperties.Bit1, value);
                    this.NotifyPropertyChanged(() => this.IsEarlyRepaymentAllowed);
                }
            }
        }

        /// <summary>
        /// Null means no tariff; VirtCheckValue requires a tariff only for the two tariff-based
        /// calculation methods.
        /// </summary>
        [RSavedProperty("T48TSPC", "p_nTSPC")]
        public decimal? TariffTypeID
        {
            get
            {
                this.CheckLoad();
                return this.nTariffTypeID;
            }
            set
            {
                this.nTariffTypeID = value;
                this.NotifyPropertyChanged(() => this.TariffTypeID);
                this.NotifyPropertyChanged(() => this.TariffType);
            }
        }

        [RValidateProperty]
        public IStandardCollectionItem TariffType
        {
            get
            {
                if (this.objTariffType == null)
                {
                    // Only IDs above 1 are looked up, so a TariffTypeID of 0 or 1 gives no tariff
                    // object while the ID itself stays stored. The standard tariff collection is
                    // tried first, then the user collection of product repayment-order tariffs.
                    if (this.TariffTypeID > 1 && this.TariffTypeID.HasValue)
                    {
                        this.objTariffType = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.CreditRepaymentOrderTariffType).FindByID((int)this.TariffTypeID.Value);
                        if (this.objTariffType == null)
                            this.objTariffType = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.CR_ProductRepaymentOrder_TariffType).FindByID((int)this.TariffTypeID.Value);
                    }
                }

                return this.objTariffType;
            }
            set
            {
                if (this.objTariffType != value)
                {
                    // Clearing it here is how OutstandingSumCalcType drops the tariff for methods
                    // that don't use one.
                    this.objTariffType = value;
                    if (this.objTariffType != null)
                        this.nTariffTypeID = this.objTariffType.ID;
                    else
                        this.nTariffTypeID = null;

                    this.NotifyPropertyChanged(() => this.TariffTypeID);
                    this.NotifyPropertyChanged(() => this.TariffType);
                }
            }
        }

        /// <summary>
        /// Property names are matched case-insensitively; base errors are kept and each rule adds
        /// at most one message. The calculation-method rule checks propValue, the tariff rule
        /// checks propValue against the current method, and the order rule reads the OrderNumber
        /// property instead of propValue. Example: a null tariff with TariffDebtAccount gives the
        /// missing-tariff error, while a null tariff with InterestDebtAccount gives none.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection res = base.VirtCheckValue(propName, propValue);

            if (string.Compare(propName, "OutstandingSumCalcType", true) == 0)
            {
                // propValue is cast directly, so it must hold an ROutstandingSumCalcTypes value; a
                // null would throw here.
                ROutstandingSumCalcTypes r = (ROutstandingSumCalcTypes)propValue;
                if (r == ROutstandingSumCalcTypes.None)
                {
                    res.Add(new RError("TEXT", "Не выбран способ определения суммы погашения"));
                }
            }
            else if (string.Compare(propName, "TariffType", true) == 0)
            {
                IStandardCollectionItem r = propValue as IStandardCollectionItem;
                if (r == null && (this.OutstandingSumCalcType == ROutstandingSumCalcTypes.TariffDebtAccountAndInterestAccountbalance || this.OutstandingSumCalcType == ROutstandingSumCalcTypes.TariffDebtAccount))
                {
                    res.Add(new RError("TEXT", "Не выбран тариф"));
                }
            }
            else if (string.Compare(propName, "OrderNumber", true) == 0)
            {
                if (this.OrderNumber == null)
                {
                    res.Add(new RError("TEXT", "Не выбран порядок погашения"));
                }
            }

            return res;
        }
    }
}

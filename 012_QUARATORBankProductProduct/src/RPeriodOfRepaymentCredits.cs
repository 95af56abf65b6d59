/*
 * Models one threshold period of principal debt repayment for a credit product, together with its
 * collection. A period keeps its product's ID and subscribes to the product's PropertyChanged.
 * Through it, new-state, ID, credit flag and currency changes flow into the period: a currency
 * change re-encodes the stored amount. The amount is persisted in minimal currency units and
 * exposed in major units through the product's currency. Property checks run in VirtCheckValue.
 * The collection reads rows by product ID and attaches its product to every row it loads.
 */
using System;
using System.Data;
using QUARATOR.AccountPlan.Models;
using QUARATOR.AccountPlan;
using QUARATOR.BankProduct.Product;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.BusinessFactory;
using QUARATOR.Core;
using QUARATOR.Core.Logging;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Core.RPC;
using QUARATOR.Facilities;
using QUARATOR.Money;
using System.ComponentModel;

namespace QUARATOR.BankProduct.Product
{
	/// <summary>Период погашения основного долга</summary>
	[RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.Input)]
	[RContextParameter(RContextParameter.OPID, "p_nOPID", "p_nOPID")]
	[RLoadProcedure("PRODUCT.DUMMY", AutoAddErrorParam = false)]
	[RContextParameter(RContextParameter.EMID, "p_nEMID", "p_nEMID")]
	[RDeleteProcedure("PRODUCT.CredDebtRepayPeriod_Delete", ThisOnly = true, AutoAddErrorParam = true)]
	[RSavedProcedure("PRODUCT.CredDebtRepayPeriod_Save", ThisOnly = true, AutoAddErrorParam = true)]
	[RContextParameter(RContextParameter.SEID, "p_nSEID", "p_nSEID")]
	[RContextParameter(RContextParameter.PHID, "p_nPHID", "p_nPHID")]
    public class RPeriodOfRepaymentCredits : RBaseObject
    {

        #region Поля класса

        /// <summary>
        /// Saved product ID; the Product setter and the ID change handler keep it in step with
        /// objProduct without going through ProductID's setter.
        /// </summary>
        private decimal nProductID;
        private RProductBase objProduct;
        /// <summary>
        /// Debt threshold in minimal currency units, which is the value actually saved.
        /// </summary>
        private decimal? nDebtAmountInMinimalUnit;
        private string sDebtRepaymentPeriodUnitTypeID;
        private IStandardCollectionItem objDebtRepaymentPeriodUnitType;
        private decimal? nDebtRepaymentPeriodUnitCount;
        private decimal nARH;
        private decimal? nDebtRepaymentPeriodDayOffset;

        #endregion

        #region Конструкторы
        
		public RPeriodOfRepaymentCredits()
        {
		}
        
        public RPeriodOfRepaymentCredits(bool _new)
        {
            this.New = _new;
        }

        /// <summary>
        /// Assigning Product here subscribes to its change events and copies its ID, so
        /// p_objProduct must not be null.
        /// </summary>
        public RPeriodOfRepaymentCredits(RProductBase p_objProduct, bool p_bNew)
            : base(p_bNew)
        {
            this.Product = p_objProduct;
        }

        #endregion

        #region Свойства

        [RSavedProperty("T47AGRC", "p_nAGRC", DeleteName = "p_nAGRC")]
        private decimal ProductID
        {
            get
            {
                this.CheckLoad();
                return nProductID;
            }
            set
            {
                // Setting the ID drops the cached product, so the next Product read fetches it
                // again from the business object factory.
                nProductID = value;
                objProduct = null;
                this.NotifyPropertyChanged(() => Product);
            }
        }

        public RProductBase Product
        {
            get
            {
                // The product is fetched lazily only for a positive ID; for zero or less the
                // getter returns whatever is cached, possibly null.
                if (objProduct == null && this.ProductID > 0)
                {
                    objProduct = RBusinessObjectFactory.Current.GetObject<RProductBase>(ProductID);
                    objProduct.PropertyChanged += new PropertyChangedEventHandler(Product_PropertyChanged);
                }

                return objProduct;
            }
            set
            {
                // Null is rejected; the old product's handler is removed first so that a period
                // listens to one product at a time.
                if (value != null)
                {
                    if (objProduct != null)
                    {
                        objProduct.PropertyChanged -= new PropertyChangedEventHandler(Product_PropertyChanged);
                    }

                    objProduct = value;
 
                    if (objProduct != null)
                    {
                        // Writes the field rather than ProductID, whose setter would clear the
                        // product just assigned.
                        this.nProductID = this.Product.ID;
                        objProduct.PropertyChanged += new PropertyChangedEventHandler(Product_PropertyChanged);
                    }
                    else
                    {
                        this.nProductID = 0;
                    }
                }
                else
                {
                    throw new ArgumentNullException("Не допустимое значение для свойства Product объекта класса Период погашения основного долга");
                }

                this.NotifyPropertyChanged(() => Product);
            }
        }

        /// <summary>
        /// Keeps the period consistent with its owning product as that product changes.
        /// </summary>
        void Product_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "New":
                    // Only turns New on; a product that stops being new does not clear the
                    // period's New flag.
                    if (this.Product.New)
                    {
                        this.New = true;
                    }
                    break;
                case "ID":
                    this.nProductID = this.Product.ID;
                    break;
                // The period row is undeleted while the product is a credit and marked deleted
                // otherwise, so its save or delete follows the product's IsCredit flag.
                case "IsCredit":
                    if (this.Product.IsCredit)
                    {
                        this.Deleted = false;
                    }
                    else
                    {
                        this.Deleted = true;
                    }

                    break;
                case "Currency":
                    // Re-encodes the stored minimal-unit amount with the product's
                    // EncodeAmountIntoNewCurrency, converting to double and back; the assignment
                    // notifies DebtAmount.
                    this.DebtAmountInMinimalUnit = (decimal?)this.Product.EncodeAmountIntoNewCurrency((double?)this.DebtAmountInMinimalUnit);
                    break;
            }

        }

        [RSavedProperty("T47THMS", "p_nTHMS", DeleteName = "p_nTHMS")]
        private decimal? DebtAmountInMinimalUnit
        {
            get
            {
                this.CheckLoad();
                return nDebtAmountInMinimalUnit;
            }
            set
            {
                // Notifies DebtAmount, the public major-unit view of this value.
                nDebtAmountInMinimalUnit = value;
                this.NotifyPropertyChanged(() => this.DebtAmount);
            }
        }

        [RValidateProperty]
        public decimal? DebtAmount
        {
            get
            {
                // Major units are minimal units times the currency's CRCF, rounded to CRRM
                // decimals: with CRCF 0.01 and CRRM 2, 12345 becomes 123.45. Product and its
                // Currency must be set.
                if (this.DebtAmountInMinimalUnit != null)
                {
                    return Math.Round(this.DebtAmountInMinimalUnit.Value * this.Product.Currency.CRCF, this.Product.Currency.CRRM);
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (value != null)
                {
                    // The inverse conversion is rounded to whole minimal units: with CRCF 0.01,
                    // 123.456 gives 12345.6 and is stored as 12346.
                    this.nDebtAmountInMinimalUnit = Math.Round(value.Value / this.Product.Currency.CRCF, 0);

                }
                else
                {
                    this.nDebtAmountInMinimalUnit = null;
                }

                this.NotifyPropertyChanged(() => this.DebtAmount);
            }
        }

        [RSavedProperty("T47UTMV", "p_nUTMV")]
        private string DebtRepaymentPeriodUnitTypeID
        {
            get
            {
                this.CheckLoad();
                return sDebtRepaymentPeriodUnitTypeID;
            }
            set
            {
                sDebtRepaymentPeriodUnitTypeID = value;
                // Clears the cached item so the getter resolves the new ID.
                this.objDebtRepaymentPeriodUnitType = null;
                this.NotifyPropertyChanged(() => DebtRepaymentPeriodUnitType);
            }
        }

        public IStandardCollectionItem DebtRepaymentPeriodUnitType
        {
            get
            {
                if (objDebtRepaymentPeriodUnitType == null)
                {
                    // An extra item with ID 0 is added to the unit-type list before the search, so
                    // a stored ID matching that item resolves along with the standard unit types;
                    // this runs only while nothing is cached.
                    RStandardCollectionItem LocalItem = new RStandardCollectionItem(0, string.Empty, "Срок договора", "Срок договора");
                    IStandardCollection tmpColl = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.LOAN_PERIOD_GRACE_PERIODE_UNIT_TYPE);
                    tmpColl.Add(LocalItem);

                    this.objDebtRepaymentPeriodUnitType = tmpColl.FindByID(DebtRepaymentPeriodUnitTypeID);
                }

                return this.objDebtRepaymentPeriodUnitType;
            }
            set
            {
                if (value != null)
                {
                    // Choosing a unit type clears the unit count and the day offset through their
                    // setters, so both raise notifications and must be entered again; setting null
                    // leaves them as they are.
                    this.sDebtRepaymentPeriodUnitTypeID = value.StringID;
                    this.DebtRepaymentPeriodUnitCount = null;
                    this.DebtRepaymentPeriodDayOffset = null;
                }
                else
                {
                    this.sDebtRepaymentPeriodUnitTypeID = string.Empty;
                }

                this.objDebtRepaymentPeriodUnitType = value;
                this.NotifyPropertyChanged(() => DebtRepaymentPeriodUnitType);
            }
        }

        [RSavedProperty("T47UTMN", "p_nUTMN")]
        [RValidateProperty]
        public decimal? DebtRepaymentPeriodUnitCount
        {
            get
            {
                this.CheckLoad();
                return nDebtRepaymentPeriodUnitCount;
            }
            set
            {
                nDebtRepaymentPeriodUnitCount = value;
                this.NotifyPropertyChanged(() => DebtRepaymentPeriodUnitCount);
            }
        }

        /// <summary>
        /// Archive value saved with the row; its setter raises no notification.
        /// </summary>
        [RSavedProperty("t47_arh", "p_nARH")]
        private decimal ArchiveID
        {
            get
            {
                this.CheckLoad();
                return nARH;
            }
            set
            {
                nARH = value;
            }
        }

        [RSavedProperty("T47DOFS", "p_nDOFS")]
        [RValidateProperty]
        public decimal? DebtRepaymentPeriodDayOffset
        {
            get
            {
                this.CheckLoad();
                return nDebtRepaymentPeriodDayOffset;
            }
            set
            {
                nDebtRepaymentPeriodDayOffset = value;
                this.NotifyPropertyChanged(() => DebtRepaymentPeriodDayOffset);
            }
        }

        /// <summary>
        /// Adds range errors for three properties, matched by name without regard to case, on top
        /// of the base checks.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection result = base.VirtCheckValue(propName, propValue);

            if (String.Compare(propName, "DebtRepaymentPeriodDayOffset", true) == 0)
            {
                decimal? value = propValue as decimal?;
                // The offset must be null or within -999..999 inclusive: 999 passes, while 1000
                // and -1000 fail.
                if ((value < -999 || value > 999) && value != null)
                {
                    result.Add(
                        new RError(
                            "TEXT",
                            "Смещение в днях для периода погашения ссуды должно быть в диапазоне от -999 до 999"
                        )
                    );
                }
            }
            else if (String.Compare(propName, "DebtRepaymentPeriodUnitCount", true) == 0)
            {
                decimal? value = propValue as decimal?;
                // A negative unit count is rejected; null and zero pass.
                if (value < 0 && value != null)
                {
                    result.Add(
                        new RError(
                            "TEXT",
                            "Не задано количество единиц для периода погашения основного долга"
                        )
                    );
                }
            }
            else if (String.Compare(propName, "DebtAmount", true) == 0)
            {
                decimal? value = propValue as decimal?;
                // Unlike the other two checks, a null amount is an error here, so a threshold
                // amount is required and must be zero or more.
                if ((value < 0 && value != null) || (value == null))
                {
                    result.Add(
                        new RError(
                            "TEXT",
                            "Сумма для пороговых периодов погашения основого долга должна быть >= 0"
                        )
                    );
                }
            }

            return result;
        }


        #endregion

    }


	/// <summary>
	/// Reads the periods of one product; the product ID is passed to the read procedure as p_nAGRC.
	/// </summary>
	[RReadCollection("PRODUCT.CredDebtRepayPeriod_GetLstCRS", AutoAddErrorParam = false)]
	public class RPeriodOfRepaymentCreditsCollection : RBaseObjectCollection<RPeriodOfRepaymentCredits>
    {
        #region Поля класса

        private RProductBase objProduct;

        #endregion

        #region Конструкторы

        public RPeriodOfRepaymentCreditsCollection()
            : base()
        {
        }

        public RPeriodOfRepaymentCreditsCollection(RProductBase p_objProduct)
            : base()
        {
            this.Product = p_objProduct;
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Null when no product is attached.
        /// </summary>
        [RServiceProperty("p_nAGRC")]
        private Decimal? ProductID
        {
            get
            {
                if (this.Product == null)
                {
                    return null;
                }

                return this.Product.ID;
            }
        }

        private RProductBase Product
        {
            get
            {
                return objProduct;
            }
            set
            {
                this.objProduct = value;
            }
        }

        #endregion

        #region Методы

        public override void Load(IRSaveProvider provider)
        {
            // After the rows are read, each one gets this collection's product and so subscribes
            // to its changes; Product must be set, because the item setter throws on null.
            base.Load(provider);

            foreach (RPeriodOfRepaymentCredits item in this)
            {
                item.Product = this.Product;
            }
        }

        public void FullLoad()
        {
            // Loads only if not yet loaded, then fully loads every period.
            if (!this.IsLoad)
            {
                this.Load();
            }

            foreach (RPeriodOfRepaymentCredits item in this)
            {
                item.FullLoad();
            }
        }

        #endregion
    }
}

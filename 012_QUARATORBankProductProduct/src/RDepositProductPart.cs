using System;
using System.ComponentModel;
using System.Data;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.BankProduct.Product
{
    /// <summary>
    /// The deposit conditions of a bank product, loaded and saved under the product's ID and kept
    /// in step with the product as RBankGuaranteesProductPart is: it is deleted when the product
    /// stops being a deposit. A negative extra inpayment amount, and a zero day or period count,
    /// stand for a value that is not set.
    /// </summary>
    [RLoadProcedureAttribute("PRODUCT.Deposit_GetCRS", AutoAddErrorParam = false, ThisOnly = true)]
    [RSavedProcedureAttribute("PRODUCT.Deposit_Save", AutoAddErrorParam = true, ThisOnly = true)]
    [RDeleteProcedureAttribute("PRODUCT.Deposit_Delete", AutoAddErrorParam = true, ThisOnly = true)]
    [RContextParameter(RContextParameter.OPID, "p_nOPID", "p_nOPID")]
    [RContextParameter(RContextParameter.PHID, "p_nPHID", "p_nPHID")]
    [RContextParameter(RContextParameter.EMID, "p_nEMID", "p_nEMID")]
    [RContextParameter(RContextParameter.SEID, "p_nSEID", "p_nSEID")]
    [RSavedClassProperty("", "p_bNew", "New", SavedDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Decimal)]
    [RSavedClassProperty("p_nAGRC", "p_nAGRC", "ID", LoadDirection = ParameterDirection.Input, LoadOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Decimal)]
    public class RDepositProductPart : RObject
    {
        #region Fields

        RProductBase objOwnerProduct;
        decimal nMinDepositAmount;
        Nullable<decimal> nMinBallanceAmount;
        Nullable<decimal> nMaxBalanceAmount;
        Nullable<decimal> nMaintenanceMarginRequirementPercentage;
        decimal nMinExtraInpaymentsAmount = -1;
        decimal nMaxExtraInpaymentsAmount = -1;
        decimal nInterestIssuanceDays;
        Nullable<decimal> nInterestCapitalizationPeriodUnitCount;
        Nullable<decimal> nProlongMaxCount;
        Nullable<decimal> nRenewProductID;
        RProductBase objRenewProduct;

        #endregion Fields

        #region Constructors

        public RDepositProductPart() : base()
        {
        }

        /// <param name="p_objProduct">Продукт-владелец данных.</param>
        public RDepositProductPart(RProductBase p_objProduct) : this()
        {
            this.OwnerProduct = p_objProduct;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Продукт-владелец данных; New, Deleted and ID follow it.
        /// </summary>
        public RProductBase OwnerProduct
        {
            get { return this.objOwnerProduct; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("Не допустимое значение для свойства OwnerProduct объекта класса Депозит");
                if (this.objOwnerProduct != null)
                    this.objOwnerProduct.PropertyChanged -= Product_PropertyChanged;
                this.objOwnerProduct = value;
                this.New = this.objOwnerProduct.New;
                this.Deleted = this.objOwnerProduct.Deleted;
                this.ID = this.objOwnerProduct.ID;
                this.objOwnerProduct.PropertyChanged += Product_PropertyChanged;
                NotifyPropertyChanged(() => this.OwnerProduct);
            }
        }

        void Product_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "New")
            {
                if (this.OwnerProduct.New)
                    this.New = true;
            }
            else if (e.PropertyName == "ID")
            {
                this.ID = this.OwnerProduct.ID;
            }
            else if (e.PropertyName == "IsDeposit")
            {
                this.Deleted = !this.OwnerProduct.IsDeposit;
            }
        }

        /// <summary>
        /// Минимальная сумма вклада
        /// </summary>
        [RSavedProperty("T34MIND", "p_nMIND")]
        public decimal MinDepositAmount
        {
            get { CheckLoad(); return nMinDepositAmount; }
            set { nMinDepositAmount = value; NotifyPropertyChanged(() => this.MinDepositAmount); }
        }

        /// <summary>
        /// Минимальный остаток
        /// </summary>
        [RSavedProperty("T34MINB", "p_nMINB")]
        public Nullable<decimal> MinBallanceAmount
        {
            get { CheckLoad(); return nMinBallanceAmount; }
            set { nMinBallanceAmount = value; NotifyPropertyChanged(() => this.MinBallanceAmount); }
        }

        /// <summary>
        /// Максимальный остаток
        /// </summary>
        [RSavedProperty("T34MAXB", "p_nMAXB")]
        public Nullable<decimal> MaxBalanceAmount
        {
            get { CheckLoad(); return nMaxBalanceAmount; }
            set { nMaxBalanceAmount = value; NotifyPropertyChanged(() => this.MaxBalanceAmount); }
        }

        /// <summary>
        /// Неснижаемый остаток в процентах от суммы вклада
        /// </summary>
        [RSavedProperty("T34MMRP", "p_nMMRP")]
        public Nullable<decimal> MaintenanceMarginRequirementPercentage
        {
            get { CheckLoad(); return nMaintenanceMarginRequirementPercentage; }
            set { nMaintenanceMarginRequirementPercentage = value; NotifyPropertyChanged(() => this.MaintenanceMarginRequirementPercentage); }
        }

        /// <summary>
        /// Минимальная сумма дополнительного взноса; -1 when not set
        /// </summary>
        [RSavedProperty("T34MINE", "p_nMINE")]
        public decimal MinExtraInpaymentsAmount
        {
            get { CheckLoad(); return nMinExtraInpaymentsAmount; }
            set { nMinExtraInpaymentsAmount = value; NotifyPropertyChanged(() => this.MinExtraInpaymentsAmount); }
        }

        /// <summary>
        /// Максимальная сумма дополнительного взноса; -1 when not set
        /// </summary>
        [RSavedProperty("T34MAXE", "p_nMAXE")]
        public decimal MaxExtraInpaymentsAmount
        {
            get { CheckLoad(); return nMaxExtraInpaymentsAmount; }
            set { nMaxExtraInpaymentsAmount = value; NotifyPropertyChanged(() => this.MaxExtraInpaymentsAmount); }
        }

        /// <summary>
        /// Количество дней в году, за которые начисляются проценты; 0 when not set
        /// </summary>
        [RSavedProperty("T34DAYS", "p_nDAYS")]
        public decimal InterestIssuanceDays
        {
            get { CheckLoad(); return nInterestIssuanceDays; }
            set { nInterestIssuanceDays = value; NotifyPropertyChanged(() => this.InterestIssuanceDays); }
        }

        /// <summary>
        /// Периодичность капитализации процентов; 0 for no capitalization
        /// </summary>
        [RSavedProperty("T34CAPP", "p_nCAPP")]
        public Nullable<decimal> InterestCapitalizationPeriodUnitCount
        {
            get { CheckLoad(); return nInterestCapitalizationPeriodUnitCount; }
            set { nInterestCapitalizationPeriodUnitCount = value; NotifyPropertyChanged(() => this.InterestCapitalizationPeriodUnitCount); }
        }

        /// <summary>
        /// Максимальное количество пролонгаций; none or 0 leaves the agreement to the renew product
        /// </summary>
        [RSavedProperty("T34PRLC", "p_nPRLC")]
        public Nullable<decimal> ProlongMaxCount
        {
            get { CheckLoad(); return nProlongMaxCount; }
            set { nProlongMaxCount = value; NotifyPropertyChanged(() => this.ProlongMaxCount); }
        }

        [RSavedProperty("T34RNWP", "p_nRNWP")]
        private Nullable<decimal> RenewProductID
        {
            get { CheckLoad(); return nRenewProductID; }
            set { nRenewProductID = value; objRenewProduct = null; }
        }

        /// <summary>
        /// Продукт, на который переоформляется вклад по окончании срока; read once by its ID
        /// </summary>
        public RProductBase RenewProduct
        {
            get
            {
                if (objRenewProduct == null && RenewProductID.HasValue && RenewProductID.Value != 0)
                    objRenewProduct = RBusinessObjectFactory.Current.GetObject<RProductBase>((int)RenewProductID.Value);
                return objRenewProduct;
            }
            set
            {
                objRenewProduct = value;
                nRenewProductID = value == null ? (decimal?)null : value.ID;
                NotifyPropertyChanged(() => this.RenewProduct);
            }
        }

        #endregion Properties
    }
}

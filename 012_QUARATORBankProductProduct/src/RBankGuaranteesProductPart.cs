/*
 * Holds a product's bank guarantee settings: a default loan quality category, minimum and maximum
 * guarantee amounts, and a flag word whose two bits select which amount is the default. The object
 * binds to an owner product, copies its New, Deleted and ID state, and then follows the owner's
 * PropertyChanged events so the two stay in step. Amounts are stored as whole minimal units and
 * converted through the owner's currency on each public read and write, so OwnerProduct and its
 * Currency must be set before any amount is touched. The public amount and default type setters
 * raise PropertyChanged for every property whose validity they can affect, and VirtCheckValue
 * checks those properties against each other.
 */
using System;
using System.ComponentModel;
using System.Data;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.BankProduct.Product
{
    /// <summary>
    /// The attributes bind loading, saving and deleting to the named stored procedures, add the
    /// context parameters, and pass ID as p_nAGRC on load and save and New as p_bNew on save.
    /// </summary>
    [RLoadProcedureAttribute("PRODUCT.BankGuarantees_GetCRS", AutoAddErrorParam = false, ThisOnly = true)]
    [RSavedProcedureAttribute("PRODUCT.BankGuarantees_Save", AutoAddErrorParam = true, ThisOnly = true)]
    [RDeleteProcedureAttribute("PRODUCT.BankGuarantees_Delete", AutoAddErrorParam = true, ThisOnly = true)]
    [RContextParameter(RContextParameter.OPID, "p_nOPID", "p_nOPID")]
    [RContextParameter(RContextParameter.PHID, "p_nPHID", "p_nPHID")]
    [RContextParameter(RContextParameter.EMID, "p_nEMID", "p_nEMID")]
    [RContextParameter(RContextParameter.SEID, "p_nSEID", "p_nSEID")]
    [RSavedClassProperty("", "p_bNew", "New", SavedDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Decimal)]
    [RSavedClassProperty("p_nAGRC", "p_nAGRC", "ID", LoadDirection = ParameterDirection.Input, LoadOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Decimal)]
    public class RBankGuaranteesProductPart : RObject
    {
        #region Fields

        /// <summary>
        /// Закрытая переменная-член для хранения значения свойства <see cref="P:OwnerProduct"/>.
        /// </summary>
        RProductBase objOwnerProduct;

        /// <summary>
        /// Закрытая переменная-член для хранения значения свойства <see cref="P:DefaultLoanQualityCategoryID"/>.
        /// </summary>
        Nullable<int> nDefaultLoanQualityCategoryID;

        /// <summary>
        /// Закрытая переменная-член для хранения значения свойства <see cref="P:MinBankGuaranteesAmountInMinimalUnits"/>.
        /// </summary>
        decimal nMinBankGuaranteesAmountInMinimalUnits;

        /// <summary>
        /// Закрытая переменная-член для хранения значения свойства <see cref="P:MaxBankGuaranteesAmountInMinimalUnits"/>.
        /// </summary>
        decimal nMaxBankGuaranteesAmountInMinimalUnits;

        /// <summary>
        /// Закрытая переменная-член для хранения значения свойства <see cref="P:Properties"/>.
        /// </summary>
        decimal nProperties;

        /// <summary>
        /// Идентификатор архива
        /// </summary>
        decimal nARH;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public RBankGuaranteesProductPart() : base()
        {
        }

        /// <summary>
        /// Конструктор для создания объекта <see cref="RBankGuaranteesProductPart"/> с заданными параметрами.
        /// </summary>
        /// <param name="p_objProduct">Продукт-владелец данных.</param>
        public RBankGuaranteesProductPart(RProductBase p_objProduct) : this()
        {
            // Goes through the OwnerProduct setter rather than the field, so a null product throws
            // here and the new part takes the owner's New, Deleted and ID at once.
            this.OwnerProduct = p_objProduct;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Получение или задание продукта-владелеца данных.
        /// </summary>
        public RProductBase OwnerProduct
        {
            get { return this.objOwnerProduct; }
            set
            {
                // A null owner is rejected with ArgumentNullException before anything changes, so
                // the existing subscription and state stay as they were.
                if (value != null)
                {
                    // Unsubscribes from the previous owner first; otherwise that owner's later
                    // New, ID or IsBankGuarantees changes would still rewrite this part after it
                    // has been moved to another product.
                    if (this.objOwnerProduct != null)
                        this.objOwnerProduct.PropertyChanged -= Product_PropertyChanged;
                    this.objOwnerProduct = value;
                    if (this.objOwnerProduct != null)
                    {
                        // технологическая вставка необходимая для синхронизации состояний объектов,
                        // чтобы порядок вызова методов New, Delete и ID не был критичен
                        this.New = this.objOwnerProduct.New;
                        this.Deleted = this.objOwnerProduct.Deleted;
                        this.ID = this.objOwnerProduct.ID;
                        // Subscribing after the copy means the part starts from the owner's
                        // current state and then reacts only to later changes.
                        this.objOwnerProduct.PropertyChanged += Product_PropertyChanged;
                    }
                    else
                        this.ID = 0;
                }
                else
                    throw new ArgumentNullException("Не допустимое значение для свойства OwnerProduct объекта класса Банковские гарантии");
                // Raised after each accepted assignment, including when the same product is
                // assigned again.
                NotifyPropertyChanged(() => this.OwnerProduct );
            }
        }

        /// <summary>
        /// Произошло изменение свойства продукта-владельца.
        /// </summary>
        /// <param name="sender"> Объект, который вызвал событие. </param>
        /// <param name="e"> Данные о событии. </param>
        void Product_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these three owner property names are handled; every other change on the owner
            // is ignored.
            if (e.PropertyName == "New")
            {
                // New is passed on only when it becomes true; when the owner's New turns false,
                // this part keeps its own New value.
                if (this.OwnerProduct.New)
                {
                    this.New = true;
                }
            }
            else if (e.PropertyName == "ID")
            {
                // The part always carries its owner's ID, which the class attributes pass as
                // p_nAGRC on load and save.
                this.ID = this.OwnerProduct.ID;
            }
            else if (e.PropertyName == "IsBankGuarantees")
            {
                // Deleted is kept as the inverse of the owner's IsBankGuarantees, so switching the
                // option off sets Deleted and switching it back on clears it.
                if (this.OwnerProduct.IsBankGuarantees)
                    this.Deleted = false;
                else
                    this.Deleted = true;
            }
        }

        /// <summary>
        /// Получение или задание категории качества ссуды по умолчанию.
        /// </summary>
        [RSavedProperty("T33RGRC", "p_nRGRC")]
        [RValidateProperty]
        public Nullable<int> DefaultLoanQualityCategoryID
        {
            get
            {
                // CheckLoad runs before the field is returned, the same pattern as every persisted
                // getter here; the setter does not call it.
                this.CheckLoad();
                return this.nDefaultLoanQualityCategoryID;
            }
            set
            {
                this.nDefaultLoanQualityCategoryID = value;
                NotifyPropertyChanged(() => this.DefaultLoanQualityCategoryID);
            }
        }

        /// <summary>
        /// Получение или задание минимальной суммы банковской гарантии в целых единицах.
        /// </summary>
        [RSavedProperty("T33CMIS", "p_nCMIS")]
        private decimal MinBankGuaranteesAmountInMinimalUnits
        {
            get
            {
                this.CheckLoad();
                return this.nMinBankGuaranteesAmountInMinimalUnits;
            }
            set
            {
                this.nMinBankGuaranteesAmountInMinimalUnits = value;
                // The notification names the public MinBankGuaranteesAmount, since that is the
                // value derived from this field.
                NotifyPropertyChanged(() => this.MinBankGuaranteesAmount);
            }
        }

        /// <summary>
        /// Получение или задание минимальной суммы банковской гарантии.
        /// </summary>
        [RValidateProperty]
        public decimal MinBankGuaranteesAmount
        {
            get
            {
                // The stored whole number of minimal units is multiplied by Currency.CRCF and
                // rounded to Currency.CRRM decimals; with CRCF 0.01 and CRRM 2, 15026 units read
                // as 150.26.
                return Math.Round(this.MinBankGuaranteesAmountInMinimalUnits * this.OwnerProduct.Currency.CRCF, this.OwnerProduct.Currency.CRRM);
            }
            set
            {
                // Divides by CRCF and rounds to a whole number with Math.Round's default
                // half-to-even rule: with CRCF 0.01, 150.257 becomes 15025.7 and is stored as
                // 15026, while 0.125 becomes 12.5 and is stored as 12. A CRCF of zero throws
                // DivideByZeroException. The field is written directly, so CheckLoad is not called
                // on this path.
                this.nMinBankGuaranteesAmountInMinimalUnits = Math.Round((value / this.OwnerProduct.Currency.CRCF), 0);
                // Min, Max and the default type are all announced because VirtCheckValue judges
                // each of them against the others, so a changed minimum can make or break the
                // maximum and default type checks.
                NotifyPropertyChanged(() => this.MinBankGuaranteesAmount);
                NotifyPropertyChanged(() => this.MaxBankGuaranteesAmount);
                NotifyPropertyChanged(() => this.BankGuaranteesAmountDefaultType);
            }
        }

        /// <summary>
        /// Получение или задание максимальной суммы банковской гарантии в целых единицах.
        /// </summary>
        [RSavedProperty("T33CSUM", "p_nCSUM")]
        private decimal MaxBankGuaranteesAmountInMinimalUnits
        {
            get
            {
                this.CheckLoad();
                return this.nMaxBankGuaranteesAmountInMinimalUnits;
            }
            set
            {
                this.nMaxBankGuaranteesAmountInMinimalUnits = value;
                NotifyPropertyChanged(() => this.MaxBankGuaranteesAmount);
            }
        }

        /// <summary>
        /// Получение или задание максимальной суммы банковской гарантии.
        /// </summary>
        [RValidateProperty]
        public decimal MaxBankGuaranteesAmount
        {
            get
            {
                // Converted through the owner's current Currency on every read, so a change of the
                // owner's currency changes the amount returned here without touching the stored
                // units.
                return Math.Round(this.MaxBankGuaranteesAmountInMinimalUnits * this.OwnerProduct.Currency.CRCF, this.OwnerProduct.Currency.CRRM);
            }
            set
            {
                // Same conversion as the minimum: divided by CRCF and rounded half to even into
                // whole minimal units, then all three dependent properties are announced.
                this.nMaxBankGuaranteesAmountInMinimalUnits = Math.Round((value / this.OwnerProduct.Currency.CRCF), 0);
                NotifyPropertyChanged(() => this.MaxBankGuaranteesAmount);
                NotifyPropertyChanged(() => this.MinBankGuaranteesAmount);
                NotifyPropertyChanged(() => this.BankGuaranteesAmountDefaultType);
            }
        }

        /// <summary>
        /// Получение или задание его свойств.
        /// </summary>
        [RSavedProperty("T33ROFL", "p_nROFL")]
        private decimal Properties
        {
            get
            {
                this.CheckLoad();
                // A stored flag word below 66 is raised to 66 on read, and the field itself is
                // overwritten, so later reads and the bit properties see at least 66.
                if (this.nProperties < 66.0M)
                    this.nProperties = 66.0M;
                return this.nProperties;
            }
            set
            {
                // No lower bound is applied here; the floor comes only from the getter.
                this.nProperties = value;
                NotifyPropertyChanged(() => this.BankGuaranteesAmountDefaultType);
            }
        }

        /// <summary>
        /// Получение или задание его свойств.
        /// </summary>
        private RBankGuaranteesPropertyFlags PropertiesEnumeration
        {
            get
            {
                // Reads through Properties, so the floor applies before the decimal is cast to the
                // flags enum.
                return (RBankGuaranteesPropertyFlags)this.Properties;
            }
            set
            {
                // Writes the field directly without a notification; the callers IsBit5 and IsBit18
                // raise BankGuaranteesAmountDefaultType themselves.
                this.nProperties = (decimal)(int)value;
            }
        }

        /// <summary>
        /// Получение или задание значения пятого бита для набора его свойств.
        /// </summary>
        private bool IsBit5
        {
            get
            {
                return BitUtility.BitGet<RBankGuaranteesPropertyFlags>(this.PropertiesEnumeration, RBankGuaranteesPropertyFlags.Bit5);
            }
            set
            {
                // Read-modify-write of the whole flag word: only Bit5 changes, every other bit is
                // taken from the current value.
                this.PropertiesEnumeration = BitUtility.SetFlag<RBankGuaranteesPropertyFlags>(this.PropertiesEnumeration, RBankGuaranteesPropertyFlags.Bit5, value);
                NotifyPropertyChanged(() => this.BankGuaranteesAmountDefaultType);
            }
        }

        /// <summary>
        /// Получение или задание значения 18 бита для набора его свойств.
        /// </summary>
        private bool IsBit18
        {
            get
            {
                return BitUtility.BitGet<RBankGuaranteesPropertyFlags>(this.PropertiesEnumeration, RBankGuaranteesPropertyFlags.Bit18);
            }
            set
            {
                // Same read-modify-write as IsBit5, touching only Bit18.
                this.PropertiesEnumeration = BitUtility.SetFlag<RBankGuaranteesPropertyFlags>(this.PropertiesEnumeration, RBankGuaranteesPropertyFlags.Bit18, value);
                NotifyPropertyChanged(() => this.BankGuaranteesAmountDefaultType);
            }
        }

        /// <summary>
        /// Получение или задание типа суммы по умолчанию.
        /// </summary>
        [RValidateProperty]
        public RBankGuaranteesAmountDefaultTypes BankGuaranteesAmountDefaultType
        {
            get
            {
                // Bit18 set means NotSet whatever Bit5 holds; with Bit18 clear, Bit5 clear gives
                // Maximum and Bit5 set gives Minimum.
                if ((!this.IsBit18) && (!this.IsBit5))
                    return RBankGuaranteesAmountDefaultTypes.Maximum;
                else if ((!this.IsBit18) && (this.IsBit5))
                    return RBankGuaranteesAmountDefaultTypes.Minimum;
                else
                    return RBankGuaranteesAmountDefaultTypes.NotSet;
            }
            set
            {
                // Each branch writes both bits so a later read maps back to the chosen value; any
                // other enum value leaves the bits as they are but still raises the notification.
                if (value == RBankGuaranteesAmountDefaultTypes.Maximum)
                {
                    // Each IsBit setter already raises this notification, so one assignment
                    // announces BankGuaranteesAmountDefaultType three times.
                    this.IsBit18 = false;
                    this.IsBit5 = false;
                }
                else if (value == RBankGuaranteesAmountDefaultTypes.Minimum)
                {
                    this.IsBit18 = false;
                    this.IsBit5 = true;                    
                }
                else if (value == RBankGuaranteesAmountDefaultTypes.NotSet)
                {
                    this.IsBit18 = true;
                    this.IsBit5 = false;
                }
                NotifyPropertyChanged(() => this.BankGuaranteesAmountDefaultType);
            }
        }

        /// <summary>
        /// Идентификатор архива
        /// </summary>
        [RSavedProperty("t33_arh", "p_nARH")]
        decimal ArchiveID
        {
            get
            {
                this.CheckLoad();
                return nARH;
            }
            set
            {
                // Unlike the other setters, no PropertyChanged is raised for the archive ID.
                nARH = value;
            }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Полное чтение данных объекта
        /// </summary>
        protected override void VirtFullLoad()
        {
            base.VirtFullLoad();
        }
        /// <summary>
        /// Проверка вводимого значения в свойство.
        /// </summary>
        /// <param name="propName">Имя свойства.</param>
        /// <param name="propValue">Значение свойства.</param>
        /// <returns>Ошибки возникшие в результате проверки вводимого значения.</returns>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            // Starts from the base class errors and adds rules per property; propName is matched
            // case-insensitively, and the rules read the object's current properties rather than
            // propValue, so they judge the value already assigned.
            IErrorCollection objErrors = base.VirtCheckValue(propName, propValue);
            if (string.Compare(propName, "DefaultLoanQualityCategoryID", true) == 0)
            {
                // A missing category and one outside 1 to 5 inclusive give different messages; 0
                // and 6 both fail the range check.
                if (!this.DefaultLoanQualityCategoryID.HasValue)
                    objErrors.Add(new RError("TEXT", "Не выбрано категории качества ссуды по умолчанию"));
                else if ((this.DefaultLoanQualityCategoryID < 1) ||
                         (this.DefaultLoanQualityCategoryID > 5))
                    objErrors.Add(new RError("TEXT", "Выбранное значение не допустимо для категории качества ссуды по умолчанию"));
            }
            else if (string.Compare(propName, "MinBankGuaranteesAmount", true) == 0)
            {
                // Zero counts as no limit: the min-below-max rule runs only when both amounts are
                // positive. For example min 100 with max 0 passes, while min 100 with max 100
                // fails because equality is rejected.
                if (this.MinBankGuaranteesAmount < 0)
                    objErrors.Add(new RError("TEXT", "Минимальная сумма банковской гарантии должна быть >= 0"));
                else if ((this.MinBankGuaranteesAmount > 0) &&
                         (this.MaxBankGuaranteesAmount > 0) &&
                         (this.MinBankGuaranteesAmount >= this.MaxBankGuaranteesAmount))
                        objErrors.Add(new RError("TEXT", "Минимальная сумма банковской гарантии должна быть меньше максимальной"));               
            }
            else if (string.Compare(propName, "MaxBankGuaranteesAmount", true) == 0)
            {
                // The same pair rule as for the minimum, worded from the maximum's side, so a bad
                // pair is reported against whichever property is being checked.
                if (this.MaxBankGuaranteesAmount < 0)
                    objErrors.Add(new RError("TEXT", "Максимальная сумма банковской гарантии должна быть >= 0"));
                else if ((this.MinBankGuaranteesAmount > 0) &&
                         (this.MaxBankGuaranteesAmount > 0) &&
                         (this.MinBankGuaranteesAmount >= this.MaxBankGuaranteesAmount))
                    objErrors.Add(new RError("TEXT", "Максимальная сумма банковской гарантии должна быть больше минимальной"));
            }
            else if (string.Compare(propName, "BankGuaranteesAmountDefaultType", true) == 0)
            {
                // The default type must point at an amount that is set: with both amounts zero
                // only NotSet passes; with the minimum zero, Minimum fails; with the maximum zero,
                // Maximum fails. For example min 0 and max 500 accept Maximum or NotSet and reject
                // Minimum.
                if (this.MinBankGuaranteesAmount == 0 && this.MaxBankGuaranteesAmount == 0 && this.BankGuaranteesAmountDefaultType != RBankGuaranteesAmountDefaultTypes.NotSet)
                    objErrors.Add(new RError("TEXT", "Выбрано недопустимое значение для типа суммы по умолчанию"));
                else if (this.MinBankGuaranteesAmount == 0 && this.BankGuaranteesAmountDefaultType == RBankGuaranteesAmountDefaultTypes.Minimum)
                    objErrors.Add(new RError("TEXT", "Выбрано недопустимое значение для типа суммы по умолчанию"));
                else if (this.MaxBankGuaranteesAmount == 0 && this.BankGuaranteesAmountDefaultType == RBankGuaranteesAmountDefaultTypes.Maximum)
                    objErrors.Add(new RError("TEXT", "Выбрано недопустимое значение для типа суммы по умолчанию"));
            }
            return objErrors;
        }
        #endregion Methods
    }
}

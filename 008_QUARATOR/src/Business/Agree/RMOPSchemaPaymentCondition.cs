/*
 * Holds one condition of a compulsory payment (МОП) calculation schema: the debt threshold and
 * minimum period from which the schema applies, the repayment percentage with its minimum and
 * maximum amounts, and a flag string. It loads, saves and deletes through the MOP procedures named
 * in its attributes. IsDeleted and IsNew are passed as inputs, and the condition ID is returned on
 * save. Amounts are stored as whole numbers, and the Sum properties convert them to and from
 * currency amounts through the parent schema's currency, so those properties need MopSchema to
 * resolve. Getters call CheckLoad before reading their field, and VirtCheckValue validates
 * properties one name at a time.
 */
using System;
using QUARATOR.Common;
using System.Linq.Expressions;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Core.Extensions;
using QUARATOR.Legal.Party;
using QUARATOR.Money.Currency;
using QUARATOR.Financial.Scheme;
using System.Data;
using QUARATOR.Agree;
using QUARATOR.TypeManager.Category.DIV;

namespace QUARATOR.Business.Agree
{
    /// <summary>
    /// Условие схемы расчета суммы МОП
    /// </summary>
    [RSavedClassProperty("", "IsDeleted", "Deleted", DeleteName = "IsDeleted", 
        SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.Input)]
    [RSavedClassProperty("", "IsNew", "New", DeleteName = "IsNew", 
        SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.Input)]
    [RSavedClassProperty("SCHEMA_CONDITION_ID", "CompulsoryPaymentCondID", "ID", DeleteName = "CompulsoryPaymentCondID", 
        LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input, 
        SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
    [RLoadProcedure("MOP.LOAD_MOP_SCHEMA_PAYCONDITION", ThisOnly = true)]
    [RSavedProcedure("MOP.SAVE_MOP_SHEMA_PAYCONDITION", ThisOnly = true, AutoAddErrorParam = true)]
    [RDeleteProcedure("MOP.SAVE_MOP_SHEMA_PAYCONDITION", ThisOnly = true, AutoAddErrorParam = true)]
    public class RMOPSchemaPaymentCondition : RObject
    {
        /// <summary>
        /// An instance created without arguments counts as existing, not new.
        /// </summary>
        public RMOPSchemaPaymentCondition()
            : this(false)
        { }

        public RMOPSchemaPaymentCondition(bool bNew)
            : base(bNew)
        {
            // Only a new condition gets zero minimum and maximum repayment amounts; an existing
            // one leaves them untouched.
            if (bNew)
            {
                MinRepament = 0;
                MaxRepament = 0;
            }
        }

        public RMOPSchemaPaymentCondition(decimal id)
            : base(id)
        {
            CompulsoryPaymentSchemeID = id;
        }

        /// <summary>
        /// Attaches the condition to a schema, taking the scheme ID from it and caching the object
        /// so MopSchema does not reload it while the IDs match.
        /// </summary>
        public RMOPSchemaPaymentCondition(RMOPSchema mopSchema)
            : base(false)
        {
            CompulsoryPaymentSchemeID = mopSchema.ID;
            MopSchema = mopSchema;
        }
        public RMOPSchemaPaymentCondition(RMOPSchema mopSchema, bool bNew)
            : base(bNew)
        {
            CompulsoryPaymentSchemeID = mopSchema.ID;
            MopSchema = mopSchema;

            // The Sum setters divide by MopSchema.Currency.CRCF, so MopSchema has to be assigned
            // above before these two lines run.
            if (bNew)
            {
                MinRepamentSum = 0;
                MaxRepamentSum = 0;
            }
        }

        #region Поля
        /// <summary>
        /// Идентификатор схемы расчета обязательного платежа
        /// </summary>
        decimal d_compulsoryPaymentSchemeID;
        /// <summary>
        /// Схема расчета обязательного платежа
        /// </summary>
        private RMOPSchema u_mopSchema;
        /// <summary>
        /// Минимальная сумма задолженности не погашенной по счету, с момента возникновения которой,
        ///    схема считается активной.
        /// </summary>
        decimal? d_minDebts;
        /// <summary>
        /// Минимальный номер периода фиксации задолженности услови
        /// </summary>
        decimal d_minPeriodNumber;
        /// <summary>
        /// Процентная доля необходимая к погашению
        /// </summary>
        decimal? d_repamentPercent;
        /// <summary>
        /// Минимальная сумма требуемого погашения
        /// </summary>
        decimal? d_minRepament;
        /// <summary>
        /// Максимальная сумма требуемого погашения
        /// </summary>
        decimal? d_maxRepament;
        decimal d_archDate;
        /// <summary>
        /// Флаги, определяющие условия применения схемы расчета обязательного минимального платежа
        /// Поле используется для работы с битовыми флагами
        /// </summary>
        string s_conditionFlags;
        #endregion

        #region Свойства
        /// <summary>
        /// Идентификатор схемы расчета обязательного платежа
        /// </summary>
        [RSavedProperty("C51CPSI", "CompulsoryPaymentSchemeID", DeleteName = "CompulsoryPaymentSchemeID")]
        protected decimal CompulsoryPaymentSchemeID
        {
            set
            {
                d_compulsoryPaymentSchemeID = value;
                NotifyPropertyChanged(() => CompulsoryPaymentSchemeID);
                NotifyPropertyChanged(() => MopSchema);
            }
            get
            {
                CheckLoad();
                return d_compulsoryPaymentSchemeID;
            }
        }

        /// <summary>
        /// Resolves the schema lazily. When the stored ID is positive and the cached object is
        /// missing or has a different ID, a new RMOPSchema is built for that ID and loaded. When
        /// the ID is 0, the cached object is returned as it is, possibly null.
        /// </summary>
        public RMOPSchema MopSchema
        {
            get
            {
                if (CompulsoryPaymentSchemeID > 0)
                {
                    if (u_mopSchema == null || u_mopSchema.ID != CompulsoryPaymentSchemeID)
                    {
                        u_mopSchema = new RMOPSchema(CompulsoryPaymentSchemeID);
                        u_mopSchema.Load();
                    }
                }
                return u_mopSchema;
            }
            set
            {
                // Writes the backing field rather than the ID property, so the given object and
                // the ID stay in step; a null schema resets the ID to 0.
                d_compulsoryPaymentSchemeID = value == null ? 0 : value.ID;
                u_mopSchema = value;
                NotifyPropertyChanged(() => MopSchema);
                NotifyPropertyChanged(() => CompulsoryPaymentSchemeID);
            }
        }

        /// <summary>
        /// Минимальная сумма задолженности не погашенной по счету, с момента возникновения которой,
        ///    схема считается активной.
        /// В валюте счета!
        /// </summary>
        [RSavedProperty("C51MDBT", "MinDebts", DeleteName = "MinDebts")]
        public decimal? MinDebts
        {
            get
            {
                CheckLoad();
                return d_minDebts;
            }
            set
            {
                d_minDebts = value;
                NotifyPropertyChanged(() => MinDebts);
            }
        }
        /// <summary>
        /// Минимальная сумма задолженности не погашенной по счету, с момента возникновения которой,
        ///    схема считается активной.
        /// </summary>
        [RValidateProperty]
        public decimal? MinDebtsSum
        {
            // MinDebts holds the amount divided by the currency's CRCF and rounded to a whole
            // number, and the getter multiplies back and rounds to CRRM places. With CRCF 0.01 and
            // CRRM 2, setting 12.345 gives 1234.5, which Math.Round's default to-even rounding
            // stores as 1234, and the getter then returns 12.34.
            get { return MinDebts.HasValue ? Math.Round(MinDebts.Value * MopSchema.Currency.CRCF, MopSchema.Currency.CRRM) : (decimal?)null; }
            set
            {
                // A null amount clears MinDebts instead of storing 0.
                if (value.HasValue)
                    MinDebts = Math.Round(value.Value / MopSchema.Currency.CRCF, 0);
                else
                    MinDebts = null;
                NotifyPropertyChanged(() => MinDebtsSum);
            }
        }
        /// <summary>
        /// Минимальный номер периода фиксации задолженности услови
        /// </summary>
        [RSavedProperty("C51MPNM", "MinPeriodNumber", DeleteName = "MinPeriodNumber")]
        [RValidateProperty]
        public decimal MinPeriodNumber
        {
            get
            {
                CheckLoad();
                return d_minPeriodNumber;
            }
            set
            {
                d_minPeriodNumber = value;
                NotifyPropertyChanged(() => MinPeriodNumber);
            }
        }
        /// <summary>
        /// Процентная доля необходимая к погашению
        /// </summary>
        [RSavedProperty("C51REPP", "RepamentPercent", DeleteName = "RepamentPercent")]
        [RValidateProperty]
        public decimal? RepamentPercent
        {
            get
            {
                CheckLoad();
                return d_repamentPercent;
            }
            set
            {
                d_repamentPercent = value;
                NotifyPropertyChanged(() => RepamentPercent);
            }
        }
        /// <summary>
        /// Минимальная сумма требуемого погашения
        /// </summary>
        [RSavedProperty("C51MINR", "MinRepament", DeleteName = "MinRepament")]
        public decimal? MinRepament
        {
            get
            {
                CheckLoad();
                return d_minRepament;
            }
            set
            {
                d_minRepament = value;
                NotifyPropertyChanged(() => MinRepament);
            }
        }
        /// <summary>
        /// Минимальная сумма требуемого погашения
        /// </summary>
        [RValidateProperty]
        public decimal? MinRepamentSum
        {
            // Same conversion as MinDebtsSum, applied to MinRepament, so a new condition created
            // with a schema reads 0 here.
            get { return MinRepament.HasValue ? Math.Round(MinRepament.Value * MopSchema.Currency.CRCF, MopSchema.Currency.CRRM) : (decimal?)null; }
            set
            {
                if (value.HasValue)
                    MinRepament = Math.Round(value.Value / MopSchema.Currency.CRCF, 0);
                else
                    MinRepament = null;
                NotifyPropertyChanged(() => MinRepamentSum);
            }
        }
        /// <summary>
        /// Максимальная сумма требуемого погашения
        /// </summary>
        [RSavedProperty("C51MAXR", "MaxRepament", DeleteName = "MaxRepament")]
        public decimal? MaxRepament
        {
            get
            {
                CheckLoad();
                return d_maxRepament;
            }
            set
            {
                d_maxRepament = value;
                NotifyPropertyChanged(() => MaxRepament);
            }
        }
        /// <summary>
        /// Максимальная сумма требуемого погашения
        /// </summary>
        [RValidateProperty]
        public decimal? MaxRepamentSum
        {
            // Same conversion for MaxRepament; the min/max check in VirtCheckValue compares the
            // stored whole values, not these converted ones.
            get { return MaxRepament.HasValue ? Math.Round(MaxRepament.Value * MopSchema.Currency.CRCF, MopSchema.Currency.CRRM) : (decimal?)null; }
            set
            {
                if (value.HasValue)
                    MaxRepament = Math.Round(value.Value / MopSchema.Currency.CRCF, 0);
                else
                    MaxRepament = null;
                NotifyPropertyChanged(() => MaxRepamentSum);
            }
        }
        [RSavedProperty("C51_ARH", "ArchDate", DeleteName = "ArchDate")]
        protected decimal ArchDate
        {
            get
            {
                CheckLoad();
                return d_archDate;
            }
            set
            {
                d_archDate = value;
                NotifyPropertyChanged(() => ArchDate);
            }
        }
        /// <summary>
        /// Поле для хранения битовых флагов, определяющих условия применения схемы расчета обязательного платежа
        /// </summary>
        [RSavedProperty("C51CFLG", "ConditionFlags", DeleteName = "ConditionFlags")]
        protected string ConditionFlags
        {
            set
            {
                s_conditionFlags = value;
                // The string is parsed as a decimal number and cast to
                // RMOPSchemaPaymentConditionFlag. Null, empty or unparsable text sets no bits, but
                // the raw string is kept as given in every case. For example, "abc" is stored yet
                // yields NoBits.
                if (string.IsNullOrEmpty(value))
                    flgConditionEnum = RMOPSchemaPaymentConditionFlag.NoBits;
                else
                {
                    decimal id = 0;
                    if (decimal.TryParse(value, out id))
                    {
                        flgConditionEnum = (RMOPSchemaPaymentConditionFlag)id;
                    }
                    else
                        flgConditionEnum = RMOPSchemaPaymentConditionFlag.NoBits;
                }
                NotifyPropertyChanged(() => ConditionFlags);
            }
            get
            {
                CheckLoad();
                // Null is replaced with an empty string, so the property never returns null.
                if (string.IsNullOrEmpty(s_conditionFlags)) s_conditionFlags = string.Empty;
                return s_conditionFlags;
            }
        }

        /// <summary>
        /// Перечисление битовых флагов
        /// </summary>
        private RMOPSchemaPaymentConditionFlag flgConditionEnum = RMOPSchemaPaymentConditionFlag.NoBits;
        /// <summary>
        /// Reads and writes the CheckOverdraftDate bit of the parsed flag set kept in
        /// flgConditionEnum, which the ConditionFlags setter fills from its string.
        /// </summary>
        public bool IsEndOverdraftDateAnalising
        {
            get
            {
                CheckLoad();
                if (flgConditionEnum == RMOPSchemaPaymentConditionFlag.NoBits)
                    return false;
                bool ret = BitUtility.BitGet(flgConditionEnum, RMOPSchemaPaymentConditionFlag.CheckOverdraftDate);
                if (ret)
                    return true;
                return false;
            }
            set
            {
                // Only the CheckOverdraftDate bit changes and the other bits keep their state. The
                // whole set is then written to s_conditionFlags as its decimal value, bypassing
                // the ConditionFlags setter, so the string is not parsed again.
                if (value)
                    flgConditionEnum = BitUtility.SetFlag(flgConditionEnum, RMOPSchemaPaymentConditionFlag.CheckOverdraftDate, true);
                else
                    flgConditionEnum = BitUtility.SetFlag(flgConditionEnum, RMOPSchemaPaymentConditionFlag.CheckOverdraftDate, false);
                s_conditionFlags = ((decimal)flgConditionEnum).ToString();
                this.RaisePropertyChanged(() => IsEndOverdraftDateAnalising);
                this.RaisePropertyChanged(() => ConditionFlags);
            }
        }
        #endregion

        /// <summary>
        /// Two conditions are equal when the schema ID, MinDebts, MinPeriodNumber and the flag
        /// string match. The repayment percentage, the repayment amounts and the condition's own ID
        /// are not compared. MopSchema.ID is read on both sides, so both need a resolvable schema.
        /// </summary>
        public override bool Equals(object obj)
        {
            RMOPSchemaPaymentCondition other = obj as RMOPSchemaPaymentCondition;
            if (other == null) return false;
            if (this.MopSchema.ID == other.MopSchema.ID && this.MinDebts == other.MinDebts
                && this.MinPeriodNumber == other.MinPeriodNumber && this.ConditionFlags == other.ConditionFlags)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Adds the error for one property by name to the base errors and returns the combined
        /// collection; a name with no case gets only the base checks.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection cErrors = base.VirtCheckValue(propName, propValue);
            IError err;
            switch (propName)
            {
                case "ID":
                    // A zero ID is an error only for a condition that should already exist; a new
                    // one may have 0, because the save procedure returns the ID as an output.
                    if (this.ID == 0 && !this.New)
                    {
                        err = new RError("TEXT", "Условие для схемы расчета МОП не имеет идентификатора");
                        cErrors.Add(err);
                    }
                    break;
                case "CompulsoryPaymentSchemeID":
                    if (this.CompulsoryPaymentSchemeID == 0)
                    {
                        err = new RError("TEXT", "Для условия схемы расчета суммы МОП (" + this.ID + ") не указана схема расчета МОП");
                        cErrors.Add(err);
                    }
                    break;
                case "MinDebtsSum":
                    
                    // Zero is allowed; null and negative amounts are not.
                    if (MinDebtsSum == null || MinDebtsSum < 0)
                    {
                        err = new RError("TEXT", "Неверно указана минимальная сумма зафиксированной задолженности");
                        cErrors.Add(err);
                    }
                    break;
                case "MinPeriodNumber":
                    if (this.MinPeriodNumber < 0)
                    {
                        err = new RError("TEXT", "Неверно указана минимальный номер периода фиксации");
                        cErrors.Add(err);
                    }
                    break;
                case "RepamentPercent":
                    // At least one way to derive the repayment must be given: a percentage, or a
                    // nonzero minimum or maximum amount. Null amounts count as 0 in this test.
                    if (RepamentPercent == null && (MinRepament ?? 0) == 0 && (MaxRepament ?? 0) == 0)
                    {
                        err = new RError("TEXT", "Не указаны параметры определяющие сумму требуемого погашения! Значение должно быть в диапазоне от 0 до 100%");
                        cErrors.Add(err);
                    }
                    // With a null percentage both comparisons are false, so only a given value
                    // outside 0..100 is reported; 0 and 100 themselves pass.
                    if (RepamentPercent < 0 || RepamentPercent > 100)
                    {
                        err = new RError("TEXT", "Неверно указана процентная доля требуемого погашения! Значение должно быть в диапазоне от 0 до 100%");
                        cErrors.Add(err);
                    }
                    break;
                case "MinRepamentSum":
                    // The comparison runs only when both stored amounts are nonzero, and a null
                    // also makes the greater-than false. So a minimum of 500 with a maximum of 300
                    // fails, while a minimum of 500 with a maximum of 0 or null passes.
                    if (this.MinRepament != 0
                        && MaxRepament != 0 && MinRepament > MaxRepament)
                    {
                        err = new RError("TEXT", "Минимальная сумма требуемого погашения не может превышать максимальную");
                        cErrors.Add(err);
                        NotifyPropertyChanged(() => RepamentPercent);
                    }
                    break;
                case "MaxRepamentSum":
                    // Same rule as in MinRepamentSum, so the error appears whichever of the two
                    // amounts was edited.
                    if (this.MinRepament != 0 && MaxRepament != 0
                        && MinRepament > MaxRepament)
                    {
                        err = new RError("TEXT", "Минимальная сумма требуемого погашения не может превышать максимальную");
                        cErrors.Add(err);
                        NotifyPropertyChanged(() => RepamentPercent);
                    }
                    break;
            }

            return cErrors;
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Copies the scheme ID from the attached schema when it was attached while its ID was
            // still 0 and now has a positive one, so C51CPSI is not saved as 0.
            if (CompulsoryPaymentSchemeID == 0 && this.MopSchema != null && this.MopSchema.ID > 0)
            {
                CompulsoryPaymentSchemeID = this.MopSchema.ID;
            }
            base.VirtSave(pConnection);
        }
    }
}

/*
 * Holds one MOP calculation scheme as a persisted object. Class attributes map its fields to
 * database columns and to the MOP.SAVE_MOP_SHEMA and MOP.LOAD_MOP_SCHEMA procedures, and every
 * property getter except PaymentConditions and MOPAdditionalConditions calls CheckLoad before
 * reading its backing field. A two-character flag stores two lookups in one string: the base sum
 * type in the first character and the MOP composition in the second, both resolved against one
 * standard collection. The agreement and the currency are each kept as a numeric code plus a
 * cached object, which the setters keep in step and the getters resolve again. Saving writes the
 * scheme through the base class, then saves each payment condition, and validation checks that at
 * least one condition exists.
 */
using System;
using System.Linq;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.Business.Agree
{
    /// <summary>
    /// Класс, содержащий схему расчета МОП
    /// </summary>
    [RSavedClassProperty("SHEMA_ID", "CompulsoryPaymentSchemeID", "ID", DeleteName = "CompulsoryPaymentSchemeID", SavedOraType = DbParameterType.STANDARD_COLLECTION_ITEM, SavedDirection = System.Data.ParameterDirection.InputOutput, LoadOraType = DbParameterType.STANDARD_COLLECTION_ITEM, LoadDirection = System.Data.ParameterDirection.Input)]
    [RSavedClassProperty("C50CPSN", "CompulsoryPaymentSchemeName", "Name", DeleteName = "CompulsoryPaymentSchemeName", SavedOraType = DbParameterType.VARCHAR2, SavedDirection = System.Data.ParameterDirection.Input)]
    [RSavedProcedure("MOP.SAVE_MOP_SHEMA", ThisOnly = true, AutoAddErrorParam = true)]
    [RLoadProcedure("MOP.LOAD_MOP_SCHEMA", ThisOnly = true)]
    [RSavedClassProperty("", "IsNew", "New", DeleteName = "IsNew", SavedOraType = DbParameterType.STANDARD_COLLECTION_ITEM, SavedDirection = System.Data.ParameterDirection.Input)]
    [RSavedClassProperty("", "IsDeleted", "Deleted", DeleteName = "IsDeleted", SavedOraType = DbParameterType.STANDARD_COLLECTION_ITEM, SavedDirection = System.Data.ParameterDirection.Input)]
    [RDeleteProcedure("MOP.SAVE_MOP_SHEMA", ThisOnly = true, AutoAddErrorParam = true)]
    public class RMOPSchema : RObject
    {

        #region Constructors

        /// <summary>
        /// Конструктор создает новую схему
        /// </summary>
        public RMOPSchema(bool bNew): base(bNew)
        {
            // The bNew constructor and the id constructor both tag the object with the SchemaMOP
            // type; the parameterless constructor gets the tag by chaining to this(false).
            SetTypeID(RObjectStandardTypes.SchemaMOP);
        }

        /// <summary>
        /// Конструктор создает существующую схему
        /// </summary>
        public RMOPSchema()
            : this(false)
        {
            
        }

      
        /// <summary>
        /// Конструктор создает существующую схему
        /// </summary>
        public RMOPSchema(decimal id): base (id)
        {
            SetTypeID(RObjectStandardTypes.SchemaMOP);
        }
        
        #endregion
        #region Compulcory Payment Schema

        /// <summary>
        /// Идентификатор схемы обязательного свободного платежа
        /// </summary>
        private string s_compulsoryPaymentSchemeFlag = null;
        /// <summary>
        /// Свойство - идентификатор схемы обязательного свободного платежа
        /// </summary>
        [RSavedProperty("C50CPSF", "CompulsoryPaymentSchemeFlag", DeleteName = "CompulsoryPaymentSchemeFlag")]
        protected string CompulsoryPaymentSchemeFlag
        {
            // An empty or null stored flag is replaced by "00" and kept, so a fresh scheme gives
            // BaseSumType and MOPConsistance two characters to index.
            get
            {
                CheckLoad();
                if (string.IsNullOrEmpty(s_compulsoryPaymentSchemeFlag))
                {
                    s_compulsoryPaymentSchemeFlag = "00";
                }
                return s_compulsoryPaymentSchemeFlag;
            }
            set
            {
                s_compulsoryPaymentSchemeFlag = value;
                // Only the flag itself is announced here; BaseSumType and MOPConsistance parse the
                // flag again on every read, so they pick up the new value the next time they are
                // read.
                NotifyPropertyChanged(() => CompulsoryPaymentSchemeFlag);
            }

        }

        /// <summary>
        /// Тип базовой суммы
        /// </summary>
        private IStandardCollectionItem u_baseSumType = null;

        /// <summary>
        /// Состав величины МОП
        /// </summary>
        private IStandardCollectionItem u_mopConsistance = null;

        /// <summary>
        /// Тип базовой суммы 
        /// </summary>
        [RValidateProperty]
        public IStandardCollectionItem BaseSumType
        {
            get
            {
                CheckLoad();

                if (string.IsNullOrEmpty(CompulsoryPaymentSchemeFlag))
                {
                    u_baseSumType = null;
                }
                else
                {
                    // The first character selects an item with ID 1 whose StringID matches it; for
                    // example, flag "21" looks for StringID "2". If nothing matches, which
                    // includes the default "0" when the collection has no such item, the result is
                    // null.
                    string strID = CompulsoryPaymentSchemeFlag[0].ToString();
                    return u_baseSumType = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.HC1849A0_OBJ_TYPE).FirstOrDefault(itm => itm.ID == 1 && itm.StringID == strID);
                }

                return u_baseSumType;
            }
            set
            {
                // The flag is rebuilt from the new first part and the current second character;
                // for example, flag "21" with a value whose StringID is "3" becomes "31", and a
                // null value gives "01".
                string first = value == null ? "0" : value.StringID;
                string second = CompulsoryPaymentSchemeFlag[1].ToString();
                // Assigning through the property, not the field, raises the flag's own change
                // notification before BaseSumType is announced.
                CompulsoryPaymentSchemeFlag = first + second;

                RaisePropertyChanged(() => BaseSumType);
            }
        }
        /// <summary>
        /// состав величины МОП
        /// </summary>
        [RValidateProperty]
        public IStandardCollectionItem MOPConsistance
        {
            get
            {
                CheckLoad();

                if (string.IsNullOrEmpty(CompulsoryPaymentSchemeFlag))
                {
                    u_baseSumType = null;
                }
                else
                {
                    // The second character selects an item with ID 2 in the same collection; for
                    // flag "21" that is the item whose StringID is "1".
                    string strID = CompulsoryPaymentSchemeFlag[1].ToString();
                    return u_mopConsistance = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.HC1849A0_OBJ_TYPE).FirstOrDefault(itm => itm.ID == 2 && itm.StringID == strID);
                }

                return u_mopConsistance;
            }
            set
            {
                if (value == null)
                {
                    s_compulsoryPaymentSchemeFlag = CompulsoryPaymentSchemeFlag[0].ToString() + "0";
                }
                else
                {
                    s_compulsoryPaymentSchemeFlag =
                        CompulsoryPaymentSchemeFlag[0].ToString() + value.StringID;
                }

                RaisePropertyChanged(() => CompulsoryPaymentSchemeFlag);

                RaisePropertyChanged(() => MOPConsistance);
            }
        }

        #endregion
        #region Agreement

        /// <summary>
        /// Идентификатор договора, в рамках которого существует схема
        /// </summary>
        private decimal d_agreementID;
        /// <summary>
        /// Свойство - идентификатор договора, в рамках которого существует схема
        /// </summary>
        [RSavedProperty("C50AGID", "AgreementID", DeleteName = "AgreementID")]
        public decimal AgreementID
        {
            get
            {
                // Reading the ID can trigger a load, so it is valid only after CheckLoad has
                // filled the field for an existing scheme.
                CheckLoad();
                return d_agreementID;
            }
            set
            {
                d_agreementID = value;
                NotifyPropertyChanged(() => AgreementID);
                // Agree is announced too, because its getter fetches the agreement again whenever
                // the cached object's ID differs from this field.
                NotifyPropertyChanged(() => Agree);
                
            }
        }
        /// <summary>
        /// договор, к которому относится этот МОП
        /// </summary>
        private RBaseAgree u_agree = null;   
        /// <summary>
        /// Метод заполняет свойство Agree объектом договора, к которому относится МОП
        /// </summary>
        public RBaseAgree Agree
        {
            get
            {
                CheckLoad();
                // An agreement is fetched through RBaseAgree.GetAgree only when the ID is positive
                // and the cache is empty or holds another ID. For a zero or negative ID, no fetch
                // happens and the cached field is returned as it is.
                if (AgreementID > 0)
                {
                    if(u_agree == null  || u_agree.ID != AgreementID)
                    {
                        u_agree = RBaseAgree.GetAgree(AgreementID);
                    }
                }
                return u_agree;
            }
            set
            {
                // The ID and the object are stored together (0 for null), so the next read finds a
                // matching cache and does not fetch again.
                d_agreementID = value == null ? 0m : value.ID;
                u_agree = value;
                RaisePropertyChanged(() => Agree);
                RaisePropertyChanged(() => AgreementID);
            }
        }
        #endregion
        #region ArchDate

        /// <summary>
        /// Дата вставки строки
        /// </summary>
        private decimal d_archDate;
        /// <summary>
        /// Свойство - дата вставки строки
        /// </summary>
        [RSavedProperty("C50_ARH", "ArchDate", DeleteName = "ArchDate")]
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

        #endregion
        #region Compulsory Payment Scheme Currency

        /// <summary>
        /// Цифровой код валюты схемы обязательного платежа 
        /// </summary>
        private decimal d_compulsoryPaymentSchemeCurrencyCode;
        /// <summary>
        /// Свойство - цифровой код валюты схемы обязательного платежа 
        /// </summary>
        [RSavedProperty("C50CPSC", "CompulsoryPaymentCurCode", DeleteName = "CompulsoryPaymentCurCode")]
        public decimal CurrencyCode
        {
            get
            {
                CheckLoad();
                // The numeric currency code is the value that gets persisted; Currency is derived
                // from it.
                return d_compulsoryPaymentSchemeCurrencyCode;
            }
            set
            {
                d_compulsoryPaymentSchemeCurrencyCode = value;
                NotifyPropertyChanged(() => CurrencyCode);
                RaisePropertyChanged(() => Currency);
                // A general "Changed" notification is raised by name as well, besides the
                // CurrencyCode and Currency notifications.
                NotifyPropertyChanged("Changed");

            }
        }
        /// <summary>
        /// Валюта схемы обязательного платежа 
        /// </summary>
        private ICurrency u_currency = null;
        /// <summary>
        /// Свойство - валюта схемы обязательного платежа 
        /// </summary>
        [RValidateProperty]
        public ICurrency Currency
        {
            get
            {
                CheckLoad();

                // The first read with a nonzero code fetches the currency. While a cached object
                // exists, each read fetches again from the current code, or clears the cache when
                // the code is 0, so the result always follows CurrencyCode.
                if (u_currency == null)
                {
                    if (CurrencyCode != 0)
                    {
                        u_currency = RCurrency.GetCurrency(CurrencyCode);
                    }
                }
                else
                {
                    if (CurrencyCode == 0)
                    {
                        u_currency = null;
                    }
                    else
                    {
                        u_currency = RCurrency.GetCurrency(CurrencyCode);
                    }
                }

                return u_currency;
            }
            set
            {
                if (value == null)
                {
                    d_compulsoryPaymentSchemeCurrencyCode = 0m;
                }
                else
                {
                    // The value must be an RCurrency; any other ICurrency makes the cast throw
                    // InvalidCastException. Only the code is stored, and the getter resolves the
                    // object from it.
                    d_compulsoryPaymentSchemeCurrencyCode = ((RCurrency)value).ID;
                }

                RaisePropertyChanged(() => CurrencyCode);
                RaisePropertyChanged(() => Currency);
            }
        }

        #endregion

        #region MOPFunctuon
        private string s_mOPFunctuon;

        [RSavedProperty("C50MOPF", "MOPFunctuon", DeleteName = "MOPFunctuon")]
        public string MOPFunctuon
        {
            get
            {
                CheckLoad();

                // Null is normalised to string.Empty and stored, so readers never get null from
                // this property.
                if (string.IsNullOrEmpty(s_mOPFunctuon))
                {
                    s_mOPFunctuon = string.Empty;
                }

                return s_mOPFunctuon;
            }
            set
            {
                s_mOPFunctuon = value;
                NotifyPropertyChanged(() => MOPFunctuon);
            }
        }

        #endregion

        #region Payment Conditions

        /// <summary>
        /// Коллекция условий МОП
        /// </summary>
        private RMOPSchemaPaymentConditionCollection col_conditions = null;
        /// <summary>
        /// Свойство - коллекция условий МОП
        /// </summary>
        [LoadedCollection]
        public RMOPSchemaPaymentConditionCollection PaymentConditions
        {
            get
            {
                // The collection is created once, with this scheme as its owner. It is loaded from
                // the database only for existing schemes, so a new scheme starts with an empty
                // list. This getter does not call CheckLoad.
                if (col_conditions == null)
                {
                    col_conditions = new RMOPSchemaPaymentConditionCollection(this);
                    if(!New)
                    {
                        col_conditions.Load();
                    }
                }
                return col_conditions;
            }
            private set
            {
                col_conditions = value;
                NotifyPropertyChanged(() => PaymentConditions);
            }
        }
        #endregion

        #region Checking & Saving
        /// <summary>
        /// Метод определяет набор возможных дополнительных условий МОП
        /// </summary>
        public INamedValueCollection MOPAdditionalConditions
        {
            get
            {
                // The list is taken from the item the object's indexer returns for key "1"; that
                // item must implement IHavePossibleValues or the cast throws.
                return ((IHavePossibleValues)this["1"]).PossibleValues;
                
                
            }
        }



        /// <summary>
        /// Метод проверяет корректность заполнения объекта перед сохранением и
        /// возвращает коллекцию ошибок.
        /// </summary>
        protected override QUARATOR.Core.IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            // The base class's errors are kept, and at most one error is added for the property
            // named; names not listed here return only the base result.
            IErrorCollection errs = base.VirtCheckValue(propName, propValue);

            switch (propName)
            {
                case "ID":
                    // A zero ID counts as an error only for existing schemes, because for new ones
                    // the ID is mapped InputOutput and comes back from the save procedure.
                    if (this.ID == 0 && !New)
                    {
                        IError err = new RError("TEXT", "Не задан идентификатор схемы расчета МОП");
                        errs.Add(err);
                    }
                    break;
                case "Name":
                    if (String.IsNullOrEmpty(Name))
                    {
                        IError err = new RError("TEXT", "В схеме расчета МОП (" + ID + ") не задано имя схемы");
                        errs.Add(err);
                    }
                    break;
                case "Currency":
                    // Uses the getter, so this check fails when CurrencyCode is 0.
                    if(Currency == null)
                    {
                        IError err = new RError("TEXT", "Не указана валюта схемы расчёта МОП");
                        errs.Add(err);
                    }
                    break;
                case "BaseSumType":
                    // Uses the getter, so this check fails when the flag's first character has no
                    // matching item, as can happen with the default "00".
                    if(BaseSumType == null)
                    {
                        IError err = new RError("TEXT", "Не указан тип базовой суммы для расчёта МОП");
                        errs.Add(err);
                    }
                    break;
                case "MOPConsistance":
                    // Uses the getter, so this check fails when the flag's second character has no
                    // matching item with ID 2.
                    if(MOPConsistance == null)
                    {
                        IError err = new RError("TEXT", "Не указан состав величины МОП");
                        errs.Add(err);
                    }
                    break;
            }

             return errs;
        }

        /// <summary>
        /// Метод проверяет корректность заполнения объекта перед сохранением.
        /// </summary>
        /// <param name="provider">Провайдер сохранения</param>
        /// <returns>Коллекция ошибок</returns>
        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            IErrorCollection err = base.VirtValidateBeforeSaving(provider);

            // Reading PaymentConditions here can load the list from the database for an existing
            // scheme. An empty list is an error for a scheme with no agreement (AgreementID 0) and
            // only a warning for a scheme tied to an agreement.
            if(PaymentConditions.Count == 0)
            {
                if (AgreementID == 0)
                {
                    err.Add(new RError("TEXT", "Для схемы не указано ни одного условия для расчёта МОП!"));
                }
                else
                {
                    err.Add(new RWarning("TEXT", "Для схемы не указано ни одного условия для расчёта МОП!"));
                }
            }
                
            return err;
        }

        /// <summary>
        /// Метод сохраняет объект
        /// </summary>
        /// <param name="pConnection">Соединение с БД</param>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // The scheme itself is written first, and its conditions are saved afterwards through
            // the same provider.
            base.VirtSave(pConnection);

            SavePaymentConditions(pConnection);
        }

        /// <summary>
        /// Метод сохраняет условия МОП
        /// </summary>
        /// <param name="pConnection">Соединение с БД</param>
        protected virtual void SavePaymentConditions(IRSaveProvider pConnection)
        {
            foreach (var o in PaymentConditions)
            {
                // New is read after base.VirtSave has run. When it is true, each condition is
                // marked new and pointed at this scheme before it is saved; otherwise conditions
                // keep their own state and owner.
                if(New)
                {
                    o.New = true;
                    o.MopSchema = this;
                }
                // Every condition is saved in list order, whatever its own change state.
                o.Save(pConnection);
            }
        }
        #endregion
    }
}

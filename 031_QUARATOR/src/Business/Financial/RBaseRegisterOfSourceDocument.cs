/*
 * Holds the common fields of a register-of-source-documents record, with RSaved attributes mapping
 * its properties to parameters of the stored procedures named on the class. Most stored getters
 * call CheckLoad before returning their private field. The currency and amount identifiers are
 * paired with an ISum wrapper that is built lazily, and a PropertyChanged handler keeps the
 * wrapper and the identifiers in step both ways. Derived types override the protected virtual
 * identifiers to drop their own cached objects. Saving runs Validate and then the inherited save,
 * and turns warning-only failures from either step into one combined exception.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.Document;
using QUARATOR.Business.Core;
using QUARATOR.Collection;
using System.Security.Permissions;
using QUARATOR.Common;
using QUARATOR.Business.Money;
using System.Data;
using QUARATOR.Business.Person;
using QUARATOR.Business.Agree;
using System.ComponentModel;
using System.Linq.Expressions;
using QUARATOR.BusinessFactory;
using System.Linq;
using QUARATOR.Business.Legal;
using QUARATOR.BusinessTopology;

namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// Базовый объект "Реестр исходных документов"
    /// </summary>
    [RSavedClassProperty("n12obtp", "p_nOBTP", "TypeID")]
    [RSavedClassProperty("p_nREID", "p_nREID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.Input)]

    [RSavedProcedure("REESTR_DOC.BaseRegisterOfSource_Save", CallLoad = false, ThisOnly = true)]
    [RLoadProcedure("REESTR_DOC.RegisterOfSourceDoc_GetCRS", AutoAddErrorParam = false)]
    [RDeleteProcedure("REESTR_DOC.Dummy")]
    [RSavedClassProperty("n12rdes", "p_sRDES", "Name")]
    [RSavedClassProperty("n12stat", "p_nSTAT", "ApplicationStateID")]
    public class RBaseRegisterOfSourceDocument : RBusinessObject
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public RBaseRegisterOfSourceDocument()
            : base(false)
        {
        }

        #region Валюта
        /// <summary>
        /// Currency identifier of the register, which together with nSummID is the stored form of
        /// Sum; 0 means no currency, and in that case Sum returns null.
        /// </summary>
        decimal nCurrencyID;
        /// <summary>
        /// Идентификатор валюты реестра исходных документов
        /// </summary>
        [RSavedProperty("n12recu", "p_nRECU")]
        protected virtual decimal CurrencyID
        {
            get
            {
                // CheckLoad runs before the read so the stored value is present when it is
                // returned; the other stored getters follow the same pattern.
                CheckLoad();
                return nCurrencyID;
            }
            set
            {
                nCurrencyID = value;
                // Clears the cached wrapper so the next Sum read builds a new one with this
                // currency; without this line Sum would keep showing the old currency.
                objSum = null;
                NotifyPropertyChanged(() => Sum);
            }
        }
        #endregion

        #region Сумма

        /// <summary>
        /// Amount in minimal units of the currency as stored; Sum copies it into
        /// AmountInMinimalUnit of the wrapper it builds.
        /// </summary>
        decimal nSummID;
        /// <summary>
        /// Внутренний идентификатор суммы реестра исходных документов
        /// </summary>
        [RSavedProperty("n12rsum", "p_nRSUM")]
        protected virtual decimal SummID
        {
            get
            {
                CheckLoad();
                return nSummID;
            }
            set
            {
                nSummID = value;
                // Cleared for the same reason as in CurrencyID, so the wrapper is rebuilt from the
                // new amount on the next read.
                objSum = null;
                NotifyPropertyChanged(() => Sum);
            }
        }

        ISum objSum;
        /// <summary>
        /// Wrapper over SummID and CurrencyID, built lazily and cached in objSum;
        /// objSum_PropertyChanged keeps it in step with the identifiers.
        /// </summary>
        public ISum Sum
        {
            get 
            {
                // A wrapper is built only when nothing is cached and a currency is set. With
                // CurrencyID 0 the getter returns null on every call and caches nothing.
                if (objSum == null && CurrencyID > 0)
                {
                    objSum = new RSum();
                    // The handler is attached before amount and currency are filled, so any change
                    // notifications raised while filling pass through objSum_PropertyChanged and
                    // write the same values back.
                    objSum.PropertyChanged += new PropertyChangedEventHandler(objSum_PropertyChanged);
                    //Заполнить сумму
                    objSum.AmountInMinimalUnit = SummID;
                    // Заполнить валюту
                    objSum.Currency = RBusinessObjectFactory.Current.GetObject(CurrencyID, typeof(QUARATOR.Business.Money.ICurrency)) as QUARATOR.Business.Money.ICurrency;
                }
                return objSum;
            }
            set 
            {   
                // Null is rejected with ArgumentNullException. A non-null value must carry both an
                // amount and a currency, because .Value on an empty amount and .ID on a null
                // currency throw, and by then objSum has already been swapped and subscribed.
                if (value != null)
                {
                    if (objSum != null)
                    {
                        // отписаться от обрабочика события для старого объекта
                        objSum.PropertyChanged -= new PropertyChangedEventHandler(objSum_PropertyChanged);
                    }
                    objSum = value;
                    // пописаться на обработчик события валюты/суммы
                    objSum.PropertyChanged += new PropertyChangedEventHandler(objSum_PropertyChanged);

                    // Writes the fields directly rather than through the SummID and CurrencyID
                    // setters, because those setters would null objSum and discard the wrapper
                    // just assigned.
                    nSummID = objSum.AmountInMinimalUnit.Value;
                    nCurrencyID = objSum.Currency.ID;
                }
                else
                {
                    throw new ArgumentNullException("Не допустимое значение для свойства Sum объекта класса 'Реестр исходных документов'");
                }
                NotifyPropertyChanged(() => Sum);
            }
        }

        /// <summary>
        /// Copies edits made on the cached wrapper back into the stored identifiers. It reads
        /// objSum rather than sender, and it writes the fields directly so the cache is not cleared
        /// while the wrapper is being edited. Any other property name only raises the Sum
        /// notification. It is virtual so a derived type can react as well.
        /// </summary>
        protected virtual void objSum_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "AmountInMinimalUnit")
            {
                nSummID = objSum.AmountInMinimalUnit.Value;
            }

            if (e.PropertyName == "Currency")
            {
                nCurrencyID = objSum.Currency.ID;
            }

            NotifyPropertyChanged(() => Sum);
        }
        #endregion

        #region Номер документа РИД
        string sNumber;
        /// <summary>
        /// Номер документа в РИД
        /// </summary>
        [RSavedProperty("n12rnum", "p_sRNUM", SavedOraType = DbParameterType.VarChar2, SavedDirection = ParameterDirection.InputOutput)]
        public string Number
        {

            get
            {
                CheckLoad();
                // A null number is replaced by an empty string, which is cached, so callers never
                // get null. This means the IsNullOrEmpty check in Validate in effect tests for an
                // empty number.
                if (sNumber == null)
                {
                    sNumber = string.Empty;
                }
                return sNumber;
            }
            set
            {
                sNumber = value;
                NotifyPropertyChanged("Number");
            }
        }
        #endregion

        #region Количество документов
        decimal nDocumentsCount;
        /// <summary>
        /// Количество документов
        /// </summary>
        [RSavedProperty("n12rdnm", "p_nRDNM")]
        public decimal DocumentsCount
        {
            get
            {
                CheckLoad();
                return nDocumentsCount;
            }
            set
            {
                nDocumentsCount = value;
                NotifyPropertyChanged(() => DocumentsCount);
            }
        }
        #endregion

        #region Дата регистрации
        DateTime dtCreate;
        /// <summary>
        /// Дата регистрации/создания документа
        /// </summary>
        [RSavedProperty("n12rdat", "p_dtRDAT")]
        public DateTime CreateDate
        {
            get
            {
                CheckLoad();
                return dtCreate;
            }
            set
            {
                dtCreate = value;
                NotifyPropertyChanged(() => CreateDate);
            }
        }
        #endregion

        #region Объект-основание
        decimal nSourceObjectID;
        /// <summary>
        /// Идентификатор объекта-основания
        /// </summary>
        [RSavedProperty("n12frid", "p_nFRID")]
        public decimal SourceObjectID
        {
            get 
            {
                CheckLoad();
                return nSourceObjectID;
            }
            set 
            {
                nSourceObjectID = value;
                NotifyPropertyChanged(() => SourceObjectID);
            }
        }
        #endregion

        #region Тип объекта-основания
        /// <summary>
        /// Stored type identifier of the source object, which SourceObjectType looks up; unlike
        /// SourceObjectType, this setter raises no notification.
        /// </summary>
        Decimal nSourceObjectTypeID;
        /// <summary>
        /// Внутрисистемный идентификатор типа объекта-основания
        /// </summary>
        [RSavedProperty("n12soid", "p_nSOID")]
        protected virtual decimal SourceObjectTypeID
        {
            get
            {
                CheckLoad();
                return nSourceObjectTypeID;
            }
            set
            {
                nSourceObjectTypeID = value;
            }
        }

        /// <summary>
        /// Тип объекта-основания
        /// </summary>
        public QUARATOR.Collection.RStandardCollectionItem SourceObjectType
        {
            get
            {
                // Looks up the item in the TypeOfSourceObjectOfRIDFilter collection by the
                // identifier converted with Convert.ToInt32. That conversion rounds fractional
                // values and throws OverflowException outside the Int32 range, and an unset
                // identifier is looked up as 0.
                return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TypeOfSourceObjectOfRIDFilter).FindByID(
                    Convert.ToInt32(SourceObjectTypeID));
            }
            set
            {
                if (value != null)
                {
                    SourceObjectTypeID = value.ID;
                }
                else
                {
                    // Null is stored as 0, the same value an unset identifier has.
                    SourceObjectTypeID = 0;
                }
                NotifyPropertyChanged(() => SourceObjectType);
            }
        }
        #endregion

        #region Договор
        /// <summary>
        /// Stored contract identifier; null, or a value of 0 or less, means there is no contract.
        /// </summary>
        decimal? nAgreeID;
        /// <summary>
        /// Идентификатор договора
        /// </summary>
        [RSavedProperty("n12agid", "p_nAGID")]
        protected virtual decimal? AgreeID
        {
            get 
            {
                CheckLoad();
                return nAgreeID;
            }
            set 
            {
                nAgreeID = value;
                // Drops the cached contract so Agree fetches the one that matches the new
                // identifier.
                objAgree = null;
                NotifyPropertyChanged(() => Agree);
            }
        }

        IBaseAgree objAgree;
        /// <summary>
        /// Договор
        /// </summary>
        public IBaseAgree Agree
        {
            get
            {
                // Fetches through the object factory only for an identifier above 0. Otherwise it
                // returns null and caches nothing, so each later read checks again.
                if (objAgree == null)
                {
                    if (AgreeID.HasValue)
                    {
                        if (AgreeID > 0)
                        {
                            objAgree = RBusinessObjectFactory.Current.GetObject(AgreeID, typeof(QUARATOR.Business.Agree.IBaseAgree)) as IBaseAgree;
                        }
                    }
                }
                return objAgree;
            }
            set
            {
                objAgree = value;
                if (objAgree != null)
                {
                    // The contract object must implement IBDObjectReference, or the cast throws
                    // InvalidCastException. The field is written directly so the object just
                    // assigned stays cached.
                    nAgreeID = ((IBDObjectReference)objAgree).ID;
                }
                else
                {
                    nAgreeID = null;
                }
                NotifyPropertyChanged(() => Agree);
            }
        }
        #endregion

        #region Вид ценности
        /// <summary>
        /// Stored value-kind identifier whose setter raises no notification; RDeal overrides it to
        /// reset its cached value-kind object.
        /// </summary>
        decimal? nCMPC;
        /// <summary>
        /// Внутрисистемный идентификатор вида ценности
        /// </summary>
        [RSavedProperty("n12cmpc", "p_nCMPC")]
        protected virtual decimal? CMPC
        {
            get
            {
                CheckLoad();
                return nCMPC;
            }
            set
            {
                nCMPC = value;
            }
        }
        #endregion

        #region Сумма НДС
        /// <summary>
        /// Stored VAT amount, nullable; RDeal reads it through the ValueAddedTaxSum wrapper in the
        /// same currency as Sum.
        /// </summary>
        decimal? nValueAddedTaxID;
        /// <summary>
        /// Внутренний идентификатор суммы НДС
        /// </summary>
        [RSavedProperty("n12nsum", "p_nNSUM")]
        protected virtual decimal? ValueAddedTaxID
        {
            get
            {
                CheckLoad();
                return nValueAddedTaxID;
            }
            set
            {
                nValueAddedTaxID = value;
            }
        }
        #endregion

        #region Валюта ценностей
        /// <summary>
        /// Currency of the value amount, kept separate from CurrencyID; together with
        /// TreasureSummID it backs TreasureSum in RDeal.
        /// </summary>
        decimal? nTreasureCurrencyID;
        /// <summary>
        /// Внутренний идентификатор валюты для суммы ценностей
        /// </summary>
        [RSavedProperty("n12ocur", "p_nOCUR", SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
        protected virtual decimal? TreasureCurrencyID
        {
            get
            {
                CheckLoad();
                return nTreasureCurrencyID;
            }
            set
            {
                nTreasureCurrencyID = value;
            }
        }
        #endregion

        #region Сумма ценностей
        decimal? nTreasureSummID;
        /// <summary>
        /// Внутрисистемный идентификатор суммы ценностей
        /// </summary>
        [RSavedProperty("n12osum", "p_nOSUM")]
        protected virtual decimal? TreasureSummID
        {
            get
            {
                CheckLoad();
                return nTreasureSummID;
            }
            set
            {
                nTreasureSummID = value;
            }
        }
        #endregion

        #region Планируемая дата исполнения
        DateTime? dtPlannedDateOfExecution;
        /// <summary>
        /// Запланированная дата исполнения
        /// </summary>
        [RSavedProperty("n12pdat", "p_dtPDAT")]
        public DateTime? PlannedDateOfExecution
        {
            get
            {
                CheckLoad();
                return dtPlannedDateOfExecution;
            }
            set
            {
                dtPlannedDateOfExecution = value;
                NotifyPropertyChanged(() => PlannedDateOfExecution);
            }
        }
        #endregion

        #region Фактическая дата исполнения
        DateTime? dtDateOfExecution;
        /// <summary>
        /// Дата исполнения
        /// </summary>
        [RSavedProperty("n12tdat", "p_dtTDAT")]
        public DateTime? DateOfExecution
        {
            get
            {
                CheckLoad();
                return dtDateOfExecution;
            }
            set
            {
                dtDateOfExecution = value;
                NotifyPropertyChanged(() => DateOfExecution);
            }
        }
        #endregion

        #region Внутренний номер счета
        /// <summary>
        /// Stored identifier of the funding-source contract, which RDeal resolves to an object.
        /// </summary>
        decimal? nFundingSourceAgreeID;
        /// <summary>
        /// Идентификатор договора источника финансирования
        /// </summary>
        [RSavedProperty("n12acnc", "p_nACNC")]
        protected virtual decimal? FundingSourceAgreeID
        {
            get
            {
                CheckLoad();
                return nFundingSourceAgreeID;
            }
            set
            {
                nFundingSourceAgreeID = value;
            }
        }
        #endregion

        #region Расширенные признаки
        /// <summary>
        /// Extended flag string. Like Number, it turns from null into an empty string on read, so
        /// derived code can call string helpers on it without a null check.
        /// </summary>
        string sFlags;
        /// <summary>
        /// Значения расширенных признаков
        /// </summary>
        [RSavedProperty("n12flag", "p_sFLAG")]
        protected virtual string Flags
        {
            get
            {
                CheckLoad();
                if (sFlags == null)
                {
                    sFlags = string.Empty;
                }
                return sFlags;
            }
            set
            {
                sFlags = value;
            }
        }
        #endregion

        #region Идентификатор доверенности
        /// <summary>
        /// Stored power-of-attorney identifier, which RDeal resolves to an ITrust.
        /// </summary>
        decimal? nTrustID;
        /// <summary>
        /// Идентификатор доверенности
        /// </summary>
        [RSavedProperty("n12doid", "p_nDOID")]
        protected virtual decimal? TrustID
        {
            get
            {
                CheckLoad();
                return nTrustID;
            }
            set
            {
                nTrustID = value;
            }
        }



        #endregion

        #region Принадлежность юр. или физич. лицу
        private RBaseLegal _ownerLagal;

        /// <summary>
        /// Private stored property backed by _jpid, which is declared in the region below; like the
        /// other stored properties, it calls CheckLoad before reading.
        /// </summary>
        [RSavedProperty("n12JPID", "n_JPID")]
        private decimal? Jpid
        {
            get
            {
                CheckLoad();
                return _jpid;
            }
            set
            {
                _jpid = value;
            }
        }
        #endregion

        #region Объявление Приватных Переменных


        private decimal? _jpid;


        #endregion

        #region Virtual Save

        /// <summary>
        ///Utility methods for checking the object state from the derived objects
        /// </summary>
        protected virtual void Validate()
        {
            if (string.IsNullOrEmpty(Number))
            {
                throw new RGeneralException("Не указан номер документа");
            }
        }

        /// <summary>
        /// Сохранить объект
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Collects warnings from both steps so the save can go on past them and report them
            // together at the end.
            RErrorCollection errors = new RErrorCollection();
            // When NeedToSave is false, neither validation nor the inherited save runs, and the
            // method returns without error.
            if (NeedToSave)
            {
                try
                {
                    Validate();
                }
                catch (RGeneralException e)
                {
                    // Warning-only failures are collected and the save goes on. Any other error
                    // stops at once, so base.VirtSave is not reached after a failed validation.
                    if (e.ErrorCollection.ContainsOnlyWarnings)
                    {
                        errors.AddRange(e.ErrorCollection);
                    }
                    else
                    {
                        throw e;
                    }
                }
                try
                {
                    // Runs even when Validate produced warnings, and its own warning-only failures
                    // join the same list.
                    base.VirtSave(pConnection);
                }
                catch (RGeneralException e)
                {
                    if (e.ErrorCollection.ContainsOnlyWarnings)
                    {
                        errors.AddRange(e.ErrorCollection);
                    }
                    else
                    {
                        throw e;
                    }
                }
            }
            // A save that finished with warnings still ends in one exception that holds all of
            // them. For example, one warning from Validate and one from the inherited save give a
            // collection of 2. Callers must check for a warnings-only exception to tell this case
            // apart from a failure.
            if (errors.Count > 0)
            {
                throw new RGeneralException(errors);
            }
        }
        #endregion
    }

}

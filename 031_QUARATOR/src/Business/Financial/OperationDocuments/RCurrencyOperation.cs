/*
 * Holds one cash-desk currency operation as a persistent record. Each stored value sits in a
 * backing field behind a getter that calls CheckLoad, and RSavedProperty attributes map these
 * values to n11 columns and to parameters of the REESTR113 load, save and delete procedures. The
 * input, output and profit amounts are each kept twice: as a raw sum plus currency code for
 * persistence, and as a lazily built RSum for callers. An RSum is created from its raw pair on
 * first read. A PropertyChanged handler on it copies later amount or currency changes back into
 * the raw fields, while assigning a whole RSum copies its values through the raw properties. The
 * card flag and the exchange-rate group likewise wrap stored values in a bool and an
 * RExchangeRate.
 */
using System;
using System.ComponentModel;
using System.Windows;

using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Core.Metadata;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;
using QUARATOR.Business.Legal;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.Business.Financial.OperationDocuments
{
    /// <summary>
    /// Объект. Операции по кассе (1.13)
    /// </summary>
    [RSavedClassProperty("P_OBID", "P_OBID", "ID", LoadOraType = DbParameterType.OtInt32, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.OtInt32, SavedDirection = System.Data.ParameterDirection.InputOutput)]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.OtInt32, SavedDirection = System.Data.ParameterDirection.Input)]
    [RLoadProcedure("REESTR113.GetN11CRS", AutoAddErrorParam = false)]
    [RSavedProcedure("REESTR113.CurrencyOperation_Save", CallLoad = false, AutoAddErrorParam = true)]
    [RDeleteProcedure("REESTR113.CurrencyOperation_Delete", AutoAddErrorParam = true)]
    public class RCurrencyOperation : RObject
    {
        #region Constructors
        /// <summary>
        /// Создание пустой операции
        /// </summary>
        public RCurrencyOperation()
            : base(false)
        {
        }
        /// <summary>
        /// Создание новой операции по кассе
        /// </summary>
        /// <param name="isNew">Если true - создается запись в БД</param>
        public RCurrencyOperation(bool isNew)
            : base(isNew)
        {
            // Only this constructor sets defaults. With the parameterless constructor, CardFlag
            // stays null (which CardFlagB still reads as false) and TemplateID stays 0.
            CardFlagB = false;
            TemplateID = 1;
        }
        #endregion
        #region Public proeprties
        #region Идентификатор операции финансового учета
        
        /// <summary>
        /// Идентификатор операции финансового учета (еслои Null, то данные в таблице RFINANCIALOP)
        /// </summary>
        [RSavedProperty("n11loid", "p_nLOID", DeleteName = "p_nLOID")]
        public decimal? ListOperationID
        {
            get
            {
                CheckLoad();
                return nListOperationID;
            }
            set
            {
                nListOperationID = value;
            }
        }
        /// <summary>
        /// Null until set or loaded. ListOperationID and NextNumber are the only properties here
        /// whose mapping also names a delete parameter, so both are passed to the delete procedure.
        /// </summary>
        private decimal? nListOperationID = null;
        #endregion
        #region Идентификатор документа закрытия дня
        /// <summary>
        /// Идентификатор документа закрытия дня (поле SEID из таблицы RSESSIONOPERDOC)
        /// </summary>
        [RSavedProperty("n11seid", "p_nSEID")]
        public decimal OperdocID
        {
            get
            {
                CheckLoad();
                return nOperdocID;
            }
            set
            {
                nOperdocID = value;
            }
        }
        /// <summary>
        /// Non-nullable with a default of 0, so an unset document ID cannot be told apart from ID
        /// 0.
        /// </summary>
        private decimal nOperdocID = 0;
        #endregion
        #region Дата совершения перации
        /// <summary>
        /// Дата совершения перации
        /// </summary>
        [RSavedProperty("n11oddt", "p_nODDT")]
        public DateTime OperationDate
        {
            get
            {
                CheckLoad();
                return dOperationDate;
            }
            set
            {
                dOperationDate = value;
            }
        }
        /// <summary>
        /// DateTime.MinValue stands for "not set" until a value is loaded or assigned.
        /// </summary>
        private DateTime dOperationDate = DateTime.MinValue;
        #endregion
        #region Номер машинограммы
        /// <summary>
        /// Номер машинограммы
        /// </summary>
        [RSavedProperty("n11nnum", "p_nNNUM", DeleteName = "p_nNNUM")]
        public decimal? NextNumber
        {
            get
            {
                CheckLoad();
                return nNextNumber;
            }
            set
            {
                nNextNumber = value;
            }
        }
        private decimal? nNextNumber = null;
        #endregion
        #region Код операции
        /// <summary>
        /// Код операции
        /// </summary>
        [RSavedProperty("n11code", "p_nCODE")]
        [RValidateProperty()]
        public decimal CodeOperationID
        {
            get
            {
                CheckLoad();
                return nCodeOperationID;
            }
            set
            {
                nCodeOperationID = value;
            }
        }
        /// <summary>
        /// Код операции
        /// </summary>
        [RValidateProperty()]
        public RStandardCollectionItem CodeOperation
        {
            get
            {
                // Only positive IDs are looked up; 0 (the value a null assignment leaves) and
                // negative IDs give null. The item is fetched from the ST_RQCODEINVENTORY
                // collection on every read and is not cached. For example, CodeOperationID 7 looks
                // up item 7. Convert.ToInt32 rounds a fractional ID to the nearest integer and
                // throws OverflowException outside the Int32 range.
                if (CodeOperationID > 0)
                {
                    return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ST_RQCODEINVENTORY)
                        .FindByID(Convert.ToInt32(CodeOperationID));
                }
                return null;
            }
            set
            {
                if (value != null)
                {
                    // Only value.ID is kept, not the item itself. A null value stores 0, so the
                    // getter then returns null.
                    CodeOperationID = value.ID;
                }
                else
                {
                    CodeOperationID = 0;
                }
                // The notification is raised here because the CodeOperationID setter raises none,
                // so a binding to CodeOperationID alone is not notified of this change.
                NotifyPropertyChanged("CodeOperation");
            }
        }
        private decimal nCodeOperationID = 0;
        #endregion

        #region Вносимая сумма
        /// <summary>
        /// Вносимая сумма
        /// </summary>
        public RSum InputAmount
        {
            get
            {
                if (objInputAmount == null)
                {
                    // The RSum is built only when a positive currency code exists. With a null or
                    // non-positive code, nothing is cached and null is returned, so the next read
                    // tries again. For example, InputCurrCode 3 and InputSumm 1500 give an RSum
                    // with the currency returned for code 3 and AmountInMinimalUnit 1500. If
                    // InputSumm is null, the amount is not assigned.
                    if (InputCurrCode != null && InputCurrCode > 0) 
                    {
                        objInputAmount = new RSum();
                        //Валюта
                        objInputAmount.Currency = RCurrency.GetCurrency((decimal)InputCurrCode);
                        //Сумма
                        if (InputSumm != null)
                        {
                            objInputAmount.AmountInMinimalUnit = (decimal)InputSumm;
                        }
                        //Событие на изменение суммы
                        ((INotifyPropertyChanged)objInputAmount).PropertyChanged += new PropertyChangedEventHandler(Amount_PropertyChanged);
                    }
                }
                // After the first successful build, the cached object is returned as is. Later
                // writes to InputSumm or InputCurrCode do not rebuild it; the raw fields follow
                // the RSum only through the change handler and this property's setter.
                return objInputAmount;
            }
            set
            {
                // The old RSum is unsubscribed first so that, once replaced, it no longer writes
                // into this object's fields. The -= with a new delegate instance works because
                // delegates for the same instance method on the same target compare equal.
                if (objInputAmount != null)
                {
                    ((INotifyPropertyChanged)objInputAmount).PropertyChanged -= new PropertyChangedEventHandler(Amount_PropertyChanged);
                }
                objInputAmount = value;
                //В поля для хранения
                if (objInputAmount != null)
                {
                    // Values are copied through the public properties, so InputCurrCode also
                    // raises its notifications. The new value's Currency must not be null, because
                    // its ID is read without a check.
                    InputSumm = objInputAmount.AmountInMinimalUnit;
                    InputCurrCode = ((IBDObjectReference)objInputAmount.Currency).ID;
                    //Событие на изменение суммы
                    ((INotifyPropertyChanged)objInputAmount).PropertyChanged += new PropertyChangedEventHandler(Amount_PropertyChanged);
                }
                else
                {
                    // A null assignment clears both raw fields, so the getter returns null until a
                    // positive code is stored again.
                    InputSumm = null;
                    InputCurrCode = null;
                }
                NotifyPropertyChanged("InputAmount");
            }
        }       
        private RSum objInputAmount = null;
        /// <summary>
        /// Записать значение суммы во внутренние поля
        /// </summary>
        /// <param name="sender">источник события</param>
        /// <param name="e">Параметры события</param>
        void Amount_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Writes the backing fields rather than the properties, so no change notification is
            // raised from here. The handler is attached only to the cached RSum, so InputAmount
            // here returns that same object. An amount change updates the sum, and a currency
            // change updates the code.
            if (e.PropertyName == "Amount" || e.PropertyName == "AmountInMinimalUnit")
            {
                nInputSumm = InputAmount.AmountInMinimalUnit;
            }
            if (e.PropertyName == "Currency")
            {
                // A cleared currency stores a null code and leaves the stored sum unchanged.
                if (InputAmount.Currency != null)
                {
                    nInputCurrCode = ((IBDObjectReference)InputAmount.Currency).ID;
                }
                else
                {
                    nInputCurrCode = null;
                }
            }
        }

        /// <summary>
        /// Вносимая сумма
        /// </summary>
        [RSavedProperty("n11insm", "p_nINSM")]
        public decimal? InputSumm
        {
            get
            {
                CheckLoad();
                return nInputSumm;
            }
            set
            {
                nInputSumm = value;
            }
        }
        private decimal? nInputSumm = null;
        /// <summary>
        /// Код вносимой валюты
        /// </summary>
        [RSavedProperty("n11incr", "p_nINCR")]
        public decimal? InputCurrCode
        {
            get
            {
                CheckLoad();
                return nInputCurrCode;
            }
            set
            {
                nInputCurrCode = value;
                //Событие на изменение суммы
                NotifyPropertyChanged("InputCurrCode");
                NotifyPropertyChanged("InputAmount");
            }
        }
        private decimal? nInputCurrCode = null;
        #endregion
        #region Сумма
        /// <summary>
        /// Сумма
        /// </summary>
        public RSum OutputAmount
        {
            get
            {
                if (objOutputAmount == null)
                {
                    // Same lazy build as InputAmount, using the output code and sum and the
                    // OutputAmount_PropertyChanged handler. For example, OutputCurrCode 0 returns
                    // null and caches nothing.
                    if (OutputCurrCode != null && OutputCurrCode > 0)
                    {
                        objOutputAmount = new RSum();
                        //Валюта
                        objOutputAmount.Currency = RCurrency.GetCurrency((decimal)OutputCurrCode);
                        //Сумма
                        if (OutputSumm != null)
                        {
                            objOutputAmount.AmountInMinimalUnit = (decimal)OutputSumm;
                        }
                        //Событие на изменение суммы
                        ((INotifyPropertyChanged)objOutputAmount).PropertyChanged += new PropertyChangedEventHandler(OutputAmount_PropertyChanged);
                    }
                }
                return objOutputAmount;
            }
            set
            {
                // The previous RSum is detached before replacement, as in the InputAmount setter.
                if (objOutputAmount != null)
                {
                    ((INotifyPropertyChanged)objOutputAmount).PropertyChanged -= new PropertyChangedEventHandler(OutputAmount_PropertyChanged);
                }
                objOutputAmount = value;
                //В поля для хранения
                if (objOutputAmount != null)
                {
                    // As with InputAmount, the assigned RSum must carry a non-null Currency, since
                    // its ID is read directly.
                    OutputSumm = objOutputAmount.AmountInMinimalUnit;
                    OutputCurrCode = ((IBDObjectReference)objOutputAmount.Currency).ID;
                    //Событие на изменение суммы
                    ((INotifyPropertyChanged)objOutputAmount).PropertyChanged += new PropertyChangedEventHandler(OutputAmount_PropertyChanged);
                }
                else
                {
                    OutputSumm = null;
                    OutputCurrCode = null;
                }
                NotifyPropertyChanged("OutputAmount");
            }
        }
        private RSum objOutputAmount = null;
        /// <summary>
        /// Записать значение суммы во внутренние поля
        /// </summary>
        /// <param name="sender">источник события</param>
        /// <param name="e">Параметры события</param>
        void OutputAmount_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Mirrors Amount_PropertyChanged for the output pair and writes only the backing
            // fields.
            if (e.PropertyName == "Amount" || e.PropertyName == "AmountInMinimalUnit")
            {
                nOutputSumm = OutputAmount.AmountInMinimalUnit;
            }
            if (e.PropertyName == "Currency")
            {
                if (OutputAmount.Currency != null)
                {
                    nOutputCurrCode = ((IBDObjectReference)OutputAmount.Currency).ID;
                }
                else
                {
                    nOutputCurrCode = null;
                }
            }
        }
        /// <summary>
        /// Сумма
        /// </summary>
        [RSavedProperty("n11ousm", "p_nOUSM")]
        public decimal? OutputSumm
        {
            get
            {
                CheckLoad();
                return nOutputSumm;
            }
            set
            {
                nOutputSumm = value;
            }
        }
        private decimal? nOutputSumm = null;
        /// <summary>
        /// Код валюты
        /// </summary>
        [RSavedProperty("n11oucr", "p_nOUCR")]
        public decimal? OutputCurrCode
        {
            get
            {
                CheckLoad();
                return nOutputCurrCode;
            }
            set
            {
                nOutputCurrCode = value;
                // Unlike InputCurrCode, this setter notifies only OutputAmount; no OutputCurrCode
                // change event is raised.
                NotifyPropertyChanged("OutputAmount");
            }
        }
        private decimal? nOutputCurrCode = null;
        
        /// <summary>
        /// Курс конвертации
        /// </summary>
        [RSavedProperty("n11curs", "p_nCURS")]
        public decimal? ConvertationCurse
        {
            get
            {
                CheckLoad();
                return nConvertationCurse;
            }
            set
            {
                nConvertationCurse = value;
            }
        }
        /// <summary>
        /// Stored independently of the two amounts. Nothing in this class derives it from them or
        /// checks it against them.
        /// </summary>
        private decimal? nConvertationCurse = null;
        #endregion
        #region Курсовой доход
        /// <summary>
        /// Курсовая прибыль
        /// </summary>
        public RSum ProfitAmount
        {
            get
            {
                if (objProfitAmount == null)
                {
                    // Same lazy build as the other amounts, using the profit code and sum. A null
                    // or non-positive ProfitCurrCode leaves the getter returning null.
                    if (ProfitCurrCode != null && ProfitCurrCode >0)
                    {
                        objProfitAmount = new RSum();
                        //Валюта
                        objProfitAmount.Currency = RCurrency.GetCurrency((decimal)ProfitCurrCode);
                        //Сумма
                        if (ProfitSumm != null)
                        {
                            objProfitAmount.AmountInMinimalUnit = (decimal)ProfitSumm;
                        }
                        //Событие на изменение суммы
                        ((INotifyPropertyChanged)objProfitAmount).PropertyChanged += new PropertyChangedEventHandler(ProfitAmount_PropertyChanged);
                    }
                }
                return objProfitAmount;
            }
            set
            {
                // The previous profit RSum is detached so that it stops updating ProfitSumm and
                // ProfitCurrCode.
                if (objProfitAmount != null)
                {
                    ((INotifyPropertyChanged)objProfitAmount).PropertyChanged -= new PropertyChangedEventHandler(ProfitAmount_PropertyChanged);
                }
                objProfitAmount = value;
                //В поля для хранения
                if (objProfitAmount != null)
                {
                    // The assigned RSum must carry a non-null Currency, since its ID is read
                    // without a check.
                    ProfitSumm = objProfitAmount.AmountInMinimalUnit;
                    ProfitCurrCode = ((IBDObjectReference)objProfitAmount.Currency).ID;
                    //Событие на изменение суммы
                    ((INotifyPropertyChanged)objProfitAmount).PropertyChanged += new PropertyChangedEventHandler(ProfitAmount_PropertyChanged);
                }
                else
                {
                    ProfitSumm = null;
                    ProfitCurrCode = null;
                }
                NotifyPropertyChanged("ProfitAmount");
            }
        }
        private RSum objProfitAmount = null;
        /// <summary>
        /// Записать значение суммы во внутренние поля
        /// </summary>
        /// <param name="sender">источник события</param>
        /// <param name="e">Параметры события</param>
        void ProfitAmount_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Mirrors the other two handlers for the profit pair and writes only the backing
            // fields.
            if (e.PropertyName == "Amount" || e.PropertyName == "AmountInMinimalUnit")
            {
                nProfitSumm = ProfitAmount.AmountInMinimalUnit;
            }
            if (e.PropertyName == "Currency")
            {
                if (ProfitAmount.Currency != null)
                {
                    nProfitCurrCode = ((IBDObjectReference)ProfitAmount.Currency).ID;
                }
                else
                {
                    nProfitCurrCode = null;
                }
            }
        }
        /// <summary>
        /// Курсовая прибыль
        /// </summary>
        [RSavedProperty("n11cosm", "p_nCOSM")]
        public decimal? ProfitSumm
        {
            get
            {
                CheckLoad();
                return nProfitSumm;
            }
            set
            {
                nProfitSumm = value;
            }
        }
        private decimal? nProfitSumm = null;
        /// <summary>
        /// Код валюты
        /// </summary>
        [RSavedProperty("n11cocr", "p_nCOCR")]
        public decimal? ProfitCurrCode
        {
            get
            {
                CheckLoad();
                return nProfitCurrCode;
            }
            set
            {
                nProfitCurrCode = value;
                // Like OutputCurrCode, this setter notifies only the derived ProfitAmount.
                NotifyPropertyChanged("ProfitAmount");
            }
        }
        private decimal? nProfitCurrCode = null;
        #endregion

        /// <summary>
        /// ArhiveID is private and is the only property here saved with InputOutput direction, so
        /// its save parameter both sends and receives a value. Only its own accessors touch it in
        /// this class.
        /// </summary>
        private decimal nArhiveID = 0;
        /// <summary>
        /// Идентификатор узла справочника Архивов
        /// </summary>
        [RSavedProperty("n11_arh", "p_nARH", SavedOraType = DbParameterType.OtInt32, SavedDirection = System.Data.ParameterDirection.InputOutput)]
        private decimal ArhiveID
        {
            get
            {
                CheckLoad();
                return nArhiveID;
            }
            set
            {
                nArhiveID = value;
            }
        }
        private decimal? nAccountID = null;
        /// <summary>
        /// Идентификатор спец. счета (внесение/выдача) указывается в случаях, когда не заполняются счета
        /// из спровочника кодов операции
        /// </summary>
        [RSavedProperty("n11acnc", "p_nACNC")]
        public decimal? AccountID
        {
            get
            {
                CheckLoad();
                return nAccountID;
            }
            set
            {
                nAccountID = value;
            }
        }
        /// <summary>
        /// Признак поступления на карточку
        /// </summary>
        [RSavedProperty("n11card", "p_nCARD")]
        private string CardFlag
        {
            get
            {
                CheckLoad();
                return sCardFlag;
            }
            set
            {
                sCardFlag = value;
            }
        }
        /// <summary>
        /// Null until loaded or set. The isNew constructor sets it to "N" through CardFlagB.
        /// </summary>
        private string sCardFlag = null;
        /// <summary>
        /// Признак поступления на карточку
        /// </summary>
        public bool CardFlagB
        {
            set
            {
                CardFlag = value ? "X" : "N";
            }
            get
            {
                // Only an exact, case-sensitive "X" is true, so null, "N" or any other string
                // gives false.
                return CardFlag == "X";
            }
        }
        
        /// <summary>
        /// Holds the same pair of rate dates as RCurrencyOperationReestr, but stored in n11 columns
        /// instead of n10.
        /// </summary>
        private DateTime? nDateOperDayCurse = null;
        /// <summary>
        /// На конец какого дня будет курс для КО (если nill - текущий)
        /// </summary>
        [RSavedProperty("n11rtdt", "p_nRTDT")]
        public DateTime? DateOperDayCurse
        {
            get
            {
                CheckLoad();
                return nDateOperDayCurse;
            }
            set
            {
                nDateOperDayCurse = value;
            }
        }
        private DateTime? nStartDateCurse = null;
        /// <summary>
        /// На начало какого дня будет курс для КО (если nill - текущий)
        /// </summary>
        [RSavedProperty("n11dtef", "p_nDTEF")]
        public DateTime? StartDateCurse
        {
            get
            {
                CheckLoad();
                return nStartDateCurse;
            }
            set
            {
                nStartDateCurse = value;
            }
        }

        /// <summary>
        /// Defaults to 0 here, but the isNew constructor sets it to 1.
        /// </summary>
        private decimal nTemplateID = 0;
        /// <summary>
        /// Идентификатор шаблона чека (поле ID в справочнике "Шаблоны бланков")
        /// </summary>
        [RSavedProperty("n11dnum", "p_nDNUM")]
        public decimal TemplateID
        {
            get
            {
                CheckLoad();
                return nTemplateID;
            }
            set
            {
                nTemplateID = value;
            }
        }

        /// <summary>
        /// Holds the stored ID behind GroupExchangeRate, so both properties always describe the
        /// same group.
        /// </summary>
        private decimal? nGroupCourseRatesID = null;
        /// <summary>
        /// Идентификатор группы котировок
        /// </summary>
        [RSavedProperty("n11rtyp", "p_nRTYP")]
        public decimal? GroupCourseRatesID
        {
            get
            {
                CheckLoad();
                return nGroupCourseRatesID;
            }
            set { nGroupCourseRatesID = value; }
        }
        /// <summary>
        /// Группа котировок
        /// </summary>
        public RExchangeRate GroupExchangeRate
        {
            get
            {
                // Reads through GroupCourseRatesID, so an unloaded object is loaded first.
                decimal? groupID = GroupCourseRatesID;
                if (groupID.HasValue)
                {
                    // A new RExchangeRate is constructed on every read, so two reads return
                    // distinct objects for the same ID.
                    return new RExchangeRate(groupID.Value);
                }
                return null;
            }
            set
            {
                // A null value clears the stored ID. Otherwise only value.ID is kept, not the
                // object.
                if (value == null)
                {
                    GroupCourseRatesID = null;
                }
                else
                {
                    GroupCourseRatesID = value.ID;
                }
            }
        }
        #endregion
    }
}

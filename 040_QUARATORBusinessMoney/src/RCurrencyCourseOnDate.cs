/*
 * Holds one stored rate record keyed by a base currency id, a second currency id, a rate-type id
 * and an effective date/time, and is loaded, saved and deleted through the COURSE procedures named
 * on the class. The key properties carry both load-input and save/delete parameter mappings. The
 * other mapped getters call CheckLoad before returning their fields. Currency and rate-type
 * objects are fetched from RBusinessObjectFactory by id. The three rates are stored unscaled, and
 * the WithCoefficient properties multiply them by CountOfIdSecondCurrency. Once VirtLoad has
 * completed, changing that count rescales the stored rates so the multiplied figures stay the
 * same.
 */
using System;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.BankTopology;
using QUARATOR.Common;
using QUARATOR.Core;
using System.Xml.Serialization;

// ReSharper disable CheckNamespace
namespace QUARATOR.Business.Money
{
    [RLoadProcedure("COURSE.GetExchRCourse", ThisOnly = true)]
    [RSavedProcedure("COURSE.SaveExchRCourse", ThisOnly = true)]
    [RDeleteProcedure("COURSE.DeleteExchRCourse", ThisOnly = true)]
    public class RCurrencyCourseOnDate : RBaseObject
    {
        /// <summary>
        /// Поле объекта: Курс валюьт
        /// </summary>
        private RExchangeRate m_ExchangeRate;

        /// <summary>
        /// Поле объекта: Пара валют
        /// </summary>
        private RExchangeRateCurrencyPair m_ExchangeRateCurrencyPair;

        /// <summary>
        /// Поле объекта: Пользователь 
        /// </summary>
        private IUser m_User;

        /// <summary>
        /// код базовой валюты
        /// </summary>
        private Decimal m_IdBaseCurrency;

        /// <summary>
        /// код второй валюты
        /// </summary>
        private Decimal m_IdSecondCurrency;

        /// <summary>
        /// код курса
        /// </summary>
        private Decimal m_IdExchangeRate;

        /// <summary>
        /// Дата/время курса
        /// </summary>
        private DateTime m_DateTimeEffective;

        /// <summary>
        /// Дата установки курса
        /// </summary>
        private DateTime m_OperDate;

        /// <summary>
        /// Курс
        /// </summary>
        private Double? m_CurrRate;

        /// <summary>
        /// Курс к базовой валюте
        /// </summary>
        private Double? m_ToBaseCurrRate;

        /// <summary>
        /// Курс из базовой валюты
        /// </summary>
        private Double? m_FromBaseCurrRate;

        /// <summary>
        /// Комментарий
        /// </summary>
        private String m_Comment;

        /// <summary>
        /// ID пользователя
        /// </summary>
        private Decimal m_IdUserCreated;

        /// <summary>
        /// Количество единиц вторых валют. Обычно равняется 1, однако может быть равно 10,100 и т.д.
        /// </summary>
        private Decimal m_CountOfIdSecondCurrency;

        /// <summary>
        /// Id файла курсов валют 
        /// </summary>
        private Decimal m_IdFileReceived;

        /// <summary>
        /// Дата создания курса
        /// </summary>
        private DateTime m_DateTimeCreated;

        /// <summary>
        /// Поле объекта: Базовая валюта
        /// </summary>
        private RCurrency m_BaseCurrency;

        /// <summary>
        /// Поле объекта: Вторая валюта
        /// </summary>
        private RCurrency m_SecondCurrency;

        /// <summary>
        /// Все свойства курса прошли инициализацию.
        /// </summary>
        private bool m_IsAllPropertiesInitialized;
                
        /// <summary>
        /// Every id stays zero; Initialize sets Comment to an empty string and the unit count to 1.
        /// </summary>
        public RCurrencyCourseOnDate()
        {
            Initialize();
        }

        /// <summary>
        /// Курс валюты на дату
        /// </summary>
        /// <param name="rtyp">код курса</param>
        /// <param name="bcur">код базовой валюты</param>
        /// <param name="curc">код второй валюты</param>
        /// <param name="tm">дата курса</param>
        /// <param name="countOfIdSecondCurrency">количество единиц второй валюты</param>
        public RCurrencyCourseOnDate(Decimal rtyp, Decimal bcur, Decimal curc, DateTime tm, Decimal countOfIdSecondCurrency)
        {
            // Initialize runs first so that the count argument assigned below replaces its default
            // of 1.
            Initialize();
            m_IdBaseCurrency = bcur;
            m_IdSecondCurrency = curc;
            m_IdExchangeRate = rtyp;
            
            // The rate type is resolved here at construction; the as-cast leaves m_ExchangeRate
            // null if the factory returns nothing or an object of another type.
            m_ExchangeRate = RBusinessObjectFactory.Current.GetObject(m_IdExchangeRate, RObjectStandardTypes.ExchangeRate) as RExchangeRate;

            m_DateTimeEffective = tm;
            // Written to the field directly, so unlike the CountOfIdSecondCurrency setter no rates
            // are rescaled and no change notification is raised.
            m_CountOfIdSecondCurrency = countOfIdSecondCurrency;
        }
        
        /// <summary>
        /// Shared by both constructors; m_IsAllPropertiesInitialized is not touched here, so it
        /// stays false until VirtLoad sets it.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            m_Comment = String.Empty;
            m_CountOfIdSecondCurrency = 1;
        }

        /// <summary>
        /// Базовая валюта
        /// </summary>
        public RCurrency BaseCurrency
        {
            get
            {
                // The factory result is cached on first read; if the lookup yields null the field
                // stays null and the next read queries the factory again.
                return m_BaseCurrency = m_BaseCurrency ??
                                        (RBusinessObjectFactory.Current.GetObject(IdBaseCurrency, typeof(RCurrency)) as RCurrency);
            }
            set
            {
                // Assigning null clears the cache but keeps the old id, so the next read reloads
                // the currency by that id.
                m_BaseCurrency = value;
                if (value != null) m_IdBaseCurrency = value.ID;
            }
        }

        /// <summary>
        /// Вторая валюта
        /// </summary>
        public RCurrency SecondCurrency
        {
            get
            {
                // Same lazy lookup as BaseCurrency, keyed by IdSecondCurrency.
                return m_SecondCurrency = m_SecondCurrency ??
                                          (RBusinessObjectFactory.Current.GetObject(IdSecondCurrency, typeof(RCurrency)) as RCurrency);
            }
            set
            {
                m_SecondCurrency = value;
                if (value != null) m_IdSecondCurrency = value.ID;   
            }
        }

        /// <summary>
        /// Курс валют
        /// </summary>
        [RSavedProperty("B40RTYP", "", "ID", LoadDirection = System.Data.ParameterDirection.Output)]
        public RExchangeRate ExchangeRate
        {
            get
            {
                // CheckLoad and StdGet run only when a rate object is already present; a null
                // field is returned as is, with no load attempt.
                if (m_ExchangeRate != null)
                {
                    CheckLoad();
                    m_ExchangeRate = (RExchangeRate)StdGet(m_ExchangeRate, "ExchangeRate");
                }
                return m_ExchangeRate;
            }
            set
            {
                m_ExchangeRate = value;
                // Keeps IdExchangeRate in step with the object; assigning null leaves the id
                // unchanged.
                if (m_ExchangeRate != null) m_IdExchangeRate = value.ID;
            }
        }

        /// <summary>
        /// Курсы валют
        /// </summary>
        [RSavedProperty("B40CURC", "", "IdSecondCurrency", LoadDirection = System.Data.ParameterDirection.Output)]
        [RSavedProperty("B40RTYP", "", "IdExchangeRate", LoadDirection = System.Data.ParameterDirection.Output)]
        [RSavedProperty("B40BCUR", "", "IdBaseCurrency", LoadDirection = System.Data.ParameterDirection.Output)]
        public RExchangeRateCurrencyPair ExchangeRateCurrencyPair
        {
            get
            {
                // Same pattern as ExchangeRate: resolution through StdGet happens only for a
                // non-null field.
                if (m_ExchangeRateCurrencyPair != null)
                {
                    CheckLoad();
                    m_ExchangeRateCurrencyPair = (RExchangeRateCurrencyPair)StdGet(m_ExchangeRateCurrencyPair, "ExchangeRateCurrencyPair");
                }
                return m_ExchangeRateCurrencyPair;
            }
            set { m_ExchangeRateCurrencyPair = value; }
        }

        /// <summary>
        /// код базовой валюты
        /// </summary>
        [RSavedProperty("p_nB40BCUR", "", LoadDirection = System.Data.ParameterDirection.Input, LoadOraType = DbParameterType.Decimal)]
        [RSavedProperty("B40BCUR", "p_nBCUR", DeleteName = "p_nBCUR")]
        public Decimal IdBaseCurrency
        {
            // Mapped getters call CheckLoad before reading their field, while setters write the
            // field without calling it.
            get { CheckLoad(); return m_IdBaseCurrency; }
            set { m_IdBaseCurrency = value; }
        }

        /// <summary>
        /// код второй валюты
        /// </summary>
        [RSavedProperty("p_nB40CURC", "", LoadDirection = System.Data.ParameterDirection.Input, LoadOraType = DbParameterType.Decimal)]
        [RSavedProperty("B40CURC", "p_nCURC", DeleteName = "p_nCURC")]
        public Decimal IdSecondCurrency
        {
            get { CheckLoad(); return m_IdSecondCurrency; }
            set { m_IdSecondCurrency = value; }
        }

        /// <summary>
        /// код курса
        /// </summary>
        [RSavedProperty("p_nB40RTYP", "", LoadDirection = System.Data.ParameterDirection.Input, LoadOraType = DbParameterType.Decimal)]
        [RSavedProperty("B40RTYP", "p_nRTYP", DeleteName = "p_nRTYP")]
        public Decimal IdExchangeRate
        {
            get { CheckLoad(); return m_IdExchangeRate; }
            set { m_IdExchangeRate = value; }
        }

        /// <summary>
        /// Дата/время курса
        /// </summary>
        [RSavedProperty("p_nB40DTEF", "", LoadDirection = System.Data.ParameterDirection.Input, LoadOraType = DbParameterType.Date)]
        [RSavedProperty("B40DTEF", "p_nDTEF", DeleteName = "p_nDTEF")]
        public DateTime DateTimeEffective
        {
            get { CheckLoad(); return m_DateTimeEffective; }
            set { m_DateTimeEffective = value; }
        }

        /// <summary>
        /// Дата установки курса
        /// </summary>
        [RSavedProperty("B40RTDT", "p_nRTDT")]
        public DateTime OperDate
        {
            get { CheckLoad(); return m_OperDate; }
            set { m_OperDate = value; }
        }

        /// <summary>
        /// Курс
        /// </summary>
        [RSavedProperty("B40CURR", "p_nCURR")]
        public Double? CurrRate
        {
            get { CheckLoad(); return m_CurrRate; }
            set
            {
                m_CurrRate = value;
                // CurrRateWithCoefficient is derived from this value, so its listeners must
                // refresh whenever the raw rate changes.
                RaisePropertyChanged(() => CurrRateWithCoefficient);
            }
        }

        /// <summary>
        /// Котировка со количеством единиц в Котируемой валюте (m_CountOfIdSecondCurrency)
        /// </summary>
        public Double? CurrRateWithCoefficient
        {
            get
            {
                // Example: CurrRate 0.75 with a count of 100 gives 75; a null rate gives null. The
                // decimal count becomes a double by formatting it as text and parsing that text
                // back.
                return (CurrRate != null
                        ? CurrRate * double.Parse(CountOfIdSecondCurrency.ToString())
                        : null);
            }
            set
            {
                // Inverse of the getter: entering 75 with a count of 100 stores 0.75 through the
                // CurrRate setter, which also raises the notification.
                CurrRate = value != null
                               ? value/double.Parse(CountOfIdSecondCurrency.ToString())
                               : null;
            }
        }

        /// <summary>
        /// Курс в базовой валюте
        /// </summary>
        [RSavedProperty("B40TBCR", "p_nTBCR")]
        public Double? ToBaseCurrRate
        {
            get { CheckLoad(); return m_ToBaseCurrRate; }
            set
            {
                m_ToBaseCurrRate = value;
                RaisePropertyChanged(() => ToBaseCurrRateWithCoefficient);
            }
        }
        
        /// <summary>
        /// Кросс-курс в базовой валюте со значением Количество котируемеых валют
        /// </summary>
        public Double? ToBaseCurrRateWithCoefficient
        {
            get
            {
                // Same scaling as CurrRateWithCoefficient, applied to ToBaseCurrRate.
                return (ToBaseCurrRate != null
                        ? ToBaseCurrRate * double.Parse(CountOfIdSecondCurrency.ToString())
                        : null);
            }
            set
            {
                // Divides by the count and writes through the ToBaseCurrRate setter, so the
                // notification is raised there.
                ToBaseCurrRate = value != null
                               ? value / double.Parse(CountOfIdSecondCurrency.ToString())
                               : null;
            }
        }

        /// <summary>
        /// Курс из базовой валюты
        /// </summary>
        [RSavedProperty("B40FBCR", "p_nFBCR")]
        public Double? FromBaseCurrRate
        {
            get { CheckLoad(); return m_FromBaseCurrRate; }
            set
            {
                m_FromBaseCurrRate = value;
                RaisePropertyChanged(() => FromBaseCurrRateWithCoefficient);
            }
        }

        /// <summary>
        /// Кросс-курс в базовую валюту со значением Количество котируемеых валют
        /// </summary>
        public Double? FromBaseCurrRateWithCoefficient
        {
            get
            {
                // Same scaling as CurrRateWithCoefficient, applied to FromBaseCurrRate.
                return (FromBaseCurrRate != null
                        ? FromBaseCurrRate * double.Parse(CountOfIdSecondCurrency.ToString())
                        : null);
            }
            set
            {
                FromBaseCurrRate = value != null
                               ? value / double.Parse(CountOfIdSecondCurrency.ToString())
                               : null;
            }
        }

        /// <summary>
        /// Комментарий
        /// </summary>
        [RSavedProperty("B40COMM", "p_nCOMM")]
        public String Comment
        {
            get { CheckLoad();  return m_Comment; }
            set { m_Comment = value; }
        }

        /// <summary>
        /// Пользователь, установивший курс
        /// </summary>
        [RSavedProperty("B40EMID", "p_nEMID")]
        public Decimal IdUserCreated
        {
            get { CheckLoad(); return m_IdUserCreated; }
            set { m_IdUserCreated = value; }
        }

        /// <summary>
        /// Не нулевой курс
        /// </summary>
        private Double CurrRateNotNull
        {
            get
            {
                // Substitutes 0 for a missing rate so that the CountOfIdSecondCurrency setter can
                // multiply it.
                if (CurrRate != null)
                    return (Double) CurrRate;
                return 0;
            }
        }

        /// <summary>
        /// Не нулевой курс из базовой валюты
        /// </summary>
        private Double FromBaseCurrRateNotNull
        {
            get
            {
                if (FromBaseCurrRate != null)
                    return (Double) FromBaseCurrRate;
                return 0;
            }
        }

        /// <summary>
        /// Не нулевой курс к базовой валюте
        /// </summary>
        private Double ToBaseCurrRateNotNull
        {
            get
            {
                if (ToBaseCurrRate != null)
                    return (Double) ToBaseCurrRate;
                return 0;
            }
        }

        /// <summary>
        /// Количество единиц вторых валют. Обычно равняется 1, однако может быть равно 10,100 и т.д.
        /// </summary>
        [RSavedProperty("B40RCNT", "p_nRCNT")]
        public Decimal CountOfIdSecondCurrency
        {
            get { CheckLoad(); return m_CountOfIdSecondCurrency;  }
            set
            {
                // A factor of 1 leaves the rates' values as they are while VirtLoad has not yet
                // completed.
                double rate = 1.0;
                if (m_IsAllPropertiesInitialized)
                {
                    // The old/new ratio keeps each rate times count constant. With CurrRate 75 at
                    // count 1, setting 100 gives a factor of 0.01, CurrRate 0.75, and
                    // CurrRateWithCoefficient still 75. The old count is read from the field
                    // without CheckLoad, and a new value of zero makes this decimal division
                    // throw.
                    rate = (double) (m_CountOfIdSecondCurrency/value);
                }
                m_CountOfIdSecondCurrency = value;
                // Rates that were null become 0, because the NotNull helpers replace null before
                // multiplying; each rate setter also raises its own WithCoefficient notification.
                CurrRate = CurrRateNotNull * rate;
                FromBaseCurrRate = FromBaseCurrRateNotNull * rate ;
                ToBaseCurrRate = ToBaseCurrRateNotNull * rate;
                // The WithCoefficient notifications are raised again once the count field holds
                // its new value, and the count's own notification comes last.
                RaisePropertyChanged(() => CurrRateWithCoefficient);
                RaisePropertyChanged(() => FromBaseCurrRateWithCoefficient);
                RaisePropertyChanged(() => ToBaseCurrRateWithCoefficient);
                RaisePropertyChanged(() => CountOfIdSecondCurrency);
            }
        }

        public CurrencyFactor FactorCountOfIdSecondCurrency
        {
            get
            {
                // The decimal count is cast to int, dropping any fraction, before it is converted
                // to the CurrencyFactor enum.
                return (CurrencyFactor)(int)CountOfIdSecondCurrency;
            }
            set
            {
                // Assigns through the CountOfIdSecondCurrency setter, so the rate rescaling above
                // applies.
                CountOfIdSecondCurrency = (int)value;
            }
        }

        /// <summary>
        /// Код файла, из которого был получен курс
        /// </summary>
        [RSavedProperty("B40FRID", "p_nFRID")]
        public decimal IdFileReceived
        {
            get { CheckLoad();  return m_IdFileReceived;  }
            set { m_IdFileReceived = value;  }
        }

        /// <summary>
        /// Дата/время создания курса
        /// </summary>
        [RSavedProperty("B40DTCR", "p_nDTCR")]
        public DateTime DateTimeCreated
        {
            get { CheckLoad(); return m_DateTimeCreated; }
            set { m_DateTimeCreated = value; }
        }

        /// <summary>
        /// The flag is set only after base.VirtLoad returns. Any count assignment made during the
        /// load itself therefore uses a factor of 1, and every count change after that rescales the
        /// rates.
        /// </summary>
        protected override void VirtLoad(IRSaveProvider prov)
        {
            base.VirtLoad(prov);
            m_IsAllPropertiesInitialized = true;
        }
    }
}

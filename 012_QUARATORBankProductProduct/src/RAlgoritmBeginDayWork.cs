/*
 * Keeps a begin-of-day algorithm as one string and exposes its parts as typed properties. A
 * leading run of digits holds the event type ID, and a period ID and a period start value are read
 * and written with ByteGet and ByteSet at positions one and two past that number's length.
 * EventType and PeriodType parse the string on demand and cache the objects they find, while
 * PeriodStartType is parsed on every read. Each setter rewrites only its own part and raises
 * change notifications for itself and Algoritm, except that a null or None value empties the whole
 * string. VirtCheckValue reports any part that is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Core;
using QUARATOR.Data.SQL;
using QUARATOR.AccountPlan;
using QUARATOR.Money;
using QUARATOR.Common;
using QUARATOR.Collection;
using System.Text.RegularExpressions;
using QUARATOR.Financial;
using QUARATOR.Core.Metadata.Reflection;


namespace QUARATOR.BankProduct.Product
{
    /// <summary>
    /// Класс, описывающий алгоритм действия начала дня
    /// </summary>
    public class RAlgoritmBeginDayWork : RBaseObject
    {
        #region Private fields
        /// <summary>
        /// Префикс сообщений об ошибках валидации
        /// </summary>
        private string sErrorPrefix;

        /// <summary>
        /// Запись алгоритма
        /// </summary>
        private string sAlgoritm;

        /// <summary>
        /// Тип события - период действия события
        /// </summary>
        private IStandardCollectionItem objEventType;

        /// <summary>
        /// Тип с периодичностью
        /// </summary>
        private RStandardCollectionItem objPeriodType;

        /// <summary>
        /// Тип поля начала действия
        /// </summary>
        private RAccrualAccountInterestPeriodStartType objPeriodStartType;
        #endregion

        #region Constructors
        /// <summary>
        /// Создает экземпляр класса RAlgoritmBeginDayWork
        /// </summary>
        public RAlgoritmBeginDayWork(string p_sAlgoritm, string p_sErrorPrefix)
            : base()
        {
            // The field is set directly, so no notifications are raised and both caches start
            // empty; a null or empty prefix drops the prefix from error messages.
            this.sAlgoritm = p_sAlgoritm;
            this.ErrorPrefix = p_sErrorPrefix;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Префикс сообщений об ошибках валидации
        /// </summary>
        private string ErrorPrefix
        {
            get
            {
                return sErrorPrefix;
            }

            set
            {
                sErrorPrefix = value;
            }
        }

        /// <summary>
        /// Запись алгоритма
        /// </summary>
        public string Algoritm
        {
            get
            {
                return sAlgoritm;
            }

            private set
            {
                // Clearing both cached objects makes the next EventType or PeriodType read parse
                // the new string again; PeriodStartType needs no reset because it is never cached.
                sAlgoritm = value;
                this.objEventType = null;
                this.objPeriodType = null;

                this.RaisePropertyChanged(() => this.Algoritm);
                this.RaisePropertyChanged(() => this.EventType);
                this.RaisePropertyChanged(() => this.PeriodType);
                this.RaisePropertyChanged(() => this.PeriodStartType);
            }
        }

        /// <summary>
        /// Тип события - период действия события
        /// </summary>
        [RValidateProperty]
        public IStandardCollectionItem EventType
        {
            get
            {
                // An empty string and "-1" both mean no algorithm; once an object is cached it is
                // returned without parsing.
                if (objEventType == null && !String.IsNullOrEmpty(this.Algoritm) && this.Algoritm != "-1")
                {

                    // A string that does not start with a digit gives an empty match, so TryParse
                    // below fails and null is returned.
                    String sRegexEventType = Regex.Match(this.Algoritm, @"^\d+").ToString(); 
                    int nEventTypeID;
                    // TryParse also fails when the digits exceed int's range, e.g. "3000000000",
                    // leaving EventType null.
                    if (int.TryParse(sRegexEventType, out nEventTypeID))
                    {
                        List<IStandardCollectionItem> _FindCollCUST = RBankProductCollectionPull.StartPeriodMethodList.Where(entry => entry.ID == nEventTypeID).ToList();
                        // Only the first entry with a matching ID is used; with no match nothing
                        // is cached, so the lookup is repeated on the next read.
                        if (_FindCollCUST.Count() > 0)
                            objEventType = _FindCollCUST[0];
                    }
                }
                return objEventType;
            }

            set
            {
                objEventType = value;

                if (objEventType != null)
                {
                    // Example: for Algoritm "5" followed by the other parts, an item with ID 12
                    // gives "12" followed by the same parts; because the later positions are
                    // counted from the leading number's length, they are still found after it
                    // grows. The cached period object is kept.
                    String sRegexEventType = Regex.Match(this.Algoritm ?? String.Empty, @"^\d+").ToString();
                    if (sRegexEventType.Length > 0)
                    {
                        // Only the leading number is changed; the rest of the string is kept.
                        this.sAlgoritm = objEventType.ID.ToString() + this.sAlgoritm.Substring(sRegexEventType.Length);
                    }
                    else
                    {
                        // With no leading number (null, empty, "-1" or text starting with a
                        // non-digit) the whole string becomes the ID alone, dropping any other
                        // content.
                        this.sAlgoritm = objEventType.ID.ToString();
                    }

                }
                else
                {
                    // Clearing the event type empties the algorithm and the cached period, so
                    // PeriodType then reads null and PeriodStartType reads None.
                    this.sAlgoritm = String.Empty;
                    this.objPeriodType = null;
                    this.NotifyPropertyChanged(() => this.PeriodType);
                    this.NotifyPropertyChanged(() => this.PeriodStartType);
                }

                this.RaisePropertyChanged(() => this.EventType);
                this.RaisePropertyChanged(() => this.Algoritm);
            }
        }

        /// <summary>
        /// Тип с периодичностью
        /// </summary>
        [RValidateProperty]
        public RStandardCollectionItem PeriodType
        {
            get
            {
                // Same guard as EventType: nothing is parsed for an empty string or "-1", and a
                // found object is cached.
                if ((objPeriodType == null && !String.IsNullOrEmpty(this.Algoritm)) && this.Algoritm != "-1")
                {
                    String sRegexEventType = Regex.Match(this.Algoritm, @"^\d+").ToString();
                    // The period part is read one position past the leading number's length: with
                    // leading "12" at position 3, and with no leading number at position 1.
                    String sPeriodID = Algoritm.ByteGet(sRegexEventType.Length + 1);
                    if (!String.IsNullOrEmpty(sPeriodID))
                    {
                        // Looked up by string ID; if FindByID gives null, nothing is cached and
                        // the getter tries again on the next read.
                        objPeriodType = RBankProductCollectionPull.AvailableDurationUnitTypeList.FindByID(sPeriodID);
                    }
                }
                return objPeriodType;
            }

            set
            {
                this.objPeriodType = value;

                if (objPeriodType != null)
                {
                    String sRegexEventType = Regex.Match(this.Algoritm ?? String.Empty, @"^\d+").ToString();
                    // Writes the period's StringID one position past the leading number's length,
                    // leaving the event ID and start part in place; a null Algoritm is treated as
                    // empty.
                    this.sAlgoritm = (this.sAlgoritm ?? String.Empty).ByteSet(sRegexEventType.Length + 1, objPeriodType.StringID);
                }
                else
                {
                    // A null period clears the string and the cached event type, so all three
                    // parts read as unset afterwards.
                    this.sAlgoritm = String.Empty;
                    this.objEventType = null;
                }

                this.RaisePropertyChanged(() => this.PeriodType);
                this.RaisePropertyChanged(() => this.Algoritm);
            }
        }

        /// <summary>
        /// Тип поля начала действия
        /// </summary>
        [RValidateProperty]
        public RAccrualAccountInterestPeriodStartType PeriodStartType
        {
            get
            {
                // Not cached: the value is parsed from Algoritm on every read, and an empty string
                // or "-1" means None.
                if (String.IsNullOrEmpty(this.Algoritm) || this.Algoritm == "-1")
                {
                    return RAccrualAccountInterestPeriodStartType.None;
                }

                int nRes;
                String sRegexEventType = Regex.Match(this.Algoritm, @"^\d+").ToString();
                // The start part sits two positions past the leading number's length; with leading
                // "12" it is read at position 4.
                String sRes = this.Algoritm.ByteGet(sRegexEventType.Length + 2);
                // Any integer text is cast to the enum, including a value with no matching member;
                // text that is not an integer gives None.
                if (int.TryParse(sRes, out nRes))
                {
                    return (RAccrualAccountInterestPeriodStartType)nRes;
                }
                return RAccrualAccountInterestPeriodStartType.None;
            }

            set
            {
                // None empties the algorithm and both caches, so EventType and PeriodType read
                // null afterwards.
                if (value == RAccrualAccountInterestPeriodStartType.None)
                {
                    this.sAlgoritm = String.Empty;
                    this.objEventType = null;
                    this.objPeriodType = null;
                }
                else
                {
                    String sRegexEventType = Regex.Match(this.Algoritm ?? String.Empty, @"^\d+").ToString();
                    // The enum's integer value is written as decimal text two positions past the
                    // leading number's length; the event and period parts are left as they are.
                    this.sAlgoritm = (this.Algoritm ?? String.Empty).ByteSet(sRegexEventType.Length + 2, ((int)value).ToString());
                }

                this.RaisePropertyChanged(() => this.PeriodStartType);
                this.RaisePropertyChanged(() => this.Algoritm);
            }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Выполняет проверку значения корректного ввода информации для обязательных полей
        /// </summary>
        /// <param name="propName">Название свойства</param>
        /// <param name="propValue">Значение</param>
        /// <returns>Коллекция ошибок</returns>
        protected override IErrorCollection VirtCheckValue(String propName, Object propValue)
        {
            IErrorCollection objErrorCollection = base.VirtCheckValue(propName, propValue);
            // Property names are compared ignoring case, so "eventtype" matches as well as
            // "EventType"; EventType and PeriodType share one check and one message.
            if (String.Compare(propName, "EventType", true) == 0 || String.Compare(propName, "PeriodType", true) == 0)
            {
                RStandardCollectionItem objA = (RStandardCollectionItem)propValue;

                if (objA == null)
                {
                    // Without a prefix the bare message is added; with prefix P the message
                    // becomes P followed by ". " and the same text.
                    if (String.IsNullOrEmpty(this.ErrorPrefix))
                    {
                        objErrorCollection.Add(new RError("TEXT", "Не выбрано начало отсчета периодов начисления процентов"));
                    }
                    else
                    {
                        objErrorCollection.Add(new RError("TEXT", this.ErrorPrefix + ". Не выбрано начало отсчета периодов начисления процентов"));
                    }
                }
            }
            else if (String.Compare(propName, "PeriodStartType", true) == 0)
            {
                // The unboxed value None counts as not selected and adds the same message as a
                // missing event or period type.
                RAccrualAccountInterestPeriodStartType objA = (RAccrualAccountInterestPeriodStartType)propValue;
                if (objA == RAccrualAccountInterestPeriodStartType.None)
                {
                    if (String.IsNullOrEmpty(this.ErrorPrefix))
                    {
                        objErrorCollection.Add(new RError("TEXT", "Не выбрано начало отсчета периодов начисления процентов"));
                    }
                    else
                    {
                        objErrorCollection.Add(new RError("TEXT", this.ErrorPrefix + ". Не выбрано начало отсчета периодов начисления процентов"));
                    }
                }
            }

            // These errors are added to the collection from the base check, so base errors are
            // kept alongside them.
            return objErrorCollection;
        }
        #endregion
    }
}

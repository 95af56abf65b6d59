/*
 * Models one entry of the operation-reason reference list, together with a collection that loads
 * and filters those entries. Several values are exposed twice over one backing field. One is a
 * public property that calls CheckLoad, raises its own notification and raises "Changed". The
 * other is a Col-prefixed property tagged with a B69 name that reads and writes the field
 * directly. The collection keeps one shared instance that is loaded on first access.
 * GetCodeCollection filters that shared instance, while the two lookup methods search the
 * collection they are called on, and the load service names the stored procedure that returns the
 * list.
 */
using System;
using System.Windows;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using QUARATOR.Business.Card;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Reports;
using QUARATOR.Normalized;
using QUARATOR.Logger;
using QUARATOR.Collection;
using QUARATOR.Business.Core;


namespace QUARATOR.Card.Model.Implementation
{
    /// <summary>
    /// Причина операции - бизнес-объект (Доменная модель Implementation)
    /// Достаем справочник причин операции
    /// </summary>
    [RLoadProcedure("TRANZ.GETReasonCode", ThisOnly = true)]
    public class RReasonCode : RBaseObject, IReasonCode
    {
        private int _reasonCode;
        /// <summary>
        /// This attribute gives a parameter-style name with Decimal type and Input load direction,
        /// while the Col twin below carries only the B69 name.
        /// </summary>
        [RSavedProperty("p_P025", "", "", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input)]
        public int ReasonCode
        {
            get
            {
                // CheckLoad runs before the field is returned, so reading here may trigger
                // loading; ColReasonCode never does.
                this.CheckLoad();
                return _reasonCode;
            }
            set
            {
                _reasonCode = value;
                this.NotifyPropertyChanged(() => ReasonCode);
                // Besides the property's own notification, a generic "Changed" notification is
                // raised on every assignment, even when the value does not change.
                this.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Shares _reasonCode with ReasonCode, but writes here raise no notifications, so filling
        /// values through this property does not signal "Changed".
        /// </summary>
        [RSavedProperty("B69P025")]
        public int ColReasonCode
        {
            set
            {
                _reasonCode = value;
            }
            get
            {
                return _reasonCode;
            }
        }

        private int _reasonMessageType;

        [RSavedProperty("p_RSNT", "", "", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input)]
        public int ReasonMessageType
        {
            get
            {
                this.CheckLoad();
                return _reasonMessageType;
            }
            set
            {
                _reasonMessageType = value;
                this.NotifyPropertyChanged(() => this.ReasonMessageType);
                this.NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("B69RSNT")]
        public int ColReasonMessageType
        {
            set
            {
                _reasonMessageType = value;
            }
            get
            {
                return _reasonMessageType;
            }
        }

        private string _paymentSystemCode;

        [RSavedProperty("p_PSFL", "", "", LoadOraType = DbParameterType.Varchar2, LoadDirection = ParameterDirection.Input)]
        public string PaymentSystemCode
        {
            get
            {
                this.CheckLoad();
                return _paymentSystemCode;
            }
            set
            {
                _paymentSystemCode = value;
                this.NotifyPropertyChanged(() => PaymentSystemCode);
                this.NotifyPropertyChanged("Changed");
            }
        }
        [RSavedProperty("B69PSFL")]
        public string ColPaymentSystemCode
        {
            set
            {
                _paymentSystemCode = value;
            }
            get
            {
                return _paymentSystemCode;
            }
        }

        private string _cardProgramCode;

        [RSavedProperty("p_ESH9", "", "", LoadOraType = DbParameterType.Varchar2, LoadDirection = ParameterDirection.Input)]
        public string CardProgramCode
        {
            get
            {
                this.CheckLoad();
                return _cardProgramCode;
            }
            set
            {
                _cardProgramCode = value;
                this.NotifyPropertyChanged(() => CardProgramCode);
                this.NotifyPropertyChanged("Changed");
            }
        }
        [RSavedProperty("B69ESH9")]
        public string ColCardProgramCode
        {
            set
            {
                _cardProgramCode = value;
            }
            get
            {
                return _cardProgramCode;
            }
        }

        private string _serviceIndicators;

        [RSavedProperty("p_SRIS", "", "", LoadOraType = DbParameterType.Varchar2, LoadDirection = ParameterDirection.Input)]
        public string ServiceIndicators
        {
            get
            {
                this.CheckLoad();
                return _serviceIndicators;
            }
            set
            {
                _serviceIndicators = value;
                this.NotifyPropertyChanged(() => ServiceIndicators);
                this.NotifyPropertyChanged("Changed");
            }
        }
        [RSavedProperty("B69SRIS")]
        public string ColServiceIndicators
        {
            set
            {
                _serviceIndicators = value;
            }
            get
            {
                return _serviceIndicators;
            }
        }

        private string _descriptionCRC;

        /// <summary>
        /// DescriptionCRC has no Col twin; its attribute carries only the B69 name.
        /// ColDescriptionCRC below is a derived display string instead.
        /// </summary>
        [RSavedProperty("B69DSCR")]
        public string DescriptionCRC
        {
            get
            {
                this.CheckLoad();
                return _descriptionCRC;
            }
            set
            {
                _descriptionCRC = value;
                this.NotifyPropertyChanged(() => DescriptionCRC);
                this.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Read-only display text built from the fields directly, without CheckLoad. The code and a
        /// space are put in front when the code is zero or more, and line breaks become spaces. For
        /// example, code 12 with "Lost" + NewLine + "card" gives "12 Lost card".
        /// </summary>
        public string ColDescriptionCRC
        {
            get
            {
                return (_reasonCode >= 0 ? _reasonCode + " " : "") + _descriptionCRC.Replace(Environment.NewLine, " ");
            }
        }

        private string _descriptionCRCE;

        [RSavedProperty("B69DSCE")]
        public string DescriptionCRCE
        {
            get
            {
                this.CheckLoad();
                return _descriptionCRCE;
            }
            set
            {
                _descriptionCRCE = value;
                this.NotifyPropertyChanged(() => DescriptionCRCE);
                this.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Nullable, so a missing time condition stays null and is kept apart from 0.
        /// </summary>
        private Nullable<int> _timeCondition;

        [RSavedProperty("B69TIMC")]
        public Nullable<int> TimeCondition
        {
            get
            {
                this.CheckLoad();
                return _timeCondition;
            }
            set
            {
                _timeCondition = value;
                this.NotifyPropertyChanged(() => TimeCondition);
                this.NotifyPropertyChanged("Changed");
            }
        }

        private string _flags;

        [RSavedProperty("B69FLAG")]
        public string Flags
        {
            get
            {
                this.CheckLoad();
                return _flags;
            }
            set
            {
                _flags = value;
                this.NotifyPropertyChanged(() => Flags);
                this.NotifyPropertyChanged("Changed");
            }
        }

        private string _dDebitOrCreditFlag;

        [RSavedProperty("B69DCFL")]
        public string DebitOrCreditFlag
        {
            get
            {
                this.CheckLoad();
                return _dDebitOrCreditFlag;
            }
            set
            {
                _dDebitOrCreditFlag = value;
                this.NotifyPropertyChanged(() => DebitOrCreditFlag);
                this.NotifyPropertyChanged("Changed");
            }
        }

        private int _retrievalFlag;

        [RSavedProperty("B69RTFL")]
        public int RetrievalFlag
        {
            get
            {
                this.CheckLoad();
                return _retrievalFlag;
            }
            set
            {
                _retrievalFlag = value;
                this.NotifyPropertyChanged(() => RetrievalFlag);
                this.NotifyPropertyChanged("Changed");
            }
        }

        #region ConstructorsAndMethods

        public RReasonCode()
            : base()
        {
        }

        public RReasonCode(bool isNew)
            : base(isNew)
        {

        }

        /// <summary>
        /// Sets the fields directly and bypasses the setters, so creating the object raises no
        /// notifications; base(true) passes the same flag that the isNew constructor forwards.
        /// </summary>
        public RReasonCode(int p_nP025, string p_sDSCR)
            : base(true)
        {
            _reasonCode = p_nP025;
            _descriptionCRC = p_sDSCR;
        }

        #endregion  
    }

    #region RReasonCodeCollection - класс - коллекция Причин операции, предоставляющий сервис работы с ней.

    public class RReasonCodeCollection : RBaseObjectCollection<RReasonCode>
    {
        #region Private Fields

        /// <summary>
        /// Поле хранящее колекцию моделей причин операции
        /// </summary>
        private static RReasonCodeCollection _objReasonCodeCollection;
        #endregion

        #region Constructor

        public RReasonCodeCollection() : base()
        {
        }
       
        public RReasonCodeCollection(IEnumerable<RReasonCode> coll)
            : base(coll)
        {
        }

        #endregion
        #region Public Methods & Properties

        /// <summary>
        /// Возвращает колекцию моделей причин операции
        /// </summary>
        public static RReasonCodeCollection ReasonCodeCollection
        {
            // Lazy shared cache. The first access builds a new collection and calls Load, and only
            // then stores it in the static field, so later reads return that same instance without
            // loading again.
            get
            {
                var inst = _objReasonCodeCollection;

                if (inst == null)
                {
                    inst = new RReasonCodeCollection();
                    inst.Load();
                    _objReasonCodeCollection = inst;
                }
                return inst;
            }
        }
       
        /// <summary>
        /// Clears first so that a repeated load replaces the contents instead of appending to them.
        /// Each row is handed to the row-level Load overload, and the using block disposes the
        /// reader even if loading throws.
        /// </summary>
        public override void Load(IRSaveProvider provider)
        {
            // Очищаем существующую коллекцию - для полной перезагрузки с сервера.
            this.Clear();

            //Загружаем сервис - загрузчик коллекции RReasonCode
            RReasonCodesLoadService codeService = new RReasonCodesLoadService();
            using (IRDataReader dr = codeService.GetDataReader(provider))
            {
                while (dr.Read())
                {
                    this.Load(dr);
                }
            }
        }
        
        /// <summary>
        /// Filters the shared ReasonCodeCollection, not the items of this instance. Message type
        /// and payment system must match exactly, and an entry with an empty card program matches
        /// any program. Service indicators match when the entry's value is empty, when the argument
        /// is empty, or when the entry's string contains the argument; for example, entry "ABC"
        /// matches argument "BC". Results are sorted by reason code first.
        /// </summary>
        public RReasonCodeCollection GetCodeCollection(int p_nRSNT, string p_sPFFL, string p_sESH9, string p_sSRIS)
        {
            RReasonCodeCollection resultCollection = new RReasonCodeCollection(from entry in ReasonCodeCollection
                                                                               where entry.ReasonMessageType == p_nRSNT
                                                                               && entry.PaymentSystemCode == p_sPFFL
                                                                               && (string.IsNullOrEmpty(entry.CardProgramCode) || (entry.CardProgramCode == p_sESH9))
                                                                               && (string.IsNullOrEmpty(entry.ServiceIndicators)//если кода нет - кода еще ничего не значит
                                                                                || string.IsNullOrEmpty(p_sSRIS) //значит код пуст посмотрим то что у колекции
                                                                                || entry.ServiceIndicators.Contains(p_sSRIS)) //значит код не пуст посмотрим что это за код есть ли он в записи...                                                                              
                                                                               orderby entry.ReasonCode, entry.PaymentSystemCode, entry.CardProgramCode, entry.ReasonMessageType, entry.ServiceIndicators
                                                                               select entry);
            return resultCollection;
        }

        /// <summary>
        /// Searches in order on ColReasonCode and returns the first match, or null when none
        /// matches; it never triggers CheckLoad.
        /// </summary>
        public RReasonCode GetItemByReasonCode(int p_ReasonCode)
        {
            RReasonCode result = null;
            foreach (RReasonCode item in this)
            {
                if (item.ColReasonCode == p_ReasonCode)
                {
                    result = item;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Compares against the formatted ColDescriptionCRC, so the argument must include the code
        /// prefix, such as "12 Lost card", not the bare description.
        /// </summary>
        public RReasonCode GetItemByReasonDesc(string p_ReasonDesc)
        {
            RReasonCode result = null;
            foreach (RReasonCode item in this)
            {
                if (item.ColDescriptionCRC == p_ReasonDesc)
                {
                    result = item;
                    break;
                }
            }
            return result;
        }

        #endregion
    }
    #endregion
    #region RReasonCodesLoadService - сервис загрузчик списка причин операции

    /// <summary>
    /// Сервис загрузчик списка причин операции для коллекции RReasonCodeCollection
    /// </summary>
    [RReadCollection("TRANZ.GETReasonCodes", Method = RReadMethod.Static)]
    class RReasonCodesLoadService : RCollectionServiceAdapter
    {

    }
    #endregion  
}

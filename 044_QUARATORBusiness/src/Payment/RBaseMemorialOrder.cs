/*
 * Carries the stored fields of a memorial order and maps each one to a column and a procedure
 * parameter for the load, save and delete procedures named on the class. New is sent as an input
 * flag, and ID goes both ways on save, so the save procedure can hand back the id of a new order.
 * Every field getter calls CheckLoad before returning its field. Setters store the value and
 * notify without comparing or loading. The typical order is kept as an id plus a lazily resolved
 * object, which SVTP and TypicalMemorialOrder keep in step. Each sum is one RSum saved as an
 * amount column and a currency column.
 */
using System;
using System.Data;

using QUARATOR.Business.Money;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Мемориальный ордер: the stored record. Related objects are kept as ids here; the ids are
    /// virtual so that RMemorialOrder can resolve and cache the objects behind them.
    /// </summary>
    [RLoadProcedure("SUMMARY_ORDER.GetMemorialOrder", AutoAddErrorParam = false)]
    [RSavedProcedure("SUMMARY_ORDER.SaveMemorialOrder", CallLoad = false)]
    [RDeleteProcedure("SUMMARY_ORDER.RemoveMemorialOrder")]
    [RSavedClassProperty("", "bNew", "New", SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.Input)]
    [RSavedClassProperty("p_nSVID", "p_nSVID", "ID", SavedOraType = DbParameterType.Number,
        SavedDirection = ParameterDirection.InputOutput, LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.Input)]
    [RSavedClassProperty("N77OBTP", "p_nOBTP", "TypeID")]
    public class RBaseMemorialOrder : RObject
    {
        #region Конструкторы

        public RBaseMemorialOrder(Decimal id, Int64 type) : base(id, type, String.Empty)
        {
        }

        public RBaseMemorialOrder() : base(false)
        {
        }

        public RBaseMemorialOrder(Decimal id) : base(id)
        {
        }

        #endregion

        /// <summary>
        /// The object behind m_TypicalMemorialOrderID; null means either not yet resolved or no
        /// typical order.
        /// </summary>
        private RTypicalMemorialOrder m_TypicalMemorialOrder;
        /// <summary>
        /// Id of the typical order, set through SVTP or the TypicalMemorialOrder setter.
        /// </summary>
        private decimal? m_TypicalMemorialOrderID;
        /// <summary>
        /// Created empty on the first read of DebitSum when still null; m_CreditSum works the same
        /// way.
        /// </summary>
        private RSum m_DebitSum;
        private RSum m_CreditSum;
        private string m_Number;
        private DateTime m_CreateDate;
        private DateTime m_ValueDate;
        private string m_Assigment;
        private string m_DebitAccountName;
        private string m_CreditAccountName;
        private decimal? m_UserID;
        private decimal m_SettlementBankID;
        private decimal m_DepartmentID;
        private decimal? m_DebitAccountID;
        private string m_DebitAccountNumber;
        private decimal? m_CreditAccountID;
        private string m_CreditAccountNumber;
        private decimal? m_FinDocID;

        /// <summary>
        /// Номер документа
        /// </summary>
        [RSavedProperty("N77DNUM", "p_sDNUM")]
        public string Number
        {
            get
            {
                // The read goes through CheckLoad first, while the setter skips it and notifies
                // even for an equal value. Every field property below follows this pattern.
                CheckLoad();
                return m_Number;
            }
            set
            {
                m_Number = value;
                // The notified name is a string literal, so it must be kept equal to the property
                // name when renaming.
                NotifyPropertyChanged("Number");
            }
        }

        /// <summary>
        /// Дата создания
        /// </summary>
        [RSavedProperty("N77CRDT", "p_dCRDT", SavedOraType = DbParameterType.DateTime)]
        public DateTime CreateDate
        {
            get
            {
                CheckLoad();
                return m_CreateDate;
            }
            set
            {
                m_CreateDate = value;
                NotifyPropertyChanged("CreateDate");
            }
        }

        /// <summary>
        /// Дата валютирования
        /// </summary>
        [RSavedProperty("N77VALD", "p_dVALD", SavedOraType = DbParameterType.DateTime)]
        public DateTime ValueDate
        {
            get
            {
                CheckLoad();
                return m_ValueDate;
            }
            set
            {
                m_ValueDate = value;
                NotifyPropertyChanged("ValueDate");
            }
        }

        /// <summary>
        /// Назначение
        /// </summary>
        [RSavedProperty("N77ASGN", "p_sASGN")]
        public string Assigment
        {
            get
            {
                CheckLoad();
                return m_Assigment;
            }
            set
            {
                m_Assigment = value;
                NotifyPropertyChanged("Assigment");
            }
        }

        /// <summary>
        /// Наименование счета по дебету
        /// </summary>
        [RSavedProperty("N77DACN", "p_sDACN")]
        public string DebitAccountName
        {
            get
            {
                CheckLoad();
                return m_DebitAccountName;
            }
            set
            {
                m_DebitAccountName = value;
                NotifyPropertyChanged("DebitAccountName");
            }
        }

        /// <summary>
        /// Наименование счета по кредиту
        /// </summary>
        [RSavedProperty("N77CACN", "p_sCACN")]
        public string CreditAccountName
        {
            get
            {
                CheckLoad();
                return m_CreditAccountName;
            }
            set
            {
                m_CreditAccountName = value;
                NotifyPropertyChanged("CreditAccountName");
            }
        }

        /// <summary>
        /// Исполнитель
        /// </summary>
        [RSavedProperty("N77USID", "p_nUSID")]
        protected virtual decimal? UserID
        {
            // The id properties are protected and virtual, so outside code reaches them only
            // through derived types, and an override can replace both the checked read and the
            // notifying write.
            get
            {
                CheckLoad();
                return m_UserID;
            }
            set
            {
                m_UserID = value;
                NotifyPropertyChanged("UserID");
            }
        }

        /// <summary>
        /// Банк расчетов
        /// </summary>
        [RSavedProperty("N77BKID", "p_nBKID")]
        protected virtual decimal SettlementBankID
        {
            get
            {
                CheckLoad();
                return m_SettlementBankID;
            }
            set
            {
                m_SettlementBankID = value;
                NotifyPropertyChanged("SettlementBankID");
            }
        }

        /// <summary>
        /// Подразделение
        /// </summary>
        [RSavedProperty("N77OWID", "p_nOWID")]
        protected virtual decimal DepartmentID
        {
            get
            {
                CheckLoad();
                return m_DepartmentID;
            }
            set
            {
                m_DepartmentID = value;
                NotifyPropertyChanged("DepartmentID");
            }
        }

        /// <summary>
        /// Счет по дебету
        /// </summary>
        [RSavedProperty("N77DACC", "p_nDACC")]
        protected virtual decimal? DebitAccountID
        {
            get
            {
                CheckLoad();
                return m_DebitAccountID;
            }
            set
            {
                m_DebitAccountID = value;
                NotifyPropertyChanged("DebitAccountID");
            }
        }

        /// <summary>
        /// Номер счета по дебету
        /// </summary>
        [RSavedProperty("N77DNAC", "p_sDNAC")]
        protected virtual string DebitAccountNumber
        {
            get
            {
                CheckLoad();
                return m_DebitAccountNumber;
            }
            set
            {
                m_DebitAccountNumber = value;
                NotifyPropertyChanged("DebitAccountNumber");
            }
        }

        /// <summary>
        /// Счет по кредиту
        /// </summary>
        [RSavedProperty("N77CACC", "p_nCACC")]
        protected virtual decimal? CreditAccountID
        {
            get
            {
                CheckLoad();
                return m_CreditAccountID;
            }
            set
            {
                m_CreditAccountID = value;
                NotifyPropertyChanged("CreditAccountID");
            }
        }

        /// <summary>
        /// Номер счета по кредиту
        /// </summary>
        [RSavedProperty("N77CNAC", "p_sCNAC")]
        protected virtual string CreditAccountNumber
        {
            get
            {
                CheckLoad();
                return m_CreditAccountNumber;
            }
            set
            {
                m_CreditAccountNumber = value;
                NotifyPropertyChanged("CreditAccountNumber");
            }
        }

        /// <summary>
        /// Бухгалтерский документ
        /// </summary>
        [RSavedProperty("N77FDID", "p_nFDID")]
        protected virtual decimal? FinDocID
        {
            get
            {
                CheckLoad();
                return m_FinDocID;
            }
            set
            {
                m_FinDocID = value;
                NotifyPropertyChanged("FinDocID");
            }
        }
        /// <summary>
        /// Типовой мемориальный ордер
        /// </summary>
        public RTypicalMemorialOrder TypicalMemorialOrder
        {
            get
            {
                CheckLoad();
                // Resolves only when nothing is cached and an id is known. If the factory returns
                // something that is not an RTypicalMemorialOrder, the cache stays null and the
                // lookup repeats on each read.
                if (m_TypicalMemorialOrder == null && m_TypicalMemorialOrderID.HasValue)
                {
                    m_TypicalMemorialOrder = RBusinessObjectFactory.Current.GetObject(m_TypicalMemorialOrderID.Value, typeof(RTypicalMemorialOrder)) as RTypicalMemorialOrder;
                }
                return m_TypicalMemorialOrder;
            }
            set
            {
                m_TypicalMemorialOrder = value;
                // The id follows the object, and null clears both, so SVTP then yields null.
                m_TypicalMemorialOrderID = value == null ? (decimal?)null : value.ID;
                NotifyPropertyChanged("TypicalMemorialOrder");
            }
        }

        /// <summary>
        /// The saved form of the typical order link: this is what the load and save procedures see,
        /// while callers use TypicalMemorialOrder.
        /// </summary>
        [RSavedProperty("N77SVTP", "p_nSVTP")]
        protected decimal? SVTP
        {
            // The cached object's current ID wins over the stored id, so the value saved is the
            // object's ID at save time.
            get { return m_TypicalMemorialOrder != null ? m_TypicalMemorialOrder.ID : m_TypicalMemorialOrderID; }
            set
            {
                // A new id drops the cached object, so the next TypicalMemorialOrder read resolves
                // it anew. For example, setting 7 after object 5 was cached makes the next read
                // fetch 7. This setter neither loads nor notifies.
                m_TypicalMemorialOrderID = value;
                m_TypicalMemorialOrder = null;
            }
        }

        /// <summary>
        /// Сумма по дебету
        /// </summary>
        [RSavedProperty("N77DSUM", "p_nDSUM", "AmountInMinimalUnit")]
        [RSavedProperty("N77DCUR", "p_nDCUR", "Currency.ID")]
        public RSum DebitSum
        {
            get
            {
                CheckLoad();
                // Never returns null: a missing sum is replaced by a new empty RSum without a
                // notification. The two saved attributes map its AmountInMinimalUnit and
                // Currency.ID to the amount and currency columns.
                if (m_DebitSum == null)
                {
                    m_DebitSum = new RSum();
                }
                return m_DebitSum;
            }
            set
            {
                // Null may be assigned; the next read then creates a fresh empty sum.
                m_DebitSum = value;
                NotifyPropertyChanged("DebitSum");
            }
        }

        /// <summary>
        /// Сумма по кредиту
        /// </summary>
        [RSavedProperty("N77CSUM", "p_nCSUM", "AmountInMinimalUnit")]
        [RSavedProperty("N77CCUR", "p_nCCUR", "Currency.ID")]
        public RSum CreditSum
        {
            get
            {
                CheckLoad();
                // Same as DebitSum: a read never returns null, and a missing sum becomes a new
                // empty RSum.
                if (m_CreditSum == null)
                {
                    m_CreditSum = new RSum();
                }
                return m_CreditSum;
            }
            set
            {
                m_CreditSum = value;
                NotifyPropertyChanged("CreditSum");
            }
        }
    }
}

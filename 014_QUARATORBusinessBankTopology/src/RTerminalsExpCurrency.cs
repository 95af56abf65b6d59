/*
 * Holds per-currency exponent records for a terminal type and the collection that loads and saves
 * them. Each RExpCurrency keeps a type ID, an exponent and an RCurrency; it is filled from one
 * data record and saved or deleted through nested service adapters keyed by type ID and currency
 * ID. RTerminalsExpCurrencyCollection clears itself and loads all rows for one type ID through
 * RTerminalsExpCurrencyLoadService, building one RExpCurrency per row. Its Save walks the items,
 * deleting those marked Deleted and saving the other changed ones.
 */
using System;
using QUARATOR.Common;
using QUARATOR;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.BankTopology
{
    public class RExpCurrency : RBaseObject
    {
        private decimal _IDTerminal;
        private decimal _exponent;
        private RCurrency _currency;

        #region constructors

        public RExpCurrency()
        { }

        #endregion

        /// <summary>
        /// Holds the terminal type ID: the collection fills it per row, and the services send it as
        /// p_nTRTC, the same parameter RTypeTerminal uses for its own ID.
        /// </summary>
        [RSavedProperty("B71TRTC")]
        public decimal IDTerminal
        {
            get
            {
                return _IDTerminal;
            }
            set
            {
                _IDTerminal = value;
                NotifyPropertyChanged(() => IDTerminal);
            }
        }
        /// <summary>
        /// Числа, на которые необходимо умножить стоимость в валюте, 
        /// чтобы получить точную стоимость в данной валюте
        /// </summary>
        [RSavedProperty("B71EXPC")]
        public decimal Exponent
        {
            get
            {
                return _exponent;
            }
            set
            {
                // The change notice fires only on a real change, unlike IDTerminal and Currency,
                // whose setters notify on every assignment.
                if (_exponent != value)
                {
                    _exponent = value;
                    NotifyPropertyChanged(() => Exponent);
                }
            }
        }

        /// <summary>
        /// Код валюты
        /// </summary>
        [RSavedProperty("B71CURC")]
        public RCurrency Currency
        {
            get
            {
                return _currency;
            }
            set
            {
                _currency = value;
                NotifyPropertyChanged(() => Currency);
            }
        }


        protected override void VirtLoad(System.Data.IDataRecord rec)
        {
            // On an exception _IsLoad becomes false and the exception is passed on to the caller.
            try
            {
                // Set before the fields are read, so it is already true while the setters below
                // run; the catch puts it back to false.
                _IsLoad = true;
                IDTerminal = Convert.ToDecimal(rec["B71TRTC"]);
                Exponent = Convert.ToDecimal(rec["B71EXPC"]);
                // An existing currency instance is reused and refilled; a new one is made only
                // when none is set.
                if (Currency == null)
                    Currency = new RCurrency();
                // The currency ID is read from B74CURC, while the property's attribute names
                // B71CURC; Currency.Load then reads its other fields from the same row.
                Currency.ID = Convert.ToDecimal(rec["B74CURC"]);
                Currency.Load(rec);
                // Needed because the Currency setter does not run when an existing instance is
                // refilled.
                NotifyPropertyChanged(() => Currency);
                SavedPropColl.SetDinProp(this);
            }
            catch (Exception)
            {
                _IsLoad = false;
                throw;
            }
        }

        /// <summary>
        /// Метод, определяющий, одинаковы ли два объекта
        /// </summary>
        /// <param name="obj">Объект, с которым сравнивают текущий объект (CurrentObject)</param>
        /// <returns>Если объекты одинаковы - true, в противном случае - false</returns>
        public override bool Equals(object obj)
        {
            bool result = false;
            if (obj!=null && obj is RExpCurrency)
            {
                RExpCurrency exponent = obj as RExpCurrency;
                // Currency is compared by reference, so equal currency IDs held in separate
                // RCurrency instances do not make two items equal.
                if (IDTerminal == exponent.IDTerminal && ReferenceEquals(Currency, exponent.Currency))
                    result = true;
                else
                    result = false;
            }
            return result;
        }

        public override int GetHashCode()
        {
            // Convert.ToInt32 rounds a fractional ID and throws OverflowException beyond the Int32
            // range; for example ID 7 and a currency hash of 100 give 107.
            int hash = Convert.ToInt32(IDTerminal);
            if (Currency != null)
                hash += Currency.GetHashCode();
            return hash;
        }

        #region update, delete
        protected override void VirtSave(IRSaveProvider pConnection)
        {

            // New is sent as p_nIsNew so the procedure knows whether the row is new; Currency must
            // be set, since its ID is read here.
            RExpCurrencySaveService command = new RExpCurrencySaveService(IDTerminal, Exponent, Currency.ID, this.New);
            command.Execute(pConnection);
        }


        protected override void VirtDelete(IRSaveProvider provider)
        {

            // Delete is keyed only by type ID and currency ID; the exponent is not sent.
            RExpCurrencyDeleteService command = new RExpCurrencyDeleteService(this.IDTerminal, this.Currency.ID);
            command.Execute(provider);
        }
        #endregion

        #region Service

        [RServiceName("DIVISION.SaveTypeTerminalExponent", AutoAddErrorParam=false)]
        internal class RExpCurrencySaveService : RExecServiceAdapter
        {
            public RExpCurrencySaveService(decimal idTerminal, decimal exponent, decimal idCurrency, bool isNew)
            {
                IDTerminal = idTerminal;
                Exponent = exponent;
                IDCurrency = idCurrency;
                IsNew = isNew;
            }

            [RServiceProperty("p_nTRTC")]
            public decimal IDTerminal
            {
                get;
                set;
            }

            [RServiceProperty("p_nEXPC")]
            public decimal Exponent
            {
                get;
                set;
            }

            [RServiceProperty("p_nCURC")]
            public decimal IDCurrency
            {
                get;
                set;
            }

            [RServiceProperty("p_nIsNew")]
            public bool IsNew
            {
                get; 
                set;
            }
        }

        [RServiceName("DIVISION.DeleteTypeTerminalExponent", AutoAddErrorParam=false)]
        internal class RExpCurrencyDeleteService : RExecServiceAdapter
        {
            public RExpCurrencyDeleteService(decimal idTerminal, decimal idCurrency)
            {
                IDTerminal = idTerminal;
                IDCurrency = idCurrency;
            }

            [RServiceProperty("p_nTRTC")]
            public decimal IDTerminal
            {
                get;
                set;
            }

            [RServiceProperty("p_nCURC")]
            public decimal IDCurrency
            {
                get;
                set;
            }
        }
        #endregion
    }

    /// <summary>
    /// Коллекция сомножителей законодательной валюты
    /// </summary>
    public class RTerminalsExpCurrencyCollection : RBaseObjectCollection<RExpCurrency>
    {
        private decimal _typeTerminalID;

        /// <summary>
        /// The type ID kept here is the only parameter the load service receives.
        /// </summary>
        public RTerminalsExpCurrencyCollection(decimal typeTerminalID)
        {
            _typeTerminalID = typeTerminalID;
        }

        public RTerminalsExpCurrencyCollection(RTypeTerminal typeTerminal)
            : this(typeTerminal.ID)
        {
        }

        #region Web

        /// <summary>
        /// Загрузка через WEB
        /// </summary>
        /// <param name="provider"></param>
        public override void Load(IRSaveProvider provider)
        {
            // Clearing first makes a reload replace the items instead of appending to them.
            this.Clear();
            RTerminalsExpCurrencyLoadService command = new RTerminalsExpCurrencyLoadService(_typeTerminalID);
            using (IRDataReader rec = command.GetDataReader(provider))
            {
                while (rec.Read())
                {
                    // Runs once for each row the reader advances to, so each row becomes one item.
                    Load(rec);
                }
            }
        }
        #endregion

        /// <summary>
        /// Показывает, есть ли изменения в сомножителях
        /// </summary>
        protected override bool IsChanged
        {
            get
            {
                return base.IsChanged;
            }
        }

        /// <summary>
        /// Признак, который показывает что необходимо сохранить цепочку
        /// </summary>
        public bool NeedToSave
        {
            // RTypeTerminal reads this to decide whether the exponents need saving along with the
            // type.
            get { return IsChanged; }
        }

        #region загрузка-сохранение

        /// <summary>
        /// Загрузка цепочки из коллекции данных, открытой на чтение
        /// </summary>
        /// <param name="reader"></param>
        public override void Load(System.Data.IDataReader reader)
        {
            // The new item is filled from the reader's current row before it is added.
            RExpCurrency ExpCurrency = new RExpCurrency();
            ExpCurrency.Load(reader);
            this.Add(ExpCurrency);
        }

        /// <summary>
        /// Сохранение цепочки
        /// </summary>
        public override void Save(IRSaveProvider provider)
        {
            //Сохраняем, только если есть необходимость
            if (NeedToSave)
            {
                // Items are handled in collection order; one marked Deleted is deleted instead of
                // saved, and any whose NeedToSave is false is skipped.
                foreach (RExpCurrency exponent in this)
                {
                    if (exponent.NeedToSave)
                    {
                        if (exponent.Deleted)
                            exponent.Delete(provider);
                        else
                            exponent.Save(provider);
                    }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Read service for the exponent rows of one terminal type, sending the type ID as p_nTRTC to
    /// DIVISION.GetTypeTermExpCurrency.
    /// </summary>
    [RReadCollection("DIVISION.GetTypeTermExpCurrency", Method = RReadMethod.Read)]
    internal class RTerminalsExpCurrencyLoadService : RCollectionServiceAdapter
    {
        private decimal _typeTerminalID;

        #region .ctor
        public RTerminalsExpCurrencyLoadService(decimal typeTerminalID)
        { 
            _typeTerminalID = typeTerminalID;
        }
        #endregion

        [RServiceProperty("p_nTRTC")]
        public decimal TypeTerminalID
        {
            get
            {
                return _typeTerminalID;
            }
        }
    }
}

/*
 * Represents one currency served by a terminal, as a pair of a terminal identifier string and an
 * RCurrency. VirtLoad fills both from a single data record, and the nested currency reads its own
 * fields from that same record. VirtSave and VirtDelete send only the terminal identifier and the
 * currency ID to the nested service adapters, which pass them to the DIVISION save and delete
 * procedures as p_sP041 and p_nCURC. Two instances are equal when they have the same terminal
 * identifier and the very same currency instance.
 */
using System;
using System.Data;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;
using QUARATOR.Common;

namespace QUARATOR.Business.BankTopology
{
    public class RTerminalCurrency : RCurrency
    {
        private string _terminalID;
        private RCurrency _currency;

        #region constructors

        public RTerminalCurrency()
        { }
        #endregion

        /// <summary>
        /// Идентификатор типа терминала
        /// </summary>
        [RSavedProperty("B67P041")]
        public string TerminalID
        {
            get
            {
                return _terminalID;
            }
            set
            {
                _terminalID = value;
                NotifyPropertyChanged(() => TerminalID);
            }
        }

        /// <summary>
        /// Код валюты
        /// </summary>
        [RSavedProperty("B67CURC")]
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


        /// <summary>
        /// Any failure while reading leaves _IsLoad false and is passed on to the caller.
        /// </summary>
        protected override void VirtLoad(IDataRecord rec)
        {
            try
            {
                // The flag is set before any field is read, so it is already true while the
                // setters below run; the catch puts it back to false.
                _IsLoad = true;
                TerminalID = Convert.ToString(rec["B67P041"]);
                // An existing Currency instance is reused and refilled; a new one is made only
                // when none is set yet.
                if(Currency == null)
                    Currency = new RCurrency();
                // The currency ID comes from column B74CURC, not the B67CURC named on the Currency
                // property, and it is set before Currency.Load reads the rest of the same row.
                Currency.ID = Convert.ToDecimal(rec["B74CURC"]);
                Currency.Load(rec);
                // The Currency setter fires only when a new instance is made, so this raises the
                // change notice after an existing instance is refilled as well.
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
            if (obj!=null && obj is RTerminalCurrency)
            {
                RTerminalCurrency exponent = obj as RTerminalCurrency;
                // ReferenceEquals makes two items with equal currency IDs but separate RCurrency
                // instances unequal, while two items with null currencies and the same identifier
                // are equal.
                if (TerminalID == exponent.TerminalID && ReferenceEquals(Currency, exponent.Currency))
                    result = true;
                else
                    result = false;
            }
            return result;
        }

        #region update, delete

        protected override void VirtSave(IRSaveProvider pConnection)
        {

            // Currency.ID is read here, so Currency must be set before saving or the call fails
            // before reaching the procedure.
            RTerminalCurrencySaveService command = new RTerminalCurrencySaveService(TerminalID, Currency.ID);
            command.Execute(pConnection);
        }


        protected override void VirtDelete(IRSaveProvider provider)
        {

            // Delete is keyed by the same pair as save, the terminal identifier and the currency
            // ID.
            RTerminalCurrencyDeleteService command = new RTerminalCurrencyDeleteService(this.TerminalID, this.Currency.ID);
            command.Execute(provider);
        }
        #endregion

        #region Service

        /// <summary>
        /// Each RServiceProperty name on this adapter is the procedure parameter that receives that
        /// property's value.
        /// </summary>
        [RServiceName("DIVISION.SaveTerminalCurrency", AutoAddErrorParam=false)]
        internal class RTerminalCurrencySaveService : RExecServiceAdapter
        {
            public RTerminalCurrencySaveService(string idTerminal, decimal idCurrency)
            {
                TerminalID = idTerminal;
                IDCurrency = idCurrency;
            }

            [RServiceProperty("p_sP041")]
            public string TerminalID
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

        [RServiceName("DIVISION.DeleteTerminalCurrency", AutoAddErrorParam=false)]
        internal class RTerminalCurrencyDeleteService : RExecServiceAdapter
        {
            public RTerminalCurrencyDeleteService(string terminalId, decimal idCurrency)
            {
                TerminalId = terminalId;
                IDCurrency = idCurrency;
            }

            [RServiceProperty("p_sP041")]
            public string TerminalId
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
}

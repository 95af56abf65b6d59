/*
 * Provides the shared currency instances: two sentinel currencies built in memory, the resident
 * currency read from bank configuration, and lookups by ID through the business object factory.
 * All cached values live in static fields, so any RCurrencyManager instance returns the same
 * objects, and the three lazy getters share one lock on the type. The collection members forward
 * to the static properties of RCurrencyCollection.
 */
using QUARATOR.BusinessFactory;
using QUARATOR.Common;

namespace QUARATOR.Business.Money
{
    public class RCurrencyManager : ICurrencyManager
    {
        private static ICurrency m_Empty;
        private static ICurrency m_ResidentCurrency;

        private static ICurrency m_Any;

        public ICurrency Empty
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                // Double-checked locking builds the sentinel once. The lock on
                // typeof(RCurrencyManager) is the same one that Any and ResidentCurrency take.
                if (m_Empty == null)
                {
                    lock (typeof(RCurrencyManager))
                    {
                        if (m_Empty == null)
                        {
                            // Uses ID 0 with loaded set to true, so RCurrency.ShortName skips
                            // CheckLoad and ToString prints the assigned short name.
                            ICurrency objEmpty = new RCurrency(0, "<Нет>", true);
                            objEmpty.ShortName = "<Нет>";
                            m_Empty = objEmpty;
                        }
                    }
                }
                return m_Empty;
            }
        }

        public ICurrency Any
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                if (m_Any == null)
                {
                    lock (typeof(RCurrencyManager))
                    {
                        if (m_Any == null)
                        {
                            // ID -1 marks the "any currency" sentinel, and its display name and
                            // short name differ.
                            ICurrency objAny = new RCurrency(-1, "<Любая валюта>", true);
                            objAny.ShortName = "<Любая>";
                            m_Any = objAny;
                        }
                    }
                }
                return m_Any;
            }
        }

        public ICurrency ResidentCurrency
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                if (m_ResidentCurrency == null)
                {
                    lock (typeof(RCurrencyManager))
                    {
                        if (m_ResidentCurrency == null)
                        {
                            // The currency ID comes from the RESCURR setting in bank configuration
                            // and is converted to decimal before the factory lookup.
                            decimal nCURC = (decimal)REnvironment.Current.BankConfigReader.GetNumberValue(1, "RESCURR");

                            m_ResidentCurrency = new RCurrencyManager().GetCurrency(nCURC);
                        }
                    }
                }
                return m_ResidentCurrency;
            }
        }

        public ICurrency GetCurrency(decimal nCURC)
        {
            ICurrency objCurrency = null;
            // Delegates to the business object factory; RCurrency carries the factory's cacheable
            // attribute.
            objCurrency = RBusinessObjectFactory.Current.GetObject<RCurrency>(nCURC);
            return objCurrency;
        }

        public RCurrencyManager()
        { }

        #region ICurrencyManager Members


        public ICurrencyCollection CurrencyCollection
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get { return RCurrencyCollection.CurrencyCollection; }
        }

        public ICurrencyCollection CurrencyServicingCollection
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get { return RCurrencyCollection.CurrencyServicingCollection; }
        }

        public ICurrencyCollection PreciousMetalCollection
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get { return RCurrencyCollection.PreciousMetalCollection; }
        }

        #endregion
    }

    public class RCurrencyNotFoundException : RGeneralException
    {
        /// <summary>
        /// Carries the error code SM001, with the missing currency ID as its text argument.
        /// </summary>
        public RCurrencyNotFoundException(decimal p_nCURC)
            : base("SM001", p_nCURC.ToString())
        { }
    }
}

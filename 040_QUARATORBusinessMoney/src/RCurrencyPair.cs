/*
 * Holds a pair of currency IDs and a numeric count for the second currency, mapped by its class
 * and property attributes to stored procedures for saving, loading and deleting. The two RCurrency
 * objects are resolved lazily from the IDs through RBusinessObjectFactory and cached, and
 * FactorCountOfIdSecondCurrency exposes the count as a CurrencyFactor value.
 */
using System;
using QUARATOR.Business.Money;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using System.Xml.Serialization;

namespace QUARATOR.Business.Money
{

    [RSavedProcedure("COURSE.SaveCurrencyPair", ThisOnly = true)]
    [RDeleteProcedure("COURSE.DeleteCurrencyPair")]
    [RLoadProcedure("COURSE.GetCurrencyPair", ThisOnly = true)]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Int64, SavedDirection = System.Data.ParameterDirection.Input)]
    public class RCurrencyPair : RBaseObject
    {
        #region members
        private decimal m_IdBaseCurrency;
        private decimal m_IdSecondCurrency;
        private decimal m_CountOfIdSecondCurrency;

        private RCurrency m_BaseCurrency;
        private RCurrency m_SecondCurrency;
        #endregion

        #region constructors

        public RCurrencyPair()
        {
        }

        /// <summary>
        /// Sets only the IDs; the currency objects are fetched on the first read of BaseCurrency or
        /// SecondCurrency.
        /// </summary>
        public RCurrencyPair(decimal IdBaseCurrency, decimal IdSecondCurrency)
        {
            m_IdBaseCurrency = IdBaseCurrency;
            m_IdSecondCurrency = IdSecondCurrency;
        }


        #endregion

        #region properties
        public RCurrency BaseCurrency
        {
            get
            {
                // Caches the first non-null result; if the factory returns null or an object that
                // is not an RCurrency, the as-cast yields null and the next read asks the factory
                // again.
                if (m_BaseCurrency == null)
                {
                    m_BaseCurrency = RBusinessObjectFactory.Current.GetObject(IdBaseCurrency, typeof(RCurrency)) as RCurrency;
                }
                return m_BaseCurrency;
            }
            set
            {
                // Assigning null clears the cached object but keeps m_IdBaseCurrency, so the next
                // read reloads the currency for the old ID.
                m_BaseCurrency = value;
                if (value != null)
                    m_IdBaseCurrency = value.ID;
            }
        }
        
        public RCurrency SecondCurrency
        {
            get
            {
                if (m_SecondCurrency == null)
                {
                    // Same lazy lookup as BaseCurrency, keyed by IdSecondCurrency, whose getter
                    // calls CheckLoad first.
                    m_SecondCurrency = RBusinessObjectFactory.Current.GetObject(IdSecondCurrency, typeof(RCurrency)) as RCurrency;
                }
                return m_SecondCurrency;
            }
            set
            {
                m_SecondCurrency = value;
                if (value != null)
                    m_IdSecondCurrency = value.ID;
            }
        }


       
        /// <summary>
        /// The first attribute also names the delete parameter; the second maps the load
        /// procedure's Int64 input parameter.
        /// </summary>
        [RSavedProperty("T45BCUR", "p_nBCUR", DeleteName = "p_nBCUR")]
        [RSavedProperty("p_nT45BCUR", "", LoadOraType = DbParameterType.Int64, LoadDirection = System.Data.ParameterDirection.Input)]
        public decimal IdBaseCurrency
        {
            get
            {
                CheckLoad();
                return m_IdBaseCurrency;
            }
            set
            {
                m_IdBaseCurrency = value;
            }
        }

        
        [RSavedProperty("T45CURC", "p_nCURC", DeleteName = "p_nCURC")]
        [RSavedProperty("p_nT45CURC", "", LoadOraType = DbParameterType.Int64, LoadDirection = System.Data.ParameterDirection.Input)]
        public decimal IdSecondCurrency
        {
            get
            {
                CheckLoad();
                return m_IdSecondCurrency;
            }
            set
            {
                m_IdSecondCurrency = value;
            }
        }


        
        [RSavedProperty("T45RCNT", "p_nRCNT")]
        public decimal CountOfIdSecondCurrency
        {
            get
            {
                CheckLoad();
                return m_CountOfIdSecondCurrency;
            }
            set
            {
                m_CountOfIdSecondCurrency = value;
            }
        }

        public CurrencyFactor FactorCountOfIdSecondCurrency
        {
            get
            {
                // The decimal-to-int cast drops any fraction (2.9 becomes 2) and throws
                // OverflowException outside the int range; the enum cast accepts values that name
                // no CurrencyFactor member.
                return (CurrencyFactor)(int)(CountOfIdSecondCurrency);
            }
            set
            {
                // Goes through the CountOfIdSecondCurrency setter, so the stored count becomes the
                // enum's integer value.
                CountOfIdSecondCurrency = (decimal)(int)value;
            }
        }
        #endregion
    }
}

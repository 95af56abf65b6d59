/*
 * Holds cash symbol lists that are read by the stored procedures named in the RReadCollection
 * attributes. Each class can be tied to a typical operation document. Its private service
 * properties then supply that document's ID as t61fhtp and its cash flags as an integer t61cash,
 * and both are null when no document is set. The two classes differ in element and document type:
 * ICashSymbol with ITypicalOperationDocument, and RCashSymbol with RBaseTypicalOperationDocument.
 * They also read from different procedures. Both offer the same two Find lookups over the loaded
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Financial
{
    [RReadCollection("CASH.GetCashSymbolsCRS", Method = RReadMethod.StoredProcedure, AutoAddErrorParam = false)]
    public class RCashSymbolCollection : RBaseObjectCollection<ICashSymbol>, ICashSymbolCollection
    {
        private ITypicalOperationDocument objBaseTypicalOperationDocument;
		
        public RCashSymbolCollection()
        { }
        public RCashSymbolCollection(ITypicalOperationDocument p_objBaseTypicalOperationDocument)
        {
            // Stores the document whose ID and cash flags are sent as the load's service
            // parameters.
            BaseTypicalOperationDocument = p_objBaseTypicalOperationDocument;
        }

        /// <summary>
        /// Wraps an existing sequence and has no document. Find uses this constructor to build its
        /// results.
        /// </summary>
        public RCashSymbolCollection(System.Collections.Generic.IEnumerable<ICashSymbol> coll)
		: base(coll)
		{}
		
		#region Properities

        [RNonServiceProperty]
        public ITypicalOperationDocument BaseTypicalOperationDocument
        {
            get
            {
                return objBaseTypicalOperationDocument;
            }
            set
            {
                objBaseTypicalOperationDocument = value;
            }
        }

        [RServiceProperty("t61fhtp")]
        private decimal? FHTP
        {
            get
            {
                return (BaseTypicalOperationDocument != null) ? new decimal?(BaseTypicalOperationDocument.ID) : null;
            }
        }

        [RServiceProperty("t61cash")]
        private int? CASH
        {
            get
            {
                // Convert.ToInt32 sends the flags enum as its numeric value. For example, flags
                // combined from bits worth 1 and 4 are sent as 5.
                return (BaseTypicalOperationDocument != null) ? new int?(Convert.ToInt32(BaseTypicalOperationDocument.CashFlags)) : null;
            }
        }

		#endregion

		#region Methods
        /// <summary>
        /// Returns a new collection of the entries that have exactly this code and are not marked
        /// deleted. No match gives an empty collection, not null.
        /// </summary>
        public ICashSymbolCollection Find(string p_sCashSymbol)
        {
            RCashSymbolCollection result;
            IEnumerable<ICashSymbol> coll = from entry in this
                                            where entry.Code == p_sCashSymbol && (entry.Deleted == false)
                                            select entry;

            result = new RCashSymbolCollection(coll);

            return result;
        }

        public ICashSymbol Find(string p_sCashSymbol, string p_sName)
        {
            ICashSymbol result = null;

            try
            {
                // Takes the first entry with exactly this code whose name matches without regard
                // to case. A null or empty name matches any name. Deleted entries are not excluded
                // here. First throws when nothing matches, and the catch turns that into null.
                result = this.First(p => p.Code == p_sCashSymbol && p.Name.ToUpper() == (string.IsNullOrEmpty(p_sName) ? p.Name.ToUpper() : p_sName.ToUpper()));
            }
            catch (Exception)
            {
                result = null;
            }

            return result;
        }
        #endregion
    }

    [RReadCollection("CASH.GetCashSymbolsCurrencyCRS", Method = RReadMethod.StoredProcedure, AutoAddErrorParam = false)]
    public class RCashSymbolCurrencyCollection : RBaseObjectCollection<RCashSymbol>
    {
        /// <summary>
        /// The same document link as in RCashSymbolCollection, but typed to the concrete base
        /// class.
        /// </summary>
        private RBaseTypicalOperationDocument objBaseTypicalOperationDocument;

        public RCashSymbolCurrencyCollection()
        { }
        public RCashSymbolCurrencyCollection(RBaseTypicalOperationDocument p_objBaseTypicalOperationDocument)
        {
            BaseTypicalOperationDocument = p_objBaseTypicalOperationDocument;
        }

        public RCashSymbolCurrencyCollection(System.Collections.Generic.IEnumerable<RCashSymbol> coll)
            : base(coll)
        { }

        #region Properities

        [RNonServiceProperty]
        public RBaseTypicalOperationDocument BaseTypicalOperationDocument
        {
            get
            {
                return objBaseTypicalOperationDocument;
            }
            set
            {
                objBaseTypicalOperationDocument = value;
            }
        }

        [RServiceProperty("t61fhtp")]
        private decimal? FHTP
        {
            get
            {
                return (BaseTypicalOperationDocument != null) ? new decimal?(BaseTypicalOperationDocument.ID) : null;
            }
        }

        [RServiceProperty("t61cash")]
        private int? CASH
        {
            get
            {
                return (BaseTypicalOperationDocument != null) ? new int?(Convert.ToInt32(BaseTypicalOperationDocument.CashFlags)) : null;
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Same lookup as RCashSymbolCollection.Find(string): entries with an exact code that are
        /// not marked deleted, returned in a new collection.
        /// </summary>
        public RCashSymbolCurrencyCollection Find(string p_sCashSymbol)
        {
            RCashSymbolCurrencyCollection result;
            IEnumerable<RCashSymbol> coll = from entry in this
                                            where entry.Code == p_sCashSymbol && (entry.Deleted == false)
                                            select entry;

            result = new RCashSymbolCurrencyCollection(coll);

            return result;
        }

        /// <summary>
        /// Same rule as the ICashSymbol version: an exact code, a name matched without regard to
        /// case or any name when none is given, and null when nothing matches.
        /// </summary>
        public RCashSymbol Find(string p_sCashSymbol, string p_sName)
        {
            RCashSymbol result = null;

            try
            {
                result = this.First(p => p.Code == p_sCashSymbol && p.Name.ToUpper() == (string.IsNullOrEmpty(p_sName) ? p.Name.ToUpper() : p_sName.ToUpper()));
            }
            catch (Exception)
            {
                result = null;
            }

            return result;
        }
        #endregion
    }
}

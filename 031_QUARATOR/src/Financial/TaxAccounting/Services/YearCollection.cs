/*
 * Builds a list of int values from the DNPD column for one CLID, JPID and CODE, calling Load
 * through TAXACCOUNTING.GetPeriodCollection as soon as the constructor has stored those three
 * values.
 */
using System;
using QUARATOR.Collection;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Financial.TaxAccounting.Services
{
    public sealed class YearCollection : RCollection<int>
    {
        private readonly decimal _clid;
        private readonly decimal _jpid;
        private readonly string _code;

        public YearCollection(decimal clid, decimal jpid, string code)
        {
            _clid = clid;
            _jpid = jpid;
            _code = code;

            Load();
        }

        #region Override

        protected override int CreateObject(IDataRecord reader)
        {
            // Convert.ToInt16 rounds a fractional decimal to the nearest even value, so 2023.5
            // becomes 2024. It throws OverflowException outside -32768 to 32767 and
            // InvalidCastException for DBNull, and the short is then widened to int.
            return Convert.ToInt16(reader["DNPD"]);
        }

        protected override RBaseCollectionServiceAdapter CreateAdapter()
        {
            return new RBaseCollectionServiceAdapter(base.GetType(), "TAXACCOUNTING.GetPeriodCollection");
        }

        #endregion

        #region Parameters

        [RServiceProperty("CLID")]
        public decimal CLID { get { return _clid; } }

        [RServiceProperty("JPID")]
        public decimal JPID { get { return _jpid; } }

        [RServiceProperty("CODE")]
        public string CODE { get { return _code; } }

        #endregion
    }
}

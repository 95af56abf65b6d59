/*
 * Builds a list of TAXCODE strings for one CLID, JPID and DNPD: the constructor stores the three
 * values and calls Load at once, and CreateAdapter names TAXACCOUNTING.GetTaxCodeCollectionCRS.
 */
using System;
using QUARATOR.Collection;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Financial.TaxAccounting.Services
{
    public sealed class TaxCodeCollection : RCollection<string>
    {
        private readonly decimal _clid;
        private readonly decimal _jpid;
        private readonly decimal _dnpd;

        public TaxCodeCollection(decimal clid, decimal jpid, decimal dnpd)
        {
            _clid = clid;
            _jpid = jpid;
            _dnpd = dnpd;

            // The fields must be set before Load, because the CLID, JPID and DNPD getters read
            // them; calling Load first would expose 0 for all three.
            Load();
        }

        #region Override

        protected override string CreateObject(IDataRecord reader)
        {
            // Convert.ToString returns an empty string for DBNull, so a null TAXCODE becomes an
            // empty string, not null.
            return Convert.ToString(reader["TAXCODE"]);
        }

        protected override RBaseCollectionServiceAdapter CreateAdapter()
        {
            return new RBaseCollectionServiceAdapter(base.GetType(), "TAXACCOUNTING.GetTaxCodeCollectionCRS");
        }

        protected override void SetParamBeforeExecute(RBaseCollectionServiceAdapter adapter, IRSaveProvider provider)
        {
            adapter.GetAdapterPropertys(this, provider);
        }

        #endregion

        #region Parameters

        [RServiceProperty("CLID")]
        public decimal CLID { get { return _clid; } }

        [RServiceProperty("JPID")]
        public decimal JPID { get { return _jpid; } }

        [RServiceProperty("DNPD")]
        public decimal DNPD { get { return _dnpd; } }

        #endregion
    }
}

/*
 * Maps a historical client identity document onto the parameters of a database procedure that adds
 * a virtual-table row. Each parameter is a read-only property computed from Document at the moment
 * the service reads it, so Document must be set first, and it is, by the constructor. Owner and
 * type IDs are sent as null when those objects are missing.
 */
using System;

using QUARATOR.Common;
using QUARATOR.Common.Services;
using QUARATOR.Data.ServiceDesk;
using QUARATOR.Business.Address;
using QUARATOR.Business.Client.BClient;
using QUARATOR.Business.Client.Services;

namespace QUARATOR.Business.Client.Services
{
    [RServiceName("VIRTUAL_TABLES.ADD_VIRTUAL_H_N37", AutoAddErrorParam = false)]
    internal class SaveVirtualH_N37Service : RExecServiceAdapter
    {
        [RNonServiceProperty]
        public RHistoricalClientIdentDoc Document
        {
            get;
            set;
        }

        /// <summary>
        /// Not sent as its own parameter; it only serves as the fallback value for HTID.
        /// </summary>
        [RNonServiceProperty]
        private decimal? TmpHTID
        {
            get;
            set;
        }

        [RServiceProperty("CLID")]
        private decimal? CLID
        {
            get { return Document.Owner == null ? null : (decimal?)Document.Owner.ID; }
        }

        [RServiceProperty("DCTP")]
        private decimal? DCTP
        {
            get { return Document.Type == null ? null : (decimal?)Document.Type.ID; }
        }

        [RServiceProperty("PNUM")]
        private string PNUM
        {
            get { return Document.Number; }
        }

        [RServiceProperty("PSER")]
        private string PSER
        {
            get { return Document.Series; }
        }

        [RServiceProperty("PDAT")]
        private DateTime? PDAT
        {
            get { return Document.EmissionDate; }
        }

        [RServiceProperty("PDEX")]
        private DateTime? PDEX
        {
            get { return Document.ExpiryDate; }
        }

        [RServiceProperty("PORG")]
        private string PORG
        {
            get { return Document.Organization; }
        }

        [RServiceProperty("DEPC")]
        private string DEPC
        {
            get { return Document.OrganizationCode; }
        }

        [RServiceProperty("HTID")]
        private decimal? HTID
        {
            // A nonzero CutOfHistory on the document wins, while zero counts as unset and the
            // constructor's TmpHTID is sent instead; for example, CutOfHistory 0 with TmpHTID 5
            // sends 5.
            get { return Document.CutOfHistory != 0 ? (decimal?)Document.CutOfHistory : TmpHTID; }
        }

        [RServiceProperty("OBID")]
        private decimal? OBID
        {
            // OBID carries the document's own ID, not the owner's, which goes out as CLID.
            get { return (decimal?)Document.ID; }
        }

        #region Constructor

        public SaveVirtualH_N37Service(RHistoricalClientIdentDoc document, decimal? TmpHTID)
        {
            Document = document;
            this.TmpHTID = TmpHTID;
        }

        #endregion
    }
}

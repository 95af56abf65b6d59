/*
 * RGISPaymentSaveVirtualService calls ADD_VIRTUAL_N63 with one special payment's fields, and each
 * private property reads its value straight from GISPayment. It accepts any RSpecialPayment, so
 * the TypeID and LegalPaymentID it sends come from whichever subclass is passed.
 */
using System;

using QUARATOR.Common;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Payment
{
    [RServiceName("VIRTUAL_TABLES.ADD_VIRTUAL_N63", AutoAddErrorParam = false)]
    class RGISPaymentSaveVirtualService : RExecServiceAdapter
    {
        public RGISPaymentSaveVirtualService(RSpecialPayment gISPayment)
        {
            this.GISPayment = gISPayment;
        }

        [RNonServiceProperty]
        public new RSpecialPayment GISPayment
        {
            get;
            set;
        }

        /// <summary>
        /// The payment's own ID is sent as OBID.
        /// </summary>
        [RServiceProperty("OBID")]
        private decimal? OBID
        {
            get { return GISPayment.ID; }
        }
        [RServiceProperty("CHST")]
        private decimal? CHST
        {
            // The last action and the reference type are sent as their enum numbers.
            get { return (int)GISPayment.LastActionType; }
        }
        [RServiceProperty("SEID")]
        private decimal? SEID
        {
            get 
            {
                // With no linked document, SEID is sent as null.
                if (GISPayment.Payment == null)
                {
                    return null;
                }
                return GISPayment.Payment.ID; 
            }
        }
        [RServiceProperty("TPRF")]
        private decimal? TPRF
        {
            get { return (int)GISPayment.RefferenceType; }
        }
        [RServiceProperty("SBID")]
        private string SBID
        {
            get { return GISPayment.SupplierBillID; }
        }
        [RServiceProperty("PAID")]
        private string PAID
        {
            get { return GISPayment.PayerID; }
        }
        [RServiceProperty("SYID")]
        private string SYID
        {
            get { return GISPayment.SystemIdentifier; }
        }
        [RServiceProperty("STAT")]
        private decimal? STAT
        {
            // State must be non-null here, because its ApplicationStateID is read directly.
            get { return GISPayment.State.ApplicationStateID; }
        }
        [RServiceProperty("RQDT")]
        private DateTime? RQDT
        {
            get { return GISPayment.RequestDate; }
        }
        [RServiceProperty("RSDT")]
        private DateTime? RSDT
        {
            get { return GISPayment.ResponseDate; }
        }
        [RServiceProperty("ERRC")]
        private string ERRC
        {
            get { return GISPayment.ErrorCode; }
        }
        [RServiceProperty("ERRP")]
        private string ERRP
        {
            get { return GISPayment.ErrorParam; }
        }
        [RServiceProperty("PrevClear")]
        private decimal PrevClear
        {
            // PrevClear is always 1.
            get { return 1; }
        }
        [RServiceProperty("OBTP")]
        private decimal OBTP
        {
            get { return GISPayment.TypeID; }
        }
        [RServiceProperty("LPID")]
        private decimal? LPID
        {
            // LegalPaymentID may be null; RGKXPayment sets it to its parameters record's ID when
            // it saves.
            get { return GISPayment.LegalPaymentID; }
        }
    }
}

/*
 * RGISPaymentCheckUINService calls GISPayment_CheckUIN with the payment's SupplierBillID and
 * reports true only when the procedure returns 1.
 */
using System;

using QUARATOR.Common;
using QUARATOR.Business.Core;
using System.Data;

namespace QUARATOR.Business.Payment
{
    [RServiceName("REMITTANCE.GISPayment_CheckUIN", AutoAddErrorParam = false)]
    class RGISPaymentCheckUINService : RExecServiceAdapter
    {
        public RGISPaymentCheckUINService(RGISPayment gISPayment)
        {
            this.GISPayment = gISPayment;
        }

        [RNonServiceProperty]
        public new RGISPayment GISPayment
        {
            get;
            set;
        }

        [RServiceProperty("p_SBID")]
        private string SBID
        {
            get 
            {
                // A null SupplierBillID is sent as an empty string, so the parameter is never
                // null.
                if (String.IsNullOrEmpty(GISPayment.SupplierBillID))
                    return String.Empty;
                else 
                    return GISPayment.SupplierBillID;
            }
        }

        [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Number)]
        private decimal? result { get; set; }

        [RNonServiceProperty]
        public bool Result
        {
            get
            {
                // A null return or any number other than 1 gives false.
                if (this.result == 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}

/*
 * RGISPaymentCheckIsBudgetService calls GISPayment_IsBudget with the reference type and the
 * payment document's ID, and turns the numeric return value into a special payment type.
 */
using QUARATOR.Common;
using QUARATOR.Business.Core;
using System.Data;

namespace QUARATOR.Business.Payment
{
    [RServiceName("REMITTANCE.GISPayment_IsBudget", AutoAddErrorParam = false)]
    class RGISPaymentCheckIsBudgetService : RExecServiceAdapter
    {
        public RGISPaymentCheckIsBudgetService(IObject payment, RSpecialSourceDocPaymentTypes paymentType)
        {
            this.Payment = payment;
            this.PaymentType = paymentType;
        }

        [RNonServiceProperty]
        public IObject Payment { get; set; }

        [RNonServiceProperty]
        public RSpecialSourceDocPaymentTypes PaymentType { get; set; }

        [RServiceProperty("p_nTPRF")]
        private decimal PaymentTypeID
        {
            // The enum is cast to int and then widened to decimal for the parameter.
            get { return (int)this.PaymentType; }
        }

        [RServiceProperty("p_nSEID")]
        private decimal PaymentID
        {
            // Payment must be non-null, because its ID is read here.
            get { return this.Payment.ID; }
        }

        [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Number)]
        private decimal? result { get; set; }

        [RNonServiceProperty]
        public RSpecialPaymentTypes Result
        {
            get 
            {
                // Only 1, 2 and 4 are cast straight to RSpecialPaymentTypes. A null return or any
                // other number, such as 3, yields None.
                if (result == 1 || result == 2 || result == 4)
                {
                    return (RSpecialPaymentTypes)(int)result;
                }
                else
                {
                    return RSpecialPaymentTypes.None;
                }
            }
        }
    }
}

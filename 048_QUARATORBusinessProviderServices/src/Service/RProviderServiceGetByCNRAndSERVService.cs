/*
 * Looks up a provider service by payment number (p_sEXID) and service name (p_sSERV) through
 * PROVIDER_PAYMENT.Payment_GetByCNRAndSERV. The procedure's ID comes back in the p_nOBID output.
 * ProviderService turns that ID into an RBaseProviderService through the business object factory,
 * or returns null when no ID is present, so Execute has to run first.
 */
using System;
using System.Data;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;

namespace QUARATOR.Business.ProviderServices.Service
{
    [RServiceName("PROVIDER_PAYMENT.Payment_GetByCNRAndSERV", AutoAddErrorParam = false)]
    internal class RProviderServiceGetByCNRAndSERVService : RExecServiceAdapter
    {
        private String sPaymentNumber;
        private String sServiceName;
        private decimal? nPaymentID;

        public RProviderServiceGetByCNRAndSERVService(String p_sPaymentNumber, String p_sServiceName)
        {
            PaymentNumber = p_sPaymentNumber;
            ServiceName = p_sServiceName;
        }

        [RServiceProperty("p_sEXID")]
        public String PaymentNumber
        {
            get { return sPaymentNumber; }
            private set { sPaymentNumber = value; }
        }

        [RServiceProperty("p_sSERV")]
        public String ServiceName
        {
            get { return sServiceName; }
            private set { sServiceName = value; }
        }

        [RServiceProperty("p_nOBID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        private decimal? PaymentID
        {
            get { return nPaymentID; }
            set { nPaymentID = value; }
        }

        [RNonServiceProperty]
        public RBaseProviderService ProviderService
        {
            get
            {
                // Each read calls the factory again, because nothing is cached here. A missing ID,
                // as before Execute or when the output stays empty, yields null.
                if (!PaymentID.HasValue)
                    return null;
                return RBusinessObjectFactory.Current.GetObject(PaymentID.Value, typeof(RBaseProviderService)) as RBaseProviderService;
            }
        }
    }
}

using QUARATOR.Common;

namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Este servicio permite borrar los valores de los parámetros de un pago legal
    /// </summary>
    [RServiceName("LEGAL_PAYMENT.ParametersValue_Delete", AutoAddErrorParam = false)]
    internal class RProviderLegalPaymentParameterDeleteService : RExecServiceAdapter
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="paymentID">PaymentID's parameters for delete</param>
        public RProviderLegalPaymentParameterDeleteService(decimal paymentID)
        {
            // The ID is required here, so the nullable PIDT always carries a value when the delete
            // procedure runs.
            PIDT = paymentID;
        }

        /// <summary>
        /// Gets or sets the legal payment's ID
        /// </summary>
        [RServicePropertyAttribute("p_nPIDT")]
        private decimal? PIDT
        {
            get;
            set;
        }
    }
}

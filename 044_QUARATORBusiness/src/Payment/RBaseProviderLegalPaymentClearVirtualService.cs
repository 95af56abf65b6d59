using QUARATOR.Common;

namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Este servicio permite borrar los datos de la tabla virtual asociada a la clase RBaseProviderLegalPayment
    /// </summary>
    [RServiceName("VIRTUAL_TABLES.CLEAR_VIRTUAL_J18", AutoAddErrorParam = false)]
    internal class RBaseProviderLegalPaymentClearVirtualService : RExecServiceAdapter
    {
        /// <summary>
        /// Inicializa una nueva instancia del servicio
        /// </summary>
        public RBaseProviderLegalPaymentClearVirtualService()
        {

        }
    }
}

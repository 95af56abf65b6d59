using QUARATOR.Common;

namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Este servicio permite borrar los datos de la tabla virtual asociada a la clase RProviderLegalPaymentParameter
    /// </summary>
    [RServiceName("VIRTUAL_TABLES.CLEAR_VIRTUAL_J19", AutoAddErrorParam = false)]
    internal class RProviderLegalPaymentParameterClearVirtualService : RExecServiceAdapter
    {
        /// <summary>
        /// Inicializa una nueva instancia del servicio
        /// </summary>
        public RProviderLegalPaymentParameterClearVirtualService()
        {

        }
    }
}

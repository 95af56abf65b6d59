using QUARATOR.Common;

namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Este servicio permite guardar los datos de la tabla virtual asociada a la clase RProviderLegalPaymentParameter
    /// </summary>
    [RServiceName("VIRTUAL_TABLES.ADD_VIRTUAL_J19", AutoAddErrorParam = false)]
    internal class RProviderLegalPaymentParameterSaveVirtualService : RExecServiceAdapter
    {
        /// <summary>
        /// Obtiene o establece el Parameters
        /// </summary>
        [RNonServiceProperty()]
        public RProviderLegalPaymentParameter Parameters
        {
            get;
            set;
        }

        /// <summary>
        /// Id del ProviderLegalPaymentParameter
        /// </summary>
        [RServiceProperty("OBID")]
        private decimal? OBID
        {
            get
            {
                // Parameters must be non-null before execution, as every mapped getter reads it.
                return this.Parameters.ID;
            }
        }
                
        /// <summary>
        /// El ID del pago legal.
        /// </summary>
        [RServiceProperty("PIDT")]
        private decimal? PIDT
        {
            get
            {
                // PIDT also reads Parameters.LegalPayment, so a parameter with no owning payment
                // throws NullReferenceException when this value is read.
                return (decimal?)this.Parameters.LegalPayment.ID;
            }
        }
               
        /// <summary>
        /// Nombre del parámetro.
        /// </summary>
        [RServiceProperty("PARN")]
        private string PARN
        {
            get
            {
                return this.Parameters.Name;
            }
        }

        /// <summary>
        /// Valor del parámetro.
        /// </summary>
        [RServiceProperty("PARV")]
        private string PARV
        {
            get
            {
                return this.Parameters.Value;
            }
        }

        #region .Ctor
        /// <summary>
        /// Initializes a new instance of the RProviderLegalPaymentParameterSaveVirtualService.
        /// </summary>
        /// <param name="parameters">RProviderLegalPaymentParameter para asignar.</param>
        public RProviderLegalPaymentParameterSaveVirtualService(RProviderLegalPaymentParameter parameters) 
        {
            // The parameter is held by reference; its values are read when the service runs.
            this.Parameters = parameters;
        }
        #endregion
    }
}

using System;
using QUARATOR.Common;

namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Este servicio permite obtener el código de barras calculado para un Pago Interno en particular.
    /// El código de barras queda consultable desde el objeto entregado, en la propiedad BarCode.
    /// </summary>
    [RServiceName("LEGAL_PAYMENT.PreProcessBarCode", AutoAddErrorParam = false)]
    internal class PreProcessBarCodeService : RExecServiceAdapter
    {
        private string procedureName;
        private string barCode;

        /// <summary>
        /// Inicializa una nueva instancia del servicio
        /// </summary>
        /// <param name="procedureName">Nombre del procedimiento</param>
        /// <param name="barCode">Código de barras a procesar</param>
        public PreProcessBarCodeService(string procedureName, string barCode)
        {
            ProcedureName = procedureName;
            BarCode = barCode;
        }

        /// <summary>
        /// Obtiene o establece el nombre del procedimiento.
        /// </summary>
        [RServiceProperty("p_sProcedure")]
        public string ProcedureName
        {
            get
            {
                // A null or empty name is normalized to String.Empty and stored, so the getter
                // never returns null.
                if (String.IsNullOrEmpty(procedureName))
                    procedureName = String.Empty;
                return procedureName;
            }
            set
            {
                procedureName = value;
            }
        }

        /// <summary>
        /// Obtiene o establece el código de barras
        /// </summary>
        [RServiceProperty("p_sBarCode", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.NVarChar, Size = 4000)]
        public string BarCode
        {
            get
            {
                // A null barcode is stored as String.Empty on first read, so the input parameter
                // is never null.
                if (String.IsNullOrEmpty(barCode))
                    barCode = String.Empty;
                return barCode;
            }
            set
            {
                barCode = value;
            }
        }
    }
}

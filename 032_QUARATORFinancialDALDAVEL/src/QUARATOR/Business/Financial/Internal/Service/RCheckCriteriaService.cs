using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.BusinessFactory;
using QUARATOR.Utility;
using QUARATOR.Collection;
using QUARATOR.Money.Core;

namespace QUARATOR.Business.Financial.Internal.Service
{
    /// <summary>
    /// Binds the FF.CHECKCRIT database call; each property maps to the parameter named in its
    /// attribute, and AutoAddErrorParam is off because STRERR and STRDESC are declared here as
    /// outputs.
    /// </summary>
    [RServiceName("FF.CHECKCRIT", AutoAddErrorParam = false)]
    internal class RCheckCriteriaService : RExecServiceAdapter
    {
        /// <summary>
        /// The only work here is presetting DataType; the remaining inputs are filled in by the
        /// caller before execution.
        /// </summary>
        public RCheckCriteriaService()
            : base()
        {
            // Sent as the DATATYP parameter on every call, so callers never need to set it; "N" is
            // passed as it stands.
            DataType = "N";
        }
        /// <summary>
        /// идентификатор типового документа
        /// </summary>
        [RServiceProperty("PIDTP")]
        public decimal TypicalDocumentID { get; set; }

        /// <summary>
        /// Тип условия(0-разрешающее,1-запрещающее)
        /// </summary>
        [RServiceProperty("PTYP")]
        public Int32 ExpressionType { get; set; }


        /// <summary>
        /// Строка условия
        /// </summary>
        [RServiceProperty("PCRIT")]
        public string Expression { get; set; }
        /// <summary>
        /// Скомпилированное условие (другое представления)
        /// </summary>
        [RServiceProperty("LCRIT", Direction = ParameterDirection.Output, OutDbType = DbParameterType.String, Size = 32000)]
        public string CompiledExpression { get; set; }
        /// <summary>
        /// Код ошибки, если = null то проверка успешно выполнена
        /// </summary>
        [RServiceProperty("STRERR", Direction = ParameterDirection.Output, OutDbType = DbParameterType.String, Size = 32000)]
        public string Error { get; set; }
        /// <summary>
        /// Расшифровка кода ошибки
        /// </summary>
        [RServiceProperty("STRDESC", Direction = ParameterDirection.Output, OutDbType = DbParameterType.String, Size = 32000)]
        public string ErrorDescription { get; set; }
        /// <summary>
        /// результат выполнения метода
        /// </summary>
        [RServicePropertyAttribute("RET", Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Int32)]
        public int Result { get; set; }

        /// <summary>
        /// Тип выходных данных
        /// </summary>
        [RServiceProperty("DATATYP", OutDbType = DbParameterType.String)]
        public string DataType { get; set; }

    }
}

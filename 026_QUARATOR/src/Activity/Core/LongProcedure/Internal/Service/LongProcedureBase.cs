using System;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Activity.Core.LongProcedure.Internal.Service
{
    /// <summary>
    /// Shared base for the executed worker calls. Each derived service declares AutoAddErrorParam =
    /// false and gets its error outputs from these two properties.
    /// </summary>
    abstract class LongProcedureBase: RExecServiceAdapter
    {
        // Сообщение об ошибке или строка c кодом ошибки.
        [RServiceProperty("p_sErrorCodes", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.String, Size = 4000)]
        public string Error { get; set; }
        // Параметры ошибки (сообщение об ошибке или коды параметров сообщения об ошибке).
        [RServiceProperty("p_sErrorParameters", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.String, Size = 32000)]
        public string ErrorParam { get; set; }
    }
}

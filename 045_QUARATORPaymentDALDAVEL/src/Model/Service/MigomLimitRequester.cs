using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Payment.DALDAVEL.Model.Service {
    /// <summary>
    /// Сервис, запрашивающий из ОПЕРА лимиты участника
    /// </summary>
    [RServiceNameAttribute(@"WEBSYNC.MigomRequestLimit", AutoAddErrorParam = true)]
    class MigomLimitRequester : RExecServiceAdapter {
        /// <summary>
        /// Идентификатор подразделения
        /// </summary>
        [RServiceProperty("p_nOWID")]
        public decimal OWID { get; set; }
        /// <summary>
        /// Идентификатор участника
        /// </summary>
        [RServiceProperty("p_nEMID")]
        public decimal EMID { get; set; }
        /// <summary>
        /// Лимиты. В формате Xml
        /// </summary>
        [RServiceProperty("p_xAnswer", Direction = ParameterDirection.Output, OutDbType=DbParameterType.RXMLTYPE)]
        public String RequestedLimit { get;  set; }
    }
}

using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Card.Service
{
    /// <summary>
    /// Сервис получения значения параметра из таблицы D00P.
    /// </summary>
    [RServiceName("INITSUBJ.GET_D00PVAL", 
        AutoAddErrorParam = false,
        ThisOnly = true)]
    internal class RGetD00PVALAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// The parameter name is sent as "pnamm" to "INITSUBJ.GET_D00PVAL"; the value comes back as
        /// the return value, at most 254 characters.
        /// </summary>
        public RGetD00PVALAdapter(string pPNAM)
        {
            this.ParamName = pPNAM;
        }
        /// <summary>
        /// Наименование параметра
        /// </summary>
        [RServiceProperty("pnamm")]
        public string ParamName { get; set; }

        /// <summary>
        /// Значение параметра.
        /// </summary>
        [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.VarChar, Size = 254)]
        public string ParamValue { get; set; }
    }
}

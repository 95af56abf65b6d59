/*
 * Calls a stored function with a history record ID and returns the extended-attribute XML as a
 * CLOB string, without an added error parameter.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.Core.Service
{
    [RServiceName("OBJECT_HISTORY.GetXMLAsCLOB", AutoAddErrorParam = false)]
    internal class RGetHistoryAsCLOBService : RExecServiceAdapter
    {
        [RServiceProperty("p_nHistoryID")]
        public decimal HistoryID { get; set; }
        [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Clob)]
        public string XmlDocument { get; set; }
    }
}

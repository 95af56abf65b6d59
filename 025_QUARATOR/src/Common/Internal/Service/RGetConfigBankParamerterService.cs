/*
 * Service adapter that passes a collection type and a parameter code to a database service and
 * receives the parameter's string value as the service's return value. RConfigBankReader sets both
 * inputs, executes it and reads Value.
 */
using System.Data;

namespace QUARATOR.Common.Internal.Service
{
    /// <summary>
    /// Сервис получения значения параметра банка настроек.
    /// </summary>
    [RServiceName("SERV.GET_T81CLDS", AutoAddErrorParam = false)]
    internal class RGetConfigBankParamerterService : RExecServiceAdapter
    {
        public RGetConfigBankParamerterService(int collID, string paramName)
        {
            CollectionID = collID;
            ParamName = paramName;
        }

        [RServiceProperty("CSTK")]
        public string ParamName
        {
            get;
            set;
        }

        [RServiceProperty("CTYP")]
        public int CollectionID
        {
            get;
            set;
        }

        /// <summary>
        /// The result is the return value as an NVarChar of up to 32000 characters; it stays unset
        /// until Execute runs.
        /// </summary>
        [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.NVarChar, Size = 32000)]
        public string Value
        {
            get;
            set;
        }
    }
}

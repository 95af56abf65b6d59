/*
 * Describes a call to the Report.SaveFormBaml service that sends the given bytes as a binary
 * parameter with the ID; because ID is input-output, it can carry a value from the service back
 * after the call.
 */
using System.Data;

using QUARATOR.Common;
using QUARATOR.DataContract.Common;

namespace QUARATOR.TypeManager.Report
{
    [RServiceName("Report.SaveFormBaml", AutoAddErrorParam = false)]
    class SaveBamlDataAdaprter : RExecServiceAdapter
    {
        [RServiceProperty("ID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.DbNumber)]
        public decimal ID { get; set; }

        [RServiceProperty("Baml", OutDbType = DbParameterType.Binary)]
        private byte[] Baml { get; set; }

        public SaveBamlDataAdaprter(byte[] savedBaml, decimal id)
        {
            ID = id;
            Baml = savedBaml;
        }
    }
}

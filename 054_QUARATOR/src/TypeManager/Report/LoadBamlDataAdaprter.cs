/*
 * Describes a call to the Report.GetFormBaml service: the ID passed to the constructor is sent as
 * a big-integer input, and the form's binary data comes back in Baml as the return value.
 */
using System.Data;

using QUARATOR.Common;
using QUARATOR.DataContract.Common;

namespace QUARATOR.TypeManager.Report
{
    [RServiceName("Report.GetFormBaml", AutoAddErrorParam = false)]
    class LoadBamlDataAdaprter : RExecServiceAdapter
    {
        [RServiceProperty("ID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.BigInt)]
        public decimal ID { get; set; }

        [RServiceProperty("Baml", Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Binary)]
        public byte[] Baml { get; set; }

        public LoadBamlDataAdaprter(decimal id)
        {
            this.ID = id;
        }
    }
}

/*
 * Wraps the INTEREST.GetExistProductSchema service. SchemaId is sent as its SchemaId parameter,
 * and the call's numeric return value is read back into Exist for the caller to inspect.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Agree.DALDAVEL.ViewModels
{
    [RServiceName("INTEREST.GetExistProductSchema", AutoAddErrorParam = false)]
    internal class RExistProductSchema : RExecServiceAdapter
    {
        public RExistProductSchema(decimal schemaId)
        {
            SchemaId = schemaId;
        }

        [RServicePropertyAttribute("SchemaId")]
        public decimal SchemaId { get; set; }

        [RServicePropertyAttribute("exist", Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Number)]
        public decimal Exist { get; set; }
    }
}

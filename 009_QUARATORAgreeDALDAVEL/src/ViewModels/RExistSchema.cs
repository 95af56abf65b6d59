/*
 * Wraps the INTEREST.GetExistAgreeSchema service. SchemaId is sent as its SchemaId parameter, and
 * the call's numeric return value is read back into Exist.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Agree.DALDAVEL.ViewModels
{
    [RServiceName("INTEREST.GetExistAgreeSchema", AutoAddErrorParam = false)]
    internal class RExistSchema : RExecServiceAdapter
    {
        public RExistSchema(decimal schemaId)
        {
            SchemaId = schemaId;
        }

        [RServicePropertyAttribute("SchemaId")]
        public decimal SchemaId { get; set; }

        [RServicePropertyAttribute("exist", Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Number)]
        public decimal Exist { get; set; }
    }
}

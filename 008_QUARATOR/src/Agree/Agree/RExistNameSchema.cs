/*
 * Wraps the INTEREST.GetExistNameSchema service, which takes a schema name and returns a decimal
 * result.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Core;
namespace QUARATOR.Agree.Agree
{
    [RServiceName("INTEREST.GetExistNameSchema", AutoAddErrorParam = false)]
    class RExistNameSchema : RExecServiceAdapter
    {
         public RExistNameSchema(string schemaName)
        {
            this.SchemaName = schemaName;
        }
        [RServiceProperty("SchemaName")]
        public string SchemaName { get; set; }
        /// <summary>
        /// Because its direction is ReturnValue, this value is filled by the service rather than
        /// sent to it.
        /// </summary>
        [RServiceProperty("exist", Direction = System.Data.ParameterDirection.ReturnValue, OutDbType = DbParameterType.Decimal)]
        public decimal Exist { get; set; }
    }
}

/*
 * Exec adapter for the delete procedure. It has one input-output decimal ID parameter, which the
 * insert and update adapters inherit and reuse.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.Financial.Internal.Service
{
    [RServiceName("FINANCIALSHEMA.TypicalDocument_Delete", AutoAddErrorParam = true)]
    class RTypicalDocumentDeleteService: RExecServiceAdapter
    {
        [RServiceProperty("p_nFHTP", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
        public decimal TypicalDocumentID { get; set; }
    }
}

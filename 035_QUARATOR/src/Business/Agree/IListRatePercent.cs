/*
 * A collection of rate entries that carries a read-only SchemaId.
 */
using System;
using QUARATOR.Collection;

namespace QUARATOR.Business.Agree
{
    public interface IListRatePercent : IBaseObjectCollection<IRatePercent>
    {
        Decimal SchemaId { get; }
    }
}

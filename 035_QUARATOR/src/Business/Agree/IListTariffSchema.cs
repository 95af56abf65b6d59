/*
 * A collection of tariff schema entries whose SchemaId is read-only and can change only through
 * SetSchemaId.
 */
using System;
using QUARATOR.Collection;

namespace QUARATOR.Business.Agree
{
    public interface IListTariffSchema : IBaseObjectCollection<ITariffSchema>
    {
        Decimal SchemaId { get; }
        void SetSchemaId(Decimal id);
    }
}

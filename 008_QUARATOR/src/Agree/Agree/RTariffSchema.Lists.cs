/*
 * Collections and a service adapter for tariff schemas. Each class exposes its key through an
 * RServiceProperty, which passes that key to the procedure named in its attribute. The tariff list
 * is keyed by schema ID, the history list by HTID, and the clearing adapter sends the schema ID as
 * INSC.
 */
namespace QUARATOR.Agree.Agree
{
    using System.Data;
    using QUARATOR.Collection;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Data.ORM;
    using QUARATOR.Business.Agree;
    using QUARATOR.Agree.Metadata;
    using QUARATOR.Business.Core.AdditionalInfo;
    using QUARATOR.Json;


    /// <summary>
    /// список схем
    /// </summary>
    [RReadCollection("INTEREST.Get_SchemaTarifs", ThisOnly = true)]
    public class ListTariffSchema : RBaseObjectCollection<ITariffSchema>, IListTariffSchema
    {
        public ListTariffSchema(decimal schemaId)
        {
            this.SchemaId = schemaId;
        }


        /// <summary>
        /// Copies the ID from the given schema; a null schema throws NullReferenceException here.
        /// </summary>
        public ListTariffSchema(RShema schema)
        {
            this.SchemaId = schema.ID;
        }

        [RServiceProperty("SchemaId")]
        public decimal SchemaId { get; private set; }

        /// <summary>
        /// Rewrites InterestShemaCode on every item already in the list before changing SchemaId,
        /// so the items and the list key stay the same.
        /// </summary>
        public void SetSchemaId(decimal id)
        {
            foreach (var item in this)
            {
                item.InterestShemaCode = id;
            }
            this.SchemaId = id;
        }
    }

    /// <summary>
    /// Коллекция исторических тарифных схем
    /// </summary>
    [RReadCollection("H_INTEREST.GET_H_LISTTARIFS")]
    public class ListHistoryTarifSchema : RBaseObjectCollection<ITariffSchema>
    {
        private decimal _htid;
        public ListHistoryTarifSchema(decimal htid)
        {
            _htid = htid;
        }
        [RServiceProperty("HTID")]
        public decimal HTID
        {
            get
            {
                return _htid;
            }

            set
            {
                _htid = value;
            }
        }
    }

    /// <summary>
    /// Очистка тарифов схемы
    /// </summary>
    [RServiceName("INTEREST.ClearTariffsSchema", AutoAddErrorParam = false)]
    public class RClearTariffsAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// Stores the schema ID that is sent as input parameter INSC when the clearing procedure
        /// runs.
        /// </summary>
        public RClearTariffsAdapter(decimal insc)
        {
            SchemaId = insc;
        }

        [RServiceProperty("INSC", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal SchemaId { set; get; }

    }
}

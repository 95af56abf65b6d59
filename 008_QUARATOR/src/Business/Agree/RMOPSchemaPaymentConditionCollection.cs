/*
 * A list of RMOPSchemaPaymentCondition read through MOP.GET_MOPSCHEMA_CONDITIONS, which receives
 * SchemaID as SCHEMA_ID.
 */
using System.Collections.Generic;
using QUARATOR.Common;

namespace QUARATOR.Business.Agree
{
    [RReadCollection("MOP.GET_MOPSCHEMA_CONDITIONS", "C51CPCI")]
    public class RMOPSchemaPaymentConditionCollection : RObjectCollection<RMOPSchemaPaymentCondition>
    {
        public RMOPSchemaPaymentConditionCollection(RMOPSchema mopSchema)
        {
            SchemaID = mopSchema.ID;
        }
        public RMOPSchemaPaymentConditionCollection(decimal mopschemaID)
        {
            SchemaID = mopschemaID;
        }
        /// <summary>
        /// The first two constructors only record the schema ID for the read; this one wraps
        /// conditions that are already built and leaves SchemaID at 0.
        /// </summary>
        public RMOPSchemaPaymentConditionCollection(IEnumerable<RMOPSchemaPaymentCondition> coll) : base(coll) { }

        /// <summary>
        /// Идентификатор схемы расчета обязательного платежа
        /// </summary>
        [RServiceProperty("SCHEMA_ID")]
        public decimal SchemaID {
            set;
            get;
        }
    }
}

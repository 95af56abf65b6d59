/*
 * Calls the HISTORYREF.Correct_CPSI service with a schema ID, an AGID ID and an operation date,
 * sent as PCPSI, PAGID and POPERDAY.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.Business.Agree
{
    [RServiceName("HISTORYREF.Correct_CPSI", ThisOnly = true, AutoAddErrorParam = false)]
    public class CorrectHistoryLinkMOPSchemaToAgreeAdarter : RExecServiceAdapter
    {
        /// <summary>
        /// The constructor sets all three service inputs, so every instance is complete once built.
        /// </summary>
        public CorrectHistoryLinkMOPSchemaToAgreeAdarter(decimal schemaID, decimal agidID,DateTime operDate)
        {
            SchemaID = schemaID;
            AgidID = agidID;
            OperDate = operDate;
        }

        [RServiceProperty("PCPSI")]
        public decimal SchemaID
        {
            set;
            get;
        }

        [RServiceProperty("PAGID")]
        public decimal AgidID
        {
            set;
            get;
        }

        [RServiceProperty("POPERDAY")]
        public DateTime OperDate
        {
            set;
            get;
        }
    }
}

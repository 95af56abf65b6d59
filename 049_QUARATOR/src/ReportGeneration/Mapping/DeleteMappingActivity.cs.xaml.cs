/*
 * Phase activity for deleting mappings. Building its view model collects the primary object IDs of
 * all documents in the script state and passes them to DeleteMappingModel, which confirms and
 * deletes.
 */
using System.Collections.Generic;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.ReportGeneration.Mapping
{
    public class DeleteMappingActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Скрипт-State</param>
        public DeleteMappingActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override IViewModel OnGetViewModel()
        {
            List<decimal> selection = new List<decimal>();
            foreach (IOperationDocument oDoc in ScriptState.OperationDocuments)
            {
                // Each document is cast to IDraftOperationDocument, so a document of another type
                // throws InvalidCastException.
                selection.Add(((IDraftOperationDocument)oDoc).PrimaryObjectID);
            }
            return new DeleteMappingModel(this, selection);
        }
    }
}

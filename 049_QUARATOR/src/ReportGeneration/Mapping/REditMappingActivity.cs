/*
 * Phase activity for editing one report-to-structure mapping or creating a new one. It shows
 * REditMappingView and picks the view model constructor by whether the script state holds any
 * operation documents.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.ReportGeneration.Mapping
{
    public class REditMappingActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="ss">Скрипт-State</param>
        public REditMappingActivity(IScriptState ss)
            : base(ss)
        {
        }

        protected override QUARATOR.View.Core.IView OnGetView()
        {
            return new REditMappingView();
        }

        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            if (ScriptState.OperDocCount == 0) return new REditMappingViewModel(this); // new documents
            // When documents are present, only the first one's primary object ID is edited and the
            // rest are ignored.
            decimal mappingId = ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID;
            return new REditMappingViewModel(this, mappingId);
        }
    }
}

using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.TypicalAccountingDocument
{
    /// <summary>
    /// Screen step that views, adds, edits or duplicates one typical accounting document. The work
    /// mode (0 view, 1 add, 2 edit, 3 duplicate) and the document's identifier come as parameters;
    /// the view model checks them.
    /// </summary>
    internal class TypicalAccountingDocumentActivity : RBasePhaseActivity
    {
        public TypicalAccountingDocumentActivity(IScriptState scriptState) : base(scriptState)
        {
        }

        /// <summary>
        /// Режим работы
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        public NumberWrapper WorkModeID
        {
            get { return workModeID ?? (workModeID = new NumberWrapper()); }
            set { workModeID = value; }
        }
        private NumberWrapper workModeID;

        /// <summary>
        /// Идентификатор типового учетного документа
        /// </summary>
        [ActivityParameter]
        public NumberWrapper AccountingDocumentID
        {
            get { return accountingDocumentID ?? (accountingDocumentID = new NumberWrapper()); }
            set { accountingDocumentID = value; }
        }
        private NumberWrapper accountingDocumentID;

        protected override IView OnGetView()
        {
            return new TypicalAccountingDocumentView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new TypicalAccountingDocumentViewModel(this);
        }
    }
}

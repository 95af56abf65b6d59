/*
 * Builds the code-choosing screen. It pairs a new SuspectCodeChooseView with a
 * SuspectCodeChooseViewModel that is given this activity. The activity carries the state for that
 * screen: the current codes, the codes to offer, the code type to show, and whether several codes
 * may be picked.
 */
using System.Collections.Generic;
using QUARATOR.Activity.Core;
using QUARATOR.FinancialMonitoring.Oes;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels;
using QUARATOR.FinancialMonitoring.DALDAVEL.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities
{
    public class SuspectCodeChooseActivity : RBaseEditableVisualActivity
    {
        public SuspectCodeChooseActivity() : base()
        {
        }

        /// <summary>
        /// Each call creates a fresh view instance, because nothing is cached here.
        /// </summary>
        protected override IView OnGetView()
        {
            return new SuspectCodeChooseView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new SuspectCodeChooseViewModel(this);
        }

        public IList<ISuspectOperationRefCodeBase> CurrentCodeList { get; set; }

        public IList<ISuspectOperationRefCodeBase> CodeListToShow { get; set; }

        public SuspectOperationCodeType CodeTypeToShow { get; set; }
        
        public bool MultipleSelection { get; set; }
    }
}

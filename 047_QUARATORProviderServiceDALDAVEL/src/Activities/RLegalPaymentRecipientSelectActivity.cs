/*
 * Validates the parameters of a payment recipient selection screen and hands them to its view
 * model. OnStarting requires three non-empty string parameters and exactly one operation document.
 * It then copies the tree name, provider system name and provider service name into
 * RLegalPaymentRecipientSelectViewModel before calling base.OnStarting.
 */
using System;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;

namespace QUARATOR.ProviderService.DALDAVEL.Activities
{
    class RLegalPaymentRecipientSelectActivity : RBasePhaseActivity
    {
        private StringWrapper sLegalPaymentTreeName;
        private StringWrapper sProviderSystemName;
        private StringWrapper sProviderServiceSystemName;

        public RLegalPaymentRecipientSelectActivity(IScriptState scriptState) : base(scriptState) { }

        protected override IView OnGetView()
        {
            return new Presentation.RLegalPaymentRecipientSelectView();
        }

		protected override IViewModel OnGetViewModel()
		{
            return new RLegalPaymentRecipientSelectViewModel(this);
		}


		protected override void OnStarting(IActivityParameters activityParameters)
		{
            // None of the three parameter checks returns, so each missing or empty name adds its
            // own ERROR_PARAMS entry and calls Terminate. For example, with only the tree name
            // missing, one error naming НаименованиеДереваПолучателей is added.
            if ((LegalPaymentTreeName.IsNull) || (String.IsNullOrEmpty(LegalPaymentTreeName.Value)))
            {
                base.ScriptState.AddError("ERROR_PARAMS", "НаименованиеДереваПолучателей");
                base.Terminate();
            }
            if ((ProviderSystemName.IsNull) || (String.IsNullOrEmpty(ProviderSystemName.Value)))
            {
                base.ScriptState.AddError("ERROR_PARAMS", "СистемноеИмяПровайдера");
                base.Terminate();
            }
            if ((ProviderServiceSystemName.IsNull) || (String.IsNullOrEmpty(ProviderServiceSystemName.Value)))
            {
                base.ScriptState.AddError("ERROR_PARAMS", "ИмяУслугиОформления");
                base.Terminate();
            }

			// Unlike the parameter checks, the document count checks return at once. Zero
			// documents give VBS04 and two or more give OPERDOC004, each carrying the operation
			// id.
			if (base.ScriptState.OperationDocuments.Count == 0)
			{
				base.ScriptState.AddError("VBS04", base.ScriptState.OPID.ToString());
				base.Terminate();
				return;
			}
			if (base.ScriptState.OperationDocuments.Count > 1)
			{
				base.ScriptState.AddError("OPERDOC004", base.ScriptState.OPID.ToString());
				base.Terminate();
				return;
			}

			((RLegalPaymentRecipientSelectViewModel)ViewModel).LegalPaymentTreeName = LegalPaymentTreeName.Value;
			((RLegalPaymentRecipientSelectViewModel)ViewModel).ProviderSystemName = ProviderSystemName.Value;
			((RLegalPaymentRecipientSelectViewModel)ViewModel).ProviderServiceSystemName = ProviderServiceSystemName.Value;
           
			// The base start runs after the view model has received all three names.
			base.OnStarting(activityParameters);
        }
        



        /// <summary>
        /// Each string parameter is bound under its alternative name; both IsNull and an empty
        /// Value count as missing.
        /// </summary>
        [ActivityParameter(AlternativeName = "НаименованиеДереваПолучателей")]
        public StringWrapper LegalPaymentTreeName
        {
            get { return sLegalPaymentTreeName; }
            set { sLegalPaymentTreeName = value; }
        }

        [ActivityParameter(AlternativeName = "СистемноеИмяПровайдера")]
        public StringWrapper ProviderSystemName
        {
            get { return sProviderSystemName; }
            set { sProviderSystemName = value; }
        }

        [ActivityParameter(AlternativeName = "ИмяУслугиОформления")]
        public StringWrapper ProviderServiceSystemName
        {
            get { return sProviderServiceSystemName; }
            set { sProviderServiceSystemName = value; }
        }
    }
}

/*
 * Before the form opens, the activity checks that the script holds exactly one operation document,
 * recording an error and calling Terminate otherwise. It then fills a missing provider name with a
 * fixed default and copies the provider name and any point of service ID into its view model. It
 * also switches the view model into administration mode by user type, and only then hands control
 * to the base start. Every parameter wrapper is created on first read, so reading a parameter
 * never yields null.
 */
using QUARATOR.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.ProviderService.DALDAVEL.Activities
{
    class RRegisterRemittanceInProviderActivity : RBasePhaseActivity
    {
        public RRegisterRemittanceInProviderActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override IView OnGetView()
        {
            return new DALDAVEL.Presentation.RRegisterRemittanceInProviderView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new DALDAVEL.Applications.ViewModels.RRegisterRemittanceInProviderViewModel(this);
        }

        protected override void OnStarting(QUARATOR.Activity.Core.IActivityParameters activityParameters)
        {
            // An empty document list and a list of two or more are reported under different error
            // codes, and both carry the operation ID as the argument.
            if (ScriptState.OperationDocuments.Count == 0)
            {
                    ScriptState.AddError("VBS04", ScriptState.OPID.ToString());
                    Terminate();
            }
            else if (ScriptState.OperationDocuments.Count > 1)
            {
                    ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
                    Terminate();
            }

            // The default applies only when the parameter arrived unset, so a name supplied by the
            // caller is kept.
            if (ProviderName.IsNull)
            {
                ProviderName.Value = "Migom";
            }

            // The ID is copied only when it was supplied, so otherwise the view model keeps
            // whatever value it already holds.
            if (!PointOfServiceID.IsNull)
                ((DALDAVEL.Applications.ViewModels.RRegisterRemittanceInProviderViewModel)ViewModel).PointOfServiceID = PointOfServiceID.Value.Value;

            ((DALDAVEL.Applications.ViewModels.RRegisterRemittanceInProviderViewModel)ViewModel).ProviderName = ProviderName.Value;

            // The non-short-circuit | evaluates all three comparisons, and any one of Manager,
            // Operator or Cashier enables administration mode. Each comparison casts the user to
            // RUser, so a user of another type throws InvalidCastException here.
            if (((Business.BankTopology.RUser)ScriptState.User).UserType == Business.BankTopology.RUserType.Manager | ((Business.BankTopology.RUser)ScriptState.User).UserType == Business.BankTopology.RUserType.Operator | ((Business.BankTopology.RUser)ScriptState.User).UserType == Business.BankTopology.RUserType.Cashier)
                ((DALDAVEL.Applications.ViewModels.RRegisterRemittanceInProviderViewModel)ViewModel).IsAdministrationMode = true;
            else
                ((DALDAVEL.Applications.ViewModels.RRegisterRemittanceInProviderViewModel)ViewModel).IsAdministrationMode = false;

            // The base start runs only after the view model has its provider name, point of
            // service ID and mode.
            base.OnStarting(activityParameters);

        }


        [ActivityParameter(AlternativeName = "ИмяВнешнейСистемы")]
        public StringWrapper ProviderName
        {
            // Creating the wrapper on first read lets OnStarting call IsNull and set Value even
            // when no parameter was passed in.
            get 
            {
                if (sProviderName == null)
                {
                    sProviderName = new StringWrapper();
                }
                return sProviderName; 
            }
            set { sProviderName = value; }
        }
        private StringWrapper sProviderName;

        [ActivityParameter(AlternativeName = "ИдентификаторТочкиОбслуживания")]
        public NumberWrapper PointOfServiceID
        {
            get
            {
                if (nPointOfServiceID == null)
                {
                    nPointOfServiceID = new NumberWrapper();
                }
                return nPointOfServiceID;
            }
            set { nPointOfServiceID = value; }
        }
        private NumberWrapper nPointOfServiceID;

        [ActivityParameter(AlternativeName = "СписокОшибок")]
        public StringWrapper ErrorList
        {
            get
            {
                if (sErrorList == null)
                {
                    sErrorList = new StringWrapper();
                }
                return sErrorList;
            }
            set { sErrorList = value; }
        }
        private StringWrapper sErrorList;

        [ActivityParameter(AlternativeName = "ПризнакУспешнойРегистрации")]
        public NumberWrapper Success
        {
            get
            {
                if (nSuccess == null)
                {
                    nSuccess = new NumberWrapper();
                }
                return nSuccess;
            }
            set { nSuccess = value; }
        }
        private NumberWrapper nSuccess;

        [ActivityParameter(AlternativeName = "ДоступностьКнопкиОтмена")]
        public NumberWrapper CancelActive
        {
            get
            {
                if (nCancelActive == null)
                {
                    nCancelActive = new NumberWrapper();
                }
                return nCancelActive;
            }
            set { nCancelActive = value; }
        }
        private NumberWrapper nCancelActive;
    }
}

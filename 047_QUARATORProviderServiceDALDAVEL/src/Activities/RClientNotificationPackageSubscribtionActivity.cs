/*
 * Prepares a screen for a subscriber's notification package subscriptions. OnStarting checks the
 * operation's documents and loads the first document's primary object as the subscriber through
 * the business object factory. It then resolves the client either from the ИдКлиента parameter or,
 * when the subscriber is itself an RDOCL object, from the subscriber. Results go straight into
 * RClientNotificationPackageSubscribtionViewModel. Each failed check records an error code in the
 * script state and terminates the activity, and base.OnStarting is called last.
 */
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Address;

namespace QUARATOR.ProviderService.DALDAVEL.Activities
{
    class RClientNotificationPackageSubscribtionActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Backing field for WorkRegime; 0 selects view-only mode and any other value selects edit
        /// mode.
        /// </summary>
        private NumberWrapper nWorkRegime;
        private NumberWrapper objClientIdProperty;

        public RClientNotificationPackageSubscribtionActivity(IScriptState scriptState) : base(scriptState) { }

        protected override IView OnGetView()
        {
            return new Presentation.RClientNotificationPackageSubscribtionView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RClientNotificationPackageSubscribtionViewModel(this);
        }


        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // An absent mode defaults to 0, so the later comparisons always see a number and the
            // screen opens read-only.
            if (WorkRegime.IsNull)
            {
                WorkRegime.Value = new decimal?(0);
            }

            // The subscriber is the object of the first document, so with no document attached
            // every mode stops here, before anything reads it.
            if (base.ScriptState.OperationDocuments.Count == 0)
            {
                // The operation id is a decimal, so the error text carries it as a plain
                // number.
                base.ScriptState.AddError("VBS04", base.ScriptState.OPID.ToString());
                base.Terminate();
                return;
            }

            // More than one document is rejected with OPERDOC004; only document 0 is ever read.
            if (base.ScriptState.OperationDocuments.Count > 1)
            {
                base.ScriptState.AddError("OPERDOC004", base.ScriptState.OPID.ToString());
                base.Terminate();
            }

            ((RClientNotificationPackageSubscribtionViewModel)this.ViewModel).Subscriber = RBusinessObjectFactory.Current.GetObject(base.ScriptState.OperationDocuments[0].PrimaryObjectID, base.ScriptState.OperationDocuments[0].PrimaryObjectTypeID) as IObjectWithContactInfo;

            // The factory result is cast with as, so an object that does not implement
            // IObjectWithContactInfo yields null here and is rejected with a TEXT error.
            if (((RClientNotificationPackageSubscribtionViewModel)this.ViewModel).Subscriber == null)
            {
                base.ScriptState.AddError("TEXT", "Выбранный объект не поддерживает подписку на пакеты событий системы уведмоелний");
                base.Terminate();
            }

            // Mode 0 gives View; every other value, e.g. 1 or 2, gives Edit.
            if (WorkRegime.Value == 0)
            {
                this.ViewModel.EditMode = ViewModelEditMode.View;
            }
            else
            {
                this.ViewModel.EditMode = ViewModelEditMode.Edit;
            }

            // Without ИдКлиента, the client can only be inferred when the document's object has
            // type RDOCL; the subscriber itself then becomes the client, and is null if it is not
            // INatural. Any other type records SM047 naming the missing parameter. When ИдКлиента
            // is set, the client is loaded by that id as an RDOCL object.
            if (ClientId.Value == null)
            {
                if (base.ScriptState.OperationDocuments[0].PrimaryObjectTypeID == TypeManager.RTypePull.GetTypeDeclaration("RDOCL").ID)
                {
                    ((RClientNotificationPackageSubscribtionViewModel)this.ViewModel).Client = ((RClientNotificationPackageSubscribtionViewModel)this.ViewModel).Subscriber as Business.Client.INatural;
                }
                else
                {
                    base.ScriptState.AddError("SM047", "<null>^ИдКлиента");
                    base.Terminate();
                }
            }
            else
            {
                ((RClientNotificationPackageSubscribtionViewModel)this.ViewModel).Client = RBusinessObjectFactory.Current.GetObject(ClientId.Value.Value, TypeManager.RTypePull.GetTypeDeclaration("RDOCL").ID) as Business.Client.INatural;
            }

            // The base start runs only after the view model has received the subscriber, the mode
            // and the client.
            base.OnStarting(activityParameters);
        }



        /// <summary>
        /// Bound as an activity parameter under РежимРаботы; OnStarting treats null as 0.
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        public NumberWrapper WorkRegime
        {
            get { return nWorkRegime; }
            set { nWorkRegime = value; }
        }

        [ActivityParameter(AlternativeName = "ИдКлиента")]
        public NumberWrapper ClientId
        {
            get { return objClientIdProperty; }
            set { objClientIdProperty = value; }
        }
    }
}

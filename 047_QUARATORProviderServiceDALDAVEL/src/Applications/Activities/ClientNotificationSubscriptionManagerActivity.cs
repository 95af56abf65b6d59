/*
 * Prepares the client notification subscription manager. OnStarting takes the subscriber id and
 * type from the single operation document, confirms that the object carries contact information,
 * and settles the client id. The checks throw RGeneralException; the catch copies its errors into
 * the script state and terminates, and base.OnStarting runs on both paths. The resolved ids stay
 * in public properties, and the view model receives this activity.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.Core.LongProcedure;
using QUARATOR.BusinessFactory;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels;
using QUARATOR.ProviderService.DALDAVEL.Presentation;
using QUARATOR.Business.Address;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Common;
using QUARATOR.Business.Client;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.ProviderService.DALDAVEL.Applications.Activities
{
    public class ClientNotificationSubscriptionManagerActivity : RBasePhaseActivity
    {
        public ClientNotificationSubscriptionManagerActivity(IScriptState scriptState) : base(scriptState)
        { }

        #region Parameters
        [ActivityParameter(AlternativeName = "ТолькоЧтение")]
        protected BoolWrapper IsReadOnlyProperty { get; set; }
        /// <summary>
        /// Unwraps both the wrapper and its value directly, so it assumes ТолькоЧтение was
        /// supplied.
        /// </summary>
        public bool IsReadOnly
        {
            get { return this.IsReadOnlyProperty.Value.Value; }
        }

        [ActivityParameter(AlternativeName = "ИдКлиента")]
        protected NumberWrapper ClientIdProperty { get; set; }
        /// <summary>
        /// Reads and writes through the ИдКлиента wrapper, so assigning ClientId in OnStarting also
        /// updates the parameter value.
        /// </summary>
        public Decimal? ClientId
        {
            get { return this.ClientIdProperty.Value; }
            set { this.ClientIdProperty.Value = value; }
        }
        #endregion
        public Decimal? SubscriberId { get; set; }
        public Int64? SubscriberTypeId { get; set; }

        protected override IViewModel OnGetViewModel()
        {
            return new ClientNotificationSubscriptionManagerViewModel(this);
        }

        protected override IView OnGetView()
        {
            return new ClientNotificationSubscriptionManagerView();
        }

        protected override void OnStarting(IActivityParameters parameters)
        {
            try
            {
                if (ScriptState.OperationDocuments.Count == 0)
                    throw new RGeneralException("VBS04", ScriptState.OPID.ToString());
                if (ScriptState.OperationDocuments.Count > 1)
                    throw new RGeneralException("OPERDOC004", ScriptState.OPID.ToString());

                SubscriberId = ScriptState.OperationDocuments[0].PrimaryObjectID;
                SubscriberTypeId = ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
                // The object is loaded only to test that it implements IObjectWithContactInfo; it
                // is not kept.
                IObjectWithContactInfo subscriber = RBusinessObjectFactory.Current.GetObject(SubscriberId.Value, SubscriberTypeId.Value) as IObjectWithContactInfo;
                if (subscriber == null)
                    throw new RGeneralException("TEXT", "Подписываемый объект не содержит контактной информации");

                // Without ИдКлиента, an RDOCL subscriber is its own client: a document whose
                // object is RDOCL with id 500 gives ClientId 500. Any other type leaves ClientId
                // empty and fails with SM047 just below.
                if (!ClientId.HasValue)
                {
                    if (SubscriberTypeId == TypeManager.RTypePull.GetTypeDeclaration("RDOCL").ID)
                        ClientId = SubscriberId;
                }
                if (!ClientId.HasValue)
                    throw new RGeneralException("SM047", "<null>^ИдКлиента");

            }
            catch (RGeneralException exc)
            {
                // The exception's errors are appended to the script state's collection before the
                // activity terminates.
                ScriptState.ErrorCollection.AddRange(exc.ErrorCollection);
                Terminate();
            }

            base.OnStarting(parameters);
        }
    }
}

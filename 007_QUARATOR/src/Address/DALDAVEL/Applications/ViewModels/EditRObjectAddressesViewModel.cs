/*
 * Loads one business object by the object ID and type ID carried on the activity and exposes its
 * addresses, contact info and schedules for editing. On OK it saves the changed collections and
 * the owner's history in a single transaction. OnInitialize must set Owner before any collection
 * is read, because each collection getter builds its value from Owner once and keeps it.
 * Validation and the change check both go through the same getters, and a collection that is null
 * because the owner lacks that capability is skipped everywhere. Closing without OK records a
 * user-cancel error in ScriptState.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.Address.DALDAVEL.Applications.Activities;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Address;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Schedule;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Address.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Edit phase for an object's addresses, contacts and schedules; it works with the activity's
    /// parameters and shared ScriptState.
    /// </summary>
    internal class EditRObjectAddressesViewModel : RBaseEditablePhaseViewModel
    {
        private EditRObjectAddressesActivity phaseActivity;
        private RObject owner;
        private RAddressCollection addressCollection;
        private RContactInfoCollection contactCollection;
        private RObjectScheduleCollection scheduleCollection;

        public EditRObjectAddressesViewModel(IActivity activity) : base(activity)
        {
            // The cast yields null for any other activity type, and OnInitialize reads
            // phaseActivity without a check, so this view model needs an
            // EditRObjectAddressesActivity.
            phaseActivity = activity as EditRObjectAddressesActivity;
        }

        public RObject Owner
        {
            get { return owner; }
            set
            {
                // Dependent display properties are re-notified so the bound form refreshes, but
                // cached collections already built from an earlier Owner are kept as they are.
                owner = value;
                RaisePropertyChanged(() => Owner);
                RaisePropertyChanged(() => OwnerName);
                RaisePropertyChanged(() => AddressCollection);
                RaisePropertyChanged(() => ContactCollection);
            }
        }

		public string OwnerName
		{
			get
			{
				var ret = string.Empty;
				// The display name comes from whichever attribute the object's metadata marks as
				// the name; without one the result is an empty string.
				var nameAttribute = Owner.MetadataObject.ObjectNameAttribute;
				if (nameAttribute != null)
				{
					var attributeValue = Owner[nameAttribute.ShortName];
					ret = attributeValue.Value.ToString();
				}
				return ret;
			}
		}

        public RAddressCollection AddressCollection
        {
            get
            {
                // Built on first read and cached; when Owner has no addresses capability the field
                // stays null, so each read tries again and returns null.
                if (addressCollection == null)
                {
                    var objAddressOwner = Owner as IObjectWithAddresses;
                    if (objAddressOwner != null)
                    {
                        addressCollection = new RAddressCollection(Owner);
                        // Copies the owner's addresses into a new collection bound to Owner, so
                        // edits are tracked there until Save.
                        foreach (IAddress item in objAddressOwner.Addresses)
                        {
                            addressCollection.Add(item as RAddress);
                        }
                    }
                }
                return addressCollection;
            }
        }

        public RContactInfoCollection ContactCollection
        {
            get
            {
                if (contactCollection == null)
                {
                    var objContactOwner = Owner as IObjectWithContactInfo;
                    if (objContactOwner != null)
                    {
                        // Wraps the owner's own contact info collection together with the owner.
                        contactCollection = new RContactInfoCollection(objContactOwner.ContactInfoCollection, Owner);
                    }
                }
                return contactCollection;
            }
        }

        public RObjectScheduleCollection ScheduleCollection
        {
            get
            {
                if (scheduleCollection == null)
                {
                    var objScheduleOwner = Owner as IObjectWithSchedulies;
                    if (objScheduleOwner != null)
                    {
                        // A plain cast, so the view model edits the owner's own schedule
                        // collection; it is null if that collection is of another type.
                        scheduleCollection = objScheduleOwner.ScheduleCollection as RObjectScheduleCollection;
                    }
                }
                return scheduleCollection;
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            try
            {
                // Both parameters are checked before the factory call; the thrown
                // RGeneralException is handled by the first catch below.
                if (phaseActivity.ObjectID.IsNull)
                    throw new RGeneralException("Не задан параметр 'ИДОбъекта'");

                if (phaseActivity.ObjectTypeID.IsNull)
                    throw new RGeneralException("Не задан параметр 'ИДТипаОбъекта'");

                Owner = RBusinessObjectFactory.Current.GetObject(phaseActivity.ObjectID.Value.Value, 
                    phaseActivity.ObjectTypeID.Value.Value) as RObject;

                // Reading the property forces the address collection to build now, so a failure
                // while loading addresses lands in this try block and not later in binding.
                var objAddresses = AddressCollection;
            }
            catch (RGeneralException exception)
            {
                // Errors are shown, copied into ScriptState for the caller, and the activity is
                // terminated.
                ShowErrors(exception.ErrorCollection);
                ScriptState.ErrorCollection.AddRange(exception.ErrorCollection);
                Activity.Terminate();
            }
            catch (Exception exception)
            {
                // Any other exception is wrapped only to reuse RGeneralException's error
                // collection, with the full exception text as the message.
                var errors = new RGeneralException(exception.ToString()).ErrorCollection;                                
                ShowErrors(errors);
                ScriptState.ErrorCollection.AddRange(errors);
                Activity.Terminate();
            }
        }

        private bool IsContactsChanged()
        {
            // Returns false only when every collection that exists reports no change; a null
            // collection counts as unchanged.
            if (((AddressCollection == null) || (!AddressCollection.Changed)) &&
                ((ContactCollection == null) || (!ContactCollection.Changed)) &&
                ((ScheduleCollection == null) || (!ScheduleCollection.Changed)))
                return false;
            return true;
        }

        protected override void OnValidate()
        {
            base.OnValidate();

            // Errors from all three collections are gathered and added to ScriptState only when at
            // least one was found.
            var errList = new RErrorCollection();

            if (AddressCollection != null)
            {
                errList.AddRange(AddressCollection.ValidateAddresses());
            }

            if (ContactCollection != null)
            {
                errList.AddRange(ContactCollection.ValidateContacts());                
            }

            if (ScheduleCollection != null)
            {
                errList.AddRange(ScheduleCollection.ValidateSchedulies());
            }

            if (!errList.IsEmpty)
                ScriptState.ErrorCollection.AddRange(errList);
        }

        /// <summary>
        /// Returns true only after Commit succeeds; any exception rolls back and returns false,
        /// which keeps the window open.
        /// </summary>
        private bool SaveContacts()
        {
            var isOk = false;
            using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    // The transaction is tied to ScriptState, and every save below runs inside it
                    // so all parts commit together.
                    provider.BeginTransaction(ScriptState);

                    if ((AddressCollection != null) && (AddressCollection.Changed))
                    {
                        AddressCollection.Save(provider);
                    }
                    if ((ContactCollection != null) && (ContactCollection.Changed))
                    {
                        ContactCollection.Save(provider);
                    }

                    if ((ScheduleCollection != null) && ScheduleCollection.Changed)
                    {
                        ScheduleCollection.Save(provider);
                    }

                    // Owners that track a modify date are stamped with the database system date,
                    // not the client clock.
                    var canChangeOwner = Owner as ICanChangeModifyDate;
                    if (canChangeOwner != null)
                    {
                        canChangeOwner.UpdateModifyDate(provider, REnvironment.Current.SystemPreferences.DBSysdate);
                    }

                    // The owner is registered for history on every save, whatever collection
                    // changed.
                    provider.HistoryObjects.Add(Owner);

                    provider.Commit();
                    isOk = true;
                }
                catch (RGeneralException exception)
                {
                    // Rollback is called only while the transaction is still open, since the
                    // failure may occur after it ended.
                    if (provider.IsTransactionActive)
                        provider.Rollback();
                    ShowErrors(exception);

                }
                catch (Exception exception)
                {
                    if (provider.IsTransactionActive)
                        provider.Rollback();
                    ShowErrors(exception);
                }
            }
            return isOk;
        }

        protected override void OnOkCommand()
        {
            var needToExit = false;
            // With changes, Yes saves and exits only if the save succeeded, while No stays in the
            // window; without changes the user confirms closing instead.
            if (IsContactsChanged())
            {
                // The dialog's default button is No, so pressing Enter does not save.
                var res = MessageBox.Show("Сохранить измененные параметры объекта?", "Подтверждение операции",
                                          MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                needToExit = res == MessageBoxResult.Yes;
                if (needToExit)
                {
                    needToExit = SaveContacts();
                }
            }
            else
            {
                var res = MessageBox.Show("Изменения в параметры объекта внесены не были. Закрыть окно без сохранения?", "Подтверждение операции",
                                          MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                needToExit = res == MessageBoxResult.Yes;
            }
            
            if (needToExit)
                base.OnOkCommand();
        }

        protected override void OnCloseCommand()
        {
            // The cancel is reported through ScriptState before the base close runs.
            ScriptState.AddError("USER_CANCEL", "");
            base.OnCloseCommand();
        }

    }
}

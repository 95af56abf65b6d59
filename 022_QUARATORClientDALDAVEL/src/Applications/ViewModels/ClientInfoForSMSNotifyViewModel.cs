/*
 * Shows a client's contact entries that can be used for SMS notification. In selection mode it
 * returns the chosen entry's ID to the activity. The constructor reads the client ID and options
 * from the activity; a setup failure is shown, copied into the script state and recorded in
 * isOkStarting, and OnInitialize then ends the activity. The contact list is built lazily, either
 * from the client's contact info or from its special SMS address, depending on useI21. OnOkCommand
 * and OnClose share isSelectOk, so closing without a confirmed selection records USER_BREAK.
 */
using System;
using System.Collections.Generic;

using QUARATOR.Activity.Core;
using QUARATOR.Client.DALDAVEL.Applications.Activities;
using QUARATOR.Business.Address;
using QUARATOR.Business.Client;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    internal class ClientInfoForSMSNotifyViewModel : RBaseEditablePhaseViewModel
    {
        private RClient client;
        private List<RContactInfo> contactInfoCollection;
        private RContactInfo selectedContactInfo;
        private string maskForContactInfo;
        private bool useI21;
        private IMessageBoxService messageboxService;
        private bool isSelectionMode;
        private bool isSelectOk;
        /// <summary>
        /// Starts true and is cleared only by a constructor failure; it controls both the
        /// termination in OnInitialize and the USER_BREAK report.
        /// </summary>
        private bool isOkStarting = true;
        
        public ClientInfoForSMSNotifyViewModel (IActivity activity)
            : base(activity)
        {
            try
            {
                try
                {
                    messageboxService = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<IMessageBoxService>();
                }
                catch (QUARATOR.Unity.Core.ResolutionFailedException e)
                {
                    // Rethrowing as RGeneralException sends the resolution failure to the same
                    // handler as the parameter check below.
                    throw new RGeneralException("U0001", e.RequestedTypeName);
                }
                
                decimal? clientID = ((ClientInfoForSMSNotifyActivity)this.Activity).ClientID.Value;
                // The lifted comparison is false for null as well as for zero or negative IDs, so
                // all three cases raise the missing-parameter error.
                if (!(clientID > 0))
                {
                    throw new RGeneralException("Не задан параметр 'ИДКлиента'");
                }
                IsSelectionMode = ((ClientInfoForSMSNotifyActivity)this.Activity).IsSelectionMode.Value.Value;
                
                // Only the ID is set on the client object; the contact lists below are read from
                // it.
                this.Client = new RClient();
                Client.ID = (decimal)clientID;


                this.SelectedContactInfo = null;
                MaskForContactInfo = ((ClientInfoForSMSNotifyActivity)this.Activity).MaskForContactInfo.Value;
                // UseI21 is unwrapped with .Value.Value, so that activity parameter must be set.
                useI21 = ((ClientInfoForSMSNotifyActivity)this.Activity).UseI21.Value.Value;
            }
            catch (RGeneralException e)
            {
                this.ShowErrors(e.ErrorCollection);
                this.ScriptState.ErrorCollection.AddRange(e.ErrorCollection);
                isOkStarting = false;
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // A failure caught in the constructor ends the activity here, after base
            // initialization.
            if (!isOkStarting)
            {
                this.Activity.Terminate();
            }
        }

        #region  ==================  P r o p e r t i e s  ==================
        public RClient Client
        {
            get
            {
                return this.client;
            }
            set
            {
                this.client = value;
                this.RaisePropertyChanged("Client");
            }
        }
        public List<RContactInfo> ContactInfoCollection
        {
            get
            {
                // The list is built on first read and then kept, so later changes to the client's
                // contact info don't appear in it.
                if (contactInfoCollection == null)
                {
                    contactInfoCollection = new List<RContactInfo>();
                    
                    if (!useI21)
                    {
                        // Takes the notification channel item with ID 2 and keeps only the
                        // client's contact entries whose type is in the client's type list for
                        // that channel.
                        QUARATOR.Collection.RStandardCollectionItem typeChannel = QUARATOR.Collection.RStandardCollectionPull.GetStandardCollection(QUARATOR.Collection.RStandardCollectionTypes.NotificationSendingChannelTypes, true).FindByID(2);
                        List<RContactInfoType> listContactInfoType = this.Client.ContactInfoTypes.GetContactInfoTypesForNotificationChannel(typeChannel);

                        foreach (RContactInfo item in Client.ContactInfoCollection)
                        {
                            if (listContactInfoType.Exist(item.ContactInfoType))
                            {
                                contactInfoCollection.Add(item);
                            }
                        }
                    }
                    else
                    {
                        // With useI21 set, the list has at most one entry, made from the special
                        // SMS address when that address isn't empty.
                        if (!String.IsNullOrEmpty(this.Client.SpecialNotificationAddresses.SMS))
                        {
                            contactInfoCollection.Add(this.Client.SpecialNotificationAddresses.SMSAsContactInfo);
                        }
                    }
                }

                return contactInfoCollection;
            }
        }

        public RContactInfo SelectedContactInfo
        {
            get
            {
                return selectedContactInfo;
            }
            set
            {
                this.selectedContactInfo = value;
                this.RaisePropertyChanged("SelectedContactInfo");
            }
        }
        /// <summary>
        /// Маска значений контактной информации
        /// </summary>
        public string MaskForContactInfo
        {
            get
            {
                // A null mask is replaced by an empty string, so bindings never receive null.
                if (String.IsNullOrEmpty(maskForContactInfo))
                {
                    maskForContactInfo = String.Empty;
                }
                return maskForContactInfo;
            }
            set
            {
                this.maskForContactInfo = value;
                this.RaisePropertyChanged("MaskForContactInfo");
            }
        }
        /// <summary>
        /// Режим выбора контактной информации
        /// </summary>
        public bool IsSelectionMode
        {
            get
            {
                return isSelectionMode;
            }
            set
            {
                this.isSelectionMode = value;
                this.RaisePropertyChanged("IsSelectionMode");
            }
        }
        #endregion
        #region==========================  M e t h o d s ========================

        protected override void OnClose()
        {
            // In selection mode, closing without a confirmed choice replaces any earlier errors
            // with a single USER_BREAK error. Nothing is added when the constructor failed.
            if (isSelectionMode && isOkStarting && !isSelectOk)
            {
                this.ScriptState.ErrorCollection.Clear();
                this.ScriptState.ErrorCollection.Add(new RError("USER_BREAK"));
            }

            base.OnClose();
        }

        protected override void OnOkCommand()
        {
            // isSelectOk can become true only in selection mode, so outside it OK doesn't reach
            // the base handler.
            if (isSelectionMode == true)
            {
                if (this.SelectedContactInfo != null)
                {
                    isSelectOk = true;
                    ((ClientInfoForSMSNotifyActivity)this.Activity).ContactInfoID.Value = this.SelectedContactInfo.ID;
                }
                else
                {
                    // Without a selection, the window stays open after the message.
                    messageboxService.Show("Не выбрана контактная информация клиента", "Внимание", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                }
            }

            if (isSelectOk)
            {
                base.OnOkCommand();
            }
        }
        #endregion
    }
}

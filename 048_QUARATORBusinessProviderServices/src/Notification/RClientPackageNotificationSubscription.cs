/*
 * Holds a client's subscription to a notification package (type 989), which ties a client, a
 * subscriber and a package of type 988 together. Client, subscriber and package are loaded lazily
 * through the business-object factory from the IDs that are persisted. Saving runs the base save
 * first and then a post-save validation service. Warnings from validation are added to the
 * provider's error collection, and any other error is thrown as RGeneralException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Core.GeneratorAttributes;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.TypeManager;
using System.Data;
using QUARATOR.Business.Address;
using QUARATOR.Business.ProviderServices.Notification.Service;
namespace QUARATOR.Business.ProviderServices.Notification
{
    /// <summary>
    /// CallLoad is false, so saving does not reload the object through the load procedure.
    /// </summary>
    [RSavedProcedure("RNOTIFY.NotifyPackageSubscr_Save", CallLoad = false)]
    [RLoadProcedure("RNOTIFY.NotifyPackageSubscr_GetCRS", AutoAddErrorParam = false)]
    [RDeleteProcedure("RNOTIFY.NotifyPackageSubscr_Delete")]
    [RContextParameter(RContextParameter.PHID, "p_nPHID", "p_nPHID")]
    [RContextParameter(RContextParameter.OPID, "p_nOPID", "p_nOPID")]
    [RContextParameter(RContextParameter.SEID, "p_nSEID", "p_nSEID")]

    [RSavedClassProperty("i19obid", "p_nOBID", "ID", SavedDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Decimal)]
    [RSavedClassProperty("i19obtp", "p_nOBTP", "TypeID", DeleteName = "")]
    [RSavedClassProperty("i19msst", "p_nMSST", "ApplicationStateID")]
    [RSavedClassProperty("", "p_nNew", "New", SavedDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Decimal)]
    public class RClientPackageNotificationSubscription : RBusinessObject
    {
        #region private fields

        /// <summary>
        /// Persisted as I19axml; unlike the plain subscription, this class does not parse it.
        /// </summary>
        private string objAdditionAttributes;
        private decimal nArh;

        private decimal nSubscriberID = 0;
        private long nSubscriberTypeID = 0;
        private IObjectWithContactInfo objSubscriber;

        /// <summary>
        /// Null until a package is set or loaded; NotifyPackage loads nothing while it is null.
        /// </summary>
        private System.Nullable<decimal> nNotifyPackageID;
        /// <summary>
        /// Nullable, so a stored null mask stays null rather than becoming 0.
        /// </summary>
        private Nullable<short> m_nChannelMask;

        private decimal m_nClientID = 0;

        private int m_bIsEncryptionNeededInner = 0;

        // lazy init private fields
        private INatural m_Client = null;
        private RPackageNotificationEvent objNotifyPackage = null;
        #endregion

        public RClientPackageNotificationSubscription() { }

        /// <summary>
        /// The Subscriber setter throws ArgumentNullException for a null subscriber, so that
        /// argument is required.
        /// </summary>
        public RClientPackageNotificationSubscription(INatural p_objClient, IObjectWithContactInfo p_objSubscriber, RPackageNotificationEvent p_objPackageNotificationEvent)
        {
            this.Client = p_objClient;
            Subscriber = p_objSubscriber;
            NotifyPackage = p_objPackageNotificationEvent;
            New = true;
            // 989 is the type this object is saved as; the package itself is loaded with type 988.
            TypeID = 989L;
            // The state stays unchanged when no application state with ID 1 exists.
            IState objState = MetadataObject.ApplicationStates.FindByApplicationStateID(1);
            if (objState != null)
                State = objState;
        }

        #region parameters

        [RSavedProperty("I19axml", "p_objXML")]
        private string AdditionAttributes
        {
            get
            {
                CheckLoad();

                return objAdditionAttributes;
            }
            set
            {
                objAdditionAttributes = value;
                NotifyPropertyChanged(() => AdditionAttributes);
            }
        }

        [RSavedProperty("I19_arh", "p_nARH")]
        private decimal ArchiveID
        {
            get
            {
                CheckLoad();
                return nArh;
            }
            set
            {
                nArh = value;
            }
        }
            
        [RSavedProperty("I19sbid", "p_nSBID")]
        protected virtual decimal SubscriberID
        {
            get
            {
                CheckLoad();

                return nSubscriberID;
            }
            set
            {
                nSubscriberID = value;
                // Clearing the cache makes the next Subscriber read reload the object for the new
                // key.
                objSubscriber = null;

                NotifyPropertyChanged(() => SubscriberID);
                NotifyPropertyChanged(() => Subscriber);
            }
        }

        [RSavedProperty("I19sbtp", "p_nSBTP")]
        protected virtual long SubscriberTypeID
        {
            get
            {
                CheckLoad();

                return nSubscriberTypeID;
            }
            set
            {
                nSubscriberTypeID = value;
                objSubscriber = null;

                NotifyPropertyChanged(() => SubscriberTypeID);
                NotifyPropertyChanged(() => Subscriber);
            }
        }

        public virtual IObjectWithContactInfo Subscriber
        {
            get
            {
                if (objSubscriber == null)
                {
                    // A result that is not IObjectWithContactInfo becomes null, and the next read
                    // tries again.
                    objSubscriber = RBusinessObjectFactory.Current.GetObject(SubscriberID, SubscriberTypeID) as IObjectWithContactInfo;
                }

                return objSubscriber;
            }
            set
            {
                if (value != null)
                {
                    // The fields are set directly to keep the assigned object cached; the ID
                    // setters would clear it.
                    objSubscriber = value;
                    nSubscriberID = ((IBDObjectReference)objSubscriber).ID;
                    nSubscriberTypeID = ((IBDObjectReference)objSubscriber).TypeID;
                    NotifyPropertyChanged(() => Subscriber);
                    NotifyPropertyChanged(() => SubscriberID);
                    NotifyPropertyChanged(() => SubscriberTypeID);
                }
                else
                    throw new ArgumentNullException("Subscriber");
            }
        }

        [RSavedProperty("I19NFID", "p_nNFID")]
        private Nullable<decimal> NotifyPackageID
        {
            get
            {
                CheckLoad();
                return nNotifyPackageID;
            }
            set
            {
                nNotifyPackageID = value;
                // Clearing the cache makes NotifyPackage reload the package for the new ID.
                objNotifyPackage = null;
                NotifyPropertyChanged(() => NotifyPackageID);
                NotifyPropertyChanged(() => NotifyPackage);
            }
        }

        /// <summary>
        /// Маска оповещения
        /// </summary>
        [RSavedProperty("I19CANL", "p_nCANL")]
        private Nullable<Int16> ChannelMask
        {
            get
            {
                CheckLoad();
                return m_nChannelMask;
            }
            set
            {
                // No change notification is raised for the mask.
                m_nChannelMask = value;
            }
        }

        [RSavedProperty("I19CLID", "p_nCLID")]
        private decimal ClientID
        {
            get
            {
                CheckLoad();
                return m_nClientID;
            }
            set
            {
                m_nClientID = value;
            }
        }

        // метод шифрования
        [RSavedProperty("I19CRND", "p_nCRND")]
        private int IsEncryptionNeededInner
        {
            get
            {
                CheckLoad();
                return m_bIsEncryptionNeededInner;
            }
            set
            {
                m_bIsEncryptionNeededInner = value;
                // Unlike the plain subscription, this raises the change for the inner property
                // itself.
                RaisePropertyChanged(() => IsEncryptionNeededInner);
            }
        }

        /// <summary>
        /// Ссылка на объект Клиент
        /// </summary>
        public INatural Client
        {
            get
            {
                // Assigning null clears only the cached object; ClientID keeps its value, so the
                // next read reloads from it.
                if (m_Client == null)
                    m_Client = RBusinessObjectFactory.Current.GetObject<INatural>(this.ClientID);

                return m_Client;
            }
            set
            {
                m_Client = value;
                if (value != null)
                    m_nClientID = value.ID;
                RaisePropertyChanged(() => this.Client);
            }
        }

        /// <summary>
        /// ссылка на объект "Typical Notify Package"
        /// </summary>
        public RPackageNotificationEvent NotifyPackage
        {
            get
            {                
                if (objNotifyPackage == null)
                {
                    if (NotifyPackageID != null)
                        objNotifyPackage = RBusinessObjectFactory.Current.GetObject(NotifyPackageID.Value, 988L) as RPackageNotificationEvent;
                }

                return objNotifyPackage;
            }
            set
            {
                objNotifyPackage = value;

                if (objNotifyPackage != null)
                {
                    // The package ID field is set directly so the assigned package stays cached,
                    // and both change notifications are raised.
                    nNotifyPackageID = objNotifyPackage.ID;
                    NotifyPropertyChanged(() => NotifyPackageID);
                    NotifyPropertyChanged(() => NotifyPackage);
                }
                else
                    NotifyPackageID = null;

            }
        }
        #endregion

        #region override IObject methods

        public override bool NeedToSave
        {
            get
            {
                // Always true, so this object is saved on every save pass whether or not it
                // changed.
                return true;
            }
        }

        #endregion
            
        #region private methods

        private QUARATOR.Core.IErrorCollection ValidateAfterSave(QUARATOR.Common.IRSaveProvider provider)
        {
            // Starts from the base pre-save validation result and appends the service's findings
            // to it.
            IErrorCollection ec = base.VirtValidateBeforeSaving(provider);

            RClientPackageNotificationSubscriptionAfterSaveValidateService service = new RClientPackageNotificationSubscriptionAfterSaveValidateService(this);
            try
            {
                service.Execute();
            }
            catch (RGeneralException exc)
            {
                // Errors carried by RGeneralException are merged one by one.
                ec.AddRange(exc.ErrorCollection);
            }
            catch (Exception exc)
            {
                // Any other exception becomes a single error holding only its message, so this
                // method does not rethrow.
                ec.Add(new RGeneralException(exc.Message));
            }
            
            return ec;
        }
         
        #endregion

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // The base save runs first, so validation checks the state that was just written.
            base.VirtSave(pConnection);
            IErrorCollection ecl = ValidateAfterSave(pConnection);

            if (ecl.Count() > 0)
            {
                // For example, a collection holding only warnings is handed to the provider and
                // the save continues; a single error throws after the save procedure has already
                // run.
                if (ecl.ContainsOnlyWarnings)
                    pConnection.ErrorCollection.AddRange(ecl);
                else
                    throw new RGeneralException(ecl);
            }
        }
    }    
}

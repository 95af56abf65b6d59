/*
 * Represents one notification record: its template, client, channel, related bank operation and
 * document, address, subject and a separately stored text body. The class attributes bind it to
 * stored procedures, loading through RNOTIFY.Notify_GetCRS with the ID as input and saving through
 * RNOTIFY.Notify_Save with the ID as an input-output parameter. Each mapped getter calls CheckLoad
 * before returning its backing field. Related objects are cached beside their IDs: setting an ID
 * clears the cache, and setting an object copies its ID back. Create fills in a new record from an
 * operation and document, and VirtSave saves the content before the notification row so the
 * content's ID goes into that row.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.Client;
using QUARATOR.Business.BankOperation;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.ProviderServices.Notification
{
    /// <summary>
    /// Обект-тодорхойлолт - <b>Notification</b>
    /// Обект-тодорхойлолттой ажиллах бизнес логик - <b>Notification</b>
    /// </summary>
    [RSavedClassProperty("i20scde", "p_nSCDE", "ApplicationStateID")]
    [RSavedProcedure("RNOTIFY.Notify_Save", CallLoad = false)]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.INTEGER, SavedDirection = System.Data.ParameterDirection.Input)]
    [RLoadProcedure("RNOTIFY.Notify_GetCRS", AutoAddErrorParam = false)]
    [RSavedClassProperty("i20comm", "p_sCOMM", "Name")]
    [RDeleteProcedure("RNOTIFY.Dummy")]
    [RSavedClassProperty("p_nNFID", "p_nNFID", "ID", LoadOraType = DbParameterType.INTEGER, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.INTEGER, SavedDirection = System.Data.ParameterDirection.InputOutput)]
    public class RNotification : RBusinessObject
    {
        #region Хувьсагчид

        #region typical

        /// <summary>
        /// Темплэйт мэдэгдлийн дугаар
        /// </summary>
        private decimal? nTypicalNotificationID;

        /// <summary>
        /// Built lazily by TypicalNotification from nTypicalNotificationID and kept until the ID
        /// setter clears it, so the next read rebuilds it from the new ID.
        /// </summary>
        private RTypicalNotification objTypicalNotification;

        #endregion

        #region previous

        /// <summary>
        /// Өмнөх мэдэгдлийн дугаар
        /// </summary>
        private decimal? nPreviousNotificationID;

        #endregion

        #region Client

        /// <summary>
        /// Үйлчлүүлэгчийн дугаар
        /// </summary>
        private decimal? nClientID;

        /// <summary>
        /// Resolved lazily through the business object factory from nClientID; the ClientID setter
        /// resets it to null so a stale client is never returned after the ID changes.
        /// </summary>
        private INatural objClient;

        /// <summary>
        /// Not nullable, so 0 stands for no object type in both the ObjectType getter and setter.
        /// </summary>
        private decimal nObjectTypeID;

        /// <summary>
        /// Объектын дугаар
        /// </summary>
        private decimal? nObjectID;

        /// <summary>
        /// Суваг дугаар
        /// </summary>
        private decimal nChannelID;

        /// <summary>
        /// Үүсгэсэн он, сар, өдөр
        /// </summary>
        private DateTime? dtCreate;

        /// <summary>
        /// Түлхүүрийн үг
        /// </summary>
        private string sEncryptionKey;

        /// <summary>
        /// Архивын дугаар
        /// </summary>
        private decimal nArhiveID;

        /// <summary>
        /// Төлөв дугаар
        /// </summary>
        private decimal? nNeedArhiveFlagID;

        /// <summary>
        /// Заголовк
        /// </summary>
        private string sSubject;

        /// <summary>
        /// Зурвасны дугаар
        /// </summary>
        private decimal? nOperationDocumentID;

        /// <summary>
        /// Зурвасны баталгаажсан дугаар
        /// </summary>
        private decimal? nOperationID;

        /// <summary>
        /// Амжилттай хэрэгжсэн ажиллагааны дугаар
        /// </summary>
        private decimal? nProcessingOperationID;

        /// <summary>
        /// Шат дугаар
        /// </summary>
        private decimal? nPhaseID;

        /// <summary>
        /// Амжилттай дамжуулсан ажиллагаа дугаар
        /// </summary>
        private decimal? nIsGoodToScheduleOperationFlagId;

        /// <summary>
        /// Хаяг
        /// </summary>
        private string sAddress;

        ///<summary>
        ///Dispatch-н дугаар
        /// </summary>
        private decimal? nSendingPackageId;

        ///<summary>
        ///Dispatch-н төрөл дугаар
        /// </summary>
        private decimal? nSendingPackageTypeId;

        ///<summary>
        ///Гаднах системтэй холбоос
        /// </summary>
        private string sExternalID;

        ///<summary>
        ///Агуулгын дугаар
        /// </summary>
        private decimal? nContentID;
        /// <summary>
        /// Cached text body; when non-null, VirtSave saves it first and copies its resulting ID
        /// into nContentID before the notification itself is written.
        /// </summary>
        private RLargeStringObject objContent;

        #endregion

        #endregion Хувьсагчид

        #region Constructor

        /// <summary>
        /// Passes false to the base constructor and then applies the default type ID.
        /// </summary>
        public RNotification()
            : base(false)
        {
            Initialization();
        }

        private void Initialization()
        {
            // Only fills the type when it is still 0, so a type set during base construction is
            // kept.
            if (TypeID == 0)
            {
                // Default type ID applied to every notification that starts with none.
                TypeID = 659;
            }
        }

        #endregion

        #region Create

        /// <summary>
        /// Шинэ мэдэгдлийг гүйлгээ болон баримттай холбож үүсгэнэ
        /// </summary>
        /// <param name="p_objBankOperation">Гүйлгээ</param>
        /// <param name="p_objOperationDocument">Гүйлгээний баримт</param>
        public void Create(IBankOperation p_objBankOperation, IOperationDocument p_objOperationDocument)
        {
            // Flags the object as new; the class attributes pass New to the save procedure as the
            // integer input p_bNew.
            New = true;
            // The current time is only a fallback; it is replaced by the operation date when a
            // bank operation is given.
            CreateDate = DateTime.Now;
            ApplicationStateID = 0;
            // Either argument may be null. For example Create(null, doc) sets only
            // OperationDocumentID besides New, CreateDate = now and ApplicationStateID = 0,
            // leaving OperationID and PhaseID untouched.
            if (p_objBankOperation != null)
            {
                OperationID = p_objBankOperation.ID;
                CreateDate = p_objBankOperation.OperDate;
                // The phase is the operation's current phase number at the moment Create is
                // called.
                PhaseID = p_objBankOperation.CurrentPhaseNumber;
            }

            if (p_objOperationDocument != null)
            {
                OperationDocumentID = p_objOperationDocument.ID;
            }
        }

        #endregion

        #region VirtSave

        /// <summary>
        /// Saves the content object and then the notification row through the same provider.
        /// Warnings from either save are collected instead of stopping the work, so a warning on
        /// the content still lets the row be saved. Any error that is not warnings-only is rethrown
        /// at once and stops the rest.
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Collects warnings from both saves so they can be reported together at the end.
            RErrorCollection objErrorCollection = new RErrorCollection();

            if (objContent != null)
            {
                try
                {
                    // The content must be saved before the row, because the row's p_nCPTR
                    // parameter is read from ContentID during base.VirtSave.
                    objContent.Save(pConnection);
                    // Written to the backing field, so the ContentID getter used by the row save
                    // returns the freshly saved content ID.
                    nContentID = objContent.ID;
                }
                catch (RGeneralException ex)
                {
                    // With only warnings the content counts as saved, so its ID is still recorded
                    // and the warnings are kept for later.
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                    {
                        nContentID = objContent.ID;
                        objErrorCollection.AddRange(ex.ErrorCollection);
                    }
                    else
                    {
                        // A real error aborts before the notification row is written.
                        throw ex;
                    }
                }
            }

            // When the base reports nothing to save, only the content step above runs.
            if (NeedToSave)
            {
                try
                {
                    // Runs the attribute-driven save through RNOTIFY.Notify_Save; warnings from it
                    // are handled the same way as those from the content.
                    base.VirtSave(pConnection);
                }
                catch (RGeneralException ex)
                {
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                    {
                        objErrorCollection.AddRange(ex.ErrorCollection);
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }

            // Example: one content warning plus two row warnings yield a single RGeneralException
            // with three entries, thrown only after both saves have completed.
            if (objErrorCollection.Count > 0)
            {
                throw new RGeneralException(objErrorCollection);
            }
        }
        #endregion

        #region Мэдэгдлийн төрөл

        #region TypicalNotificationID

        /// <summary>
        /// Мэдэгдлийн төрөл
        /// </summary>
        [RSavedProperty("i20nftp", "p_nNFTP")]
        private decimal? TypicalNotificationID
        {
            get
            {
                // As in every mapped getter here, CheckLoad runs before the field is read.
                CheckLoad();
                return nTypicalNotificationID;
            }
            set
            {
                nTypicalNotificationID = value;
                // Dropping the cached template makes the next TypicalNotification read rebuild it
                // from the new ID.
                objTypicalNotification = null;
                NotifyPropertyChanged("TypicalNotification");
            }
        }
        #endregion

        #region TypicalNotification

        public RTypicalNotification TypicalNotification
        {
            get
            {
                if (objTypicalNotification == null)
                {
                    // A null, zero or negative ID skips the lookup, and the getter returns null.
                    if (TypicalNotificationID != null && TypicalNotificationID > 0)
                    {
                        // Built from the event found by ID in the shared notification event
                        // collection, together with this notification's current Channel. The
                        // result is cached and a later Channel change does not clear it, so the
                        // channel at first read is the one used.
                        objTypicalNotification = new RTypicalNotification(RNotificationCollectionPull.NotificationEvents.FindByID((decimal)TypicalNotificationID), this.Channel);
                    }
                }
                return objTypicalNotification;
            }
            set
            {
                // Reference comparison: assigning the same instance again changes nothing and
                // raises no notification.
                if (objTypicalNotification != value)
                {
                    objTypicalNotification = value;

                    if (objTypicalNotification != null)
                    {
                        // The stored ID is the event ID from the template's Form, not an ID of the
                        // template object itself.
                        nTypicalNotificationID = objTypicalNotification.Form.NotifyEventID;
                        // Keeps Content in step with the template's channel. With channel ID 5 or
                        // 1 and no content, a new empty content object is created. With any other
                        // channel and existing content, the content is dropped and ContentID
                        // becomes null. If the template has no channel, Content is left alone.
                        if (objTypicalNotification.Channel != null && Content == null)
                        {
                            if (objTypicalNotification.Channel.ID == 5 ||
                                objTypicalNotification.Channel.ID == 1)
                            {
                                // Assigning through the Content setter also copies the new
                                // object's ID into ContentID.
                                Content = new RLargeStringObject();
                                Content.New = true;
                            }
                        }
                        else
                        {
                            if (objTypicalNotification.Channel != null && Content != null)
                            {
                                if (objTypicalNotification.Channel.ID != 5 &&
                                    objTypicalNotification.Channel.ID != 1)
                                {
                                    Content = null;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Only the template ID is cleared; Content keeps whatever it held.
                        nTypicalNotificationID = null;
                    }
                    NotifyPropertyChanged("TypicalNotification");
                }
            }
        }

        #endregion

        #endregion

        #region Өмнөх мэдэгдлийн дугаар

        #region PreviousNotificationID

        /// <summary>
        /// Өмнөх мэдэгдлийн дугаар
        /// </summary>
        [RSavedProperty("i20prid", "p_nPRID")]
        private decimal? PreviousNotificationID
        {
            get
            {
                CheckLoad();
                return nPreviousNotificationID;
            }
            set
            {
                // Plain store with no change notification; the value only travels through the
                // i20prid/p_nPRID mapping.
                nPreviousNotificationID = value;
            }
        }

        #endregion

        #endregion

        #region Үйлчлүүлэгч

        #region ClientID

        /// <summary>
        /// Үйлчлүүлэгчийн дугаар
        /// </summary>
        [RSavedProperty("i20clid", "p_nCLID")]
        private decimal? ClientID
        {
            get
            {
                CheckLoad();
                return nClientID;
            }
            set
            {
                nClientID = value;
                objClient = null;
                // Raises Client rather than ClientID because the public Client property is what
                // changes for listeners.
                NotifyPropertyChanged("Client");
            }
        }
        #endregion

        #region Client

        public Business.Client.INatural Client
        {
            get
            {
                if (objClient == null)
                {
                    if (ClientID != null && ClientID > 0)
                    {
                        // Looked up by ID and typed as INatural, then cached in objClient until
                        // the ID or object is replaced.
                        objClient = RBusinessObjectFactory.Current.GetObject<INatural>((decimal)ClientID);
                    }
                }
                return objClient;
            }
            set
            {
                if (objClient != value)
                {
                    objClient = value;
                    if (objClient != null)
                    {
                        // Copies the ID straight into the field, so CheckLoad is not triggered and
                        // objClient is not reset.
                        nClientID = objClient.ID;
                    }
                    else
                    {
                        nClientID = null;
                    }
                    NotifyPropertyChanged("Client");
                }
            }
        }

        #endregion

        #endregion

        #region Объект

        #region ObjectTypeID

        /// <summary>
        /// Объектийн төрөл
        /// </summary>
        [RSavedProperty("i20dctp", "p_nDCTP")]
        private decimal ObjectTypeID
        {
            get
            {
                CheckLoad();
                return nObjectTypeID;
            }
            set
            {
                nObjectTypeID = value;
                NotifyPropertyChanged("ObjectType");
            }
        }

        #endregion

        #region ObjectType
        /// <summary>
        /// <b>ObjectType</b> чиг боломж. 
        /// </summary>
        public RStandardCollectionItem ObjectType
        {
            get
            {
                // A positive ID is converted with Convert.ToInt32, which rounds a fractional
                // decimal and throws OverflowException beyond the int range, and is then looked up
                // in the ApplicationState standard collection on every read.
                if (ObjectTypeID > 0)
                {
                    return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ApplicationState).FindByID(Convert.ToInt32(ObjectTypeID));
                }
                
                return null;
            }
            set
            {
                if (value != null)
                {
                    // value.ID is cast to decimal to fit the stored field; the setter of
                    // ObjectTypeID raises the change event.
                    ObjectTypeID = (decimal)value.ID;
                }
                else
                {
                    // Null maps to 0, which the getter then reports as null.
                    ObjectTypeID = 0;
                }
                NotifyPropertyChanged("ObjectType");
            }
        }

        #endregion

        #region ObjectID

        /// <summary>
        /// Объектийн дугаар
        /// </summary>
        [RSavedProperty("i20dcid", "p_nDCID")]
        public decimal? ObjectID
        {
            get
            {
                CheckLoad();
                // Public and uncached: callers get the raw ID after CheckLoad.
                return nObjectID;
            }
            set
            {
                nObjectID = value;
                NotifyPropertyChanged("ObjectID");
            }
        }
        #endregion

        #endregion

        #region Суваг

        #region ChannelID

        /// <summary>
        /// Суваг дугаар
        /// </summary>
        [RSavedProperty("i20canl", "p_nCANL")]
        private decimal ChannelID
        {
            get
            {
                CheckLoad();
                return nChannelID;
            }
            set
            {
                nChannelID = value;
                NotifyPropertyChanged("Channel");
            }
        }
        #endregion

        #region Channel

        public IStandardCollectionItem Channel
        {
            get
            {
                // Not cached: each read looks up the ID in the NotificationSendingChannelTypes
                // collection, so a ChannelID change shows up immediately here.
                if (ChannelID > 0)
                {
                    return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.NotificationSendingChannelTypes).FindByID(Convert.ToInt32(ChannelID));
                }

                return null;
            }
            set
            {
                if (value != null)
                {
                    // Only the ID is kept; the item itself is fetched again on the next read.
                    ChannelID = (decimal)value.ID;
                }
                else
                {
                    // Null stores 0, which the getter treats as no channel.
                    ChannelID = 0;
                }
                NotifyPropertyChanged("Channel");
            }
        }
        #endregion

        #endregion

        #region Үүсгэсэн огноо

        #region CreateDate

        /// <summary>
        /// Үүсгэсэн он, сар, өдөр 
        /// </summary>
        [RSavedProperty("i20opdt", "p_dtOPDT")]
        public DateTime? CreateDate
        {
            get
            {
                CheckLoad();
                // For records made by Create with an operation this holds the operation date
                // rather than the time of creation.
                return dtCreate;
            }
            set
            {
                dtCreate = value;
                NotifyPropertyChanged("CreateDate");
            }
        }

        #endregion

        #endregion

        #region Түлхүүрийн үг

        #region EncryptionKey

        /// <summary>
        /// Түлхүүрийн үг
        /// </summary>
        [RSavedProperty("i20pkey", "p_sPKEY")]
        private string EncryptionKey
        {
            get
            {
                CheckLoad();
                if (sEncryptionKey == null)
                {
                    sEncryptionKey = string.Empty;
                }

                return sEncryptionKey;
            }
            set
            {
                // Null may be stored here; the getter turns it into an empty string on its next
                // read.
                sEncryptionKey = value;
            }
        }
        #endregion

        #endregion

        #region Архивын дугаар

        #region ArhiveID

        /// <summary>
        /// Архивын дугаар
        /// </summary>
        [RSavedProperty("i20_arh", "p_nARH", SavedDirection = System.Data.ParameterDirection.InputOutput, SavedOraType = DbParameterType.INTEGER)]
        private decimal ArhiveID
        {
            // Saved as an integer input-output parameter, so the save procedure can write a value
            // back into this property.
            get
            {
                CheckLoad();
                return nArhiveID;
            }
            set
            {
                nArhiveID = value;
            }
        }

        #endregion

        #region NeedArhiveFlagID

        /// <summary>
        /// Архивлах эсэх төлөвийн дугаар
        /// </summary>
        [RSavedProperty("i20arch", "p_nARCH")]
        private decimal? NeedArhiveFlagID
        {
            get
            {
                CheckLoad();
                // Mapped to i20arch/p_nARCH with no public accessor and no change notification.
                return nNeedArhiveFlagID;
            }
            set
            {
                nNeedArhiveFlagID = value;
            }
        }

        #endregion

        #endregion

        #region Заголовк

        /// <summary>
        /// Мэдэгдлийн зурвасны заголовк
        /// </summary>
        [RSavedProperty("i20rarm", "p_sRARM")]
        public string Subject
        {
            get
            {
                CheckLoad();
                // Null is replaced with an empty string and stored, so later reads and the save
                // both see an empty string rather than null.
                if (sSubject == null)
                {
                    sSubject = string.Empty;
                }
                return sSubject;
            }
            set
            {
                sSubject = value;
                NotifyPropertyChanged("Subject");
            }
        }
        #endregion

        #region Зурвас локаль

        #region OperationDocumentID
        /// <summary>
        /// Зурвасны дугаар
        /// </summary>
        [RSavedProperty("i20seid", "p_nSEID")]
        private decimal? OperationDocumentID
        {
            get
            {
                CheckLoad();
                return nOperationDocumentID;
            }
            set
            {
                // Set by Create from the operation document's ID; no public accessor reads it.
                nOperationDocumentID = value;
            }
        }
        #endregion

        #region OperationID

        /// <summary>
        /// Гүйлгээний дугаар
        /// </summary>
        [RSavedProperty("i20opid", "p_nOPID")]
        private decimal? OperationID
        {
            get
            {
                CheckLoad();
                return nOperationID;
            }
            set
            {
                // Set by Create from the bank operation's ID, alongside CreateDate and PhaseID.
                nOperationID = value;
            }
        }
        #endregion

        #region ProcessingOperationID

        [RSavedProperty("i20goid", "p_nGOID")]
        private decimal? ProcessingOperationID
        {
            get
            {
                CheckLoad();
                return nProcessingOperationID;
            }
            set
            {
                nProcessingOperationID = value;
            }
        }

        #endregion

        #region PhaseID

        /// <summary>
        /// Зурвасны үеийн дугаар
        /// </summary>
        [RSavedProperty("i20phid", "p_nPHID")]
        private decimal? PhaseID
        {
            get
            {
                CheckLoad();
                return nPhaseID;
            }
            set
            {
                nPhaseID = value;
            }
        }
        #endregion

        #region IsGoodToScheduleOperationFlagId

        /// <summary>
        /// Төлөвийн дугаар
        /// </summary>
        [RSavedProperty("i20rflg", "p_nRFLG")]
        private decimal? IsGoodToScheduleOperationFlagId
        {
            get
            {
                CheckLoad();
                return nIsGoodToScheduleOperationFlagId;
            }
            set
            {
                // Plain store with no notification; the value only travels through the
                // i20rflg/p_nRFLG mapping.
                nIsGoodToScheduleOperationFlagId = value;
            }
        }

        #endregion

        #endregion

        #region Хаяг

        #region Address

        /// <summary>
        /// Хаяг
        /// </summary>
        [RSavedProperty("i20addr", "p_sADDR")]
        public string Address
        {
            get
            {
                CheckLoad();
                // Same null-to-empty rule as Subject, so listeners and the save never receive a
                // null address.
                if (sAddress == null)
                {
                    sAddress = string.Empty;
                }
                return sAddress;
            }
            set
            {
                sAddress = value;
                NotifyPropertyChanged("Address");
            }
        }
        #endregion

        #endregion

        #region SendingPackage

        /// <summary>
        /// Dispatch-н дугаар
        /// </summary>
        [RSavedProperty("i20frid", "p_nFRID")]
        public decimal? SendingPackageId
        {
            get
            {
                CheckLoad();
                return nSendingPackageId;
            }
            // Private setter: code outside the class can only read this ID.
            private set
            {
                nSendingPackageId = value;
                NotifyPropertyChanged("SendingPackageId");
            }
        }

        /// <summary>
        /// Dispatch-н төрөл дугаар
        /// </summary>
        [RSavedProperty("i20soid", "p_nSOID")]
        private decimal? SendingPackageTypeId
        {
            get
            {
                CheckLoad();
                return nSendingPackageTypeId;
            }
            set
            {
                nSendingPackageTypeId = value;
                // Raises SendingPackageType, the public view built from this ID.
                NotifyPropertyChanged("SendingPackageType");
            }
        }

        public RStandardCollectionItem SendingPackageType
        {
            get
            {
                // Only HasValue is checked, so an ID of 0 is still looked up, unlike the
                // greater-than-zero checks used by Channel and ObjectType.
                if (SendingPackageTypeId.HasValue)
                {
                    // Looked up in the WorkflowSendingPackageType collection on every read rather
                    // than cached.
                    return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.WorkflowSendingPackageType).FindByID(Convert.ToInt32(SendingPackageTypeId));
                }

                return null;
            }
            private set
            {
                if (value != null)
                {
                    SendingPackageTypeId = (decimal)value.ID;
                }
                else
                {
                    // Null clears the ID to null, not to 0, so the getter then returns null
                    // without a lookup.
                    SendingPackageTypeId = null;
                }
                NotifyPropertyChanged("SendingPackageType");
            }
        }
        #endregion

        #region ExternalID

        /// <summary>
        /// Гаднах системтэй холбоос
        /// </summary>
        [RSavedProperty("i20exid", "p_sEXID")]
        public string ExternalID
        {
            get
            {
                CheckLoad();
                // Null becomes an empty string and is stored, like Subject and Address.
                if (sExternalID == null)
                {
                    sExternalID = string.Empty;
                }
                return sExternalID;
            }
            private set
            {
                // Private setter: the value can be read from outside but not assigned there.
                sExternalID = value;
                NotifyPropertyChanged("ExternalID");
            }
        }

        #endregion

        #region Агуулга

        /// <summary>
        /// Агуулгын дугаар
        /// </summary>
        [RSavedProperty("i20cptr", "p_nCPTR")]
        private decimal? ContentID
        {
            get
            {
                CheckLoad();
                return nContentID;
            }
            set
            {
                nContentID = value;
                // Raises Content rather than ContentID, since the object view is what listeners
                // see.
                NotifyPropertyChanged("Content");
            }
        }

        /// <summary>
        /// Агуулга
        /// </summary>
        public RLargeStringObject Content
        {
            get
            {
                if (objContent == null)
                {
                    // Nothing is fetched for a null or non-positive ID, so a new unsaved record
                    // returns null until content is assigned.
                    if (ContentID != null)
                    {
                        if (ContentID > 0)
                        {
                            // Fetched by ID and type, then cast with as, so a factory result of
                            // another type leaves the cache null and the lookup repeats on the
                            // next read.
                            objContent = RBusinessObjectFactory.Current.GetObject(ContentID, typeof(RLargeStringObject)) as RLargeStringObject;
                        }
                    }
                }
                return objContent;
            }
            set
            {
                // Reference comparison, as in the other object setters: assigning the same
                // instance again is ignored.
                if (objContent != value)
                {
                    objContent = value;
                    if (objContent != null)
                    {
                        // Copies the object's current ID; for new content this is updated again
                        // when VirtSave saves the content and rewrites nContentID.
                        ContentID = objContent.ID;
                    }
                    else
                    {
                        // Clearing the object also clears the saved p_nCPTR value, which detaches
                        // the content from this notification.
                        ContentID = null;
                    }
                    NotifyPropertyChanged("Content");
                }
            }

        }

        #endregion
    }
}

/*
 * Holds one client notification subscription as a business object that the framework saves and
 * deletes through the stored procedures and parameter maps in its attributes. Persisted properties
 * call CheckLoad before returning their backing field. Everything else is resolved lazily and
 * cached: the subscriber, the client, the additional-attributes XML and the special-attributes
 * structure. During save, the special attributes are written into the XML string, the subscriber
 * is saved if it was loaded, the base save runs, and a change-event service runs when New and
 * Changed are both false afterwards. Two collection classes read subscriptions filtered by client,
 * subscriber ID and subscriber type.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.AdditionalInfo;

using QUARATOR.Business.Address;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Payment;
using QUARATOR.Core.GeneratorAttributes;
using QUARATOR.BankTopology;

using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core.Common;
using QUARATOR.ExternalSystem;



using QUARATOR.BusinessFactory;
using QUARATOR.Money;
using QUARATOR.Protocol.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.ProviderServices.Notification.Service;
using System.Data;

namespace QUARATOR.Business.ProviderServices.Notification
{
    /// <summary>
    /// The ID is mapped as an InputOutput parameter, so the save procedure can hand back the object
    /// ID.
    /// </summary>
    [RSavedProcedure("RNOTIFY.NotifySubscription_Save", CallLoad = false, AutoAddErrorParam = false)]
    [RDeleteProcedure("RNOTIFY.NotifySubscription_Delete", AutoAddErrorParam = false)]
    [RContextParameter(RContextParameter.PHID, "p_nPHID", "p_nPHID")]
    [RContextParameter(RContextParameter.OPID, "p_nOPID", "p_nOPID")]
    [RContextParameter(RContextParameter.SEID, "p_nSEID", "p_nSEID")]
    
    [RSavedClassProperty("i19obid", "p_nOBID", "ID", SavedDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Decimal)]
    [RSavedClassProperty("i19obtp", "p_nOBTP", "TypeID", DeleteName = "")]
    [RSavedClassProperty("i19msst", "p_nMSST", "ApplicationStateID")]
    [RSavedClassProperty("", "p_nNew", "New", SavedDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Decimal)]
    public class RClientNotificationSubscription : RBusinessObject, IClientNotificationSubscription
    {
       #region private fields

        /// <summary>
        /// Raw XML text persisted as I19axml; XmlDoc parses this string the first time it is read.
        /// </summary>
        private string objAdditionAttributes;
        /// <summary>
        /// Parsed form of objAdditionAttributes, cached after the first read of XmlDoc.
        /// </summary>
        private XmlDocument objXmlDoc;
        /// <summary>
        /// Package ID cached from the XML once it parses as a decimal; while it stays null, the
        /// getter reparses on each read.
        /// </summary>
        private Nullable<decimal> nPackageID;

        private decimal nArh;

        /// <summary>
        /// Together with nSubscriberTypeID, this is the key the factory uses to load Subscriber.
        /// </summary>
        private decimal nSubscriberID = 0;
        private long nSubscriberTypeID = 0;
        private IObjectWithContactInfo objSubscriber;

        /// <summary>
        /// Only nonnegative values are kept, because the FormID setter applies Math.Abs; for TypeID
        /// 947 the value also serves as the unsubscribed channel.
        /// </summary>
        private decimal m_nFormID;

        private Int16 m_nChannelMask;

        private decimal m_nClientID = 0;

        /// <summary>
        /// 1 means encryption is needed; IsEncryptionNeeded reads any other stored value as false.
        /// </summary>
        private int m_bIsEncryptionNeededInner = 0;

        // lazy init private fields
        private INatural m_Client = null;
        /// <summary>
        /// Built on first read of SpecialAttributes from the form's structure ID, then reused until
        /// it is replaced.
        /// </summary>
        private RStructureBaseObject objSpecialAttributes;

        /// <summary>
        /// These paths are relative to the document node, so they only match when the root element
        /// is AdditionParameters.
        /// </summary>
        private string sPackageIDXpath = "AdditionParameters/StandardParameters/PackageID";
        private string sSpecialAttributesNodePath = "AdditionParameters/SpecialAttributes";

        #endregion

        public RClientNotificationSubscription() { }

        public RClientNotificationSubscription(bool p_bIsNew) : base(p_bIsNew) { }

        /// <summary>
        /// Exposes the same lazily built SpecialAttributes object through the interface type.
        /// </summary>
        public IStructureBaseObject ISpecialAttributes
        {
            get
            {
                return this.SpecialAttributes;
            }
        }

        /// <summary>
        /// Checks the cached fields rather than the properties, so a subscriber or
        /// special-attributes object that was never loaded is not created just to answer this.
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                if (base.NeedToSave)
                    return true;
                if (objSpecialAttributes != null && objSpecialAttributes.NeedToSave)
                    return true;
                if (objSubscriber != null && objSubscriber.NeedToSave)
                    return true;
                return false;
            }
        }

        #region parameters

        [RSavedProperty("I19axml", "p_objXML")]
        private string AdditionAttributes
        {
            get
            {
                // Loads the persisted state first, so a fresh object returns the stored XML rather
                // than null.
                CheckLoad();

                return objAdditionAttributes;
            }
            set
            {
                objAdditionAttributes = value;
                // XmlDoc is notified as well, because it is derived from this string.
                NotifyPropertyChanged(() => AdditionAttributes);
                NotifyPropertyChanged(() => XmlDoc);
            }
        }

        private XmlDocument XmlDoc
        {
            get
            {
                // An empty or null AdditionAttributes leaves an empty document, which callers such
                // as the PackageID setter can then fill.
                if (objXmlDoc == null)
                {
                    objXmlDoc = new XmlDocument();
                    // With no resolver, LoadXml does not fetch external DTDs or entities.
                    objXmlDoc.XmlResolver = null;
                    if (!string.IsNullOrEmpty(AdditionAttributes))
                    {
                        objXmlDoc.LoadXml(AdditionAttributes);
                    }
                }
                return objXmlDoc;
            }
            set
            {
                objXmlDoc = value;
                // Writes the backing field directly instead of the AdditionAttributes setter, then
                // raises the same two notifications itself.
                objAdditionAttributes = objXmlDoc.OuterXml;
                NotifyPropertyChanged(() => AdditionAttributes);
                NotifyPropertyChanged(() => XmlDoc);
            }
        }

        public decimal? PackageID
        {
            get
            {
                if(!nPackageID.HasValue)
                {
                    // A missing node or non-numeric text fails TryParse, so the property returns
                    // null and tries again on the next read.
                    string sPackageID = RObject.GetParamValueXML(XmlDoc, sPackageIDXpath);
                    // This local shadows the field, so the assignment below goes through
                    // this.nPackageID.
                    decimal nPackageID;
                    if (decimal.TryParse(sPackageID, out nPackageID))
                        this.nPackageID = nPackageID;
                }
                return nPackageID; 
            }
            set
            {
                // The helper takes a list of values; here it holds exactly one entry for the
                // PackageID node.
                List<string> lParamTag = new List<string>();
                nPackageID = value;
                // Null is written as an empty string; a later reparse fails TryParse and returns
                // null again.
                lParamTag.Add(!nPackageID.HasValue ? String.Empty : nPackageID.ToString());
                // The result is assigned back through the XmlDoc setter, so AdditionAttributes is
                // refreshed from the new XML.
                XmlDoc = RObject.SetParamValuesXML(XmlDoc, sPackageIDXpath, lParamTag);
                NotifyPropertyChanged(() => PackageID);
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
                // No change notification is raised for the archive ID.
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
                // Dropping the cached subscriber makes the next Subscriber read load the object
                // for the new ID and type pair.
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
                    // A loaded object that does not implement IObjectWithContactInfo becomes null
                    // through "as", so the load is attempted again on the next read.
                    objSubscriber = RBusinessObjectFactory.Current.GetObject(SubscriberID, SubscriberTypeID) as IObjectWithContactInfo;
                }

                return objSubscriber;
            }
            set
            {
                // The fields are set directly so that the object just assigned stays cached; the
                // property setters would clear it.
                if (value != null)
                {
                    objSubscriber = value;
                    // The cast throws InvalidCastException when the value does not also implement
                    // IBDObjectReference.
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
        private decimal FormID
        {
            get
            {
                CheckLoad();
                return m_nFormID;
            }
            set
            {
                // For example, an assigned value of -12 is stored as 12.
                m_nFormID = Math.Abs(value);
            }
        }

        /// <summary>
        /// Маска оповещения
        /// </summary>
        [RSavedProperty("I19CANL", "p_nCANL")]
        private Int16 ChannelMask
        {
            get
            {
                // The mask is stored as a 16-bit integer and exposed as flags through Channels.
                CheckLoad();
                return m_nChannelMask;
            }
            set
            {
                m_nChannelMask = value;
            }
        }

        [RSavedProperty("I19CLID", "p_nCLID")]
        private decimal ClientID
        {
            get
            {
                // Client resolves the INatural object from this ID on demand.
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
                // The notification is raised for the public bool view, not for this inner
                // property.
                RaisePropertyChanged(() => this.IsEncryptionNeeded);
            }
        }

        public bool IsEncryptionNeeded
        {
            // The getter maps 1 to true; the setter writes true as 1 and false as 0.
            get { return IsEncryptionNeededInner == 1; }
            set { IsEncryptionNeededInner = value ? 1 : 0; }
        }

        /// <summary>
        /// Ссылка на объект Клиент
        /// </summary>
        public INatural Client
        {
            get
            {
                // Only a null cache triggers a load; assigning null later keeps m_nClientID, so
                // the next read reloads the client by the old ID.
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
        /// Form
        /// </summary>
        public ITypicalNotificationForm Form
        {
            get
            {
                // The value is not cached; each read searches the shared NotificationEvents
                // collection, so an unknown FormID yields null.
                return RNotificationCollectionPull.NotificationEvents.FindByID(FormID);
            }
            set
            {
                if (value != null)
                {
                    FormID = value.NotifyEventID;
                }
                else
                {
                    // Clearing the form stores 0 as the form ID.
                    FormID = 0;
                }
                NotifyPropertyChanged(() => Form);                
            }
        }

        /// <summary>
        /// Каналы оповещения
        /// </summary>
        public NotificationChannelsMask Channels
        {
            get
            {
                // Plain cast of the stored mask; bits that no flag names are kept as they are.
                return (NotificationChannelsMask)ChannelMask;
            }
            set
            {
                this.ChannelMask = (Int16)value;
                RaisePropertyChanged(() => Channels);
            }
        }

        /// <summary>
        /// Каналы, с которых отписался клиент
        /// </summary>
        public NotificationChannels UnsubscribedChannel
        {
            get
            {
                // Only type 947 reuses FormID as a channel value; for example, FormID 4 reads as
                // (NotificationChannels)4, while any other type reads 0.
                return (NotificationChannels)(this.TypeID == 947L ? this.FormID : 0);
            }
            set
            {
                // For other types the assignment is ignored and no notification is raised.
                if(this.TypeID == 947L)
                {
                    this.FormID = (int)value;
                    this.RaisePropertyChanged(() => UnsubscribedChannel);
                }
            }
        }

        /// <summary>
        /// "Дополнительные атрибуты оповещения"
        /// </summary>
        public RStructureBaseObject SpecialAttributes
        {
            get
            {
                if (objSpecialAttributes == null)
                {
                    // This reads Form, so a form ID missing from the shared collection leaves the
                    // getter returning null.
                    if (Form != null && Form.SpecialAttributesStructID != null)
                    {
                        // The structure type comes from the form, so the form must be set before
                        // this property is first read.
                        objSpecialAttributes = new RStructureBaseObject((long)Form.SpecialAttributesStructID, ObjectUsingMode.System);//метод использовании объекта выставляем System
                        if (!string.IsNullOrEmpty(AdditionAttributes))
                        {
                            // A separate parse of the persisted string is used here instead of the
                            // cached XmlDoc.
                            XmlDocument objXmlDoc = new XmlDocument();
                            objXmlDoc.XmlResolver = null;
                            objXmlDoc.LoadXml(AdditionAttributes);
                            XmlNode objSpAttNode = objXmlDoc.SelectSingleNode(sSpecialAttributesNodePath);                           
                            objSpecialAttributes.LoadFromXML(objSpAttNode);
                        }
                        else
                        {
                            // With no stored XML there is nothing to load, so the structure is
                            // flagged as new for saving.
                            objSpecialAttributes.New = true;
                        }                       
                    }
                }
                return objSpecialAttributes;
            }
            set
            {
                objSpecialAttributes = value;
                NotifyPropertyChanged(() => SpecialAttributes);
            }
        }
        #endregion

        public static void GenerateChangeEvent(QUARATOR.Common.IRSaveProvider provider, RClientNotificationSubscription p_objClientNotificationSubscription)
        {
            // The service receives the subscription and runs on the caller's save provider.
            RNotifySubscriptionChangeEventService service = new RNotifySubscriptionChangeEventService(p_objClientNotificationSubscription);
            try
            {
                service.Execute(provider);
            }
            catch (Exception exc)
            {
                // The message and stack trace are written to the protocol, and the exception is
                // then rethrown with its stack intact.
                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Exception, exc.Message + "\n" + exc.StackTrace);
                throw;
            }
        }

        protected override void VirtSave(IRSaveProvider provider)
        {
            // Reading SpecialAttributes here can create the structure; it stays null when the form
            // or its structure ID is missing.
            if (SpecialAttributes != null)
            {
                List<string> valuesList = new List<string>();
                // A single empty value is written to the SpecialAttributes node, and the node is
                // then selected so the structure can add its data under it.
                valuesList.Add(String.Empty);
                QUARATOR.Common.RObject.SetParamValuesXML(XmlDoc, sSpecialAttributesNodePath, valuesList);
                XmlNode objAdaptParamsNode = XmlDoc.SelectSingleNode(sSpecialAttributesNodePath);
                SpecialAttributes.AppendToXML(objAdaptParamsNode);
                // The assignment goes through the AdditionAttributes setter, so the serialized XML
                // is in the string that base.VirtSave sends as p_objXML.
                AdditionAttributes = XmlDoc.FirstChild.OuterXml;
            }

            // The cached field is used, so a subscriber that was never loaded is not fetched only
            // to be saved.
            if (objSubscriber != null)
            {
                objSubscriber.Save(provider);
            }

            base.VirtSave(provider);
            
            // The change event is raised only when both flags are false after the base save.
            if (!New && !Changed)
            {
                GenerateChangeEvent(provider, this);
            }
        }    
    }


    /// <summary>
    /// Коллекция уникальных оповещений клиента. 
    /// Уникальность оповещения характеризуется связкой Package + Client + Subscriber = unique pair
    /// </summary>
    [RReadCollection("RNOTIFY.NotifyPackageSubscr_GetListCRS", ColID = "i19obid", Method = RReadMethod.Procedure, AutoAddErrorParam=false)]
    public class RClientPackageNotificationSubscriptionList : RObjectCollection<RClientPackageNotificationSubscription>
    {
        /// <summary>
        /// Each service property feeds the named parameter of NotifyPackageSubscr_GetListCRS when
        /// the collection is read.
        /// </summary>
        [RServiceProperty("p_nClientID")]
        private decimal ClientID { get; set; }

        [RServiceProperty("p_nSubscriberTypeID")]
        private decimal SubscriberTypeID { get; set; }

        [RServiceProperty("p_nSubscriberID")]
        private decimal SubscriberID { get; set; }

        /// <param name="p_nClientID">ID клиента</param>
        /// <param name="p_nSubscriberID">ID подписчика</param>
        /// <param name="p_nSubscriberTypeID">Тип подписчика</param>
        public RClientPackageNotificationSubscriptionList(decimal p_nClientID, decimal p_nSubscriberID, decimal p_nSubscriberTypeID)
        {
            // Note the constructor order: client, subscriber ID, then subscriber type.
            this.ClientID = p_nClientID;
            this.SubscriberTypeID = p_nSubscriberTypeID;
            this.SubscriberID = p_nSubscriberID;
        }

        public bool IsSubscribed(decimal p_nPackageNotifyEventID)
        {
            // True when at least one item's package has the given ID.
            return FindByPackageID(p_nPackageNotifyEventID) != null ? true : false;
        }

        /// <param name="p_nPackageNotifyEventID">ID оповещения</param>
        /// <returns>Подписка по оповещению, или <b>null</b>, если подписка не найдена</returns>
        public RClientPackageNotificationSubscription FindByPackageID(decimal p_nPackageNotifyEventID)
        {
            // A linear scan returns the first match and skips items whose package is null; reading
            // NotifyPackage can load each item's package through the factory.
            RClientPackageNotificationSubscription result = null;
            foreach (var v in this)
            {
                if (v.NotifyPackage != null && v.NotifyPackage.ID == p_nPackageNotifyEventID)
                {
                    result = v;
                    break;
                }
            }

            return result;

        }
    }

    /// <summary>
    /// Коллекция подписок клиента в разрезе видов оповещений
    /// </summary>
    [RReadCollection("RNOTIFY.ClientNotify_GetListCRS", ColID = "i19obid", Method = RReadMethod.Procedure, AutoAddErrorParam=false)]
    public class RClientExplicitNotificationSubscriptionCollection : RObjectCollection<IClientNotificationSubscription>
    {
        /// <summary>
        /// These values are passed to ClientNotify_GetListCRS as its filter parameters.
        /// </summary>
        [RServiceProperty("p_nClientID")]
        private decimal ClientID { get; set; }

        [RServiceProperty("p_nSubscriberTypeID")]
        private decimal SubscriberTypeID { get; set; }

        [RServiceProperty("p_nSubscriberID")]
        private decimal SubscriberID { get; set; }

        /// <param name="p_nClientID">ID клиента</param>
        /// <param name="p_nSubscriberID">ID подписчика</param>
        /// <param name="p_nSubscriberTypeID">Тип подписчика</param>
        public RClientExplicitNotificationSubscriptionCollection(decimal p_nClientID, decimal p_nSubscriberID, decimal p_nSubscriberTypeID)
        {
            // The order is the same as in the package list: client, subscriber ID, then subscriber
            // type.
            this.ClientID = p_nClientID;
            this.SubscriberTypeID = p_nSubscriberTypeID;
            this.SubscriberID = p_nSubscriberID;
        }
    }

}

/*
 * Holds the subscriptions of one subscribed object, read through
 * EXTERNAL_SYSTEM.Subscribe_GetListCRS with the object's ID and type and the external system ID as
 * filter parameters. Items that are inserted or replaced get the subscribed object attached as
 * their Member. The list can be exported to XML by a serialize service and imported from XML.
 * LoadFromXML keeps the XML text, restores it into the database inside a transaction or savepoint,
 * reloads the list and then always rolls back, so the items reflect the XML while the database is
 * unchanged. A later Save replays the kept XML instead of the base save.
 */
using System;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Collection;
using System.Xml;
using QUARATOR.Core;
using QUARATOR.Business.ExternalSystem.Internal.Service;
using QUARATOR.Core.OperationEngine;
using QUARATOR.BusinessFactory;
using QUARATOR.Protocol.Core;
using System.ComponentModel;
using System.IO;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.ExternalSystem
{
    [RReadCollection("EXTERNAL_SYSTEM.Subscribe_GetListCRS", AutoAddErrorParam = false, ColID = "i07obid")]
    public class RExternalSystemSubscribeObjectList : RObjectCollection<IExternalSystemSubscribeObject>, IExternalSystemSubscribeObjectCollection
    {
        #region Attributes

        #region Fields



        private IObject m_SubscribedObject;

        private IExternalSystem objExternalSystem;
        private decimal? nSubscribedObjectTypeID;
        private decimal? nSubscribedObjectID;
        /// <summary>
        /// XML text captured by LoadFromXML. Once it is set, Save goes through SaveFromXML instead
        /// of the base save, and nothing here resets it.
        /// </summary>
        private StringWriter objSubscribeListXML;
        #endregion


        #endregion

        #region Constructor

        public RExternalSystemSubscribeObjectList()
            : base()
        {
        }

        /// <summary>
        /// Any of the three arguments may be null; they become the filter parameters for the read.
        /// </summary>
        public RExternalSystemSubscribeObjectList(IExternalSystem p_objExternalSystem, decimal? p_nObjectTypeId, decimal? p_nObjectId)
            : base()
        {
            ExternalSystem = p_objExternalSystem;
            SubscribedObjectTypeID = p_nObjectTypeId;
            SubscribedObjectID = p_nObjectId;
        }

        #endregion

        #region  Properties

        ///<summary>Внешняя система
        ///</summary>
        [RNonServiceProperty]
        public IExternalSystem ExternalSystem
        {
            get
            {
                return objExternalSystem;
            }
            set
            {
                objExternalSystem = value;
            }
        }

        [RNonServiceProperty]
        public IObject SubscribedObject
        {
            get
            {
                return m_SubscribedObject;
            }
            set
            {
                // Copies the ID and type from the object, or clears both on null, so the ID fields
                // never keep values from an earlier object.
                m_SubscribedObject = value;
                if (m_SubscribedObject != null)
                {
                    SubscribedObjectID = m_SubscribedObject.ID;
                    SubscribedObjectTypeID = m_SubscribedObject.TypeID;
                }
                else
                {
                    SubscribedObjectID = null;
                    SubscribedObjectTypeID = null;
                }
            }
        }
        #endregion

        #region RBusinessCollection Members

        /// <summary>
        ///  класс описывающий объект для которого производится подписка
        /// </summary>
        [RServiceProperty("p_nMBST")]
        private decimal? SubscribedObjectTypeID
        {
            get
            {
                // An attached object overrides the stored type, so the read filter follows
                // SubscribedObject whenever one is set; SubscribedObjectID does the same.
                if (m_SubscribedObject == null)
                    return nSubscribedObjectTypeID;

                return m_SubscribedObject.TypeID;
            }
            set
            {
                nSubscribedObjectTypeID = value;
            }
        }


        /// <summary>
        /// Список подписок объекта
        /// </summary>
        [RServiceProperty("p_nMBID")]
        private decimal? SubscribedObjectID
        {
            get
            {
                if (m_SubscribedObject == null)
                    return nSubscribedObjectID;

                return m_SubscribedObject.ID;
            }
            set
            {
                nSubscribedObjectID = value;
            }
        }

        /// <summary>
        ///  Внешняя система 
        /// </summary>
        [RServiceProperty("p_nSYSC")]
        private decimal? ID
        {
            get
            {
                // Passed as p_nSYSC; it is null when no external system is set.
                return ExternalSystem == null ? null : (decimal?)objExternalSystem.ID;
            }
        }

        protected void CorrectAfterCommit()
        {
        }

        #endregion

        #region Methods

        public IExternalSystemSubscribeObject FindByMemberId(decimal id)
        {
            // Scans the list in order and returns the first item with the given MemberID, or null
            // if none matches.
            IExternalSystemSubscribeObject retVal = null;
            foreach (IExternalSystemSubscribeObject objSubscribe in this)
            {
                if (objSubscribe.MemberID == id)
                {
                    retVal = objSubscribe;
                    break;
                }
            }

            return retVal;
        }

        public IExternalSystemSubscribeObject FindByParams(IObject p_objSubscribedObject, IExternalSystem p_objExternalSystem)
        {
            IExternalSystemSubscribeObject retVal = null;

            // Returns null if either argument is null; otherwise returns the first item whose
            // member ID, member type and system ID all match.
            if (p_objSubscribedObject != null && p_objExternalSystem != null)
                retVal = this.FirstOrDefault(p => (p.MemberID == p_objSubscribedObject.ID &&
                        p.MemberType.ID == p_objSubscribedObject.TypeID &&
                        p.ExternalSystem.ID == p_objExternalSystem.ID));

            return retVal;
        }


        public IExternalSystemSubscribeObject FindBy(IExternalSystem externalSystem)
        {
            // Unlike FindByParams, this method throws ArgumentNullException for a null system.
            if (externalSystem == null)
                throw new ArgumentNullException("externalSystem");

            IExternalSystemSubscribeObject retVal = null;
            foreach (IExternalSystemSubscribeObject objSubscribe in this)
            {
                if (objSubscribe.ExternalSystem.ID == externalSystem.ID)
                {
                    retVal = objSubscribe;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Builds a new subscription stamped with the current local time. The result is not added
        /// to this list, so the caller has to insert it.
        /// </summary>
        public IExternalSystemSubscribeObject Create(IExternalSystem externalSystem, IObject subscribedObject)
        {
            RExternalSystemSubscribeObject retVal = new RExternalSystemSubscribeObject();
            retVal.Create(externalSystem, subscribedObject);
            retVal.RegisterDate = DateTime.Now;
            return retVal;
        }

        #endregion

        protected override ICollectionView VirtCreateView()
        {
            // Views of this list sort with RExternalSystemSubscribeObjectComparer, that is, by
            // external system name.
            return new RListCollectionView(this) { CustomSort = new RExternalSystemSubscribeObjectComparer() };
        }

        #region IRXMLSerializeItem Members

        public XmlNode AppendToXML(XmlNode parent)
        {
            // Uses the attached object, or fetches one by ID and type. If neither is set, Value on
            // the null ID throws InvalidOperationException.
            IObject member = SubscribedObject ?? RBusinessObjectFactory.Current.GetObject(SubscribedObjectID.Value, SubscribedObjectTypeID.Value);

            RSerializeSubscribeObjectListToXMLService service = new RSerializeSubscribeObjectListToXMLService(member);
            service.Execute();

            // When parent is itself an XmlDocument, its OwnerDocument is null and the cast
            // supplies the document; GetXml depends on this.
            XmlDocument doc = parent.OwnerDocument ?? parent as XmlDocument;
            XmlElement objNew = doc.CreateElement(GetType().Name);
            parent.AppendChild(objNew);
            // InnerXml is assigned after AppendChild and parses the service's string into child
            // nodes; malformed text throws XmlException.
            objNew.InnerXml = service.ObjectSubscribeListString;

            return objNew;
        }

        public void LoadFromXML(XmlNode node)
        {
            // The node, including its own element, is written as indented text with two-space
            // indentation and kept for SaveFromXML.
            objSubscribeListXML = new StringWriter();

            using (XmlTextWriter writer = new XmlTextWriter(objSubscribeListXML))
            {
                writer.Formatting = Formatting.Indented;
                writer.Indentation = 2;
                node.WriteTo(writer);
            }

            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // The provider stays locked while the transaction or savepoint is open.
                lock (provider)
                {
                    bool internalTransaction;
                    // An existing transaction is kept by working inside a savepoint; otherwise
                    // this method opens its own transaction.
                    if (provider.IsTransactionActive)
                    {
                        provider.Savepoint("svpSubscribeListLoadFromXML");
                        internalTransaction = false;
                    }
                    else
                    {
                        provider.BeginTransaction(null);
                        internalTransaction = true;
                    }

                    try
                    {
                        // SaveFromXML writes the XML into the database, and Load then reads the
                        // list again before the changes are undone.
                        SaveFromXML(provider);
                        Load();
                    }
                    finally
                    {
                        // Both branches undo the restore, even on success, so only the in-memory
                        // list and the captured XML keep the imported state.
                        if (internalTransaction)
                            provider.Rollback();
                        else
                            provider.RollbackToSavepoint("svpSubscribeListLoadFromXML");
                    }
                }
            }
        }

        public XmlDocument GetXml()
        {
            XmlDocument result = new XmlDocument();
            AppendToXML(result);
            return result;
        }

        #endregion


        private void SaveFromXML(IRSaveProvider p_objProvider)
        {
            IObject m = this.SubscribedObject ?? RBusinessObjectFactory.Current.GetObject(this.SubscribedObjectID.Value, this.SubscribedObjectTypeID.Value);
            RRestoreSubscribeObjectListXMLService service;
            // ScriptState supplies the OPID, SEID, PHID and EMID context values when it is
            // present; otherwise all four are passed as null.
            if (p_objProvider.ScriptState != null)
            {
                service = new RRestoreSubscribeObjectListXMLService(objSubscribeListXML.ToString(), m.ID, m.TypeID,
                    p_objProvider.ScriptState.OPID,
                    p_objProvider.ScriptState.SEID,
                    p_objProvider.ScriptState.PHID,
                    p_objProvider.ScriptState.EMID);
            }
            else
            {
                service = new RRestoreSubscribeObjectListXMLService(objSubscribeListXML.ToString(), m.ID, m.TypeID,
                    null, null, null, null);
            }
            service.Execute(p_objProvider);
            // After the restore runs, the service's protocol text is posted as a data protocol
            // message.
            REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DataProtocol, service.Protocol);
        }

        public override void Save(IRSaveProvider provider)
        {
            // Without captured XML, the base save runs.
            if (objSubscribeListXML == null)
            {
                base.Save(provider);
                return;
            }

            SaveFromXML(provider);
        }

        protected override void InsertItem(int index, IExternalSystemSubscribeObject item)
        {
            // Attaches the subscribed object, fetched by ID and type if only the ID is known. If
            // neither is known, the item is inserted unchanged.
            if (this.SubscribedObject != null)
                item.Member = this.SubscribedObject;
            else if (this.SubscribedObjectID != null)
                item.Member = RBusinessObjectFactory.Current.GetObject(this.SubscribedObjectID.Value, this.SubscribedObjectTypeID.Value);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, IExternalSystemSubscribeObject item)
        {
            // Unlike InsertItem, this always attaches a member, so replacing an item when neither
            // SubscribedObject nor SubscribedObjectID is set throws InvalidOperationException.
            item.Member = this.SubscribedObject ?? RBusinessObjectFactory.Current.GetObject(this.SubscribedObjectID.Value, this.SubscribedObjectTypeID.Value);
            base.SetItem(index, item);
        }
    }
}

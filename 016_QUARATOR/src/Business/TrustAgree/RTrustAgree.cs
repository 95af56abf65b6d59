/*
 * Models a trust-management agreement between an owner and an agent, both natural persons, and
 * stores its list of authorities as an XML string in XMLInfo. The nested properties object parses
 * XMLInfo into RAuthority items the first time it is accessed, and its ToString rebuilds the XML
 * from the current list. VirtSave writes that string back before the base save runs, and
 * NeedToSave compares the same string with XMLInfo to detect unsaved edits. Each authority
 * resolves its typical authority through the business object factory and loads its selectable
 * restriction objects for the agreement owner. The XML records only which of those objects are
 * selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Document;

using QUARATOR.Collection;
using QUARATOR.Common.Log;

using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;

using QUARATOR.Common;

namespace QUARATOR.Business.TrustAgree
{
    /// <summary>
    /// Binds context parameters and saved properties to the save and load procedures named below.
    /// DocumentID uses InputOutput direction on both save and load, so the value is sent to the
    /// procedure and also read back from it.
    /// </summary>
    [RContextParameter(RContextParameter.PHID, "p_nPHID", "p_nPHID")]
    [RContextParameter(RContextParameter.OPID, "p_nOPID", "p_nOPID")]
    [RContextParameter(RContextParameter.SEID, "p_nSEID", "p_nSEID")]
    [RContextParameter(RContextParameter.EMID, "p_nEMID", "p_nEMID")]
    [RSavedClassProperty("", "New", "New")]
    [RSavedClassProperty("DocumentID", "DocumentID", "ID", SavedOraType = DbParameterType.Long, SavedDirection = System.Data.ParameterDirection.InputOutput, LoadOraType = DbParameterType.Long, LoadDirection = System.Data.ParameterDirection.InputOutput)]
    [RSavedClassProperty("N42DOCN", "DocNumber", "Name")]
    [RSavedClassProperty("N42OBTP", "TypeID", "TypeID", DeleteName = "")]
    [RSavedClassProperty("N42SCDE", "State", "ApplicationStateID")]
    [RSavedProcedure("TrustAgree.TrustAgree_Save", ThisOnly = true)]
    [RLoadProcedure("SOURCEDOC.DocumentGet", ThisOnly = true)]
    public class RTrustAgree : RDocument<TrustAgreeState>, ITrust
    {
        /// <summary>
        /// Cached identity document of the agent. The AgentIdentDoc getter throws this cache away
        /// whenever its type ID no longer equals DCTP.
        /// </summary>
        public INaturalIdentDoc _agentIdentDoc;
        /// <summary>
        /// Created on first access to Properties and never rebuilt afterwards. A later change of
        /// XMLInfo only raises a notification for Properties; it does not re-parse the XML.
        /// </summary>
        private RTrustAhgreeProperties _properties;

        /// <summary>
        /// Subscribes to its own PropertyChanged so that changes to base properties such as Client,
        /// Owner and DCTP are re-raised under the alias names this class exposes.
        /// </summary>
        public RTrustAgree()
        {
            PropertyChanged += RTrustAgree_PropertyChanged;
        }

        /// <summary>
        /// Same self-subscription as the parameterless constructor, for an agreement created from
        /// an existing ID.
        /// </summary>
        public RTrustAgree(decimal id)
            : base(id)
        {
            PropertyChanged += RTrustAgree_PropertyChanged;
        }

        /// <summary>
        /// Views Owner as a natural person. The getter uses an "as" cast, so it returns null when
        /// the owner is set but is not an INatural.
        /// </summary>
        public INatural DocumentOwner
        {
            get { return this.Owner as INatural; }
            set { this.Owner = value; }
        }

        /// <summary>
        /// Alias for Client. Its change notification is relayed from "Client" by
        /// RTrustAgree_PropertyChanged.
        /// </summary>
        [RValidateProperty]
        public INatural Agent
        {
            get { return Client; }
            set { Client = value; }
        }

        /// <summary>
        /// The getter re-resolves only when the cache is empty or has the wrong type. It then takes
        /// the first active identity document of the agent whose type ID equals DCTP. It stays null
        /// if there is no agent, the agent is unsaved (ID &lt;= 0) or DCTP &lt;= 0. The setter
        /// works the other way round: it drives DCTP from the document type. For example, assigning
        /// a document of type 21 sets DCTP to 21, and the next get finds the cache matching and
        /// returns it unchanged.
        /// </summary>
        [RValidateProperty]
        public INaturalIdentDoc AgentIdentDoc
        {
            get
            {
                if (_agentIdentDoc == null || _agentIdentDoc.Type.ID != DCTP)
                {
                    _agentIdentDoc = null;

                    if (Agent != null && Agent.ID > 0 && DCTP > 0)
                    {
                        _agentIdentDoc = Agent.ActiveIdentDocs.FirstOrDefault(itm => itm.Type.ID == DCTP);
                    }
                }

                return _agentIdentDoc;
            }
            set
            {
                if (_agentIdentDoc != value)
                {
                    _agentIdentDoc = value;
                    if (_agentIdentDoc == null)
                    {
                        DCTP = 0;
                    }
                    else
                    {
                        DCTP = (int)_agentIdentDoc.Type.ID;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the properties object lazily, because its constructor parses XMLInfo, which must
        /// already be loaded by then.
        /// </summary>
        [RValidateProperty]
        public RTrustAhgreeProperties Properties
        {
            get
            {
                if (_properties == null)
                {
                    _properties = new RTrustAhgreeProperties(this);
                    _properties.PropertyChanged += PropertiesOnPropertyChanged;
                }
                return _properties;
            }
        }

        private void PropertiesOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            
        }

        /// <summary>
        /// Reading this list forces Properties to be created, so the first access parses XMLInfo.
        /// </summary>
        public ObservableCollectionAdv<RAuthority> AuthList
        {
            get { return Properties.AuthList; }
        }

        /// <summary>
        /// When the base reports no changes, the agreement still needs saving if the serialized
        /// authority list differs from the stored XMLInfo. For example, with an empty XMLInfo and
        /// no authorities, ToString gives "&lt;Prop&gt;&lt;AuthList /&gt;&lt;/Prop&gt;", which is
        /// not equal to the empty string, so the result is true. ToString also assigns IDs to
        /// authorities whose ID is below 1.
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                bool ret = base.NeedToSave;
                if (!ret)
                {
                    ret = !Properties.ToString().Equals(XMLInfo);
                }
                return ret;
            }
        }

        public RTypicTrustAgreeObjectRestriction GetObjectRestriction()
        {
            RTypicTrustAgreeObjectRestriction ret = null;

            return ret;
        }

        /// <summary>
        /// A newly initialized agreement without a type gets the standard trust-agreement type. A
        /// type that is already set is kept.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            if (TypeID == 0)
            {
                SetTypeID(RObjectStandardTypes.TrustAgree);
            }
        }

        /// <summary>
        /// Maps base property names to the dependent properties that UI bindings observe. A Client
        /// change also clears the cached identity document, so that AgentIdentDoc looks it up again
        /// for the new agent instead of keeping the old agent's document.
        /// </summary>
        private void RTrustAgree_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Client":
                    _agentIdentDoc = null;
                    NotifyPropertyChanged(() => Agent);
                    NotifyPropertyChanged(() => AgentIdentDoc);
                    break;
                case "Owner":
                    NotifyPropertyChanged(() => DocumentOwner);
                    break;
                case "DCTP":
                    NotifyPropertyChanged(() => AgentIdentDoc);
                    break;
                case "XMLInfo":
                    NotifyPropertyChanged(() => Properties);
                    break;
            }
        }

        /// <summary>
        /// Adds agreement-specific checks on top of the base errors for one property at a time.
        /// Missing values give errors built from a shared template. An empty authority list only
        /// gives a warning. The owner and the agent are treated as the same person only when both
        /// ID and TypeID match, and this check is made from both the Agent and the Owner side.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            var retCol = base.VirtCheckValue(propName, propValue);
            const string mess = "Необходимо задать '{0}' Соглашения о доверительном управлении!";

            switch (propName)
            {
                case "Agent":
                    if (Agent == null || Agent.ID <= 0)
                    {
                        var err = new RError("TEXT", string.Format(mess, "Доверенное лицо"));
                        retCol.Add(err);
                    }
                    else if (OwnerID != null && OwnerID > 0 && OwnerTypeID != null && OwnerTypeID > 0 &&
                            OwnerID == Agent.ID && OwnerTypeID == Agent.TypeID)
                    {
                        var err = new RError("TEXT", "Доверитель не может совпадать с Доверенным лицом");
                        retCol.Add(err);
                    }
                    break;
                case "AgentIdentDoc":
                    if (AgentIdentDoc == null || AgentIdentDoc.ID <= 0)
                    {
                        var err = new RError("TEXT", string.Format(mess, "Документ доверенного лица"));
                        retCol.Add(err);
                    }
                    break;
                case "Properties":
                    if (Properties == null || Properties.AuthList==null || Properties.AuthList.Count<1)
                    {
                        retCol.Add(new RWarning("TEXT", "Соглашения о доверительном управлении не содержит полномочий!"));
                    }
                    break;
                case "Owner":
                    if(Owner == null)
                    {
                        var err = new RError("TEXT", string.Format(mess, "Доверителя"));
                        retCol.Add(err);
                    }
                    else if (Agent != null && Agent.ID > 0 && Agent.ID == Owner.ID && Agent.TypeID == Owner.TypeID)
                    {
                        var err = new RError("TEXT", "Доверитель не может совпадать с Доверенным лицом");
                        retCol.Add(err);
                    }
                    break;
                // Ordering is not enforced once the state is Close or Termination. Otherwise equal
                // dates fail as well: a start of 10 March and a finish of 10 March give an error,
                // because the test is FinishDate <= StartDate.
                case "FinishDate":
                    if (FinishDate == null)
                    {
                        var err = new RError("TEXT", string.Format(mess, "Дату окончания"));
                        retCol.Add(err);
                    }
                    else if ((ApplicationState != TrustAgreeState.Close &&
                              ApplicationState != TrustAgreeState.Termination) && FinishDate != null &&
                             StartDate != null && FinishDate <= StartDate)
                    {
                        retCol.Add(new RError("TEXT", string.Format("'{0}' должна быть позже '{1}'", "Дата окончания", "Даты регистрации")));
                    }
                    break;
                // Repeats the FinishDate ordering check, so the error appears on whichever of the
                // two date fields is being validated.
                case "StartDate":
                    if (StartDate == null)
                    {
                        var err = new RError("TEXT", string.Format(mess, "Дату регистрации"));
                        retCol.Add(err);
                    }
                    else if ((ApplicationState != TrustAgreeState.Close &&
                              ApplicationState != TrustAgreeState.Termination) && FinishDate != null &&
                             StartDate != null && FinishDate <= StartDate)
                    {
                        retCol.Add(new RError("TEXT", string.Format("'{0}' должна быть позже '{1}'", "Дата окончания", "Даты регистрации")));
                    }
                    break;
            }
            return retCol;
        }

        /// <summary>
        /// Serializes the authority list into XMLInfo before the base save, so the saved value
        /// reflects the current list. This call also gives any new authority its ID.
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            XMLInfo = Properties.ToString();
            base.VirtSave(pConnection);
        }

        /// <summary>
        /// Основной класс описывающий св-ва Доверительного соглашения
        /// </summary>
        public class RTrustAhgreeProperties : ObservableObject
        {
            /// <summary>
            /// Element and attribute names of the XML layout: Prop, then AuthList, then Auth
            /// entries with the attributes id, typicid, name and objects ("All" or "List"). A
            /// "List" entry may hold ObjRestriction with Object children that carry id and typeid.
            /// </summary>
            private const string cRootNodeName = "Prop";
            private const string cAuthListNodeName = "AuthList";
            private const string cAuthNodeName = "Auth";
            private const string cAuthIdAttrName = "id";
            private const string cAuthTypicAuthIdAttrName = "typicid";
            private const string cAuthNameAttrName = "name";
            private const string cAuthObjectsAttrName = "objects";
            private const string cAuthObjRestrictionNodeName = "ObjRestriction";
            private const string cObjectNodeName = "Object";
            private const string cObjectIdAttrName = "id";
            private const string cObjectTypeIdAttrName = "typeid";
            private const string cObjectNameAttrName = "name";
            private const string cAuthObjectsAttrValueListName = "List";
            private const string cAuthObjectsAttrValueAllName = "All";

            /// <summary>
            /// Back-reference to the owning agreement. It supplies XMLInfo to parse and is handed
            /// to every RAuthority that is read.
            /// </summary>
            private RTrustAgree _trustAgree;

            #region Constructor
            /// <summary>
            /// Throws NullReferenceException when no agreement is given. An empty XMLInfo yields an
            /// empty skeleton, so AuthList starts empty. Any other text goes through
            /// XmlDocument.LoadXml, which throws XmlException if the text is not well-formed XML.
            /// </summary>
            public RTrustAhgreeProperties(RTrustAgree trustAgree)
            {
                _trustAgree = trustAgree;

                if (_trustAgree == null)
                {
                    throw new NullReferenceException("Для чтения дополнительных свойств необходимо задать СДУ.");
                }

                if (string.IsNullOrEmpty(_trustAgree.XMLInfo))
                {
                    Init(null);
                    return;
                }

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(_trustAgree.XMLInfo);
                Init(doc);
            }
            #endregion

            /// <summary>
            /// With no document, builds an empty skeleton first, so that reading always goes
            /// through the same path.
            /// </summary>
            protected void Init(XmlDocument xmlDoc)
            {
                if (xmlDoc == null)
                {
                    xmlDoc = _createXmlDocument(true);
                }
                _ReadXmlDocument(xmlDoc);
            }

            public RTrustAgree TrustAgree
            {
                get { return _trustAgree; }
            }

            private string _xinf = string.Empty;
            /// <summary>
            /// Created once and only ever appended to while reading. Serialization reads it; it
            /// never replaces it.
            /// </summary>
            private ObservableCollectionAdv<RAuthority> _authList = new ObservableCollectionAdv<RAuthority>();
            
            public ObservableCollectionAdv<RAuthority> AuthList
            {
                get { return _authList; }
            }

            /// <summary>
            /// Builds the Prop root and its AuthList from the current list. When isEmpty is true,
            /// the AuthList element is left without children.
            /// </summary>
            private XmlDocument _createXmlDocument(bool isEmpty=false)
            {
                XmlDocument doc = new XmlDocument();
                var domNode = doc.CreateElement(cRootNodeName);
                doc.AppendChild(domNode);

                _createXmlDocumentAuthList(domNode, isEmpty);

                return doc;
            }

            /// <summary>
            /// Writes one Auth element per authority whose TypicalAuthorityId is positive. Other
            /// authorities are skipped silently, so they disappear from the saved XML.
            /// </summary>
            private void _createXmlDocumentAuthList(XmlNode rootNode, bool isEmpty)
            {
                var doc = rootNode.OwnerDocument;
                var domNode = doc.CreateElement(cAuthListNodeName);
                rootNode.AppendChild(domNode);

                if (!isEmpty && AuthList.Count > 0)
                {
                    foreach (var auth in AuthList)
                    {
                        if (auth.TypicalAuthorityId > 0)
                        {
                            var itemNode = doc.CreateElement(cAuthNodeName);

                            var itemIdAttr = doc.CreateAttribute(cAuthIdAttrName);
                            // New authorities get an ID while being serialized. For example, with
                            // IDs 1, 3, 0 and 0, the first new one gets 4 (the maximum plus 1).
                            // The second then sees a maximum of 4 and gets 5.
                            if (auth.ID < 1)
                            {
                                auth.ID = RAuthority.GenerateNewID(auth.TrustAgree);
                            }
                            itemIdAttr.Value = auth.ID.ToString();
                            itemNode.Attributes.Append(itemIdAttr);

                            var itemTypicAuthIdAttr = doc.CreateAttribute(cAuthTypicAuthIdAttrName);
                            itemTypicAuthIdAttr.Value = auth.TypicalAuthorityId.ToString();
                            itemNode.Attributes.Append(itemTypicAuthIdAttr);

                            var itemNameAttr = doc.CreateAttribute("name");
                            itemNameAttr.Value = auth.Name;
                            itemNode.Attributes.Append(itemNameAttr);

                            var itemObjectsAttr = doc.CreateAttribute(cAuthObjectsAttrName);
                            // "All" writes no object elements. "List" writes the selected
                            // restriction objects as children of the Auth node.
                            if (auth.IsAllObject || isEmpty)
                            {
                                itemObjectsAttr.Value = cAuthObjectsAttrValueAllName;
                            }
                            else
                            {
                                itemObjectsAttr.Value = cAuthObjectsAttrValueListName;
                                _createXmlDocumentAuthObjList(itemNode, auth);
                            }
                            itemNode.Attributes.Append(itemObjectsAttr);

                            domNode.AppendChild(itemNode);
                        }
                    }
                }

                
            }

            /// <summary>
            /// Writes only the objects that are marked selected. The ObjRestriction element is
            /// attached only if at least one was written, so a "List" authority with nothing
            /// selected has no child element.
            /// </summary>
            private void _createXmlDocumentAuthObjList(XmlNode authNode, RAuthority auth)
            {
                var doc = authNode.OwnerDocument;
                var domNode = doc.CreateElement(cAuthObjRestrictionNodeName);

                // The restriction collection can come back null when no typical authority or owner
                // is available. In that case it is treated as empty.
                foreach (var objR in auth.ObjectRestrictionCollection ?? System.Linq.Enumerable.Empty<RAuthorityObject>())
                {
                    if (objR.IsSelect)
                    {
                        var objItemNode = doc.CreateElement(cObjectNodeName);

                        var objItemIdAttr = doc.CreateAttribute(cObjectIdAttrName);
                        objItemIdAttr.Value = objR.ID.ToString();
                        objItemNode.Attributes.Append(objItemIdAttr);

                        var objItemTypeIdAttr = doc.CreateAttribute(cObjectTypeIdAttrName);
                        objItemTypeIdAttr.Value = objR.TypeId.ToString();
                        objItemNode.Attributes.Append(objItemTypeIdAttr);

                        domNode.AppendChild(objItemNode);
                    }
                }

                if (domNode.HasChildNodes)
                {
                    authNode.AppendChild(domNode);
                }
            }

            #region Read
            /// <summary>
            /// Reads the Prop element. When it is missing, _GetNode creates and appends it through
            /// XMLHelper instead of failing.
            /// </summary>
            private void _ReadXmlDocument(XmlDocument doc)
            {
                var domRoot = _GetNode(doc, cRootNodeName);

                _ReadXmlDocumentAuthList(domRoot);
            }
            #endregion

            #region Read AuthList

            /// <summary>
            /// Each child is read through _GetAttribute, which creates missing attributes with
            /// empty values. Because of that, id, name and objects are never null here.
            /// </summary>
            private void _ReadXmlDocumentAuthList(XmlNode rootNode)
            {
                var domRoot = _GetNode(rootNode, cAuthListNodeName);
                if (domRoot.HasChildNodes)
                {
                    
                    foreach (XmlNode domNode in domRoot.ChildNodes)
                    {
                        var idAtt = _GetAttribute(domNode, cAuthIdAttrName);
                        var typicIdAtt = _GetAttribute(domNode, cAuthTypicAuthIdAttrName);
                        var nameAtt = _GetAttribute(domNode, cAuthNameAttrName);
                        var objAtt = _GetAttribute(domNode, cAuthObjectsAttrName);

                        // Entries without a typicid value are skipped. Non-numeric typicid or id
                        // values make Convert throw FormatException.
                        if (typicIdAtt != null && !string.IsNullOrEmpty(typicIdAtt.Value))
                        {
                            var auth = new RAuthority(Convert.ToDecimal(typicIdAtt.Value), TrustAgree);
                            // A missing or empty id is read as 0. The next serialization then
                            // assigns a fresh ID to that authority.
                            if (string.IsNullOrEmpty(idAtt.Value))
                            {
                                idAtt.Value = "0";
                            }

                            auth.ID = Convert.ToInt64(idAtt.Value);
                            // Overrides any name that the authority constructor copied from the
                            // typical authority. A missing name attribute therefore leaves an
                            // empty name.
                            auth.Name = nameAtt.Value;

                            // Only the exact value "All" selects every object. Any other or
                            // missing value is read as a list of selected objects.
                            if (objAtt != null && objAtt.Value.Equals(cAuthObjectsAttrValueAllName))
                            {
                                auth.IsAllObject = true;
                                // The collection getter loads the objects with all of them
                                // deselected, so they are marked selected after loading. Loading
                                // needs the typical authority and the agreement's OwnerID.
                                foreach (var objR in auth.ObjectRestrictionCollection)
                                {
                                    objR.IsSelect = true;
                                }
                            }
                            else
                            {
                                auth.IsAllObject = false;
                                _ReadXmlDocumentAuthObjRestrictionList(domNode, auth);
                            }

                            AuthList.Add(auth);
                        }
                    }
                }
            }

            /// <summary>
            /// Selects those loaded restriction objects that match both id and typeid of an Object
            /// element. Elements without a match, or with an empty id or typeid, are ignored.
            /// </summary>
            private void _ReadXmlDocumentAuthObjRestrictionList(XmlNode authNode, RAuthority auth)
            {
                var domRoot = _GetNode(authNode, cAuthObjRestrictionNodeName);
                if (domRoot != null && domRoot.HasChildNodes)
                {

                    foreach (XmlNode domNode in domRoot.ChildNodes)
                    {
                        var idAtt = _GetAttribute(domNode, cObjectIdAttrName);
                        var typeIdAtt = _GetAttribute(domNode, cObjectTypeIdAttrName);

                        if (idAtt != null && !string.IsNullOrEmpty(idAtt.Value) && typeIdAtt != null && !string.IsNullOrEmpty(typeIdAtt.Value))
                        {
                            var id = Convert.ToInt32(idAtt.Value);
                            var typeId = Convert.ToInt32(typeIdAtt.Value);

                            var objR = auth.ObjectRestrictionCollection.FirstOrDefault(
                                 itm => itm.ID == id && itm.TypeId == typeId);
                            if (objR != null)
                            {
                                objR.IsSelect = true;
                            }
                        }
                    }
                }
            }

            #endregion

            #region Информация для работы с XML
            /// <summary>
            /// By default a missing child is created and appended rather than reported. With
            /// createNode false, a missing node raises XmlSyntaxException through _throwException.
            /// With checkAttributes true, a node that has no attribute collection raises it as
            /// well.
            /// </summary>
            public XmlNode _GetNode(XmlNode parentNode, string name, bool createNode = true, bool checkAttributes = false)
            {
                if (parentNode == null)
                {
                    throw new ArgumentNullException("parentNode", "Для получения XML-узла необходимо передать родительский узел.");
                }

                var retNode = parentNode.SelectSingleNode(name);

                if (retNode == null)
                {
                    if (createNode)
                    {
                        retNode = parentNode.AppendChild(XMLHelper.CreateXmlNode(parentNode, name));
                    }
                    else
                    {
                        _throwException(string.Format("Невозможно найти узел с именем '{0}'", name));
                    }
                }

                if (checkAttributes && retNode.Attributes == null)
                {
                    _throwException(string.Format("У узла с именем '{0}' ожидается список атрибутов", name));
                }

                return retNode;
            }

            /// <summary>
            /// By default a missing attribute is created with an empty value and appended to the
            /// node. With createAttr false, it stays null, and checkNull then turns that into
            /// XmlSyntaxException.
            /// </summary>
            public XmlAttribute _GetAttribute(XmlNode parentNode, string name, bool createAttr = true, bool checkNull = false)
            {
                if (parentNode == null)
                {
                    throw new ArgumentNullException("parentNode", "Для получения XML-атрибута необходимо передать родительский узел.");
                }

                var retAttribute = parentNode.Attributes[name];
                if (retAttribute == null)
                {
                    if (createAttr)
                    {
                        var doc = parentNode.OwnerDocument;
                        retAttribute = doc.CreateAttribute(name);
                        parentNode.Attributes.Append(retAttribute);
                    }
                }

                if (checkNull && retAttribute == null)
                {
                    _throwException(string.Format("Невозможно найти атрибут с именем '{0}', узел '{1}'", name, parentNode.Name));
                }

                return retAttribute;
                
            }

            /// <summary>
            /// Raises XmlSyntaxException with a fixed prefix that says the properties XML has an
            /// incorrect format, followed by the given detail.
            /// </summary>
            public void _throwException(string mess)
            {
                throw new System.Security.XmlSyntaxException(string.Format("XML-описание свойств типового полномочия имеет некорректный формат. {0}.", mess));
            }

            #endregion

            /// <summary>
            /// Serializes the current in-memory list, not XMLInfo. Authorities without an ID get
            /// one as a side effect.
            /// </summary>
            public override string ToString()
            {
                XmlDocument doc = _createXmlDocument(false);
                return doc.OuterXml;
            }
        }

        /// <summary>
        /// Полномочие в содержимом Тип.Доверительного управления.Соглашения.
        /// Содержит право доверенного лица выполнять определённые действия.
        /// </summary>
        public class RAuthority : ObservableObject
        {
            #region Constructors
            /// <summary>
            /// Sets the ID before the object. The ID setter may already fetch a typical authority
            /// through the factory to fill Name, and that fetched object is then replaced by the
            /// one passed in.
            /// </summary>
            public RAuthority(RTypicalTrustAgreeAuthority typicAuth, RTrustAgree trustAgree)
            {
                TypicalAuthorityId = typicAuth.ID;
                TypicalAuthority = typicAuth;
                TrustAgree = trustAgree;
            }

            /// <summary>
            /// Only the ID is stored. The TypicalAuthorityId setter fetches the typical authority
            /// through the factory when the ID is positive, and fills Name from it while Name is
            /// still empty.
            /// </summary>
            public RAuthority(decimal typicAuthId, RTrustAgree trustAgree)
            {
                TypicalAuthorityId = typicAuthId;
                TrustAgree = trustAgree;
            }
            #endregion

            #region Baase Properties

            /// <summary>
            /// Unique only within one agreement. It is assigned by GenerateNewID during
            /// serialization when it is below 1.
            /// </summary>
            private long _id;
            /// <summary>
            /// Уникальный идентификатор полномочия
            /// </summary>
            public long ID
            {
                get { return _id; }
                set
                {
                    if (_id != value)
                    {
                        _id = value;
                        NotifyPropertyChanged(() => ID);
                    }
                }
            }

            /// <summary>
            /// Raises a notification only when the new text differs from the current one.
            /// </summary>
            private string _name = string.Empty;
            /// <summary>
            /// Наименование полномочия
            /// </summary>
            public string Name
            {
                get { return _name; }
                set
                {
                    if (_name.Equals(value) == false)
                    {
                        _name = value;
                        NotifyPropertyChanged(() => Name);
                    }
                }
            }
            #endregion

            #region Typical Authority Properties
            /// <summary>
            /// On a change, fills Name from the typical authority only while Name is empty, so a
            /// name given by the user is kept. The setter raises notifications for both the ID and
            /// the object.
            /// </summary>
            private decimal _typicalAuthorityId;
            /// <summary>
            /// Идентификатор Типового полномочия
            /// </summary>
            public decimal TypicalAuthorityId
            {
                get { return _typicalAuthorityId; }
                set
                {
                    if (_typicalAuthorityId != value)
                    {
                        _typicalAuthorityId = value;

                        if (string.IsNullOrEmpty(Name) && TypicalAuthority != null)
                        {
                            Name = TypicalAuthority.Name;
                        }
                        
                        NotifyPropertyChanged(() => TypicalAuthorityId);
                        NotifyPropertyChanged(() => TypicalAuthority);
                    }
                }
            }

            /// <summary>
            /// IDs below 1 clear the cache. A positive ID reuses the cached object while their IDs
            /// match, and otherwise fetches it again from the factory. The setter keeps
            /// TypicalAuthorityId in step with the object, and a null object resets the ID to 0.
            /// </summary>
            private RTypicalTrustAgreeAuthority _typicAuth;
            /// <summary>
            /// Ссылка на объект Типового полномочия
            /// </summary>
            public RTypicalTrustAgreeAuthority TypicalAuthority
            {
                get
                {
                    if (TypicalAuthorityId < 1)
                    {
                        _typicAuth = null;
                    }
                    else if (TypicalAuthorityId > 0)
                    {
                        if (_typicAuth == null || _typicAuth.ID != TypicalAuthorityId)
                        {
                            _typicAuth = REnvironment.Current.BusinessObjectFactory.GetObject<RTypicalTrustAgreeAuthority>(this.TypicalAuthorityId);
                        }
                    }
                    return _typicAuth;
                }
                set
                {
                    if (_typicAuth != value)
                    {
                        _typicAuth = value;
                        if (_typicAuth == null)
                        {
                            TypicalAuthorityId = 0;
                        }
                        else
                        {
                            TypicalAuthorityId = _typicAuth.ID;
                        }
                    }
                }
            }

            /// <summary>
            /// Copied from the typical authority on first access. When that copy yields null, the
            /// getter tries again on every later access.
            /// </summary>
            private RAuthExtParams _extParams;
            /// <summary>
            /// Дополнительные свойства
            /// </summary>
            public RAuthExtParams ExtParams
            {
                get
                {
                    if (_extParams == null)
                    {
                        _extParams = RAuthExtParams.CreateExtParamsFromTypicAuthParams(this);
                    }
                    return _extParams;
                }
            }
            #endregion

            #region Object Restriction Properties
            /// <summary>
            /// New authorities cover all objects until they are set otherwise.
            /// </summary>
            private bool _isAllObject = true;
            /// <summary>
            /// Признак, что полномочия включеют в себя все данные клиента
            /// </summary>
            public bool IsAllObject
            {
                get { return _isAllObject; }
                set
                {
                    if (_isAllObject != value)
                    {
                        _isAllObject = value;
                        NotifyPropertyChanged(() => IsAllObject);
                    }
                }
            }

            public RTrustAgree TrustAgree { get; set; }

            /// <summary>
            /// Loads the client's restriction objects for this typical authority and the agreement
            /// owner. It does this whenever the collection is null or empty, so an empty result is
            /// fetched again on every access. Each loaded object is linked back to this authority
            /// and starts deselected; the XML reader marks the selection afterwards.
            /// </summary>
            private ObservableCollectionAdv<RAuthorityObject> _objectRestrictionCollection;
            /// <summary>
            /// Коллекция, содержащая ограничения полномочий
            /// </summary>
            public ObservableCollectionAdv<RAuthorityObject> ObjectRestrictionCollection
            {
                get
                {
                    if (_objectRestrictionCollection == null || _objectRestrictionCollection.Count < 1)
                    {
                        if (TypicalAuthority != null && TrustAgree != null && TrustAgree.OwnerID != null)
                        {
                            _objectRestrictionCollection = RTypicalTrustAgreeAuthority.GetRestrictionObjectClidCollection(TypicalAuthorityId, (decimal)TrustAgree.OwnerID);
                        }
                        if (_objectRestrictionCollection != null)
                        {
                            foreach (var Obj in _objectRestrictionCollection)
                            {
                                Obj.Authority = this;
                                Obj.TypicAuthority = TypicalAuthority;
                                Obj.IsSelect = false;
                            }
                        }
                    }
                    return _objectRestrictionCollection;
                }
            }
            #endregion

            /// <summary>
            /// Returns 1 when the agreement has no authorities. Otherwise it returns the largest
            /// existing ID plus 1; for example, IDs 2 and 7 give 8. IDs are not reused, and
            /// unassigned IDs of 0 do not lower the maximum.
            /// </summary>
            static public long GenerateNewID(RTrustAgree trustAgree)
            {
                if (trustAgree == null || trustAgree.AuthList == null || trustAgree.AuthList.Count == 0)
                {
                    return 1;
                }
                else
                {
                    var max = trustAgree.AuthList.Max(itm => itm.ID);
                    return (max + 1);
                }
            }

        }

        /// <summary>
        /// Класс, который содержит информацию по ограничениям для полномочий
        /// </summary>
        public class RAuthorityObject : ObservableObject
        {
            #region constructors
            public RAuthorityObject()
            {
            }

            /// <summary>
            /// Objects built through this constructor are selected by default. The parameterless
            /// constructor leaves IsSelect false.
            /// </summary>
            public RAuthorityObject(RAuthority auth, long id, long typeid, string name, bool isSelect = true)
            {
                ID = id;
                TypeId = typeid;
                Name = name;
                Authority = auth;
                IsSelect = isSelect;
            }
            #endregion

            /// <summary>
            /// Together with TypeId, identifies the object when selections are read back from XML.
            /// </summary>
            private long _id;  
            /// <summary>
            /// Уникальный идентификрор объекта
            /// </summary>
            public long ID
            {
                get { return _id; }
                set
                {
                    if (_id != value)
                    {
                        _id = value;
                        NotifyPropertyChanged(() => ID);
                    }
                }
            }

            private long _idType;
            /// <summary>
            /// Уникальный идентификатор типа объекта
            /// </summary>
            public long TypeId
            {
                get { return _idType; }
                set
                {
                    if (_idType != value)
                    {
                        _idType = value;
                        NotifyPropertyChanged(() => TypeId);
                    }
                }
            }



            private decimal _owid;
            /// <summary>
            /// Идентификатор владельца объекта
            /// </summary>
            public decimal OWID
            {
                get { return _owid; }
                set
                {
                    if (_owid != value)
                    {
                        _owid = value;
                        NotifyPropertyChanged(() => OWID);
                    }
                }
            }

            private string _name = string.Empty;
            /// <summary>
            /// Наименование объекта
            /// </summary>
            public string Name
            {
                get { return _name; }
                set
                {
                    if (_name.Equals(value) == false)
                    {
                        _name = value;
                        NotifyPropertyChanged(() => Name);
                    }
                }
            }

            /// <summary>
            /// Set by the restriction collection getter to the authority that loaded this object.
            /// </summary>
            private RAuthority _auth;
            /// <summary>
            /// Ссылка на полномочине 
            /// </summary>
            public RAuthority Authority
            {
                get { return _auth; }
                set
                {
                    if (_auth != value)
                    {
                        _auth = value;
                        NotifyPropertyChanged(() => Authority);
                    }
                }
            }

            /// <summary>
            /// Set by the restriction collection getter to the typical authority of the loading
            /// authority.
            /// </summary>
            public RTypicalTrustAgreeAuthority TypicAuthority { get; set; }

            /// <summary>
            /// Only selected objects are written into the ObjRestriction element of a "List"
            /// authority.
            /// </summary>
            private bool _isSelect;
            /// <summary>
            /// Признак того, что объект выбрали
            /// </summary>
            public bool IsSelect
            {
                get { return _isSelect; }
                set
                {
                    if (_isSelect != value)
                    {
                        _isSelect = value;
                        NotifyPropertyChanged(() => IsSelect);
                    }
                }
            }

        }

        /// <summary>
        /// Класс, описывающий ограничения полномочий по объетам учёта(счёта, доп ограничения...)
        /// </summary>
        public class RAuthExtParams : RExtParameters
        {
            /// <summary>
            /// Reading authority.TypicalAuthority here can trigger a factory lookup, and a null
            /// authority throws before the base constructor runs.
            /// </summary>
            public RAuthExtParams(RTrustAgree.RAuthority authority)
                : base(authority.TypicalAuthority)
            {
                this.Authority = authority;
            }

            /// <summary>
            /// создает доп параметры для полномочия на основе его типового полномочия
            /// </summary>
            /// <param name="auth"></param>
            /// <returns></returns>
            public static RTrustAgree.RAuthExtParams CreateExtParamsFromTypicAuthParams(RTrustAgree.RAuthority auth)
            {
                if (
                    (auth != null) &&
                    (auth.TypicalAuthority != null) &&
                    (auth.TypicalAuthority.ID > 0) &&
                    (auth.TypicalAuthority.Properties.ExtParams != null)
                )
                {
                    return new RTrustAgree.RAuthExtParams(auth)
                    {
                        PaymentType = auth.TypicalAuthority.Properties.ExtParams.PaymentType,
                        RecipType = auth.TypicalAuthority.Properties.ExtParams.RecipType,
                        RecipVid = auth.TypicalAuthority.Properties.ExtParams.RecipVid,
                        RecipName = auth.TypicalAuthority.Properties.ExtParams.RecipName,
                        RecipINN = auth.TypicalAuthority.Properties.ExtParams.RecipINN,
                        RecipKPP = auth.TypicalAuthority.Properties.ExtParams.RecipKPP,
                        RecipAcc = auth.TypicalAuthority.Properties.ExtParams.RecipAcc,
                        Bank = auth.TypicalAuthority.Properties.ExtParams.Bank,
                        BankBIK = auth.TypicalAuthority.Properties.ExtParams.BankBIK,
                        BankName = auth.TypicalAuthority.Properties.ExtParams.BankName,
                        BankAcc = auth.TypicalAuthority.Properties.ExtParams.BankAcc
                    };
                }
                return null;
            }
        }

        /// <summary>
        /// Collection of restriction objects that also carries a typical authority ID and a client
        /// ID.
        /// </summary>
        public class RTypicTrustAgreeObjectRestriction : ObservableCollectionAdv<RRestrictionObject>
        {
            public decimal IDTypicAuth { get; set; }
            public decimal IDClient{ get; set; }
        }
    }
}

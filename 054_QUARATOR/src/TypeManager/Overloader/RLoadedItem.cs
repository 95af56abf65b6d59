/*
 * Represents one object read from an export XML file and carries it through conflict resolution
 * and saving through a save provider. A constructor or TypeInit captures the identifiers and the
 * object's XML node, and Init also gathers the objects it references. ItemObject builds the object
 * from that XML the first time it is read. AutoResolveObject checks it against ConflictList, picks
 * Action, may rename it, give it a new ID or merge it into ConflictObject, and sets BlockLoad or
 * UserDisabled when it must not be saved. ValidateObject can set BlockLoad before SaveObject
 * checks it, and SaveObject records the outcome in Result and SavedObjectId, while every step logs
 * through SendProtocolMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Protocol.Core;
using System.Windows;
using System.Xml;
using System.Collections.ObjectModel;
using System.IO;
using System.ComponentModel;
using QUARATOR.Business.BankOperation;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.TypeManager.Overloader
{
    public class RLoadedItem : RBusinessObject
    {
        #region Fields
        /// <summary>
        /// Log for this item only; SendProtocolMessage appends one line per message, so
        /// ThisProtocol holds the item's whole history even when no Loader is attached.
        /// </summary>
        private System.Text.StringBuilder _thisProtocol = new System.Text.StringBuilder();
        /// <summary>
        /// Init sets this from the wrapper's optional Deep attribute; it stays 0 when the attribute
        /// is missing or blank.
        /// </summary>
        private int _deep;
        private bool _isType;
        private decimal? _savedObjectId;
        /// <summary>
        /// Guards SaveObject so a second call returns at once and keeps the first Result.
        /// </summary>
        private bool _saveCalled;
        private LoadResult _result;
        private bool _blockLoad;
        private bool _userDisabled;
        private RLoader _loader;
        /// <summary>
        /// Cached interface view of this object; see Dei.
        /// </summary>
        private IDataErrorInfo _dei;
        private XmlNode _xmlNode;
        private long _loadedObjectTypeId;
        private string _loadedObjectTypeName;
        private bool? _loadedObjectIsStandard;
        private List<CutObject> _usedObjects;
        private IOverloadedObject _object;
        private ObservableCollection<RConflictMember> _conflictList;
        private RObject _conflRObject;
        private IBankOperation _blocingOp;
        /// <summary>
        /// AutoResolveObject builds this description of the item, and SaveObject reuses it in its
        /// success message.
        /// </summary>
        private string _objDiscr = string.Empty;
        private bool _equal;
        /// <summary>
        /// Guards AutoResolveObject so its renames, merges and flag changes happen at most once per
        /// item.
        /// </summary>
        private bool _autoResolved;
        #endregion

        #region Properties
        public int Deep
        {
            get { return _deep; }
            set { _deep = value; }
        }
        public bool IsType
        {
            get { return _isType; }
            private set
            {
                _isType = value;
                NotifyPropertyChanged(() => IsType);
            }
        }
        /// <summary>
        /// Stays null until SaveObject stores the ID of the object it actually saved: ItemObject on
        /// the Load path, ConflictObject on the other path.
        /// </summary>
        public decimal? SavedObjectId
        {
            get { return _savedObjectId; }
            set { _savedObjectId = value; }
        }
        public bool SaveCalled
        {
            get { return _saveCalled; }
            private set
            {
                _saveCalled = value;
                NotifyPropertyChanged(() => SaveCalled);
            }
        }
        public LoadResult Result
        {
            get { return _result; }
            internal set
            {
                _result = value;
                RaisePropertyChanged(() => Result);
            }
        }
        /// <summary>
        /// Chosen by AutoResolveObject; ValidateObject and SaveObject branch on it to decide which
        /// object they act on.
        /// </summary>
        public LoadAction Action { get; private set; }
        /// <summary>
        /// Set when the loaded ID is taken and no conflict object was picked. BlockLoad is set at
        /// the same moment, so SaveObject only reaches its SetObjectId call when
        /// ignoreValidateError is true.
        /// </summary>
        public bool ObjectNeedChangeId { get; private set; }
        /// <summary>
        /// Set by failures in ItemObject, ConflictList, AutoResolveObject, ValidateObject and
        /// SaveObject. SaveObject refuses to save while it is true unless ignoreValidateError is
        /// passed.
        /// </summary>
        public bool BlockLoad
        {
            get { return _blockLoad; }
            internal set
            {
                _blockLoad = value;
                NotifyPropertyChanged(() => BlockLoad);
            }
        }
        /// <summary>
        /// AutoResolveObject sets this when a conflict has the same ID and the same name.
        /// SaveObject then returns LoadUserBlocked, so the setter is public to let the caller clear
        /// it first.
        /// </summary>
        public bool UserDisabled
        {
            get { return _userDisabled; }
            set
            {
                _userDisabled = value;
                NotifyPropertyChanged(() => UserDisabled);
            }
        }
        /// <summary>
        /// Falls back to the file wrapper's loader and caches it once found; a value set directly
        /// always wins.
        /// </summary>
        public RLoader Loader
        {
            get
            {
                if (_loader == null && FileWrapper != null)
                {
                    _loader = FileWrapper.Loader;
                }
                return _loader;
            }
            set { _loader = value; }
        }
        public RLoadedFileWrapper FileWrapper { get; internal set; }
        public string Error
        {
            get { return Dei.Error; }
        }
        /// <summary>
        /// Reaches this object through its IDataErrorInfo interface, so Error and the per-member
        /// error indexer can be read even when the interface is implemented explicitly.
        /// </summary>
        IDataErrorInfo Dei
        {
            get
            {
                if (_dei == null)
                {
                    _dei = this;
                }
                return _dei;
            }
        }
        public XmlNode XmlNode
        {
            get { return _xmlNode; }
        }
        public string LoadedObjectGuid { get; set; }
        public long LoadedObjectTypeId
        {
            get { return _loadedObjectTypeId; }
            // Changing the type ID clears the cached name, so LoadedObjectTypeName looks it up
            // again on the next read.
            set
            {
                _loadedObjectTypeId = value;
                _loadedObjectTypeName = null;
            }
        }
        public long LoadedObjectId { get; set; }
        public string LoadedObjectTypeName
        {
            get
            {
                // Resolved once per type ID with GetTypeName(false) and kept until
                // LoadedObjectTypeId changes.
                if (_loadedObjectTypeName == null)
                {
                    _loadedObjectTypeName = LoadedObjectTypeId.GetTypeName(false);
                }
                return _loadedObjectTypeName;
            }
        }
        public bool? LoadedObjectIsStandard
        {
            get
            {
                // Cached only once a value is found; if ItemObject is null or is not an
                // ITypicalObject, the result stays null and is checked again on every read.
                if (_loadedObjectIsStandard == null && ItemObject != null)
                {
                    var to = ItemObject as ITypicalObject;
                    if (to != null)
                    {
                        _loadedObjectIsStandard = to.IsStandard;
                    }
                }
                return _loadedObjectIsStandard;
            }
        }
        public List<CutObject> UsedObjects
        {
            get
            {
                // Created on first use; Init fills it from the wrapper's UsedObjects section.
                if (_usedObjects == null)
                {
                    _usedObjects = new List<CutObject>();
                }
                return _usedObjects;
            }
        }
        /// <summary>
        /// Builds one entry per used object that carries a TagObject, skipping repeats of the same
        /// ID and TypeID. Both the new and previous reference point to the same CutObject, so the
        /// entry asks for the object to be restored as it was referenced.
        /// </summary>
        public List<RecoveryObjectStruct> GetRecoveryObjectStructList(QUARATOR.Common.IRSaveProvider provider)
        {
            List<RecoveryObjectStruct> list = new List<RecoveryObjectStruct>();
            foreach (CutObject obj in UsedObjects)
            {
                if (obj.TagObject != null && !recoveryObjectStructsContains(list, obj))
                {
                    list.Add(new RecoveryObjectStruct
                    {
                        NewObjectRef = obj,
                        PrevObjectRef = obj
                    });
                }
            }
            return list;
        }
        private bool recoveryObjectStructsContains(List<RecoveryObjectStruct> recoveryObjectStruct, IBDObjectReference reference)
        {
            foreach (RecoveryObjectStruct recoveryObject in recoveryObjectStruct)
            {
                // Two references count as the same only when both ID and TypeID match.
                if (recoveryObject.PrevObjectRef.ID == reference.ID && recoveryObject.PrevObjectRef.TypeID == reference.TypeID)
                {
                    return true;
                }
            }
            return false;
        }
        public IOverloadedObject ItemObject
        {
            get
            {

                // Built only while no error is recorded under the "ItemObject" key. A failed build
                // records one through AddError, so later reads return null without retrying.
                if (_object == null && string.IsNullOrEmpty(Dei["ItemObject"]))
                {
                    try
                    {
                        // For metadata types the XML is parsed as a type definition, and only the
                        // first definition returned is used.
                        if (IsType)
                        {
                            List<RMetadataObject> objectTypeArray = new List<RMetadataObject>();
                            RMetadataObject.LoadTypeFromXml(LoadMetadataFromXMLMode.FromXMLLoader, XmlNode, objectTypeArray);
                            if (objectTypeArray.Count > 0)
                            {
                                _object = objectTypeArray[0];
                            }
                        }
                        else
                        {
                            // For ordinary objects the factory creates an instance for the type
                            // ID, loads it from XML and marks it new so saving inserts it.
                            _object = RBusinessObjectFactory.Current.CreateObject(LoadedObjectTypeId) as IOverloadedObject;
                            _object.LoadFromXML(XmlNode);
                            _object.New = true;
                            // Keeps the GUID consistent both ways: a GUID from the wrapper
                            // overrides the object's, and otherwise the object's own GUID is
                            // copied back to LoadedObjectGuid.
                            if (!String.IsNullOrWhiteSpace(LoadedObjectGuid))
                            {
                                _object.Guid = LoadedObjectGuid;
                            }
                            else if (!String.IsNullOrWhiteSpace(_object.Guid))
                            {
                                LoadedObjectGuid = _object.Guid;
                            }
                            // The wrapper ID is applied only when the object came out with ID 0.
                            // For example, wrapper ID 7 and object ID 0 give ID 7; in any other
                            // case the object's ID is copied into LoadedObjectId.
                            if ((LoadedObjectId > 0) && ((_object as IBDObjectReference).ID == 0))
                            {
                                (_object as IBDObjectReference).ID = LoadedObjectId;
                            }
                            else
                            {
                                LoadedObjectId = (long)(_object as IBDObjectReference).ID;
                            }
                            // A type mismatch is thrown into the catch below, so it blocks the
                            // item instead of escaping to the caller.
                            if ((_object as IBDObjectReference).TypeID != LoadedObjectTypeId)
                            {
                                throw new Exception("TypeID загруженного объекта   не соответствет типу из XMLWrapper " + (_object as IBDObjectReference).TypeID + "!=" + LoadedObjectTypeId);
                            }

                        }

                    }
                    catch (Exception ex)
                    {
                        // The protocol line uses the error collection text for RGeneralException
                        // and the plain message for other exceptions; the error stored under
                        // "ItemObject" always uses the plain message.
                        string errorMsg = ex.Message;
                        if (ex is RGeneralException)
                        {
                            errorMsg = ((RGeneralException)ex).ErrorCollection.Text;
                        }
                        _object = null;
                        String msg = string.Format("Ошибка загрузки {0} TypeId={1}", ex.Message, LoadedObjectTypeId);
                        AddError("ItemObject", msg);
                        SendProtocolMessage(RProtocolMessageTypes.Error, "Ошибка загрузки " + errorMsg);
                        BlockLoad = true;
                    }
                }
                return _object;
            }
            set
            {
                _object = value;
            }

        }
        /// <summary>
        /// Built once from ItemObject.GetConflicts. If that call throws, the list stays null,
        /// BlockLoad is set, and the next read tries again.
        /// </summary>
        public ObservableCollection<RConflictMember> ConflictList
        {
            get
            {
                if (_conflictList == null && ItemObject != null)
                {
                    try
                    {
                        var confl = ItemObject.GetConflicts();
                        _conflictList = new ObservableCollection<RConflictMember>();
                        foreach (var mem in confl)
                        {
                            // Each conflict is wrapped with an empty name string, keeping its
                            // conflict type and object reference.
                            RConflictMember m = new RConflictMember(mem.ConflictType, "", mem.ObjectReference);
                            _conflictList.Add(m);
                        }
                    }
                    catch (Exception ex)
                    {
                        BlockLoad = true;
                        SendProtocolMessage(RProtocolMessageTypes.Error, "Получение конфликтов у " + ItemObject + "\r\n" + ex);
                    }
                }
                return _conflictList;
            }
        }
        public RObject ConflictObject
        {
            get
            {
                return _conflRObject;
            }
            set
            {
                _conflRObject = value;
                RaisePropertyChanged(() => ConflictObject);
            }
        }
        /// <summary>
        /// Asked of ConflictObject once and cached after the first non-null result, so a later
        /// change to ConflictObject does not refresh it.
        /// </summary>
        public IBankOperation BlockingOperation
        {
            get
            {
                if (_blocingOp == null && _conflRObject != null)
                {
                    _blocingOp = _conflRObject.GetBlockingOperation();
                }
                return _blocingOp;
            }
        }
        public bool Equal
        {
            get { return _equal; }
            set
            {
                _equal = value;
                RaisePropertyChanged(() => Equal);
            }
        }

        #endregion

        #region LoaderProtocol
        /// <summary>
        /// Forwards to the loader when one is attached and always appends to the local log,
        /// prefixed with the first letter of the message type name; for example, Error with "x"
        /// adds the line "E: x".
        /// </summary>
        internal void SendProtocolMessage(RProtocolMessageTypes messType, string protocol)
        {
            if (Loader != null)
            {
                Loader.SendProtocolMessage(messType, protocol);
            }
            string str = messType.ToString().Substring(0, 1);
            _thisProtocol.AppendLine(str + ": " + protocol);
            RaisePropertyChanged(() => ThisProtocol);
        }
        public string ThisProtocol { get { return _thisProtocol.ToString(); } }
        #endregion

        #region Constructors
        /// <summary>
        /// Used when the caller already holds the object's own XML node, type ID and GUID;
        /// ItemObject later builds the object from that node.
        /// </summary>
        public RLoadedItem(XmlNode xmlNode, long loadedObjectTypeId, string guid)
        {
            this.New = true;
            this._xmlNode = xmlNode;
            this.LoadedObjectTypeId = loadedObjectTypeId;
            this.LoadedObjectGuid = guid;
            
        }
        /// <summary>
        /// Parses a wrapper node that holds an Object element and an optional UsedObjects section.
        /// </summary>
        public RLoadedItem(XmlNode wrapperNode)
        {
            Init(wrapperNode);
        }
        /// <summary>
        /// Turns the item into a metadata type entry. The node's TypeID and ID elements give the
        /// identifiers, and the whole node becomes the XML that ItemObject parses.
        /// </summary>
        public void TypeInit(XmlNode typeNode)
        {
            this.New = true;
            try
            {
                IsType = true;
                this.LoadedObjectTypeId = (long)XMLHelper.GetValueDecimal(typeNode, "TypeID");
                this.LoadedObjectId = (long)XMLHelper.GetValueDecimal(typeNode, "ID");
                this._xmlNode = typeNode;

            }
            catch (Exception)
            {
                SendProtocolMessage(RProtocolMessageTypes.Error, "Файл " + FileWrapper.FileName + "  имеет не правильный формат");
            }
        }
        /// <summary>
        /// Reads the identifiers from the Object element's attributes and collects referenced
        /// objects. Any exception is logged as damage and not rethrown, so the item is created with
        /// whatever was read before the failure.
        /// </summary>
        private void Init(XmlNode wrapperNode)
        {
            string attrDeep = XMLHelper.GetAttrSafety(wrapperNode, "Deep");
            if (!string.IsNullOrWhiteSpace(attrDeep))
            {
                Deep = System.Convert.ToInt32(attrDeep);
            }
            this.New = true;
            XmlNode node = wrapperNode.SelectSingleNode("Object");
            if (node == null)
            {
                SendProtocolMessage(RProtocolMessageTypes.Error, "Файл поврежден");
            }
            try
            {
                this.LoadedObjectGuid = XMLHelper.GetAttrSafety(node, "Guid");
                this.LoadedObjectTypeId = (long)XMLHelper.GetAttrDecimal(node, "TypeID", 0);
                this.LoadedObjectId = Convert.ToInt64(XMLHelper.GetAttrSafety(node, "ID"));
                // The first child with non-empty inner XML becomes the object's XML; later
                // children are ignored.
                foreach (Object cNode in node.ChildNodes)
                {
                    XmlNode xCnode = cNode as XmlNode;
                    if ((xCnode != null) && (!string.IsNullOrWhiteSpace(xCnode.InnerXml)))
                    {
                        this._xmlNode = xCnode;
                        break;
                    }
                }
                // Each ObjectRef either reports an export error carried in its GuidError child or
                // becomes a CutObject in UsedObjects.
                XmlNodeList usedObjects = wrapperNode.SelectNodes("UsedObjects/ObjectRef");
                foreach (XmlNode xn in usedObjects)
                {
                    XmlNode guidErrorNode = xn.SelectSingleNode("GuidError");
                    if (guidErrorNode != null)
                    {
                        SendProtocolMessage(RProtocolMessageTypes.Error, "Ссылка на используемый объект выгрузилась с ошибкой " + guidErrorNode.InnerText);
                    }
                    else
                    {
                        long typeId = Convert.ToInt64(XMLHelper.GetAttrDecimal(xn, "TypeID", 0));
                        long id = Convert.ToInt64(XMLHelper.GetAttrDecimal(xn, "ID", 0));

                        // A reference to the loaded object itself is skipped. For example, with
                        // the loaded object at ID 5, TypeID 10, a ref to 5/10 is dropped, while
                        // 5/11 is kept.
                        if (id != LoadedObjectId || typeId != LoadedObjectTypeId)
                        {
                            var guid = XMLHelper.GetAttrSafety(xn, "Guid");
                            CutObject objRef = new CutObject(id, typeId, guid);
                            // Duplicates by ID and TypeID are added only once, and the first
                            // occurrence keeps its tag.
                            if (!UsedObjects.Exists(x => x.ID == objRef.ID && x.TypeID == objRef.TypeID))
                            {
                                // The first child's element name picks the tag: an RRoleBinder is
                                // created empty, while an RObjectLink is loaded from that child's
                                // XML.
                                if (xn.HasChildNodes)
                                {
                                    if (xn.FirstChild.Name == typeof(RRoleBinder).Name)
                                    {
                                        objRef.TagObject = new RRoleBinder();
                                    }
                                    if (xn.FirstChild.Name == typeof(RObjectLink).Name)
                                    {
                                        var tag = new RObjectLink();
                                        tag.LoadFromXML(xn.FirstChild);
                                        objRef.TagObject = tag;
                                    }
                                }
                                UsedObjects.Add(objRef);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                SendProtocolMessage(RProtocolMessageTypes.Error, "Объект поврежден" + ex);
            }
        }
        public RLoadedItem()
        {
        }
        /// <summary>
        /// Parses the XML text and uses its root element as the wrapper node; malformed text makes
        /// LoadXml throw out of the constructor.
        /// </summary>
        public RLoadedItem(string wrapperNodeString)
        {
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(wrapperNodeString);
            Init(xml.DocumentElement);
        }
        #endregion

        /// <summary>
        /// Compares the loaded object with existing conflicting objects and decides how to save it,
        /// setting Action, ConflictObject, the rename, ID-change and blocking flags. Exceptions are
        /// logged and set BlockLoad instead of propagating.
        /// </summary>
        public void AutoResolveObject()
        {

            if (_autoResolved)
            {
                return;
            }
            _autoResolved = true;
            string fileDiscr = FileWrapper == null ? string.Empty : "File=\"" + FileWrapper.FileName + "\"";
            _objDiscr = string.Format("Id= \"{0}\"  TypeId=\"{1}\" Type=\"{2}\"  ", LoadedObjectId, LoadedObjectTypeId, LoadedObjectTypeName);
            // Without an object only the failure is logged and Action keeps its default value;
            // SaveObject then stops with LoadError.
            if (ItemObject == null)
            {
                SendProtocolMessage(RProtocolMessageTypes.Error, (_objDiscr + fileDiscr + " не создан "));
                return;
            }
            try
            {
                _objDiscr += "  Name=\"" + ItemObject.Name + "\" " + fileDiscr;
                SendProtocolMessage(RProtocolMessageTypes.Debug, _objDiscr);
                ConflictObject = null;
                bool sameIdSameName = false;
                bool sameIdSameGuidOtherName = false;
                bool otherIdSameGuidSameName = false;
                // Conflicts are examined in list order, and a break stops at the first exact
                // match, so the flags and ConflictObject reflect only the members seen up to that
                // point.
                foreach (RConflictMember member in ConflictList)
                {
                    SendProtocolMessage(RProtocolMessageTypes.Debug, "Найден конфликт " + member.ConflictType);
                    // For a reserved ID, the saved ID is looked up by GUID with a parameterised
                    // query.
                    if (member.RezervedId)
                    {
                        object realSavedObjId = SqlHelper.ExecuteSelectSimple("Select o23OBID from o23 where  o23GUID= :guid  ", new NamedValue(LoadedObjectGuid, "guid"));
                        long rezervedId;
                        // A numeric result becomes the object's new ID through SetObjectId.
                        if (long.TryParse(realSavedObjId.ToString(), out rezervedId))
                        {
                            SetObjectId(rezervedId);
                        }
                        else if (LoadedObjectTypeId == 616)
                        {
                            // Otherwise, for type 616 only, the query result text replaces the
                            // report's short name, and the old and new names are logged.
                            var prevShortName = (ItemObject as CydaLixReport).ShortName;
                            (ItemObject as CydaLixReport).ShortName = realSavedObjId.ToString();
                            SendProtocolMessage(RProtocolMessageTypes.Debug, "Загружаемый отчет изменил краткое имя" + prevShortName + "=>" + realSavedObjId);
                        }
                    }
                    else
                    {
                        // Same GUID and same ID is the strongest match: it becomes the conflict
                        // object and ends the search.
                        if (member.SameGuid && member.SameId)
                        {
                            if (member.SameName)
                            {
                                sameIdSameName = true;
                            }
                            ConflictObject = member.ConflictObject;
                            break;
                        }
                        // A GUID match alone also picks the conflict object but keeps searching,
                        // so a later exact match can replace it.
                        if (member.SameGuid)
                        {
                            sameIdSameGuidOtherName = true;
                            ConflictObject = member.ConflictObject;
                        }
                        // Same ID and same name ends the search too, except for types 1178 and
                        // 1179, which fall through to the checks below.
                        if (member.SameId && member.SameName && LoadedObjectTypeId != 1178 && LoadedObjectTypeId != 1179)
                        {
                            sameIdSameName = true;
                            ConflictObject = member.ConflictObject;
                            break;
                        }
                        // A bare ID match picks the conflict object only for standard objects and
                        // only if no GUID match was seen earlier.
                        if (member.SameId && !sameIdSameGuidOtherName)
                        {
                            if (LoadedObjectIsStandard == true)
                            {
                                ConflictObject = member.ConflictObject;
                            }
                        }
                        // An ID held by another object, or by an object of another type, blocks
                        // the item unless some conflict object has already been chosen.
                        if (member.SameId || member.IdBusyOtherType)
                        {

                            if (ConflictObject == null)
                            {
                                ObjectNeedChangeId = true;
                                BlockLoad = true;
                                SendProtocolMessage(RProtocolMessageTypes.Error, "Идентификатор занят объектом" + LoadedObjectId + " " + (member.ConflictObject != null ? member.ConflictObject.Name : string.Empty));
                            }
                        }
                        // Only a name clash with a different GUID and ID leads to renaming.
                        if (!member.SameGuid && !member.SameId && member.SameName)
                        {
                            otherIdSameGuidSameName = true;
                        }
                    }
                }
                // SetNextName changes the name and Action becomes Rename, but the checks below can
                // still replace that Action.
                if (otherIdSameGuidSameName)
                {
                    string oldName = ItemObject.Name;
                    ItemObject.SetNextName();
                    SendProtocolMessage(RProtocolMessageTypes.Debug, "Объект переименован " + oldName + "=>" + ItemObject.Name);
                    Action = LoadAction.Rename;
                }

                // With no conflict object the item is simply loaded; for example, a name clash
                // alone ends as a renamed object with Action Load.
                if (ConflictObject == null)
                {
                    Action = LoadAction.Load;
                }
                else
                {
                    // Equal is reset here and not set again below, so the branch under !Equal
                    // always runs when a conflict object exists.
                    Equal = false;
                    if (sameIdSameName)
                    {
                        // Same ID and same name disable the item for the user; the merge below
                        // still runs and then changes Action to Megre.
                        UserDisabled = true;
                        Action = LoadAction.Load;
                    }
                    if (!Equal)
                    {
                        // An object held by a bank operation is not merged; its operation, user
                        // and workstation are logged, and BlockLoad is set.
                        if (BlockingOperation != null)
                        {

                            string str = null; string bu = null; string wp = null;
                            try
                            {
                                // Each detail is read inside its own try, so a failed lookup still
                                // lets the blocking warning be logged with whatever was read.
                                bu = BlockingOperation.User.Name;
                                wp = BlockingOperation.WorkPlace.WorkPlaceName;
                                str = BlockingOperation.TypicalOperation.Name;
                            }
                            catch (Exception ex)
                            {
                                SendProtocolMessage(RProtocolMessageTypes.Warning, string.Format("Ошибка чтения параметов блокирующей операции  Id=({0}) {1}", BlockingOperation.ID, ex));
                            }
                            SendProtocolMessage(RProtocolMessageTypes.Warning, string.Format("Oбъект блокирован операцией  ({0}){1} операционист «{2}», рабочая станция «{3}»", BlockingOperation.ID, str, bu, wp));
                            BlockLoad = true;
                        }
                        else
                        {
                            // Otherwise the existing object is put into edit mode and takes the
                            // loaded object's data in Replace mode, and SaveObject later saves
                            // that merged object.
                            ConflictObject.IsEditMode = true;
                            ConflictObject.Merge(ItemObject, MergeMode.Replace);
                            Action = LoadAction.Megre;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SendProtocolMessage(RProtocolMessageTypes.Error, "Ошибка  " + ex.Message);
                BlockLoad = true;
            }
        }
        /// <summary>
        /// Assigns either the given ID or the next free one from GetNextID, whose argument is the
        /// standard flag, taken as false when unknown. Failures are logged as warnings and leave
        /// the ID unchanged.
        /// </summary>
        private  void SetObjectId(long? newxtId = null)
        {
            try
            {
                if (newxtId == null)
                {
                    newxtId = (long)(ItemObject as RObject).GetNextID(LoadedObjectIsStandard ?? false);
                }
                // The ID is assigned while New is temporarily true, and the previous New value is
                // then put back.
                bool oldNew = ItemObject.New;
                ItemObject.New = true;
                ItemObject.ID = (decimal)newxtId;
                ItemObject.New = oldNew;
                SendProtocolMessage(RProtocolMessageTypes.Debug, "Объект изменит идентификатор " + LoadedObjectId + "=>" + newxtId);
            }
            catch (Exception ex)
            {
                SendProtocolMessage(RProtocolMessageTypes.Warning, "    " + ex.Message);
            }
        }
        /// <summary>
        /// Saves the item at most once. AutoResolveObject runs first, then the blocking checks in
        /// this order: BlockLoad, UserDisabled, missing object, errors in the recovery list. Result
        /// records where it stopped or how it was saved.
        /// </summary>
        public void SaveObject(QUARATOR.Common.IRSaveProvider prov, bool ignoreValidateError = false)
        {
            if (SaveCalled)
            {
                return;
            }
            SaveCalled = true;
            AutoResolveObject();
            if (BlockLoad && !ignoreValidateError)
            {
                Result = LoadResult.LoadValidationBlocked;
                return;
            }
            if (UserDisabled)
            {
                Result = LoadResult.LoadUserBlocked;
                return;
            }
            if (ItemObject == null)
            {
                Result = LoadResult.LoadError;
                SendProtocolMessage(RProtocolMessageTypes.Error, "Ошибка ItemObject == null ");
                return;
            }

            try
            {
                // Any recovery entry with an error blocks the whole save, except entries whose
                // previous reference has TypeID 102.
                List<RecoveryObjectStruct> recoveryObject = GetRecoveryObjectStructList(prov);
                foreach (RecoveryObjectStruct reObjStruct in recoveryObject)
                {
                    if (reObjStruct.PrevObjectRef.TypeID != 102 && !string.IsNullOrEmpty(reObjStruct.Error))
                    {
                        SendProtocolMessage(RProtocolMessageTypes.Error, string.Format("Объект ID={0} TypeID={1} {2}", reObjStruct.PrevObjectRef.ID, reObjStruct.PrevObjectRef.TypeID, reObjStruct.Error));
                        BlockLoad = true;
                        Result = LoadResult.LoadValidationBlocked;
                        return;
                    }
                }
                // Load path: the loaded object gets its used objects restored, takes a new ID if
                // needed, is saved, and its GUID is recorded unless it is a metadata type.
                if (Action == LoadAction.Load)
                {
                    ItemObject.RecoveryUsedObjects(recoveryObject, prov);
                    if (ObjectNeedChangeId)
                    {
                        SetObjectId();
                    }
                    ItemObject.Save(prov);
                    SavedObjectId = Convert.ToInt64(ItemObject.ID);
                    if (!IsType)
                    {
                        GuidService.SaveGuidStatic(ItemObject as RObject, prov);
                    }
                    Result = LoadResult.LoadOk;
                    SendProtocolMessage(RProtocolMessageTypes.Debug, _objDiscr + " сохранен");
                }
                else
                {

                    // Otherwise (Megre or Rename) the conflict object is saved whenever Equal is
                    // false or objects need restoring, and Result becomes Reload.
                    if (!Equal || recoveryObject.Count > 0)
                    {
                        if (ObjectNeedChangeId)
                        {
                            SetObjectId();
                        }
                        ConflictObject.RecoveryUsedObjects(recoveryObject, prov);
                        ConflictObject.Save(prov);
                        SavedObjectId = Convert.ToInt64(ConflictObject.ID);
                        Result = LoadResult.Reload;
                        SendProtocolMessage(RProtocolMessageTypes.Debug, "Объект заменен");
                    }
                    else
                    {
                        SendProtocolMessage(RProtocolMessageTypes.Debug, "Объект не нуждается в сохранении");
                        Result = LoadResult.ObjectDontNeedSave;
                    }
                    // The loaded GUID is linked to the conflict object's identifier and type even
                    // when nothing was saved, so later loads find this object by GUID.
                    if (!IsType && !string.IsNullOrWhiteSpace(LoadedObjectGuid))
                    {
                        GuidService.SaveGuidStatic(LoadedObjectGuid, ConflictObject.IdentifierObject, ConflictObject.TypeID, prov);
                    }

                }

            }
            catch (RGeneralException ex)
            {
                Result = LoadResult.LoadError;
                SendProtocolMessage(RProtocolMessageTypes.Error, "Ошибка сохранения " + ex.ErrorCollection.Text);
            }
            catch (Exception ex)
            {
                Result = LoadResult.LoadError;
                SendProtocolMessage(RProtocolMessageTypes.Error, "Ошибка сохранения " + ex);
            }
        }
        /// <summary>
        /// Validates the object that Action selects and turns the results into protocol lines. It
        /// has effect only after AutoResolveObject has set Action and before SaveObject checks
        /// BlockLoad.
        /// </summary>
        public void ValidateObject(QUARATOR.Common.IRSaveProvider prov)
        {
            IOverloadedObject ovObj = null;
            switch (Action)
            {
                case LoadAction.Load:
                    ovObj = ItemObject;
                    break;
                case LoadAction.Megre:
                    ovObj = ConflictObject;
                    break;
                // Renamed items, and any other Action value, are not validated at all.
                case LoadAction.Rename:
                default:
                    return;
            }
            var collection = ovObj.Validate(prov);

            if (collection.Count > 0)
            {
                foreach (var err in collection)
                {
                    RProtocolMessageTypes prType;
                    if (err.IsError)
                    {
                        prType = RProtocolMessageTypes.Error;
                    }
                    else
                    {
                        prType = RProtocolMessageTypes.Warning;
                    }
                    SendProtocolMessage(prType, err.Text);
                    // Each error entry blocks the item, while warnings are only logged; several
                    // errors simply repeat the same flag changes.
                    if (err.IsError)
                    {
                        Result = LoadResult.LoadValidationBlocked;
                        BlockLoad = true;
                    }
                }
                // The summary warning also appears when BlockLoad was already set before
                // validation, even if every entry was only a warning.
                if (BlockLoad)
                {
                    SendProtocolMessage(RProtocolMessageTypes.Warning, "Oбъект блокирован из за ошибок валидации");
                }
            }
        }
    }
}

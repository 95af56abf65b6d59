/*
 * Base business object that adds to RObjectReference a name, lazily built related collections
 * (object links, restrictions, external-system subscriptions, routes), additional info, a cached
 * blocked flag, and hooks for save, delete, audit and XML. Most state lives in keyed slots read
 * and written through GetField/SetField. Each slot is identified by a private static sentinel
 * object. The collections are created on first access under SyncObject with a double check,
 * dropped again by OnRefresh, and consulted by NeedToSave/IsObjectNeedToSave and VirtSave, which
 * look only at collections that already exist. Deletion removes links and restrictions before the
 * base delete and then records an ObjectDeleted event, while static helpers read and write XML
 * element text and route object creation through the business object factory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using QUARATOR.AddInfo;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Core.Role;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Core.Base.ObjectUsingMode;
using QUARATOR.Core.Base.XmlSerialize;
using QUARATOR.Core.Event;
using QUARATOR.Core.Exceptions;
using QUARATOR.Core.Metadata.ApplicationMetadata.ConflictSupport;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Core.Metadata.Reflection.TypeDescription;
using QUARATOR.Core.Metadata.StandardCollection;
using QUARATOR.Core.MetadataTree;
using QUARATOR.Core.OperationEngine.Internal.Service;
using QUARATOR.Core.RestrictionsEngine;
using QUARATOR.Unity.Core;

namespace QUARATOR.Common
{
    /// <summary>
    /// Базовый класс для объектов
    /// </summary>
    [KnownType(typeof(RObjectLinkCollection))]
    [KnownType(typeof(RObjectLinkCollectionEmpty))]
    [KnownType(typeof(RObjectRouteCollection))]
    [KnownType(typeof(RObjectRoute))]
    [KnownType(typeof(RObjectLink))]
    [KnownType(typeof(RObjectRouteCollectionEmpty))]
    [DataContract]
    public class RObject : RObjectReference, IOverloadedObject, IName
    {
        /// <summary>
        /// Names of the object's properties as its change notifications give them
        /// </summary>
        public static class PropertyName
        {
            /// <summary>
            /// Matches the name that OnRefresh leaves out of its notifications. OnRefresh compares
            /// against its own literal, case-insensitively, rather than this constant.
            /// </summary>
            public const string Deleted = "Deleted";
        }

        /// <summary>
        /// The ID of an object not yet written to the database
        /// </summary>
        public const decimal EmptyID = 0;

        /// <summary>
        /// Each KEY_ object is only an identity key for one GetField/SetField slot. The reference
        /// itself carries no data, so each key must stay a distinct instance.
        /// </summary>
        private static readonly object KEY_SAFETYNAME = new object();
        private static readonly object KEY_OBJECTLINKCOLLECTION = new object();
        private static readonly object KEY_OBJECTRESTRICTIONCOLLECTION = new object();
        private static readonly object KEY_EXTERNALSYSTEMSUBSCRIBECOLLECTION = new object();
        private static readonly object KEY_OBJECTROUTECOLL = new object();
        private static readonly object KEY_ADDINFO = new object();
        private static readonly object KEY_ISBLOCKED = new object();

        /// <summary>
        /// Kept as a plain field rather than a keyed slot. The Name setter stores null or
        /// whitespace here as String.Empty.
        /// </summary>
        private String m_sName;
        
        /// <summary>
        /// Caches the SafetyName result. Null means nothing is cached, and the Name setter resets
        /// it to null.
        /// </summary>
        protected String m_SafetyName
        {
            get { 
                return GetField<string>(KEY_SAFETYNAME); 
            }
            set { 
                SetFieldString(KEY_SAFETYNAME, value); 
            }
        }
        
        #region Поля

        /// <summary>
        /// Backing slot for ObjectLinkCollection. It is null until first access and becomes null
        /// again after OnRefresh, so save checks can tell whether links were ever materialised.
        /// </summary>
        [Relationship(RelationshipType.Dependency)]
        private IObjectLinkCollection m_ObjectLinkCollection
        {
            get
            {
                return GetField<IObjectLinkCollection>(KEY_OBJECTLINKCOLLECTION);
            }
            set
            {
                this.SetField(KEY_OBJECTLINKCOLLECTION, value);
            }
        }
        
        /// <summary>
        /// Backing slot for ObjectRestrictionCollection. It is null until first access or after
        /// OnRefresh.
        /// </summary>
        [Relationship(RelationshipType.Dependency)]
        private RObjectRestrictionCollection m_ObjectRestrictionCollection
        {
            get
            {
                return GetField<RObjectRestrictionCollection>(KEY_OBJECTRESTRICTIONCOLLECTION);
            }
            set
            {
                this.SetField(KEY_OBJECTRESTRICTIONCOLLECTION, value);
            }
        }
        
        /// <summary>
        /// Backing slot for ExternalSystemSubscribeCollection. It is cleared by OnRefresh and also
        /// by VirtOnCommit.
        /// </summary>
        [Relationship(RelationshipType.Dependency)]
        private IExternalSystemSubscribeObjectCollection m_ExternalSystemSubscribeCollection
        {
            get
            {
                return GetField<IExternalSystemSubscribeObjectCollection>(KEY_EXTERNALSYSTEMSUBSCRIBECOLLECTION);
            }
            set
            {
                this.SetField(KEY_EXTERNALSYSTEMSUBSCRIBECOLLECTION, value);
            }
        }
        
        /// <summary>
        /// Backing slot for RObjectRouteColl. It is null until first access or after OnRefresh.
        /// </summary>
        [Relationship(RelationshipType.Dependency)]
        private IObjectRouteCollection m_ObjectRouteCollection
        {
            get
            {
                return GetField<IObjectRouteCollection>(KEY_OBJECTROUTECOLL);
            }
            set
            {
                this.SetField(KEY_OBJECTROUTECOLL, value);
            }
        }

        /// <summary>
        /// The AddInfo getter returns this slot after calling AddInfoFactory.MadeTree when the slot
        /// is null. Save and change checks read the slot directly so they never trigger that build.
        /// </summary>
        private RAddInfo addInfo
        {
            get
            {
                return GetField<RAddInfo>(KEY_ADDINFO);
            }
            set
            {
                this.SetField(KEY_ADDINFO, value);
            }
        }
        #endregion

        #region Конструкторы

        /// <summary>
        /// Конструктор
        /// </summary>
        public RObject()
        {
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="bNew">Новый</param>
        public RObject(Boolean bNew)
            : this()
        {
            New = bNew;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="id"></param>
        public RObject(Decimal id)
            : base(id)
        {
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        public RObject(Decimal id, String name)
            : this(id)
        {
            Name = name;
        }

        /// <param name="id"></param>
        /// <param name="type"></param>
        public RObject(Decimal id, Int64 type)
            : base(id, type)
        {
        }

        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <param name="name"></param>
        public RObject(Decimal id, Int64 type, String name)
            : this(id, type)
        {
            Name = name;
        }

        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <param name="name"></param>
        /// <param name="isLoaded"></param>
        internal RObject(Decimal id, Int64 type, String name, Boolean isLoaded)
            : this(id, type)
        {
            _IsLoad = isLoaded;
            Name = name;
        }

        /// <summary>
        /// Конструктор для объектов без идентификатора
        /// </summary>
        /// <param name="usingMode">Режим его использования</param>
        public RObject(ObjectUsingMode usingMode) : base(usingMode) {}

        /// <summary>
        /// Конструктор для объектов без типа
        /// </summary>
        /// <param name="id">Идентификатор объекта</param>
        /// <param name="usingMode">Режим его использования</param>
        public RObject(Decimal id, ObjectUsingMode usingMode) : base(id, usingMode) {}

        /// <summary>
        /// Конструктор для объектов с типом
        /// </summary>
        /// <param name="id">Идентификатор объекта</param>
        /// <param name="typeID">Идентификатор типа</param>
        /// <param name="usingMode">Режим его использования</param>
        public RObject(Decimal id, Int64 typeID, ObjectUsingMode usingMode) : base(id, typeID, usingMode) { }

        #endregion

        #region Свойства

        /// <summary>
        /// Tri-state cache: null means not yet computed. A computed value is stored boxed in the
        /// keyed slot and unboxed on read.
        /// </summary>
        private Boolean? _isBlocked {
            get {
                Boolean? result = null;
                var val = GetField(KEY_ISBLOCKED);
                if (val != null) {
                    result = (Boolean) val;
                }
                return result;
            }
            set {
                if (value == null) {
                    SetField(KEY_ISBLOCKED, null);
                } else {
                    SetField(KEY_ISBLOCKED, value.Value);
                }    
            }
        }
        
        /// <summary>
        /// Состояние бух. операции
        /// </summary>
        [XmlIgnore]
        public bool IsBlocked {
            get {
                var val = _isBlocked;
                if (!val.HasValue)
                {
                       // The first read runs GetBlockingOperation, which executes a service and
                       // may fetch an operation. The true/false result is then kept until
                       // ResetIsBlocked clears it.
                       _isBlocked = GetBlockingOperation() != null;
                }
                     
                return _isBlocked.Value;
            }
        }

        /// <summary>
        /// Clearing the cache and raising the notification makes listeners re-read IsBlocked, which
        /// then recomputes through GetBlockingOperation.
        /// </summary>
        protected void ResetIsBlocked() {
            _isBlocked = null;
            RaisePropertyChanged(() => IsBlocked);
        }

        #region INamed Members

        /// <summary>
        /// Returns the raw m_sName without CheckLoad when it is non-empty, and falls back to Name
        /// (which loads) only when it is null or empty. An unloaded object built with name "X"
        /// therefore answers "X" without loading.
        /// </summary>
        String IName.Name
        {
            get
            {
                String strName = m_sName;
                if ((strName == null) || (strName == String.Empty))
                    strName = Name;
                return strName;
            }
        }
        
        /// <summary>
        /// Название
        /// </summary>
        [RValidateProperty()]
        [DataMember]
        public String Name
        {
            get
            {
                // Routes through the virtual VirtGetName. In the base version this means CheckLoad
                // followed by m_sName.
                return VirtGetName();
            }
            set
            {
                String oldName = m_sName;
                // Null, empty and whitespace-only values are all stored as String.Empty, so "  "
                // becomes "". A previous null followed by "" therefore counts as a change.
                m_sName = (String.IsNullOrWhiteSpace(value) ? String.Empty : value);
                // Clearing the cache lets a placeholder cached after an earlier failure be
                // replaced on the next SafetyName read.
                m_SafetyName = null;

                // Если свойства имеют одинаковые значения, то мы не вызываем обработчик событий
                // тем самым мы сохраняем состояние объекта (если он был изменен)
                if (oldName != m_sName)
                {
                    // The notifications for Name and SafetyName are raised before the
                    // OnNameChanged hook runs.
                    NotifyPropertyChanged(()=>Name);
                    NotifyPropertyChanged(()=>SafetyName);
                    OnNameChanged();
                }
            }
        }

        /// <summary>
        /// Called only when the stored name actually changes.
        /// </summary>
        protected virtual void OnNameChanged() { }

        protected virtual String VirtGetName()
        {
            CheckLoad();
            return m_sName;
        }

        /// <summary>
        /// Безопасное свойство Name (не выкидывает исключение если
        /// при обращении у подчиненного объекта пропал родитель)
        /// </summary>
        [XmlIgnore]
        public String SafetyName
        {
            get
            {
                String name = m_SafetyName;

                if (m_SafetyName == null)
                {
                    // A successful read is not cached, so every call re-reads Name. If Name
                    // throws, the exception goes to the protocol and the placeholder "Не найдена"
                    // is cached and returned until the Name setter clears it.
                    try
                    {
                        name = Name;
                    }
                    catch (Exception e)
                    {
                        m_SafetyName = "Не найдена";
                        name = m_SafetyName;
                        REnvironment.Current.Protocol.PutExceptionMessage(e);
                    }
                }
                return name;
            }
        }

        #endregion
        
        /// <summary>
        /// Коллекция ссылок на объекты
        /// </summary>
        [XmlIgnore]
        [DataMember]
        public IObjectLinkCollection ObjectLinkCollection
        {
            get
            {
                // Double-checked: the outer test avoids the lock, and the inner test repeats it
                // because another thread may have filled the slot meanwhile. TypeID 0 gives an
                // empty collection, and a New object's collection is created without Load. Each
                // loaded link has its Owner set to this object.
                if (m_ObjectLinkCollection == null)
                    lock (SyncObject)
                    {
                        if (m_ObjectLinkCollection == null)
                        {
                            if (TypeID != 0)
                            {
                                IObjectLinkCollection pOLs = new RObjectLinkCollection(this);
                                if (!New)
                                    pOLs.Load();
                                foreach (RObjectLink link in pOLs)
                                    link.Owner = this;
                                m_ObjectLinkCollection = pOLs;
                            }
                            else
                            {
                                m_ObjectLinkCollection = new RObjectLinkCollectionEmpty();
                            }
                        }
                    }
                return m_ObjectLinkCollection;
            }
            private set { }
        }        

        /// <summary>
        /// Коллекция подписок внешних систем на объект
        /// </summary>
        [XmlIgnore]
        public IExternalSystemSubscribeObjectCollection ExternalSystemSubscribeCollection
        {
            get
            {
                // Reads the slot into a local, and re-reads it under the lock. SubscribedObject is
                // assigned before Load, and the slot is filled only after Load returns, so if Load
                // throws the slot stays null and the next access tries again.
                var result = m_ExternalSystemSubscribeCollection;
                
                if (result == null)
                    lock (SyncObject)
                    {
                        result = m_ExternalSystemSubscribeCollection;
                        if (result == null)
                        {
                            result = ServiceLocator.Instance.Resolve<IExternalSystemSubscribeObjectCollection>();
                            result.SubscribedObject = this;                            
                            result.Load();
                            m_ExternalSystemSubscribeCollection = result;
                        }
                    }
                return result;
            }
        }

        /// <summary>
        /// Коллекция ограничений объекта
        /// </summary>
        [DataMember]
        [XmlIgnore]
        public RObjectRestrictionCollection ObjectRestrictionCollection
        {
            get
            {
                // Same lazy pattern as the subscriptions. Unlike links and routes, restrictions
                // are loaded regardless of New or TypeID.
                RObjectRestrictionCollection result = m_ObjectRestrictionCollection;
                if (result == null)
                    lock (SyncObject)
                    {
                        result = m_ObjectRestrictionCollection;
                        if (result == null)
                        {
                            result = new RObjectRestrictionCollection(this);
                            result.Load();
                            m_ObjectRestrictionCollection = result;
                        }
                    }
                return result;
            }
        }
        
        /// <summary>
        /// Коллекция маршрутов объекта
        /// </summary>
        [XmlIgnore]
        [DataMember]
        public IObjectRouteCollection RObjectRouteColl
        {
            get {
                // Mirrors ObjectLinkCollection: TypeID 0 gives an empty route collection, New
                // objects skip Load, and each loaded route gets objOwner set to this object.
                if (m_ObjectRouteCollection == null)
                    lock (SyncObject)
                    {
                        if (m_ObjectRouteCollection == null)
                        {
                            if (TypeID != 0)
                            {
                                IObjectRouteCollection pOLs = new RObjectRouteCollection(this);
                                if (!New)
                                    pOLs.Load();
                                foreach (RObjectRoute route in pOLs)
                                    route.objOwner = this;
                                m_ObjectRouteCollection = pOLs;
                            }
                            else
                            {
                                m_ObjectRouteCollection = new RObjectRouteCollectionEmpty();
                            }
                        }
                    }
                return m_ObjectRouteCollection;
            }
            private set { }
        }
        #endregion 

        #region Реализация абстрактных методов

        /// <summary>
        /// Drops the four collection slots so the next access rebuilds them; addInfo and the
        /// blocked cache are kept. It then raises a notification for every public property found by
        /// reflection except one named "Deleted", compared case-insensitively.
        /// </summary>
        protected override void OnRefresh()
        {
            base.OnRefresh();
            m_ExternalSystemSubscribeCollection = null;
            m_ObjectLinkCollection = null;
            m_ObjectRestrictionCollection = null;
            m_ObjectRouteCollection = null;
            Type type = GetType();
            PropertyInfo[] props = type.GetProperties();

            for (int i = 0; i < props.Length; i++)
            {
                if (String.Compare(props[i].Name, "Deleted", true) != 0)
                {
                    NotifyPropertyChanged(props[i].Name);
                }
            }
        }

        /// <summary>
        /// Необходимо ли сохранение
        /// </summary>
        [XmlIgnore]
        public override Boolean NeedToSave
        {
            get
            {
                // Links are checked here and not in IsObjectNeedToSave. The slot is read directly
                // so that asking never loads the collection.
                IRCollection pTempObjLinks = m_ObjectLinkCollection;
                
                if (base.NeedToSave) return true;
                if(pTempObjLinks != null && pTempObjLinks.Changed) return true;

                return false;
            }
        }

        /// <summary>
        /// Необходимо ли сохранение объекта
        /// </summary>
        [XmlIgnore]
        public override Boolean IsObjectNeedToSave
        {
            get
            {
                // Returns true at the first changed part, checking base, restrictions, addInfo,
                // subscriptions and routes in that order, and only for parts already created. Once
                // addInfo is known to be non-null, the AddInfo getter used here will not rebuild
                // it.
                var result = base.IsObjectNeedToSave;
                if (result)
                    return true;

                result = (m_ObjectRestrictionCollection != null && m_ObjectRestrictionCollection.Changed);
                if (result)
                    return true;

                result = (addInfo != null && this.AddInfo.Changed);
                if (result)
                    return true;

                result = (m_ExternalSystemSubscribeCollection != null && m_ExternalSystemSubscribeCollection.Changed);
                if (result)
                    return true;

                result = (m_ObjectRouteCollection != null && m_ObjectRouteCollection.Changed);
                if (result)
                    return true;

                return result;
            }
        }

        /// <summary>
        /// The overloads differ only in what they pass to SetEvent. Missing parent IDs become 0,
        /// and the overloads without IDs use this object's ID and TypeID.
        /// </summary>
        protected void SetEvent_AddObject(IRSaveProvider provider, Decimal objectID, Decimal objectTypeID)
        {
            base.SetEvent(provider, REventType.ObjectAdded, objectID, objectTypeID, 0);
        }

        protected void SetEvent_AddObject(IRSaveProvider provider)
        {
            SetEvent_AddObject(provider, 0);
        }

        protected void SetEvent_AddObject(IRSaveProvider provider, Decimal parentObjectID)
        {
            SetEvent(provider, REventType.ObjectAdded, ID, TypeID, parentObjectID);
        }

        protected void SetEvent_AddObject(IRSaveProvider provider, Decimal objectID, Decimal objectTypeID, Decimal parentObjectID)
        {
            SetEvent(provider, REventType.ObjectAdded, objectID, objectTypeID, parentObjectID);
        }

        protected void SetEvent_ModifyObject(IRSaveProvider provider, Decimal objectID, Decimal objectTypeID)
        {
            SetEvent(provider, REventType.ObjectModified, objectID, objectTypeID, 0);
        }

        protected void SetEvent_ModifyObject(IRSaveProvider provider)
        {
            SetEvent(provider, REventType.ObjectModified, ID, TypeID, 0);
        }


        protected void SetEvent_ModifyObject(IRSaveProvider provider, Decimal objectID, Decimal objectTypeID, Decimal parentObjectID)
        {
            SetEvent(provider, REventType.ObjectModified, objectID, objectTypeID, parentObjectID);
        }


        /// <summary>
        /// A null owner gives parent ID 0.
        /// </summary>
        protected internal void SetEvent_ModifyObject(IRSaveProvider provider, IObject ownerObject)
        {
            SetEvent(provider, REventType.ObjectModified, ID, TypeID, ownerObject != null ? ownerObject.ID : 0 );
        }



        protected void SetEvent_DeleteObject(IRSaveProvider provider, Decimal objectID, Decimal objectTypeID)
        {
            SetEvent(provider, REventType.ObjectDeleted, objectID, objectTypeID, 0);
        }

        protected void SetEvent_DeleteObject(IRSaveProvider provider)
        {
            SetEvent(provider, REventType.ObjectDeleted, ID, TypeID, 0);
        }
        
        /// <summary>
        /// Only links already materialised are marked New. If the collection was never accessed,
        /// nothing is changed here.
        /// </summary>
        protected override void VirtCreateNewAsCopy()
        {
            base.VirtCreateNewAsCopy();

            IRCollection pTempColl = m_ObjectLinkCollection;
            if (pTempColl != null)
            {
                foreach (IObjectLink link in m_ObjectLinkCollection)
                {
                    link.New = true;
                }
            }
        }

        /// <summary>
        /// Discards the subscription collection after commit and announces the change, so the next
        /// access resolves and loads a fresh one.
        /// </summary>
        protected override void VirtOnCommit()
        {
            if (m_ExternalSystemSubscribeCollection != null)
            {
                m_ExternalSystemSubscribeCollection = null;
                NotifyPropertyChanged(() => ExternalSystemSubscribeCollection);
            }

            base.VirtOnCommit();
        }
        
        /// <summary>
        /// The base save runs first. Outside XML save mode, links and restrictions are saved only
        /// if created and changed, addInfo only if built, and subscriptions whenever created, with
        /// no Changed check. Dynamic properties are saved in both modes.
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            base.VirtSave(pConnection);

            if (!SavedPropColl.IsXmlSave)
            {
                SaveLinks(pConnection);
                SaveRestrictions(pConnection);
                if (addInfo != null)
                    this.AddInfo.Save(pConnection);

                if (m_ExternalSystemSubscribeCollection != null) {
                    m_ExternalSystemSubscribeCollection.Save(pConnection);
                }
            }
            SaveDynamicProperties(pConnection);
        }
        
        /// <summary>
        /// Получить блокирующую операцию
        /// </summary>
        /// <returns></returns>
        public IBankOperation GetBlockingOperation() {
            // An OperationID of 0 means no blocking operation and yields null. Each call runs the
            // service again; only IsBlocked caches the answer.
            IBankOperation result = null;
            var service = new RGetBlockingOperationService(this);
            service.Execute();
            
            if(service.OperationID != 0)
            {
                result = (IBankOperation)RBusinessObjectFactory.Current.GetObject((decimal)service.OperationID, typeof(IBankOperation));
            }
            return result;
        }
        
        protected override sealed void VirtSaveForAudit(IRSaveProvider pConnection)
        {
            if (CheckToAudit(pConnection))
            {
                try
                {
                    // Runs only when CheckToAudit passes. The in-memory audit dictionary is
                    // updated to auditable even if this call throws and the exception is
                    // swallowed.
                    RSaveAuditObjectAdapter serv = new RSaveAuditObjectAdapter(this.ID, this.TypeID, Name, true);
                    serv.Execute();
                }
                    //Если процедура вернула ошибку, то мы можем проигнорировать эту ошибку и продолжить выполнение программы
                catch (Exception)
                { }
                //Обновляем статус аудита объекта в памяти
                RAuditableObjectsDictionary.UpdateAuditDictionaryByNewAuditObject(new RAuditableObjectWithFlag()
                {
                    TypeID = this.TypeID,
                    ID = this.ID,
                    IsAuditable = true
                });
            }
        }

        /// <summary>
        /// Сохранить ограничения
        /// </summary>
        /// <param name="provider"></param>
        protected void SaveRestrictions(IRSaveProvider provider)
        {
            // Skipped when the collection was never created or has no changes.
            if (m_ObjectRestrictionCollection != null && m_ObjectRestrictionCollection.Changed)
            {  
                m_ObjectRestrictionCollection.Save(provider);
            }
        }

        /// <summary>
        /// Сохранить ссылки
        /// </summary>
        /// <param name="provider"></param>
        protected void SaveLinks(IRSaveProvider provider)
        {
            // Skipped when links were never created or nothing in them changed.
            IRCollection pTempColl = m_ObjectLinkCollection;
            if (pTempColl != null )
            {
                if (pTempColl.Changed)
                {
                    pTempColl.Save(provider);                    
                }
            }
        }

        protected override void VirtDelete(IRSaveProvider provider)
        {
            // Unlike VirtSave, this path uses the public getters, so links and restrictions are
            // loaded first if needed. In XML delete mode they are left alone, but the base delete
            // and the ObjectDeleted event still happen.
            if (!SavedPropColl.IsXmlDelete)
            {
                if (ObjectLinkCollection.Count > 0)
                {
                    foreach (RObjectLink link in ObjectLinkCollection)
                    {
                        link.Delete(provider);
                    }
                }

                if (ObjectRestrictionCollection.Count > 0)
                {
                    foreach (RObjectRestriction link in ObjectRestrictionCollection)
                    {
                        link.Delete(provider);
                    }
                }
            }

            base.VirtDelete(provider);
            // Recorded after the base delete, with this object's ID and TypeID and parent 0.
            SetEvent_DeleteObject(provider, this.ID, (Decimal)TypeID);
        }

        protected override sealed void VirtDeleteForAudit(IRSaveProvider pConnection)
        {
            RAuditableObjectWithFlag obj = new RAuditableObjectWithFlag() { New = true, TypeID = this.TypeID, ID = this.ID, Name = String.Empty, DecIsAuditable = 2 };
            obj.Save(pConnection);
        }

        /// <summary>
        /// Loads dynamic property items when a provider exists.
        /// </summary>
        protected override void VirtFullLoad()
        {
            base.VirtFullLoad();
            if (DynamicPropertiesProvider != null)
            {
                DynamicPropertiesProvider.LoadAllItems();
            }

            // The empty if-bodies serve only to run the lazy getters for links, restrictions and
            // routes so they are loaded here. Subscriptions and AddInfo are not touched.
            if (ObjectLinkCollection != null)
                { }
            if (ObjectRestrictionCollection != null)
                { }
            if(RObjectRouteColl != null)
                { }
        }

        #endregion

        #region Методы
        
        public static IObject CallFactory(Decimal id, Int64 typeID, Type type)
        {
            RBusinessObjectFactory factory = RBusinessObjectFactory.Current;

            // A nonzero typeID creates the object by ID and type ID; otherwise the CLR type
            // decides. RObjectCollection passes 0 when its read definition names no type column.
            return typeID != 0 ? factory.CreateObject(id, typeID) : factory.CreateObject(id, type);
        }

        internal static IObject CallFactory(IObject obj)
        {
            return RBusinessObjectFactory.Current.GetObject(obj);
        }

        #endregion
        
        /// <summary>
        /// Возвращает или задает наборы объектов, которые можно привязать как дополнительную информацию
        /// </summary>
        [XmlIgnore]
        public RAddInfo AddInfo { get {
                // The tree is built only for TypeID > 0. For other objects the slot is returned as
                // it is, which is null unless it was assigned.
                if (addInfo == null && TypeID > 0)
                {
                    AddInfoFactory.MadeTree(this);
                }
                return addInfo;
            }
            set
            {
                addInfo = value;
            }
        }

        /// <summary>
        /// Получить значение параметра
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public static String GetParamValueXML(XmlDocument doc, String xpath)
        {
            // Returns the text only when the first matched node's first child is a text node. For
            // example, <a>5</a> gives "5", while <a/>, <a><b/></a> or no match give String.Empty.
            XmlNode node = doc.SelectSingleNode(xpath);
            if (node == null) return String.Empty;
            XmlNode valnode = node.FirstChild;
            if (valnode == null || valnode.NodeType != XmlNodeType.Text) return String.Empty;
            return valnode.Value;
        }

        /// <summary>
        /// Получить список значений параметров, помеченных одинаковыми тегами, т.е. элемент - массив
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public static List<String> GetParamValuesXML(XmlDocument doc, String xpath)
        {
            // Applies the same first-child text rule to each match. Nodes without a text first
            // child add nothing, so the list can be shorter than the match count.
            List<String> retvalue = new List<string>();
            XmlNodeList list = doc.SelectNodes(xpath);

            if (list != null)
                foreach (XmlNode node in list)
                {
                    XmlNode valnode = node.FirstChild;
                    if (valnode != null && valnode.NodeType == XmlNodeType.Text)
                        retvalue.Add(valnode.Value);
                }
            return retvalue;
        }

        /// <summary>
        /// Задать список значений параметров, помеченных одинаковыми тегами, т.е. элемент - массив
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public static XmlDocument SetParamValuesXML(XmlDocument doc, String xpath, List<String> arrvalues)
        {
            // Treats the path as '/'-separated child element names, not full XPath. Missing
            // intermediate elements are created. At the last name, every existing child with that
            // name is removed and one element per value is appended. For example, "Root/P" with
            // ["1","2"] yields <Root><P>1</P><P>2</P></Root>. An empty list just removes them. The
            // first name must match any existing document element, since a document holds one
            // root.
            String[] xpathelems = xpath.Split('/');
            int countelems = xpathelems.Length;
            XmlNode rootnode = doc;
            for (int i = 0; i < countelems; i++)
            {
                XmlNode node = rootnode[xpathelems[i]];
                //This is last node
                if (i == countelems - 1)
                {
                    while (node != null)
                    {
                        // Keeps removing the first matching child until the indexer finds none
                        // left.
                        node = rootnode.RemoveChild(node);
                        node = rootnode[xpathelems[i]];
                    }
                    foreach (String paramvalue in arrvalues)
                    {
                        node = doc.CreateElement(xpathelems[i]);
                        XmlText textvalue = doc.CreateTextNode(paramvalue);
                        node.AppendChild(textvalue);
                        rootnode.AppendChild(node);
                    }
                }
                else
                {
                    if (node == null)
                    {
                        node = doc.CreateElement(xpathelems[i]);
                        rootnode.AppendChild(node);
                    }
                    rootnode = node;
                }
            }
            // Returns the same document instance it modified.
            return doc;
        }

        #region XmlSerialize

        protected override void VirtLoadFromXML(XmlNode node)
        {
            // ID is read from the "ID" element before the base load runs, and dynamic attributes
            // are read after it.
            ID = XMLHelper.GetValueDecimal(node, "ID");
            base.VirtLoadFromXML(node);

            //дополнительная информация объекта
            LoadFromXMLDynamicsAttributes(node);
        }

        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            XmlNode result = base.VirtAppendToXML(parent);
            // OwnerDocument is null when the parent is itself the XmlDocument, hence the fallback.
            XmlDocument doc = parent.OwnerDocument ?? parent as XmlDocument;
            XmlElement addinfo = doc.CreateElement("AddInfo");
            result.AppendChild(addinfo);

            AppendToXMLDynamicsAttributes(addinfo);

            // The subscription collection, if created, is appended under parent rather than under
            // result.
            if (m_ExternalSystemSubscribeCollection != null)
                ((IXmlSerialaze) m_ExternalSystemSubscribeCollection).
                    AppendToXML(parent);

            return result;
        }
        #endregion

        private String _guid;
        public virtual String GetName()
        {
            return Name;
        }
        [XmlIgnore]
        public virtual String Guid
        {
            get
            {
                // Fetched once, and only when the object is loaded and both ID and TypeID are
                // positive. Otherwise null is returned and the fetch is tried again on the next
                // read. Assigning the setter overrides the value.
                if (_guid == null)
                    if (IsLoad && (ID > 0) && (TypeID > 0))
                        _guid = ObjectHelper.GuidServ.GetGuid(ID, TypeID);
                return _guid;
            }
            set
            {
                _guid = value;
            }
        }

        public virtual List<ConflictStruct> GetConflicts()
        {
            // Asks the metadata service about one object, described by IdentifierObject, TypeID,
            // GetName() and Guid.
            return ObjectHelper.MetaDataObjectService.GetObjectConflicts(
                new List<Tuple<object, long, string, string>> {
                    new Tuple<object, long, string, string>(IdentifierObject, TypeID, GetName(), Guid)
                });
        }
        public virtual void RecoveryUsedObjects(IList<RecoveryObjectStruct> allLoadedObjects, IRSaveProvider prov)
        {
            // For each recovered object, its "TagObject" sub-item is bound to this object if it is
            // an IUsedObjectBinder. An RObjectLink first recovers its own used objects.
            foreach (var recovery in allLoadedObjects) {
                var obj = ObjectHelper.GetSubItem(recovery.NewObjectRef, "TagObject") as IUsedObjectBinder;
                if (obj != null) {
                    var link = obj as RObjectLink;
                    if (link != null)  {
                        link.RecoveryUsedObjects(allLoadedObjects, prov);
                    }
                    obj.Bind(recovery.NewObjectRef, this, prov);
                }
            }
        }
        public virtual void SetName(String name)
        {
            Name = name;
        }
        public virtual void SetNewIdentifier()
        {
            //replace to ancestors
        }
        public virtual bool SetNextName()
        {
            bool checkLimitLavel;
            // Replaces Name with the next name the service proposes, and returns the service's
            // limit flag.
            Name = ObjectHelper.MetaDataObjectService.GetNextName(Name, TypeID, out checkLimitLavel);
            return checkLimitLavel;
        }
        public override Boolean SimpleEquals(Object obj)
        {
            bool retValue = false;
            // Requires the same runtime type. Equal names, with null treated as "", count as equal
            // even when IDs differ. Otherwise the result falls back to base.Equals.
            if(obj != null && this.GetType() == obj.GetType()) {
                RObject otherObj = obj as RObject;
                if ((Name ?? String.Empty) == (otherObj.Name ?? String.Empty))
                    retValue = true;
                else
                    retValue = base.Equals(obj);
            }
            return retValue;
        }
        
        public override IList<IBDObjectReference> GetReferencesOnUsedObjects()
        {
            // Reading ObjectLinkCollection here loads the links if needed. The list gains the
            // object's roles and, for each link, that link's own used-object references plus a
            // CutObject that wraps the link.
            IList<IBDObjectReference> list = base.GetReferencesOnUsedObjects();
            //Use in Roles
            RObjectRoles roles = new RObjectRoles(this, true);
            foreach (var obj in roles)
                list.Add(obj);
            //Use in ObjectLinks
            foreach (RObjectLink link in ObjectLinkCollection) {
                foreach(var obj in link.GetReferencesOnUsedObjects())
                    list.Add(obj);
                var cuobj = new CutObject { ID = link.ID, TypeID = link.TypeID, TagObject = link };
                list.Add(cuobj);
            }
            return list;
        }        
    }
}

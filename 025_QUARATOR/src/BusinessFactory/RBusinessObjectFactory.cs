/*
 * Creates business objects by CLR type or numeric type ID and, for classes marked with
 * RBusinessFactoryCacheableAttribute, keeps one shared instance per identity in a set of factory
 * elements. Per-type data (constructor, Empty instance, cache flags, reset service) lives in
 * planes filled on first use, and type IDs resolve through the type manager into a cached map.
 * GetObject builds a fresh instance as search key and returns either the cached object or the key
 * itself, which is then cached. A ten-minute timer demotes idle elements to weak references and
 * drops inactive ones on a later pass, while an event handler refreshes or removes cached objects
 * on save and drop events.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;

using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.TypeManager;
using QUARATOR.Unity.Core;
using QUARATOR.Unity.Configuration;
using QUARATOR.Protocol.Core;

namespace QUARATOR.BusinessFactory {
    /// <summary>
    /// Класс реализует фабрику для создания и получения объектов <seealso cref="QUARATOR.Business.Core.IObject"/>.
    /// Фабрика может проверять наличие в ней объекта с указанными критериями и возвращать ранее используемый объект, а не новый объект.
    /// <seealso cref="GetObject" /> - метод получения объекта с указанием объект поиска (<seealso cref="CreateTemporarySearchObject"/>)
    /// <seealso cref="CreateObject(long)"/> - метод получения нового пустого объекта с указанием типа объекта
    /// Механизмы поиска объекта в фабрике:
    /// - Объект помечается в периоды загрузки и сохранения, объект получает признак признак существования в каком-либо состоянии (либо загружен, либо сохранен)
    /// - В методе поиск объекта
    /// </summary>
    public sealed class RBusinessObjectFactory : MultiThreadCompatibleObject, IBusinessObjectFactory {
        /// <summary>
        /// Numeric type ID to CLR type, filled by TryConvertTypeID2Type and created on first
        /// access.
        /// </summary>
        private TypeID2TypeMapDictionary m_TypeID2TypeMapDictionary;

        /// <summary>
        /// One plane per CLR type; a plane is created once and afterwards only its constructor and
        /// Empty fields are filled in.
        /// </summary>
        private Type2BusinessFactoryPlaneDictionary m_PlaneObjects;

        /// <summary>
        /// Each element is stored as both key and value, so TryGetValue with a throwaway element
        /// returns the stored one; every access locks SyncObject because the timer and event
        /// handler run on other threads.
        /// </summary>
        HashSetBusinessFactoryElement m_FactoryObjects;

        /// <summary>
        /// The timer's first tick and period are both 600000 ms (10 minutes), the same as the idle
        /// lifetime, so an object touched just after one tick is still active at the next and is
        /// demoted one tick later.
        /// </summary>
        public RBusinessObjectFactory() : base() {
            m_FactoryObjects = new HashSetBusinessFactoryElement();
            m_EventHandler = new OnEventHandler(OnEvent);
            REnvironment.Current.EventManager.OnEvent += m_EventHandler;
            m_nMaxTimeForLifeBusinessObject = new TimeSpan(0, 10, 0);
            m_CheckTimer = new Timer(CheckInactiveObjects, null, 1000 * 60 * 10, 1000 * 60 * 10);
        }

        /// <summary>
        /// Null when the environment holds a factory of another class.
        /// </summary>
        public static RBusinessObjectFactory Current {
            get { return REnvironment.Current.BusinessObjectFactory as RBusinessObjectFactory; }
        }

        private HashSetBusinessFactoryElement FactoryObjects {
            get { return m_FactoryObjects; }
        }

        public QUARATOR.Business.Core.IObject GetObject(decimal objectID, RObjectStandardTypes typeID) {
            return GetObject(objectID, Convert.ToInt64(typeID));
        }

        public QUARATOR.Business.Core.IObject GetObject(decimal objectID, decimal typeID) {
            QUARATOR.Business.Core.IObject result = GetObject(objectID, Convert.ToInt64(typeID));
            return result;
        }

        public QUARATOR.Business.Core.IObject GetObject(decimal objectID, long typeID) {
            // The fresh instance doubles as the search key; if nothing is cached it becomes the
            // returned and cached object. It stands for a stored object whichever constructor made it.
            QUARATOR.Business.Core.IObject searchObject = CreateObject(objectID, typeID);
            (searchObject as RBaseObject).New = false;
            // For a cached hit the fresh instance is discarded; CheckLoad then runs on whichever
            // object is returned.
            QUARATOR.Business.Core.IObject obj = this.GetObject(searchObject);
            if (obj != null) {
                (obj as RBaseObject).CheckLoad();
            }
            return obj;
        }

        /// <summary>
        /// The usingMode only reaches the search object: a cached hit keeps its own edit mode, and
        /// a newly cached object gets edit mode false from GetObject(IObject).
        /// </summary>
        public QUARATOR.Business.Core.IObject GetObject(decimal objectID, long typeID, ObjectUsingMode usingMode) {
            QUARATOR.Business.Core.IObject searchObject = CreateObject(objectID, typeID, usingMode);
            (searchObject as RBaseObject).New = false;
            QUARATOR.Business.Core.IObject obj = this.GetObject(searchObject);
            if (obj != null) {
                (obj as RBaseObject).CheckLoad();
            }
            return obj;
        }

        /// <summary>
        /// An ID with no declaration in the type manager returns null without an exception; lookup
        /// or load failures are rethrown here.
        /// </summary>
        internal Type ConvertTypeID2Type(long typeID) {
            Type result = null;

            Exception reasonException = null;
            result = TryConvertTypeID2Type(typeID, out reasonException);

            if (reasonException != null)
                throw reasonException;

            return result;
        }

        /// <summary>
        /// Double-checked lookup: the map is read without a lock first and again under SyncObject
        /// before the type manager is asked and the map is filled.
        /// </summary>
        private Type TryConvertTypeID2Type(long typeID, out Exception reasonException) {
            Type result = null;
            reasonException = null;

            try {
                if (!TypeID2TypeMapDictionary.TryGetValue(typeID, out result)) {
                    lock (SyncObject) {
                        if (!TypeID2TypeMapDictionary.TryGetValue(typeID, out result)) {
                            QUARATOR.Business.TypeManager.IType type = null;
                            try {
                                type = QUARATOR.TypeManager.RTypePull.GetTypeDeclaration(typeID);
                            } catch(RTypeDeclarationNotFoundException) {
                                // Если найти класс не удалось, то возвращаем ситуацию, что тип не найден
                                type = null;
                            }

                            if (type != null) {
                                // A blank assembly or class name is reported through the out
                                // parameter and nothing is cached, so the same check runs again on
                                // the next call.
                                if (string.IsNullOrWhiteSpace(type.Assembly) || string.IsNullOrWhiteSpace(type.ClassName))
                                    reasonException = new RIncorrectAssemblyOrClassException(typeID, type.Assembly, type.ClassName);
                                else {
                                    Assembly ass = QUARATOR.Core.AssemblyHelper.LoadFrom(type.Assembly);
                                    // throwOnError is true, so a missing class throws and is
                                    // caught below into reasonException instead of caching a null
                                    // type.
                                    result = ass.GetType(type.ClassName, true);
                                    TypeID2TypeMapDictionary.Add(typeID, result);
                                }
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                // Any failure, from the type manager, the assembly load or the map insert, leaves
                // the result null and hands the exception to the caller.
                reasonException = ex;
                result = null;
            }

            return result;

        }

        /// <summary>
        /// Without an ID, SetID and the New reset are skipped and the fresh instance goes to the
        /// lookup exactly as constructed.
        /// </summary>
        public QUARATOR.Business.Core.IObject GetObject(decimal? objectID, Type type) {
            QUARATOR.Business.Core.IObject searchObject = (QUARATOR.Business.Core.IObject)CreateObject(type);
            if (objectID != null && objectID.HasValue) {
                (searchObject as RObjectReference).SetID(objectID.Value);
                (searchObject as RBaseObject).New = false;
            }
            return GetObject(searchObject);
        }

        public T GetObject<T>(decimal objectID) where T : QUARATOR.Business.Core.IObject {
            // The cast goes through object because T is only constrained to the interface.
            return (T)(object)GetObject(objectID, typeof(T));
        }


        /// <summary>
        /// Edit mode is set after the lookup, so on a cache hit it changes the shared instance that
        /// every other holder also sees.
        /// </summary>
        public T GetObject<T>(decimal objectID, ObjectUsingMode usingMode) where T : QUARATOR.Business.Core.IObject {
            T result = (T)(object)GetObject(objectID, typeof(T));

            if (result != null) {
                (result as RBaseObject).IsEditMode = usingMode == ObjectUsingMode.Edit ? true : false;
            }
            return result;
        }

        public QUARATOR.Business.Core.IObject GetObject(decimal objectID, Type type) {
            QUARATOR.Business.Core.IObject result = (QUARATOR.Business.Core.IObject)this.CreateObject(type);
            (result as RObjectReference).SetID(objectID);
            (result as RBaseObject).New = false;
            result = GetObject(result);
            return result;
        }

        /// <summary>
        /// Non-cacheable types skip the set entirely and get the search object back. An active hit
        /// has its timestamp refreshed and is returned; an inactive hit is not revived but has its
        /// slot refilled with the fresh search object.
        /// </summary>
        public QUARATOR.Business.Core.IObject GetObject(QUARATOR.Business.Core.IObject searchObject) {
            QUARATOR.Business.Core.IObject result = null;
            RBusinessFactoryElement element = null;

            Type type = searchObject.GetType();
            RBusinessFactoryPlane plainObject = GetPlainObject(type);
            if (plainObject.Cacheable) {
                element = this.SearchObject(searchObject, plainObject);
            }

            if (element == null || (element != null && !element.IsActive)) {
                result = searchObject as QUARATOR.Business.Core.IObject;

                if (plainObject.Cacheable) {
                    lock (SyncObject) {
                        // element is re-tested under the lock and searched again, so a thread that
                        // lost the race reuses the element added by the other thread.
                        if (element == null && FactoryObjects.TryGetValue(new RBusinessFactoryElement(result, plainObject), out element) && element.IsActive) {
                            // Here another thread added an active element for the same identity,
                            // so its object is returned and the fresh instance is dropped.
                            element.Activate();
                            result = element.ActiveObject;
                        }
                        else if (element == null) {
                            // The new element is key and value at once; the cached object starts
                            // out of edit mode.
                            element = new RBusinessFactoryElement(result, plainObject);
                            FactoryObjects.Add(element, element);
                            (result as RBaseObject).IsEditMode = false;
                        }
                        else
                            element.Activate(result);
                    }
                }
            }
            else {
                // If the timer demoted the element since the IsActive check, ActiveObject still
                // recovers the object through the weak reference while it is alive.
                element.Activate();
                result = element.ActiveObject;
            }

            return result;
        }

        /// <summary>
        /// Used by the event handler; the ID goes through the property setter rather than SetID,
        /// and a type ID of 0 leaves the type ID as the constructor set it.
        /// </summary>
        private QUARATOR.Business.Core.IObject CreateTemporarySearchObject(decimal objectID, long typeID, Type type) {
            QUARATOR.Business.Core.IObject result = null;
            result = CreateObject(type) as QUARATOR.Business.Core.IObject;
            result.ID = objectID;
            if (typeID != 0) {
                (result as RObjectReference).SetTypeID(typeID);
            }
            return result;
        }

        public QUARATOR.Business.Core.IObject CreateObject(RObjectStandardTypes typeID) {
            return CreateObject((long)typeID);
        }

        /// <summary>
        /// ConvertTypeID2Type throws for bad declarations; RObjectReference instances receive the
        /// type ID through SetTypeID, others through the TypeID property.
        /// </summary>
        public QUARATOR.Business.Core.IObject CreateObject(long typeID) {
            Type type = ConvertTypeID2Type(typeID);
            QUARATOR.Business.Core.IObject result = this.CreateObject(type) as QUARATOR.Business.Core.IObject;
            if (result != null) {
                if (result as RObjectReference != null) {
                    (result as RObjectReference).SetTypeID(typeID);
                }
                else {
                    result.TypeID = typeID;
                }
            }
            return result;
        }

        public QUARATOR.Business.Core.IObject CreateObject(decimal id, RObjectStandardTypes typeID) {
            return CreateObject(id, (long)typeID);
        }

        /// <summary>
        /// Objects created by ID default to edit mode.
        /// </summary>
        public QUARATOR.Business.Core.IObject CreateObject(decimal id, long typeID) {
            return CreateObject(id, typeID, ObjectUsingMode.Edit);
        }

        /// <summary>
        /// For RObjectReference both edit mode and ID are applied; other IObject implementations
        /// only get the ID.
        /// </summary>
        public QUARATOR.Business.Core.IObject CreateObject(decimal id, long typeID, ObjectUsingMode usingMode) {
            QUARATOR.Business.Core.IObject result = CreateObject(typeID);
            if (result != null) {
                if (result as RObjectReference != null) {
                    (result as RObjectReference).IsEditMode = usingMode == ObjectUsingMode.Edit ? true : false;
                    (result as RObjectReference).SetID(id);
                }
                else {
                    result.ID = id;
                }
            }
            return result;
        }

        public QUARATOR.Business.Core.IObject CreateObject(decimal id, Type type) {
            return CreateObject(id, type, ObjectUsingMode.Edit);
        }

        /// <summary>
        /// Same as the type ID overload, but the type is given directly and no type ID is assigned.
        /// </summary>
        public QUARATOR.Business.Core.IObject CreateObject(decimal id, Type type, ObjectUsingMode usingMode) {
            QUARATOR.Business.Core.IObject result = CreateObject(type) as QUARATOR.Business.Core.IObject;
            if (result != null) {
                if (result as RObjectReference != null) {
                    (result as RObjectReference).IsEditMode = usingMode == ObjectUsingMode.Edit ? true : false;
                    (result as RObjectReference).SetID(id);
                }
                else {
                    result.ID = id;
                }
            }
            return result;
        }

        public T CreateObject<T>() {
            return (T)CreateObject(typeof(T));
        }

        /// <summary>
        /// The ID is assigned through the property only; the New flag and edit mode stay as the
        /// constructor left them.
        /// </summary>
        public T CreateObject<T>(decimal objectID) where T : QUARATOR.Business.Core.IObject {
            T result = this.CreateObject<T>();
            result.ID = objectID;
            return result;
        }

        /// <summary>
        /// Edit mode is applied only when T is an RBaseObject; the ID is set either way.
        /// </summary>
        public T CreateObject<T>(decimal objectID, ObjectUsingMode usingMode) where T : QUARATOR.Business.Core.IObject {
            T result = this.CreateObject<T>();
            RBaseObject baseObject = result as RBaseObject;
            if (baseObject != null) {
                baseObject.IsEditMode = usingMode == ObjectUsingMode.Edit ? true : false;
            }
            result.ID = objectID;
            return result;
        }

        /// <summary>
        /// An interface type is resolved through the service locator and that resolved instance is
        /// returned as is; its concrete type still needs a usable constructor, or the call throws.
        /// </summary>
        public object CreateObject(Type objectCreateType) {
            object result = null;
            Type type = objectCreateType;
            if (type.IsInterface) {
                result = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve(type);
                type = result.GetType();
            }

            RBusinessFactoryPlane plainObject = GetPlainObject(type);
            ConstructorInfo cInfo = plainObject.Constructor;
            if (cInfo == null) {
                // Locks the plane, not SyncObject, and re-reads the constructor inside so only one
                // thread does the reflection search for a type.
                lock (plainObject) {
                    cInfo = plainObject.Constructor;
                    if (cInfo == null) {
                        // Non-public parameterless constructors are accepted too, so business
                        // classes may hide their constructor from callers; a constructor whose
                        // parameters all have defaults counts as one and is called with them (a "new"
                        // flag among them is cleared again where an object is read by its ID).
                        cInfo = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null)
                            ?? type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).FirstOrDefault(c => c.GetParameters().All(p => p.IsOptional));
                        plainObject.Constructor = cInfo;
                    }
                }
            }

            if (cInfo != null) {
                if (result == null) {
                    // Each parameter gets its declared default; for a true parameterless
                    // constructor the argument array is empty.
                    result = cInfo.Invoke(cInfo.GetParameters().Select(p => p.DefaultValue).ToArray());
                }
            }
            else {
                // Thrown when a type has no constructor callable without arguments; the null is also stored in
                // the plane, so this lookup is repeated on every later call.
                throw new RNotFoundEmptyContructorException(type);
            }

            return result;
        }

        /// <summary>
        /// Reads the public static Empty property once per concrete type and keeps the value in the
        /// plane, so later calls return the same instance.
        /// </summary>
        public QUARATOR.Business.Core.IObject GetEmptyObject(Type objectType) {
            QUARATOR.Business.Core.IObject result = null;

            // пока воспринимаем, что все интерфейсы используются для замены таблиц в базе данных
            // для этого нам нужно подменить запрашиваемый тип на его явное представление
            // если интерфейс не будет замещен ничем, то будет сгенерировано исключение
            object service;
            // The resolved service is used only for its concrete type; the empty object still
            // comes from that type's Empty property.
            if (objectType.IsInterface) {
                service = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve(objectType);
                objectType = service.GetType();
            }

            RBusinessFactoryPlane plainObject = GetPlainObject(objectType);
            result = plainObject.EmptyObject;

            if (result == null) {
                lock (plainObject) {
                    result = plainObject.EmptyObject;
                    if (result == null) {
                        PropertyInfo propInfo = objectType.GetProperty("Empty", BindingFlags.Static | BindingFlags.Public);
                        result = propInfo.GetValue(null, new object[] { }) as QUARATOR.Business.Core.IObject;
                        plainObject.EmptyObject = result;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Throws for a type ID whose declaration is broken; see ConvertTypeID2Type.
        /// </summary>
        public QUARATOR.Business.Core.IObject GetEmptyObject(long typeID) {
            Type type = ConvertTypeID2Type(typeID);
            QUARATOR.Business.Core.IObject result = GetEmptyObject(type);
            return result;
        }

        public QUARATOR.Business.Core.IObject GetEmptyObject(RObjectStandardTypes typeID) {
            QUARATOR.Business.Core.IObject result = GetEmptyObject((long)typeID);
            return result;
        }

        /// <summary>
        /// Wraps the search object in a throwaway element; element hashing and equality go through
        /// the wrapped object's ID and Equals, so the stored element for the same identity is
        /// returned, or null.
        /// </summary>
        private RBusinessFactoryElement SearchObject(QUARATOR.Business.Core.IObject searchObject, RBusinessFactoryPlane bfp) {
            RBusinessFactoryElement result = null;
            if (searchObject == null)
                throw new ArgumentNullException("searchObject");

            RBusinessFactoryElement objElement = new RBusinessFactoryElement(searchObject, bfp);
            lock (SyncObject) {
                FactoryObjects.TryGetValue(objElement, out result);
            }
            return result;
        }

        private RBusinessFactoryPlane GetPlainObject(Type type) {
            return GetPlainObject(type, true);
        }

        /// <summary>
        /// Linear scan under the lock; only active elements count, so events for a type whose
        /// cached objects are all weakly held are ignored by OnEvent.
        /// </summary>
        private bool IsTypeIDExistsInObjects(decimal typeID) {
            bool result = false;

            lock (SyncObject) {
                foreach (var item in FactoryObjects) {
                    if (item.Key.IsActive) {
                        var obj = item.Key.BusinessObject;
                        if (obj != null && obj.TypeID == typeID) {
                            result = true;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// With createIfNotFound false an unseen type returns null, which lets the event handler
        /// avoid creating planes for types never used here.
        /// </summary>
        private RBusinessFactoryPlane GetPlainObject(Type type, bool createIfNotFound) {
            RBusinessFactoryPlane result = null;
            if (!PlaneObjects.TryGetValue(type, out result)) {
                // Debug text is collected while the lock is held and written to the protocol only
                // after it is released.
                StringBuilder sb = new StringBuilder(200);
                if (createIfNotFound) {
                    lock (SyncObject) {
                        if (!PlaneObjects.TryGetValue(type, out result)) {
                            result = new RBusinessFactoryPlane();
                            result.ObjectType = type;
                            // This lookup also matches the derived
                            // RBusinessFactoryCacheableAttribute, but a plain CacheableAttribute
                            // only supplies the reset service and never turns on caching in this
                            // factory.
                            object[] attribs = type.GetCustomAttributes(typeof(CacheableAttribute), true);
                            if (attribs.Length > 0) {
                                CacheableAttribute factoryCacheableAttribute = attribs[0] as CacheableAttribute;
                                result.ResetCacheService = factoryCacheableAttribute.ResetCacheServiceType;
                            }
                            attribs = type.GetCustomAttributes(typeof(RBusinessFactoryCacheableAttribute), true);
                            if (attribs.Length > 0) {
                                RBusinessFactoryCacheableAttribute factoryCacheableAttribute = attribs[0] as RBusinessFactoryCacheableAttribute;
                                result.Cacheable = true;
                                // The derived attribute wins over the base one for the reset
                                // service, because it is read second.
                                result.KeepForever = factoryCacheableAttribute.KeepForever;
                                result.ResetCacheService = factoryCacheableAttribute.ResetCacheServiceType;
                            }

                            if (result.Cacheable) {
                                sb.AppendLine(String.Format("Business Factory: *** Тип {0} допускает кэширование объектов в фабрике объектов ***", type));
                                if (result.KeepForever) {
                                    sb.AppendLine(String.Format("Business Factory: *** Тип {0} запрещает удаление объектов из фабрики объектов ***", type));
                                }

                                if (type.IsSubclassOf(typeof(RObject))) {
                                    // The factory's lookup depends on the object's Equals, so a
                                    // warning is logged when the public Equals found is virtual
                                    // and declared by any type other than RObjectReference.
                                    MethodInfo mInfo = type.GetMethod("Equals", BindingFlags.Instance | BindingFlags.Public);
                                    if (mInfo.IsVirtual &&
                                        mInfo.DeclaringType != typeof(RObjectReference)) {
                                            REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Warning, String.Format("Business Factory: *** В типе {0} переопределен метод Equals ***", type));
                                    }
                                }
                            }
                            else {
                                sb.AppendLine(String.Format("Business Factory: *** Тип {0} не допускает кэширование объектов в фабрике объектов ***", type));
                            }
                            // Planes are stored for non-cacheable types too, so the attribute
                            // reflection runs once per type.
                            PlaneObjects.Add(type, result);
                        }
                    }
                }

                if (sb != null && sb.Length > 0) {
                    REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Debug, sb.ToString());
                }
            }

            return result;
        }

        #region Двунаправленная связь для обхода тупиков
        /// <summary>
        /// Created on first access under SyncObject with a second check inside the lock.
        /// </summary>
        private IDictionary<long, Type> TypeID2TypeMapDictionary {
            get {
                var typeID2TypeMapDictionary = m_TypeID2TypeMapDictionary;
                if (typeID2TypeMapDictionary == null) {
                    lock (SyncObject) {
                        typeID2TypeMapDictionary = m_TypeID2TypeMapDictionary;
                        if (typeID2TypeMapDictionary == null) {
                            m_TypeID2TypeMapDictionary = new TypeID2TypeMapDictionary();
                            typeID2TypeMapDictionary = m_TypeID2TypeMapDictionary;
                        }
                    }
                }
                return typeID2TypeMapDictionary;
            }
        }
        #endregion

        /// <summary>
        /// Clears every element, including those of KeepForever types; planes and the type ID map
        /// are kept.
        /// </summary>
        public void Reset() {
            REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Debug, String.Format("Business Factory: Сбросить кэш объектов"));
            lock (SyncObject) {
                FactoryObjects.Clear();
            }
            REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Debug, String.Format("Business Factory: Кэш объектов сброшен"));
        }

        private IDictionary<Type, RBusinessFactoryPlane> PlaneObjects {
            get {
                var planeObjects = m_PlaneObjects;
                if (planeObjects == null) {
                    lock (SyncObject) {
                        planeObjects = m_PlaneObjects;
                        if (planeObjects == null) {
                            planeObjects = new Type2BusinessFactoryPlaneDictionary();
                            m_PlaneObjects = planeObjects;
                        }
                    }
                }
                return planeObjects;
            }
        }

        #region Синхронизация данных
        OnEventHandler m_EventHandler;
        private Timer m_CheckTimer;

        /// <summary>
        /// Skips metadata and system events and types with no active cached object. For each event
        /// object on save or drop it runs the type's reset service if one is set, then looks up the
        /// cached element: a save refreshes an active object or removes an inactive element, a drop
        /// removes the element.
        /// </summary>
        private void OnEvent(QUARATOR.Core.Event.IEvent e) {
            if (!e.MetadataEvent && e.ObjectType != RObjectStandardTypes.ObjectSystem && e.ObjectTypeID != 0 && IsTypeIDExistsInObjects((decimal)e.ObjectTypeID)) {
                // Необходимо сформировать РБФ из ObjectTypeID события, для того, чтобы сформировать TypeID для поиска объекта в пуле
                Exception exception = null;

                foreach (IEventObject eventObject in e.Objects) {
                    // The type is resolved again for each event object; an unknown or broken type
                    // ID skips that object silently.
                    Type eventObjectType = TryConvertTypeID2Type(e.ObjectTypeID, out exception);
                    if (eventObjectType != null && exception == null) {
                        if (e.EventType == REventType.Save || e.EventType == REventType.Drop) {
                            RBusinessFactoryPlane planeObject = GetPlainObject(eventObjectType, false);
                            if (planeObject != null) {
                                Type resetCacheService = planeObject.ResetCacheService;
                                if (resetCacheService != null) {
                                    REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Debug, String.Format("Business Factory: Сбросить кэш сессии для типа = {0}", eventObjectType));
                                    // The reset service needs a public parameterless constructor;
                                    // a new instance is created and executed for each event
                                    // object.
                                    ConstructorInfo cInfo = resetCacheService.GetConstructor(Type.EmptyTypes);
                                    RExecServiceAdapter resetCacheImpl = (RExecServiceAdapter)cInfo.Invoke(new object[] { });
                                    resetCacheImpl.Execute();
                                }

                                QUARATOR.Business.Core.IObject searchObject = CreateTemporarySearchObject(eventObject.ObjectID, e.ObjectTypeID, eventObjectType);
                                // The plane is taken again from the instance's own type, the key
                                // under which such an object would have been cached.
                                planeObject = GetPlainObject(searchObject.GetType());
                                RBusinessFactoryElement element = this.SearchObject(searchObject, planeObject);
                                if (element != null) {
                                    if (e.EventType == REventType.Save) {
                                        // BusinessObject is null for a weakly held element, so the
                                        // element is dropped instead of refreshed.
                                        searchObject = element.BusinessObject;
                                        if (searchObject != null) {
                                            searchObject.Refresh();
                                        }
                                        else {
                                            lock (SyncObject) {
                                                FactoryObjects.Remove(element);
                                            }
                                        }
                                    }
                                    else if (e.EventType == REventType.Drop) {
                                        lock (SyncObject) {
                                            FactoryObjects.Remove(element);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Утилизация объектов
        private TimeSpan m_nMaxTimeForLifeBusinessObject;

        /// <summary>
        /// Runs on a timer thread and skips KeepForever types. Example: an object last touched at
        /// minute 0 is still active at the check at minute 10 (10 is not above the 10-minute
        /// limit), is demoted at minute 20, and is removed at minute 30 unless it was fetched and
        /// reactivated in between.
        /// </summary>
        private void CheckInactiveObjects(object stateInfo) {
            lock (SyncObject) {
                TimeSpan timeSpanChange;
                DateTime CheckTime = DateTime.Now;

                // Removals are collected first because the set cannot be changed while it is being
                // enumerated.
                List<RBusinessFactoryElement> forDelete = new List<RBusinessFactoryElement>();
                foreach (KeyValuePair<RBusinessFactoryElement, RBusinessFactoryElement> item in FactoryObjects) {
                    RBusinessFactoryElement bFE = item.Key;
                    if (!bFE.PlaneObject.KeepForever) {
                        if (!bFE.IsActive) {
                            forDelete.Add(bFE);
                        }
                        else {
                            timeSpanChange = CheckTime - bFE.TimeLastChange;
                            if (timeSpanChange > m_nMaxTimeForLifeBusinessObject) {
                                bFE.Inactivate();
                            }
                        }
                    }
                }

                foreach (RBusinessFactoryElement bFE in forDelete) {
                    FactoryObjects.Remove(bFE);
                }
            }
        }
        #endregion

        #region Дамп фабрики объектов
        public string GetDump() {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Business Factory Content");
            sb.AppendLine("   Начало ********************");
            sb.AppendLine("   Окончание ********************");

            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// Elements match only when their plane is the very plane of typeof(T), so instances of
        /// subclasses, which have planes of their own, are not returned; inactive elements are
        /// skipped.
        /// </summary>
        public ICollection<T> GetAllObjects<T>() where T : QUARATOR.Business.Core.IObject {
            List<T> result = new List<T>();
            RBusinessFactoryPlane plane = this.GetPlainObject(typeof(T));
            if (plane != null) {
                RBusinessFactoryElement element;
                lock (SyncObject) {
                    foreach (var kvp in FactoryObjects) {
                        element = kvp.Key;
                        if (ReferenceEquals(element.PlaneObject, plane) && element.IsActive) {
                            result.Add((T)element.BusinessObject);
                        }
                    }
                }
            }
            return result;
        }
    }
}

/*
 * Represents one event about one or more objects and picks the concrete event class for it. The
 * CreateEvent factory takes either a ready object list or a single object ID with optional extra
 * XML. The single-ID form wraps the object in a one-item list. Operation open/rollback, close,
 * checking and user-message types go to their control subclasses, which drop sender and object
 * type; all other types become a plain REvent. Every constructor runs Initialize, which rejects an
 * empty object list, copies the objects into a set and, for metadata object types, rewrites query
 * events into edit events and flags the event as metadata. Equality and hashing use event type,
 * object type, workstation and the object IDs regardless of order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Common;

namespace QUARATOR.Core.Event
{
    /// <summary> Реализация интерфейса IEvent.
    /// </summary>
    internal class REvent : IEvent
               , IXMLPresentation
    {
        #region Закрытые поля

        private object m_Sender;
        private REventType m_EventType;
        /// <summary>
        /// Set only by Initialize, and only when the object type ID is one of the metadata types
        /// handled in its switch.
        /// </summary>
        private bool m_bMetadataEvent;
        //не менять с long на RObjectStandardTypes! иначе будет ошибка в ObjectType!
        private long m_ObjectTypeID;
        private long m_SourceWorkstationID;

        /// <summary> Объекты, для которых произошло событие.
        /// </summary>
        private HashSet<IEventObject> m_Objects;

        #endregion

        /// <summary>
        /// Chooses the class by event type alone. The control subclasses never receive sender or
        /// objectTypeID, so those events report a null sender and object type 0. Each of them reads
        /// its extra data from objects[0], which must therefore be an REventObject. The base
        /// constructor runs first in every case, so a null or empty list fails there with
        /// ArgumentException before any type-specific parsing.
        /// </summary>
        internal static IEvent CreateEvent(object sender, REventType eventType
                    , long objectTypeID, long sourceWorkstationID
                     , IList<IEventObject> objects)
        {
            IEvent oRes = null;
            switch (eventType)
            {
                //Открытие операции
                case REventType.OperationOpened:
                case REventType.OperationRollbacked:
                    oRes = new ROperationControlEvent(eventType, sourceWorkstationID, objects);
                    break;
                case REventType.OperationClosed:
                case REventType.CheckingAsked:
                case REventType.CheckingReceived:
                    oRes = new RTargetingEvent(eventType, sourceWorkstationID, objects);
                    break;
                case REventType.UserMessage:
                    oRes = new RUserTextMessageEvent(eventType, sourceWorkstationID, objects);
                    break;
                default:
                    oRes = new REvent(sender, eventType, objectTypeID, sourceWorkstationID, objects);
                    break;
            }
            return oRes;
        }

        /// <summary>
        /// Builds one event object from the IDs and delegates to the list overload. For the control
        /// event types, addInfo is attached and the parent ID is forced to 0, because the
        /// subclasses read their data from that XML. For all other types, addInfo is dropped and
        /// parentObjectID is kept.
        /// </summary>
        internal static IEvent CreateEvent(object sender, REventType eventType
                    , long objectID, long parentObjectID
                     , long objectTypeID, long sourceWorkstationID
                      , XmlNode addInfo)
        {
            REventObject oEventObject = null;
            IEvent oRes = null;
            switch (eventType)
            {
                //Открытие операции
                case REventType.OperationOpened:
                case REventType.OperationRollbacked:
                    oEventObject = new REventObject(objectID, 0, addInfo);
                    break;
                case REventType.OperationClosed:
                case REventType.CheckingAsked:
                case REventType.CheckingReceived:
                case REventType.UserMessage:
                    // Same construction as the operation branch: object ID, parent 0 and the XML
                    // extra info, which RTargetingEvent and RUserTextMessageEvent parse.
                    oEventObject = new REventObject(objectID, 0, addInfo);
                    break;
                default:
                    // Ordinary events carry only the object and parent link, never extra XML.
                    oEventObject = new REventObject(objectID, parentObjectID);
                    break;
            }
            // Initialize rejects empty lists, so the single object is always wrapped in a list,
            // even for one ID.
            List<IEventObject> oObjects = new List<IEventObject>();
            oObjects.Add(oEventObject);
            oRes = CreateEvent(sender, eventType
                                    , objectTypeID, sourceWorkstationID
                                     , oObjects);
            return oRes;
        }

        #region IXMLPresentation Members

        /// <summary>
        /// Goes through the virtual VirtSerialize so a subclass can change the XML without touching
        /// this interface member.
        /// </summary>
        string IXMLPresentation.XMLString
        {
            get { return VirtSerialize(); }
        }

        #endregion

        #region Конструкторы

        /// <summary> Инициализирует новый экземпляр класса REvent для события eventType над объектами
        /// objects, которые имеют тип objectTypeID.
        /// </summary>
        protected REvent(object sender, REventType eventType
             , long objectTypeID, long sourceWorkstationID
              , IList<IEventObject> objects)
        {
            Initialize(sender, eventType, objectTypeID, sourceWorkstationID, objects);
        }

        /// <summary> Инициализирует новый экземпляр класса REvent для события eventType над объектом 
        /// objectID, который имеет тип objectTypeID у родительского объекта parentObjectID.
        /// </summary>
        public REvent(object sender, REventType eventType, long objectID, long parentObjectID
              , long objectTypeID, long workstationID)
        {
            List<IEventObject> objects = new List<IEventObject>();
            // Single object with an explicit parent; objectTypeID here drives the metadata
            // remapping in Initialize just as in the list constructor.
            REventObject eventObject = new REventObject(objectID, parentObjectID);
            objects.Add(eventObject);
            Initialize(sender, eventType, objectTypeID, workstationID, objects);
        }


        /// <summary> Инициализирует новый экземпляр класса REvent для события eventType над объектом 
        /// objectID.
        /// </summary>
        public REvent(object sender, REventType eventType, long objectID)
        {
            List<IEventObject> objects = new List<IEventObject>();
            // Object with parent 0, and object type and workstation both 0; the two-argument
            // constructor chains here with object ID 0.
            REventObject eventObject = new REventObject(objectID, 0);
            objects.Add(eventObject);
            Initialize(sender, eventType, 0, 0, objects);
        }

        /// <summary> Инициализирует новый экземпляр класса REvent для события eventType.
        /// </summary>
        public REvent(object sender, REventType eventType)
            : this(sender, eventType, 0)
        {
        }

        #endregion

        #region Закрытые вспомогательные методы

        /// <summary> Закрытый метод, который используется конструктором для общей инициализации объекта.
        /// <param name="sender">Объект, отправивший событие.</param>
        /// <param name="eventType">Тип события.</param>
        /// <param name="objectTypeID">Тип объектов в событии.</param>
        /// <param name="objects">Множество объектов, с которыми произошло событие.</param>
        /// </summary>
        private void Initialize(object sender, REventType eventType
             , long objectTypeID, long sourceWorkstationID
              , IList<IEventObject> objects)
        {
            //Контроль параметров
            if (objects == null || objects.Count == 0)
                throw new ArgumentException();

            //Инициализация
            this.m_Sender = sender;
            this.m_EventType = eventType;
            // Starts false so that only the metadata branches of the switch below can turn it on.
            this.m_bMetadataEvent = false;
            this.m_ObjectTypeID = objectTypeID;
            this.m_SourceWorkstationID = sourceWorkstationID;
            // The HashSet copy drops duplicate entries by the objects' own Equals/GetHashCode and
            // is independent of the caller's list afterwards. Its enumeration order is not
            // guaranteed to match the input order.
            this.m_Objects = new HashSet<IEventObject>(objects);

            // В случае, когда запрошены разрешения у мета-объектов, то 
            // перенаправляем на метод события изменения записи вообще
            switch ((RObjectStandardTypes)objectTypeID)
            {
                // Every metadata type below maps BeforeQueryObject, ObjectQueryFinished and
                // ObjectQueryCancelled to its own before-edit, edited and edit-cancelled events.
                // For example, objectTypeID = Workflow with ObjectQueryFinished becomes
                // WorkflowEditedMD. Any other event type keeps its value. Object type IDs not
                // listed, including values outside the enum, leave both the event type and the
                // metadata flag unchanged.
                case RObjectStandardTypes.EntryRights:
                case RObjectStandardTypes.ObjectRights:
                    switch (eventType)
                    {
                        case REventType.BeforeQueryObject:
                            this.m_EventType = REventType.BeforeEditEntryRights;
                            break;
                        case REventType.ObjectQueryFinished:
                            this.m_EventType = REventType.EntryRightsEdited;
                            break;
                        case REventType.ObjectQueryCancelled:
                            this.m_EventType = REventType.EntryRightsEditCancelled;
                            break;
                    }
                    // The flag is set for every event on these object types, not only for the
                    // three remapped event types.
                    this.m_bMetadataEvent = true;
                    break;
                // System and user actions share one set of action metadata events.
                case RObjectStandardTypes.Action://Действие (метаданные)
                case RObjectStandardTypes.UserAction:
                    switch (eventType)
                    {
                        case REventType.BeforeQueryObject:
                            this.m_EventType = REventType.BeforeEditActionMD;
                            break;
                        case REventType.ObjectQueryFinished:
                            this.m_EventType = REventType.ActionEditedMD;
                            break;
                        case REventType.ObjectQueryCancelled:
                            this.m_EventType = REventType.ActionEditCancelledMD;
                            break;
                    }
                    this.m_bMetadataEvent = true;
                    break;
                case RObjectStandardTypes.EventClass://Класс событий (метаданные)
                    switch (eventType)
                    {
                        case REventType.BeforeQueryObject:
                            this.m_EventType = REventType.BeforeEditEventClassMD;
                            break;
                        case REventType.ObjectQueryFinished:
                            this.m_EventType = REventType.EventClassEditedMD;
                            break;
                        case REventType.ObjectQueryCancelled:
                            this.m_EventType = REventType.EventClassEditCancelledMD;
                            break;
                    }
                    this.m_bMetadataEvent = true;
                    break;
                // Object-type metadata follows the same three-way mapping.
                case RObjectStandardTypes.ObjectType://Тип объекта (метаданные)
                    switch (eventType)
                    {
                        case REventType.BeforeQueryObject:
                            this.m_EventType = REventType.BeforeEditObjectTypeMD;
                            break;
                        case REventType.ObjectQueryFinished:
                            this.m_EventType = REventType.ObjectTypeEditedMD;
                            break;
                        case REventType.ObjectQueryCancelled:
                            this.m_EventType = REventType.ObjectTypeEditCancelledMD;
                            break;
                    }
                    this.m_bMetadataEvent = true;
                    break;
                case RObjectStandardTypes.GroupClass://Класс группы (метаданные)
                    switch (eventType)
                    {
                        case REventType.BeforeQueryObject:
                            this.m_EventType = REventType.BeforeEditGroupClassMD;
                            break;
                        case REventType.ObjectQueryFinished:
                            this.m_EventType = REventType.GroupClassEditedMD;
                            break;
                        case REventType.ObjectQueryCancelled:
                            this.m_EventType = REventType.GroupClassEditCancelledMD;
                            break;
                    }
                    this.m_bMetadataEvent = true;
                    break;
                case RObjectStandardTypes.Entry://Запись (метаданные)
                    switch (eventType)
                    {
                        case REventType.BeforeQueryObject:
                            this.m_EventType = REventType.BeforeEditEntryMD;
                            break;
                        case REventType.ObjectQueryFinished:
                            this.m_EventType = REventType.EntryEditedMD;
                            break;
                        case REventType.ObjectQueryCancelled:
                            this.m_EventType = REventType.EntryEditCancelledMD;
                            break;
                    }
                    this.m_bMetadataEvent = true;
                    break;
                // Workflow uses the same mapping and is likewise flagged as metadata.
                case RObjectStandardTypes.Workflow:
                    switch (eventType)
                    {
                        case REventType.BeforeQueryObject:
                            this.m_EventType = REventType.BeforeEditWorkflowMD;
                            break;
                        case REventType.ObjectQueryFinished:
                            this.m_EventType = REventType.WorkflowEditedMD;
                            break;
                        case REventType.ObjectQueryCancelled:
                            this.m_EventType = REventType.WorkflowEditCancelledMD;
                            break;
                    }
                    this.m_bMetadataEvent = true;
                    break;
            }
        }

        #endregion

        #region Public Методы

        /// <summary>
        /// Reference equality first. Otherwise any two REvent instances, subclasses included, are
        /// equal when event type, object type ID and source workstation match and they hold the
        /// same number of objects with matching IDs. Sender, parent IDs and subclass data such as
        /// logins or message text are ignored. Because Initialize forbids empty sets, the count is
        /// at least 1 on both sides.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool bRes = base.Equals(obj);
            if (!bRes)
            {
                REvent event2 = obj as REvent;
                if (event2 != null)
                {
                    bRes = this.EventType == event2.EventType
                         && this.ObjectTypeID == event2.ObjectTypeID
                         && this.SourceWorkstationID == event2.SourceWorkstationID;
                    if (bRes)
                    {
                        // With exactly one object each, comparing ObjectID is enough; otherwise
                        // the IDs are checked without regard to order.
                        bRes = this.Objects.Count == event2.Objects.Count;
                        if (bRes)
                            if (this.Objects.Count == 1)
                            {
                                //Оптимизированный анализ на совпадение
                                bRes = this.ObjectID == event2.ObjectID;
                            }
                            else
                            {
                                //Построчный анализ на совпадение
                                //Т.к. порядок не важен сперва проверим одинаковый ли набор объектов
                                List<long> objectIDs1 = new List<long>();
                                // IDs are collected into plain lists so membership can be tested
                                // by value, not by IEventObject identity.
                                foreach (IEventObject eventObject in this.Objects)
                                {
                                    objectIDs1.Add(eventObject.ObjectID);
                                }
                                List<long> objectIDs2 = new List<long>();
                                foreach (IEventObject eventObject in event2.Objects)
                                {
                                    objectIDs2.Add(eventObject.ObjectID);
                                }
                                // Each ID of this event must occur somewhere in the other list,
                                // and the loop stops at the first miss. For example, {5, 7}
                                // against {7, 5} finds both and stays true, while {5, 7} against
                                // {5, 8} fails on 7.
                                for (int i = 0; i < objectIDs1.Count; i++)
                                {
                                    bRes = objectIDs2.Contains(objectIDs1[i]);
                                    if (!bRes)
                                        break;
                                }
                            }
                    }
                }
            }
            return bRes;
        }

        /// <summary>
        /// Built from the ObjectID for a single object and from the object count otherwise, so
        /// events that are equal by ID set produce the same hash whatever the order; string
        /// concatenation without separators means e.g. IDs 12 and 3 versus 1 and 23 hash alike,
        /// which is allowed.
        /// </summary>
        public override int GetHashCode()
        {
            StringBuilder sb = new StringBuilder();
            // The enum is appended through ToString, so the string holds its name rather than its
            // number.
            sb.Append(this.EventType);
            sb.Append(this.Objects.Count == 1 ? this.ObjectID : this.Objects.Count);
            sb.Append(this.ObjectTypeID);
            sb.Append(this.SourceWorkstationID);
            return sb.ToString().GetHashCode();
        }

        #endregion

        #region IEvent Members
        /// <summary> Объект, которому принадлежит событие.
        /// </summary>
        public RObjectStandardTypes ObjectType
        {
            get
            {
                // Values that are not defined members of RObjectStandardTypes read as Unknown,
                // while ObjectTypeID still returns the raw number. For example, 0 or a custom type
                // ID outside the enum gives Unknown here.
                RObjectStandardTypes type = (RObjectStandardTypes)this.ObjectTypeID;
                if (!Enum.IsDefined(typeof(RObjectStandardTypes), type))
                    type = RObjectStandardTypes.Unknown;
                return type;
            }
        }

        /// <summary> Множество объектов, с которыми произошло событие.
        /// </summary>
        public ICollection<IEventObject> Objects
        {
            get
            {
                // Returns the internal set itself, not a copy.
                return m_Objects;
            }
        }

        /// <summary>
        /// One lightweight reference per object, all sharing the event's object type ID. Their
        /// order follows the set's enumeration.
        /// </summary>
        public IList<IBDObjectReference> GetObjectReferences()
        {
            List<IBDObjectReference> oRes = new List<IBDObjectReference>();
            foreach (IEventObject eventObject in this.Objects)
            {
                oRes.Add(new RLightWeightObjectRefernce(eventObject.ObjectID
                                                     , this.ObjectTypeID));
            }
            return oRes;
        }

        /// <summary> Указывает, является ли данное событие метаданными (события, объекты которого могут быть удалены,
        /// без нарушения целостности системы)
        /// </summary>
        public bool MetadataEvent
        {
            get
            {
                return m_bMetadataEvent;
            }
        }

        /// <summary> Объект, отправивший событие.
        /// </summary>
        public object Sender
        {
            get
            {
                return m_Sender;
            }
        }

        /// <summary> Тип события.
        /// </summary>
        public REventType EventType
        {
            get
            {
                return m_EventType;
            }
        }

        /// <summary> ID объекта, над которым произошло событие.
        /// </summary>
        public long ObjectID
        {
            get
            {
                // Returns the first object the set yields. With several objects, which one comes
                // first depends on the HashSet and is not guaranteed to be the first one passed
                // in. The 0 fallback is not reached in practice, because Initialize rejects empty
                // sets.
                long oRes = 0;
                foreach (IEventObject eventObject in this.Objects)
                {
                    oRes = eventObject.ObjectID;
                    break;
                }
                return oRes;
            }
        }

        /// <summary> ID типа объекта, над которым произошло событие.
        /// </summary>
        public long ObjectTypeID
        {
            get
            {
                return m_ObjectTypeID;
            }
        }

        /// <summary> ID родительского объекта объекта, над которым произошло событие.
        /// </summary>
        public long ParentObjectID
        {
            get
            {
                // Follows the same first-object rule as ObjectID, so both values come from the
                // same object.
                long oRes = 0;
                foreach (IEventObject eventObject in this.Objects)
                {
                    oRes = eventObject.ParentObjectID;
                    break;
                }
                return oRes;
            }
        }

        /// <summary> ID рабочего места - источника события.
        /// </summary>
        public long SourceWorkstationID
        {
            get
            {
                return m_SourceWorkstationID;
            }
        }

        #endregion

        /// <summary>
        /// Shows only the first object's ID even when the event has several objects.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Событие: тип события = {0}, объект = {1}, тип объекта = {2}", this.EventType, this.ObjectID, this.ObjectTypeID);
        }

        /// <summary>
        /// EventType is written as its integer value. ObjectID and ParentObjectID come from the
        /// first object only, so a multi-object event serializes as just one of its objects.
        /// </summary>
        protected virtual string VirtSerialize()
        {
            return string.Format("<Event EventType=\"{0}\" ObjectTypeID=\"{1}\" ObjectID=\"{2}\" ParentObjectID=\"{3}\"/>"
                , (int)this.EventType
                , this.ObjectTypeID
                , this.ObjectID
                , this.ParentObjectID);
        }
    }
}

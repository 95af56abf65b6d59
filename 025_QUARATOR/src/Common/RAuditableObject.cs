/*
 * Keeps a shared in-memory record of which objects are under audit, grouped by type ID, and the
 * record types that feed it. GetStringFindObject looks up a type's collection, reading it whole
 * through AddTypeInAuditDictionary on the first request for that type, and returns
 * "TypeID:ObjectID^" only when the object is listed. RAuditableObjectWithFlag carries one object's
 * audit flag. UpdateAuditDictionaryByAuditObject uses it to add or remove the matching
 * RAuditableObject, but only for types already held. UpdateAuditDictionaryByNewAuditObject loads
 * the type first, so the change is applied even to a type not yet looked up.
 */
using System.Collections.Generic;
using System.Text;
using QUARATOR.Common;
using System.Linq;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.TypeManager;
using QUARATOR.BusinessFactory;

namespace QUARATOR.Common
{
    /// <summary>
    /// Static, so every caller shares one dictionary; the methods here only ever add types to it
    /// and never drop a type once loaded.
    /// </summary>
    public static class RAuditableObjectsDictionary
    {
        /// <summary>
        /// Runs once before the class is first used, so the methods below start from an empty
        /// dictionary rather than null.
        /// </summary>
        static RAuditableObjectsDictionary()
        {
            TypizedAuditObjectsCollection = new Dictionary<decimal, RAuditTypeizedObjectsCollection>();
        }

        /// <summary>
        /// Словарь аудитируемых объектов, где в каждой паре в Value лежит Dictionary этого типа, в котором загружены все аудиируемые объекты 
        /// для этого типа
        /// </summary>
        public static Dictionary<decimal, RAuditTypeizedObjectsCollection> TypizedAuditObjectsCollection { get; set; }

        /// <summary>
        /// Возвращает строковое представление для объекта в таком формате: "TypeID:ObjectID^" 
        /// </summary>
        /// <param name="id">идентификатор объекта</param>
        /// <param name="typeID">идентификатор типа объекта</param>
        /// <returns>строковое представление для объекта в таком формате: "TypeID:ObjectID^" </returns>
        public static string GetStringFindObject(decimal id, decimal typeID)
        {
            // The capacity only presizes the buffer: at most one short entry is appended, so the
            // result is either empty or a single "TypeID:ObjectID^" entry.
            StringBuilder builder = new StringBuilder(10000);
            // FirstOrDefault over the pairs yields a default pair whose Value is null when the
            // type is absent; that null is what triggers loading below.
            RAuditTypeizedObjectsCollection typizedDictionary = TypizedAuditObjectsCollection.FirstOrDefault(cur => cur.Key == typeID).Value;
            if (typizedDictionary == null)
            {
                // On a miss the type's full audit list is read from the data source once, and
                // later calls reuse the cached collection.
                AddTypeInAuditDictionary(typeID);
                typizedDictionary = TypizedAuditObjectsCollection.FirstOrDefault(cur => cur.Key == typeID).Value;
            }
            if (typizedDictionary != null)
            {
                // Both ID and TypeID must match: with id 15 and typeID 3 listed the result is
                // "3:15^", otherwise it is an empty string.
                if (typizedDictionary.FirstOrDefault(cur => cur.ID == id && cur.TypeID == typeID) != null)
                {
                    builder.Append(typeID + ":" + id + "^");
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Добавляет типизированную коллекцию для типа, добавленного в аудит
        /// </summary>
        /// <param name="typeID">добавляемый в аудит тип</param>
        private static void AddTypeInAuditDictionary(decimal typeID)
        {
            // TypeID is set before Load because the collection's TypeID property is declared as
            // the p_TypeID input of its read procedure.
            RAuditTypeizedObjectsCollection addedTypedObjectCol = new RAuditTypeizedObjectsCollection(typeID);
            addedTypedObjectCol.Load();
            // Dictionary.Add throws if the key already exists, which is why both callers first
            // confirm the type is missing (a null lookup or ContainsKey).
            TypizedAuditObjectsCollection.Add(typeID, addedTypedObjectCol);
        }

        /// <summary>
        /// Обновляет типизированную коллекцию 
        /// </summary>
        /// <param name="obj">добавляемый/удаляемый объект</param>
        public static void UpdateAuditDictionaryByAuditObject(RAuditableObjectWithFlag obj)
        {
            // Types not yet loaded are left alone here; their list is read whole on their first
            // lookup instead.
            if (TypizedAuditObjectsCollection.ContainsKey(obj.TypeID))
            {
                // obj.TypeID is a long while the keys are decimal; the long converts implicitly
                // and exactly, so the comparison matches the same key ContainsKey found.
                RAuditTypeizedObjectsCollection typizedObj = TypizedAuditObjectsCollection.FirstOrDefault(cur => cur.Key == obj.TypeID).Value;
                if (obj.IsAuditable)
                {
                    typizedObj.Add(new RAuditableObject(obj.ID, obj.TypeID));
                }
                else
                {
                    // The match uses both ID and TypeID, the same pair GetStringFindObject checks.
                    RAuditableObject audObj = typizedObj.FirstOrDefault(cur => cur.ID == obj.ID && cur.TypeID == obj.TypeID);
                    typizedObj.Remove(audObj);
                }
            }
        }

        /// <summary>
        /// Обновляет типизированную коллекцию в случае, когда добавляется новый объект
        /// </summary>
        /// <param name="obj">добавляемый/удаляемый объект</param>
        public static void UpdateAuditDictionaryByNewAuditObject(RAuditableObjectWithFlag obj)
        {
            // Loading the type first lets the following update apply its add or remove to a
            // freshly read list instead of being skipped.
            if (!TypizedAuditObjectsCollection.ContainsKey(obj.TypeID))
            {
                AddTypeInAuditDictionary(obj.TypeID);
            }
            UpdateAuditDictionaryByAuditObject(obj);
        }
    }

    /// <summary>
    /// Класс, хранящий ID и TypeID объекта, и представляющий собой добавленный в аудит объект
    /// </summary>
    [RLoadProcedure("EMPTY")]
    public class RAuditableObject : RBaseObject
    {
        private decimal m_ID;
        private decimal m_TypeID;

        /// <summary>
        /// Пустой конструктор
        /// </summary>
        public RAuditableObject()
        {
        }

        /// <summary>
        /// Конструктор с параметрами
        /// </summary>
        /// <param name="id">id объекта</param>
        /// <param name="typeId">typeId объекта</param>
        public RAuditableObject(decimal id, decimal typeId)
        {
            m_ID = id;
            m_TypeID = typeId;
        }

        /// <summary>
        /// id объекта
        /// </summary>
        [RSavedProperty("A16OBID")]
        public decimal ID
        {
            get
            {
                return m_ID;
            }
            set
            {
                m_ID = value;
            }
        }

        /// <summary>
        /// typeId объекта
        /// </summary>
        [RSavedProperty("A16OBTP")]
        public decimal TypeID
        {
            get
            {
                return m_TypeID;
            }
            set
            {
                m_TypeID = value;
            }
        }
    
    }

    /// <summary>
    /// Типизированная коллекция
    /// </summary>
    [RReadCollection("AUDIT_OBJECTS.GetAuditableObjectsByTypeID", ThisOnly = true)]
    public class RAuditTypeizedObjectsCollection : RBaseObjectCollection<RAuditableObject>
    {
        private decimal m_TypeID;

        /// <summary>
        /// Пустой конструктор
        /// </summary>
        public RAuditTypeizedObjectsCollection()
        {
            m_TypeID = 0;
        }

        /// <summary>
        /// Конструктор с параметрами
        /// </summary>
        /// <param name="typeID">TypeId</param>
        public RAuditTypeizedObjectsCollection(decimal typeID)
            : this()
        {
            m_TypeID = typeID;
        }

        /// <summary>
        /// TypeId
        /// </summary>
        [RServiceProperty("p_TypeID", Direction = System.Data.ParameterDirection.Input, OutDbType = Common.DbParameterType.Number)]
        public virtual decimal TypeID
        {
            get
            {
                return m_TypeID;
            }
            set
            {
                m_TypeID = value;
            }
        }
    }

    /// <summary>
    /// Each RSavedProperty pairs a column with a save parameter: ID, TypeID, the flag and Name go
    /// out as p_ObjectID, p_ObjectTypeID, p_AuditFlag and p_AuditName.
    /// </summary>
    [RLoadProcedure("EMPTY")]
    [RSavedProcedure("AUDIT_OBJECTS.SaveAuditObject", ThisOnly = true)]
    public class RAuditableObjectWithFlag : RBaseObject
    {
        private decimal m_ID;
        /// <summary>
        /// Held as long, unlike the decimal TypeID of RAuditableObject and the dictionary keys;
        /// widening long to decimal loses nothing.
        /// </summary>
        private long m_TypeID;
        private decimal m_IsAuditable;
        private int m_StateID;
        private string m_Name;
        private IObject m_AuditableObject;

        public RAuditableObjectWithFlag()
        {
        }

        /// <summary>
        /// Resolved from type metadata on every read; an empty string comes back when the type or a
        /// state with StateID is not found.
        /// </summary>
        public string StateName
        {
            get
            {
                string stateName = string.Empty;
                IType metadata = (QUARATOR.TypeManager.RTypePull.GetMetadataType(TypeID) as IType);
                if (metadata != null)
                {
                    IState state = metadata.ApplicationStates.FindByApplicationStateID(StateID);
                    if (state != null)
                    {
                        stateName = state.Name;
                    }
                }
                return stateName;
            }
        }

        [RSavedProperty("STATE", "")]
        public int StateID
        {
            get
            {
                // StateID and Name call CheckLoad before returning, while ID, TypeID and the flag
                // do not, so the key fields can be read without triggering a load.
                CheckLoad();
                return m_StateID;
            }
            set
            {
                m_StateID = value;
            }
        }
        /// <summary>
        /// id объекта
        /// </summary>
        [RSavedProperty("OBJECT_ID", "p_ObjectID")]
        public decimal ID
        {
            get
            {
                return m_ID;
            }
            set
            {
                m_ID = value;
            }
        }

        /// <summary>
        /// typeId объекта
        /// </summary>
        [RSavedProperty("TYPE_ID", "p_ObjectTypeID")]
        public long TypeID
        {
            get
            {
                return m_TypeID;
            }
            set
            {
                m_TypeID = value;
            }
        }

        [RSavedProperty("FLAG", "p_AuditFlag")]
        public decimal DecIsAuditable
        {
            get
            {
                return m_IsAuditable;
            }
            set
            {
                m_IsAuditable = value;
            }
        }
        [RSavedProperty("OBJECT_NAME", "p_AuditName")]
        public string Name
        {
            get
            {
                CheckLoad();
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }

        public IObject AuditableObject
        {
            get
            {
                if (m_AuditableObject == null)
                {
                    // Fetched once on first access and then cached; later changes to ID or TypeID
                    // do not refresh it.
                    m_AuditableObject = RBusinessObjectFactory.Current.GetObject(ID, TypeID);
                }
                return m_AuditableObject;
            }
        }

        public bool IsAuditable
        {
            get
            {
                // The flag is stored as a decimal: only exactly 1 reads as true, so 0 or any other
                // value reads as false, while the setter writes only 1 or 0.
                return m_IsAuditable == 1;
            }
            set
            {
                m_IsAuditable = value == true ? 1 : 0;
            }
        }
    }
}

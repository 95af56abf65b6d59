using System.Collections.Generic;
using System.Linq;

namespace QUARATOR.Business.Client
{
    /// <summary>
    /// Менеджер видов удостоверений личности клиентов
    /// </summary>
    public class RClientIdentDocTypeManager : IClientIdentDocTypeManager 
    {
        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public RClientIdentDocTypeManager()
        {
        }
        #region IClientIdentDocTypeManager Members

        /// <summary>
        /// Коллекция видов удостоверений клиентов
        /// </summary>
        public List<INaturalIdentDocType> ClientIdentDocTypeCollection 
        {
            get
            {
                // Each read builds a fresh list from the shared type collection, so callers may
                // change the result without touching the cached types.
                return RClientIdentDocTypeCollection.ClientIdentDocTypeCollection.Select(doc => (INaturalIdentDocType) doc).ToList();
            }
        }

        /// <summary>
        /// Коллекция видов удостоверений клиентов по основным видам
        /// </summary>
        public List<INaturalIdentDocType> ClientBaseIdentDocTypeCollection 
        {
            get
            {
                // Same projection as the full collection, but over the base kinds only; a new list
                // is built on every read.
                return RClientIdentDocTypeCollection.ClientBaseIdentDocTypeCollection.Select(doc => (INaturalIdentDocType)doc).ToList();
            }
        }

        /// <summary>
        /// Вернуть вид удостоверения личности клиента по идентификатору
        /// </summary>
        /// <param name="p_nDCTP">Номер - идентификатор</param>
        /// <returns></returns>
        public INaturalIdentDocType Find(decimal p_nDCTP)
        {
            // Lookup goes through the full collection, not the base one, so any known kind can be
            // found by its identifier.
            return RClientIdentDocTypeCollection.ClientIdentDocTypeCollection.Find(p_nDCTP);
        }

        #endregion

        /// <summary>
        /// Создание базового удостоверения личности клиента
        /// </summary>
        /// <param name="p_bIsActive">Признак действия</param>
        /// <param name="p_objOwner">Клиент-владелец</param>
        /// <returns>Документ клиента</returns>
        public static INaturalIdentDoc CreateIdentDoc(bool p_bIsActive, RClient p_objOwner)
        {
            return new RClientIdentDoc(p_bIsActive, p_objOwner);
        }

        /// <summary>
        /// Создание удостоверения личности клиента
        /// </summary>
        /// <param name="p_wellKnownClientIdentDocType">Известный вид документа</param>
        /// <param name="p_bIsActive">Признак действия</param>
        /// <param name="p_objOwner">Клиент-владелец</param>
        /// <returns>Документ клиента</returns>
        public static INaturalIdentDoc CreateIdentDoc(WellKnownClientIdentDocTypes p_wellKnownClientIdentDocType, bool p_bIsActive, RClient p_objOwner)
        {
            INaturalIdentDoc objIdentDoc;

            // SNILS has its own document class; every other known kind is a generic document bound
            // to the type found in the shared collection.
            if (p_wellKnownClientIdentDocType == WellKnownClientIdentDocTypes.Snils)
            {
                objIdentDoc = new RSnilsIdentDoc(p_bIsActive, p_objOwner);
            }
            else
            {
                var typeCollection = RClientIdentDocTypeCollection.ClientIdentDocTypeCollection;
                // The enum value is used directly as the type identifier, so enum members must
                // keep the same numbers as the stored types.
                RClientIdentDocType docType = typeCollection.Find((decimal)p_wellKnownClientIdentDocType);

                objIdentDoc = new RClientIdentDoc(docType, p_bIsActive, p_objOwner);
            }

            return objIdentDoc;
        }


        /// <summary>
        /// Создание удостоверения личности клиента
        /// </summary>
        /// <param name="p_objTypicalIdentDoc">Вид документа</param>
        /// <param name="p_bIsActive">Признак действия</param>
        /// <param name="p_objOwner">Клиент-владелец</param>
        /// <returns>Документ клиента</returns>
        public static INaturalIdentDoc CreateIdentDoc(INaturalIdentDocType p_objTypicalIdentDoc, bool p_bIsActive, RClient p_objOwner)
        {
            // The type's ID is cast to the enum without a range check, so an ID with no matching
            // member still goes through the generic branch and is looked up by its number.
            return CreateIdentDoc((WellKnownClientIdentDocTypes)p_objTypicalIdentDoc.ID, p_bIsActive, p_objOwner);
        }
    }
}

/*
 * Keeps one process-wide list of typical operation documents whose T61TYPE is 1. The list is
 * loaded from the database on first access under a lock. Reset discards it so that the next access
 * reloads it; RTypicalOperationDocumentManager calls Reset when a document of this type is deleted
 * or modified. Find searches the list by ID and throws if nothing matches.
 */
using System;
using System.Collections.Generic;

using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Financial.Columns;
using QUARATOR.TypeManager.Operation;
using QUARATOR.BusinessFactory;

namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// Класс (List(Of TypicalOperationDocument)) синглетона управляющего созданием доменных объектов типов ТОД
    /// </summary>
    public class RTypicalOperationDocumentCollection : List<ITypicalOperationDocument>
    {
        #region Поля
        /// <summary>
        /// Read without a lock on the fast path of the getter, and written only under the lock.
        /// </summary>
        private static RTypicalOperationDocumentCollection m_TypicalOperationDocumentCollection = null;
        #endregion


        #region Методы
        /// <summary>
        /// Сбрасывает кэш
        /// </summary>
        internal static void Reset()
        {
            // Locks on the type object, the same lock the getter uses, so a reset cannot
            // interleave with a load in progress.
            lock (typeof(RTypicalOperationDocumentCollection))
            {
                m_TypicalOperationDocumentCollection = null;
            }
        }
        #endregion

        #region Свойства
        /// <summary>
        /// Единственный экземпляр синглетона RTypicalOperationDocumentCollection
        /// </summary>
        public static RTypicalOperationDocumentCollection TypicalOperationDocumentCollection
        {
            get
            {
                // Double-checked loading: the field is copied to a local and checked again inside
                // the lock. The field is assigned only after Load finishes, so other threads never
                // see a partly filled list.
                RTypicalOperationDocumentCollection todCollection = m_TypicalOperationDocumentCollection;
                if (todCollection == null)
                {
                    lock (typeof(RTypicalOperationDocumentCollection))
                    {
                        todCollection = m_TypicalOperationDocumentCollection;
                        if (todCollection == null)
                        {
                            todCollection = new RTypicalOperationDocumentCollection();
                            todCollection.Load();
                            m_TypicalOperationDocumentCollection = todCollection;
                        }
                    }
                }
                return todCollection;
            }
        }

        #endregion
        #region Вспомогательные функции
        /// <summary>
        /// Заполняет коллекцию содержимым из БД
        /// </summary>
        public void Load()
        {
            // The borrowed provider is disposed when loading ends.
            using (var connection = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                Load(connection);
            }
        }

        /// <summary>
        /// Заполняет коллекцию содержимым из БД
        /// </summary>
        /// <param name="pConnection">Подключение к базе</param>
        public void Load(IRSaveProvider pConnection)
        {
            // The condition and the ordering are appended directly to SQLStatement_Select. ORDER
            // BY 2 sorts by the second selected column.
            string cmdText = RBaseTypicalOperationDocument.SQLStatement_Select + "T61TYPE = 1 ORDER BY 2";
            RBaseCommand command = new RBaseCommand(cmdText);
            ITypicalOperationDocumentManager rfs = REnvironment.Current.SystemPreferences.TypicalOperationDocumentManager;
            using (IRDataReader dr = pConnection.ExecuteReader(command.SQL, command.Parameters))
            {
                while (dr.Read())
                {
                    ITypicalOperationDocument todItem;
                    Int64 todid = Convert.ToInt64(dr["T61FHTP"]);
                    // Documents are obtained through the manager, so an object the factory already
                    // holds is reused. Such an object is filled from this row only if it is not
                    // loaded yet. Rows are appended; the list is not cleared first.
                    todItem = rfs.GetTypicalOperationDocument(todid);
                    if (!todItem.IsLoaded)
                        todItem.Load(dr);
                    Add(todItem);
                }
            }
        }

        /// <summary>
        /// Найти ТОД по ID
        /// </summary>
        /// <param name="idtp">Идентификатор</param>
        /// <returns>Доменный объект ТОД</returns>
        public ITypicalOperationDocument Find(decimal idtp)
        {
            // Returns the first document whose ID matches. If none matches, it throws with the ID
            // cast to long, which drops any fraction (12.7 becomes 12).
            ITypicalOperationDocument retval = null;
            foreach (ITypicalOperationDocument typicalOperationDocumentItem in this)
            {
                if (typicalOperationDocumentItem.ID == idtp)
                {
                    retval = typicalOperationDocumentItem;
                    break;
                }
            }
            if (retval == null)
            {
                throw new RTypicalOperationDocumentNotFoundException((long)idtp);
            }
            return retval;
        }
        #endregion
    }

    /// <summary>
    /// Cобственный класс исключений при поиске ТОД в коллекции
    /// </summary>
    public class RTypicalOperationDocumentNotFoundException : RGeneralException
    {
        /// <summary>
        /// Собственное "Сообщение об случившейся исключительной ситуации"
        /// </summary>
        /// <param name="p_nIDTP">Идентификатор ТОД</param>
        public RTypicalOperationDocumentNotFoundException(long p_nIDTP)
            : base("W0001", p_nIDTP.ToString())
        {
        }
    }
}

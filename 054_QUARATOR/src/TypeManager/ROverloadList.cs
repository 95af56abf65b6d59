/*
 * Caches overload categories (id, name and author) from table O20 and answers lookups by id or
 * name, plus a sorted list of their distinct authors. The cache is loaded by the static
 * constructor and marked stale by OverloadCategoryType events, so the next access through
 * objectList or a lookup reloads it. Reload can refill everything or refresh a single category by
 * id. Delete changes only the cached list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.DTCore;

namespace QUARATOR.TypeManager
{
    /// <summary>
    ///     Список всех категорий перегрузок
    /// </summary>
    public static class ROverloadList
    {
        /// <summary>
        ///     Определяет, изменился ли список
        /// </summary>
        private static bool _isObjectChanded = true;

        /// <summary>
        /// Full-load query used when Reload gets no id.
        /// </summary>
        private static string sSQL = "Select o20olid,o20name,o20auth from O20";

        /// <summary>
        /// Single-category query; :ID is bound from the "ID" parameter in Reload(id).
        /// </summary>
        private static string sSQL2 = "Select o20olid,o20name,o20auth from O20 Where o20olid=:ID";

        /// <summary>
        /// Entries reuse cutPhase for its Author field. The cutPhase constructor therefore tags
        /// each of them with the TypicalPhase type id.
        /// </summary>
        private static List<cutPhase> _cutObjects = new List<cutPhase>();

        /// <summary>
        ///     Список объектов типа мета объект
        /// </summary>
        public static List<cutPhase> objectList
        {
            get
            {
                if (_isObjectChanded)
                    Reload();
                return _cutObjects;
            }
            private set { _cutObjects = value; }
        }

        /// <summary>
        /// Builds a new list on every read, so callers may modify it without touching the cache.
        /// </summary>
        public static List<string> Authors
        {
            get
            {
                List<string> list = new List<string>();
                // Null authors are dropped, duplicates are removed, and the rest are sorted by the
                // default string comparer. For example, authors "b", null, "a", "b" yield ["a",
                // "b"].
                list.AddRange(objectList.Select((p => p.Author)).Where(a => a != null).Distinct().OrderBy(c => c.ToString()).Select(c => c.ToString()));
                return list;
            }
        }

        /// <summary>
        ///     Удаляет объект из списка
        /// </summary>
        public static void Delete(RObject tree)
        {
            cutPhase _itemToDelete = null;
            foreach (var _item in objectList)
            {
                // Removal needs both id and name to match. If several entries match, the last one
                // is removed; if none match, nothing happens.
                if (_item.ID == tree.ID && _item.Name == tree.Name)
                    _itemToDelete = _item;
            }
            if (_itemToDelete == null)
            {
                return;
            }
            objectList.Remove(_itemToDelete);
        }
        
        /// <summary>
        ///     Проверяет существует ли объект с таким именнем
        /// </summary>
        /// <param name="name">Имя объекта</param>
        /// <param name="id">ID объекта</param>
        /// <returns>Истина, если объект с таким именнем существует</returns>
        public static bool ExistName(string name, decimal id)
        {
            if (_isObjectChanded)
                Reload();

            foreach (CutObject ItemExistsObject in objectList)
            {
                // id <= 0 means any entry with the name. A positive id skips the entry with that
                // id, so an entry is never reported as clashing with itself.
                if (id <= 0)
                {
                    if (ItemExistsObject.Name == name)
                        return true;
                }
                else
                {
                    if (ItemExistsObject.ID != id && ItemExistsObject.Name == name)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        ///     Проверяет, что объект с таким ID существует
        /// </summary>
        /// <param name="id">ID объекта</param>
        /// <returns>Истина, если объект с таким ID существует</returns>
        public static bool ExistId(decimal id)
        {
            if (_isObjectChanded)
                Reload();
            foreach (CutObject ItemExistsObject in objectList)
            {
                if (ItemExistsObject.ID == id)
                    return true;
            }
            return false;
        }

        /// <summary>
        ///     Имя объекта по ID
        /// </summary>
        public static string GetName(decimal id)
        {
            if (_isObjectChanded)
                Reload();

            foreach (CutObject ItemExistsObject in objectList)
            {
                if (ItemExistsObject.ID == id)
                    return ItemExistsObject.Name;
            }
            // An empty string means the id is unknown.
            return "";
        }

        /// <summary>
        ///     ID объекта по Текстовому ключу объекта
        /// </summary>
        public static decimal GetID(string name)
        {
            if (_isObjectChanded)
                Reload();

            foreach (CutObject ItemExistsObject in objectList)
            {
                if (ItemExistsObject.Name == name)
                    return ItemExistsObject.ID;
            }
            // -1 means no category has this name.
            return -1;
        }

        /// <summary>
        ///     Объект по ID
        /// </summary>
        public static cutPhase GetByID(decimal id)
        {
            if (_isObjectChanded)
                Reload();

            foreach (cutPhase ItemExistsObject in objectList)
            {
                if (ItemExistsObject.ID == id)
                    return ItemExistsObject;
            }
            return null;
        }

        /// <summary>
        ///     Объект по имени
        /// </summary>
        public static cutPhase GetByName(string name)
        {
            if (_isObjectChanded)
                Reload();

            foreach (cutPhase ItemExistsObject in objectList)
            {
                if (ItemExistsObject.Name == name)
                    return ItemExistsObject;
            }
            return null;
        }


        /// <summary>
        ///     Перезагрузка значений списка обычная и по категориям
        /// </summary>
        public static void Reload(Decimal? id = null)
        {
            using (var queryEngine = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                RBaseCommand command;

                // Without an id, the cache is cleared and fully reloaded.
                if (id == null)
                {
                    command = new RBaseCommand(sSQL);
                    _cutObjects.Clear();
                }
                else
                {
                    // With an id, the cached entry is removed and the single row is re-read and
                    // appended, so it moves to the end of the list. If the row no longer exists in
                    // O20, it simply vanishes from the cache.
                    command = new RBaseCommand(sSQL2);
                    command.Parameters.Add("ID", id);
                    // If the cache is stale, GetByID performs a full reload before this removal.
                    cutPhase obj = GetByID((Decimal)id);
                    if (obj != null)
                        _cutObjects.Remove(obj);
                }

                using (IDataReader reader = queryEngine.ExecuteReader(command.SQL, command.Parameters))
                {
                    while (reader.Read())
                    {
                        cutPhase itemObject = new cutPhase();
                        object oValue;

                        oValue = reader["o20olid"];
                        if (oValue != DBNull.Value)
                            itemObject.ID = Convert.ToDecimal(oValue);

                        oValue = reader["o20name"];
                        if (oValue != DBNull.Value)
                            itemObject.Name =  oValue.ToString();

                        // Author may remain null; Authors filters such entries out.
                        oValue = reader["o20auth"];
                        if (oValue != DBNull.Value)
                            itemObject.Author = oValue.ToString();

                        _cutObjects.Add(itemObject);
                    }

                }
            }
            // Cleared after either kind of reload; an exception earlier leaves it set so the next
            // access retries.
            _isObjectChanded = false;
        }

        static ROverloadList()
        {
            // Subscribes first, then loads, like the other lists apart from RActionList.
            InitializedEvent();
            Reload();
        }

        /// <summary>
        /// Обработчик события
        /// </summary>
        private static QUARATOR.Core.Event.OnEventHandler g_EventHandler;
        /// <summary>
        /// Регистрация обработчика события изменения объектов
        /// </summary>
        private static void InitializedEvent()
        {
            REnvironment.Current.EventManager.OnEvent += new OnEventHandler(OnEventHandler);
        }

        /// <summary>
        /// Обработчик события
        /// </summary>
        /// <param name="e"></param>
        private static void OnEventHandler(IEvent e)
        {
            // Only OverloadCategoryType events mark this list stale.
            if (e.ObjectType == RObjectStandardTypes.OverloadCategoryType)
            {
                _isObjectChanded = true;
            }
        }
    }
}

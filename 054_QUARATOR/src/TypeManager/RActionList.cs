/*
 * Keeps an in-memory cache of the id, name and guid of every row of table T50 whose T50OBTP is
 * 907, and answers lookups by id and name against it. The cache is marked stale at startup and
 * again whenever the event manager reports a change to TypicalBankPromoAction objects. The next
 * access through ObjectList or any lookup then reloads the whole list from the database. Add and
 * Delete change only the in-memory list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.DTCore;

namespace QUARATOR.TypeManager
{
    /// <summary>
    ///     Список всех объектов
    /// </summary>
    public static class RActionList
    {
        /// <summary>
        ///     Определяет, изменился ли список
        /// </summary>
        private static bool isObjectChanded = true;

        /// <summary>
        /// Backing list for ObjectList. Reload clears and refills this same instance, so a
        /// reference obtained earlier sees the new contents rather than an old copy.
        /// </summary>
        private static List<CutObject> _cutObjectList = new List<CutObject>();

        /// <summary>
        ///     Список объектов типа мета объект
        /// </summary>
        public static List<CutObject> ObjectList
        {
            get
            {
                // Every read goes through this check, so a stale flag set by the event handler
                // costs exactly one full database reload on the next access.
                if (isObjectChanded)
                    Reload();
                return _cutObjectList;
            }
            private set { _cutObjectList = value; }
        }


        /// <summary>
        ///     Добавляет объект в список
        /// </summary>
        /// <param name="obj">Объект для добавления</param>
        public static void Add(IObject obj)
        {
            // Passing -1 makes ExistName match any entry with this name, ignoring ids.
            bool _ExistName = ExistName(obj.Name, -1);
            bool _ExistId = ExistId(obj.ID);
            // The two checks are independent: if the name is on one entry and the id on another,
            // both are true and the call still returns without adding anything.
            if (_ExistName && _ExistId)
                return;
            if (_ExistName && !_ExistId)
                throw new Exception("Не уникальное имя " + obj.Name + " " + obj.ID.ToString());
            if (!_ExistName && _ExistId)
                throw new Exception("Не уникальный идентификатор " + obj.Name + " " + obj.ID.ToString());
            // Only ID and Name are copied; the new entry keeps CutObject's defaults for TypeID and
            // Guid, unlike entries built by Reload.
            ObjectList.Add(new CutObject
            {
                ID = obj.ID,
                Name = obj.Name
            }
            );
        }

        /// <summary>
        ///     Удаляет объект из списка
        /// </summary>
        public static void Delete(IObject Operation)
        {
            CutObject _itemToDelete = null;
            foreach (var _item in ObjectList)
            {
                // An entry is removed only when both id and name match. With duplicates, the last
                // match found is the one removed.
                if (_item.ID == Operation.ID && _item.Name == Operation.Name)
                    _itemToDelete = _item;
            }
            // Deleting an object that is not cached is silently ignored.
            if (_itemToDelete == null)
            {
                return;
            }
            ObjectList.Remove(_itemToDelete);

        }


        /// <summary>
        ///     Проверяет существует ли объект с таким именнем
        /// </summary>
        /// <param name="name">Имя объекта</param>
        /// <returns>Истина, если объект с таким именнем существует</returns>
        public static bool ExistName(String name, decimal id)
        {
            if (isObjectChanded)
                Reload();

            foreach (CutObject ItemExistsObject in ObjectList)
            {
                // An id of zero or less means "any entry with this name". A positive id asks
                // whether another entry already uses the name. For example, with {5, "A"} cached:
                // ExistName("A", 5) is false, and ExistName("A", 7) and ExistName("A", -1) are
                // true.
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
            if (isObjectChanded)
                Reload();
            foreach (CutObject ItemExistsObject in ObjectList)
            {
                if (ItemExistsObject.ID == id)
                    return true;
            }
            return false;
        }

        /// <summary>
        ///     Имя объекта по ID
        /// </summary>
        /// <param name="id">ID объекта</param>
        public static String GetName(decimal id)
        {
            if (isObjectChanded)
                Reload();

            foreach (CutObject ItemExistsObject in ObjectList)
            {
                if (ItemExistsObject.ID == id)
                    return ItemExistsObject.Name;
            }
            // A missing id yields an empty string rather than null.
            return "";
        }

        /// <summary>
        ///     ID объекта по Текстовому ключу объекта
        /// </summary>
        /// <param name="Name">Текстовый ключ</param>
        public static decimal GetID(string Name)
        {
            if (isObjectChanded)
                Reload();

            foreach (CutObject ItemExistsObject in ObjectList)
            {
                if (ItemExistsObject.Name == Name)
                    return ItemExistsObject.ID;
            }
            // -1 signals that no entry has this name.
            return -1;
        }


        public static CutObject GetByID(decimal ID)
        {
            if (isObjectChanded)
                Reload();

            foreach (CutObject ItemOperation in ObjectList)
            {
                if (ItemOperation.ID == ID)
                    return ItemOperation;
            }
            return null;
        }

        public static CutObject GetByName(String Name)
        {
            if (isObjectChanded)
                Reload();

            foreach (CutObject ItemOperation in ObjectList)
            {
                if (ItemOperation.Name == Name)
                    return ItemOperation;
            }
            return null;
        }

        /// <summary>
        /// Loads the list before subscribing to change events.
        /// </summary>
        static RActionList()
        {
            Reload();
            InitializedEvent();
        }

        /// <summary>
        /// Reload list value
        /// </summary>
        public static void Reload()
        {
            // The provider is taken from the pool per reload and disposed by the using block when
            // the reload ends.
            using (var queryEngine = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                string sql = "select t50rdid,t50name,t50guid from T50 WHERE T50OBTP=907";
                RBaseCommand command = new RBaseCommand(sql);
                using (IDataReader reader = queryEngine.ExecuteReader(command.SQL, command.Parameters))
                {
                    // The list is cleared only after the query has returned a reader, so if
                    // ExecuteReader throws, the old contents remain and the flag stays true so the
                    // next access retries.
                    _cutObjectList.Clear();
                    while (reader.Read())
                    {
                        CutObject ItemObject = new CutObject();
                        // Every loaded entry is tagged with the promo-action type, regardless of
                        // the row's contents.
                        ItemObject.TypeID = (long)RObjectStandardTypes.TypicalBankPromoAction;
                        object oValue;
                        oValue = reader["t50rdid"];
                        // A NULL column leaves the corresponding property at its default instead
                        // of failing the conversion.
                        if (oValue != DBNull.Value)
                            ItemObject.ID = Convert.ToDecimal(oValue);
                        oValue = reader["t50name"];
                        if (oValue != DBNull.Value)
                            ItemObject.Name =  oValue.ToString();
                        oValue = reader["t50guid"];
                        if (oValue != DBNull.Value)
                            ItemObject.Guid =  oValue.ToString();
                        _cutObjectList.Add(ItemObject);
                    }

                }
            }
            // The flag is cleared only after all rows are read. An exception while reading leaves
            // a partial list but keeps the flag set, so the next access reloads again.
            isObjectChanded = false;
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
            // The delegate is kept in a static field as well as added to OnEvent.
            g_EventHandler = new OnEventHandler(OnEventHandler);
            REnvironment.Current.EventManager.OnEvent += g_EventHandler;
        }

        /// <summary>
        /// Обработчик события
        /// </summary>
        /// <param name="e"></param>
        private static void OnEventHandler(IEvent e)
        {
            // Only events for this object type mark the cache stale; the reload itself waits for
            // the next access.
            if (e.ObjectType == RObjectStandardTypes.TypicalBankPromoAction)
            {
                isObjectChanded = true;
            }
        }
    }
}

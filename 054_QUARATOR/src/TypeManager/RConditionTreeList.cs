/*
 * Caches the id and name of every condition tree from table P15 and answers existence and lookup
 * queries by id or name. The cache starts stale, is loaded by the static constructor, and is
 * marked stale again by a ConditionTreeType event from the event manager. Any later access then
 * reloads it. Reload can either refill the whole list or refresh a single entry by id. Add and
 * Delete touch only the cached list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.DTCore;

namespace QUARATOR.TypeManager
{
    /// <summary>
    ///     Список всех объектов
    /// </summary>
    public static class RConditionTreeList
    {
        /// <summary>
        ///     Определяет, изменился ли список
        /// </summary>
        private static bool _isObjectChanded = true;

        /// <summary>
        /// Full-load query used by Reload when no id is given.
        /// </summary>
        private static string sSQL = "select P15OBID ,P15NAME from P15";

        /// <summary>
        /// Single-row query for Reload(id); :ID is bound from the parameter named "ID".
        /// </summary>
        private static string sSQL2 = "select P15OBID ,P15NAME from P15 Where P15OBID=:ID";

        private static List<CutObject> _cutObjects = new List<CutObject>();

        /// <summary>
        ///     Список объектов типа мета объект
        /// </summary>
        public static List<CutObject> objectList
        {
            // Accessing this property is what triggers a pending full reload.
            get
            {
                if (_isObjectChanded)
                    Reload();
                return _cutObjects;
            }
            private set { _cutObjects = value; }
        }


        /// <summary>
        ///     Добавляет объект в список
        /// </summary>
        /// <param name="tree">Объект для добавления</param>
        public static void Add(RObject tree)
        {
            // -1 makes ExistName look for the name on any entry.
            bool _ExistName = ExistName(tree.Name, -1);
            bool _ExistId = ExistId(tree.ID);
            // If both the name and the id are already cached, possibly on different entries,
            // nothing is added.
            if (_ExistName && _ExistId)
                return;
            // Only a known id with an unknown name is rejected. A known name with a new id falls
            // through and is added, so two cached entries can share a name.
            if (!_ExistName && _ExistId)
                throw new Exception("Не уникальный идентификатор дерева" + tree.Name + " " + tree.ID.ToString());
            objectList.Add(new CutObject
            {
                ID = tree.ID,
                Name = tree.Name
            }
            );
        }

        /// <summary>
        ///     Удаляет объект из списка
        /// </summary>
        public static void Delete(RObject tree)
        {
            CutObject _itemToDelete = null;
            foreach (var _item in objectList)
            {
                // Both id and name must match; if several entries match, the last one is removed.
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
        /// <param name="Name">Имя объекта</param>
        /// <returns>Истина, если объект с таким именнем существует</returns>
        public static bool ExistName(String Name, decimal ID)
        {
            if (_isObjectChanded)
                Reload();

            foreach (CutObject ItemExistsObject in objectList)
            {
                // With ID <= 0 any entry with the name counts. With a positive ID, the entry with
                // that same ID is skipped, so an object keeping its own name is not reported as a
                // clash.
                if (ID <= 0)
                {
                    if (ItemExistsObject.Name == Name)
                        return true;
                }
                else
                {
                    if (ItemExistsObject.ID != ID && ItemExistsObject.Name == Name)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        ///     Проверяет, что объект с таким ID существует
        /// </summary>
        /// <param name="ID">ID объекта</param>
        /// <returns>Истина, если объект с таким ID существует</returns>
        public static bool ExistId(decimal ID)
        {
            if (_isObjectChanded)
                Reload();
            foreach (CutObject ItemExistsObject in objectList)
            {
                if (ItemExistsObject.ID == ID)
                    return true;
            }
            return false;
        }

        /// <summary>
        ///     Имя объекта по ID
        /// </summary>
        /// <param name="ID">ID объекта</param>
        public static String GetName(decimal ID)
        {
            if (_isObjectChanded)
                Reload();

            foreach (CutObject ItemExistsObject in objectList)
            {
                if (ItemExistsObject.ID == ID)
                    return ItemExistsObject.Name;
            }
            // An empty string, not null, means the id is unknown.
            return "";
        }

        /// <summary>
        ///     ID объекта по Текстовому ключу объекта
        /// </summary>
        /// <param name="Name">Текстовый ключ</param>
        public static decimal GetID(string Name)
        {
            if (_isObjectChanded)
                Reload();

            foreach (CutObject ItemExistsObject in objectList)
            {
                if (ItemExistsObject.Name == Name)
                    return ItemExistsObject.ID;
            }
            // -1 means no entry has this name.
            return -1;
        }


        public static CutObject GetByID(decimal ID)
        {
            if (_isObjectChanded)
                Reload();

            foreach (CutObject ItemExistsObject in objectList)
            {
                if (ItemExistsObject.ID == ID)
                    return ItemExistsObject;
            }
            return null;
        }

        public static CutObject GetByName(String Name)
        {
            if (_isObjectChanded)
                Reload();

            foreach (CutObject ItemExistsObject in objectList)
            {
                if (ItemExistsObject.Name == Name)
                    return ItemExistsObject;
            }
            return null;
        }

        /// <summary>
        /// Subscribes to change events first, then performs the initial full load.
        /// </summary>
        static RConditionTreeList()
        {
            InitializedEvent();
            Reload();
        }

        /// <summary>
        /// Reload list value
        /// </summary>
        public static void Reload(Decimal? id = null)
        {
            using (var queryEngine = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                RBaseCommand command;

                // Without an id, the whole list is discarded and refilled from P15.
                if (id == null)
                {
                    command = new RBaseCommand(sSQL);
                    _cutObjects.Clear();
                }
                else
                {
                    // With an id, only that row is refreshed. The cached entry is removed, and the
                    // row is re-read and appended at the end of the list. For example, Reload(12)
                    // removes entry 12 and adds back whatever P15OBID=12 returns; if the row no
                    // longer exists, the entry simply disappears.
                    command = new RBaseCommand(sSQL2);
                    command.Parameters.Add("ID", id);
                    // GetByID runs a full Reload first if the cache is stale, so a partial reload
                    // on a stale cache effectively becomes a full reload followed by this
                    // single-row refresh.
                    CutObject obj = GetByID((Decimal)id);
                    if (obj != null)
                        _cutObjects.Remove(obj);
                }

                using (IDataReader reader = queryEngine.ExecuteReader(command.SQL, command.Parameters))
                {
                    while (reader.Read())
                    {
                        CutObject ItemObject = new CutObject();
                        object oValue;
                        oValue = reader["P15OBID"];
                        // NULL columns leave ID or Name at their defaults.
                        if (oValue != DBNull.Value)
                            ItemObject.ID = Convert.ToDecimal(oValue);
                        oValue = reader["P15NAME"];
                        if (oValue != DBNull.Value)
                            ItemObject.Name =  oValue.ToString();
                        _cutObjects.Add(ItemObject);
                    }

                }
            }
            // Set after both full and single-id reloads, so either clears a pending stale mark.
            _isObjectChanded = false;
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
            // Any ConditionTreeType event marks the whole list stale; it does not use the
            // single-id reload.
            if (e.ObjectType == RObjectStandardTypes.ConditionTreeType)
            {
                _isObjectChanded = true;
            }
        }

    }


}

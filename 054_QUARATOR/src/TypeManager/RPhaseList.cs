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
    public static class RPhaseList
    {
        /// <summary>
        ///     Определяет, изменился ли список
        /// </summary>
        private static bool isOperationsChanded = true;

        /// <summary>
        /// Holds phases despite the field name; each entry has an ID, name and author.
        /// </summary>
        private static List<cutPhase> cutOperations = new List<cutPhase>();

        /// <summary>
        ///     Список объектов типа мета объект
        /// </summary>
        public static List<cutPhase> objectList
        {
            get
            {
                // A stale list is reloaded before it is returned.
                if (isOperationsChanded)
                    Reload();
                return cutOperations;
            }
            private set { cutOperations = value; }
        }


        /// <summary>
        ///     Добавляет объект в список
        /// </summary>
        /// <param name="operation">Объект для добавления</param>
        public static void Add(RTypicalPhase operation)
        {
            // -1 makes the name check count any entry with this name.
            bool _ExistName = ExistName(operation.Name, -1);
            bool _ExistId = ExistId(operation.ID);
            // A phase already present with both name and ID is ignored.
            if (_ExistName && _ExistId)
                return;
            // A partial match on either name or ID throws instead of adding a conflicting entry.
            if (_ExistName && !_ExistId)
                throw new Exception("Не уникальное имя этапа" + operation.Name + " " + operation.ID.ToString());
            if (!_ExistName && _ExistId)
                throw new Exception("Не уникальный идентификатор" + operation.Name + " " + operation.ID.ToString());
            objectList.Add(new cutPhase
            {
                ID = operation.ID,
                Name = operation.Name,
                Author = operation.Author
            }
            );
        }

        /// <summary>
        ///     Удаляет объект из списка
        /// </summary>
        /// <param name="Operation">Объект для удаления</param>
        public static void Delete(RTypicalPhase Operation)
        {
            cutPhase _itemToDelete = null;
            foreach (var _item in objectList)
            {
                // Both ID and name must match for the entry to be removed.
                if (_item.ID == Operation.ID && _item.Name == Operation.Name)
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
            if (isOperationsChanded)
                Reload();

            foreach (CutObject ItemOperation in objectList)
            {
                // Zero or a negative ID means a new phase: any equal name conflicts.
                if (ID <= 0)
                {
                    if (ItemOperation.Name == Name)
                        return true;
                }
                else
                {
                    // An existing phase's own entry is skipped, so keeping its name passes.
                    if (ItemOperation.ID != ID && ItemOperation.Name == Name)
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
            // Reads through objectList, which reloads first if the list is stale.
            foreach (CutObject ItemOperation in objectList)
            {
                if (ItemOperation.ID == ID)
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
            if (isOperationsChanded)
                Reload();

            foreach (CutObject ItemOperation in objectList)
            {
                if (ItemOperation.ID == ID)
                    return ItemOperation.Name;
            }
            // An unknown ID gives an empty string.
            return "";
        }

        /// <summary>
        ///     ID объекта по Текстовому ключу объекта
        /// </summary>
        /// <param name="Name">Текстовый ключ</param>
        public static decimal GetID(string Name)
        {
            if (isOperationsChanded)
                Reload();

            foreach (CutObject ItemOperation in objectList)
            {
                if (ItemOperation.Name == Name)
                    return ItemOperation.ID;
            }
            // -1 means no phase has this name.
            return -1;
        }


        /// <summary>
        ///     Вернуть объект по ID
        /// </summary>
        /// <param name="ID">ID объекта</param>
        /// <returns>Объект или null, если его нет</returns>
        public static cutPhase GetByID(decimal ID)
        {
            if (isOperationsChanded)
                Reload();

            foreach (cutPhase ItemOperation in objectList)
            {
                if (ItemOperation.ID == ID)
                    return ItemOperation;
            }
            return null;
        }

        /// <summary>
        ///     Вернуть объект по имени
        /// </summary>
        /// <param name="Name">Имя объекта</param>
        /// <returns>Объект или null, если его нет</returns>
        public static cutPhase GetByName(String Name)
        {
            if (isOperationsChanded)
                Reload();

            foreach (cutPhase ItemOperation in objectList)
            {
                if (ItemOperation.Name == Name)
                    return ItemOperation;
            }
            return null;
        }

        /// <summary>
        /// Subscribes before the first load, so a change event during loading still marks the list.
        /// </summary>
        static RPhaseList()
        {
            InitializedEvent();
            Reload();
        }

        /// <summary>
        /// Reload list
        /// </summary>
        public static void Reload()
        {
            using (var queryEngine = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                string sql = "select T12PHNM ,T12PHTP,T12PHAU from T12";
                RBaseCommand command = new RBaseCommand(sql);
                using (IDataReader reader = queryEngine.ExecuteReader(command.SQL, command.Parameters))
                {
                    // The list is cleared only after the query has returned a reader.
                    cutOperations.Clear();
                    while (reader.Read())
                    {
                        cutPhase ItemOperation = new cutPhase();
                        object oValue;
                        oValue = reader["T12PHTP"];
                        if (oValue != DBNull.Value)
                            ItemOperation.ID = Convert.ToDecimal(oValue);
                        oValue = reader["T12PHNM"];
                        if (oValue != DBNull.Value)
                            ItemOperation.Name =  oValue.ToString();

                        oValue = reader["T12PHAU"];
                        if (oValue != DBNull.Value)
                            ItemOperation.Author =  oValue.ToString();
                       
                       
                        cutOperations.Add(ItemOperation);
                    }

                }
            }
            // The flag is cleared only when all rows have been read.
            isOperationsChanded = false;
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
            g_EventHandler = new OnEventHandler(OnEventHandler);
            REnvironment.Current.EventManager.OnEvent += g_EventHandler;
        }

        /// <summary>
        /// Обработчик события
        /// </summary>
        /// <param name="e"></param>
        private static void OnEventHandler(IEvent e)
        {
            // Only stage-type events make the phase list stale.
            if (e.ObjectType == RObjectStandardTypes.TypicalPhase)
            {
                isOperationsChanded = true;
            }
        }
    }
}

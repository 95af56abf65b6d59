/*
 * Caches typical operations from table T11, left-joined to T14 for each operation's constant name,
 * and answers lookups by id, name or constant name. The cache is loaded by the static constructor
 * and marked stale by TypicalOperation events; the next access through OperationList or a lookup
 * reloads it. FreeConstantNames separately lists constants in T80 that no operation uses, cached
 * until the next change event. Add and Delete change only the in-memory list; on a conflict, Add
 * resynchronises with the database instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QUARATOR.Business.Core;
using QUARATOR.DTCore;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Event;

namespace QUARATOR.TypeManager
{
    /// <summary>
    ///     Список всех операций
    /// </summary>
    public static class ROperationList
    {
        /// <summary>
        ///     Определяет, изменился ли список
        /// </summary>
        private static bool isOperationsChanded = true;

        /// <summary>
        /// Backing list. Reload clears and refills it in place.
        /// </summary>
        private static List<cutOperation> cutOperations = new List<QUARATOR.TypeManager.cutOperation>();

        /// <summary>
        ///     Список операций
        /// </summary>
        public static List<cutOperation> OperationList
        {
            get
            {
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
        public static void Add(RTypicalOperation operation)
        {
            // -1 makes ExistName check the name against every cached operation.
            bool _ExistName = ExistName(operation.Name, -1);
            bool _ExistId = ExistId(operation.ID);

            // When both the name and the id are already known, possibly on different entries, the
            // operation is treated as already cached.
            if (_ExistName && _ExistId)
                return;

            // A conflict on only the name or only the id triggers a full reload from the database
            // instead of an exception, and the operation is not added by hand.
            if (_ExistName && !_ExistId)
            {
                Reload();
                return;
            }
            if (!_ExistName && _ExistId)
            {
                Reload();
                return;
            }

            // SystemName is stored as its string form, so GetByConstantName can later find this
            // entry by that text.
            OperationList.Add(new cutOperation
            {
                ID = operation.ID,
                Name = operation.Name,
                Author = operation.Author,
                ConstantName = operation.SystemName.ToString()
            }
            );
        }

        /// <summary>
        ///     Удаляет объект из списка
        /// </summary>
        /// <param name="operation">Объект для удаления</param>
        public static void Delete(RTypicalOperation operation)
        {
            cutOperation _itemToDelete = null;
            foreach (var _item in OperationList)
            {
                // Removal needs both id and name to match; with duplicates, the last match is
                // removed.
                if (_item.ID == operation.ID && _item.Name == operation.Name)
                    _itemToDelete = _item;
            }
            if (_itemToDelete == null)
            {
                return;
            }
            OperationList.Remove(_itemToDelete);

        }


        /// <summary>
        ///     Проверяет существует ли объект с таким именнем
        /// </summary>
        /// <param name="operationName">Имя объекта</param>
        /// <returns>Истина, если объект с таким именнем существует</returns>
        public static bool ExistName(String operationName, decimal ID)
        {
            if (isOperationsChanded)
                Reload();

            // cutOperation derives from CutObject through cutPhase, so the loop can read items as
            // CutObject.
            foreach (CutObject ItemOperation in OperationList)
            {
                // For ID <= 0 any operation with the name counts. Otherwise the operation with
                // that ID is excluded, so renaming check on itself returns false. For example,
                // with {3, "Pay"} cached, ExistName("Pay", 3) is false and ExistName("Pay", 4) is
                // true.
                if (ID <= 0)
                {
                    if (ItemOperation.Name == operationName)
                        return true;
                }
                else
                {
                    if (ItemOperation.ID != ID && ItemOperation.Name == operationName)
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
            // There is no flag check here, but reading OperationList performs the pending reload
            // anyway.
            foreach (CutObject ItemOperation in OperationList)
            {
                if (ItemOperation.ID == ID)
                    return true;
            }
            return false;
        }

        /// <summary>
        ///     Вернуть объект по ID
        /// </summary>
        /// <param name="id">ID объекта</param>
        /// <returns>Объект или null, если его нет</returns>
        public static cutOperation GetByID(decimal id)
        {
            if (isOperationsChanded)
                Reload();

            foreach (cutOperation ItemOperation in OperationList)
            {
                if (ItemOperation.ID == id)
                    return ItemOperation;
            }
            return null;
        }

        /// <summary>
        ///     Вернуть объект по Текстовому ключу объекта
        /// </summary>
        /// <param name="constantName">Текстовый ключ</param>
        /// <returns>Объект или null, если его нет</returns>
        public static cutOperation GetByConstantName(string constantName)
        {
            if (isOperationsChanded)
                Reload();

            foreach (cutOperation ItemOperation in OperationList)
            {
                // Operations without a T14 row have a null ConstantName, so passing null returns
                // the first such operation.
                if (ItemOperation.ConstantName == constantName)
                    return ItemOperation;
            }
            return null;
        }

        /// <summary>
        ///     Вернуть объект по имени
        /// </summary>
        /// <param name="name">Имя объекта</param>
        /// <returns>Объект или null, если его нет</returns>
        public static cutOperation GetByName(String name)
        {
            if (isOperationsChanded)
                Reload();

            foreach (cutOperation ItemOperation in OperationList)
            {
                if (ItemOperation.Name == name)
                    return ItemOperation;
            }
            return null;
        }

        /// <summary>
        ///     Имя объекта по ID
        /// </summary>
        /// <param name="id">ID объекта</param>
        public static String GetName(decimal id)
        {
            if (isOperationsChanded)
                Reload();

            foreach (CutObject ItemOperation in OperationList)
            {
                if (ItemOperation.ID == id)
                    return ItemOperation.Name;
            }
            // An empty string signals an unknown id.
            return "";
        }

        /// <summary>
        ///     ID объекта по Текстовому ключу объекта
        /// </summary>
        /// <param name="name">Текстовый ключ</param>
        public static decimal GetID(string name)
        {
            if (isOperationsChanded)
                Reload();

            foreach (CutObject ItemOperation in OperationList)
            {
                if (ItemOperation.Name == name)
                    return ItemOperation.ID;
            }
            // -1 signals that no operation has this name.
            return -1;
        }

        /// <summary>
        /// Subscribes to change events, then performs the initial load.
        /// </summary>
        static ROperationList()
        {
            InitializedEvent();
            Reload();
        }

        /// <summary>
        /// Reload list value
        /// </summary>
        public static void Reload()
        {
            using (var queryEngine = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // The LEFT JOIN keeps operations that have no T14 row; their T14OPTC comes back
                // NULL, and ConstantName stays unset.
                string sql = "select T11OPNM ,T11OPTP,T14OPTC,T11OPAU,T11Guid from T11 LEFT JOIN  T14  on t11OPTP=T14OPTP";
                RBaseCommand command = new RBaseCommand(sql);
                using (IDataReader reader = queryEngine.ExecuteReader(command.SQL, command.Parameters))
                {
                    // Cleared only after ExecuteReader succeeds, so a failing query keeps the
                    // previous list and leaves the stale flag set.
                    cutOperations.Clear();
                    while (reader.Read())
                    {
                        cutOperation ItemOperation = new cutOperation();
                        object oValue;
                        // The operation's id comes from T11OPTP, the same column used to join T14.
                        oValue = reader["T11OPTP"];
                        if (oValue != DBNull.Value)
                            ItemOperation.ID = Convert.ToDecimal(oValue);
                        oValue = reader["T11OPNM"];
                        if (oValue != DBNull.Value)
                            ItemOperation.Name =  oValue.ToString();
                        // T14OPTC is the constant name that GetByConstantName and
                        // FreeConstantNames work with.
                        oValue = reader["T14OPTC"];
                        if (oValue != DBNull.Value)
                            ItemOperation.ConstantName =  oValue.ToString();
                        oValue = reader["T11OPAU"];
                        if (oValue != DBNull.Value)
                            ItemOperation.Author =  oValue.ToString();
                        oValue = reader["T11GUID"];
                        if (oValue != DBNull.Value)
                            ItemOperation.Guid =  oValue.ToString();
                        cutOperations.Add(ItemOperation);
                    }

                }
            }
            // Cleared only after every row is read, so a failure mid-read leaves the flag set and
            // forces another reload.
            isOperationsChanded = false;
        }

        
        private static List<string> _constantNames;
        /// <summary>
        ///     Коллекция констант операций
        /// </summary>
        public static List<string> ConstantNames
        {
            get
            {
                // Because Reload clears the flag, this property and FreeConstantNames each notice
                // a pending reload only if they are the first to read it.
                if (isOperationsChanded)
                {
                    Reload();
                    _constantNames = null;
                }

                if (_constantNames == null)
                {
                    _constantNames = new List<string>();
                }
                return _constantNames;
            }
        }

        private static List<string> _free_constantNames;
        /// <summary>
        ///     Коллекция свободных констант операций
        /// </summary>
        public static List<string> FreeConstantNames
        {
            get
            {
                // A pending reload also discards the cached free-constant list so it is queried
                // again.
                if (isOperationsChanded)
                {
                    Reload();
                    _free_constantNames = null;
                }

                if (_free_constantNames == null)
                {
                    _free_constantNames = new List<string>();
                    // The "<нет>" entry always comes first, ahead of the names from the database.
                    _free_constantNames.Add("<нет>");


                    using (var queryEngine = REnvironment.Current.SaveProviderPool.GetProvider()) {
                        // Selects T80 constants of type 47 whose key does not appear as any T14
                        // constant name, meaning no operation uses them yet.
                        string sql = "Select t80cstk from T80 where T80CTYP=47 And t80cstk not in (Select t14optc  from T14)";
                        RBaseCommand command = new RBaseCommand( sql );
                        using (IDataReader reader = queryEngine.ExecuteReader( command.SQL, command.Parameters )) {
                            while (reader.Read()) {
                                // NULL keys are skipped, so every added entry is a non-null
                                // string.
                                if (reader[ 0 ] != DBNull.Value)
                                    _free_constantNames.Add(  reader[0].ToString() );
                             
                               
                            }
                        }
                    }
                }
                // The list is cached and reused until a TypicalOperation event or a detected
                // reload resets it to null.
                return _free_constantNames;
            }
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
            if (e.ObjectType == RObjectStandardTypes.TypicalOperation)
            {
                // Besides marking the operation list stale, the handler drops the free-constant
                // cache at once, since assigning or freeing constants changes that result.
                isOperationsChanded = true;
                _free_constantNames = null;
            }
        }
    }
}

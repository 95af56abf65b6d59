using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Core.Event;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager.Report;

namespace QUARATOR.TypeManager.Report
{
    /// <summary>
    /// Статическкий класс со списком всех отчетов в системе
    /// </summary>
    public static class RReportsList
    {
        static RReportsList()
        {
            InitializedEvent();
        }

        #region Все отчеты
        private static List<cutReport> _cutReports;
        /// <summary>
        /// Все отчеты
        /// </summary>
        public static List<cutReport> Reports
        {
            get
            {
                // Double-checked lazy load. The list is rebuilt after an event for object type 616
                // clears it, and a reader may get the old list or trigger the reload.
                if (_cutReports == null)
                {
                    lock (typeof(cutReport))
                        if (_cutReports == null)
                            Reload();
                }
                return _cutReports;
            }
        }
        #endregion

        #region группы
        /// <summary>
        /// Авторы
        /// </summary>
        public static List<string> Authors
        {
            get
            {
                List < string > tmp = new List<string>();
                foreach(var z in Reports.Select(p=>p.Author).Where(a=>a!=null).Distinct().OrderBy(c=>c.ToString()))
                {
                    tmp.Add(z.ToString());
                }
                return tmp;
            }
        }
        /// <summary>
        /// Группы
        /// </summary>
        public static List<string> Groups
        {
            get
            {
                List < string > tmp = new List<string>();
                foreach(var z in Reports.Select(p=>p.Group).Distinct().OrderBy(c=>c.ToString()))
                {
                    tmp.Add(z.ToString());
                }
                return tmp;
            }
        }
        #endregion

        #region Проверка существования имени в системе
        /// <summary>
        /// Проверка существования отчетов с указанным именем
        /// </summary>
        /// <param name="ReportName">Имя отчета для поиска</param>
        /// <param name="ID">ID отображаемого объекта</param>
        /// <returns>Если найден отчет с таким же именем - true</returns>
        public static bool ExistName(string ReportName, decimal ID)
        {
            foreach (cutReport p in Reports)
                if (ID <= 0)
                {
                    if (p.Name == ReportName)
                        return true;
                }
                else
                {
                    if (p.ID != ID && p.Name == ReportName)
                        return true;
                }
            return false;
        }
        /// <summary>
        /// Проверка существования отчетов с указанным короткимо именем
        /// </summary>
        /// <param name="shortName">Короткое имя отчета для поиска</param>
        /// <param name="ID">ID отображаемого объекта</param>
        /// <returns>Если найден отчет с таким же коротким именем - true</returns>
        public static bool ExistShortName(string shortName, decimal ID)
        {
            foreach (cutReport p in Reports)
                if (ID < 0)
                {
                    if (p.ShortName == shortName)
                        return true;
                }
                else
                {
                    if (p.ID != ID && p.ShortName == shortName)
                        return true;
                }
            return false;
        }

        /// <summary>
        /// Поиск идентификатора отчета по его имени, ENG:Fernd ID of the report by name
        /// </summary>
        /// <param name="Name">Имя отчета</param>
        /// <returns>Идентификатор отчета или -1 в случае отсутствия имени в списке</returns>
        public static decimal FindByName(string Name)
        {
            foreach (cutReport p in Reports)
                if (p.Name == Name)
                    return p.Id;
            // -1 means not found; the first match in name order wins.
            return -1;
        }

        /// <summary>
        /// Проверка наличия отчета с таким ID
        /// </summary>
        /// <param name="ID">ID отчета</param>
        /// <returns>Если нет отчета с таким ID - false</returns>
        public static bool ExistID(decimal ID)
        {
            foreach (cutReport p in Reports)
                if (p.Id == ID)
                    return true;
            return false;
        }
        #endregion

        #region Работа с идентификаторами
        /// <summary>
        /// Короткое имя для идентификатора
        /// </summary>
        /// <param name="ID">Идентификатор отчета</param>
        /// <returns>Короткое имя отчета</returns>
        public static string GetShortName(decimal ID)
        {
            foreach (cutReport p in Reports)
                if (p.Id == ID)
                    return p.ShortName;
            return String.Empty;
        }

        /// <summary>
        /// Полное имя для идентификатора
        /// </summary>
        /// <param name="ID">Идентификатор отчета</param>
        /// <returns>Полное имя отчета</returns>
        public static string GetFullName(decimal ID)
        {
            foreach (cutReport p in Reports)
                if (p.Id == ID)
                    return p.Name;
            return String.Empty;
        }

        /// <summary>
        /// Полное имя для имени
        /// </summary>
        /// <param name="Name">Имя отчета</param>
        /// <returns>Полное имя отчета</returns>
        public static string GetFullName(string Name)
        {
            foreach (cutReport p in Reports)
                if (p.ShortName == Name)
                    return p.Name;
            return String.Empty;
        }

        /// <summary>
        /// Идентификатор для короткого имени
        /// </summary>
        /// <param name="shortName">Короткое имя отчета</param>
        /// <returns>Идентификатор отчета</returns>
        public static decimal GetID(string shortName)
        {
            foreach (cutReport p in Reports)
            {
                if (p.ShortName == shortName)
                    return p.Id;
            }
            // Unlike the other lookups, a missing short name throws instead of returning a
            // default.
            throw new RReportNotFoundException(shortName);
        }

        public static cutReport GetByShortName(string shortName)
        {
            foreach (cutReport p in Reports)
            {
                if (p.ShortName == shortName)
                    return p;
            }
            return null;
        }

        public static cutReport GetByName(string name)
        {
            foreach (cutReport p in Reports)
            {
                if (p.Name == name)
                    return p;
            }
            return null;
        }

        #endregion

        #region Переопределение списка
        /// <summary>
        /// Перечитать список
        /// </summary>
        public static void Reload()
        {
            // Builds the new list completely before assigning it, so readers never see a
            // half-filled list. Columns that are NULL leave the default value on the entry.
            List<cutReport> newlist = new List<cutReport>();
            using (IRSaveProvider pConnect = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                const string sSQL = "select R04RTCD ,R04NAME ,R04RNSM ,R04CRET ,R04RTYP, R04TYPE " +
                    "from R04 order by R04NAME";
                RBaseCommand cmd = new RBaseCommand(sSQL);
                using (System.Data.IDataReader reader = pConnect.ExecuteReader(cmd.SQL, cmd.Parameters))
                {
                    while (reader.Read())
                    {
                        cutReport cr = new cutReport();
                        object obj = reader["R04RTCD"];
                        if (obj != DBNull.Value)
                        {
                            cr.ID = Convert.ToDecimal(obj);

                        }
                        obj = reader["R04NAME"];
                        if (obj != DBNull.Value)
                        {
                            cr.Name = obj.ToString();
                        }

                        obj = reader["R04RNSM"];
                        if (obj != DBNull.Value)
                        {
                            cr.ShortName = obj.ToString();
                        }

                        obj = reader["R04CRET"];
                        if (obj != DBNull.Value)
                        {
                            cr.Author = obj.ToString();
                        }

                        obj = reader["R04RTYP"];
                        if (obj != DBNull.Value)
                        {
                            cr.Group = obj.ToString();
                        }

                        obj = reader["R04TYPE"];
                        if (obj != DBNull.Value)
                        {
                            cr.Type = (RReportType)Convert.ToInt32(obj);
                        }
                        newlist.Add(cr);
                    }
                }
            }
            _cutReports = newlist;
        }
        #endregion

        /// <summary>
        /// Подписка на событие перезагрузки классификатора
        /// </summary>
        private static void InitializedEvent()
        {
            // The delegate is kept in a static field so the subscription lives with the type; it
            // is never unsubscribed.
            g_EventHandler = OnEventHandler;
            REnvironment.Current.EventManager.OnEvent += g_EventHandler;
        }


        private static OnEventHandler g_EventHandler;


        /// <summary>
        /// Обработчик событий в тек. сессии пользователя
        /// </summary>
        /// <param name="e">Аргументы события</param>
        private static void OnEventHandler(IEvent e)
        {
            if (e.ObjectTypeID == 616)
            {
                // Only clears the cache; the next read of Reports reloads it.
                _cutReports = null;
            }
        }

        /// <summary>
        /// Поиск отчетов по группе
        /// </summary>
        /// <param name="groupName">Группа отчетов</param>
        /// <returns>Список cutReport соответствующий группе</returns>
        public static List<cutReport> GetGroup(string groupName)
        {
            List<cutReport> retList = new List<cutReport>();
            foreach (cutReport item in Reports)
            {
                if (groupName == item.Group)
                    retList.Add(item);
            }
            return retList;
        }

        /// <summary>
        /// Поиск отчетов по типу
        /// </summary>
        /// <param name="reportType">Тип отчета (Инструмент типового объекта или меню пользователя)</param>
        /// <returns>Список cutReport соответствующий типу</returns>
        public static List<cutReport> GetByType(RReportType reportType)
        {
            List<cutReport> retList = new List<cutReport>();
            foreach (cutReport item in Reports)
            {
                if (reportType == item.Type)
                    retList.Add(item);
            }
            return retList;
        }
    }
}

/*
 * Caches report short names against report IDs in one static dictionary, filled lazily from table
 * R04 on the first request for a name or ID. GetId resolves strings through the name lookup and
 * converts any other value straight to a decimal. GetShortName resolves an ID to a name, and adds
 * a reserved entry for -1 instead of querying. Report events evict cached entries by ID, so later
 * lookups reload them.
 */
using System;
using System.Collections.Generic;
using System.Transactions;
using System.Data;
using System.Linq;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Core;
using QUARATOR.Core.Event;

namespace QUARATOR.Common
{
    /// <summary>
    /// Единая коллекция сопоставления ID и ShortName
    /// </summary>
    internal static class ReportNameIdCollection
    {
        #region Fields

        internal readonly static Dictionary<string, Decimal> _reportCollection;
        #endregion

        #region Methods

        static ReportNameIdCollection()
        {
            _reportCollection = new Dictionary<string, Decimal>();
            g_EventHandler = new OnEventHandler(OnEventHandler);
            // If no event manager exists when the class is first used, nothing is subscribed and
            // events never evict cached entries.
            if (REnvironment.Current.EventManager != null)
            {
                 REnvironment.Current.EventManager.OnEvent += g_EventHandler;
            }
        }

        private static readonly OnEventHandler g_EventHandler ;

        private static void OnEventHandler(IEvent e)
        {
            if (e.ObjectType == RObjectStandardTypes.Report)
            {
                lock (_reportCollection)
                {
                    foreach (IEventObject eventObj in e.Objects)
                    {
                        // Finds the entry by value with a linear scan. When none matches, the
                        // default pair has a null key, so nothing is removed.
                        var existsReport = _reportCollection.FirstOrDefault(p => p.Value == (decimal)eventObj.ObjectID);
                        if (!String.IsNullOrEmpty(existsReport.Key))
                        {
                            _reportCollection.Remove(existsReport.Key);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Получить ID для Отчета.
        /// </summary>
        /// <param name="ident">ShortName/ReportID</param>
        public static Decimal GetId(object ident)
        {
            if (ident == null)
            {
                throw new ArgumentNullException("ident");
            }
            Decimal id;
            if (ident is String)
            {
                id = ReportByName((String)ident);
            }
            else
            {
                id = Convert.ToDecimal(ident);
            }
            return (id);
        }

        /// <summary>
        /// Получить ShortName для Отчета.
        /// </summary>
        /// <param name="id">Report ID</param>
        public static String GetShortName(Decimal id)
        {
            lock (_reportCollection)
            {
            // For an uncached id, -1 gets the reserved key without a database call. Any other id
            // is loaded from R04, which throws RReportNotFoundException when no row exists.
            if (!_reportCollection.ContainsValue(id))
            {
                if(id== -1)
                    {
                    _reportCollection.Add("~GenParam~",id);
                    }
                else
                {
                loadById(id);
                }
            }
            String result = null;
            // Scans every pair and keeps the last key whose value equals id. It returns null only
            // if none matched.
            foreach (KeyValuePair<string, Decimal> pair in _reportCollection)
            {
                if (pair.Value == id)
                {
                    result = pair.Key;
                }
            }
            return (result);
            }
        }

       
        /// <summary>
        /// Removes the entry keyed by this short name. An absent name is ignored, and a null name
        /// throws ArgumentNullException.
        /// </summary>
        internal static void removeFromCollection(String name)
        {
            _reportCollection.Remove(name);
        }

        private static Decimal ReportByName(String shortName)
        {
            
            Decimal result;
            lock (_reportCollection)
            {
                // On a miss the row is loaded into the dictionary and read back by the same key.
                // An unknown name throws RReportNotFoundException from AddCollection.
                if (!_reportCollection.TryGetValue(shortName, out result))
                {
                    loadByName(shortName);
                    result = _reportCollection[shortName];
                }
            }
            return (result);
        }

        /// <summary>
        /// Ensures the id is cached, with the same -1 rule as GetShortName, and returns the id
        /// unchanged.
        /// </summary>
        private static Decimal ReportById(Decimal id)
        {
            if (!_reportCollection.ContainsValue(id))
            {
                if(id==-1)
                {
                _reportCollection.Add("~GenParam~",id);
                }
                else
                {
                loadById(id);
                }
            }
            return (id);
        }

        private static void loadById(Decimal id)
        {
            String sql = "select R04RTCD,R04RNSM from R04 Where R04RTCD=:ID";
            AddCollection(new RBaseCommand(sql) { Parameters = { { "ID", id } } }, id);

        }

        private static void loadByName(string name)
        {
            RBaseCommand cmd;
            // A null or empty name becomes an IS NULL query, because comparing a NULL column with
            // = is never true in SQL.
            if (!String.IsNullOrEmpty(name))
            {
                String sql = "select R04RTCD,R04RNSM from R04 Where R04RNSM =:NAME";
                cmd = new RBaseCommand(sql);
                cmd.Parameters.Add("NAME", name);
            }
            else
            {
                String sql = "select R04RTCD,R04RNSM from R04 Where R04RNSM is null";
                cmd = new RBaseCommand(sql);
            }
            AddCollection(cmd, name);
        }

        /// <summary>
        /// Reads only the first row. A null R04RTCD is cached as -1 and a null R04RNSM as "", so a
        /// report without a short name is keyed by the empty string. With no row it throws
        /// RReportNotFoundException carrying the requested name or id.
        /// </summary>
        private static void AddCollection(RBaseCommand command, Object ident)
        {
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                using (IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
                {
                    if (reader.Read())
                    {
                        Decimal id = -1;
                        string name = string.Empty;
                        object tmp = reader["R04RTCD"];
                        if (tmp != DBNull.Value)
                        {
                            id = Convert.ToDecimal(tmp);
                        }
                        tmp = reader["R04RNSM"];
                        if (tmp != DBNull.Value)
                        {
                            name = tmp.ToString();
                        }
                        // Add throws ArgumentException if this name is already a key.
                        _reportCollection.Add(name, id);
                    }
                    else
                    {
                        throw new RReportNotFoundException(ident);
                    }
                }
            }
        }
        #endregion
    }

}

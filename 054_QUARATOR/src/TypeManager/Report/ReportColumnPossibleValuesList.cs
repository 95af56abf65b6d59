/*
 * Caches every set of allowed values from T93 in one static list, loaded through a pooled provider
 * on first access and ordered by name. Values and Reset share one lock, so after a Reset only one
 * caller runs the reload. Until the next Reset, all callers receive the same list instance.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QUARATOR.Common;

namespace QUARATOR.TypeManager.Report
{
    /// <summary>
    /// Все наборы допустимых значений (T93), прочитанные один раз; Reset перечитывает их
    /// при следующем обращении.
    /// </summary>
    public static class ReportColumnPossibleValuesList
    {
        /// <summary>
        /// Пустой набор: "набор не задан"
        /// </summary>
        public static readonly SetOfValues Empty = new SetOfValues(true) { Name = string.Empty };

        private static readonly object _lock = new object();
        private static List<SetOfValues> _values;

        public static List<SetOfValues> Values
        {
            get
            {
                lock (_lock)
                {
                    if (_values == null)
                        _values = Load();
                    return _values;
                }
            }
        }

        /// <summary>
        /// Набор по идентификатору; null, если такого нет.
        /// </summary>
        public static SetOfValues Find(decimal id)
        {
            // A linear search over the cached list that returns null, not Empty, when no set has
            // that ID, including when T93 is empty.
            return Values.FirstOrDefault(v => v.ID == id);
        }

        public static void Reset()
        {
            lock (_lock)
            {
                // This only drops the cache; the query runs again on the next access to Values or
                // Find.
                _values = null;
            }
        }

        private static List<SetOfValues> Load()
        {
            List<SetOfValues> result = new List<SetOfValues>();
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                RBaseCommand command = new RBaseCommand("select T93IDLS, T93NAME, T93QURY from T93 order by T93NAME");
                using (IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
                {
                    while (reader.Read())
                    {
                        SetOfValues set = new SetOfValues();
                        set.Load(reader);
                        result.Add(set);
                    }
                }
            }
            return result;
        }
    }
}

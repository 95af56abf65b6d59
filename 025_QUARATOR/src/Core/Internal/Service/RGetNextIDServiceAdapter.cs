using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Core.Internal.Service
{
    /// <summary>
    /// Next free ID of a table. IDs below the threshold form the standard range, the others the
    /// user range; the next ID follows the largest one of the asked range, and an empty range
    /// starts at 1 (standard) or at the threshold (user).
    /// </summary>
    internal class RGetNextIDServiceAdapter
    {
        private readonly bool m_Standard;
        private readonly string m_TableName;
        private readonly string m_IDColumnName;
        private readonly int m_StandardRangeThreshold;

        public RGetNextIDServiceAdapter(bool standard, string tableName, string idColumnName, int standardRangeThreshold)
        {
            m_Standard = standard;
            m_TableName = tableName;
            m_IDColumnName = idColumnName;
            m_StandardRangeThreshold = standardRangeThreshold;
        }

        /// <summary>
        /// The next ID; set by Execute.
        /// </summary>
        public decimal Result { get; private set; }

        public void Execute()
        {
            // Table and column are names, not values, so they stand in the text; the range bounds
            // are parameters.
            string sql = "select max(" + m_IDColumnName + ") from " + m_TableName + " where "
                + m_IDColumnName + (m_Standard ? " < :nThreshold" : " >= :nThreshold");
            RBaseCommand command = new RBaseCommand(sql);
            command.Parameters.Add("nThreshold", m_StandardRangeThreshold);

            decimal result = m_Standard ? 1 : m_StandardRangeThreshold;
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                using (IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
                {
                    if (reader.Read() && reader[0] != DBNull.Value)
                    {
                        result = Convert.ToDecimal(reader[0]) + 1;
                    }
                }
            }
            Result = result;
        }
    }
}

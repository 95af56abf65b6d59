/*
 * Passes SQL text to DINAMIC_SELECT.SetString as the single input p_sData. The text is stored at
 * construction and exposed read-only.
 */
using QUARATOR.Common;

namespace QUARATOR.SQL.Service
{
    [RServiceName("DINAMIC_SELECT.SetString", AutoAddErrorParam = false)]
    internal class SetSQLForParsingService : RExecServiceAdapter
    {
        private string m_sSQL;
        public SetSQLForParsingService(string sql)
        {
            m_sSQL = sql;
        }

        [RServiceProperty("p_sData")]
        public string SQL
        {
            get { return m_sSQL; }
        }
    }
}

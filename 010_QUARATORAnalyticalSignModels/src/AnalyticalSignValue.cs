/*
 * Holds one pair of strings, FieldA and FieldB. RAnalyticalSignQuery fills a pair from columns A
 * and B of each row its query returns, and the parameterless constructor starts both fields as
 * empty strings.
 */
namespace QUARATOR.AnalyticalSign.Models
{
    public class AnalyticalSignValue : IAnalyticalSignValue
    {
        private string m_FieldA;
        private string m_FieldB;

        public AnalyticalSignValue()
        {
            m_FieldA = string.Empty;
            m_FieldB = string.Empty;
        }

        public AnalyticalSignValue(string strA, string strB)
        {
            m_FieldA = strA;
            m_FieldB = strB;
        }

        public string FieldA
        {
            get
            { return m_FieldA; }
            set
            { m_FieldA = value; }
        }

        public string FieldB
        {
            get
            { return m_FieldB; }
            set
            { m_FieldB = value; }
        }
    }
}

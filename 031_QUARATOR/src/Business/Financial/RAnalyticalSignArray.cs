/*
 * Keeps name/value pairs in two parallel lists, replacing the value in place when a name is added
 * again, and joins them into one caret-separated string in first-insertion order.
 */
using System.Collections.Generic;

namespace QUARATOR.Business.Financial
{
    internal class RAnalyticalSignArray
    {
        /// <summary>
        /// Index i here pairs with index i in m_ValuesArray, so both lists are appended together.
        /// </summary>
        IList<string> m_NamesArray;
        IList<string> m_ValuesArray;
        public RAnalyticalSignArray()
        {
            m_NamesArray = new List<string>();
            m_ValuesArray = new List<string>();
        }
        public void AddAnalyticalSign(string  sName, string  sValue)
        {
            if (!m_NamesArray.Exist(sName))
            {
                m_NamesArray.Add(sName);
                m_ValuesArray.Add(sValue);
            }
            else
            {
                m_ValuesArray[m_NamesArray.IndexOf(sName)] = sValue;
            }
        }
        public string GetSignList()
        {
            string vResult = "";
            foreach (string vEntry in m_NamesArray)
            {
                vResult += string.Format("{0}^{1}^", vEntry, m_ValuesArray[m_NamesArray.IndexOf(vEntry)]);
            }
            // For A=1 and B=2 the loop builds "A^1^B^2^", and trimming removes the trailing caret
            // to give "A^1^B^2".
            return vResult.Trim('^');
        }
    }
}

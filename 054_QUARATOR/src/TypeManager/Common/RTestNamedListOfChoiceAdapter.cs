/*
 * Packs the arguments of TREE.TestNLOfChoice. The constructor fills a tree id and two strings, and
 * every property is tagged InputOutput, including the two that the constructor leaves unset.
 * Unlike most adapters here, the service attribute sets AutoAddErrorParam to false.
 */
using System;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.TypeManager.Common
{
    [RServiceName("TREE.TestNLOfChoice", AutoAddErrorParam = false)]
    public class RTestNamedListOfChoiceAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// Order is the tree id, then the sign string, then the values string. The two strings are
        /// stored as given, null included.
        /// </summary>
        public RTestNamedListOfChoiceAdapter(decimal IdNamedListOfChoice, string anSignString, string valuesString)
            : base()
        {
            m_IdNamedListOfChoice = IdNamedListOfChoice;
            m_AnaliticalSignsString = anSignString;
            m_ValuesString = valuesString;


        }


        /// <summary>
        /// Mapped to p_nTreeID; the property name and the parameter name differ, so match on the
        /// attribute.
        /// </summary>
        private decimal m_IdNamedListOfChoice;
        [RServiceProperty("p_nTreeID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
        public decimal IdNamedListOfChoice
        {
            get { return m_IdNamedListOfChoice; }
            set { m_IdNamedListOfChoice = value; }
        }

        private string m_AnaliticalSignsString;
        [RServiceProperty("p_nMANP", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar2)]
        public string AnaliticalSignsString
        {
            get { return m_AnaliticalSignsString; }
            set { m_AnaliticalSignsString = value; }
        }

        private string m_ValuesString;
        [RServiceProperty("p_nMANV", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar2)]
        public string ValuesString
        {
            get { return m_ValuesString; }
            set { m_ValuesString = value; }
        }

        /// <summary>
        /// Left unset by the constructor, so it reads null until written, while
        /// IdNodeOdNamedListOfChoice below reads 0 until written.
        /// </summary>
        private string m_ResultCode;
        [RServiceProperty("p_nLOLI", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar2)]
        public string ResultCode
        {
            get { return m_ResultCode; }
            set { m_ResultCode = value; }
        }

        private decimal m_IdNodeOdNamedListOfChoice;
        [RServiceProperty("p_nCRNT", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
        public decimal IdNodeOdNamedListOfChoice
        {
            get { return m_IdNodeOdNamedListOfChoice; }
            set { m_IdNodeOdNamedListOfChoice = value; }
        }

    }

}

/*
 * Maps search inputs onto the LEGAL.GetUCKEAHierarchy call, which the RReadCollection attribute
 * marks as a function. The two properties supply the p_flag number and the p_n13param text (up to
 * 250 characters) as input parameters.
 */
using System.Data ;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Legal.Applications.ViewModels
{
    [RReadCollection("LEGAL.GetUCKEAHierarchy", Method = RReadMethod.Function)]
    public class RSWPartialHierarchAdapter : RBaseCollectionServiceAdapter
    {
        private decimal m_flag;
        private string m_paramSearch;

        /// <summary>
        /// The constructor sets both parameters; the property setters can change them later, before
        /// the call is made.
        /// </summary>
        public RSWPartialHierarchAdapter(decimal flag, string param)
        {
            m_flag = flag;
            m_paramSearch = param;
        }

        [RServiceProperty( "p_flag", Direction = ParameterDirection.Input,
            OutDbType = DbParameterType.Number )]
        public decimal FlagParamSearch
        {
            get { return m_flag; }
            set { m_flag = value; }
        }

        [RServiceProperty( "p_n13param", Size = 250, Direction = ParameterDirection.Input,
            OutDbType = DbParameterType.Varchar2 )]
        public string ParamSearch
        {
            get { return m_paramSearch; }
            set { m_paramSearch = value; }
        }
    }
}

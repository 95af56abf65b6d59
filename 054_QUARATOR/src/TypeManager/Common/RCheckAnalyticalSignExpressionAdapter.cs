/*
 * Holds one expression string for the service TREE.CheckASExpression. The constructor stores it,
 * the Expression property tags it as the Varchar2 input p_sExpression, and the service attribute
 * sets AutoAddErrorParam.
 */
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.TypeManager.Common
{
    [RServiceName("TREE.CheckASExpression", AutoAddErrorParam = true)]
    public class RCheckAnalyticalSignExpressionAdapter : RExecServiceAdapter
    {
        private string m_Expression;

        public RCheckAnalyticalSignExpressionAdapter(string exp)
            : base()
        {
            m_Expression = exp;
        }

        [RServiceProperty("p_sExpression", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Varchar2)]
        public string Expression
        {
            get { return m_Expression; }
            set { m_Expression = value; }
        }
    }

}

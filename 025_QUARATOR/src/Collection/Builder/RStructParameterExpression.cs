/*
 * Renders a nested SQL expression against the child parameters of a tree parameter. It renders
 * only when the tree parameter is enabled and at least one child is enabled and not IsSign;
 * otherwise it returns an empty string. Rendered output always ends with a newline.
 */
using QUARATOR.Core;
using QUARATOR.Core.Security;
namespace QUARATOR.Collection.Builder
{
    public class RStructParameterExpression : RParameterExpression    //Тестирую вывод строк типа * в куски таблиц
    {
        private RExpression _expression;
    
        public RExpression Expression
        {
            get { return _expression; }
        }

        public RStructParameterExpression(string paramName, IExpression sqlExpression)
            : base(paramName)
        {            
            // sqlExpression must be an RExpression, because any other IExpression type makes this
            // cast throw.
            _expression = (RExpression)sqlExpression;
        }

        protected override string VirtGetText(CydaLixQuery sqlQuery, CydaLixParameterCollection parameters, bool forExec)
        {

            string rez= string.Empty;
            bool tempRezEnabled = false;
            var treeParam = parameters[this.ParameterName];

            if (treeParam.IsEnabled)
            {                
                // Children marked IsSign never count as active, even when they are enabled.
                foreach (var param in treeParam.ChildParameters)
                {
                    if ((!param.IsSign) && (param.IsEnabled))
                    {
                        tempRezEnabled = true;
                        break;
                    }
                }
                if (tempRezEnabled)
                    rez = Expression.GetText(sqlQuery, treeParam.ChildParameters, forExec)+System.Environment.NewLine;                
            }

            return rez;
        }  
    }

    
}

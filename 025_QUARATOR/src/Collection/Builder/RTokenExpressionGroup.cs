/*
 * Before rendering as an ordinary token expression, every parameter whose metadata role is IsMark
 * is switched on if it is disabled or has no values. The change is made on the shared parameter
 * objects and remains after rendering.
 */
using QUARATOR.Core;
using QUARATOR.Core.Security;

namespace QUARATOR.Collection.Builder
{
    //группа для параметров проверяем  отметки всех *
    internal class RTokenExpressionGroup : RTokenExpression
    {
        public RTokenExpressionGroup(string text) : base(text) { }      

        protected override string VirtGetText(CydaLixQuery sqlQuery, CydaLixParameterCollection parameters, bool forExec)
        {
            foreach (var param in parameters)
            {                
               
                if (param.ParameterMetaData.Role == QUARATOR.Business.TypeManager.Report.CydaLixParameterRole.IsMark)  //Признак мульимногострочности
                {
                    if ((!param.IsEnabled) || (param.Values.Count == 0)) param.IsEnabled = true;
                }
            }            
            
            return base.VirtGetText(sqlQuery, parameters, forExec);
        }        
    }
}

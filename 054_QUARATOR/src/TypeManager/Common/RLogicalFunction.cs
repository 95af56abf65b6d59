using System;
using System.Collections.Generic;
using System.Diagnostics;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.TypeManager.Common
{
    /// <summary>
    /// При изменениях обратить внимание на класс ExpressionParser !
    /// </summary>
    [DebuggerDisplay("RLogicalFunction (   «{" + nameof(Name) + "}»  Arg.Count={Arguments.Count} ) ")]
    public class RLogicalFunction : RFunction
    {
        /// <summary>
        /// Sets the kind only; with no description there is no FunctionType to check.
        /// </summary>
        public RLogicalFunction() { _variableType = VariableType.LogicalFunction; }

        public RLogicalFunction(IFunctionDescription variableDescription)
            : base(variableDescription)
        {
            // A logical function accepts only a Logical description; any other type fails here,
            // before the instance can be used.
            if (variableDescription.FunctionType != FunctionPresentationType.Logical)
            {
                throw new Exception("FunctionType должен быть Logical ПЕРЕДАН-> " + variableDescription.FunctionType);
            }
            _variableType = VariableType.LogicalFunction;
        }
        /// <summary>
        /// Проверка, возможно ли добавить данную переменную в набор агргуметов функции
        /// </summary>
        public override bool CanAddArg(IVariableDescription variableD)
        {
            // Every argument of AND/OR must be comparable with the boolean domain, whatever its
            // position or how many arguments there are already.
            IDomain domain = variableD.Domain;
            return domain.IsComparableWith(RDomainPull.BooleanDomain);
        }


        /// <summary>
        /// Проверка, возможно ли добавить(вставить) данную переменную в набор агргуметов функции
        /// </summary>        
        public override bool CanInsertArg(IVariableDescription variableD, int place)
        {
            // Position does not matter for a logical function, so inserting has the same rule as
            // appending.
            return CanAddArg(variableD);
        }

        /// <summary>
        /// Проверка, возможно ли заменить переменную в наборе агргуметов функции
        /// </summary>
        public override bool CanReplaceArg(IVariableDescription variableD, int place)
        {
            return CanAddArg(variableD);
        }

        /// <summary>
        /// Список переменных можно использовать в качестве аргумента данной функции
        /// </summary>
        /// <param name="var">Переменная для которой строится список (можно не заполнять)</param>
        /// <returns></returns>
        public override List<object> GetArgumentAvailable(RVariable var)
        {
            // Reduces the base list to RVariable items with a boolean-comparable domain; plain
            // descriptions and other objects are dropped.
            List<object> val = base.GetArgumentAvailable(var);
            List<object> result = new List<object>();

            foreach (object vr in val)
            {
                RVariable rvr = vr as RVariable;
                if (rvr != null && rvr.VariableDescription.Domain.IsComparableWith(RDomainPull.BooleanDomain))
                {
                    result.Add(rvr);
                }
            }
            return result;
        }

        public override void DeleteVariable(RVariable variable)
        {
            // ParentFunction is set to null again after Remove, so the variable is detached even
            // when it was not in the list.
            Arguments.Remove(variable);            
            variable.ParentFunction = null;            
        }           
    }
}

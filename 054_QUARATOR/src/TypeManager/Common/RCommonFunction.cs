/*
 * Function node for functions whose presentation type is Other. It decides which variables may
 * fill each argument slot by comparing domains with the function's parameter list, and the last
 * parameter repeats when IsParams is set. GetArgumentAvailable narrows the base candidates to the
 * slot's domain and puts a constant entry in front. GetExpression renders the call. For XPath it
 * substitutes argument expressions into a template; for other languages it builds name(args).
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager;
using System.Text.RegularExpressions;

namespace QUARATOR.TypeManager.Common
{
    [DebuggerDisplay("RCommonFunction («{" + nameof(Name) + "}»  Arg.Count={Arguments.Count} ) ")]
    public class RCommonFunction : RFunction
    {
        public RCommonFunction() { _variableType = VariableType.CommonFunction; }

        public RCommonFunction(IFunctionDescription variableDescription)
            : base(variableDescription)
        {
            _variableType = VariableType.CommonFunction;

            // The check runs after the base constructor, so a description of the wrong type throws
            // only once base construction is done.
            if (variableDescription.FunctionType != FunctionPresentationType.Other)
            {
                throw new Exception("допустимый functiontype=other передан-> " + variableDescription.FunctionType);
            }
        }

        /// <summary>
        /// Проверка, возможно ли добавить данную переменную в набор агргуметов функции.
        /// </summary>
        public override bool CanAddArg(IVariableDescription variableD)
        {
            // Compares with the next unfilled positional parameter. With two parameters and two
            // arguments already, only IsParams allows more, and each extra argument is compared
            // with Parameters[1].
            if (FunctionDescription.Parameters.Count > this.Arguments.Count)
            {
                return FunctionDescription.Parameters[this.Arguments.Count].IsComparableWith(variableD);
            }
            else if (FunctionDescription.IsParams)
            {
                return FunctionDescription.Parameters[FunctionDescription.Parameters.Count - 1].IsComparableWith(variableD);
            }
            return false;
        }

        /// <summary>
        /// Проверка, возможно ли добавить(вставить) данную переменную в набор агргуметов функции
        /// </summary>
        public override bool CanInsertArg(IVariableDescription variableD, int place)
        {
            // Arguments can only be appended or replaced, never inserted at a position.
            return false;
        }

        /// <summary>
        /// Проверка, возможно ли заменить переменную в наборе агргуметов функции
        /// </summary>
        public override bool CanReplaceArg(IVariableDescription variableD, int place)
        {
            // A slot whose parameter domain is ObjectDomain accepts any variable. Otherwise the
            // variable's domain must be comparable, and a place beyond the parameter count is
            // refused.
            if (FunctionDescription.Parameters.Count > place && (FunctionDescription.Parameters[place].Domain == RDomainPull.ObjectDomain ||
                variableD.Domain.IsComparableWith(FunctionDescription.Parameters[place].Domain)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Список переменных можно использовать в качестве аргумента данной функции
        /// </summary>
        /// <param name="var">Переменная для которой строится список (можно не заполнять)</param>
        /// <returns></returns>
        public override List<object> GetArgumentAvailable(RVariable var)
        {
            // The target domain comes from the parameter at the slot given by var.Place.
            IDomain valueDomain = this.GetParameter(var.Place).Domain;
            List<object> val = base.GetArgumentAvailable(var);
            List<object> result = new List<object>();
            
            
            // Used only for the error log. It is set only for non-RVariable items, so a logged
            // failure may carry an earlier item's name or null.
            string Name = null;
            foreach (object vr in val)
            {
                try
                {
                    IVariableDescription vd = null;
                    RVariable rvr = vr as RVariable;
                    if (rvr != null)
                    {
                        vd = rvr.VariableDescription;
                    }
                    else
                    {
                        // An item that is neither an RVariable nor an IVariableDescription leaves
                        // vd null, fails on vd.Name, and is logged and skipped.
                        vd = vr as IVariableDescription;
                        Name = vd.Name;
                    }                 
                    
                    if (vd != null && vd.Domain.IsComparableWith(valueDomain))
                    {
                        result.Add(vd);                     
                        // Besides the variable, its listed possible values are offered as separate
                        // entries.
                        if (vd.HasPossibleValues == true)
                        {
                            result.AddRange(vd.PossibleValues);
                        }
                    }
                }
                catch(Exception ex)
                {                    
                    REnvironment.Current.Protocol.PutExceptionMessage(new Exception(Name, ex));
                }
            }
            // The constant entry always comes first, even when no variable matches the domain.
            result.Insert(0, new RConstantDescription(
                valueDomain.Name, 
                "Константа " + valueDomain.Name, 
                valueDomain));

            return result;
        }

        /// <summary>
        /// Получить выражение функции на заданном языке
        /// </summary>
        public override string GetExpression(Dictionary<string, IVariableDescription> usingVarBindNames, LanguagesOfScript lang, bool bind)
        {
            StringBuilder ret;
            string name = Name.GetParsableFunctionName();

            // The default name is the parsable function name. A realization for the requested
            // language replaces it, and for XPath that text serves as a template.
            if (this.VariableDescription != null)
            {
                IExecutingExpression IEx = this.VariableDescription.Expressions.FindRealization(lang);
                if (IEx != null)
                {
                    name = IEx.Expression;
                }
            }

            if (lang == LanguagesOfScript.XPath)
            {
                string str = name;
                // Each parameter name in the template is replaced as a whole word, with an
                // optional leading '$' and trailing ';'. For parameter p, "$p;" and "p" are both
                // replaced by the argument's expression.
                for (int i = 0; i < FunctionDescription.Parameters.Count; i++)
                {
                    if (this.Arguments.Count <= i)
                    {
                        // When arguments are fewer than parameters, the missing ones are logged
                        // and their names stay unreplaced in the template.
                        REnvironment.Current.Protocol.PutExceptionMessage(new Exception(
                            "Изменено количество аргументов функции " + Name + " необходимо перегенерить дерево"));
                    }
                    else
                    {
                        RVariable var = Arguments[i];
                        INamedValueDescription dsc = FunctionDescription.Parameters[i];

                        string par = var.GetExpression(usingVarBindNames, lang, bind);
                        bool replaceDollarChar = false;
                        // A '$' in a Regex.Replace replacement string starts a substitution token.
                        // Dollars in the argument are swapped for a placeholder character before
                        // the replace and restored afterwards.
                        if (par.Contains("$"))
                        {
                            par = par.Replace("$", Convert.ToChar(1039).ToString());
                            replaceDollarChar = true;
                        }
                        string pattern = @"(?<!\w)\$?" + dsc.Name + ";?(?!\\w)";
                        str = Regex.Replace(str, pattern, par);
                        if (replaceDollarChar == true)
                        {
                            str = str.Replace(Convert.ToChar(1039).ToString(), "$");
                        }
                    }
                }
                ret = new StringBuilder(str);

            }
            else
            {
                // Each argument is preceded by a space, and commas go after all but the last. Two
                // arguments x and y give "f( x, y) ", and no arguments give "f() ".
                ret = new StringBuilder(100);
                ret.Append(name);
                ret.Append('(');
                int i = 0;

                foreach (RVariable var in Arguments)
                {
                    ret.Append(' ');

                    ret.Append(var.GetExpression(usingVarBindNames, lang, bind));
                    if (i < Arguments.Count - 1)
                    {
                        ret.Append(',');
                    }
                    i++;
                }
                ret.Append(')');
                ret.Append(' ');
            }
            return ret.ToString();
        }        
    }
}

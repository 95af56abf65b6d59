/*
 * Turns condition text into a tree of RVariable objects, reporting problems into a caller-supplied
 * error list instead of throwing. The private Parse first passes the text through
 * BaseParser.TrimBasket, then offers it to each ParseFunction in _parsersList in order. The first
 * parser that accepts it hands its function name and argument strings to MadeFunction, which
 * resolves the function through RBaseFunction and parses each argument by calling Parse again.
 * Text that no parser accepts goes to ParseVariable. The parser instances are static and shared by
 * every call, and each is Reset before it is asked to parse.
 */
using QUARATOR.Business.TypeManager;
using QUARATOR.TypeManager;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using QUARATOR.TypeManager.Common;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.TypeManager.Common
{
    public static class ParseManager
    {

        /// <summary>
        /// Order sets precedence: the first parser whose Parse returns true claims the text, and
        /// the later ones are not tried.
        /// </summary>
        private static List<ParseFunction> _parsersList = new List<ParseFunction>() { 
        new ParseLogic(),new ParseRelation(),new ParseArithmetic1(),new ParseArithmetic2(),new ParseСoncatenation(),new ParseUserFunction()
        };
        /// <summary>
        /// If RBaseFunction has no description under the name, GetOriginalFunctionName is applied
        /// and the lookup repeats only when that gives a different name, so the recursion ends once
        /// a name maps to itself. Null means neither name resolved.
        /// </summary>
        private static RFunction SetFunction(string name)
        {
            RFunction result = null;
            RFunctionDescription fDes = RBaseFunction.GetFunction(name);
            if (fDes!=null)
            {
                result = RFunction.CreateFunction(fDes);
            }
            else
            {
                string origName = name.GetOriginalFunctionName();
                if (origName != name)
                    result = SetFunction(name.GetOriginalFunctionName());
            }
            return result;
        }
        /// <summary>
        /// parent may be null here, and then no ParentFunction is set. A null result occurs when a
        /// parser accepted the text but its function name did not resolve.
        /// </summary>
        public static RVariable Parse(string condition, ICollection<IVariableDescription> avaiableVariables, ObservableCollection<TextConditionError> errorList,RFunction parent)
        {
            int place = 0;
            RVariable result = Parse(place, condition, avaiableVariables, errorList);
            if (result!=null && parent!=null)
                result.ParentFunction = parent;
            return result;
        }
        /// <summary>
        /// Unlike the overload above, this one requires a non-null parent.
        /// </summary>
        public static RVariable Parse(string condition, ObservableCollection<TextConditionError> errorList,RFunction parent)
        {
            // place starts at 0 and is passed down unchanged, so every error recorded during one
            // parse carries place 0.
            int place = 0;
            RVariable result = Parse(place, condition, parent.AvailableVariables, errorList);
            if (result != null)
                result.ParentFunction = parent;
            return result;
        }

        /// <summary>
        /// Group 1 is the text between the first pair of single quotes. The pattern is not
        /// anchored, so x'ab'y yields ab. The double-quote pattern is tried only when this one
        /// fails.
        /// </summary>
        static Regex _stringVarReg1 = new Regex(@"'([^']*)'");
        static Regex _stringVarReg2 = new Regex("\"([^\"]*)\"");
        /// <summary>
        /// Returns the function built by MadeFunction, the result of ParseVariable, or an Empty
        /// object-domain placeholder paired with a DoNotParsed error.
        /// </summary>
        private static RVariable Parse(int place, string condition, ICollection<IVariableDescription> avaiableVariables, ObservableCollection<TextConditionError> errorList)
        {
            RVariable result = null;
            condition = BaseParser.TrimBasket(condition);

            bool IsParsed = false;
            ParseFunction parser = null;
            for (int i = 0; i < _parsersList.Count; i++)
            {
                parser = _parsersList[i];
                parser.Reset();
                IsParsed = parser.Parse(condition);
                if (IsParsed)
                    break;
            }

            if (IsParsed)
            {
                result = MadeFunction(place, avaiableVariables, errorList, parser);
            }
            else
            {
                result = ParseVariable(place, condition, avaiableVariables, errorList);
                if (result == null)
                {
                    // The placeholder gives the error an object to refer to and gives callers a
                    // non-null node. With an empty description and null parameters, the error
                    // shows TextConditionError's default DoNotParsed text.
                    result = RVariable.Empty(RDomainPull.ObjectDomain);
                    errorList.Add(new TextConditionError(result, place, TextConditionErrorType.DoNotParsed, condition, "", null));
                }
            }
            return result;
        }

        /// <summary>
        /// Tries a constant first, then the first dot-separated segment as a variable name, then
        /// that segment as a domain whose possible values are matched. It returns null when none
        /// applies, such as an unknown single name or a domain path with other than two segments.
        /// The caller then records DoNotParsed.
        /// </summary>
        private static RVariable ParseVariable(int place, string cond, ICollection<IVariableDescription> avaiableVariables, ObservableCollection<TextConditionError> errorList)
        {
            RVariable result = ParseConstant(cond);

            if (result == null)
            {
                string[] splitStr = cond.Split('.');
                string name = splitStr[0];

                //Поиск по подстрокам
                IVariableDescription var = avaiableVariables.FindByName(splitStr[0]);
                if (var != null)
                {
                    if (splitStr.Length == 1)
                    {
                        result = new RVariable(var);
                    }
                    else
                    {
                        // For A.B.C the remainder is B.C, which is resolved against A's
                        // StructureElements, so each dot descends one level. A trailing dot such
                        // as A. leaves a blank remainder, which is reported below.
                        string subCond = cond.Substring(splitStr[0].Length + 1);
                        if (!string.IsNullOrWhiteSpace(subCond))
                        {
                            result = ParseVariable(place, subCond, var.StructureElements, errorList);
                        }
                        else
                        {
                            result = RVariable.Empty(var.Domain);
                            errorList.Add(new TextConditionError(result, place, TextConditionErrorType.DoNotParsed, cond, "Не разобрана указанная sub-переменная", null));
                        }

                    }
                }
                else
                {
                    //Поиск по возможным значениям в домене
                    IDomain vDomain = avaiableVariables.FindDomain(name);
                    if (vDomain != null && (vDomain as IHavePossibleValues).HasPossibleValues)
                    {
                        if (splitStr.Length == 2)
                        {
                            foreach (INamedValue nM in (vDomain as IHavePossibleValues).PossibleValues)
                            {
                                // == is an ordinal, case-sensitive comparison, and the first equal
                                // name wins.
                                if (nM.Name == splitStr[1])
                                {
                                    result = new REnumValue(vDomain, nM.Value);
                                    break;
                                }
                            }
                            if (result == null)
                            {
                                result = RVariable.Empty(vDomain);
                                errorList.Add(new TextConditionError(result, place, TextConditionErrorType.DontFindPossibleValue, cond, "Некорректно задано возможное значение", null));
                            }
                        }

                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Tries, in order, decimal.TryParse under the current culture, a quoted string, then
        /// bool.TryParse, which accepts true or false in any letter case. So 12 becomes a number,
        /// 'abc' a string holding abc, and True a boolean, while anything else gives null.
        /// </summary>
        internal static RVariable ParseConstant(string cond)
        {
            RVariable result = null;
            //Парсинг констант
            decimal d;
            if (decimal.TryParse(cond, out d))
            {
                result = new RConstant(new RVariableDescription("Число", "число", RDomainPull.NumberDomain)) { Value = d };
            }
            else
            {
                Match stringMath = _stringVarReg1.Match(cond);
                if (!stringMath.Success)
                    stringMath = _stringVarReg2.Match(cond);
                if (stringMath.Success)
                {
                    result = new RConstant(new RVariableDescription("Cтрока", "Cтрока", RDomainPull.StringDomain)) { Value = stringMath.Groups[1].Value };
                }
                else
                {
                    bool boolValue;
                    if (bool.TryParse(cond, out boolValue))
                    {
                        result = new RConstant(new RVariableDescription("Bool", "Логический", RDomainPull.BooleanDomain)) { Value = boolValue };
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Every argument string is parsed recursively, and a null result is replaced by an Empty
        /// placeholder so argument positions stay aligned with parameter positions. If a non-params
        /// function gets a different argument count, only a WrongNumberOfArguments error with the
        /// expected and actual counts is recorded. No argument is attached in that case, but the
        /// function is still returned.
        /// </summary>
        private static RVariable MadeFunction(int place, ICollection<IVariableDescription> avaiableVariables, ObservableCollection<TextConditionError> errorList, ParseFunction parser)
        {
            RFunction returnResult = SetFunction(parser.StrFunction);

            if (returnResult != null)
            {
                List<RVariable> vList = new List<RVariable>();
                foreach (string str in parser.StringArguments)
                {
                    RVariable tmp = Parse(place, str, avaiableVariables, errorList);
                    if (tmp == null)
                        tmp = RVariable.Empty(new REmptyType());
                    vList.Add(tmp);
                }

                if (vList.Count != returnResult.FunctionDescription.Parameters.Count && !returnResult.FunctionDescription.IsParams)
                {
                    errorList.Add(new TextConditionError(null, place, TextConditionErrorType.WrongNumberOfArguments, parser.Condition, "", new List<object> { returnResult.FunctionDescription.Parameters.Count, vList.Count }));
                }
                else
                {
                    int funcParamCount = returnResult.FunctionDescription.Parameters.Count;
                    INamedValueDescription functionParamC = null;

                    // For a params function, every parsed argument is processed, and Parameters[0]
                    // describes each of them in messages.
                    if (returnResult.FunctionDescription.IsParams)
                    {
                        funcParamCount = vList.Count;
                        functionParamC = returnResult.FunctionDescription.Parameters[0];
                    }
                    for (int i = 0; i < funcParamCount; i++)
                    {
                        string error;
                        // Compatibility is checked before the argument is placed, so CanReplaceArg
                        // sees the function as it was before position i was filled.
                        bool argIsVerify = returnResult.CanReplaceArg(vList[i], i, out error);

                        // For an operator, the second operand's expected type is taken from the
                        // first operand, so a mismatch message for a + b compares b against a's
                        // domain.
                        if (returnResult.FunctionDescription.FunctionType == FunctionPresentationType.Operator && i == 1)
                        {
                            functionParamC = vList[0].VariableDescription;
                        }
                        else if (!returnResult.FunctionDescription.IsParams)
                        {
                            functionParamC = returnResult.FunctionDescription.Parameters[i];
                        }
                        // An existing slot is replaced. Otherwise the argument is inserted at i,
                        // and if InsertArg throws for any reason it is appended instead.
                        if (returnResult.Arguments.Count > i)
                        {
                            returnResult.ReplaceArg(vList[i], i, true);
                        }
                        else
                        {
                            try
                            {
                                returnResult.InsertArg(vList[i], i, true);
                            }
                            catch
                            {
                                returnResult.AddArg(vList[i]);
                            }
                        }
                        #region Проверка совместимости аргумента и параметра
                        // Empty arguments are skipped because their failure was already reported
                        // when they were parsed. A mismatch is recorded both on the function
                        // through AddError and in errorList.
                        if (!argIsVerify && vList[i] != null && vList[i].VariableType != VariableType.Empty)
                        {
                            TextConditionError typeMismatchError = new TextConditionError(returnResult, place, TextConditionErrorType.TypeMismatch, parser.Condition, error, new List<object> { functionParamC.Domain.Name, vList[i].Domain.Name, i + 1 });
                            returnResult.AddError(returnResult.Name, TextConditionErrorType.TypeMismatch.ToString(), true, typeMismatchError.ErrorDescription);
                            errorList.Add(typeMismatchError);
                        }
                        #endregion
                    }
                }
            }

            else
            {
                // The parameter list here is empty but not null, so TextConditionError's default
                // DoNotParsed text, which needs null parameters, does not apply and the
                // description stays empty.
                errorList.Add(new TextConditionError(null, place, TextConditionErrorType.DoNotParsed, parser.Condition, "", new List<object>()));
            }
            return returnResult;
        }
    }
}

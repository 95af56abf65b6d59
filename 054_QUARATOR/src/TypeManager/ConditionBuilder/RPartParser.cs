/*
 * Examines the end of a condition text and reports the operator or function applied there. Two
 * strategies are tried in order: a trailing binary-operator form, then an unclosed function call,
 * and the first non-null PartParserResalt wins. The result holds the left operand, the operator or
 * function name, the last and possibly empty operand, and for calls the index of that argument.
 * The second Parse overload also matches the name to a function description and, for operators,
 * infers the left operand's domain.
 */
using QUARATOR.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using QUARATOR.Business.TypeManager;
using QUARATOR.TypeManager.Common;

namespace QUARATOR.TypeManager.ConditionBuilder
{
    public static class RPartParser
    {
        private abstract class PParser
        {
            protected readonly List<Regex> regList = new List<Regex>();
            internal abstract PartParserResalt Parse(string condition);
        }

        private class PParserRelatetion : PParser
        {
            internal PParserRelatetion()
            {
                // The patterns are anchored only at the end and tried in list order. For price >=
                // the first yields leftVar price, fun >= and an empty partVar. For a + b the
                // second yields a, + and b. Only the second pattern ignores case, which lets and
                // and or match.
                regList.Add(new Regex(@"(?'leftVar'[.0-9a-zа-я_]+)\s*(?'fun'\|\||<=|>=)\s*(?'partVar'[.0-9a-zа-я_]*)$", RegexOptions.Compiled));
                regList.Add(new Regex(@"(?'leftVar'[.0-9a-zа-я_]+)\s*(?'fun'\/|\*|-|\+|=|<|>|AND|OR)\s*(?'partVar'[.0-9a-zа-я_]*)$", RegexOptions.IgnoreCase | RegexOptions.Compiled));
            }
            internal override PartParserResalt Parse(string condition)
            {
                PartParserResalt result = null;
                foreach (Regex reg in regList)
                {
                    Match m = reg.Match(condition);
                    if (m.Success)
                    {
                        string leftVar = m.Groups["leftVar"].Value.Trim();
                        string function = m.Groups["fun"].Value.Trim();
                        string partVar = m.Groups["partVar"].Value.Trim();
                        result = new PartParserResalt(leftVar, function, partVar, 0);
                        break;
                    }
                }
                return result;
            }
        }

        private class PParserCommon : PParser
        {

            /// <summary>
            /// The star lets this match an empty run at the end, so it never fails. For x + sum it
            /// captures sum, and when the bracket is the first character it captures an empty name.
            /// </summary>
            private static readonly Regex reg = new Regex(@"(?'fun'[.0-9a-zа-я_]*)$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            internal PParserCommon()
            {

            }
            internal override PartParserResalt Parse(string condition)
            {
                PartParserResalt result = null;
                // For sum(a, max(b, c), d the unclosed bracket is the one after sum. The arguments
                // split into a, max(b, c) and d, so PartVar is " d" with its leading space kept,
                // and Place is 2.
                int ind = FindFirstOpenBasked(condition);
                if (ind != -1)
                {
                    string fBlock = condition.Substring(0, ind);
                    string aBlock = condition.Substring(ind + 1);
                    List<string> splAr = SplitByComma(aBlock);
                    Match m = reg.Match(fBlock);
                    if (m.Success)
                    {
                        string function = m.Groups["fun"].Value.Trim();
                        result = new PartParserResalt(string.Empty, function, splAr.Last(), splAr.Count - 1);
                    }
                }
                return result;
            }

            /// <summary>
            /// Scans right to left, counting closing brackets so that a '(' paired with a later ')'
            /// is skipped. It returns the index of the first unpaired '(', or -1 when there is
            /// none, as in f(a).
            /// </summary>
            private static int FindFirstOpenBasked(string arg)
            {
                int len = 0;
                for (int i = arg.Length - 1; i >= 0; --i)
                {
                    char c = arg[i];
                    if (c == ')')
                    {
                        ++len;
                        continue;
                    }
                    if (c == '(' && len != 0)
                    {
                        --len;
                        continue;
                    }
                    if (c == '(' && len == 0)
                    {
                        return i;
                    }
                }
                return -1;
            }

            /// <summary>
            /// Splits only on commas outside nested brackets. ind is already one past the current
            /// character when a comma is seen, so the piece excludes the comma and lastInd moves
            /// past it. At least one element is always returned, which makes Last() safe.
            /// </summary>
            private static List<string> SplitByComma(string arg)
            {
                List<string> splArg = new List<string>();
                int openBasked = 0;
                int lastInd = 0;
                int ind = 0;
                foreach (char ch in arg)
                {
                    ind++;
                    if (ch == '(')
                    {
                        openBasked++;
                        continue;
                    }
                    if (ch == ')')
                    {
                        openBasked--;
                        continue;
                    }
                    if (ch == ',' && openBasked == 0)
                    {
                        splArg.Add(arg.Substring(lastInd, ind - lastInd - 1));
                        lastInd = ind;
                        continue;
                    }
                }
                splArg.Add(arg.Substring(lastInd));

                return splArg;
            }
        }


        private static readonly List<PParser> pList;
        static RPartParser()
        {
            pList = new List<PParser>();
            pList.Add(new PParserRelatetion());
            pList.Add(new PParserCommon());
        }

        public static PartParserResalt Parse(string condition)
        {
            PartParserResalt result = null;
            foreach (PParser parser in pList)
            {
                result = parser.Parse(condition);
                if (result != null)
                    break;
            }
            return result;
        }

        /// <summary>
        /// SetFunction's result is not checked, so a result is returned even when no description
        /// matched, with FunctionDescription and InputDomain left null.
        /// </summary>
        public static PartParserResalt Parse(string condition, ICollection<IVariableDescription> avaiableVariables, ICollection<IFunctionDescription> avaiableFunctions)
        {
            PartParserResalt result = null;
            foreach (PParser parser in pList)
            {
                result = parser.Parse(condition);
                if (result != null)
                    break;
            }
            if (result != null)
                result.SetFunction(avaiableFunctions, avaiableVariables);
            return result;
        }
    }

    public class PartParserResalt
    {
        public IFunctionDescription FunctionDescription { get; internal set; }

        public string Function { get; private set; }
        public string LeftVar { get; private set; }
        public string PartVar { get; private set; }

        public int Place { get; private set; }

        IDomain _domain;
        public IDomain InputDomain { get { return _domain; } }

        /// <summary>
        /// Only operators get a domain. The prefix group has an empty alternative, so a variable
        /// matches whenever LeftVar ends with its escaped name, and the first such variable wins.
        /// Failing that, LeftVar read as a constant supplies the domain, so 5 gives the number
        /// domain.
        /// </summary>
        IDomain tryGetDomain(ICollection<IVariableDescription> avaiableVariables)
        {
            if (FunctionDescription != null)
            {
                if (FunctionDescription.FunctionType == FunctionPresentationType.Operator)
                {
                    foreach (IVariableDescription vDes in avaiableVariables)
                    {
                        Match m = Regex.Match(LeftVar, @"([\s(]|)" + Regex.Escape(vDes.Name) + "$");
                        if (m.Success)
                        {
                            return vDes.Domain;
                        }
                    }
                    RVariable variable = ParseManager.ParseConstant(LeftVar);
                    if (variable != null)
                        return variable.Domain;
                }
            }
            return null;
        }
        public PartParserResalt(string leftVar, string function, string partVar, int place)
        {
            LeftVar = leftVar;
            Function = function;
            PartVar = partVar;
            Place = place;
        }

        /// <summary>
        /// Uses the same case-sensitive ends-with rule and takes the first description in
        /// collection order. When one matches, InputDomain is computed from LeftVar. A false result
        /// leaves both properties unset.
        /// </summary>
        public bool SetFunction(ICollection<IFunctionDescription> avaiableFunctions, ICollection<IVariableDescription> avaiableVariables)
        {
            foreach (IFunctionDescription fDes in avaiableFunctions)
            {
                string pattern = @"([\s(]|)" + Regex.Escape(fDes.Name) + "$";
                Match m = Regex.Match(Function, pattern);
                if (m.Success)
                {
                    FunctionDescription = fDes;
                    _domain = tryGetDomain(avaiableVariables);
                    return true;
                }
            }
            return false;
        }
    }
}

/*
 * Parsers for binary arithmetic. ParseArithmetic1 handles '+' and '-' with its own character scan.
 * ParseArithmetic2 handles '*' and '/' with the regex-based Parse it inherits. Both put the
 * operator in StrFunction and the two operand texts in StringArguments.
 */
using System;
using System.Text.RegularExpressions;

namespace QUARATOR.TypeManager.Common
{
    /// <summary>Сложение или вычитание чисел</summary>
    public class ParseArithmetic1 : ParseFunction
    {
        public ParseArithmetic1()
        {
            RegexList.Add(new Regex(@"^\s*(" + _pattern + @")\s*(?'fun'[+-])\s*(" + _pattern + @")\s*$", RegexOptions.Compiled));
            AvaiableFunctionDescription.Add(RBaseFunction.GetFunction("+", true));
            AvaiableFunctionDescription.Add(RBaseFunction.GetFunction("-", true));
        }
        /// <summary>
        /// Splits at the last top-level '+' or '-' that has a non-empty left side. The regex in
        /// RegexList is not used here.
        /// </summary>
        public override bool Parse(string condition)
        {
            Condition = condition;
            
            bool ret = false;
            // Quote state starts at the enum's zero value. A single quote seen in state No
            // switches to Inquire, and a quote seen in Inquire switches back to zero. Parentheses
            // and operators are counted only while the state is No, so symbols inside quoted text
            // are ignored.
            Collection.Builder.CydaLixQuery.CommType isComment = 0;
            int i = 0;
            int split = -1;
            for (int indx = 0; indx < condition.Length; indx++)
            {
                char chr = condition[indx];
                if (chr == '\'' && isComment == Collection.Builder.CydaLixQuery.CommType.Inquire)
                {
                    isComment = 0;
                }
                else if (chr == '\'' && isComment == Collection.Builder.CydaLixQuery.CommType.No)
                {
                    isComment = Collection.Builder.CydaLixQuery.CommType.Inquire;
                }
                else if (chr == '(' && isComment == Collection.Builder.CydaLixQuery.CommType.No)
                {
                    // Only round parentheses change the depth, so a '+' inside square brackets
                    // still counts as top level.
                    i++;
                }
                else if (chr == ')' && isComment == Collection.Builder.CydaLixQuery.CommType.No)
                {
                    i--;
                }
                if (chr == '+' || chr == '-')
                {
                    if (i == 0 && isComment == Collection.Builder.CydaLixQuery.CommType.No)
                    {
                        string leftSide = condition.Substring(0, indx).Trim();
                        string rightSide = condition.Substring(indx + 1).Trim();
                        // An operator with an empty left side, or one that follows another '+' or
                        // '-', is taken as a sign rather than a split point. In "-a" and "a*-b"
                        // the '-' is skipped. Because later hits overwrite split, "a-b+c" yields
                        // "a-b" and "c".
                        if (!string.IsNullOrWhiteSpace(leftSide) && leftSide[leftSide.Length - 1] != '+' && leftSide[leftSide.Length - 1] != '-')
                        {
                            // An operator with nothing after it ends the scan, and
                            // later operators are not tried.
                            if (string.IsNullOrWhiteSpace(rightSide))
                                break;
                            split = indx;
                        }
                    }
                }
            }
            // Operands are appended to StringArguments and Place is not set here, so Reset must
            // run between two parses on the same instance.
            if (split >= 0)
            {
                StrFunction = condition[split].ToString();
                StringArguments.Add(condition.Substring(0, split).Trim());
                StringArguments.Add(condition.Substring(split + 1).Trim());
                ret = true;
            }
            return ret;
        }
    }
    /// <summary>Умножение или деление чисел</summary>
    public class ParseArithmetic2 : ParseFunction
    {
        public ParseArithmetic2()
        {
            // The first operand's pattern is greedy, so the split falls on the last operator whose
            // sides both balance. "a*b/c" gives operands "a*b" and "c" with operator '/'.
            RegexList.Add(new Regex(@"^\s*(" + _pattern + @")\s*(?'fun'[\*\/])\s*(" + _pattern + @")\s*$", RegexOptions.Compiled));
            AvaiableFunctionDescription.Add(RBaseFunction.GetFunction("*", true));
            AvaiableFunctionDescription.Add(RBaseFunction.GetFunction("/", true));
        }
    }
}

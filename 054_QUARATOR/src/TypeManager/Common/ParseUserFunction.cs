/*
 * Parses calls written as name(arguments). A static list is built once from every known function
 * whose parsable name differs from its Name. Two patterns are tried in order: a plain word name,
 * then that list. The argument text is stripped of outer brackets and split on top-level commas
 * into StringArguments. When neither pattern matches and the text contains '.', the text is
 * converted with GetParsableFunctionName and parsed again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Text.RegularExpressions;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core;
using QUARATOR.Common;


namespace QUARATOR.TypeManager.Common
{
    public class ParseUserFunction : ParseFunction
    {

        static string _functList;

        static ParseUserFunction()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (IFunctionDescription ifn in RBaseFunction.AllFunctionList)
            {
                // Only names that GetParsableFunctionName changes join the alternation. Each one
                // is regex-escaped and separated by '|', and _functList is refreshed after every
                // append.
                string fn = ifn.Name.GetParsableFunctionName();
                if (fn != ifn.Name)
                {
                    if (sb.Length != 0)
                    {
                        sb.Append("|");
                    }
                    string pt = Regex.Escape(fn);
                    sb.Append(pt);
                    _functList = sb.ToString();
                }
            }
        }
        public ParseUserFunction()
        {
            RegexList.Add(new Regex(@"^\s*(?'fun'\w+)\s*\(\s*(?'par'" + _pattern + @")s*\)\s*$", RegexOptions.Compiled));
            RegexList.Add(new Regex(@"^\s*(?'fun'" + _functList + @")\s*\(\s*(?'par'" + _pattern + @")s*\)\s*$", RegexOptions.Compiled));
        }

        public override bool Parse(string condition)
        {
            Condition = condition;
            foreach (Regex re in RegexList)
            {
                Match match = re.Match(condition);
                if (match.Success)
                {                    
                    string str = match.Groups["par"].Value.Trim();
                    str = TrimBasket(str, '(', ')');
                    str = TrimBasket(str, '[', ']');
                    // Arguments are appended, so a second parse without Reset adds to the earlier
                    // ones.
                    StringArguments.AddRange(SplitComma(str));

                    StrFunction = match.Groups["fun"].Value;            

                    return true;
                }
            }
            // The converted text goes through the whole Parse again, including this check.
            if (condition.Contains("."))
            {
                condition = condition.GetParsableFunctionName(); 
                return Parse(condition);
            }
            return false;
        }

        /// <summary>
        /// Splits at commas outside round parentheses and does not trim the pieces. "x, g(1,2)"
        /// gives "x" and " g(1,2)". Empty text gives one empty string, and commas inside square
        /// brackets still split.
        /// </summary>
        protected static List<string> SplitComma(string text)
        {
            List<string> list = new List<string>();
            int basket = 0;
            int indx = 0;
            int beginIndex = 0;
            string arg;

            foreach (char chr in text)
            {
                if (chr == '(')
                {
                    basket++;
                }
                if (chr == ')')
                {
                    basket--;
                }
                if (chr == ',' && basket == 0)
                {
                    arg = text.Substring(beginIndex, indx - beginIndex);
                    list.Add(arg);
                    beginIndex = (indx + 1);
                }
                indx++;
            }
            arg = text.Substring(beginIndex, indx - beginIndex);
            list.Add(arg);
            return list;
        }

   
    }
}

using System;
using System.Text.RegularExpressions;
using QUARATOR.Business.Core;

namespace QUARATOR.TypeManager.Common
{
    public class ParseLogic : ParseFunction
    {
        /// <summary>
        /// RightToLeft runs over a window of up to five characters around the current char. A
        /// non-word char must come before AND/OR and after it, so "ORDER" or "xand" do not count.
        /// </summary>
        private static Regex _regAndOr = new Regex(@"^[^\w]+(AND|OR)[^\w]+", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.RightToLeft);
           
        public ParseLogic() { }

        public override bool Parse(string condition)
        {            
            return WiseParse(condition);
        }

        /// <summary>
        /// Разбор выражения and or.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public bool WiseParse(string input)
        {
            int i = 0;
            int beginIndex = 0;
            string arg;
            int len = input.Length;
            Collection.Builder.CydaLixQuery.CommType isComment = 0;

            for (int indx = 0; indx < len; indx++)
            {
                char chr = input[indx];
                if (chr == '\'' && isComment == Collection.Builder.CydaLixQuery.CommType.Inquire)
                {
                    isComment = 0;
                }
                else if (chr == '\'' && isComment == Collection.Builder.CydaLixQuery.CommType.No)
                {
                    isComment = Collection.Builder.CydaLixQuery.CommType.Inquire;
                }

                if (chr == '-' && isComment == Collection.Builder.CydaLixQuery.CommType.No && indx < (len - 1) && input[indx + 1] == '-')
                {
                    isComment = Collection.Builder.CydaLixQuery.CommType.Line;
                }

                if (chr == '\r' || chr == '\n')
                {
                    if (isComment == Collection.Builder.CydaLixQuery.CommType.Line)
                    {
                        isComment = Collection.Builder.CydaLixQuery.CommType.No;
                    }
                }
                if (chr == '/' && isComment == Collection.Builder.CydaLixQuery.CommType.No && indx < (len - 1) && input[indx + 1] == '*')
                {
                    isComment = Collection.Builder.CydaLixQuery.CommType.Inform;
                    indx++;
                }
                else
                {
                    if (chr == '*' && isComment == Collection.Builder.CydaLixQuery.CommType.Inform && indx < (len - 1) && input[indx + 1] == '/')
                    {
                        isComment = Collection.Builder.CydaLixQuery.CommType.No;
                    }

                    if (chr == '(' && isComment == Collection.Builder.CydaLixQuery.CommType.No)
                    {
                        i++;
                    }
                    if (chr == ')' && isComment == Collection.Builder.CydaLixQuery.CommType.No)
                    {
                        i--;
                    }

                    // Only operators outside quotes, comments and brackets split the text; "(a OR
                    // b) AND c" splits only at AND.
                    if (isComment == Collection.Builder.CydaLixQuery.CommType.No && i == 0)
                    {
                        if (chr.ToString().ToUpper() == "A" || chr.ToString().ToUpper() == "O")
                        {
                            char? char1 = null;
                            if (indx > 0)
                            {
                                char1 = input[indx - 1];
                            }
                            char? char21 = null;
                            if ((len - indx) > 1)
                            {
                                char21 = input[indx + 1];
                            }
                            char? char22 = null;
                            if ((len - indx) > 2)
                            {
                                char22 = input[indx + 2];
                            }
                            char? char23 = null;
                            if ((len - indx) > 3)
                            {
                                char23 = input[indx + 3];
                            }
                            string str = string.Format("{0}{1}{2}{3}{4}", char1, chr, char21, char22, char23);
                            Match match = _regAndOr.Match(str);

                            if (match.Success)
                            {
                                // The first operator found fixes the function. A different
                                // operator later ends the scan, and the remainder becomes one last
                                // argument.
                                if (string.IsNullOrWhiteSpace(StrFunction))
                                {
                                    StrFunction = match.Groups[1].Value.ToUpper();
                                }
                                else if (StrFunction != match.Groups[1].Value.ToUpper())
                                {
                                    break;
                                }
                                arg = TrimBasket(input.Substring(beginIndex, indx - beginIndex), '(', ')');
                                if (!string.IsNullOrWhiteSpace(arg))
                                {                                    
                                    StringArguments.Add(arg.Trim());
                                }
                                // Moves past the operator. The window starts at indx-1, so group
                                // index plus indx-1 is the operator's position in input. For " AND
                                // " found at 'A', the new start is just after "AND".
                                beginIndex = (indx - 1) + match.Groups[1].Index + match.Groups[1].Length;
                            }
                        }
                    }
                }
            }
            arg = TrimBasket(input.Substring(beginIndex), '(', ')');
            // An empty remainder is still added when no argument was found, so the list is never
            // empty.
            if (!string.IsNullOrWhiteSpace(arg) || StringArguments.Count == 0)
            {
                StringArguments.Add(arg);
            }
            // Fails when no AND/OR was found at top level, whatever the argument count.
            return !string.IsNullOrWhiteSpace(StrFunction) && StringArguments.Count > 0;
        }
    }
}

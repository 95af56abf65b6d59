/*
 * Shared regex-driven parsing for binary operators. A subclass constructor adds patterns with the
 * operand in group 1, a named 'fun' operator group and the second operand in group 5. Parse takes
 * the first pattern that matches. Each operand goes through SetArg, which trims it, strips outer
 * round and square brackets, and records both its text in StringArguments and its raw position in
 * ArgumentPlaceList. The operator's text and position go to StrFunction and Place.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Text.RegularExpressions;
using QUARATOR.Common;


namespace QUARATOR.TypeManager.Common
{
    public abstract class ParseFunction : BaseParser
    {
        #region Свойства
        private List<string> _stringArguments;

        /// <summary>
        /// Список условий выбора
        /// </summary>
        public List<string> StringArguments
        {
            get 
            {
                if (_stringArguments == null)
                {
                    _stringArguments = new List<string>();
                }
                return _stringArguments;
            }
            set { _stringArguments = value; }
        }
        
        #endregion

        #region Методы
        /// <summary>
        /// Процедура обнуления всех свойств!
        /// </summary>
        internal override void Reset()
        {
           base.Reset();
           // A new list is assigned instead of clearing the old one, so a list handed out before
           // Reset keeps its entries.
           StringArguments = new List<string>();
            
        }

        public override bool Parse(string condition)
        {
            Condition = condition;
            foreach (Regex re in RegexList)
            {
                Match match = re.Match(condition);
                if (match.Success)
                {
                    // The subclass wraps _pattern in group 1. The three unnamed groups inside
                    // _pattern take numbers 2 to 4, which puts the second wrapped operand at group
                    // 5.
                    string firstOperand = SetArg(match, 1);
                    string secondOperand = SetArg(match, 5);
                    // SetArg has already recorded both operands when this check fails. An empty
                    // operand returns false at once, without trying the remaining patterns.
                    if (firstOperand.Length > 0 && secondOperand.Length > 0)
                    {
                        Group gr = match.Groups["fun"];
                        StrFunction = gr.Value;
                        Place = new VarPlace
                            {
                                Begin = gr.Index,
                                Length = gr.Length,
                            };
                    }
                    else
                        return false;

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The recorded position is the untrimmed group's Index and Length in Condition. The stored
        /// text is trimmed and stripped of outer brackets. With a place, both lists insert at that
        /// index, and List.Insert throws ArgumentOutOfRangeException past the list's count.
        /// </summary>
        protected virtual string SetArg(Match match, int index, int? place = null)
        {
            string argument = match.Groups[index].Value.Trim();
            argument = TrimBasket(argument, '(', ')');
            argument = TrimBasket(argument, '[', ']');
            VarPlace varPlace = new VarPlace
                {
                    Begin = match.Groups[index].Index,
                    Length = match.Groups[index].Length,
                };
            if (place == null)
            {
                ArgumentPlaceList.Add(varPlace);
                StringArguments.Add(argument);
            }
            else
            {
                ArgumentPlaceList.Insert((int)place, varPlace);
                StringArguments.Insert((int)place, argument);
            }
            return argument;
        }

        internal static void testReg(string condition, System.Text.RegularExpressions.Match match)
        {
            string str = "";
            int gi = 0;
            // Builds a dump of every group and each of its captures, then shows it in a message
            // box with the condition as the caption.
            foreach (Group g in match.Groups)
            {
                str += string.Format("   Group {0}: Value={1} Index={2} Length={3}{4}",
                    gi, g.Value, g.Index, g.Length, Environment.NewLine);
                gi++;

                int ci = 0;
                // Loop through each capture of the group.
                foreach (Capture cap in g.Captures)
                {
                    str += string.Format("      Capture {0}: {1}{2}",
                        ci, cap.Value, Environment.NewLine);
                    ci++;
                }
                str += Environment.NewLine;
            }
            MessageBox.Show(str, condition);
        }
        #endregion
    }
}

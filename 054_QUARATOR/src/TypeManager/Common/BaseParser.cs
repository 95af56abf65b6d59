/*
 * Base class for parsers that break a textual condition into an operator or function name
 * (StrFunction) and its arguments. Subclasses fill RegexList and AvaiableFunctionDescription in
 * their constructors. Parse then stores the source text in Condition, the matched operator in
 * StrFunction and Place, and argument offsets in ArgumentPlaceList. Reset clears those per-parse
 * results so one instance can be reused; the regexes and descriptions stay. TrimBasket and
 * BasketOk are static helpers that strip redundant outer brackets from operand text.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using QUARATOR.Common;

namespace QUARATOR.TypeManager.Common
{
    public abstract class BaseParser
    {
        protected BaseParser()
        { }

        private readonly List<VarPlace> _argumentPlaceList = new List<VarPlace>();
        private List<Regex> _regexList;
        private List<RFunctionDescription> _avaiableFunctionDescription;
        private string _strFunction;
        /// <summary>
        /// A .NET balancing-group pattern. Each '(' pushes a capture onto Open, each ')' pops one
        /// into Close, and the final (?(Open)(?!)) fails while any Open is left. It therefore
        /// accepts text whose round parentheses are balanced, such as "f(a,(b))", and rejects
        /// "f(a". Subclasses wrap it in their own capture group, which shifts the numbering of its
        /// three unnamed inner groups.
        /// </summary>
        protected static string _pattern = @"[^\(\)]*(((?'Open'\()[^\(\)]*)+((?'Close-Open'\))[^\(\)]*)+)*(?(Open)(?!))";

        /// <summary>
        /// Если успешно распарсили, заполняется список регулярных выражений для поиска действия в условии. 
        /// В одной функции может быть несколько идентичных действий (или <,<, например) их и нужно выбрать по одному,
        /// поэтому необходимо список регулярных выражений
        /// </summary>
        public List<Regex> RegexList
        {
            get
            {
                if (this._regexList == null)
                {
                    this._regexList = new List<Regex>();
                }
                return this._regexList;
            }
        }
        /// <summary>
        /// То, на чем сработало регулярное выражение 
        /// </summary>
        public List<RFunctionDescription> AvaiableFunctionDescription
        {
            get
            {
                if (this._avaiableFunctionDescription == null)
                {
                    this._avaiableFunctionDescription = new List<RFunctionDescription>();
                }
                return this._avaiableFunctionDescription;
            }
        }

        public string StrFunction
        {
            get { return _strFunction; }
            set { _strFunction = value; }
        }
        /// <summary>
        /// То, над чем было произведено действие
        /// </summary>
        public string Condition{ get; protected set; }
        /// <summary>
        /// Расположение действия
        /// </summary>
        internal VarPlace Place { get; set; }
        /// <summary>
        /// Список позиций в строковом представлении условия выбора
        /// </summary>
        internal List<VarPlace> ArgumentPlaceList
        {
            get
            {
                return _argumentPlaceList;
            }
        }

        /// <summary>
        /// Попытка расшифровать условие
        /// </summary>
        public abstract bool Parse(string condition);

        /// <summary>
        /// Процедура обнуления всех свойств!
        /// </summary>
        internal virtual void Reset()
        {
            // Only the per-parse results are cleared here; Condition, RegexList and
            // AvaiableFunctionDescription keep their values.
            this.StrFunction = null;
            Place = null;
            ArgumentPlaceList.Clear();
        }

        /// <summary>
        /// Repeatedly removes one enclosing openChar/closeChar pair, trimming whitespace each time,
        /// but only while the pair really encloses the whole text. For example, "((a+b))" becomes
        /// "(a+b)" and then "a+b". "(a)+(b)" is returned unchanged, because its inner "a)+(b" is
        /// unbalanced.
        /// </summary>
        public static string TrimBasket(string text, char openChar = '(', char closeChar = ')')
        {
            text = text.Trim();
            while (text.StartsWith(openChar.ToString()) && text.EndsWith(closeChar.ToString()))
            {
                string tempStr = text.Remove(0, 1);
                tempStr = tempStr.Remove(tempStr.Length - 1).Trim();
                // Balance is always checked on round parentheses, whatever pair was passed in. A
                // '[' call still refuses to strip when the inner round parentheses do not balance.
                bool chk = BasketOk(tempStr, '(', ')');
                if (chk == false)
                {
                    break;
                }
                int firstClose = tempStr.IndexOf(closeChar);
                int firstOpen = tempStr.IndexOf(openChar);
                // Accepts the stripped text when it has no brackets of this kind, or when its
                // first close comes after its first open. "[a]+[b]" gives inner "a]+[b" with close
                // 1 before open 3, so stripping stops.
                if ((firstClose > -1 && firstClose > firstOpen) || (firstClose == -1 && firstOpen == -1))
                {
                    text = tempStr;
                }
                else
                    break;
            }
            return text;
        }

        /// <summary>
        /// Counts nesting depth across the string and returns true only when it ends at zero. "(()"
        /// returns false.
        /// </summary>
        public static bool BasketOk(string inputString, char openChar = '(', char closeChar = ')')
        {
            int indx = -1;
            int baza = 0;
            foreach (char chr in inputString)
            {
                indx++;
                if (chr == openChar)
                    baza++;
                else if (chr == closeChar)
                {
                    baza--;
                    // A close bracket with no open before it leaves depth at -1 and stops the
                    // scan, so ")(" is reported as unbalanced instead of netting to zero.
                    if (baza < 0) break;
                }
            }
            return baza == 0;
        }
    }

    public class VarPlace
    {
        public int Begin { get; set; }
        public int End { get; set; }
        public int Length { get; set; }
    }
}

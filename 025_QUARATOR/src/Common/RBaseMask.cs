using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Text.RegularExpressions;

namespace QUARATOR.Common
{
    /// <summary>
    /// Базовый класс для классов реализующих маски для ввода
    /// </summary>
    public class RBaseMask
    {
        /// <summary>
        /// Указывает, иницираловалась ли уже маска или происходит первичное сопоставление
        /// </summary>
        public bool IsInit;

        /// <summary>
        /// Placeholder for an empty editable position; GetValue turns it into a space and
        /// GetDefaultText writes it.
        /// </summary>
        protected static string defChar = "_";
        protected static readonly Regex testNumber = new Regex(@"\d");
        /// <summary>
        /// A letter is only Latin or the main Cyrillic range; Ё and ё fall outside А-Я and а-я.
        /// </summary>
        protected static readonly Regex testNotNumber = new Regex(@"[a-zA-ZА-Яа-я]");
        /// <summary>
        /// Outside brackets a mask may hold only these characters: N is a digit, A is a letter, and
        /// X and _ accept anything.
        /// </summary>
        protected static readonly Regex testMask = new Regex(@"[_NXA]");
        protected static readonly Regex testEditable = new Regex(@"[NXA]");

        /// <summary>
        /// Keyed by position in workMask. Braces hold literals that stay in the value and consume
        /// an input character; square brackets hold literals that are only displayed.
        /// </summary>
        internal Dictionary<int, string> BracesCollection;
        internal Dictionary<int, string> SquareBracketsCollection;
        internal Dictionary<int, string> EditableCollection;

        public string Mask { get; set; }

        public bool MaskIsCorrect { get; private set; }

        private string MaskError { get; set; }

        /// <summary>
        /// Проверяет переданое значениие на корректность введенного значения с помощью маски
        /// </summary>
        /// <param name="txt"></param>
        public bool IsCorrectForMask(string txt)
        {
            // The text is first normalised through GetValue, so the positions below refer to the
            // extracted value, not to the raw text.
            var id = GetValue(txt);
            for (int i = 0, k = 0; i < workMask.Length; i++)
            {
                char s = workMask[i];
                if (BracesCollection.ContainsKey(i) || SquareBracketsCollection.ContainsKey(i))
                {
                    // Square-bracket literals are not part of the extracted value, so they do not
                    // advance k.
                    if (BracesCollection.ContainsKey(i))
                        k++;
                }
                else
                {
                    if (id != null && id.Length > k)
                    {
                        string ss = id[k].ToString();
                        if (s == 'A' && !testNotNumber.IsMatch(ss))
                            return false;
                        if (s == 'N' && !testNumber.IsMatch(ss))
                            return false;
                    }
                    else
                        return false;
                    k++;
                }
            }
            return true;
        }

        protected string workMask = string.Empty;

        public RBaseMask(string mask)
        {
            Mask = mask;
            init(false);
        }

        public RBaseMask()
        {
        }

        /// <summary>
        /// Инициализирует маску. Т.е. есть 2 этапа: назначение маски и инициализация. Этап инициализации отделен для того, чтобы отложить отображение ошибок и иных действий, отпределяемых включением параметра showerror, до загрузки всех элементов формы и приводит к необходимости вызвать метод явно
        /// </summary>
        /// <param name="showerror"></param>
        public void init(bool showerror)
        {
            MaskIsCorrect = false;
            MaskError = InitMask();
            if (!string.IsNullOrEmpty(MaskError))
            {
                if (showerror)
                {
                    MessageBox.Show(MaskError);
                    return;
                }
            }
            else
                MaskIsCorrect = true;
            IsInit = true;
        }

      
        /// <summary>
        /// Возвращает часть строки, сооветствующую маске. Как правило предусмотрен возврат такой строки, какую можно будет подставить в исходный текст и результирующая строка будет соответствовать маске
        /// </summary>
        /// <param name="text"></param>
        public string GetValue(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            var result = new StringBuilder();
            if (MaskIsCorrect)
            {
                for (int i = 0, k = 0; i < workMask.Length; i++)
                {
                    char s = workMask[i];
                    var st = s.ToString();
                    //формируем входную итерируемую строку
                    string m = (text != null && text.Length > k) ? text[k].ToString() : string.Empty;
                    if (BracesCollection.ContainsKey(i) || SquareBracketsCollection.ContainsKey(i))
                    {
                        if (BracesCollection.ContainsKey(i))
                        {
                            result.Append(((string)BracesCollection[i]));
                            // Input is advanced past a literal only if the user typed it, so input
                            // with or without the literal gives the same result.
                            if (m.Equals(((string)BracesCollection[i])))
                                k++;

                        }
                        else
                        {
                            if (m.Equals((string)SquareBracketsCollection[i]))
                                k++;
                        }
                    }
                    else if (!string.IsNullOrEmpty(m))
                    {
                        if (m.Equals(defChar))
                            result.Append(' ');
                        else
                            result.Append(m);
                        k++;
                    }
                }
            }
            else
                result.Append(text);
            // The trim also removes the spaces produced from placeholders at either end.
            return result.ToString().Trim();
        }

        /// <summary>
        /// Builds workMask, the mask with bracket characters removed, and maps each literal to its
        /// position there. For example, "{+}N[-]N" gives workMask "+-NN"... more precisely "+N-N",
        /// with braces at 0 and square brackets at 2. Returns an error text, or an empty string
        /// when the mask is valid.
        /// </summary>
        private string InitMask()
        {
            string error = string.Empty;
            BracesCollection = new Dictionary<int, string>();
            SquareBracketsCollection = new Dictionary<int, string>();
            EditableCollection = new Dictionary<int, string>();
            workMask = string.Empty;
            bool br = false, sqbr = false;
            int k = 0;
            for (int i = 0; i < Mask.Length; i++)
            {
                var s = Mask[i].ToString();
                // Brackets do not nest: an opening bracket inside either kind of bracket is kept
                // as a literal.
                if (s == "{" && !(br) && !(sqbr))
                    br = true;
                else if (s == "}" && br != false)
                    br = false;
                else if (s == "[" && !br && !sqbr)
                    sqbr = true;
                else if (s == "]" && sqbr != false)
                    sqbr = false;
                else
                {
                    //сначала проверяем если мы в скобках, то прост добавляем символ без проверок
                    // иначе проверяем, чтобы все символы, не в скобках, были допустимыми в маске и те, которые макут быть редактируемыми определяем и записываем в соответствующую коллекцию
                    if (sqbr || br)
                    {
                        if (br)
                            BracesCollection.Add(k, s);
                        else
                            SquareBracketsCollection.Add(k, s);
                    }
                    else
                    {
                        if (!testMask.IsMatch(s))
                        {
                            error = "Символ '" + s + "' не допустим в маске вне скобок";
                            // Parsing stops at the first bad character, leaving workMask and the
                            // collections partial; MaskIsCorrect then blocks their use.
                            break;
                        }
                        else
                        {
                            //определяем символы редактирования
                            if (testEditable.IsMatch(s))
                                EditableCollection.Add(k, s);
                        }

                    }
                    workMask += s;
                    k++;
                }
            }
            //записываем результат проверки незакрытых скобок
            if (sqbr || br)
                error = "Не закрыты скобки в маске";
            return error;
        }

        /// <summary>
        /// Формирует строку. По умолчанию соотносится с маской, заменяя её символы на пробелы. Не для валидации
        /// </summary>
        /// <param name="inputText"></param>
        public string GetDefaultText(string inputText)
        {
            // Unlike GetValue, a brace literal always consumes one input position here, whether or
            // not the input holds it there.
            if (!IsInit || !MaskIsCorrect)
                return inputText;
            var result = "";
            for (int i = 0, k = 0; i < workMask.Length; i++)
            {
                char s = workMask[i];
                char ss;
                var st = s.ToString();
                if (BracesCollection.ContainsKey(i) || SquareBracketsCollection.ContainsKey(i))
                {
                    if (BracesCollection.ContainsKey(i))
                    {
                        result += BracesCollection[i];
                        k++;
                    }
                    else
                        result += SquareBracketsCollection[i];
                }
                else
                {
                    string str;
                    if (inputText != null && inputText.Length > k)
                    {
                        ss = inputText[k];
                        str = ss.ToString();
                        //определяем соответствие символа вносимым ограничениям, указанным маской
                        if (st == "A" && !testNotNumber.IsMatch(str))
                            str = defChar;
                        if (st == "N" && !testNumber.IsMatch(str))
                            str = defChar;
                    }
                    else
                        str = defChar;
                    result += str;
                    k++;
                }
            }
            return result;
        }

    }
}

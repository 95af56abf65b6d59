using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace AddInfo
{
    /// <summary>
    /// Holder for static text, array, file and settings helpers. The two code-page converters are
    /// instance methods, so only they need a value of this struct.
    /// </summary>
    struct TextTools
    {
        /// <summary>
        /// Number of matches whose chosen group took part in the last RegExReplace or
        /// RegExPasteForeAndBask run. It is reset at the start of each run and shared by all
        /// callers.
        /// </summary>
        public static int RegExReplaceCount_repl;

        //Добавление в массив ед.
        public static string[] Arr_Add_len(string[] Arr, int len)
        {
            // Result is exactly len long. Example: for {"a","b"} and len 4 it gives
            // {"a","b","",""}; for len 1 it gives {"a"}.
            string[] v = new string[len];
            string je = "";
            for(int i = 0; i<len; i++)
            {
                // An index past the end of Arr, or a null Arr, yields "" for that slot instead of
                // stopping the copy.
                try { je = Arr[i]; } catch { je = ""; }
                v[i] = je;
            }
            return v;
        }

        //Регулюха где можно указывать опции регулюхи
        //pattern - регулярное выражение
        //text - текст для поиска
        //Options - опции регулярного выражения.
        //отдает ссылку на массив совпадения
        //если не указана группа возврашает 1 элемент находит все совпадения
        //если указана группа, то не все совпадения а только в пределах указанной группы.
        public static string[] Reg(string pattern, string text, RegexOptions Options)
        {
            // A null text gives null, and so does a text with no match, so callers must test for
            // null before indexing.
            if (text == null) { return null; }
            Regex reg = new Regex(pattern, Options);
            Match m;
            m = reg.Match(text);
            string[] Arr;
            // Slot 0 holds the whole match and slot k holds group k. The array has one slot per
            // group defined in the pattern.
            Arr = new string[m.Groups.Count];
            if (m.Success)
            {
                for (int i = 0; i < m.Groups.Count; i++) Arr[i] = m.Groups[i].Value;
            }
            else Arr = null;
            return Arr;
        }

        /// <summary>
        /// Returns one entry per match, each being the value of the given group. If nothing
        /// matches, the array is empty, not null.
        /// </summary>
        public static string[] Regs(string pattern, string text, RegexOptions Options, int group)
        {
            if (text == null) { return null; }
            Regex reg = new Regex(pattern, Options);
            MatchCollection M;
            M = reg.Matches(text);
            string[] Arr;
            Arr = new string[M.Count];
            for (int i = 0; i < M.Count; i++)
            {
                Match m = M[i];
                try
                {
                    // A group that did not take part in a match gives "" here, not null.
                    Arr[i] = m.Groups[group].Value;
                }
                catch { }
            }
            return Arr;
        }

        //простая регулюха,  не указываются опции
        //pattern - регулярное выражение
        //text - текст для поиска
        //отдает ссылку на массив совпадения
        //если не указана группа возврашает 1 элемент находит все совпадения
        //если указана группа, то не все совпадения а только в пределах указанной группы.
        public static string[] Reg(string pattern, string text)
        {
            string[] Arr = null;
            try
            {
                if (text == null) { return null; }
                // This overload always ignores case and takes no options.
                Regex reg = new Regex(pattern,RegexOptions.IgnoreCase);
                Match m;
                m = reg.Match(text);
                Arr = new string[m.Groups.Count];
                if (m.Success)
                {
                    for (int i = 0; i < m.Groups.Count; i++) Arr[i] = m.Groups[i].Value;
                }
                else { Arr = null; }
            }
            catch (System.Exception e)
            {
                // A bad pattern is shown to the user and gives null, so callers cannot tell it
                // apart from "no match".
                Alert(e.Message);
                return Arr;
            }
            return Arr;
        }

      
        
        //простая регулюха,  не указываются опции
        //RegEx - Регулярное выражение
        //text - текст для поиска
        //отдает ссылку на массив совпадения
        //если не указана группа возврашает 1 элемент находит все совпадения
        //если указана группа, то не все совпадения а только в пределах указанной группы.
        public static string[] Reg(Regex re, string text)
        {
            string[] Arr = null;
            try
            {
                // The compiled regex keeps its own options; no flags are added here.
                if (text == null) { return null; }

                Match m;
                m = re.Match(text);
                Arr = new string[m.Groups.Count];
                if (m.Success)
                {
                    for (int i = 0; i < m.Groups.Count; i++) Arr[i] = m.Groups[i].Value;
                }
                else { Arr = null; }
            }
            catch (System.Exception e)
            {
                Alert(e.Message);
                return Arr;
            }
            return Arr;
        }

        //регулюха где есть выходные параметры положения найденной строки и ее длинна
        //pattern - регулярное выражение
        //text - текст для поиска
        //place - место нахождения подстрок строки
        //len - длинна строки
        //отдает ссылку на массив совпадения
        //если не указана группа возврашает 1 элемент находит все совпадения
        //если указана группа, то не все совпадения а только в пределах указанной группы.
        public static string[] Reg(string pattern, string text, ref int place, ref int len)
        {
            if (text == null) { return null; }
            Regex reg = new Regex(pattern,RegexOptions.IgnoreCase);
            Match m;
            m = reg.Match(text);
            string[] Arr;
            Arr = new string[m.Groups.Count];
            if (m.Success)
            {
                // place and len describe the whole match, group 0. They are left as they were when
                // nothing matches.
                place = m.Groups[0].Index;
                len = m.Groups[0].Length;
                for (int i = 0; i < m.Groups.Count; i++) Arr[i] = m.Groups[i].Value;
            }
            else Arr = null;
            return Arr;
        }


        //Регулюха где есть выходные параметры положения найденной строки и ее длинна
        //text - текст для поиска
        //Reqex - регулярное выражение
        //place - место нахождения найденной строки
        //len - длинна найденной строки
        //отдает ссылку на массив совпадения
        //если не указана группа возврашает 1 элемент находит все совпадения
        //если указана группа, то не все совпадения а только в пределах указанной группы.
        public static string[] Reg(Regex re, string text, ref int place, ref int len)
        {
            if (text == null) { return null; }
            Match m;
            m = re.Match(text);
            string[] Arr;
            Arr = new string[m.Groups.Count];
            if (m.Success)
            {
                place = m.Groups[0].Index;
                len = m.Groups[0].Length;
                for (int i = 0; i < m.Groups.Count; i++) Arr[i] = m.Groups[i].Value;
            }
            else Arr = null;
            return Arr;
        }
                
        //Глобальная регулюха
        //pattern - регулярное выражение
        //text - текст для поиска
        //отдает ссылку на 2-х мерный массив где x - номер совпадения, y - номер группы
        //если не указана группа возврашает 1 элемент находит все совпадения
        //если указана группа, то не все совпадения а только в пределах указанной группы.
        public static string[,] Regs(string pattern, string text)
        {
            string[,] Arr = null;
            int ind = 0;
            if (text == null) { return null; }
            // Each row is one match and each column is one group. The width comes from the first
            // match, which is the same for every match of one pattern.
            Regex reg = new Regex(pattern,RegexOptions.IgnoreCase);
            MatchCollection M;
            M = reg.Matches(text);
            if (M.Count > 0)
            {
                Arr = new string[M.Count, M[0].Groups.Count];
                foreach (Match m in M)
                    if (m.Success)
                    {
                        for (int i = 0; i < m.Groups.Count; i++) Arr[ind, i] = m.Groups[i].Value;
                        ind++;
                    }
            }
            else Arr = null;
            return Arr;
        }

        //Глобальная регулюха
        //pattern - регулярное выражение
        //text - текст для поиска
        //place - места нахождения совпадений
        //len - длинны совпадений
        //отдает ссылку на 2-х мерный массив где x - номер совпадения, y - номер группы
        //если не указана группа возврашает 1 элемент находит все совпадения
        //если указана группа, то не все совпадения а только в пределах указанной группы.
        public static string[,] Regs(string pattern, string text, ref int[,] place, ref int[,] len)
        {
            Regex reg = new Regex(pattern,RegexOptions.IgnoreCase);
            // Ignores case and defers to the Regex overload, which also allocates place and len.
            return Regs(reg, text, ref place, ref len);
            
        }

        //Глобальная регулюха
        //text - текст для поиска
        //place - места нахождения совпадений
        //len - длинны совпадений
        //Regex - регулярное выражение
        //отдает ссылку на 2-х мерный массив где x - номер совпадения, y - номер группы
        //если не указана группа возврашает 1 элемент находит все совпадения
        //если указана группа, то не все совпадения а только в пределах указанной группы.
        public static string[,] Regs(Regex re, string text, ref int[,] place, ref int[,] len)
        {
            string[,] Arr = null;
            int ind = 0;
            if (text == null) { return null; }
            MatchCollection M;
            M = re.Matches(text);
            if (M.Count > 0)
            {
                Arr = new string[M.Count, M[0].Groups.Count];
                // place and len are reallocated here, so any arrays passed in are replaced. When
                // there is no match they are left unchanged.
                place = new int[M.Count, M[0].Groups.Count];
                len = new int[M.Count, M[0].Groups.Count];
                foreach (Match m in M)
                    if (m.Success)
                    {
                        for (int i = 0; i < m.Groups.Count; i++)
                        {
                            Arr[ind, i] = m.Groups[i].Value;
                            // Every column of a row gets the index and length of the whole match,
                            // not of the group in that column.
                            place[ind, i] = m.Index;
                            len[ind, i] = m.Length;
                        }
                        ind++;
                    }
            }
            else Arr = null;
            return Arr;
        }

        //простая регулюха,  не указываются опции
        //pattern - регулярное выражение
        //text - текст для поиска
                
        //возвращает true или false найдено регулярное выражение или нет
        public static bool isReg(string pattern, string text)
        {
            // A null text or pattern counts as "not found" rather than throwing.
            if (text == null ||pattern == null) { return false; }
            Regex reg = new Regex(pattern,RegexOptions.IgnoreCase);
            return reg.IsMatch(text);
           
        }

        //простая регулюха,  не указываются опции
        //text - текст для поиска
        //Regex - регулярное выражение

        //возвращает true или false найдено регулярное выражение или нет
        public static bool isReg(Regex reg, string text)
        {
            if (text == null || reg == null) { return false; }
            return reg.IsMatch(text); 

        }


              

        //простая регулюха,  указываются опции
         //pattern - регулярное выражение
         //text - текст для поиска

         //возвращает true или false найдено регулярное выражение или нет
        public static bool isReg(string pattern, string text, RegexOptions Options)
        {
            if (text == null || pattern == null) { return false; }
            Regex reg = new Regex(pattern,Options);
            return reg.IsMatch(text);
        }

               
        //регулюха дающая возможность сменить предопределенную группу в массиве или начинает замену с начала строки если не указана группа.
        //pattern - регулярное выражение
        //replasement - сменяемaя на строка
        //value - текст для выполнения регулярного выражения
        //Group - группа в пределах которой будут идти сравнения
        //mode = 1 - показ что модет произойти и ожидает кода
        public static string RegExReplace(string pattern, string replasement, string value, int Group, int mode)
        {
            string a;
            MatchEvaluator myMatchEvaluator;
            try
            {
                a = null;
                RegExReplaceCount_repl = 0;
                myMatchEvaluator = new MatchEvaluator(
                    delegate(Match m)
                    {
                        // Group 0 means the whole match. A higher number limits the change to that
                        // group.
                        Group s = m.Groups[Group];

                        if (s.Success)
                        {
                            RegExReplaceCount_repl++;
                            // If the group captured text, every occurrence of that text inside the
                            // match is replaced, not only the group's own position. Example: match
                            // "aXbX" with group "X" gives "aRbR".
                            if (s.Value != "")
                            {
                                if (mode == 1) TextTools.Alert(m.Value + "\n заменили на \n\n  " + replasement + "\n Регулюха была '"+pattern +"'\n" + m.Value.Replace(s.Value, replasement));
                                return m.Value.Replace(s.Value, replasement);
                            }
                            else
                            {
                                if (mode == 1) TextTools.Alert(m.Value + "\n заменили на \n\n" + replasement + "\n Регулюха была '" + pattern + "'\n");
                                // If the group matched empty, the pattern is run again on the
                                // match text alone to find where the group sits, and the
                                // replacement is inserted there. Example: match "ab" with an empty
                                // group at index 1 gives "a" + R + "b".
                                int p = Regex.Match(m.Value, pattern, RegexOptions.Singleline).Groups[Group].Index;
                                string beforeGroup = m.Value.Substring(0, p);
                                string afterGroup = m.Value.Substring(p);
                                return beforeGroup + replasement + afterGroup;
                            }
                        }
                        else return m.Value;
                    });
                // This overload is case-sensitive and uses Singleline, so "." also matches
                // newlines.
                a = Regex.Replace(value, pattern, myMatchEvaluator, RegexOptions.Singleline);
            }
            catch (System.Exception e) { TextTools.Alert("Ошибка в регулярном выражении!!!\n" + pattern +"\n"+ e.Message); return null; }
            
            return a;
        }

       public static string RegExReplace(Regex reg, string replasement, string value, int Group, int mode)
       {
           string a;
           MatchEvaluator myMatchEvaluator;
           try
           {
               a = null;
               RegExReplaceCount_repl = 0;
               myMatchEvaluator = new MatchEvaluator(
                   delegate(Match m)
                   {
                       Group s = m.Groups[Group];

                       if (s.Success)
                       {
                           RegExReplaceCount_repl++;
                           if (s.Value != "")
                           {
                               if (mode == 1) TextTools.Alert(m.Value + "\n заменили на \n\n  " + replasement + "\n" + m.Value.Replace(s.Value, replasement));
                               return m.Value.Replace(s.Value, replasement);
                           }
                           else
                           {
                               if (mode == 1) TextTools.Alert(m.Value + "\n заменили на \n\n" + replasement + "\n");
                               // Same insertion rule as the string overload. The compiled regex is
                               // run again on the match text to locate the empty group.
                               int p = reg.Match(m.Value).Groups[Group].Index;
                               string beforeGroup = m.Value.Substring(0, p);
                               string afterGroup = m.Value.Substring(p);
                               return beforeGroup + replasement + afterGroup;
                           }
                       }
                       else return m.Value;
                   });
               a = reg.Replace(value, myMatchEvaluator);
           }
           catch (System.Exception e) { TextTools.Alert("Ошибка в регулярном выражении!!!\n" + e.Message); return null; }

           return a;
       }

        /// <summary>
        /// Patterns are applied in order, each one on the result of the previous. Pairs stop at the
        /// shorter array, and RegExReplaceCount_repl ends up holding the count for the last pattern
        /// only.
        /// </summary>
        public static string RegExReplace(string[] pattern, string[] replasement, string value, int Group, int mode)
        {
            for (int i = 0; i < pattern.Length; i++)
            {
                if (replasement.Length <= i) break;
                // If one pattern fails, value becomes null and the patterns after it work on null.
                value = RegExReplace(pattern[i], replasement[i], value, Group, mode);
            }
            return value;
        }

        //регулюха дающая возможность сменить предопределенную группу в массиве или начинает замену с начала строки если не указана группа.
        //pattern - регулярное выражение
        //set_fore - вставляемая строка перед группой
        //set_back - вставляемая строка после группы
        //value - текст для выполнения регулярного выражения
        //Group - группа в пределах которой будут идти сравнения
        //mode = 1 - показ что модет произойти и ожидает кода
        public static string RegExPasteForeAndBask(string pattern, string set_fore, string set_back, string value, int Group, int mode)
        {
            string a;
            MatchEvaluator myMatchEvaluator;
            try
            {
                a = null;
                RegExReplaceCount_repl = 0;
                myMatchEvaluator = new MatchEvaluator(
                    delegate(Match m)
                    {
                        Group s = m.Groups[Group];

                        if (s.Success)
                        {
                            RegExReplaceCount_repl++;
                            if (s.Value != "")
                            {

                                if (mode == 1) TextTools.Alert(m.Value + "\n заменили на \n\n  " + set_fore + s.Value + set_back + "\n Регулюха была '" + pattern + "'\n" + m.Value.Replace(s.Value, set_fore + s.Value + set_back));
                                // Wraps every occurrence of the group's text in the match with
                                // set_fore and set_back. Example: group "x" in match "x=x" gives
                                // "[x]=[x]" for "[" and "]".
                                return m.Value.Replace(s.Value, set_fore + s.Value + set_back);

                            }
                            else
                            {
                                if (mode == 1) TextTools.Alert(m.Value + "\n заменили на \n\n" + set_fore + s.Value + set_back + "\n Регулюха была '" + pattern + "'\n");
                                // With an empty group, set_fore and set_back are inserted next to
                                // each other at the group's position. Unlike RegExReplace, this
                                // search ignores case.
                                int p = Regex.Match(m.Value, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[Group].Index;
                                string beforeGroup = m.Value.Substring(0, p);
                                string afterGroup = m.Value.Substring(p);

                                return beforeGroup + set_fore + s.Value + set_back + afterGroup;
                            }
                        }
                        else return m.Value;
                    });
                // Ignores case and uses Singleline for the whole pass.
                a = Regex.Replace(value, pattern, myMatchEvaluator, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            }
            catch (System.Exception e) { TextTools.Alert("Ошибка в регулярном выражении!!!\n" + pattern + "\n" + e.Message); return null; }

            return a;
        }

        public static string RegExPasteForeAndBask(Regex reg, string set_fore, string set_back, string value, int Group, int mode)
        {
            string a;
            MatchEvaluator myMatchEvaluator;
            try
            {
                a = null;
                RegExReplaceCount_repl = 0;
                myMatchEvaluator = new MatchEvaluator(
                    delegate(Match m)
                    {
                        Group s = m.Groups[Group];

                        if (s.Success)
                        {
                            RegExReplaceCount_repl++;
                            if (s.Value != "")
                            {

                                if (mode == 1) TextTools.Alert(m.Value + "\n заменили на \n\n  " + set_fore + s.Value + set_back + "\n " + m.Value.Replace(s.Value, set_fore + s.Value + set_back));
                                return m.Value.Replace(s.Value, set_fore + s.Value + set_back);

                            }
                            else
                            {
                                if (mode == 1) TextTools.Alert(m.Value + "\n заменили на \n\n" + set_fore + s.Value + set_back + "\n  " );
                                int p = reg.Match(m.Value).Groups[Group].Index;
                                string beforeGroup = m.Value.Substring(0, p);
                                string afterGroup = m.Value.Substring(p);

                                return beforeGroup + set_fore + s.Value + set_back + afterGroup;
                            }
                        }
                        else return m.Value;
                    });
                // Uses only the options built into reg.
                a = reg.Replace(value, myMatchEvaluator);
            }
            catch (System.Exception e) { TextTools.Alert("Ошибка в регулярном выражении!!!\n" + e.Message); return null; }

            return a;
        }

        //функция Замены обычным способом
        //pattern - шаблон для определения строки
        //text_for_replace - строка на которую будет заменен найденный текст
        //text - текст в котором надо заменить
        //отдает новый текст после замены
        public static string Replace(string[] pattern, string[] text_for_replace, string text)
        {
            // Each pair is a literal replacement of every occurrence, applied in order. A pair
            // whose replacement index is out of range, or whose pattern is null or empty, is
            // skipped without notice.
            if (text == null) { return null; }
            for (int i = 0; i < pattern.Length; i++)
            {
                try { text = text.Replace(pattern[i], text_for_replace[i]); }
                catch { }
            }
            return text;
        }

        //функция замены с использованием регулюхи
        //pattern - регулярка для замены
        //text_for_replace - текст на который надо заменить
        //text - текст в котором будет замена
        public static string RegReplace(string[] pattern, string[] text_for_replace, string text)
        {
            if (text == null) { return null; }
            string[] patch = null;
            for (int i = 0; i < pattern.Length; i++)
            {
                try
                {
                    // Only the text of the first match is taken, but every literal copy of that
                    // text in the string is then replaced.
                    patch = TextTools.Reg(pattern[i], text);
                    if (patch != null)
                    {
                        text = text.Replace(patch[0], text_for_replace[i]);
                    }
                }
                catch { }
            }
            return text;
        }

        //функция замены с использованием регулюхи
        //pattern - регулярка для замены
        //text_for_replace - текст на который надо заменить
        //text - текст в котором будет замена
        public static string RegReplace(string pattern, string text_for_replace, string text)
        {
            if (text == null) { return null; }
            int[,] Start=null, Len=null;
            string[,] patch = null;
            try
            {
                // Only row 0, the first match, is used. Every column holds that match's position,
                // so the span is rebuilt once.
                patch = TextTools.Regs(pattern, text, ref Start, ref Len);
                if (patch != null)
                {
                    for (int i = 0; i < patch.GetLength(1); i++)
                    {
                        string beforeMatch = text.Substring(0, Start[0, i]);
                        string stext = text.Substring(Start[0, i], Len[0, i]);
                        string afterMatch = text.Substring(Start[0, i] + Len[0, i]);
                        text = beforeMatch + text_for_replace + afterMatch;
                        break;
                    }
                }
            }
            catch { }

            return text;
        }

        //функция замены с использованием регулюхи
        //pattern - регулярка для замены
        //text_for_replace - текст на который надо заменить
        //text - массив текстов в которых будет замена
        public static string[] RegReplace(string pattern, string text_for_replace, string[] text)
        {
            if (text == null) { return null; }
            string[] patch = null;
            for (int i = 0; i < text.Length; i++)
            {
                try
                {
                    patch = Reg(pattern, text[i]);
                    if (patch != null)
                    {
                        // Each element is changed in place, so the caller's array is changed and
                        // also returned.
                        text[i] = text[i].Replace(patch[0], text_for_replace);
                    }
                }
                catch { }
            }
            return text;
        }

        /// <summary>
        /// Handles only indexes from begin up to end, end not included. Indexes out of range are
        /// skipped by the catch.
        /// </summary>
        public static string[] RegReplace(string pattern, string text_for_replace, string[] text, int begin, int end)
        {
            if (text == null) { return null; }
            string[] patch = null;
            for (int i = begin; i < end; i++)
            {
                try
                {
                    patch = Reg(pattern, text[i]);
                    if (patch != null)
                    {
                        text[i] = text[i].Replace(patch[0], text_for_replace);
                    }
                }
                catch { }
            }
            return text;
        }

        public static string[] RegReplace(string pattern, string text_for_replace, string[] text, int Group)
        {
            if (text == null) { return null; }
            string[] patch = null;
            for (int i = 0; i < text.Length; i++)
            {
                try
                {
                    patch = TextTools.Reg(pattern, text[i]);
                    try
                    {
                        // If nothing matched, patch is null and the element is left as it was.
                        text[i] = text[i].Replace(patch[Group], text_for_replace);
                    }
                    catch { }
                }

                catch { }
            }
            return text;
        }

        public static string[] RegReplace(string pattern, string text_for_replace, string[] text, int Group, int begin, int end)
        {
            if (text == null) { return null; }
            string[] patch = null;
            for (int i = begin; i < end; i++)
            {
                try
                {
                    patch = TextTools.Reg(pattern, text[i]);
                    try
                    {
                        text[i] = text[i].Replace(patch[Group], text_for_replace);
                    }
                    catch { }
                }

                catch { }
            }
            return text;
        }


        /// <summary>
        /// Joins with '\n', keeping empty entries. The trailing separator is cut, and a null or
        /// empty input gives "".
        /// </summary>
        public static string implode_(string[] text)
        {
            char l = '\n';
            string s = "";
            if(text !=null)
            for (int i = 0; i < text.Length; i++)
                s += text[i] + l;
            try { s = s.Substring(0, s.Length - 1); }
            catch { }
            return s;
        }

        /// <summary>
        /// Skips "" entries but keeps null ones, which add just a separator. Example: {"a","","b"}
        /// gives "a\nb".
        /// </summary>
        public static string implode(string[] text)
        {
            char l = '\n';
            string s = "";
            if (text != null)
                for (int i = 0; i < text.Length; i++)
                    if(text[i] != "" ) s += text[i] + l;
            try { s = s.Substring(0, s.Length - 1); }
            catch { }
            return s;
        }

        public static string implode(string[] text, char n)
        {
            string s = "";
            if (text != null)
                for (int i = 0; i < text.Length; i++)
                    if (text[i] != "") s += text[i] + n;
            try { s = s.Substring(0, s.Length - 1); }
            catch { }
            return s;
        }

        /// <summary>
        /// Joins at most maxCount items, cutting each to maxLen with end appended. isCut reports
        /// whether anything was dropped or shortened. Example: maxLen 5, end "..", n "," and item
        /// "abcdef" gives "abc..".
        /// </summary>
        public static string implode(string[] text, string n, int maxCount, int maxLen, string end, ref bool isCut)
        {
            isCut = false;
            string s = "";
            if(text != null)
            {
                for (int i = 0; i < text.Length; i++)
                {
                    if(maxCount <= i) { isCut = true; break; }
                    // The limit is checked against the item plus separator, but the cut keeps
                    // maxLen characters before the separator, so maxLen must be at least
                    // end.Length.
                    if((text[i] + n).Length > maxLen)
                    {
                        s += text[i].Substring(0, maxLen - end.Length) + end + n;
                        isCut = true;
                    }
                    else s += text[i] + n;
                }
                // Drops the last separator only if something besides it was written.
                if (s.Length > n.Length) s = s.Substring(0, s.Length - n.Length);
            }
            return s;
        }

        public static string implode(int[] x)
        {
            char l = ',';
            string s = "";
            if(x != null)
            for (int i = 0; i < x.Length; i++)
                s += x[i].ToString() + l;
            // Every number is followed by a comma, the last one too. Example: {1,2} gives "1,2,".
            return s;
        }

        /// <summary>
        /// Writes runs of consecutive numbers as ranges. Example: {1,2,3,5} gives "1-3,5". Expects
        /// ascending numbers and reads x[1], so the array needs at least two elements.
        /// </summary>
        public static string implode_(int[] x)
        {
            string s = "";
            string ranges = "";
            if (x != null)
            {
                for (int i = 0; i < x.Length; i++)
                {
                    if (0 == i)
                    {
                        s = x[i].ToString() + ",";
                        if (x[i + 1] == x[i] + 1) s = x[i].ToString() + "-";
                    }
                    else if (x.Length - 1 == i)
                    {
                        s = x[i].ToString();
                    }
                    else
                    {
                        if (x[i + 1] != x[i] + 1) s = x[i].ToString() + ",";
                        else s = x[i].ToString() + "-";
                        // A number with neighbours on both sides inside a run writes nothing,
                        // leaving only the run's two ends.
                        if (x[i - 1] == (x[i] - 1) && x[i + 1] == (x[i] + 1)) s = "";
                    }

                    ranges += s;
                }
            }
            return ranges;
        }

        //функция поиска всех файлов
        public static string[] GetAllPatches(string dir, string pattern)
        {
            // Matches against the full path, ignoring case, and searches subfolders recursively.
            Regex reg = new Regex(pattern, RegexOptions.IgnoreCase);
            string text = "";
            string[] Arr = new string[0];
            int i = 0;
            try
            {
                DirectoryInfo d = new DirectoryInfo(dir);
                FileInfo[] Files = d.GetFiles();   //Getting Text files
                foreach (FileInfo file in Files)
                {
                    if (!reg.IsMatch(file.FullName)) continue;
                    Arr = ADD(Arr, file.FullName);
                    text += file.FullName + "\n ";
                    i++;
                }

                //Выбираем все папки в текущей директории
                DirectoryInfo[] dirs = d.GetDirectories();
                foreach (DirectoryInfo dd in dirs)
                {
                    Arr = ADD(Arr, GetAllPatches(dd.FullName,pattern));
                }
            }

            catch
            {
                text += "Error";
            }
            return Arr;
        }

        //функция поиска всех файлов в определенной директории
        public static string[] GetPatches(string[] FilesNames, string dir)
        {
            if (FilesNames == null) { return null; }
            string[] patch = new string[0];
            for (int i = 0; i < FilesNames.Length; i++)
            {
                // Each name adds its first hit, or "" when the file is not found, so the result
                // has the same length and order as FilesNames.
                patch = ADD(patch, FindFile(FilesNames[i], dir));
            }
            return patch;
        }

        //функция поиска всех файлов в определенной директории
        public static string[] Get_Patches(string dir, string pattern)
        {
            string[] patch = new string[0];
            string[] patch_dir = new string[0];
            if (dir == null) return patch;
            if(dir=="")return patch;
            try
            {
                DirectoryInfo d = new DirectoryInfo(dir);
                FileInfo[] Files = d.GetFiles();   //Getting Text files
                foreach (FileInfo file in Files)
                {
                    // Only the top-level folder is searched, and only bare file names, not paths,
                    // are matched and returned.
                    if (!isReg(pattern, file.Name)) continue;
                    patch = ADD(patch, file.Name);
                }
            }
            catch { return patch; }
            return patch;
        }

        public static string[] Get_Patches(string dir, Regex reg)
        {
            string[] patch = new string[0];
            string[] patch_dir = new string[0];
            if (dir == null) return patch;
            if (dir == "") return patch;
            try
            {
                DirectoryInfo d = new DirectoryInfo(dir);
                FileInfo[] Files = d.GetFiles();   //Getting Text files
                foreach (FileInfo file in Files)
                {
                    if (!isReg(reg, file.Name)) continue;
                    patch = ADD(patch, file.Name);
                }
            }
            catch { return patch; }
            return patch;
        }



        //Функция поиска файла
        //FileName - имя файла
        //dir - директория где будем искать файл

        public static string FindFile(string FileName, string dir)
        {
            // Depth-first search by exact, case-sensitive name. The first hit wins, and the result
            // is "" when nothing is found or a folder fails.
            string patch = "";
            if (FileName == "") return patch;
            try
            {
                DirectoryInfo d = new DirectoryInfo(dir);
                FileInfo[] Files = d.GetFiles();   //Getting Text files
                foreach (FileInfo file in Files)
                {
                    if (FileName != file.Name) continue;
                    patch = file.FullName;
                    return patch;
                }

                //Выбираем все папки в текущей директории
                DirectoryInfo[] dirs = d.GetDirectories();
                foreach (DirectoryInfo dd in dirs)
                {
                    patch = FindFile(FileName, dd.FullName);
                    if (patch != "")
                    {
                        return patch;
                    }
                }
            }
            catch { }
            return patch;
        }

        //функция выдает имя несуществующего файла
        //FileName - имя файла
        //dir - директория где будем записывать файл
        public static string FileNewName(string FileName, string dir)
        {
            // Adds a separator so dir + name forms a path. Both / and \ count as already present.
            if (!isReg(@"(/|\\)$", dir)) dir += "/";
            string[] Ar = new string[0];
            int nr = 0;
            string newName = FileName;
            Ar = FileName.Split('.');
            // A name without a dot gets an empty extension. Example: "log" becomes "log1", "log2"
            // and so on.
            if (Ar.Length < 2)
                {
                    Ar = ADD(Ar, "");
                }
                else { Ar[Ar.Length - 1] = "." + Ar[Ar.Length - 1]; }
            while (File.Exists(dir + newName))
            {
                nr++;
                // Only the part before the last dot is kept with the number. Example: "a.b.txt"
                // becomes "b1.txt".
                newName = Ar[Ar.Length - 2] + nr.ToString() + Ar[Ar.Length - 1];
            }
            // Returns the bare name, not the full path.
            return newName;
        }

        //функция выдает имя несуществующего файла
        //FileName - имя файла вообще
        public static string FileNewName(string fileName)
        {
            string[] Ar = new string[0];
            int nr = 0;
            
            string newName = FileName(fileName);
            // dirName splits only on '\', so fileName must contain one.
            string dir = dirName(fileName) + "/";
            Ar = newName.Split('.');
            if (Ar.Length < 2)
            {
                Ar = ADD(Ar, "");
            }
            else { Ar[Ar.Length - 1] = "." + Ar[Ar.Length - 1]; }
            while (File.Exists(dir + newName))
            {
                nr++;
                newName = Ar[Ar.Length - 2] + nr.ToString() + Ar[Ar.Length - 1];
            }
            // Unlike the other overload, this one returns the full path.
            return dir+newName;
        }



        //Функция вывода массива в виде сообщения
        public static void Alert(string[] x)
        {
            // Empty strings are left out of the message.
            System.Windows.Forms.MessageBox.Show(implode(x));
        }

        //Функция вывода сообщения
        public static void Alert(string x)
        {
            System.Windows.Forms.MessageBox.Show(x);
        }

        //Функция вывода сообщения
        public static void Alert(int x)
        {
            System.Windows.Forms.MessageBox.Show(Convert.ToString(x));
        }

        //Функция вывода массива в виде сообщения
        public static void Alert(int[] x)
        {
            // The message ends with a comma, because implode(int[]) always writes one.
            System.Windows.Forms.MessageBox.Show(implode(x));
        }

        public static void Alert(bool x)
        {
            System.Windows.Forms.MessageBox.Show(x.ToString());
        }

        //Добавление в массив чисел
        public static int[] ADD(int[] Arr, int x)
        {
            // A null Arr is treated as empty.
            int Len = 0;
            try
            {
                Len = Arr.Length;
            }
            catch { Arr = new int[0]; Len = Arr.Length; }
            // Each call builds a new array one longer than before, so adding n items one at a time
            // copies O(n²) elements.
            int[] extended = new int[Len + 1];
            Arr.CopyTo(extended, 0);
            extended[Len] = x;
            return extended;
        }

        //Добавление в массив чисел
        public static decimal[] ADD(decimal[] Arr, decimal x)
        {
            int Len = 0;
            try
            {
                Len = Arr.Length;
            }
            catch { Arr = new decimal[0]; Len = Arr.Length; }
            decimal[] extended = new decimal[Len + 1];
            Arr.CopyTo(extended, 0);
            extended[Len] = x;
            return extended;
        }

        //Добавление в массив строку
        public static string[] ADD(string[] Arr, string x)
        {
            int Len = 0;
            if (Arr == null) { Arr = new string[0]; Len = 0; }
            else { Len = Arr.Length; }
            string[] extended = new string[Len + 1];
            Arr.CopyTo(extended, 0);
            extended[Len] = x;
            return extended;
        }

        //Отдает массив без последнего элемента
        public static string[] ArrRemoveLast(string[] Arr)
        {
            // A null or empty array is returned unchanged, as the same instance.
            if (Arr == null) return Arr;
            if (Arr.Length == 0) return Arr;
            string[] withoutLast = new string[Arr.Length - 1];
            for (int i = 0; i < Arr.Length - 1; i++)
            {
                withoutLast[i] = Arr[i];
            }
            return withoutLast;
        }

        public static int[] ArrRemoveLast(int[] Arr)
        {
            if (Arr == null) return Arr;
            if (Arr.Length == 0) return Arr;
            int[] withoutLast = new int[Arr.Length - 1];
            for (int i = 0; i < Arr.Length - 1; i++)
            {
                withoutLast[i] = Arr[i];
            }
            return withoutLast;
        }

        //Отдает массив содержаний указанное кол-во  первых слов
        public static string[] Get_first(string[] Arr, int len)
        {
            if (Arr == null) return Arr;
            if (Arr.Length == 0) return Arr;
            // When nothing needs cutting, the same array is returned rather than a copy.
            if (Arr.Length <= len) return Arr;
            string[] firstItems = new string[len];
            for (int i = 0; i < firstItems.Length; i++)
            {
                firstItems[i] = Arr[i];
            }
            return firstItems;
        }

        //Добавление в массив строку целого массива строк
        public static string[] ADD(string[] Arr1, string[] Arr2)
        {
            int Len1 = 0, Len2 = 0;

            try
            {
                // A null on either side counts as an empty array.
                Len1 = Arr1.Length;
            }
            catch { Arr1 = new string[0]; Len1 = Arr1.Length; }
            try
            {
                Len2 = Arr2.Length;
            }
            catch { Arr2 = new string[0]; Len2 = Arr2.Length; }
            string[] joined = new string[Len1 + Len2];
            Arr1.CopyTo(joined, 0);
            Arr2.CopyTo(joined, Len1);
            return joined;
        }

        //Добавление в массив чисел массива чисел
        public static int[] ADD(int[] Arr1, int[] Arr2)
        {
            // Unlike the string overload, this one does not accept null arrays.
            int Len1 = Arr1.Length;
            int Len2 = Arr2.Length;
            int[] joined = new int[Len1 + Len2];
            Arr1.CopyTo(joined, 0);
            Arr2.CopyTo(joined, Len1);
            return joined;
        }

        //Добавление в таблицу строк новой строки
        public static string[,] ADD(string[,] Arr1, string[] Arr2)
        {
            int Len1 = Arr1.GetLength(0);
            int Len2 = Arr2.Length;
            if (Arr1.GetLength(1) > Len2) Len2 = Arr1.GetLength(1);
            string[,] extended = new string[Len1 + 1, Len2];
            for (int i = 0; i < Len1; i++)
                for (int j = 0; j < Arr1.GetLength(1); j++) extended[i, j] = Arr1[i, j];
            for (int j = 0; j < Arr2.Length; j++) extended[Len1, j] = Arr2[j];
            return extended;
        }


        //проверка наличия элемента в массиве
        public static bool inArray(int[] Arr1, int x)
        {
            foreach (int item in Arr1)
                if (item == x) return true;
            return false;
        }

        public static bool inArray(string[] Arr1, string x)
        {
            foreach (string item in Arr1)
                if (item == x) return true;
            return false;
        }

        //проверка наличия элемента в массиве с учетом регистра и без учета регистра
        public static bool inArray(string[] Arr1, string x, bool Case)
        {
            string compared = "";
            // Case == true means compare ignoring case, by turning both sides to upper case.
            if (Case) x = x.ToUpper();
            foreach (string item in Arr1)
            {
                if (Case) { compared = item.ToUpper(); }
                else compared = item;
                if (compared == x) return true;
            }
            return false;
        }

        //проверка наличия элемента в массиве по регулярному выражению
        public static bool inArray(string[] Arr1, string patern, RegexOptions Options)
        {
            // Returns true if any element matches the pattern.
            foreach (string x in Arr1)
                if (isReg(patern, x, Options)) return true;
            return false;
        }

        //проверка наличия элемента в массиве
        public static int ArraySearch(string[] Arr1, string x)
        {
            int i = 0;
            foreach (string item in Arr1)
            {
                if (item == x) return i;
                i++;
            }
            // Returns -1 when the value is absent, otherwise the first index.
            return -1;
        }

        //проверка наличия элемента в массиве с учетом регистра и без учета регистра
        public static int ArraySearch(string[] Arr1, string x, bool Case)
        {
            string compared = "";
            if (Case) x = x.ToUpper();
            int i = 0;
            foreach (string item in Arr1)
            {
                if (Case) { compared = item.ToUpper(); }
                else compared = item;
                if (compared == x) return i;
                i++;
            }
            return -1;
        }

        public static int ArraySearch(int[] Arr1, int x)
        {
            int i = 0;
            foreach (int item in Arr1)
            {
                if (item == x) return i;
                i++;
            }
            return -1;
        }

        public static int ArrayMax(int[] Arr1)
        {
            // Starts from 0, so an empty or all-negative array gives 0.
            int max = 0;
            foreach (int item in Arr1)
            {
                if (item > max) max = item;
            }
            return max;
        }

       //поиск  совпадений
        public static int[] ArraySearchs(string[] Arr1, string search)
        {
            // Returns every index where the value occurs, in ascending order.
            int[] x = new int[0];
            for (int i = 0; i < Arr1.Length; i++)
            {
                if (Arr1[i] == search) x = ADD(x, i);
            }
            return x;
        }

        //объееднение массивов без повторений
        public static int[] ArrayJoin(int[] Arr1, int[] Arr2)
        {
            int[] x_ = Arr1;
            for (int i = 0; i < Arr2.Length; i++)
            {
                // Membership is checked against Arr1 only, so repeats inside Arr2 are all added.
                if (!inArray(Arr1, Arr2[i])) x_ = ADD(x_, Arr2[i]);
            }
            return x_;
        }

        //пересечение массивов
         public static int[] ArrayInterSection(int[] Arr1, int[] Arr2)
        {
            int[] x_ = new int[0];
            for (int i = 0; i < Arr1.Length; i++)
            {
                // Keeps Arr1's order and any repeats Arr1 has.
                if (inArray(Arr2, Arr1[i])) x_ = ADD(x_, Arr1[i]);
            }
            return x_;
        }

        //ищем в тексте шаблоны из массива

        public static string[] TextSearch(string[] patern_Array, string text)
        {
            // Returns the patterns that match text, ignoring case, in their input order.
            string[] x = new string[0];
            foreach (string x_ in patern_Array)
                if (isReg(x_, text)) x = ADD(x, x_);
            return x;
        }

        public static int[] place(string text, string search_text)
        {
           return null;
            
        }

        //Защита символов ( ) в регулярных выражениях
        //передавать надо массив строк регулярных выражений
        public static string[] protect(string[] array)
        {
            // Escapes parentheses so they are taken literally. The array is changed in place and
            // also returned.
            string[] stock = { "(", ")" }, escaped ={ @"\(", @"\)" };
            int j = 0;
            foreach (string i in array)
            {
                if (isReg(@"\(|\)", i)) array[j] = Replace(stock, escaped,array[j]);
                j++;
            }
            return array;
        }

        //Выдает массив строк без повторений
        public static string[] ArrayUnique(string[] Arr)
        {
            string[] le = new string[0];
            // Keeps the first occurrence of each value, in the original order, using an exact,
            // case-sensitive comparison.
            foreach (string i in Arr)
            {
                if (!inArray(le, i))
                {
                    le = ADD(le, i);
                }
            }
            return le;
        }

        //выравнивает текст по макету добавляя пробелы
        public static string ots(string text)
        {
            string[] Arr = text.Split('\n');
            string[] h = null;

            string s = "";
            for (int i = 0; i < Arr.Length; i++)
            {
                s = "";
                int ij = 0;
                // A line holding "$ots_N;" is padded so the text before the marker is N characters
                // wide, and the marker is removed. Example: "ab$ots_5;cd" gives "ab   cd". The
                // greedy (.*) uses the last marker on the line.
                h = Reg(@"(.*)\$ots_(\d*);(.*)", Arr[i]);
                if (h != null)
                {
                    // If the text before the marker is already N or wider, it is kept as is with
                    // no padding.
                    if (h[1].Length < Convert.ToUInt16(h[2]))
                    {
                        ij = Convert.ToUInt16(h[2])-h[1].Length;
                    for (int j = 0; j < ij; j++) s += " ";
                    }
                    Arr[i] = h[1] + s + h[3];
                }
            }
                // Lines that end up empty are dropped when the lines are joined again.
                text = implode(Arr);
            return text;
        }

        public static string[] ots(string[] lines)
        {
            string[] h = null;

            string s = "";
            for (int i = 0; i < lines.Length; i++)
            {
                s = "";
                int ij = 0;
                // Unlike the string overload, no ';' is needed after the number, and each matching
                // line is shown to the user first.
                h = Reg(@"(.*)\$ots_(\d*)(.*)", lines[i]);
                if (h != null)
                {
                    Alert(lines[i]);
                    if (h[1].Length < Convert.ToUInt16(h[2]))
                    {
                        ij = Convert.ToUInt16(h[2]) - h[1].Length;
                        for (int j = 0; j < ij; j++) s += " ";
                    }
                    lines[i] = h[1] + s + h[3];
                }
            }
           
            return lines;
        }

        //функция выдает имя файла из полного имени файла
        public static string FileName(string patch)
        {
            string s = "";
            if (patch == null) return s;
            
            // Accepts both / and \. Without any separator, the whole string is the name.
            patch = patch.Replace(@"/", @"\");
            int i = patch.LastIndexOf("\\");
            s = patch.Substring(i + 1);
            return s;
        }

        //функция выдает массив имен файлов 
        public static string[] FileNames(string[] patchs)
        {
            string[] s = new string[patchs.Length];
            for (int i = 0; i < patchs.Length; i++)
                s[i] = FileName(patchs[i]);
            return s;
        }



        //функция выдает имя директории файла из полного имени файла
        public static string dirName(string patch)
        {
            // Splits only on '\'. Everything before the last '\' is returned, without the
            // separator.
            int i = patch.LastIndexOf("\\");
            return patch.Substring(0, i);
        }

        //функция преобразует массив строк в массив чисел
        public static decimal[] Convert_Array_ToDecimal(string[] Arr)
        {
            decimal[] q = new decimal[0];
            foreach (string i in Arr)
            {
                // A value that cannot be read as a number throws here.
                q = ADD(q, Convert.ToDecimal(i));
            }
            return q;
        }

        public static int[] Convert_Array_ToInt(string[] Arr)
        {
            int[] q = new int[0];
            foreach (string i in Arr)
            {
                // Reads Int16 values; anything not readable or out of range is skipped, so the
                // result can be shorter than Arr.
                try
                { q = ADD(q, Convert.ToInt16(i)); }
                catch { }
            }
            return q;
        }

        //Заполняет выпадающий список
        public static void FullComboBox(System.Windows.Forms.ComboBox box, string[] input)
        {
            box.Items.Clear();
            foreach (string i in input)
            {
                // Filling stops at the first null, so later items are not added.
                if (i == null) return;
                box.Items.Add(i);
            }
        }

        //Заполняет выпадающий список
        public static void FullComboBox(System.Windows.Forms.ToolStripComboBox box, string[] input)
        {
            box.Items.Clear();
            foreach (string i in input)
            {
                if (i == null) return;
                box.Items.Add(i);
            }
        }

        //отдает слово под курсором
        public static string Text_under(string text, int position)
        {
            int l = position;
            int r = position;
            if (position > 0)
                while (l > 0)
                {
                    // Moves left while the character before l is a word character.
                    if (isReg(@"\W", text.Substring(l - 1, 1))) { break; }
                    l--;
                }
            if (position < text.Length)
                while (r < text.Length)
                {
                    if (isReg(@"\W", text.Substring(r, 1))) { break; }
                    r++;
                }
            // Returns the text from l up to r, which can be "" when the cursor is not on a word.
            return text.Substring(l, r - l);
        }

        //находит позицию конца строки
        public static int End_string(string text, int position)
        {
            int dl = position;
            if (position < text.Length)
                while (dl < text.Length)
                {
                    if (dl > 0 && isReg(@"\n", text.Substring(dl - 1, 1))) { break; }
                    dl++;
                }
            // Returns the index just before where the scan stopped.
            return dl - 1;
        }

        //функция чтения из файла параметров
        //ini - ини файл из которого надо взять параметры
        //param - массив параметров которые надо взять
        public static string[] read_ini(string ini, string[] param)
        {
            string p = "";

            string[] Arr;  //массив из которого берутся параметры
            string[] values = new string[param.Length]; //выходной массив параметров
            // INI files are read as code page 1251.
            try { Arr = File.ReadAllLines(ini, Encoding.GetEncoding(1251)); }
            catch (System.Exception ex) { Alert(ex.Message); return null; }

            for (int j = 0; j < Arr.Length; j++)
                for (int i = 0; i < param.Length; i++)
                {
                    // param[i] goes into the pattern as is, so regex characters in a name act as
                    // regex syntax.
                    if (isReg(@"^[^;//#]*(\s|^)" + param[i] + @"\s*=", Arr[j])){
                        // The value must be in single quotes, as name = 'value'. Greedy (.*) runs
                        // to the last quote on the line. A later line for the same name overwrites
                        // an earlier one.
                        string[] Ar1 = Reg(param[i] + @"\s*=\s*'(.*)'", Arr[j]);
                        if(Ar1 != null) values[i] = Ar1[1];
                        else Alert("Параметр " + param[i] + " в строке " + j + " не определен корректно\\n");
                    }
                }
            for (int i = 0; i < param.Length; i++)
                if (values[i] == null)
                    p += "параметр " + param[i] + " не найден в файле " + ini;
            if (p != "") Alert(p);
            return values;
        }

        //функция чтения из файла параметров
        //ini - ини файл из которого надо взять параметры
        //param - массив параметров которые надо взять
        public static string[] read_ini2(string ini, string[] param)
        {
            string p = "";

            string text;
            string[] values = new string[param.Length]; //выходной массив параметров
            // Reads the whole file at once so a value can span several lines.
            try { text = File.ReadAllText(ini, Encoding.GetEncoding(1251)); }
            catch (System.Exception ex) { Alert(ex.Message); return null; }

            for (int i = 0; i < param.Length; i++)
            {
                if (isReg(@"^[^;//#\n]*(\s|^)" + param[i] + @"\s*=", text, RegexOptions.IgnoreCase | RegexOptions.Multiline))
                {
                    // Takes the first definition in the file outside comments. The lazy match ends
                    // at the first quote followed by optional ';' and the end of a line.
                    string[] Ar1 = Reg(@"^[^;//#\n]*?(?:\s|^)" + param[i] + @"\s*=\s*'(.*?)'\s*;*\s*($|\n)", text, RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Multiline);
                    if (Ar1 != null) values[i] = Ar1[1];
                    else Alert("Параметр " + param[i] + "  определен не корректно!");
                }
            }
            for (int i = 0; i < param.Length; i++)
                if (values[i] == null)
                    p += "параметр " + param[i] + " не найден\n ";
            if (p != "") Alert(p);
            return values;
        }

        //Функция устанавливает строку под параметр и выдает ошибку если параметр не установлен
        //paramName - Параметр который устанавливаем
        //param - массив значений параметров
        //nr - номер параметра, который присвоим
        public static string SetParam(string paramName, string[] param, int nr)
        {
            string pp = "";
            try
            {
                // An index past the end gives "" after the alert. A null slot passes through as
                // null without an alert.
                pp = param[nr];
            }
            catch
            {
                Alert("Параметр " + paramName + " в ини файле не определен");
            }
            return pp;
        }

        //Функция устанавливает строку под параметр и выдает ошибку если параметр не установлен
        //и проверяет существование директории если не существует то выдаем сообщение.
        //paramName - Параметр который устанавливаем
        //param - массив значений параметров
        //nr - номер параметра, который присвоим
        public static string SetDirParam(string paramName, string[] param, int nr)
        {
            string pp = SetParam(paramName, param, nr);
            if (!Directory.Exists(pp))
            {
                Alert("Не найдена директория " + paramName + "\n" + pp);
            }
            return pp;
        }

        //Функция читает из ini файла регулярку.
        //paramName - Параметр который устанавливаем
        //param - массив значений параметров
        //nr - номер параметра, который присвоим
        public static Regex SetRegParam(string paramName, string[] param, int nr)
        {
            Regex reg = null;
            try
            {
                // Built without options, so the regex is case-sensitive. On an error the alert is
                // shown and null is returned.
                reg = new Regex(SetParam(paramName, param, nr));
            }

            catch (System.Exception ex)
            {
                Alert("Ошибка при написании  " + paramName + "\n" + ex.Message);
            }
            return reg;
        }

        //Функция читает из ini файла целое число.
        //paramName - Параметр который устанавливаем
        //param - массив значений параметров
        //nr - номер параметра, который присвоим
        public static int SetIntParam(string paramName, string[] param, int nr)
        {
            int i = 0;
            try
            {
                // Reads an Int16, so values outside -32768..32767 or non-numbers give 0 after an
                // alert.
                i = Convert.ToInt16(SetParam(paramName, param, nr));
            }

            catch (System.Exception ex)
            {
                Alert("Ошибка при написании  " + paramName + "\n" + ex.Message);
            }
            return i;
        }


        //проверка на 1 или 0
        public static bool to_bool(object i)
        {
            if (i == null) return false;
            // Digit strings ending in 1-9 are true, so "1" and "21" are true but "10" is false.
            // isReg ignores case, so "TRUE" is true as well.
            if (isReg(@"^\d*[1-9]$", i.ToString()))
            {
                return true;
            }
            else
            {
                if (isReg("^true$", i.ToString()))
                {
                    return true;
                }
                else
                    return false;
            }
        }

        //функция преобразования из 1251 в 866 кодировку
        private string convEncoding1251_866(string In)
        {
            string x = In;

            Encoding Windows1251 = Encoding.GetEncoding(1251);
            Encoding Dos866 = Encoding.GetEncoding(866);

            // Characters without a 1251 byte are lost here, before the conversion.
            byte[] windowsArr = Windows1251.GetBytes(x);
            byte[] dos866Arr = Encoding.Convert(Windows1251, Dos866, windowsArr);

            return Dos866.GetString(dos866Arr);
        }

        //функция преобразования из 866 в 1251 кодировку
        private string convEncoding866_1251(string In)
        {
            string x = In;

            Encoding Windows1251 = Encoding.GetEncoding(1251);
            Encoding Dos866 = Encoding.GetEncoding(866);

            byte[] dos866Arr = Dos866.GetBytes(x);
            byte[] windowsArr = Encoding.Convert(Dos866, Windows1251, dos866Arr);

            return Windows1251.GetString(windowsArr);
        }

        public static string GetTableNameFromQuery(string Query)
        {
            // Takes the word after the first "from", matched ignoring case. That word must be
            // followed by whitespace, so a name at the very end of the query gives "".
            string[] s = Reg("from *\\s+(\\w+)\\s", Query);
            if (s != null) return s[1];
            else return "";
        }

        public static string GetBitString(int test_int)
        {
            // Only the low 16 bits are shown, highest bit first. Example: 5 gives
            // "0000000000000101".
            char[] c = new char[16];
            int ci = 15;
            for (int i = 0; i < 16; i++)
            {
                if ((test_int & (1 << i)) != 0)
                {
                    c[ci] = '1';
                }
                else
                {
                    c[ci] = '0';
                }
                ci--;
            }

            return new string(c);
        }

        public static bool GetBit(int test_int, int bit)
        {
            // bit counts from 0 at the lowest bit. In C#, the shift uses only the low 5 bits of
            // bit, so 32 acts as 0.
            if ((test_int & (1 << bit)) != 0)
            {
                return true;
            }
            else 
            {
                return false;
            }
        }

    }
}

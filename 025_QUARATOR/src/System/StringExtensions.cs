using System;
using System.Data;
using System.Text;
using System.Xml;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace System
{
   using QUARATOR.Collection.Builder;
   using QUARATOR.Common;
   using QUARATOR.Core.Internal.Service;
   /// <summary>
   /// расширения функционала типа String
   /// </summary>
   public static class StringExtensions
   {
      /// <summary>
      /// Built lazily in RemoveSqlComment under a lock on the type; this field is assigned last and
      /// serves as the ready flag for all three.
      /// </summary>
      private static Regex m_RemoveSingleLineComment;
      private static Regex m_RemoveMultyLineComment;
      private static Regex m_Normalase;


      /// <summary>
      ///  Хеширует входную строку и возвращает хеш-код.
      /// </summary>
      /// <param name="input"></param>
      /// <returns></returns>
      public static string MD5(string input)
      {
         StringBuilder sb = null;
         using (MD5 md5Hash = MD5CryptoServiceProvider.Create())
         {
            // Convert the input string to a byte array and compute the hash.
            byte[] data = Encoding.ASCII.GetBytes(input);
            // Input is encoded as ASCII, so characters outside it hash as '?'. The result is 32
            // uppercase hex digits, two per hash byte.
            byte[] hash = md5Hash.ComputeHash(data);

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            sb = new StringBuilder(hash.Length * 2);

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.

            for (int i = 0; i < hash.Length; i++)
            {
               sb.Append(hash[i].ToString("X2"));
            }
         }
         // Return the hexadecimal string.
         return sb.ToString();
      }

      /// <summary>
      /// Преобразовываем строку в число, кастомно устанавливая сепаратор в зависимости от конфигурации
      /// </summary>
      /// <param name="s"></param>
      /// <returns></returns>
      public static decimal? OracleToNumber(this string s)
      {
         decimal? res = null;
         if (!string.IsNullOrEmpty(s))
         {
            NumberFormatInfo fi = new NumberFormatInfo();
            fi.NumberDecimalSeparator = REnvironment.Current.OracleDecimalSeparator;

            // Null or empty input gives null; other text that does not parse throws. With
            // separator ',', '12,5' gives 12.5.
            res = decimal.Parse(s, fi);

         }
         return res;
      }

      /// <summary>
      /// Заменить в строке символ на определённой позиции на указанный символ
      /// </summary>
      /// <param name="s">исходная строка</param>
      /// <param name="position">позиция символа в строке</param>
      /// <param name="sym">символ на который следует заменить, берётся первый переданный символ, если строка то только первый символ</param>
      /// <returns></returns>
      public static string ByteSet(this string s, int position, string sym)
      {
         // Position is 1-based; zero or a negative value leaves the string unchanged.
         if (position <= 0)
         {
            return s;
         }
         // Only the first character of sym is used; an empty sym removes the character at the
         // position instead.
         if (sym != string.Empty)
         {
            sym = sym.Substring(0, 1);
         }

         string res;
         int len = s.Length;
         if (len >= position)
         {
            // 'abcde'.ByteSet(2, 'XY') keeps 'a', inserts 'X' and keeps 'cde', giving 'aXcde'.
            res = s.Substring(0, position - 1) + sym + s.Substring(position, len - position);
         }
         else
         {
            // Past the end, the string is padded with spaces to position - 1 and sym is appended:
            // 'ab'.ByteSet(5, 'X') gives 'ab  X'.
            res = s.PadRight(position - 1, ' ') + sym;
         }
         return res;
      }

      /// <summary>
      /// получить символ на определённой позиции из строки 
      /// </summary>
      /// <param name="s">исходная строка</param>
      /// <param name="position">позиция символа в строке</param>
      /// <param name="defsym">символ возвращаемый в случае неполучения значения возвращаемого по-умолчанию - обычный пробел ' '</param>
      /// <returns></returns>
      public static string ByteGet(this string s, int position, string defsym)
      {
         // Each failure case (empty source, position below 1, position past the end) is first
         // mapped to a blank, and any blank is then swapped for defsym.
         string res;
         if (string.IsNullOrEmpty(s))
         {
            res = " ";
         }
         else if (position <= 0)
         {
            res = " ";
         }
         else
         {
            if (s.Length >= position)
            {
               res = s.Substring(position - 1, 1);
            }
            else
            {
               res = string.Empty;
            }

            if (res == string.Empty)
               res = " ";
         }
         // A real space at the position is also replaced by defsym: 'a b'.ByteGet(2, '#') gives
         // '#'.
         if (res == " ")
            res = defsym;

         return res;
      }

      /// <summary>
      /// получить символ на определённой позиции из строки 
      /// </summary>
      /// <param name="s">исходная строка</param>
      /// <param name="pos">позиция символа в строке</param>
      /// <returns></returns>
      public static string ByteGet(this string s, int pos)
      {
         // With an empty default, blanks and out-of-range positions come back as an empty string.
         return StringExtensions.ByteGet(s, pos, string.Empty);
      }
      /// <summary>
      /// Транслитерация кириллической строки
      /// </summary>
      /// <param name="s"></param>
      /// <returns></returns>
      public static string Transliterate(this string s)
      {
         string result = s;

         // Null, empty or whitespace-only input is returned as is; otherwise the adapter must run
         // Execute before Result is read.
         if ( !string.IsNullOrWhiteSpace(s) )
         {
            var service = new RTransliterationServiceAdapter(s);
            service.Execute();

            result = service.Result;
         }
         return result;
      }

      /// <summary>
      /// Преобразует строку в допустимое (из условий Oracle) имя тэга
      /// </summary>
      /// <param name="s"></param>
      /// <returns></returns>
      public static string MakeXMLTag(this string s)
      {
         // Numeric names are not accepted as tags, so they get a letter prefix and the result is
         // XML-encoded.
         return MakeCorrectIdentifier(s, false);
      }


      /// <summary>
      /// Сделать корректный идентификатор из строки
      /// </summary>
      /// <param name="s"></param>
      /// <param name="numberTagsIsValid">Является ли корректным числовой идентификатор?</param>
      /// <returns></returns>
      public static string MakeCorrectIdentifier(this string s, bool numberTagsIsValid)
      {
         // Должен приводить к неким общим правилам преобразования имён и идентификаторов.

         // Изначально существовал алгоритм преобразования идентификатора для oracle-формата
         // (т.е. лимитированный 30 символами и начиная с буквы) из C-подобного формата (без
         // ограничения на длину и начиная с символа подчёркивания).
         string res = string.Empty;

         // Holds the parsed value when the whole string is an integer. The prefix is built from
         // this value, so '007' becomes 'A7'.
         int i;

         //Если имя начинается с цифры, т.е. по сути является числом
         if (Int32.TryParse(s, out i))
         {
            if (numberTagsIsValid)
            {
               // Valid numbers are kept unchanged and also skip the later XML encoding.
               res = s;
            }
            else
            {
               //добавляем перед цифрой А, т.к. получить сведения по идентификатору(тегу), начинающемуся с числа невозможно
               res = "A" + i;
            }
         }
         else
         {
            //Убираем пробелы из идентификаторов
            // трансляцию на транслит делаем в вызывающих компонентах!!
            res = s.Replace(" ", string.Empty);
            // Spaces, apostrophes, commas and parentheses are dropped and '@' becomes '_', so 'Sum
            // (USD)' becomes 'SumUSD'.
            res = res.Replace("'", string.Empty);
            res = res.Replace(",", string.Empty);
            res = res.Replace("(", string.Empty);
            res = res.Replace(")", string.Empty);

            res = res.Replace("@", "_");
         }
         // Oracle не может использовать как идентификатор тэга начинающегося с цифры
         if ( res.Length > 0 && !numberTagsIsValid && char.IsDigit(res, 0) )
         {
            // Non-numeric names that still start with a digit also get 'A', so '1st' becomes
            // 'A1st'.
            res = "A" + res;
         }

         // не числовые теги идентификатор приводим к одному формату

         if ( !numberTagsIsValid )
            res = XmlConvert.EncodeName(res);

         // When numbers are not valid, XmlConvert.EncodeName has already escaped any character
         // left that an XML name does not allow, as _xHHHH_.
         return res;
      }


      // useful for case-insensitive string comparison
      public static bool Contains(this string s, string value, StringComparison comparisonType)
      {
         // An empty value is found at index 0, so it counts as contained.
         return s.IndexOf(value, comparisonType) >= 0;
      }

      // useful for case-insensitive string comparison
      public static int IndexOf(this StringBuilder s, string value, StringComparison comparisonType)
      {
         // The builder's whole content is copied into a string on every call.
         return s.ToString().IndexOf(value, comparisonType);
      }

      public static string NormalazeLineBreak(string input)
      {

         if ( string.IsNullOrEmpty(input) )
            return input;

         // CRLF, a lone CR and a lone LF all become this three-character marker first, and only
         // then does the marker become Environment.NewLine. Without the marker, the newlines
         // written in one step would be matched again by the next replacement. Text that already
         // contains the marker sequence also turns into a line break.
         string tempSeparator = string.Format("{0}{1}{2}", (char)0x00FAl, (char)0x00FBl, (char)0x00FCl);

         input = input.Replace("\r\n", tempSeparator).Replace("\r", tempSeparator).Replace("\n", tempSeparator);

         input = input.Replace(tempSeparator, Environment.NewLine);

         return input;

      }

      public static string RemoveEmptyLineBreak(this string input)
      {
         if ( string.IsNullOrEmpty(input) )
            return input;

         // Splits only on Environment.NewLine and drops the empty pieces; lines holding only
         // spaces stay. Each kept line gets a NewLine, so with CRLF 'a\r\n\r\nb' becomes
         // 'a\r\nb\r\n'.
         string[] strs = input.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

         StringBuilder sb = new StringBuilder();
         foreach ( string str in strs )
         {
            if ( !string.IsNullOrEmpty(str) )
               sb.AppendLine(str);
         }

         return sb.ToString();
      }

      public static string RemoveSqlComment(this string sql)
      {
         if ( m_RemoveSingleLineComment == null )
         {
            lock ( typeof(StringExtensions) )
            {
               if ( m_RemoveSingleLineComment == null ) 
               {
                  m_RemoveMultyLineComment = new Regex(@"\/\*[^\+].*?\*\/", RegexOptions.Multiline | RegexOptions.Singleline);
                  m_Normalase = new Regex(@"\r\n|\r");
                  m_RemoveSingleLineComment = new Regex(@"--(.*)(\n|$)");
               }
            }
         }

         // Order matters. Block comments become a space first, then CRLF and CR become LF, and
         // last '--' up to and including the line end becomes LF.
         return m_RemoveSingleLineComment.Replace(m_Normalase.Replace(m_RemoveMultyLineComment.Replace(sql, " "), "\n"), "\n");
      }
      /// <summary>
      /// Поиск нового места не находящегося в комментарии(по старому) 
      /// </summary>
      /// <param name="input"></param>
      /// <param name="find"></param>
      /// <returns></returns>
      public static int FindNotCommented(string input, string find)
      {
         CydaLixQuery.CommType isCommented = CydaLixQuery.CommType.none;
         int inputLength = input.Length;
         int findLength = find.Length;
         // A position is tested only if its character equals the first character of find in lower
         // or upper case. find is then applied as a case-insensitive regex to a candidate of
         // exactly find's length.
         char findFirst = find.ToLower()[0];
         char findSecond = find.ToUpper()[0];
         for ( int i = 0; i < inputLength; i++ )
         {
            char item = input[i];
            findNotCommentedInner(input, item, ref isCommented, ref i);

            if ( isCommented == CydaLixQuery.CommType.none )
            {
               if ( inputLength - i >= findLength )
               {
                  if ( item == findFirst || item == findSecond )
                  {
                     string candidate = input.Substring(i, findLength);
                     if ( Regex.IsMatch(candidate, find, RegexOptions.IgnoreCase) )
                     {
                        return i;
                     }
                  }
               }
            }
         }
         // -1 means that every match lies in a literal or comment, or that there is no match.
         return -1;
      }
      /// <summary>
      /// Поиск нового места не находящегося в комментарии(по старому ) с помощью Регулярного выражения
      /// </summary>
      /// <param name="input"></param>
      /// <param name="find"></param>
      /// <returns></returns>
      public static int FindNotCommentedInLine(string input, Regex find)
      {
         CydaLixQuery.CommType isCommented = CydaLixQuery.CommType.none;
         for ( int i = 0; i < input.Length; i++ )
         {
            char item = input[i];
            findNotCommentedInner(input, item, ref isCommented, ref i);

            // Only line starts are tested, that is, a free position right after LF.
            if ( isCommented == CydaLixQuery.CommType.none && i > 0 )
            {
               if ( input[i - 1] == '\n' )
               {
                  int indexOfN = input.IndexOf('\n', i);
                  if ( indexOfN < 0 )
                     indexOfN = input.Length;
                  int len = indexOfN - i;
                  // The rest of the line up to the next LF, or up to the end, is matched:
                  // 'a\nselect x' with ^select returns 2.
                  string firstLineIgnoredComment = input.Substring(i, len);
                  if ( find.IsMatch(firstLineIgnoredComment) )
                  {
                     return i;
                  }
               }
            }
         }
         return -1;
      }
      /// <summary>
      /// Определить находится ли позиция в комментарии
      /// </summary>
      /// <param name="input"></param>
      /// <param name="findPlace"></param>
      /// <returns></returns>
      public static bool IfPlaceCommented(string input, int findPlace)
      {
         CydaLixQuery.CommType isCommented = CydaLixQuery.CommType.none;
         for ( int i = 0; i < input.Length; i++ )
         {
            char item = input[i];
            // place is saved before the helper can advance i. The state after processing that
            // character decides, so an opening quote and the first '-' of '--' read as commented.
            int place = i;
            findNotCommentedInner(input, item, ref isCommented, ref i);
            if ( findPlace == place )
            {
               if ( isCommented == CydaLixQuery.CommType.none )
               {
                  return false;
               }
               else
               {
                  return true;
               }
            }
         }
         // Reached, for example, when findPlace is past the end of the text.
         return false;
      }

      /// <summary>
      /// Advances the scan state by one character. Quotes toggle only between none and ecr, so
      /// quotes inside comments are ignored. Comment openers count only in none, so markers inside
      /// literals are ignored.
      /// </summary>
      private static void findNotCommentedInner(string input, char ch, ref CydaLixQuery.CommType comTyp, ref int place)
      {
         if ( ch == '\'' && comTyp == CydaLixQuery.CommType.ecr )
         {
            comTyp = CydaLixQuery.CommType.none;
         }
         else if ( ch == '\'' && comTyp == CydaLixQuery.CommType.none )
         {
            comTyp = CydaLixQuery.CommType.ecr;
         }
         //--
         if ( ch == '-' && comTyp == CydaLixQuery.CommType.none && input.Length > place + 1 && input[place + 1] == '-' )
         {
            comTyp = CydaLixQuery.CommType.simlpleComment;
            // Skips the second '-' so that it is not read as a new marker.
            place++;
            return;
         }

         if ( ch == '\r' || ch == '\n' )
         {
            if ( comTyp == CydaLixQuery.CommType.simlpleComment )
            {
               comTyp = CydaLixQuery.CommType.none;
            }
         }

         //--
         if ( ch == '/' && comTyp == CydaLixQuery.CommType.none && input.Length > place + 1 && input[place + 1] == '*' )
         {
            comTyp = CydaLixQuery.CommType.multyLineComment;
            place++;
            return;
         }
         if ( ch == '*' && comTyp == CydaLixQuery.CommType.multyLineComment && input.Length > place + 1 && input[place + 1] == '/' )
         {
            comTyp = CydaLixQuery.CommType.none;
            // Moves place onto the character after '/', closing the comment.
            place++;
            place++;
         }
      }

      /// <summary>
      /// Scans backwards for the nearest '(' that prevText does not close; j counts the ')' still
      /// waiting for their '(', and a commented '(' is skipped. For 'f(a, g(b) ' the ')' at 8 pairs
      /// with the '(' at 6, so 1 is returned. -1 means no open bracket remains.
      /// </summary>
      public static int FindBrackedUp(string prevText)
      {
         int j = 0;
         bool find = false;
         int i = prevText.Length - 1;
         for ( ; i >= 0; i-- )
         {
            char item = prevText[i];
            if ( item == '(' )
            {
               if ( IfPlaceCommented(prevText, i) )
               {
                  continue;
               }

               if ( j == 0 )
               {
                  find = true;
                  break;
               }
               else
               {
                  j--;
               }
            }
            if ( item == ')' )
            {
               j++;
            }
         }
         if ( find )
         {
            return i;
         }
         return -1;

      }

      /// <summary>
      /// Finds the first ')' that closes a bracket opened before nextText. 'a(b)c) d' pairs the '('
      /// at 1 with the ')' at 3 and returns 5.
      /// </summary>
      public static int FindBrackedDown(string nextText)
      {
         int j = 0;
         for ( int i = 0; i < nextText.Length; i++ )
         {
            if ( FindBrackedInner(nextText, i, ')', '(', ref j) )
               return i;
         }
         return -1;

      }

      /// <summary>
      /// Handles one position. A commented myChar is ignored; an uncommented one is the answer when
      /// the counter is 0 and otherwise uses up one pending oppositChar. An uncommented oppositChar
      /// adds one to the counter. Each check rescans the text from its start through
      /// IfPlaceCommented.
      /// </summary>
      private static bool FindBrackedInner(string nextText, int i, char myChar, char oppositChar, ref int oppositCharCounter)
      {
         char item = nextText[i];
         if ( item == myChar )
         {
            if ( IfPlaceCommented(nextText, i) )
            {
               return false;
            }
            if ( oppositCharCounter == 0 )
            {
               return true;
            }
            else
            {
               oppositCharCounter = oppositCharCounter - 1;
            }
         }

         if ( item == oppositChar && !IfPlaceCommented(nextText, i) )
         {
            oppositCharCounter = oppositCharCounter + 1;
         }

         return false;
      }
      /// <summary>
      /// Заменить указанный текст на другой игнорируя тексты в комментариях
      /// </summary>
      /// <param name="input"></param>
      /// <param name="find"></param>
      /// <param name="replace"></param>
      /// <returns></returns>
      public static string ReplaceNotCommented(this string input, string find, string replace)
      {
         // Built on each call; tests whether a character can belong to an identifier.
         Regex rIsSymbolInIdentifire = new Regex(@"\w"); // Входит ли указанный символ в идентификатор

         StringBuilder sb = new StringBuilder(input.Length);
         // Matching is case-insensitive: find is lower-cased, and the check on the first character
         // accepts both cases.
         find = find.ToLower();
         char findFirst = find[0];
         char findSecond = find.ToUpper()[0];
         int inputLength = input.Length;
         int findLength = find.Length;
         CydaLixQuery.CommType isCommented = CydaLixQuery.CommType.none;
         for ( int i = 0; i < inputLength; i++ )
         {
            char item = input[i];
            //Проверяем состояние комментирования и запоминаем его
            if ( item == '\'' && isCommented == CydaLixQuery.CommType.ecr )
            {
               isCommented = CydaLixQuery.CommType.none;
            }
            else if ( item == '\'' && isCommented == CydaLixQuery.CommType.none )
            {
               isCommented = CydaLixQuery.CommType.ecr;
            }
            //--
            if ( item == '-' && isCommented == CydaLixQuery.CommType.none && inputLength > i + 1 && input[i + 1] == '-' )
            {
               // The '-' characters are still copied; inside comments and literals only the
               // replacement is suppressed, and the text is copied as it is.
               isCommented = CydaLixQuery.CommType.simlpleComment;
            }
            else if ( item == '\r' || item == '\n' )
            {
               if ( isCommented == CydaLixQuery.CommType.simlpleComment )
               {
                  isCommented = CydaLixQuery.CommType.none;
               }
            }
            //--
            else if ( item == '/' && isCommented == CydaLixQuery.CommType.none && inputLength > i + 1 && input[i + 1] == '*' )
            {
               isCommented = CydaLixQuery.CommType.multyLineComment;
               sb.Append("/*");
               i++;
               continue;
            }


            if ( item == '*' && isCommented == CydaLixQuery.CommType.multyLineComment && inputLength > i + 1 && input[i + 1] == '/' )
            {
               isCommented = CydaLixQuery.CommType.none;
               if ( input.Length > i + 2 && input[i + 2] == '\'' )
               {
                  sb.Append("*/ ");
                  i++;
                  continue;
               }
            }


            if ( item == '/' && isCommented == CydaLixQuery.CommType.multyLineComment && inputLength > i + 2 && input[i + 2] == '\'' )
            {
               sb.Append(@"\");
               i++;
               continue;
            }


            if ( isCommented == CydaLixQuery.CommType.none && inputLength - i >= findLength && (item == findFirst || item == findSecond) )
            {
               string parFetchField = input.Substring(i, findLength).ToLower();
               if ( parFetchField == find )
               {
                  bool isLetterOrNumber = true;
                  if ( inputLength - i > findLength )
                  {
                     char tmp = input[i + findLength];
                     if ( rIsSymbolInIdentifire.IsMatch(tmp.ToString()) )
                     {
                        isLetterOrNumber = false;
                     }
                  }
                  // The whole-word rule needs a next character that is not a word character; the
                  // previous character is checked only when find itself starts with a word
                  // character. Replacing ':p' with '?' in 'x = :p1 or y = :p' leaves ':p1' and
                  // gives 'x = :p1 or y = ?'.
                  if ( i > 0 && rIsSymbolInIdentifire.IsMatch(findFirst.ToString()) && rIsSymbolInIdentifire.IsMatch(input[i - 1].ToString()) )
                  {
                     isLetterOrNumber = false;
                  }
                  if ( isLetterOrNumber )
                  {
                     sb.Append(replace);
                     // Together with the loop increment, this moves past the whole match.
                     i += findLength - 1;
                     continue;
                  }
               }
            }

            sb.Append(item);
         }

         return sb.ToString();
      }
      /// <summary>
      /// Убирает их текста коментарии и нормализует переносы строк
      /// </summary>
      /// <param name="input"></param>
      /// <returns></returns>
      public static string RemoveCommentAndNormalaze(string input)
      {
         int inputLength = input.Length;
         CydaLixQuery.CommType isCommented = CydaLixQuery.CommType.none;
         StringBuilder sb = new StringBuilder(inputLength);
         for ( int i = 0; i < inputLength; i++ )
         {
            char item = input[i];
            //Проверяем состояние комментирования и запоминаем его
            if ( item == '\'' && isCommented == CydaLixQuery.CommType.ecr )
            {
               isCommented = CydaLixQuery.CommType.none;
            }
            else if ( item == '\'' && isCommented == CydaLixQuery.CommType.none )
            {
               isCommented = CydaLixQuery.CommType.ecr;
            }
            //--
            if ( item == '-' && isCommented == CydaLixQuery.CommType.none && inputLength > i + 1 && input[i + 1] == '-' )
            {
               isCommented = CydaLixQuery.CommType.simlpleComment;
            }
            // This check is not chained with else, so the newline that ends a '--' comment resets
            // the state before the copy test and is kept.
            if ( item == '\r' || item == '\n' )
            {
               if ( isCommented == CydaLixQuery.CommType.simlpleComment )
               {
                  isCommented = CydaLixQuery.CommType.none;
               }
            }
            //--
            if ( item == '/' && isCommented == CydaLixQuery.CommType.none && inputLength > i + 1 && input[i + 1] == '*' )
            {
               if ( inputLength > i + 2 && input[i + 2] == '+' )
               {
                  // A hint keeps the state Hint, which is copied like normal text.
                  isCommented = CydaLixQuery.CommType.Hint;
               }
               else
               {
                  isCommented = CydaLixQuery.CommType.multyLineComment;
               }
            }


            if ( item == '*' && (isCommented == CydaLixQuery.CommType.multyLineComment || isCommented == CydaLixQuery.CommType.Hint) && inputLength > i + 1 && input[i + 1] == '/' )
            {
               if ( isCommented == CydaLixQuery.CommType.Hint )
                  sb.Append("*/");
               isCommented = CydaLixQuery.CommType.none;
               i++;
               continue;
            }

            // 'a -- x\r\nb' becomes 'a \nb'.
            if ( item == '\r' && inputLength > i + 1 && input[i + 1] == '\n' )
            {
               i++;
               sb.Append('\n');
               continue;
            }

            if ( isCommented != CydaLixQuery.CommType.multyLineComment && isCommented != CydaLixQuery.CommType.simlpleComment )
            {
               sb.Append(item);
            }
         }
         return sb.ToString();
      }

      public static bool IsDifferentKeyboardLayouts(this string s)
      {
         // True only when both ranges occur. The ranges go by code point: [A-z] also takes the six
         // ASCII signs between 'Z' and 'a', and [А-я] leaves out Ё and ё.
         Regex rEng = new Regex("[A-z]");
         Regex rRus = new Regex("[А-я]");
         return rEng.IsMatch(s) && rRus.IsMatch(s);

      }

      /// <summary>
      /// Joins the string and the value with one space between them; an empty value leaves the
      /// string as it is.
      /// </summary>
      public static string ConcatSpace(this string s, string value)
      {
         if (String.IsNullOrEmpty(value))
            return s;
         if (String.IsNullOrEmpty(s))
            return value;
         // Only spaces are trimmed at the join: 'ab  '.ConcatSpace('  cd') gives 'ab cd'.
         return s.TrimEnd(' ') + " " + value.TrimStart(' ');
      }


   }
}

using System;

namespace System.IO
{
   /// <summary>
   /// Методы расширения для StringReader.
   /// </summary>
   public static class StringReaderExtensions
   {
      /// <summary>
      /// Читает указанное кол-во символов в строку.
      /// </summary>
      /// <param name="reader">Ридер, для которого выполняется чтение.</param>
      /// <param name="length">Кол-во символов, которое следует прочитать.</param>
      /// <returns>Строку из прочитанных символов.</returns>
      public static string Read(this StringReader reader, int length)
      {
         if (length < 0)
            throw new ArgumentException("length");

         System.Text.StringBuilder sb = new System.Text.StringBuilder(length);

         for (int i = 0; i < length; i++)
         {
            int chVal = reader.Read();
            if (chVal == -1)//конец строки
               break;

            char ch = Convert.ToChar(chVal);
            sb.Append(ch);
         }
         return sb.ToString();
      }
   }
}

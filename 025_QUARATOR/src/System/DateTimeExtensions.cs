using System;

namespace System
{
   /// <summary>
   /// расширения функционала типа DateTime
   /// </summary>
   public static class DateTimeExtensions
   {
      /// <summary>
      /// Обрезать время по дням
      /// </summary>
      /// <param name="sourceDate"></param>
      /// <returns></returns>
      public static DateTime Trunc(this DateTime sourceDate)
      {
         return new DateTime(sourceDate.Year, sourceDate.Month, sourceDate.Day);
      }
   }
}

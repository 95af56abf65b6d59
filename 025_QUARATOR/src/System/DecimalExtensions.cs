/*
 * Formats a decimal for Oracle text with REnvironment's configured decimal separator and no group
 * separator: 1234.5 with ',' gives '1234,5'.
 */
using System;
using System.Globalization;

namespace System
{
   using QUARATOR.Common;
   /// <summary>
   /// расширения функционала типа Decimal
   /// </summary>
   public static class DecimalExtensions
   {
      public static string OracleToChar(this decimal value)
      {
         return value.ToString(new NumberFormatInfo { NumberDecimalSeparator = REnvironment.Current.OracleDecimalSeparator, NumberGroupSeparator = string.Empty });
      }
   }
}

/*
 * Renders a StackTrace as text with Russian labels. It calls MethodBase's non-public
 * FormatNameAndSig through reflection to print each method's name and signature.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Reflection;

namespace System.Diagnostics
{
   /// <summary>
   /// Методы для работы с StackTrace
   /// </summary>
   public static class StackTraceExtensions
   {
      /// <summary>
      /// формирование StackTrace на языке платформы
      /// </summary>
      /// <param name="stackTrace"></param>
      /// <returns></returns>
      public static string GetStackTrace(this StackTrace stackTrace)
      {

         StringBuilder res = new StringBuilder(1000);
         //м.б. стоит закэшировать
         Type StackTraceType = typeof(MethodBase);
         MethodInfo Method_FormatNameAndSig =
             StackTraceType.GetMethod(
             "FormatNameAndSig",
                 BindingFlags.Instance | BindingFlags.NonPublic,
                 null,
                 Type.EmptyTypes,
                 null);
         // If that method cannot be found, the result is an empty string rather than a partial
         // trace.
         if ( Method_FormatNameAndSig != null )
         {
            res.AppendLine("Stack Trace:");
            StackTrace st = stackTrace;
            // Frames run from the highest index down to 0, so the outermost caller is printed
            // first and the most recent call last.
            for ( int i = st.FrameCount - 1; i >= 0; i-- )
            {
               StackFrame sf = st.GetFrame(i);
               MethodBase mb = sf.GetMethod();
               res.Append(string.Format("   в {0}.{1}",
                   mb.DeclaringType,
                   Method_FormatNameAndSig.Invoke(mb, null)));
               int line = sf.GetFileLineNumber();
               // File and line are appended only when a line number is known, which usually needs
               // debug symbols.
               if ( line > 0 )
               {
                  string file = sf.GetFileName();
                  res.Append(string.Format(" в {0}:строка {1}", file ?? string.Empty, line));
               }
               res.AppendLine(string.Empty);
            }
         }

         return res.ToString();
      }
   }
}

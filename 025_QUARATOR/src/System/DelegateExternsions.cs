using System;


namespace System
{
   /// <summary>
   /// Расширения для работы со множеством в рамках Delegate.
   /// </summary>
   internal static class DelegateExternsions
   {
      /// <summary>
      /// Данный метод выполняет проверку списка вызова на наличие делегата.
      /// </summary>
      /// <param name="sourceDelegate">Источник списоа вызова(sourceDel.GetInvocationList()</param>
      /// <param name="del">Делегат, который будет искаться в списке вызова.</param>
      /// <returns>Возвращает true, если делегат содержится в списке вызова и false в противном случае.</returns>
      internal static bool Contains(this Delegate sourceDelegate, Delegate del)
      {
         // Matches on method and target rather than on delegate equality. Throws
         // ArgumentNullException on a null del.
         bool res = false;

         if ( del == null )
            throw new ArgumentNullException("del");

         Delegate[] invocationList = sourceDelegate.GetInvocationList();
         foreach ( Delegate invocationDel in invocationList )
         {
            if ( invocationDel.Method == del.Method && invocationDel.Target == del.Target )
            {
               res = true;
               break;
            }
         }

         return res;
      }

   }
}

using System;
using System.Data;
using System.Reflection;

namespace System.Data
{
   /// <summary>
   /// Методы и переменные расширения для DataTable
   /// </summary>
   internal static class DataTableExtension
   {
      static PropertyInfo m_Capacity = null;
      static FieldInfo m_fiRecordManager = null;
      /// <summary>
      /// Shrinks the internal record capacity to the row count when the rows fill less than 70% of
      /// it. For example, 60 rows with capacity 100 sets the capacity to 60.
      /// </summary>
      public static void TrimCapacityOnRows(this DataTable tbl)
      {
         //uses reflection to reset capacity - required for ODP.NET
         Type dataTableTyp;
         // Both reflected members are cached in static fields and looked up by private names. A
         // missing member makes the next call throw NullReferenceException.
         if (m_fiRecordManager == null)
         {
            dataTableTyp = tbl.GetType();
            m_fiRecordManager = dataTableTyp.GetField("recordManager", BindingFlags.NonPublic | BindingFlags.Instance);
         }
         object recordManager = m_fiRecordManager.GetValue(tbl);

         PropertyInfo pi = m_Capacity;
         if (pi == null)
         {
            Type recordManagerTyp = recordManager.GetType();
            pi = recordManagerTyp.GetProperty("RecordCapacity", BindingFlags.NonPublic | BindingFlags.Instance);
            m_Capacity = pi;
         }

         int recordCapacity = (int)pi.GetValue(recordManager, null);
         if (recordCapacity > 0 && Convert.ToDouble(tbl.Rows.Count) / recordCapacity < 0.7)
         {
            //set TableCapcity based on number of rows only if number of rows is less than 70% of capacity
            pi.SetValue(recordManager, tbl.Rows.Count, null);
         }
      }
   }
}

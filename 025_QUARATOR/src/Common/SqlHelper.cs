/*
 * Wraps database access for callers that only have SQL text and named values. Read methods build a
 * command through MadeCommand, which upper-cases every parameter name, take a provider from
 * REnvironment.Current.SaveProviderPool or use one passed in, and read through IDataReader. Write
 * methods copy the values into an RSavedParamCollection and call the provider's ExecuteDml.
 * Overloads without a provider own theirs: they dispose it, and the write ones wrap the call in a
 * transaction. GetQueryReader instead fills the parameters of a query adapter and returns its
 * reader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using QUARATOR.Castle;
using QUARATOR.Collection.Builder;
using QUARATOR.Collection.Builder.Service;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Common
{
	/// <summary>
	/// Хелпер, предлагающий упрощённую работу с базой 
	/// </summary>
	public static class SqlHelper
	{
      public static List<Dictionary<string, object>> ExecuteSelect(string select, params NamedValue[] par)
      {
         // Each row becomes a dictionary keyed by column name; a query with no rows yields an
         // empty list, not null.
         List<Dictionary<string, object>> res = new List<Dictionary<string, object>>();

         DataTable etalonTable = null;

         RBaseCommand cmd = SqlHelper.MadeCommand(select, par);
         using (IRSaveProvider prov = REnvironment.Current.SaveProviderPool.GetProvider())
         using (IDataReader dr = prov
             .ExecuteReader(cmd.SQL, (IDynamicPropertyCollection)cmd.Parameters))
         {
            while (dr.Read())
            {
               // The column list is taken once, on the first row, from a DataTable member of the
               // reader named EtalonDataTable, looked up by reflection over public and non-public
               // instance members; later rows reuse it.
               if (etalonTable == null)
                  etalonTable = ObjectHelper.GetObjectSubItem(dr, "EtalonDataTable", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance) as DataTable;

               Dictionary<string, object> row = new Dictionary<string, object>();
               foreach (DataColumn dtc in etalonTable.Columns)
               {
                  // Each value is read from the reader by column name, so a row holds exactly the
                  // columns of that table, in the table's column order.
                  row.Add(dtc.ColumnName, dr[dtc.ColumnName]);
               }

               res.Add(row);
            }

         }

         return res;
      }

      public static object ExecuteSelectSimple(string select, params NamedValue[] par)
      {
         RBaseCommand cmd = SqlHelper.MadeCommand(select, par);
         using (IRSaveProvider prov = REnvironment.Current.SaveProviderPool.GetProvider())
         {
            using (IDataReader dr = prov.ExecuteReader(cmd.SQL, (IDynamicPropertyCollection)cmd.Parameters))
            {
               // Only the first column of the first row is returned; an empty result gives null.
               if (dr.Read())
                  return dr[0];
            }
         }
         return null;
      }

      /// <summary>
      /// Uses the caller's provider without disposing it or opening a transaction, so the call can
      /// join work already running on it.
      /// </summary>
      public static object ExecuteSelectSimple(string select, IRSaveProvider provider, params NamedValue[] par)
      {
         RBaseCommand cmd = SqlHelper.MadeCommand(select, par);
         using (IDataReader dr = provider.ExecuteReader(cmd.SQL, (IDynamicPropertyCollection)cmd.Parameters))
         {
            if (dr.Read())
               return dr[0];
         }

         return null;
      }

      public static long ExecuteSelectSimpleLong(string select, params NamedValue[] par)
      {
         // Convert.ToInt64 turns the null of an empty result into 0, so no rows and a stored 0
         // look the same.
         return Convert.ToInt64(SqlHelper.ExecuteSelectSimple(select, par));
      }

      /// <summary>
      /// Runs the statement in its own transaction on a pooled provider. If execution throws,
      /// the transaction is rolled back.
      /// </summary>
      public static void ExecuteDml(string select, params NamedValue[] par)
      {
         using (IRSaveProvider prov = REnvironment.Current.SaveProviderPool.GetProvider())
         {
            // No script state is passed. Commit runs only after the statement returns; any
            // exception rolls back and is rethrown unchanged.
            prov.BeginTransaction((IScriptState)null);
            try
            {
               SqlHelper.ExecuteDml(select, prov, par);
               prov.Commit();
            }
            catch
            {
               prov.Rollback();
               throw;
            }
         }
      }

      /// <summary>
      /// Transactions are left to the caller. Names are upper-cased as in MadeCommand, so a value
      /// named 'id' binds as 'ID'.
      /// </summary>
      public static void ExecuteDml(string select, IRSaveProvider prov, params NamedValue[] par)
      {
         RSavedParamCollection spc = new RSavedParamCollection();
         foreach (NamedValue nv in par)
         {
            RSavedParam sp = new RSavedParam(nv.Name.ToUpper(), nv.Value);
            spc.Add(sp);
         }

         prov.ExecuteDml(select, spc);
      }

      private static RBaseCommand MadeCommand(string select, NamedValue[] par)
      {
         RBaseCommand cmd = new RBaseCommand(select);
         foreach (NamedValue nv in par)
         {
            cmd.Parameters.Add(nv.Name.ToUpper(), nv.Value);
         }

         return cmd;
      }

      public static void ExecuteProcedure(string select, params ISavedParam[] par)
      {
         using (IRSaveProvider prov = REnvironment.Current.SaveProviderPool.GetProvider())
         {
            prov.BeginTransaction((IScriptState)null);
            try
            {
               SqlHelper.ExecuteProcedure(select, prov, par);
               prov.Commit();
            }
            catch
            {
               prov.Rollback();
               throw;
            }
         }
      }

      public static void ExecuteProcedure(string select, IRSaveProvider prov, params ISavedParam[] par)
      {
         RSavedParamCollection spc = new RSavedParamCollection();
         // Parameters are passed as given, without upper-casing, and run through the provider's
         // ExecuteDml like a plain statement.
         spc.AddRange(par);
         prov.ExecuteDml(select, spc);
      }

      /// <summary>
      /// Создать ридер по RExpression, в котором связанные параметры sql-выражения заполняются значениями из переданного списка
      /// Параметры списка пробрасываются в параметры sql-выражения с  использованием сравнения их имен без учета регистра
      /// </summary>
      /// <param name="sqlQueryExpression">Выражение, которое необходимо выполнить с использованием переданного провайдера</param>
      /// <param name="parameters">Параметры выражения, если необходимо.</param>
      /// <param name="provider">Провайдер, который следует использовать для выполнения запроса</param>
      /// <returns></returns>
      public static IRDataReader GetQueryReader(this CydaLixQueryExpression sqlQueryExpression, IList<ICheckedNamedValue> parameters, IRSaveProvider provider)
      {
         IRDataReader reader = null;

         RDynamicSqlQueryDataAdapter queryDataAdapter = new RDynamicSqlQueryDataAdapter(sqlQueryExpression);

         // A null list runs the query with whatever values the adapter already holds; names that
         // the query does not know are skipped.
         if ( parameters != null )
         {
            //заполняем параметры 
            foreach (ICheckedNamedValue namedValue in parameters)
            {
               CydaLixParameter parameter = queryDataAdapter.SqlQuery.Parameters[namedValue.Name];
               if ( parameter != null )
               {
                  // Earlier values are cleared first, so the parameter holds only the new ones. A
                  // collection is spread into several values: an array of three ids gives three
                  // values. A string is not an ICollection and stays one value.
                  parameter.Values.Clear();
                  if ( namedValue.Value is ICollection )
                     parameter.Values.AddRange(System.Linq.Enumerable.Cast<object>((ICollection)namedValue.Value));
                  else
                     parameter.Values.Add(namedValue.Value);
               }
            }
         }
         // The query runs only after every parameter has been set.
         reader = queryDataAdapter.ExecuteReader(provider);

         return reader;
      }
	}
}

/*
 * Holds query records as StrIncQueryAddIExp objects and exchanges them with the database through
 * two stored procedures. One procedure reads, and the other is shared by add, edit and delete,
 * which pass p_operation as 2, 3 and 4 while reading passes 0. incQueryAddInf keeps a cache keyed
 * by insertion order, which Read and Add append to, while Redact and Delete change only the
 * database. Each change also sends p_v_Mode as 1 or 0 from its operationMode flag.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using System.Data;
using Oracle.DataAccess.Client;
using QUARATOR.CYDALIX;
using QUARATOR.Common;
using QUARATOR.RBase;

namespace TreeProject
{
	/// <summary>
	/// Plain record of one query row; FuncCode is the only field with a null state, which is
	/// carried by FuncCodeS.
	/// </summary>
	public class StrIncQueryAddIExp
	{
		#region private classes members
		private string algForm;
		private string numbQuery;
		private string code;
		private string identif;
		private RNullableInt funcCode;
		#endregion

		#region constructor и destructor
		/// <summary>
		/// Creating funcCode here lets FuncCode and FuncCodeS.IsNull be used on a new record
		/// without a null check.
		/// </summary>
		public StrIncQueryAddIExp()
		{
			this.funcCode=new RNullableInt();
		}
		#endregion

		#region public class properties
		public string AlgForm
		{
			get {return algForm;}
			set {algForm = value;}
		}
		public string NumbQuery
		{
			get {return numbQuery;}
			set {numbQuery =value;}
		}
		public string Code
		{
			get {return code;}
			set {code =value;}
		}
		public string Identif
		{
			get {return identif;}
			set {identif =value;}
		}
		/// <summary>
		/// Reads and writes the wrapped int directly, so callers check FuncCodeS.IsNull to tell a
		/// real value from a null one, as Add, Redact and Delete do before sending it.
		/// </summary>
		public int FuncCode
		{
			get {return funcCode.value;}
			set {funcCode.value =value;}
		}
		public RNullableInt FuncCodeS
		{
			get {return funcCode;}
			set {funcCode =value;}
		}
		
		#endregion public class properties
	}

	/// <summary>
	/// Cache keys are the cache size at the moment of insertion, so entries get keys 0, 1, 2 and so
	/// on in arrival order, and GetByIndex(i) returns the i-th record stored.
	/// </summary>
	class incQueryAddInf
	{
		#region constructor и destructor
		public incQueryAddInf()
		{
			this.SLTreeNodes=new SortedList();
		}
		#endregion
		#region public class properties
		public int CountField
		{
			get {return this.SLTreeNodes.Count;}
		}
		#endregion public class properties

		#region private class members
		private SortedList SLTreeNodes;
		#endregion
		#region public class methods
		public StrIncQueryAddIExp GetByIndex(int index)
		{
			return (StrIncQueryAddIExp)SLTreeNodes.GetByIndex(index);
		}


		/// <summary>
		/// Looks up records for algForm, identif, formatCode and funcCode with p_numbQuery sent
		/// empty. It appends every returned row to the cache and returns the last row appended by
		/// this call.
		/// </summary>
		public StrIncQueryAddIExp Read(string algForm, string identif, string formatCode, int funcCode, QUARATOR.CYDALIX.CYDALIXConnection oracleCon)
		{
			string queryString = "RFILE_MANAGER.TestedProcIncQueriesAIS";
			QUARATOR.CYDALIX.CYDALIXCommand oracleCom = new CYDALIXCommand(queryString, oracleCon);
			oracleCom.CommandType = CommandType.StoredProcedure;
				
			OracleParameter parametr1 = new OracleParameter("p_algForm",algForm);
			parametr1.Direction = ParameterDirection.InputOutput;
			oracleCom.Parameters.Add(parametr1);
				
			OracleParameter parametr2 = new OracleParameter("p_numbQuery","");
			parametr2.Direction = ParameterDirection.InputOutput;
			oracleCom.Parameters.Add(parametr2);

			OracleParameter parametr3 = new OracleParameter("p_code",formatCode);
			parametr3.Direction = ParameterDirection.InputOutput;
			oracleCom.Parameters.Add(parametr3);

			OracleParameter parametr4 = new OracleParameter("p_identif",identif);
			parametr4.Direction = ParameterDirection.InputOutput;
			oracleCom.Parameters.Add(parametr4);

			OracleParameter parametr5 = new OracleParameter("p_funcCode",OracleDbType.Decimal);
			parametr5.Value = funcCode;
			parametr5.Direction = ParameterDirection.InputOutput;
			oracleCom.Parameters.Add(parametr5);

			OracleParameter parametr7 = new OracleParameter("p_operation", OracleDbType.Decimal);
			parametr7.Value = 0;//опция Чтения
			parametr7.Direction = ParameterDirection.Input;
			oracleCom.Parameters.Add(parametr7);

			OracleParameter parametr6 = new  OracleParameter("p_ofMessages", OracleDbType.RefCursor);
			parametr6.Direction  = ParameterDirection.Output;
			oracleCom.Parameters.Add(parametr6);
			oracleCom.InitialLONGFetchSize = 65535;
			StrIncQueryAddIExp strIncQ = new StrIncQueryAddIExp();
			// The size before the call lets the result come only from rows added by this call,
			// never from an earlier Read or Add.
			int countBefore = SLTreeNodes.Count;
			using (oracleCom)
			{
				// The procedure runs here and runs again through ExecuteReader below, and only the
				// reader's rows are stored.
				oracleCom.ExecuteNonQuery();
				IRDataReader reader = oracleCom.ExecuteReader();
				while (reader.Read())
				{
					StrIncQueryAddIExp strI = new StrIncQueryAddIExp();
					// An empty column leaves its string property null. An empty X01FFUN sets
					// FuncCodeS.IsNull, and a non-numeric one throws FormatException, which ends
					// the read with the earlier rows already cached.
					if (!reader["X01TOFT"].ToString().Equals(""))
						strI.AlgForm = reader["X01TOFT"].ToString();
					if (!reader["X01CYDALIX"].ToString().Equals(""))
						strI.NumbQuery = reader["X01CYDALIX"].ToString();
					if (!reader["X01FRCD"].ToString().Equals(""))
						strI.Code = reader["X01FRCD"].ToString();
					if (!reader["X01MTID"].ToString().Equals(""))
						strI.Identif = reader["X01MTID"].ToString();
					if (!reader["X01FFUN"].ToString().Equals(""))
						strI.FuncCode = int.Parse(reader["X01FFUN"].ToString());
					else
						strI.FuncCodeS.IsNull=true;
					// The key equals the current count, so with 2 entries already cached, three
					// new rows get keys 2, 3 and 4.
					SLTreeNodes.Add(SLTreeNodes.Count,strI);
				}
				reader.Close();
			}
			// Example: countBefore is 2 and three rows are read, so Count is 5 and GetByIndex(4)
			// returns the last row. With no rows, a new record comes back with null strings and a
			// null FuncCode.
			if (SLTreeNodes.Count > countBefore)
				strIncQ = (StrIncQueryAddIExp) SLTreeNodes.GetByIndex(SLTreeNodes.Count - 1);
			else
			{
				strIncQ.FuncCodeS.IsNull=true;
			}
			
			return strIncQ;
		}
		/// <summary>
		/// Adds fieldy1 through the change procedure, then appends the same object to the cache. If
		/// ExecuteNonQuery throws, the using block disposes the command and nothing is cached.
		/// </summary>
		public void Add(StrIncQueryAddIExp fieldy1, QUARATOR.CYDALIX.CYDALIXConnection oracleCon,bool operationMode)
		{
			string queryString = "RFILE_MANAGER.TestedProcIncQueriesAICh";
			QUARATOR.CYDALIX.CYDALIXCommand oracleCom = new CYDALIXCommand(queryString, oracleCon);
			oracleCom.CommandType = CommandType.StoredProcedure;
				
			OracleParameter parametr1 = new OracleParameter("p_algForm",fieldy1.AlgForm);
			parametr1.Direction = ParameterDirection.InputOutput;
			oracleCom.Parameters.Add(parametr1);
				
			OracleParameter parametr2 = new OracleParameter("p_numbQuery",fieldy1.NumbQuery);
			parametr2.Direction = ParameterDirection.InputOutput;
			oracleCom.Parameters.Add(parametr2);

			OracleParameter parametr3 = new OracleParameter("p_code",fieldy1.Code);
			parametr3.Direction = ParameterDirection.InputOutput;
			oracleCom.Parameters.Add(parametr3);

			OracleParameter parametr4 = new OracleParameter("p_identif",fieldy1.Identif);
			parametr4.Direction = ParameterDirection.InputOutput;
			oracleCom.Parameters.Add(parametr4);

			OracleParameter parametr5 = new OracleParameter("p_funcCode",OracleDbType.Decimal);
			// A null FuncCode leaves p_funcCode without an assigned value here, while Redact and
			// Delete send 0 for it.
			if (!fieldy1.FuncCodeS.IsNull)
				parametr5.Value = fieldy1.FuncCode;
			parametr5.Direction = ParameterDirection.InputOutput;
			oracleCom.Parameters.Add(parametr5);

			OracleParameter parametr7 = new OracleParameter("p_operation", OracleDbType.Decimal);
			parametr7.Value = 2;//опция добавления
			parametr7.Direction = ParameterDirection.Input;
			oracleCom.Parameters.Add(parametr7);

			OracleParameter parametr6 = new OracleParameter("p_v_Mode", OracleDbType.Decimal);
			if (operationMode)
				parametr6.Value = 1;//опция Согласована
			else
				parametr6.Value = 0;//опция не Согласована
			parametr6.Direction = ParameterDirection.Input;
			oracleCom.Parameters.Add(parametr6);
			oracleCom.InitialLONGFetchSize = 65535;
			using (oracleCom)
			{
				oracleCom.ExecuteNonQuery();
				SLTreeNodes.Add(SLTreeNodes.Count, fieldy1);
			}
		}
		/// <summary>
		/// Sends fieldy1's values with operation 3 but does not update the cache, so an entry read
		/// earlier keeps its old values unless it is the same object as fieldy1.
		/// </summary>
		public void Redact(StrIncQueryAddIExp fieldy1, QUARATOR.CYDALIX.CYDALIXConnection oracleCon,bool operationMode)
		{
			string queryString = "RFILE_MANAGER.TestedProcIncQueriesAICh";
			QUARATOR.CYDALIX.CYDALIXCommand oracleCom = new CYDALIXCommand(queryString, oracleCon);
			oracleCom.CommandType = CommandType.StoredProcedure;
				
			OracleParameter parametr1 = new OracleParameter("p_algForm",fieldy1.AlgForm);
			parametr1.Direction = ParameterDirection.InputOutput;
			oracleCom.Parameters.Add(parametr1);
				
			OracleParameter parametr2 = new OracleParameter("p_numbQuery",fieldy1.NumbQuery);
			parametr2.Direction = ParameterDirection.InputOutput;
			oracleCom.Parameters.Add(parametr2);

			OracleParameter parametr3 = new OracleParameter("p_code",fieldy1.Code);
			parametr3.Direction = ParameterDirection.InputOutput;
			oracleCom.Parameters.Add(parametr3);

			OracleParameter parametr4 = new OracleParameter("p_identif",fieldy1.Identif);
			parametr4.Direction = ParameterDirection.InputOutput;
			oracleCom.Parameters.Add(parametr4);

			OracleParameter parametr5 = new OracleParameter("p_funcCode",OracleDbType.Decimal);
			if (!fieldy1.FuncCodeS.IsNull)
				parametr5.Value = fieldy1.FuncCode;
			else
				parametr5.Value = 0;
			parametr5.Direction = ParameterDirection.InputOutput;
			oracleCom.Parameters.Add(parametr5);

			OracleParameter parametr7 = new OracleParameter("p_operation", OracleDbType.Decimal);
			parametr7.Value = 3;//опция Редактирования
			parametr7.Direction = ParameterDirection.Input;
			oracleCom.Parameters.Add(parametr7);

			OracleParameter parametr6 = new OracleParameter("p_v_Mode", OracleDbType.Decimal);
			if (operationMode)
				parametr6.Value = 1;//опция Согласована
			else
				parametr6.Value = 0;//опция не Согласована
			parametr6.Direction = ParameterDirection.Input;
			oracleCom.Parameters.Add(parametr6);
			oracleCom.InitialLONGFetchSize = 65535;
			using (oracleCom)
			{
				oracleCom.ExecuteNonQuery();
			}
		}
		/// <summary>
		/// Deletes with operation 4 and leaves the cache untouched, so CountField and GetByIndex
		/// still include the record.
		/// </summary>
		public void Delete(StrIncQueryAddIExp fieldy1, QUARATOR.CYDALIX.CYDALIXConnection oracleCon,bool operationMode)
		{
			string queryString = "RFILE_MANAGER.TestedProcIncQueriesAICh";
			QUARATOR.CYDALIX.CYDALIXCommand oracleCom = new CYDALIXCommand(queryString, oracleCon);
			oracleCom.CommandType = CommandType.StoredProcedure;
				
			OracleParameter parametr1 = new OracleParameter("p_algForm",fieldy1.AlgForm);
			parametr1.Direction = ParameterDirection.InputOutput;
			oracleCom.Parameters.Add(parametr1);
				
			// Delete sends an empty p_numbQuery rather than fieldy1.NumbQuery.
			OracleParameter parametr2 = new OracleParameter("p_numbQuery","");
			parametr2.Direction = ParameterDirection.InputOutput;
			oracleCom.Parameters.Add(parametr2);

			OracleParameter parametr3 = new OracleParameter("p_code",fieldy1.Code);
			parametr3.Direction = ParameterDirection.InputOutput;
			oracleCom.Parameters.Add(parametr3);

			OracleParameter parametr4 = new OracleParameter("p_identif",fieldy1.Identif);
			parametr4.Direction = ParameterDirection.InputOutput;
			oracleCom.Parameters.Add(parametr4);

			OracleParameter parametr5 = new OracleParameter("p_funcCode",OracleDbType.Decimal);
			if (!fieldy1.FuncCodeS.IsNull)
				parametr5.Value = fieldy1.FuncCode;
			else
				parametr5.Value = 0;
			parametr5.Direction = ParameterDirection.InputOutput;
			oracleCom.Parameters.Add(parametr5);

			OracleParameter parametr7 = new OracleParameter("p_operation", OracleDbType.Decimal);
			parametr7.Value = 4;//опция Удаления
			parametr7.Direction = ParameterDirection.Input;
			oracleCom.Parameters.Add(parametr7);

			OracleParameter parametr6 = new OracleParameter("p_v_Mode", OracleDbType.Decimal);
			if (operationMode)
				parametr6.Value = 1;//опция Согласована
			else
				parametr6.Value = 0;//опция не Согласована
			parametr6.Direction = ParameterDirection.Input;
			oracleCom.Parameters.Add(parametr6);

			oracleCom.InitialLONGFetchSize = 65535;
			using (oracleCom)
			{
				oracleCom.ExecuteNonQuery();
			}
		}

		#endregion public class methods
	}
}

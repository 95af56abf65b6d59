/*
 * Keeps an in-memory cache of file formats, sorted by number, that mirrors a database table, and
 * sends every change through stored procedures. The constructor fills the cache by calling Read,
 * which clears it and reloads each row the query procedure returns. Add, Redact and Delete call
 * one shared change procedure and differ in the p_operation value they pass (1, 2 and 3). Each of
 * them touches the cache only after ExecuteNonQuery returns without throwing. The lookup methods
 * read only the cache and never query the database, so they see database changes made by other
 * code only after Read runs again.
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
	public class FormatDataExchange
	{
		#region constructor и destructor
		/// <summary>
		/// Read runs inside the constructor, so a failing query or a bad row throws out of new and
		/// no instance is returned.
		/// </summary>
		public FormatDataExchange(QUARATOR.CYDALIX.CYDALIXConnection oracleCon)
		{
			this.SLTreeNodes=new SortedList();
			Read( oracleCon);
		}
		#endregion
		#region public class properties
		/// <summary>
		/// Number of formats currently cached, not a count taken from the database.
		/// </summary>
		public int Count
		{
			get {return this.SLTreeNodes.Count;}
		}
		#endregion public class properties
		#region private class members
		/// <summary>
		/// Maps each format number (the int key) to its StructFormatsOfFile in ascending key order;
		/// keys are unique, so adding a number that is already cached throws ArgumentException.
		/// </summary>
		private SortedList SLTreeNodes;
		#endregion
		#region public class methods
		public void Read( QUARATOR.CYDALIX.CYDALIXConnection oracleCon)
		{
			// Clearing first means that a failure partway through the load leaves only the rows
			// read before it in the cache, not the old contents.
			SLTreeNodes.Clear();
			string sqlSelect="RFILE_MANAGER.TestedProcCOnInterfaceS";
			QUARATOR.CYDALIX.CYDALIXCommand oracleCom = new CYDALIXCommand(sqlSelect, oracleCon);
			oracleCom.CommandType = CommandType.StoredProcedure;
				
			// p_number and p_name_t are fixed to 81 and "t81" here, whatever is already cached;
			// the three text parameters go empty, and p_ofFormats is declared as an output ref
			// cursor.
			OracleParameter parametr1 = new OracleParameter("p_number", OracleDbType.Decimal);
			parametr1.Value = 81;
			parametr1.Direction = ParameterDirection.InputOutput;
			oracleCom.Parameters.Add(parametr1);
				
			OracleParameter parametr2 = new OracleParameter("p_name_t", OracleDbType.Varchar2);
			parametr2.Value = "t81";
			oracleCom.Parameters.Add(parametr2);

			OracleParameter parametr3 = new OracleParameter("p_type","");
			oracleCom.Parameters.Add(parametr3);

			OracleParameter parametr4 = new OracleParameter("p_name_str","");
			oracleCom.Parameters.Add(parametr4);

			OracleParameter parametr5 = new OracleParameter("p_creator","");
			oracleCom.Parameters.Add(parametr5);

			OracleParameter parametr51 = new OracleParameter("p_ofFormats", OracleDbType.RefCursor);
			parametr51.Direction  = ParameterDirection.Output;
			oracleCom.Parameters.Add(parametr51);
			oracleCom.InitialLONGFetchSize = 65535;

			using (oracleCom)
			{
				IRDataReader reader = oracleCom.ExecuteReader();
				while (reader.Read())
				{
					StructFormatsOfFile formatsOfFileEx = new StructFormatsOfFile();
					formatsOfFileEx.Name=reader["T80CLDS"].ToString();
					// int.Parse throws FormatException on an empty or non-numeric number column,
					// and the Add below throws on a number already read; either ends the load with
					// the cache partly filled.
					formatsOfFileEx.Index=int.Parse(reader["T80CNMK"].ToString());
					formatsOfFileEx.Type=reader["T80CSTK"].ToString();
					this.SLTreeNodes.Add(formatsOfFileEx.Index, formatsOfFileEx);
				}
				reader.Close();
			}
		}

		/// <summary>
		/// Positional lookup in ascending key order: with cached numbers 3, 81 and 90,
		/// GetByIndex(1) returns format 81; an index below 0 or at least Count throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public StructFormatsOfFile GetByIndex(int number)
		{
			return (StructFormatsOfFile)SLTreeNodes.GetByIndex(number);
		}
		/// <summary>
		/// Keyed lookup by format number; a number that is not cached yields null rather than an
		/// exception.
		/// </summary>
		public StructFormatsOfFile GetFormat(int number)
		{//Формат
			return (StructFormatsOfFile)this.SLTreeNodes[number];
		}

		/// <summary>
		/// Walks the cache in ascending number order and returns the first format whose Name equals
		/// name exactly (ordinal, case-sensitive). It returns null when nothing matches or the
		/// cache is empty.
		/// </summary>
		public StructFormatsOfFile GetFormat(string name)
		{//Формат
			StructFormatsOfFile structFormats = null,structFormatsN;
			int i =0;
			for (; i< SLTreeNodes.Count; i++)
			{
				structFormatsN = (StructFormatsOfFile)this.SLTreeNodes.GetByIndex(i);
				if (structFormatsN.Name == name)
				{
					structFormats = structFormatsN;
					break;
				}
			}
			return structFormats;
		}

		/// <summary>
		/// Inserts a format and caches it under the number the procedure returns in p_number, with
		/// soru sent as p_name_t. It returns 0 without touching the database when typeFormat or
		/// nameFormat is null. If the procedure throws, the finally block disposes the command, the
		/// exception propagates and nothing is cached.
		/// </summary>
		public int Add(string typeFormat,string nameFormat, QUARATOR.CYDALIX.CYDALIXConnection oracleCon,string soru)
		{
			int numberFormat=0;
			if (typeFormat!=null && nameFormat!=null)
			{
				StructFormatsOfFile formatsOfFileEx = new StructFormatsOfFile();
				formatsOfFileEx.Name=nameFormat;
				formatsOfFileEx.Type=typeFormat;
				string queryString = "RFILE_MANAGER.TestedProcCOnInterfaceCh";
				QUARATOR.CYDALIX.CYDALIXCommand oracleCom = new CYDALIXCommand(queryString, oracleCon);
				oracleCom.CommandType = System.Data.CommandType.StoredProcedure;
				
				OracleParameter parametr1 = oracleCom.Parameters.Add("p_number", OracleDbType.Decimal);
				parametr1.Direction = ParameterDirection.InputOutput;
				// p_number goes in as 81 and is read back after the call as the new format's
				// number.
				parametr1.Value = 81;
				OracleParameter parametr2 = new OracleParameter("p_name_t",soru);
				oracleCom.Parameters.Add(parametr2);
				OracleParameter parametr3 = new OracleParameter("p_type",typeFormat);
				oracleCom.Parameters.Add(parametr3);
				OracleParameter parametr4 = new OracleParameter("p_name_str",nameFormat);
				oracleCom.Parameters.Add(parametr4);
				// Machine name and user name are joined with no separator, so "host" and "user"
				// give "hostuser"; Redact builds p_creator the same way.
				OracleParameter parametr5 = new OracleParameter("p_creator",System.Environment.MachineName+System.Environment.UserName);
				oracleCom.Parameters.Add(parametr5);
				
				OracleParameter parametr7 = new OracleParameter("p_operation", OracleDbType.Decimal);
				parametr7.Value = 1;
				oracleCom.Parameters.Add(parametr7);

				oracleCom.InitialLONGFetchSize = 65535;
				try
				{
					oracleCom.ExecuteNonQuery();
					// Only after the insert succeeds is the number read and cached; a non-numeric
					// value or an already cached number throws here.
					formatsOfFileEx.Index = int.Parse(parametr1.Value.ToString());
					this.SLTreeNodes.Add(formatsOfFileEx.Index,formatsOfFileEx);
				}
				finally
				{
					oracleCom.Dispose();
				}
				numberFormat=formatsOfFileEx.Index;
			}
			return numberFormat;
		}
		/// <summary>
		/// Deletes format numberFormat in the database, then drops it from the cache; removing a
		/// number that is not cached does nothing.
		/// </summary>
		public void Delete( int numberFormat, QUARATOR.CYDALIX.CYDALIXConnection oracleCon)
		{
			string queryString = "RFILE_MANAGER.TestedProcCOnInterfaceCh";
			QUARATOR.CYDALIX.CYDALIXCommand oracleCom = new CYDALIXCommand(queryString, oracleCon);
			oracleCom.CommandType = System.Data.CommandType.StoredProcedure;
			OracleParameter parametr1 = oracleCom.Parameters.Add("p_number", OracleDbType.Decimal);
			parametr1.Direction = ParameterDirection.InputOutput;
			parametr1.Value=numberFormat;

			OracleParameter parametr2 = new OracleParameter("p_name_t", OracleDbType.Varchar2);
			// Numbers above 80 send "t81" and all others send "t80": 81 gives "t81", while 80 and
			// 5 give "t80". Redact uses the same rule.
			if (numberFormat>80)
				parametr2.Value="t81";
			else
				parametr2.Value="t80";
			oracleCom.Parameters.Add(parametr2);
			OracleParameter parametr3 = new OracleParameter("p_type","");
			oracleCom.Parameters.Add(parametr3);
			OracleParameter parametr4 = new OracleParameter("p_name_str","");
			oracleCom.Parameters.Add(parametr4);
			OracleParameter parametr5 = new OracleParameter("p_creator","");
			oracleCom.Parameters.Add(parametr5);
				
			OracleParameter parametr7 = new OracleParameter("p_operation", OracleDbType.Decimal);
			parametr7.Value = 3;
			oracleCom.Parameters.Add(parametr7);
			oracleCom.InitialLONGFetchSize = 65535;
			try
			{
				oracleCom.ExecuteNonQuery();
				// The number leaves the cache only when the delete succeeds.
				SLTreeNodes.Remove(numberFormat);
			}
			finally
			{
				oracleCom.Dispose();
			}
		}


		/// <summary>
		/// Updates the format's type and name in the database. The cached object is changed in
		/// place, so a caller already holding it from GetFormat sees the new values, and its key
		/// stays numberFormat.
		/// </summary>
		public void Redact( int numberFormat, string typeFormat,string nameFormat, QUARATOR.CYDALIX.CYDALIXConnection oracleCon)
		{
			string queryString = "RFILE_MANAGER.TestedProcCOnInterfaceCh";
			QUARATOR.CYDALIX.CYDALIXCommand oracleCom = new CYDALIXCommand(queryString, oracleCon);
			oracleCom.CommandType = System.Data.CommandType.StoredProcedure;
			OracleParameter parametr1 = oracleCom.Parameters.Add("p_number",OracleDbType.Decimal);
			parametr1.Direction = ParameterDirection.InputOutput;
			parametr1.Value=numberFormat;

			OracleParameter parametr2 = new OracleParameter("p_name_t", OracleDbType.Varchar2);
			if (numberFormat>80)
				parametr2.Value="t81";
			else
				parametr2.Value="t80";
			oracleCom.Parameters.Add(parametr2);
			OracleParameter parametr3 = new OracleParameter("p_type",typeFormat);
			oracleCom.Parameters.Add(parametr3);
			OracleParameter parametr4 = new OracleParameter("p_name_str",nameFormat);
			oracleCom.Parameters.Add(parametr4);
			OracleParameter parametr5 = new OracleParameter("p_creator",System.Environment.MachineName+System.Environment.UserName);
			oracleCom.Parameters.Add(parametr5);
				
			OracleParameter parametr7 = new OracleParameter("p_operation", OracleDbType.Decimal);
			parametr7.Value = 2;
			oracleCom.Parameters.Add(parametr7);
			oracleCom.InitialLONGFetchSize = 65535;
			try
			{
				oracleCom.ExecuteNonQuery();
				// Runs only when the update succeeds; a number that is not cached is left alone.
				StructFormatsOfFile formats=this.GetFormat(numberFormat);
				if (formats!=null)
				{
					formats.Name=nameFormat;
					formats.Type=typeFormat;
				}
			}
			finally
			{
				oracleCom.Dispose();
			}
		}
		#endregion
	}
}

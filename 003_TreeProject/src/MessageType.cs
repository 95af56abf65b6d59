/*
 * Keeps an in-memory list of StructMessageOfFile entries in step with rows handled by the
 * RFILE_MANAGER stored procedures, using a CYDALIXConnection that the caller passes to each call.
 * The three Read overloads call TestedProcAlgFFilesSI with different p_operation values and turn
 * each returned row into an entry. Add calls the same procedure with a filled entry and stores the
 * Rowid it gets back, while Redact and Delete call TestedProcAlgFFilesUD. Every path that adds to
 * the list skips a Rowid that is already held and uses the lowest free integer key, so the list
 * holds at most one entry per Rowid. Callers read the list by position or by Rowid, and ClearTree
 * empties it without touching the database.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using QUARATOR.RBase;
using Oracle.DataAccess.Client;
using Oracle.DataAccess.Types;
using System.Data;
using QUARATOR.CYDALIX;
using QUARATOR.Common;

namespace TreeProject
{
	/// <summary>
	/// Holds no connection of its own. Each database method builds its own command on the
	/// connection it is given and disposes that command in a finally block, even when the call
	/// throws.
	/// </summary>
	public class MessageType
	{ 
		#region internal data
		/// <summary>
		/// Keys are integer slot numbers chosen by the adding code, and values are
		/// StructMessageOfFile entries. GetByIndex, GetIndex and RemoveAt work with positions in
		/// ascending key order, and these stop matching the keys once a deletion leaves a gap.
		/// </summary>
		private SortedList SLTreeNodes;
		#endregion
        #region public properties
        /// <summary>
        /// Valid positions for GetByIndex run from 0 to CountMessage - 1.
        /// </summary>
        public int CountMessage
		{
			get
			{ 
				return SLTreeNodes.Count;
			}
		}	
		#endregion

		public MessageType()
		{
			SLTreeNodes = new SortedList();
		}

		#region public functions

        #region interface functions
        /// <summary>
        /// The index is a position in ascending key order, not a key. An index outside
        /// 0..CountMessage-1 makes SortedList throw ArgumentOutOfRangeException.
        /// </summary>
        public StructMessageOfFile GetByIndex(int index)
		{
			return ((StructMessageOfFile)SLTreeNodes.GetByIndex(index));
		}
		/// <summary>
		/// Scans the entries in position order and returns the first one whose Rowid matches. When
		/// nothing matches it returns a freshly constructed StructMessageOfFile instead of null, so
		/// callers must check the returned Rowid to detect a miss.
		/// </summary>
		public StructMessageOfFile GetByRowid(string rowid)
		{
			StructMessageOfFile notFound = new StructMessageOfFile();
			for(int i=0; i<SLTreeNodes.Count; i++)
			{
				StructMessageOfFile entry = (StructMessageOfFile)SLTreeNodes.GetByIndex(i);
				if(entry.Rowid.Equals(rowid))
					return entry;
			}	
			return notFound;	
		}	

		/// <summary>
		/// Returns the position of the first entry with this Rowid, or -1. Delete passes this
		/// position straight to RemoveAt, so it has to be a position and not a key.
		/// </summary>
		public int GetIndex(string rowid)
		{
			StructMessageOfFile struct1;
			for(int i=0;i<SLTreeNodes.Count;i++)
			{
				struct1 = (StructMessageOfFile)SLTreeNodes.GetByIndex(i);
				if(rowid.Equals(struct1.Rowid))
				{
					return i;
				}
			}
			return -1;
		}	

		/// <summary>
		/// Sends number and algform with p_operation 0 and reads the rows from the command's own
		/// ExecuteReader. The list is not cleared first, so repeated calls accumulate entries, and
		/// Rowids that are already held are skipped.
		/// </summary>
		public void Read(string algform, string number, CYDALIXConnection oracleCon)
		{	
			 CYDALIXCommand oracleComm = new CYDALIXCommand("RFILE_MANAGER.TestedProcAlgFFilesSI", oracleCon);	
			oracleComm.CommandType = CommandType.StoredProcedure;
			OracleParameter myparam = new OracleParameter("p_number",number);
			myparam.Direction = ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_algform",algform);
			myparam.Direction = ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_funccode",OracleDbType.Int32);
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_name","");
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_code","");
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_type","");
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_identif",OracleDbType.Int32);
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_query","");
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_desc","");
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_operation",OracleDbType.Int32);
			myparam.Value = 0;
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_rowid","");
			myparam.Direction = ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_ofFormats",OracleDbType.RefCursor);
			myparam.Direction = ParameterDirection.Output;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_v_Mode",OracleDbType.Int32);
			myparam.Value = 0;
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);	
			oracleComm.InitialLONGFetchSize =65535;
			try
			{
				// The rows come straight from the reader returned by the command, unlike the
				// two-argument overload, which reads an output cursor.
				IRDataReader dataReader = oracleComm.ExecuteReader();
				while( dataReader.Read() )
				{
					StructMessageOfFile abc = new StructMessageOfFile();

					// DBNull.ToString() gives an empty string, so a NULL column and an empty
					// column both leave the field at its default value.
					if(!dataReader["X06DSCR"].ToString().Equals(""))
						abc.Name = dataReader["X06DSCR"].ToString();
					if(!dataReader["X06DESC"].ToString().Equals(""))
						abc.Description = dataReader["X06DESC"].ToString();
					// These three columns are assigned even when empty, so an entry always carries
					// whatever Rowid text the row had.
					abc.Aform = dataReader["X06TOFT"].ToString();
					abc.Ftype = dataReader["X06FLTP"].ToString();
					abc.Rowid = dataReader["X06ROWID"].ToString();
					if(!dataReader["X06TYPE"].ToString().Equals(""))
						abc.Type = dataReader["X06TYPE"].ToString();
					if(!dataReader["X06SQLR"].ToString().Equals(""))
						abc.Query = dataReader["X06SQLR"].ToString();
					// Int32.Parse throws on non-numeric or out-of-range text. That ends Read with
					// the earlier rows already added and the command still disposed by the finally
					// block. An empty value sets the IsNull flag, which Add and Redact check
					// before binding p_funccode.
					if(!dataReader["X06FUNC"].ToString().Equals(""))
						abc.FuncCode = Int32.Parse(dataReader["X06FUNC"].ToString());
                    else abc.FuncCodeS.IsNull = true;
					// Same rule as for X06FUNC: an empty value marks IdentifS as null instead of
					// parsing.
					if(!dataReader["X06MTID"].ToString().Equals(""))
						abc.Identif = Int32.Parse(dataReader["X06MTID"].ToString());
					else abc.IdentifS.IsNull = true;
					if(!dataReader["X06FRCD"].ToString().Equals(""))
						abc.Code = dataReader["X06FRCD"].ToString();
					// The scan runs over every entry. A row whose Rowid is already held is dropped
					// and the held entry is not refreshed with the new column values.
					bool bl = false;
					for(int j=0;j<SLTreeNodes.Count;j++)
						if(abc.Rowid.Equals(((StructMessageOfFile)SLTreeNodes.GetByIndex(j)).Rowid))
							bl = true;
					if(!bl)
					{
						// Looks for the lowest key in 0..Count-1 with no entry, and falls back to
						// Count. For example, with keys 0, 2 and 3 (Count 3), i=0 and i=2 are
						// found but i=1 is not, so the row is stored under key 1 and lands at
						// position 1, ahead of older entries.
						int i=0;
						for(;i<SLTreeNodes.Count;i++)
						{
							if(SLTreeNodes[i] == null)
								break;
						}
						SLTreeNodes.Add(i,abc);
					}
				}
				dataReader.Close();
			}
			finally
			{
				oracleComm.Dispose();
			}
		}
		/// <summary>
		/// Sends only algform, with an empty p_number and p_operation 10. The rows are taken from
		/// the p_ofFormats ref cursor after the call instead of from a reader over the command.
		/// </summary>
		public void Read(string algform, CYDALIXConnection oracleCon)
		{	
			CYDALIXCommand oracleComm = new CYDALIXCommand("RFILE_MANAGER.TestedProcAlgFFilesSI", oracleCon);	
			oracleComm.CommandType = CommandType.StoredProcedure;
			OracleParameter myparam = new OracleParameter("p_number","");
			myparam.Direction = ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_algform",algform);
			myparam.Direction = ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_funccode",OracleDbType.Int32);
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_name","");
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_code","");
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_type","");
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_identif",OracleDbType.Int32);
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_query","");
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_desc","");
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_operation",OracleDbType.Int32);
			myparam.Value = 10;
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_rowid","");
			myparam.Direction = ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_ofFormats",OracleDbType.RefCursor);
			myparam.Direction = ParameterDirection.Output;
			oracleComm.Parameters.Add(myparam);
			// Keeps a handle on the cursor parameter because myparam is reused for p_v_Mode just
			// below.
			OracleParameter formatsParam = myparam;
			myparam = new OracleParameter("p_v_Mode",OracleDbType.Int32);
			myparam.Value = 0;
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);	
			oracleComm.InitialLONGFetchSize =65535;
			try
			{
				// The procedure must run before the output cursor in formatsParam has a value to
				// read.
				oracleComm.ExecuteNonQuery();

				// The output value of a RefCursor parameter is an OracleRefCursor, and
				// GetDataReader opens a reader over its rows.
				OracleDataReader dataReader = ((OracleRefCursor)formatsParam.Value).GetDataReader();
				while( dataReader.Read() )
				{
					StructMessageOfFile abc = new StructMessageOfFile();

					// The column-to-field mapping is the same as in the other Read overloads,
					// including the empty-string and IsNull rules.
					if(!dataReader["X06DSCR"].ToString().Equals(""))
						abc.Name = dataReader["X06DSCR"].ToString();
					if(!dataReader["X06DESC"].ToString().Equals(""))
						abc.Description = dataReader["X06DESC"].ToString();
					abc.Aform = dataReader["X06TOFT"].ToString();
					abc.Ftype = dataReader["X06FLTP"].ToString();
					abc.Rowid = dataReader["X06ROWID"].ToString();
					if(!dataReader["X06TYPE"].ToString().Equals(""))
						abc.Type = dataReader["X06TYPE"].ToString();
					if(!dataReader["X06SQLR"].ToString().Equals(""))
						abc.Query = dataReader["X06SQLR"].ToString();
					if(!dataReader["X06FUNC"].ToString().Equals(""))
						abc.FuncCode = Int32.Parse(dataReader["X06FUNC"].ToString());
					else abc.FuncCodeS.IsNull = true;
					if(!dataReader["X06MTID"].ToString().Equals(""))
						abc.Identif = Int32.Parse(dataReader["X06MTID"].ToString());
					else abc.IdentifS.IsNull = true;
					if(!dataReader["X06FRCD"].ToString().Equals(""))
						abc.Code = dataReader["X06FRCD"].ToString();
					// As in the first overload, an already held Rowid keeps its existing entry and
					// the incoming row is discarded.
					bool bl = false;
					for(int j=0;j<SLTreeNodes.Count;j++)
						if(abc.Rowid.Equals(((StructMessageOfFile)SLTreeNodes.GetByIndex(j)).Rowid))
							bl = true;
					if(!bl)
					{
						// Uses the same lowest-free-key rule as the first overload.
						int i=0;
						for(;i<SLTreeNodes.Count;i++)
						{
							if(SLTreeNodes[i] == null)
								break;
						}
						SLTreeNodes.Add(i,abc);
					}
				}
				dataReader.Close();
			}
			finally
			{
				oracleComm.Dispose();
			}
		}

		/// <summary>
		/// Reloads a single entry by the Rowid of messy1 and returns the entry held with that
		/// Rowid.
		/// </summary>
		public StructMessageOfFile Read(StructMessageOfFile messy1, CYDALIXConnection oracleCon)
		{	
			// This overload sends the same procedure p_operation 1. It differs from the list reads
			// in that it targets one row by Rowid.
			CYDALIXCommand oracleComm = new CYDALIXCommand("RFILE_MANAGER.TestedProcAlgFFilesSI", oracleCon);	
			oracleComm.CommandType = CommandType.StoredProcedure;
			OracleParameter myparam = new OracleParameter("p_number","");
			myparam.Direction = ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_algform","");
			myparam.Direction = ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_funccode",OracleDbType.Int32);
			myparam.Value = 0;
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_name","");
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_code","");
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_type","");
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_identif",OracleDbType.Int32);
			myparam.Value = 0;
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_query","");
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_desc","");
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_operation",OracleDbType.Int32);
			myparam.Value = 1;
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			// messy1 supplies only its Rowid. Every other input is an empty string or 0, so the
			// other fields of messy1 do not affect the call.
			myparam = new OracleParameter("p_rowid",messy1.Rowid);
			myparam.Direction = ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_ofFormats",OracleDbType.RefCursor);
			myparam.Direction = ParameterDirection.Output;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_v_Mode",OracleDbType.Int32);
			myparam.Value = 0;
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);	
			oracleComm.InitialLONGFetchSize =65535;
			try
			{
				oracleComm.ExecuteNonQuery();

				// Rows are read through the command's own reader, as in the first overload, and
				// then go through the same mapping.
				IRDataReader dataReader = oracleComm.ExecuteReader();
				while( dataReader.Read() )
				{
					StructMessageOfFile abc = new StructMessageOfFile();

					if(!dataReader["X06DSCR"].ToString().Equals(""))
						abc.Name = dataReader["X06DSCR"].ToString();
					if(!dataReader["X06DESC"].ToString().Equals(""))
						abc.Description = dataReader["X06DESC"].ToString();
					abc.Aform = dataReader["X06TOFT"].ToString();
					abc.Ftype = dataReader["X06FLTP"].ToString();
					abc.Rowid = dataReader["X06ROWID"].ToString();
					if(!dataReader["X06TYPE"].ToString().Equals(""))
						abc.Type = dataReader["X06TYPE"].ToString();
					if(!dataReader["X06SQLR"].ToString().Equals(""))
						abc.Query = dataReader["X06SQLR"].ToString();
					if(!dataReader["X06FUNC"].ToString().Equals(""))
						abc.FuncCode = Int32.Parse(dataReader["X06FUNC"].ToString());
                    else abc.FuncCodeS.IsNull = true;
					if(!dataReader["X06MTID"].ToString().Equals(""))
						abc.Identif = Int32.Parse(dataReader["X06MTID"].ToString());
					else abc.IdentifS.IsNull = true;
					if(!dataReader["X06FRCD"].ToString().Equals(""))
						abc.Code = dataReader["X06FRCD"].ToString();
					// If messy1's Rowid is already held, that held entry stays as it is. The
					// GetByRowid call at the end then returns it rather than the row just read.
					bool bl = false;
					for(int j=0;j<SLTreeNodes.Count;j++)
						if(abc.Rowid.Equals(((StructMessageOfFile)SLTreeNodes.GetByIndex(j)).Rowid))
							bl = true;
					if(!bl)
					{
						// Uses the same lowest-free-key rule, so a newly added entry can take a
						// gap left by an earlier Delete.
						int i=0;
						for(;i<SLTreeNodes.Count;i++)
						{
							if(SLTreeNodes[i] == null)
								break;
						}
						SLTreeNodes.Add(i,abc);
					}
				}
				dataReader.Close();
			}
			finally
			{
				oracleComm.Dispose();
			}
			// Looks the entry up by Rowid, so the result does not depend on which slot it took.
			// An empty StructMessageOfFile comes back when no entry has that Rowid.
			return GetByRowid(messy1.Rowid);
		}	
		
		/// <summary>
		/// Sends the caller's entry with p_operation 2 and reads back rows that carry the Rowid the
		/// procedure assigned. Only that Rowid is taken from the result, and the other fields stay
		/// as the caller set them.
		/// </summary>
		public void Add(StructMessageOfFile tmessy, CYDALIXConnection oracleCon, bool operationMode)
		{	
			CYDALIXCommand oracleComm = new CYDALIXCommand("RFILE_MANAGER.TestedProcAlgFFilesSI", oracleCon);	
			oracleComm.CommandType = CommandType.StoredProcedure;
			// p_number is filled from Ftype and p_algform from Aform, which are the fields that
			// Read fills from X06FLTP and X06TOFT.
			OracleParameter myparam = new OracleParameter("p_number",tmessy.Ftype);
			myparam.Direction = ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_algform",tmessy.Aform);
			myparam.Direction = ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(myparam);

			myparam = new OracleParameter("p_funccode",OracleDbType.Int32);
			// When FuncCodeS is marked null the parameter is added with no Value set. The same
			// applies to p_identif just below.
			if(!tmessy.FuncCodeS.IsNull)
				myparam.Value = tmessy.FuncCode;
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_name",tmessy.Name);
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_code",tmessy.Code);
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_type",tmessy.Type);
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_identif",OracleDbType.Int32);
			if(!tmessy.IdentifS.IsNull)
				myparam.Value = tmessy.Identif;
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_query",tmessy.Query);
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_desc",tmessy.Description);
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_operation",OracleDbType.Int32);
			myparam.Value = 2;
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_rowid","");
			myparam.Direction = ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_ofFormats",OracleDbType.RefCursor);
			myparam.Direction = ParameterDirection.Output;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_v_Mode",OracleDbType.Int32);
			// operationMode becomes p_v_Mode: true gives 1 and false gives 0. Redact and Delete
			// use the same mapping.
			if(operationMode)
				myparam.Value = 1;
			else
				myparam.Value = 0;
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);	
			oracleComm.InitialLONGFetchSize =65535;
			try
			{
				IRDataReader dataReader = oracleComm.ExecuteReader();
				while( dataReader.Read() )
				{
					// Each returned row overwrites tmessy.Rowid before the duplicate check, so the
					// Rowid the procedure gives back decides whether the entry is added.
					tmessy.Rowid = dataReader["X06ROWID"].ToString();

					bool bl = false;
					for(int j=0;j<SLTreeNodes.Count;j++)
						if(tmessy.Rowid.Equals(((StructMessageOfFile)SLTreeNodes.GetByIndex(j)).Rowid))
							bl = true;
					if(!bl)
					{
						// Uses the same lowest-free-key rule as the Read overloads.
						int i=0;
						for(;i<SLTreeNodes.Count;i++)
						{
							if(SLTreeNodes[i] == null)
								break;
						}
						SLTreeNodes.Add(i,tmessy);
					}

				}	
			}
			finally
			{
				oracleComm.Dispose();
			}
		}

		/// <summary>
		/// Calls TestedProcAlgFFilesUD with p_operation 3 and every field of tmessy, with p_rowid
		/// naming the row. This call has no p_ofFormats parameter and reads no result, and the
		/// in-memory list is left unchanged.
		/// </summary>
		public void Redact(StructMessageOfFile tmessy, CYDALIXConnection oracleCon, bool operationMode)
		{	
			CYDALIXCommand oracleComm = new CYDALIXCommand("RFILE_MANAGER.TestedProcAlgFFilesUD", oracleCon);	
			oracleComm.CommandType = CommandType.StoredProcedure;
			OracleParameter myparam = new OracleParameter("p_number",tmessy.Ftype);
			myparam.Direction = ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_algform",tmessy.Aform);
			myparam.Direction = ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_funccode",OracleDbType.Int32);
			// When FuncCodeS is marked null the parameter carries no value, as in Add. The same
			// rule applies to p_identif below.
			if(!tmessy.FuncCodeS.IsNull)
				myparam.Value = tmessy.FuncCode;
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_name",tmessy.Name);
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_code",tmessy.Code);
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_type",tmessy.Type);
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_identif",OracleDbType.Int32);
			if(!tmessy.IdentifS.IsNull)
				myparam.Value = tmessy.Identif;
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_query",tmessy.Query);
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_desc",tmessy.Description);
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_operation",OracleDbType.Int32);
			myparam.Value = 3;
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			// The Rowid is the only link between tmessy and the database row, so it must be the
			// one that Read or Add stored.
			myparam = new OracleParameter("p_rowid",tmessy.Rowid);
			myparam.Direction = ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(myparam);
			// Uses the same true-to-1, false-to-0 mapping for p_v_Mode as Add.
			myparam = new OracleParameter("p_v_Mode",OracleDbType.Int32);
			if(operationMode)
				myparam.Value = 1;
			else
				myparam.Value = 0;
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);	
			oracleComm.InitialLONGFetchSize =65535;
			try
			{
				oracleComm.ExecuteNonQuery();
			}
			finally
			{
				oracleComm.Dispose();
			}
		}

		/// <summary>
		/// Calls TestedProcAlgFFilesUD with p_operation 4. Only tmessy.Rowid is sent, and every
		/// other input is an empty string or 0.
		/// </summary>
		public void Delete(StructMessageOfFile tmessy, CYDALIXConnection oracleCon, bool operationMode)
		{	
			CYDALIXCommand oracleComm = new CYDALIXCommand("RFILE_MANAGER.TestedProcAlgFFilesUD", oracleCon);	
			oracleComm.CommandType = CommandType.StoredProcedure;
			OracleParameter myparam = new OracleParameter("p_number","");
			myparam.Direction = ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_algform","");
			myparam.Direction = ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_funccode",OracleDbType.Int32);
			myparam.Value = 0;
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_name","");
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_code","");
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_type","");
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_identif",OracleDbType.Int32);
			myparam.Value = 0;
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_query","");
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_desc","");
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_operation",OracleDbType.Int32);
			myparam.Value = 4;
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			// This Rowid both selects the database row and finds the list entry to remove
			// afterwards.
			myparam = new OracleParameter("p_rowid",tmessy.Rowid);
			myparam.Direction = ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(myparam);
			myparam = new OracleParameter("p_v_Mode",OracleDbType.Int32);
			if(operationMode)
				myparam.Value = 1;
			else
				myparam.Value = 0;
			myparam.Direction = ParameterDirection.Input;
			oracleComm.Parameters.Add(myparam);
			oracleComm.InitialLONGFetchSize =65535;
			try
			{
				oracleComm.ExecuteNonQuery();	
				// The entry leaves the list only when the procedure call succeeds.
				int index = GetIndex(tmessy.Rowid);
				// GetIndex returns a position, which is what RemoveAt expects. For example, with
				// keys 0 and 2 held, the entry under key 2 is at position 1 and is removed with
				// RemoveAt(1). A Rowid that is not held leaves the list unchanged.
				if(index != -1)
					SLTreeNodes.RemoveAt(index);
			}
			finally
			{
				oracleComm.Dispose();
			}
		}
	
		/// <summary>
		/// Empties only the in-memory list and makes no database call. After this, the next added
		/// entry gets key 0 again.
		/// </summary>
		public void ClearTree()
		{
			SLTreeNodes.Clear();
		}
		#endregion		
		#endregion
	}
}

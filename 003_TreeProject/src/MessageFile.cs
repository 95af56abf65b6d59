/*
 * Keeps an in-memory, integer-keyed SortedList of StructContMessage records in step with two
 * Oracle stored procedures in the RFILE_MANAGER package. The three Read overloads and Add call
 * TestedProcAlgFCFilesSI, walk the returned cursor, build a record from each row and append only
 * records whose Rowid is not already held. Redact and Delete call TestedProcAlgFCFilesUD, and only
 * Delete then changes the list. Rowid is the identity used for every lookup and duplicate check,
 * while the SortedList key is just a slot number: the lowest unused integer at the moment of
 * insertion. Each method builds and disposes its own command on the connection it is given.
 */
using System;
using System.Collections;
using System.Data;
using QUARATOR.RBase;
using QUARATOR.CYDALIX;
using QUARATOR.Core;
using Oracle.DataAccess.Client;
using QUARATOR.Common;

namespace TreeProject
{
	public class MessageFile
	{
		/// <summary>
		/// Keys are int slot numbers picked by the slot search in Read and Add, and values are
		/// StructContMessage records. SortedList orders entries by key, so positions and keys line
		/// up until Delete leaves a gap. Example: keys 0,1,2; deleting position 1 leaves keys 0,2;
		/// the next new record gets key 1 and sits at position 1, not at the end.
		/// </summary>
		private SortedList		SLTreeNodes;

		/// <summary>
		/// Number of records held locally, which is not necessarily the number of rows in the
		/// database.
		/// </summary>
		public int CountMessage
		{
			get{return SLTreeNodes.Count;}
		}

		public MessageFile()
		{
			SLTreeNodes  = new SortedList();
		}

		/// <summary>
		/// index is a position in key order, from 0 to CountMessage-1, not a slot key; SortedList
		/// throws ArgumentOutOfRangeException outside that range.
		/// </summary>
		public StructContMessage GetByIndex(int index)
		{
			return (StructContMessage)SLTreeNodes.GetByIndex(index);
		}

		/// <summary>
		/// Empties only the local list; no database call is made. Call it before a Read when a
		/// fresh load is wanted, since the Read methods only append.
		/// </summary>
		public void ClearTree()
		{
			SLTreeNodes.Clear();
		}

		/// <summary>
		/// Linear search by Rowid that returns the first match in key order.
		/// </summary>
		public StructContMessage GetByRowid(string rowid)
		{
			// On a miss the caller gets this new, empty record instead of null, so a miss has to
			// be detected from its fields, not by a null check.
			StructContMessage notFound = new StructContMessage();
			for(int i = 0; i<this.SLTreeNodes.Count; i++)
			{
				StructContMessage struc = (StructContMessage)this.SLTreeNodes.GetByIndex(i);
				if(struc.Rowid.Equals(rowid))
					return struc; 
			}
			return notFound;
		}

		/// <summary>
		/// Returns the position, not the slot key, so the result fits GetByIndex and
		/// SortedList.RemoveAt; -1 means no match. The argument is the receiver of Equals, so rowid
		/// must not be null.
		/// </summary>
		public int GetIndex(string rowid)
		{
			StructContMessage str;
			for(int i = 0; i < this.SLTreeNodes.Count; i++)
			{
				str = (StructContMessage)this.SLTreeNodes.GetByIndex(i);
				if(rowid.Equals(str.Rowid))
					return i;
			}
			return  -1;
		}
 
		
		/// <summary>
		/// Loads the rows matching algform and number by passing p_operation 0 and p_v_Mode 0, then
		/// appends every record whose Rowid is new. Existing entries are never replaced or removed,
		/// so calling it twice with different arguments accumulates both result sets.
		/// </summary>
		public void Read(string algform, string number, CYDALIXConnection oracleCon)
		{
			// All three Read overloads and Add use this same procedure and differ only in the
			// values they bind; the parameter list is built in the same order in each.
			CYDALIXCommand oracleComm = new CYDALIXCommand("RFILE_MANAGER.TestedProcAlgFCFilesSI", oracleCon);
	
			oracleComm.CommandType = CommandType.StoredProcedure;
			OracleParameter p_number = new OracleParameter("p_number", number);
			p_number.Direction = System.Data.ParameterDirection.Input;
			oracleComm.Parameters.Add(p_number);

			// These InputOutput parameters start empty and their returned values are never read
			// back; results come only through the p_ofMessages cursor.
			OracleParameter p_name = new OracleParameter("p_name", "");
			p_name.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_name);

			OracleParameter p_algform = new OracleParameter("p_algform", algform);
			p_algform.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_algform);

			OracleParameter p_formatCode = new OracleParameter("p_formatCode", "");
			p_formatCode.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_formatCode);

			// Unlike the other Read overloads, p_funcCode and p_identifCode get no Value here.
			OracleParameter p_funcCode = new OracleParameter("p_funcCode", OracleDbType.Decimal);
			p_funcCode.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_funcCode);

			OracleParameter p_identifCode = new OracleParameter("p_identifCode", OracleDbType.Decimal);
			p_identifCode.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_identifCode);

			OracleParameter p_typeCPr = new OracleParameter("p_typeCPr", "");
			p_typeCPr.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_typeCPr);

			OracleParameter p_query = new OracleParameter("p_query", "");
			p_query.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_query);

		    OracleParameter p_rowid = new OracleParameter("p_rowid", "");
		    p_rowid.Direction = System.Data.ParameterDirection.InputOutput;
		    oracleComm.Parameters.Add(p_rowid);

			OracleParameter p_operation = new OracleParameter("p_operation",  OracleDbType.Decimal);
			p_operation.Value = 0;
			p_operation.Direction = System.Data.ParameterDirection.Input;
			oracleComm.Parameters.Add(p_operation);

			// The ref cursor returned through this parameter is what ExecuteReader below iterates.
			OracleParameter p_ofMessages = new OracleParameter("p_ofMessages",  OracleDbType.RefCursor);
			p_ofMessages.Direction = System.Data.ParameterDirection.Output;
			oracleComm.Parameters.Add(p_ofMessages);

			OracleParameter p_v_Mode = new OracleParameter("p_v_Mode",  OracleDbType.Decimal);
			p_v_Mode.Value = 0;
			p_v_Mode.Direction = System.Data.ParameterDirection.Input;
			oracleComm.Parameters.Add(p_v_Mode);

			// Lets the reader pull up to 65535 characters of any LONG column in its first fetch.
			oracleComm.InitialLONGFetchSize = 65535;

			try
			{
				IRDataReader dataReader = oracleComm.ExecuteReader();
				while(dataReader.Read())
				{
					StructContMessage messy;
					messy = new StructContMessage();
					// DBNull.ToString() yields an empty string, so a database null and an empty
					// string are treated alike: the field keeps its default.
					if (!dataReader["X07DSCR"].ToString().Equals(""))
						messy.Name = dataReader["X07DSCR"].ToString();
					if(!dataReader["X07TOFT"].ToString().Equals(""))
						messy.Aform = dataReader["X07TOFT"].ToString();
					if(!dataReader["X07FLTP"].ToString().Equals(""))
						messy.Ftype = dataReader["X07FLTP"].ToString();
					if (!dataReader["X07ESH9"].ToString().Equals(""))
						messy.TypeCPr = dataReader["X07ESH9"].ToString();
					if(!dataReader["X07MDEF"].ToString().Equals(""))
						messy.Query = dataReader["X07MDEF"].ToString();
					if (!dataReader["X07FRCD"].ToString().Equals(""))
						messy.Code = dataReader["X07FRCD"].ToString();
								
					// int.Parse throws on text such as "2.5" or on values beyond Int32 range. That
					// ends the load partway, with records from earlier rows already in the list;
					// the finally block still disposes the command.
					if (!dataReader["X07FFUN"].ToString().Equals(""))
						messy.FuncCode = int.Parse(dataReader["X07FFUN"].ToString());
					else
						messy.FuncCodeS.IsNull = true;
					if (!dataReader["X07IDEN"].ToString().Equals(""))
						messy.Identif = int.Parse(dataReader["X07IDEN"].ToString());
					else
						messy.IdentifS.IsNull = true;
					// When X07ROWID is empty the record keeps its default Rowid, and the duplicate
					// check below compares that default.
					if(!dataReader["X07ROWID"].ToString().Equals(""))
						messy.Rowid = dataReader["X07ROWID"].ToString();

					// Scans every held record without stopping early, so each row costs a full
					// pass and a load of n rows is quadratic in the list size.
					bool poisk = false;
					for(int i = 0; i<this.SLTreeNodes.Count; i++)
					{
						if(messy.Rowid.Equals(((StructContMessage)this.SLTreeNodes.GetByIndex(i)).Rowid))
							poisk = true;
					}
					if(!poisk)
					{
						// Finds the lowest integer key not in use, checking 0 up to Count.
						// Example: keys {0,1,3} with Count 3: y=0 and y=1 are present, y=2 is
						// missing, so the record goes in at key 2. With no gaps the loop ends at
						// y=Count, which is always free.
						int y=0 ;
						for(;y<SLTreeNodes.Count; y++)
							if(SLTreeNodes[y]==null) break;
						SLTreeNodes.Add(y,messy);
					}
				}
				dataReader.Close();
			}
			finally
			{
				((RDisposableObject)oracleComm).Dispose();
			}
		}

		/// <summary>
		/// Reads the row whose Rowid matches messy1.Rowid by passing p_operation 1. Only the rowid
		/// comes from messy1; its other fields are ignored.
		/// </summary>
		public StructContMessage Read(StructContMessage messy1, CYDALIXConnection oracleCon)
		{
			CYDALIXCommand oracleComm = new CYDALIXCommand("RFILE_MANAGER.TestedProcAlgFCFilesSI", oracleCon);
	
			oracleComm.CommandType = CommandType.StoredProcedure;
			OracleParameter p_number = new OracleParameter("p_number", "");
			p_number.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_number);

			OracleParameter p_name = new OracleParameter("p_name", "");
			p_name.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_name);

			OracleParameter p_algform = new OracleParameter("p_algform", "");
			p_algform.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_algform);

			OracleParameter p_formatCode = new OracleParameter("p_formatCode", "");
			p_formatCode.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_formatCode);

			OracleParameter p_funcCode = new OracleParameter("p_funcCode", OracleDbType.Decimal);
			p_funcCode.Value = 0;
			p_funcCode.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_funcCode);

			OracleParameter p_identifCode = new OracleParameter("p_identifCode", OracleDbType.Decimal);
			p_identifCode.Value = 0;
			p_identifCode.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_identifCode);

			OracleParameter p_typeCPr = new OracleParameter("p_typeCPr", "");
			p_typeCPr.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_typeCPr);

			OracleParameter p_query = new OracleParameter("p_query", "");
			p_query.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_query);

			// Default result, kept when the cursor yields no rows.
			StructContMessage readRow = new StructContMessage();
		    OracleParameter p_rowid = new OracleParameter("p_rowid", messy1.Rowid);
		    p_rowid.Direction = System.Data.ParameterDirection.InputOutput;
		    oracleComm.Parameters.Add(p_rowid);

			OracleParameter p_operation = new OracleParameter("p_operation",  OracleDbType.Decimal);
			p_operation.Value = 1;
			p_operation.Direction = System.Data.ParameterDirection.Input;
			oracleComm.Parameters.Add(p_operation);

			OracleParameter p_ofMessages = new OracleParameter("p_ofMessages",  OracleDbType.RefCursor);
			p_ofMessages.Direction = System.Data.ParameterDirection.Output;
			oracleComm.Parameters.Add(p_ofMessages);

			OracleParameter p_v_Mode = new OracleParameter("p_v_Mode",  OracleDbType.Decimal);
			p_v_Mode.Value = 0;
			p_v_Mode.Direction = System.Data.ParameterDirection.Input;
			oracleComm.Parameters.Add(p_v_Mode);

			oracleComm.InitialLONGFetchSize = 65535;

			try
			{
				// The procedure runs twice: once here with its results discarded, then again in
				// ExecuteReader, whose cursor is the one read.
				oracleComm.ExecuteNonQuery();
				IRDataReader dataReader = oracleComm.ExecuteReader();
				while(dataReader.Read())
				{
					StructContMessage messy;
					messy = new StructContMessage();
					if (!dataReader["X07DSCR"].ToString().Equals(""))
						messy.Name = dataReader["X07DSCR"].ToString();
					if(!dataReader["X07TOFT"].ToString().Equals(""))
						messy.Aform = dataReader["X07TOFT"].ToString();
					if(!dataReader["X07FLTP"].ToString().Equals(""))
						messy.Ftype = dataReader["X07FLTP"].ToString();
					if (!dataReader["X07ESH9"].ToString().Equals(""))
						messy.TypeCPr = dataReader["X07ESH9"].ToString();
					if(!dataReader["X07MDEF"].ToString().Equals(""))
						messy.Query = dataReader["X07MDEF"].ToString();
					if (!dataReader["X07FRCD"].ToString().Equals(""))
						messy.Code = dataReader["X07FRCD"].ToString();
								
					if (!dataReader["X07FFUN"].ToString().Equals(""))
						messy.FuncCode = int.Parse(dataReader["X07FFUN"].ToString());
					else
					{
						messy.FuncCodeS.IsNull = true;
					}
					if (!dataReader["X07IDEN"].ToString().Equals(""))
						messy.Identif = int.Parse(dataReader["X07IDEN"].ToString());
					else
					{
						messy.IdentifS.IsNull = true;
					}
					if(!dataReader["X07ROWID"].ToString().Equals(""))
						messy.Rowid = dataReader["X07ROWID"].ToString();

					bool poisk = false;
					for(int i = 0; i<this.SLTreeNodes.Count; i++)
						if(messy.Rowid.Equals(((StructContMessage)this.SLTreeNodes.GetByIndex(i)).Rowid))
							poisk = true;
					if(!poisk)
					{
						int y=0 ;
						for(;y<SLTreeNodes.Count; y++)
						    if(SLTreeNodes[y]==null) break;
						SLTreeNodes.Add(y,messy);
					}
					// Re-fetched from the list rather than taken from messy, so when the row was
					// already held, the held record is returned. With several rows, the last one
					// wins.
					readRow = GetByRowid(messy.Rowid);
				}
				dataReader.Close();
			}
			finally
			{
				((RDisposableObject)oracleComm).Dispose();
			}
			// Returns the list entry holding the last row read, whether it was newly added or
			// already present. When no row was read, a freshly constructed StructContMessage is
			// returned.
			return readRow;
		}

		/// <summary>
		/// Loads all rows for algForm by passing p_operation 10, with number left empty, and
		/// appends new records just as the other Read overloads do.
		/// </summary>
		public void Read(string algForm, CYDALIXConnection oracleCon)
		{
			CYDALIXCommand oracleComm = new CYDALIXCommand("RFILE_MANAGER.TestedProcAlgFCFilesSI", oracleCon);
	
			oracleComm.CommandType = CommandType.StoredProcedure;
			OracleParameter p_number = new OracleParameter("p_number", "");
			p_number.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_number);

			OracleParameter p_name = new OracleParameter("p_name", "");
			p_name.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_name);

			OracleParameter p_algform = new OracleParameter("p_algform", algForm);
			p_algform.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_algform);

			OracleParameter p_formatCode = new OracleParameter("p_formatCode", "");
			p_formatCode.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_formatCode);

			OracleParameter p_funcCode = new OracleParameter("p_funcCode", OracleDbType.Decimal);
			p_funcCode.Value = 0;
			p_funcCode.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_funcCode);

			OracleParameter p_identifCode = new OracleParameter("p_identifCode", OracleDbType.Decimal);
			p_identifCode.Value = 0;
			p_identifCode.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_identifCode);

			OracleParameter p_typeCPr = new OracleParameter("p_typeCPr", "");
			p_typeCPr.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_typeCPr);

			OracleParameter p_query = new OracleParameter("p_query", "");
			p_query.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_query);

			OracleParameter p_rowid = new OracleParameter("p_rowid", "");
			p_rowid.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_rowid);

			OracleParameter p_operation = new OracleParameter("p_operation",  OracleDbType.Decimal);
			p_operation.Value = 10;
			p_operation.Direction = System.Data.ParameterDirection.Input;
			oracleComm.Parameters.Add(p_operation);

			OracleParameter p_ofMessages = new OracleParameter("p_ofMessages",  OracleDbType.RefCursor);
			p_ofMessages.Direction = System.Data.ParameterDirection.Output;
			oracleComm.Parameters.Add(p_ofMessages);

			OracleParameter p_v_Mode = new OracleParameter("p_v_Mode",  OracleDbType.Decimal);
			p_v_Mode.Value = 0;
			p_v_Mode.Direction = System.Data.ParameterDirection.Input;
			oracleComm.Parameters.Add(p_v_Mode);

			oracleComm.InitialLONGFetchSize = 65535;

			try
			{
				// As in the rowid overload, the procedure is executed once without reading and
				// again for the cursor.
				oracleComm.ExecuteNonQuery();
				IRDataReader dataReader = oracleComm.ExecuteReader();
				while(dataReader.Read())
				{
					StructContMessage messy;
					messy = new StructContMessage();
					if (!dataReader["X07DSCR"].ToString().Equals(""))
						messy.Name = dataReader["X07DSCR"].ToString();
					if(!dataReader["X07TOFT"].ToString().Equals(""))
						messy.Aform = dataReader["X07TOFT"].ToString();
					if(!dataReader["X07FLTP"].ToString().Equals(""))
						messy.Ftype = dataReader["X07FLTP"].ToString();
					if (!dataReader["X07ESH9"].ToString().Equals(""))
						messy.TypeCPr = dataReader["X07ESH9"].ToString();
					if(!dataReader["X07MDEF"].ToString().Equals(""))
						messy.Query = dataReader["X07MDEF"].ToString();
					if (!dataReader["X07FRCD"].ToString().Equals(""))
						messy.Code = dataReader["X07FRCD"].ToString();
								
					if (!dataReader["X07FFUN"].ToString().Equals(""))
						messy.FuncCode = int.Parse(dataReader["X07FFUN"].ToString());
					else
						messy.FuncCodeS.IsNull = true;
					if (!dataReader["X07IDEN"].ToString().Equals(""))
						messy.Identif = int.Parse(dataReader["X07IDEN"].ToString());
					else
						messy.IdentifS.IsNull = true;
					if(!dataReader["X07ROWID"].ToString().Equals(""))
						messy.Rowid = dataReader["X07ROWID"].ToString();

					bool poisk = false;
					for(int i = 0; i<this.SLTreeNodes.Count; i++)
						if(messy.Rowid.Equals(((StructContMessage)SLTreeNodes.GetByIndex(i)).Rowid))
							poisk = true;
					if(!poisk)
					{
						int y=0 ;
						for(;y<SLTreeNodes.Count; y++)
							if(SLTreeNodes[y]==null) break;
						SLTreeNodes.Add(y,messy);
					}
				}
				dataReader.Close();
			}
			finally
			{
				((RDisposableObject)oracleComm).Dispose();
			}
		}

		/// <summary>
		/// Inserts messy1 through the SI procedure with p_operation 2. Each cursor row returned
		/// supplies an X07ROWID, which is written to messy1.Rowid before the duplicate check. When
		/// no row comes back, nothing is added locally and Rowid is unchanged.
		/// </summary>
		public void Add(StructContMessage messy1, CYDALIXConnection oracleCon, bool operationMode)
		{
			CYDALIXCommand oracleComm = new CYDALIXCommand("RFILE_MANAGER.TestedProcAlgFCFilesSI", oracleCon);
	
			oracleComm.CommandType = CommandType.StoredProcedure;
			// p_number is bound to Ftype here, the field the Read methods fill from X07FLTP.
			OracleParameter p_number = new OracleParameter("p_number", messy1.Ftype);
			p_number.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_number);

			OracleParameter p_name = new OracleParameter("p_name", messy1.Name);
			p_name.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_name);

			OracleParameter p_algform = new OracleParameter("p_algform", messy1.Aform);
			p_algform.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_algform);

			OracleParameter p_formatCode = new OracleParameter("p_formatCode", messy1.Code);
			p_formatCode.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_formatCode);

			OracleParameter p_funcCode = new OracleParameter("p_funcCode", OracleDbType.Decimal);
			// When the IsNull flag is raised, the Value is left unset instead of being given a
			// number.
			if(!messy1.FuncCodeS.IsNull)
				p_funcCode.Value = messy1.FuncCode;
			p_funcCode.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_funcCode);

			OracleParameter p_identifCode = new OracleParameter("p_identifCode", OracleDbType.Decimal);
			if(!messy1.IdentifS.IsNull)
				p_identifCode.Value = messy1.Identif;
			p_identifCode.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_identifCode);

			OracleParameter p_typeCPr = new OracleParameter("p_typeCPr", messy1.TypeCPr);
			p_typeCPr.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_typeCPr);

			OracleParameter p_query = new OracleParameter("p_query", messy1.Query);
			p_query.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_query);

			// Rowid starts empty; the new value comes back only through the cursor.
			OracleParameter p_rowid = new OracleParameter("p_rowid", "");
			p_rowid.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_rowid);

			OracleParameter p_operation = new OracleParameter("p_operation",  OracleDbType.Decimal);
			p_operation.Value = 2;
			p_operation.Direction = System.Data.ParameterDirection.Input;
			oracleComm.Parameters.Add(p_operation);

			OracleParameter p_ofMessages = new OracleParameter("p_ofMessages",  OracleDbType.RefCursor);
			p_ofMessages.Direction = System.Data.ParameterDirection.Output;
			oracleComm.Parameters.Add(p_ofMessages);

			OracleParameter p_v_Mode = new OracleParameter("p_v_Mode",  OracleDbType.Decimal);
			// operationMode maps to 1 or 0; the Read methods always send 0.
			if(operationMode)
				p_v_Mode.Value = 1;
			else
				p_v_Mode.Value = 0;
			p_v_Mode.Direction = System.Data.ParameterDirection.Input;
			oracleComm.Parameters.Add(p_v_Mode);

			oracleComm.InitialLONGFetchSize = 65535;

			try
			{
				IRDataReader dataReader = oracleComm.ExecuteReader();
				while(dataReader.Read())
				{
					// No empty check here, unlike the Read methods, so an empty or null X07ROWID
					// becomes an empty Rowid.
					messy1.Rowid = dataReader["X07ROWID"].ToString();
					
					bool poisk = false;
					for(int i = 0; i<this.SLTreeNodes.Count; i++)
						if(messy1.Rowid.Equals(((StructContMessage)SLTreeNodes.GetByIndex(i)).Rowid))
							poisk = true;
					if(!poisk)
					{
						int y=0 ;
						for(;y<SLTreeNodes.Count; y++)
							if(SLTreeNodes[y]==null) break;
						SLTreeNodes.Add(y,messy1);
					}
				}
				dataReader.Close();
			}
			finally
			{
				((RDisposableObject)oracleComm).Dispose();
			}
		}

		/// <summary>
		/// Updates the database row identified by messy1.Rowid with all of messy1's fields through
		/// the UD procedure with p_operation 3. SLTreeNodes is not touched, so held records change
		/// only through a later Read or the caller.
		/// </summary>
		public void Redact(StructContMessage messy1, CYDALIXConnection oracleCon, bool operationMode)
		{
			// The UD procedure takes no p_ofMessages parameter, so its list has one parameter
			// fewer than the SI calls.
			CYDALIXCommand oracleComm = new CYDALIXCommand("RFILE_MANAGER.TestedProcAlgFCFilesUD", oracleCon);
	
			oracleComm.CommandType = CommandType.StoredProcedure;
			OracleParameter p_number = new OracleParameter("p_number", messy1.Ftype);
			p_number.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_number);

			OracleParameter p_name = new OracleParameter("p_name", messy1.Name);
			p_name.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_name);

			OracleParameter p_algform = new OracleParameter("p_algform", messy1.Aform);
			p_algform.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_algform);

			OracleParameter p_formatCode = new OracleParameter("p_formatCode", messy1.Code);
			p_formatCode.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_formatCode);

			OracleParameter p_funcCode = new OracleParameter("p_funcCode", OracleDbType.Decimal);
			if(!messy1.FuncCodeS.IsNull)
				p_funcCode.Value = messy1.FuncCode;
			p_funcCode.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_funcCode);

			OracleParameter p_identifCode = new OracleParameter("p_identifCode", OracleDbType.Decimal);
			if(!messy1.IdentifS.IsNull)
				p_identifCode.Value = messy1.Identif;
			p_identifCode.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_identifCode);

			OracleParameter p_typeCPr = new OracleParameter("p_typeCPr", messy1.TypeCPr);
			p_typeCPr.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_typeCPr);

			OracleParameter p_query = new OracleParameter("p_query", messy1.Query);
			p_query.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_query);

			// The only parameter that identifies which row is updated.
			OracleParameter p_rowid= new OracleParameter("p_rowid", messy1.Rowid);
			p_rowid.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_rowid);

			OracleParameter p_operation = new OracleParameter("p_operation",  OracleDbType.Decimal); 
			p_operation.Value = 3;
			p_operation.Direction = System.Data.ParameterDirection.Input;
			oracleComm.Parameters.Add(p_operation);

			OracleParameter p_v_Mode = new OracleParameter("p_v_Mode",  OracleDbType.Decimal);
			if(operationMode)
				p_v_Mode.Value = 1;
			else
				p_v_Mode.Value = 0;
			p_v_Mode.Direction = System.Data.ParameterDirection.Input;
			oracleComm.Parameters.Add(p_v_Mode);

			oracleComm.InitialLONGFetchSize = 65535;

			try
			{
				// No cursor is read; any values the procedure puts into the InputOutput parameters
				// are ignored.
				oracleComm.ExecuteNonQuery();
			}
			finally
			{
				((RDisposableObject)oracleComm).Dispose();
			}
		}

		/// <summary>
		/// Deletes the database row with messy1.Rowid through the UD procedure with p_operation 4,
		/// then drops the matching local record. Only Rowid and operationMode come from the caller;
		/// the other parameters are fixed placeholders.
		/// </summary>
		public void Delete(StructContMessage messy1, CYDALIXConnection oracleCon, bool operationMode)
		{
			CYDALIXCommand oracleComm = new CYDALIXCommand("RFILE_MANAGER.TestedProcAlgFCFilesUD", oracleCon);
	
			oracleComm.CommandType = CommandType.StoredProcedure;
			OracleParameter p_number = new OracleParameter("p_number", "");
			p_number.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_number);

			OracleParameter p_name = new OracleParameter("p_name", "");
			p_name.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_name);

			OracleParameter p_algform = new OracleParameter("p_algform", "");
			p_algform.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_algform);

			OracleParameter p_formatCode = new OracleParameter("p_formatCode", "");
			p_formatCode.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_formatCode);

			OracleParameter p_funcCode = new OracleParameter("p_funcCode", OracleDbType.Decimal);
			p_funcCode.Value = 0;
			p_funcCode.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_funcCode);

			OracleParameter p_identifCode = new OracleParameter("p_identifCode", OracleDbType.Decimal);
			p_identifCode.Value = 0;
			p_identifCode.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_identifCode);

			OracleParameter p_typeCPr = new OracleParameter("p_typeCPr", "");
			p_typeCPr.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_typeCPr);

			OracleParameter p_query = new OracleParameter("p_query", "");
			p_query.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_query);

			OracleParameter p_rowid= new OracleParameter("p_rowid",  messy1.Rowid);
			p_rowid.Direction = System.Data.ParameterDirection.InputOutput;
			oracleComm.Parameters.Add(p_rowid);

			OracleParameter p_operation = new OracleParameter("p_operation",  OracleDbType.Decimal);
			p_operation.Value = 4;
			p_operation.Direction = System.Data.ParameterDirection.Input;
			oracleComm.Parameters.Add(p_operation);

			OracleParameter p_v_Mode = new OracleParameter("p_v_Mode",  OracleDbType.Decimal);
			if(operationMode)
				p_v_Mode.Value = 1;
			else
				p_v_Mode.Value = 0;
			p_v_Mode.Direction = System.Data.ParameterDirection.Input;
			oracleComm.Parameters.Add(p_v_Mode);

			oracleComm.InitialLONGFetchSize = 65535;

			try
			{
				oracleComm.ExecuteNonQuery();
				// The removal runs only after the procedure succeeds. RemoveAt takes a position,
				// and GetIndex supplies one. The freed key becomes available to the next slot
				// search.
				int index = GetIndex(messy1.Rowid);
				// -1 means the record was not held locally; the database call has already run
				// either way.
				if(index!=-1)
					this.SLTreeNodes.RemoveAt(index);
			}
			finally
			{
				((RDisposableObject)oracleComm).Dispose();
				((RDisposableObject)oracleComm).Dispose();
			}
		}
	}
}

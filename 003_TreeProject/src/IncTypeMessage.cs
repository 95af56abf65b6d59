using System;
using System.Collections;
using System.Data;

using QUARATOR.CYDALIX;
using QUARATOR.Common;
using Oracle.DataAccess.Client;

namespace TreeProject
{
	/// <summary>
	/// The incoming message types of a form algorithm, keyed by insertion order: read, added and
	/// edited through the file manager's incoming message procedures. Algorithm, file type and
	/// identification code together are the key of a message type.
	/// </summary>
	public class IncTypeMessage
	{
		private SortedList SLTreeNodes;

		public IncTypeMessage()
		{
			SLTreeNodes = new SortedList();
		}

		public int CountMessage
		{
			get { return SLTreeNodes.Count; }
		}

		public StructIncMOfFile GetByIndex(int index)
		{
			return (StructIncMOfFile)SLTreeNodes.GetByIndex(index);
		}

		/// <summary>
		/// The cached message type with the row id, or null when none is cached.
		/// </summary>
		public StructIncMOfFile GetByRowid(string rowid)
		{
			for (int i = 0; i < SLTreeNodes.Count; i++)
			{
				StructIncMOfFile message = (StructIncMOfFile)SLTreeNodes.GetByIndex(i);
				if (message.Rowid == rowid)
					return message;
			}
			return null;
		}

		public bool isExisted(string aform, string ftype, string iden)
		{
			for (int i = 0; i < SLTreeNodes.Count; i++)
			{
				StructIncMOfFile message = (StructIncMOfFile)SLTreeNodes.GetByIndex(i);
				if (message.Aform == aform && message.Ftype == ftype && message.Iden == iden)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Replaces the cache with the message types of the algorithm.
		/// </summary>
		public void Read(string algform, CYDALIXConnection oracleCon)
		{
			SLTreeNodes.Clear();
			StructIncMOfFile key = new StructIncMOfFile();
			key.Aform = algform;
			CYDALIXCommand oracleComm = CreateCommand("RFILE_MANAGER.TestedProcIncMessagesS", key, 0, false, oracleCon);
			OracleParameter param = new OracleParameter("p_ofMessages", OracleDbType.RefCursor);
			param.Direction = ParameterDirection.Output;
			oracleComm.Parameters.Add(param);
			try
			{
				IRDataReader dataReader = oracleComm.ExecuteReader();
				while (dataReader.Read())
				{
					StructIncMOfFile message = new StructIncMOfFile();
					message.Aform = dataReader["X02TOFT"].ToString();
					message.Ftype = dataReader["X02FLTP"].ToString();
					message.Name = dataReader["X02DSCR"].ToString();
					message.Query = dataReader["X02IFLD"].ToString();
					message.Iden = dataReader["X02IDEN"].ToString();
					message.Numbquery = dataReader["X02SQLN"].ToString();
					message.Rowid = dataReader["X02ROWID"].ToString();
					SLTreeNodes.Add(SLTreeNodes.Count, message);
				}
				dataReader.Close();
			}
			finally
			{
				oracleComm.Dispose();
			}
		}

		/// <summary>
		/// Inserts the message type (operation 2) and caches it once the call has returned.
		/// </summary>
		public void Add(StructIncMOfFile message, CYDALIXConnection oracleCon, bool operationMode)
		{
			Change(message, 2, operationMode, oracleCon);
			SLTreeNodes.Add(SLTreeNodes.Count, message);
		}

		/// <summary>
		/// Updates the row of message.Rowid (operation 3) and the cached copy of it.
		/// </summary>
		public void Redact(StructIncMOfFile message, CYDALIXConnection oracleCon, bool operationMode)
		{
			Change(message, 3, operationMode, oracleCon);
			StructIncMOfFile cached = GetByRowid(message.Rowid);
			if (cached != null)
			{
				cached.Name = message.Name;
				cached.Query = message.Query;
				cached.Numbquery = message.Numbquery;
			}
		}

		private void Change(StructIncMOfFile message, int operation, bool operationMode, CYDALIXConnection oracleCon)
		{
			CYDALIXCommand oracleComm = CreateCommand("RFILE_MANAGER.TestedProcIncMessagesCh", message, operation, operationMode, oracleCon);
			try
			{
				oracleComm.ExecuteNonQuery();
			}
			finally
			{
				oracleComm.Dispose();
			}
		}

		private CYDALIXCommand CreateCommand(string procedure, StructIncMOfFile message, int operation, bool operationMode, CYDALIXConnection oracleCon)
		{
			CYDALIXCommand oracleComm = new CYDALIXCommand(procedure, oracleCon);
			oracleComm.CommandType = CommandType.StoredProcedure;
			oracleComm.Parameters.Add(new OracleParameter("p_algform", message.Aform));
			oracleComm.Parameters.Add(new OracleParameter("p_number", message.Ftype));
			oracleComm.Parameters.Add(new OracleParameter("p_name", message.Name));
			oracleComm.Parameters.Add(new OracleParameter("p_fields", message.Query));
			oracleComm.Parameters.Add(new OracleParameter("p_iden", message.Iden));
			oracleComm.Parameters.Add(new OracleParameter("p_numbQuery", message.Numbquery));
			oracleComm.Parameters.Add(new OracleParameter("p_rowid", message.Rowid));
			OracleParameter param = new OracleParameter("p_operation", OracleDbType.Decimal);
			param.Value = operation;
			oracleComm.Parameters.Add(param);
			param = new OracleParameter("p_v_Mode", OracleDbType.Decimal);
			param.Value = operationMode ? 1 : 0;
			oracleComm.Parameters.Add(param);
			oracleComm.InitialLONGFetchSize = 65535;
			return oracleComm;
		}
	}
}

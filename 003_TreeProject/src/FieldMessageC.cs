using System;
using System.Collections;
using System.Data;

using QUARATOR.CYDALIX;
using QUARATOR.Common;
using Oracle.DataAccess.Client;

namespace TreeProject
{
	/// <summary>
	/// The fields of messages: reads, adds, edits and deletes a field of a form algorithm through
	/// the file manager's field procedures, and lists the formats a field may take.
	/// </summary>
	public class FieldMessageC
	{
		#region Fields
		/// <summary>
		/// Number of fields found by the last Read.
		/// </summary>
		public int CountField { get { return SLTreeNodes.Count; } }

		/// <summary>
		/// Number of formats found by ReadFormatOfField.
		/// </summary>
		public int CountFFormat { get { return formats.Count; } }

		SortedList SLTreeNodes;
		ArrayList formats;
		#endregion

		public FieldMessageC()
		{
			SLTreeNodes = new SortedList();
			formats = new ArrayList();
		}

		public StrFields GetByIndex(int index)
		{
			return (StrFields)SLTreeNodes.GetByIndex(index);
		}

		public string GetFField(int index)
		{
			return (string)formats[index];
		}

		/// <summary>
		/// Reads the field of the algorithm with the identifier; with no such field an empty record
		/// that carries the algorithm and identifier is returned and CountField is 0.
		/// </summary>
		public StrFields Read(string algForm, string idenField, CYDALIXConnection oracleCon)
		{
			SLTreeNodes.Clear();
			StrFields empty = new StrFields();
			empty.AlgForm = algForm;
			empty.IdenField = idenField;
			empty.BlengthS.IsNull = true;
			empty.MinlengthS.IsNull = true;

			CYDALIXCommand oraCommand = CreateCommand("RFILE_MANAGER.TestedProcFieldsS", empty, 0, false, oracleCon);
			OracleParameter param = new OracleParameter("p_ofFields", OracleDbType.RefCursor);
			param.Direction = ParameterDirection.Output;
			oraCommand.Parameters.Add(param);
			try
			{
				IRDataReader reader = oraCommand.ExecuteReader();
				while (reader.Read())
				{
					StrFields field = new StrFields();
					field.AlgForm = reader["X03TOFT"].ToString();
					field.IdenField = reader["X03IDEN"].ToString();
					field.Description = reader["X03DESC"].ToString();
					field.DataType = reader["X03DTYP"].ToString();
					field.Tformat = reader["X03FRMT"].ToString();
					if (!reader["X03BLEN"].ToString().Equals(""))
						field.Blength = int.Parse(reader["X03BLEN"].ToString());
					else
						field.BlengthS.IsNull = true;
					if (!reader["X03MLEN"].ToString().Equals(""))
						field.Minlength = int.Parse(reader["X03MLEN"].ToString());
					else
						field.MinlengthS.IsNull = true;
					field.Property = reader["X03PROP"].ToString();
					SLTreeNodes.Add(SLTreeNodes.Count, field);
				}
				reader.Close();
			}
			finally
			{
				oraCommand.Dispose();
			}
			if (SLTreeNodes.Count != 0)
				return (StrFields)SLTreeNodes.GetByIndex(0);
			return empty;
		}

		public void Add(StrFields field, CYDALIXConnection oracleCon, bool operationMode)
		{
			Change(field, 2, operationMode, oracleCon);
		}

		public void Redact(StrFields field, CYDALIXConnection oracleCon, bool operationMode)
		{
			Change(field, 3, operationMode, oracleCon);
		}

		public void Delete(StrFields field, CYDALIXConnection oracleCon, bool operationMode)
		{
			Change(field, 4, operationMode, oracleCon);
		}

		/// <summary>
		/// Fills the list of formats a field may take (operation 1 of the select procedure).
		/// </summary>
		public void ReadFormatOfField(CYDALIXConnection oracleCon, bool operationMode)
		{
			formats.Clear();
			StrFields empty = new StrFields();
			empty.BlengthS.IsNull = true;
			empty.MinlengthS.IsNull = true;
			CYDALIXCommand oraCommand = CreateCommand("RFILE_MANAGER.TestedProcFieldsS", empty, 1, operationMode, oracleCon);
			OracleParameter param = new OracleParameter("p_ofFields", OracleDbType.RefCursor);
			param.Direction = ParameterDirection.Output;
			oraCommand.Parameters.Add(param);
			try
			{
				IRDataReader reader = oraCommand.ExecuteReader();
				while (reader.Read())
					formats.Add(reader["X03FRMT"].ToString());
				reader.Close();
			}
			finally
			{
				oraCommand.Dispose();
			}
		}

		private void Change(StrFields field, int operation, bool operationMode, CYDALIXConnection oracleCon)
		{
			CYDALIXCommand oraCommand = CreateCommand("RFILE_MANAGER.TestedProcFieldsCh", field, operation, operationMode, oracleCon);
			try
			{
				oraCommand.ExecuteNonQuery();
			}
			finally
			{
				oraCommand.Dispose();
			}
		}

		/// <summary>
		/// The field's values as the procedures' parameters; a null length goes out as null.
		/// Operation 0 selects a field, 1 the formats, 2 adds, 3 edits and 4 deletes.
		/// </summary>
		private CYDALIXCommand CreateCommand(string procedure, StrFields field, int operation, bool operationMode, CYDALIXConnection oracleCon)
		{
			CYDALIXCommand oraCommand = new CYDALIXCommand(procedure, oracleCon);
			oraCommand.CommandType = CommandType.StoredProcedure;
			oraCommand.Parameters.Add(new OracleParameter("p_algform", field.AlgForm));
			oraCommand.Parameters.Add(new OracleParameter("p_iden", field.IdenField));
			oraCommand.Parameters.Add(new OracleParameter("p_name", field.Description));
			oraCommand.Parameters.Add(new OracleParameter("p_dataType", field.DataType));
			oraCommand.Parameters.Add(new OracleParameter("p_format", field.Tformat));
			OracleParameter param = new OracleParameter("p_length", OracleDbType.Decimal);
			if (!field.BlengthS.IsNull)
				param.Value = field.Blength;
			oraCommand.Parameters.Add(param);
			param = new OracleParameter("p_minLength", OracleDbType.Decimal);
			if (!field.MinlengthS.IsNull)
				param.Value = field.Minlength;
			oraCommand.Parameters.Add(param);
			oraCommand.Parameters.Add(new OracleParameter("p_property", field.Property));
			param = new OracleParameter("p_operation", OracleDbType.Decimal);
			param.Value = operation;
			oraCommand.Parameters.Add(param);
			param = new OracleParameter("p_v_Mode", OracleDbType.Decimal);
			param.Value = operationMode ? 1 : 0;
			oraCommand.Parameters.Add(param);
			oraCommand.InitialLONGFetchSize = 65535;
			return oraCommand;
		}
	}
}

/*
 * Keeps an in-memory, insertion-ordered list of subfield records and moves them to and from an
 * Oracle database through two stored procedures: one that reads records and one that changes them.
 * Read runs the read procedure, appends every returned row to the list and hands back the last row
 * it added. Add, Redact and Delete each send one record to the change procedure, told apart by the
 * p_operation value (2, 3 or 4) and a 0/1 mode flag. Only Read and Add grow the list; Redact and
 * Delete leave it as it is. Each method builds, runs and disposes its own command on the
 * connection the caller passes in.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;

using QUARATOR.RBase;
using QUARATOR.CYDALIX;
using QUARATOR.Common;
using Oracle.DataAccess.Client;

namespace TreeProject
{
	public class Subfields
	{
        #region Fields
        /// <summary>
        /// Counts every record gathered by Read and Add on this instance so far, not just those
        /// from the latest call.
        /// </summary>
        public int CountField { get { return SLTreeNodes.Count; } }

        /// <summary>
        /// Keys are the list count at the moment of insertion (0, 1, 2, ...), and nothing here
        /// removes entries. Keys therefore never collide, and GetByIndex order is insertion order.
        /// </summary>
        SortedList SLTreeNodes;
        #endregion

        #region Constructors
        public Subfields() : base() {
            SLTreeNodes = new SortedList();
        }
        #endregion  
        
        /// <summary>
        /// The index is a position in insertion order, from 0 to CountField - 1. SortedList throws
        /// ArgumentOutOfRangeException outside that range.
        /// </summary>
        public StrSubFields GetByIndex(int index) {
            return (StrSubFields)SLTreeNodes.GetByIndex(index);
        }

        /// <summary>
        /// Calls the read procedure with p_operation 0, algForm and version as inputs, and reads
        /// its rows from the p_ofMessages cursor. The result is the last row this call appended, or
        /// an empty record whose VersionS is null when no rows came back.
        /// </summary>
        public StrSubFields Read(string algForm, string code, int version, CYDALIXConnection oracleCon)
        {
            string sql = "RFILE_MANAGER.TestedProcSubFieldsS";
            CYDALIXCommand oraCommand = new CYDALIXCommand(sql, oracleCon);
            oraCommand.CommandType = CommandType.StoredProcedure;

            OracleParameter param = new OracleParameter("p_code", "");
            param.Direction = ParameterDirection.InputOutput;
            oraCommand.Parameters.Add(param);
            param = new OracleParameter("p_version", OracleDbType.Decimal);
            param.Value = version;
            param.Direction = ParameterDirection.InputOutput;
            oraCommand.Parameters.Add(param);
            param = new OracleParameter("p_algform", algForm);
            param.Direction = ParameterDirection.InputOutput;
            oraCommand.Parameters.Add(param);
            param = new OracleParameter("p_name", "");
            param.Direction = ParameterDirection.InputOutput;
            oraCommand.Parameters.Add(param);
            param = new OracleParameter("p_fields", "");
            param.Direction = ParameterDirection.InputOutput;
            oraCommand.Parameters.Add(param);
            param = new OracleParameter("p_operation", OracleDbType.Decimal);
            param.Value = 0;
            param.Direction = ParameterDirection.Input;
            oraCommand.Parameters.Add(param);
            // This ref cursor output is the source of the rows the reader loop walks through.
            param = new OracleParameter("p_ofMessages", OracleDbType.RefCursor);
            param.Direction = ParameterDirection.Output;
            oraCommand.Parameters.Add(param);

            oraCommand.InitialLONGFetchSize = 65535;

            StrSubFields stru = new StrSubFields();
            // The list may already hold rows from earlier calls. Remembering the count here lets
            // the method tell whether this call added anything.
            int countBefore = SLTreeNodes.Count;

            try {
                oraCommand.ExecuteNonQuery();
                IRDataReader reader = oraCommand.ExecuteReader();
                while (reader.Read())
                {
                    StrSubFields tmpStruct = new StrSubFields();
                    // An empty column, including a database null (DBNull.ToString() gives ""),
                    // leaves the property at its default instead of assigning "".
                    if (!reader["X05TOFT"].ToString().Equals(""))
                        tmpStruct.AlgForm = reader["X05TOFT"].ToString();
                    if (!reader["X05FRCD"].ToString().Equals(""))
                        tmpStruct.Code = reader["X05FRCD"].ToString();
                    if (!reader["X05DESC"].ToString().Equals(""))
                        tmpStruct.Name = reader["X05DESC"].ToString();
                    if (!reader["X05IFLD"].ToString().Equals(""))
                        tmpStruct.FieldList = reader["X05IFLD"].ToString();
                    // Int32.Parse throws FormatException on non-integer text. The finally block
                    // still disposes the command, but rows read before the bad one stay in the
                    // list. An empty version marks VersionS as null instead.
                    if (!reader["X05ESG6"].ToString().Equals(""))
                        tmpStruct.Version = Int32.Parse(reader["X05ESG6"].ToString());
                    else
                        tmpStruct.VersionS.IsNull = true;

                    // Appended under key = current count, which keeps the keys consecutive.
                    SLTreeNodes.Add(SLTreeNodes.Count, tmpStruct);
                }
                reader.Close();
            } finally {
                oraCommand.Dispose();
            }

            // Example: the list held 3 rows and the procedure returned 2, so the count is now 5
            // and index 4 (the second new row) is returned.
            if (SLTreeNodes.Count > countBefore)
                stru = (StrSubFields)SLTreeNodes.GetByIndex(SLTreeNodes.Count - 1);
            else
            {
                // With no new rows, callers can detect "not found" by testing VersionS.IsNull on
                // the returned record.
                stru.VersionS.IsNull = true;
            }
            return stru;
        }

        /// <summary>
        /// Sends a new record to the change procedure with p_operation 2. p_v_Mode is 1 when
        /// operationMode is true and 0 otherwise.
        /// </summary>
        public void Add(StrSubFields fieldy1, CYDALIXConnection oracleCon, bool operationMode)
        {
            string sql = "RFILE_MANAGER.TestedProcSubFieldsCh";
            CYDALIXCommand oraCommand = new CYDALIXCommand(sql, oracleCon);
            oraCommand.CommandType = CommandType.StoredProcedure;

            OracleParameter param = new OracleParameter("p_code", fieldy1.Code);
            param.Direction = ParameterDirection.InputOutput;
            oraCommand.Parameters.Add(param);
            param = new OracleParameter("p_version", OracleDbType.Decimal);
            // When VersionS is null, no value is assigned, so p_version goes out without one.
            if (!fieldy1.VersionS.IsNull)
                param.Value = fieldy1.VersionS.value;
            param.Direction = ParameterDirection.InputOutput;
            oraCommand.Parameters.Add(param);
            param = new OracleParameter("p_algform", fieldy1.AlgForm);
            param.Direction = ParameterDirection.InputOutput;
            oraCommand.Parameters.Add(param);
            param = new OracleParameter("p_name", fieldy1.Name);
            param.Direction = ParameterDirection.InputOutput;
            oraCommand.Parameters.Add(param);
            param = new OracleParameter("p_fields", fieldy1.FieldList);
            param.Direction = ParameterDirection.InputOutput;
            oraCommand.Parameters.Add(param);
            param = new OracleParameter("p_operation", OracleDbType.Decimal);
            param.Value = 2;
            param.Direction = ParameterDirection.Input;
            oraCommand.Parameters.Add(param);
            param = new OracleParameter("p_v_Mode", OracleDbType.Decimal);
            if (operationMode)
                param.Value = 1;
            else
                param.Value = 0;
            param.Direction = ParameterDirection.Input;
            oraCommand.Parameters.Add(param);

            oraCommand.InitialLONGFetchSize = 65535;

            try {
                oraCommand.ExecuteNonQuery();
                // Runs only after ExecuteNonQuery returns without throwing. A failed call leaves
                // the list unchanged, and the command is disposed either way.
                SLTreeNodes.Add(SLTreeNodes.Count, fieldy1);
            } finally {
                oraCommand.Dispose();
            }
            
        }

        /// <summary>
        /// Same parameters as Add but with p_operation 3. It only writes to the database; a
        /// matching entry already in the list is not updated.
        /// </summary>
        public void Redact(StrSubFields fieldy1, CYDALIXConnection oracleCon, bool operationMode)
        {
            string sql = "RFILE_MANAGER.TestedProcSubFieldsCh";
            CYDALIXCommand oraCommand = new CYDALIXCommand(sql, oracleCon);
            oraCommand.CommandType = CommandType.StoredProcedure;

            OracleParameter param = new OracleParameter("p_code", fieldy1.Code);
            param.Direction = ParameterDirection.InputOutput;
            oraCommand.Parameters.Add(param);
            param = new OracleParameter("p_version", OracleDbType.Decimal);
            if (!fieldy1.VersionS.IsNull)
                param.Value = fieldy1.VersionS.value;
            param.Direction = ParameterDirection.InputOutput;
            oraCommand.Parameters.Add(param);
            param = new OracleParameter("p_algform", fieldy1.AlgForm);
            param.Direction = ParameterDirection.InputOutput;
            oraCommand.Parameters.Add(param);
            param = new OracleParameter("p_name", fieldy1.Name);
            param.Direction = ParameterDirection.InputOutput;
            oraCommand.Parameters.Add(param);
            param = new OracleParameter("p_fields", fieldy1.FieldList);
            param.Direction = ParameterDirection.InputOutput;
            oraCommand.Parameters.Add(param);
            param = new OracleParameter("p_operation", OracleDbType.Decimal);
            param.Value = 3;
            param.Direction = ParameterDirection.Input;
            oraCommand.Parameters.Add(param);
            param = new OracleParameter("p_v_Mode", OracleDbType.Decimal);
            if (operationMode)
                param.Value = 1;
            else
                param.Value = 0;
            param.Direction = ParameterDirection.Input;
            oraCommand.Parameters.Add(param);

            oraCommand.InitialLONGFetchSize = 65535;

            try {
                oraCommand.ExecuteNonQuery();
            } finally {
                oraCommand.Dispose();
            }
        }

        /// <summary>
        /// Sends only the identifying values (code, version, algForm) with p_operation 4; name and
        /// field list go out empty. The list is not changed, so a deleted record read or added
        /// earlier stays in it.
        /// </summary>
        public void Delete(StrSubFields fieldy1, CYDALIXConnection oracleCon, bool operationMode)
        {
            string sql = "RFILE_MANAGER.TestedProcSubFieldsCh";
            CYDALIXCommand oraCommand = new CYDALIXCommand(sql, oracleCon);
            oraCommand.CommandType = CommandType.StoredProcedure;

            OracleParameter param = new OracleParameter("p_code", fieldy1.Code);
            param.Direction = ParameterDirection.InputOutput;
            oraCommand.Parameters.Add(param);
            param = new OracleParameter("p_version", OracleDbType.Decimal);
            // The version is taken from Version here, whereas Add and Redact use VersionS.value.
            if (!fieldy1.VersionS.IsNull)
                param.Value = fieldy1.Version;
            param.Direction = ParameterDirection.InputOutput;
            oraCommand.Parameters.Add(param);
            param = new OracleParameter("p_algform", fieldy1.AlgForm);
            param.Direction = ParameterDirection.InputOutput;
            oraCommand.Parameters.Add(param);
            param = new OracleParameter("p_name", "");
            param.Direction = ParameterDirection.InputOutput;
            oraCommand.Parameters.Add(param);
            param = new OracleParameter("p_fields", "");
            param.Direction = ParameterDirection.InputOutput;
            oraCommand.Parameters.Add(param);
            param = new OracleParameter("p_operation", OracleDbType.Decimal);
            param.Value = 4;
            param.Direction = ParameterDirection.Input;
            oraCommand.Parameters.Add(param);
            // The mode flag is mapped the same way as in Add and Redact: true becomes 1, false
            // becomes 0.
            param = new OracleParameter("p_v_Mode", OracleDbType.Decimal);
            if (operationMode)
                param.Value = 1;
            else
                param.Value = 0;
            param.Direction = ParameterDirection.Input;
            oraCommand.Parameters.Add(param);

            oraCommand.InitialLONGFetchSize = 65535;

            try {
                oraCommand.ExecuteNonQuery();
            } finally {
                oraCommand.Dispose();
            }
        }

	}
}

/*
 * Reads and changes rows of table x06 whose x06toft is '1', each row pairing an integer x06mtid
 * with the SQL text in x06sqlr. ReadFileList fills an in-memory list of ConcreteFiles, which
 * CountRows and GetByIndex then expose by position. Each of the other methods runs one statement
 * on the connection the caller passes in. Every method builds its own command, runs it and
 * disposes it in a finally block, so no command outlives a call.
 */
using System.Collections;
using System.Windows.Forms;
using System.Data.OleDb;
using System;
using System.Security.Cryptography;
using System.Text;
using QUARATOR.Controls;
using QUARATOR.CYDALIX;
using QUARATOR.Common;
using Oracle.DataAccess.Client;
using QUARATOR.RBase;
using System.Data;

namespace TreeProject
{
    class AlgFormationFiles
    {
        /// <summary>
        /// Keyed by the count at insert time (0, 1, 2, ...), so key order equals the order rows
        /// were read, and GetByIndex(i) returns the i-th row read.
        /// </summary>
        private SortedList SLTreeNodes;
        public int CountRows
        {
            get { return SLTreeNodes.Count; }
        }

        public AlgFormationFiles()
        {
            SLTreeNodes = new SortedList();
        }

        public ConcreteFiles GetByIndex(int index)
        {
            return (ConcreteFiles)SLTreeNodes.GetByIndex(index);
        }

        /// <summary>
        /// Only the text before the first '^' is used. It is split on commas, and each piece
        /// becomes a bind parameter with spaces and single quotes trimmed. For "3, '7'^rest" the
        /// command ends in (:id0, :id1) with values "3" and "7". An empty first part reads nothing.
        /// Rows are appended, so a second call adds to the rows already held.
        /// </summary>
        public void ReadFileList(string ofQueryFiles, CYDALIXConnection oracleCon)
        {

            string str = ofQueryFiles;
            string selectedRow= str.Split('^')[0];

            if(selectedRow!="")
            {
                string[] ids = selectedRow.Split(',');
                StringBuilder strQuery = new StringBuilder();
                strQuery.Append("select * from x06 where x06toft= '1' and x06mtid in (");
                for (int n = 0; n < ids.Length; n++)
                {
                    if (n > 0) strQuery.Append(", ");
                    strQuery.Append(":id" + n.ToString());
                }
                strQuery.Append(")");
                CYDALIXCommand cmd = new CYDALIXCommand(strQuery.ToString(), oracleCon);
                for (int n = 0; n < ids.Length; n++)
                {
                    cmd.Parameters.Add(new OracleParameter("id" + n.ToString(), ids[n].Trim().Trim('\'')));
                }

                cmd.InitialLONGFetchSize = 65535;

                try
                {
                    IRDataReader reader = cmd.ExecuteReader();

                    while (reader.Read())
                    {
                        ConcreteFiles cFile = new ConcreteFiles();
                        // X06MTID must parse as an int; otherwise int.Parse throws and the finally
                        // block still disposes the command.
                        cFile.Code = (int.Parse(reader["X06MTID"].ToString()));
                        cFile.Query = (reader["x06SQLR"]).ToString();
                        SLTreeNodes.Add(SLTreeNodes.Count,cFile);
                    }
                    reader.Close();
                }
                finally
                {
                    cmd.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns true when at least one matching row exists for the id; the single count row
        /// decides the result.
        /// </summary>
        public bool isExist(int identif, CYDALIXConnection oracleCon)
        {
            StringBuilder strQuery = new StringBuilder();
            strQuery.Append("select count(*) cnt from x06 where x06toft= '1' and x06mtid=" + identif.ToString());

            CYDALIXCommand cmd = new CYDALIXCommand(strQuery.ToString(), oracleCon);

            cmd.InitialLONGFetchSize = 65535;
            
            bool flag = false;
            
            try
            {
                IRDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    if (int.Parse(reader["CNT"].ToString()) > 0) flag = true;
                }
                reader.Close();
            }
            finally
            {
                cmd.Dispose();
            }

            return flag;
        }

        /// <summary>
        /// If no row matches, the returned object keeps Code 0 and a null Query; if several rows
        /// match, the last row read wins.
        /// </summary>
        public ConcreteFiles GetQuery(int identif, CYDALIXConnection oracleCon)
        {
            ConcreteFiles cdQuery = new ConcreteFiles();

            StringBuilder strQuery = new StringBuilder();
            strQuery.Append("select * from x06 where x06toft= '1' and x06mtid=" + identif.ToString());
            CYDALIXCommand cmd = new CYDALIXCommand(strQuery.ToString(), oracleCon);

            cmd.InitialLONGFetchSize = 65535;

            try
            {
                IRDataReader reader = cmd.ExecuteReader();
                
                while (reader.Read())
                {
                    cdQuery.Code = int.Parse(reader["X06MTID"].ToString());
                    cdQuery.Query = (reader["X06SQLR"]).ToString();
                }
                reader.Close();
            }
            finally
            {
                cmd.Dispose();
            }

            return cdQuery;
        }

        /// <summary>
        /// Inserts one row with x06toft '1', the given SQL text and id, and every other listed
        /// column NULL. The parameters are added in the same order as their placeholders appear, so
        /// binding holds whether the provider matches them by name or by position.
        /// </summary>
        public void AddQuery(int identif, string query, CYDALIXConnection oracleCon)
        {
            StringBuilder strQuery = new StringBuilder();

            strQuery.Append("insert into x06")

                    .Append("(x06toft, x06fltp, x06type, x06sqlr, x06desc, x06mtid, x06func, x06frcd, x06dscr)")

                    .Append(" values ")

                    .Append("('1', NULL, NULL, :query1, NULL, :identif1, NULL, NULL, NULL)");

            CYDALIXCommand cmd = new CYDALIXCommand(strQuery.ToString(), oracleCon);
            cmd.CommandType = CommandType.Text;
            OracleParameter queryParam = new OracleParameter("query1", query);
            OracleParameter identifParam = new OracleParameter("identif1", identif);
            cmd.Parameters.Add(queryParam);
            cmd.Parameters.Add(identifParam);
            cmd.InitialLONGFetchSize = 65535;
            try
            {
                int i = cmd.ExecuteNonQuery();
            }
            finally
            {
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Replaces the SQL text of the rows with this id; if none match, nothing changes and no
        /// error is raised here.
        /// </summary>
        public void EditQuery(int identif, string query, CYDALIXConnection oracleCon)
        {
            StringBuilder strQuery = new StringBuilder();

            strQuery.Append("update x06 set")

                    .Append(" x06sqlr= :query1 where x06toft= '1' and x06mtid= :identif1");

            CYDALIXCommand cmd = new CYDALIXCommand(strQuery.ToString(), oracleCon);
            cmd.CommandType = CommandType.Text;
            cmd.InitialLONGFetchSize = 65535;
            OracleParameter queryParam = new OracleParameter("query1", query);
            OracleParameter identifParam = new OracleParameter("identif1", identif);
            cmd.Parameters.Add(queryParam);
            cmd.Parameters.Add(identifParam);
            try
            {
                int i = cmd.ExecuteNonQuery();
            }
            finally
            {
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Returns the largest existing x06mtid, not an incremented value. With opMode false, the
        /// maximum over all rows is raised to at least 500, so an empty table, or one holding only
        /// ids below 500, gives 500. With opMode true, only ids below 500 count, and an empty set
        /// gives 0; for ids 12, 40 and 610 it returns 40.
        /// </summary>
        public int GenerateNewNumber(CYDALIXConnection oracleCon, bool opMode)
        {
            int identif = 0;
            StringBuilder strQuery = new StringBuilder();
            if (!opMode)
            {
                strQuery.Append("select max(x06mtid) max from x06 where x06toft= '1'");
            }
            else
            {
                strQuery.Append("select max(x06mtid) max from x06 where x06toft= '1' and x06mtid < 500");
            }

            CYDALIXCommand oReader = new CYDALIXCommand(strQuery.ToString(), oracleCon);
            oReader.CommandType = CommandType.Text;
            oReader.InitialLONGFetchSize = 65535;
            try
            {
                IRDataReader reader = oReader.ExecuteReader();
                // An aggregate always returns one row, but max over no rows is null, which leaves
                // identif at 0.
                reader.Read();
                if (reader["MAX"] != DBNull.Value) identif = int.Parse(reader["MAX"].ToString());
                if (identif < 500 && !opMode) identif = 500;
                reader.Close();
            }
            finally
            {
                oReader.Dispose();
            }

            return identif;
        }

        /// <summary>
        /// Deletes every row with this id; when none match, the call has no effect.
        /// </summary>
        public void DeleteQuery(int identif, CYDALIXConnection oracleCon)
        {
            StringBuilder strQuery = new StringBuilder();
            strQuery.Append("delete from x06 where x06toft= '1' and x06mtid= " + identif);
            CYDALIXCommand oReader = new CYDALIXCommand(strQuery.ToString(), oracleCon);
            oReader.InitialLONGFetchSize = 65535;
            try
            {
                oReader.ExecuteNonQuery();
            }
            finally
            {
                oReader.Dispose();
            }
        }
    }
}

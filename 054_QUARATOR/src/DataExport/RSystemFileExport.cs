using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.DataExport
{
    /// <summary>
    /// Export of a report's result into a delimited text file (CSV).
    /// The report's query is run again with the given parameter values, and the given columns are
    /// written: a line of column captions, then one line per row, values separated by ';'.
    /// </summary>
    public class RSystemFileExport
    {
        /// <summary>
        /// Separator of the values in a line of the file
        /// </summary>
        public const char Separator = ';';

        /// <param name="report">Report whose query is run</param>
        /// <param name="columns">Columns to write, in output order</param>
        /// <param name="parameters">Values of the query parameters</param>
        /// <param name="firstRow">Number of the first result row written, from 1</param>
        /// <param name="encoding">Encoding of the file</param>
        /// <param name="append">Append to an existing file</param>
        /// <param name="path">Path of the file</param>
        /// <param name="scriptState">State the export runs in</param>
        public RSystemFileExport(CydaLixReport report, IList<DataColumn> columns, IList<ICheckedNamedValue> parameters,
            int firstRow, Encoding encoding, bool append, string path, IScriptState scriptState)
        {
            if (report == null)
                throw new ArgumentNullException("report");
            ScriptState = scriptState;
            using (CYDALIXCollection collection = new CYDALIXCollection(report))
            {
                collection.SetParameters(parameters);
                collection.Fill();
                using (StreamWriter writer = new StreamWriter(path, append, encoding ?? Encoding.Default))
                {
                    Write(writer, collection.ResultTable, columns, firstRow);
                }
            }
        }

        /// <summary>
        /// State the export runs in
        /// </summary>
        public IScriptState ScriptState { get; private set; }

        /// <summary>
        /// Writes the table's columns: a line of captions, then the rows from firstRow (from 1).
        /// A column missing from the table is written empty.
        /// </summary>
        public static void Write(TextWriter writer, DataTable table, IList<DataColumn> columns, int firstRow)
        {
            List<string> values = new List<string>();
            foreach (DataColumn column in columns)
            {
                values.Add(Quote(string.IsNullOrEmpty(column.Caption) ? column.ColumnName : column.Caption));
            }
            writer.WriteLine(string.Join(Separator.ToString(), values));
            if (table == null)
                return;
            for (int i = Math.Max(firstRow, 1) - 1; i < table.Rows.Count; i++)
            {
                DataRow row = table.Rows[i];
                values.Clear();
                foreach (DataColumn column in columns)
                {
                    object value = table.Columns.Contains(column.ColumnName) ? row[column.ColumnName] : null;
                    values.Add(value == null || value == DBNull.Value ? string.Empty : Quote(Convert.ToString(value)));
                }
                writer.WriteLine(string.Join(Separator.ToString(), values));
            }
        }

        /// <summary>
        /// The value in quotes when it holds the separator, a quote or a line break; quotes are doubled
        /// </summary>
        private static string Quote(string value)
        {
            if (value.IndexOfAny(new[] { Separator, '"', '\r', '\n' }) < 0)
                return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}

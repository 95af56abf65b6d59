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
    /// Выгрузка результата отчета в текстовый файл с разделителями (CSV).
    /// The report's query is run again with the given parameter values, and the given columns are
    /// written: a line of column captions, then one line per row, values separated by ';'.
    /// </summary>
    public class RSystemFileExport
    {
        /// <summary>
        /// Разделитель значений в строке файла
        /// </summary>
        public const char Separator = ';';

        /// <param name="report">Отчет, запрос которого выполняется</param>
        /// <param name="columns">Выгружаемые колонки, в порядке вывода</param>
        /// <param name="parameters">Значения параметров запроса</param>
        /// <param name="firstRow">Номер первой выгружаемой строки результата, с 1</param>
        /// <param name="encoding">Кодировка файла</param>
        /// <param name="append">Дописать в конец имеющегося файла</param>
        /// <param name="path">Путь файла</param>
        /// <param name="scriptState">Состояние, в котором запущена выгрузка</param>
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
        /// Состояние, в котором запущена выгрузка
        /// </summary>
        public IScriptState ScriptState { get; private set; }

        /// <summary>
        /// Записать колонки таблицы: строку заголовков, затем строки, начиная с firstRow (с 1).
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
        /// Значение в кавычках, если в нем есть разделитель, кавычка или перевод строки; кавычки удваиваются
        /// </summary>
        private static string Quote(string value)
        {
            if (value.IndexOfAny(new[] { Separator, '"', '\r', '\n' }) < 0)
                return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}

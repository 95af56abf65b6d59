/*
 * Validation and export helpers for reports. ValidateAll joins two checks. The SQL check reports
 * an empty result as a warning and a fill failure as an error. The parameter check records each
 * parameter whose possible values cannot be loaded. ShowExcel exports the table form's visible
 * columns, using the collection's current parameters, to a temporary CSV file and opens it.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Business.TypeManager.Report
{
    public static class ReportExt
    {

        public static RErrorCollection ValidateAll(this CydaLixReport report)
        {
            var sqlErrors = new RErrorCollection();
            sqlErrors.AddRange(report.ValidateSql());
            sqlErrors.AddRange(report.ValidateSqlParamerers());
            return sqlErrors;
        }

        public static RErrorCollection ValidateSql(this CydaLixReport report)
        {
            var sqlErrors = new RErrorCollection();
            var cydaLixCollection = new Collection.CYDALIXCollection(report);
            // A false result from UpdateSqlColumnCollection without a fill exception becomes the
            // empty-query warning. If an exception occurred, it is reported as an error below
            // instead.
            if (!report.UpdateSqlColumnCollection(false, true, cydaLixCollection, true) && cydaLixCollection.FillException == null)
            {
                sqlErrors.Add(new RWarning("Пустой SQL запрос"));
            }
            if (cydaLixCollection.FillException != null)
            {
                // Messages are cut to at most 1999 characters. For example, a 3000-character
                // message keeps its first 1999, and a 50-character one is kept whole.
                var msg = cydaLixCollection.FillException.Message.Substring(0, Math.Min(cydaLixCollection.FillException.Message.Length, 1999));
                sqlErrors.Add(new RError(msg));
            }
            return sqlErrors;
        }

        public static RErrorCollection ValidateSqlParamerers(this CydaLixReport report)
        {
            string msg;
            var sqlErrors = new RErrorCollection();
            var cydaLixCollection = new Collection.CYDALIXCollection(report);
            foreach (var cydaLixParameter in cydaLixCollection.Parameters)
            {
                // Each parameter is tried on its own, so one failure does not stop the others
                // being checked. A failure is recorded with the parameter name as code,
                // "Parameter.<name>" as property name, and the parameter's runtime type name.
                try
                {
                    cydaLixParameter.GetPossibleValues(false);
                }
                catch (Exception ex)
                {
                    msg = ex.Message.Substring(0, Math.Min(ex.Message.Length, 1999));
                    sqlErrors.Add(new RErrorData(cydaLixParameter.Name, true, msg, $"Parameter.{cydaLixParameter.Name}", cydaLixParameter.GetType().Name));
                }
            }
            return sqlErrors;
        }

        /// <summary>
        /// вывод в Excel найденных значений с учетом параметром
        /// </summary>
        /// <param name="tableForm">таблица отображаемых полей</param>
        /// <param name="sqlCollection">коллекция из которой получается результат запроса</param>
        /// <param name="scriptState">состояние для вывода в нужную область экрана</param>
        public static void ShowExcel(this RReportTableForm tableForm, Collection.CYDALIXCollection sqlCollection, IScriptState scriptState)
        {
            var visibleColumns = CydaLixReport.GetVisibleColumns(tableForm.InstructionCollection, sqlCollection.Columns);
            IList<ICheckedNamedValue> sqlParameters = sqlCollection.GetParametersAsNamedValues();
            // GetTempFileName creates an empty temp file. Appending ".csv" gives a different path
            // whose extension decides which program opens it.
            string path = System.IO.Path.GetTempFileName() + ".csv";
            // The export object is built with Windows code page 1251 and is not kept; the file at
            // path is opened afterwards.
            new DataExport.RSystemFileExport(
                sqlCollection.Report, 
                visibleColumns, 
                sqlParameters, 
                1, 
                System.Text.Encoding.GetEncoding(1251), 
                false, 
                path, 
                scriptState);
            // Opens the CSV file with the program the system associates with that extension.
            System.Diagnostics.Process.Start(path);
        }
    }

}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;

namespace QUARATOR.Reports
{
    /// <summary>
    /// Division of a report's result into files: the report's file-name column names the file each
    /// row goes to, and the rows are grouped by its value.
    /// </summary>
    public static class TreeCardRExport
    {
        /// <summary>
        /// Gives the report's file-name column. False, with the reason in the progress, when the
        /// report marks no such column or the result has no column of that name.
        /// </summary>
        public static bool GetFileNameColumn(IReport report, out string columnName, ProgressRefl progress, DataColumnCollection columns)
        {
            columnName = report != null ? report.FileDivisionColumnName : null;
            string error = null;
            if (string.IsNullOrEmpty(columnName))
                error = "В отчете не задана колонка деления на файлы";
            else if (columns == null || !columns.Contains(columnName))
                error = string.Format("В результате отчета нет колонки деления на файлы '{0}'", columnName);
            if (error == null)
                return true;
            if (progress != null)
                progress.ProgressDescr = error;
            return false;
        }

        /// <summary>
        /// Groups the rows by the value of the column, in the order in which the values first
        /// come; names gets one entry a group (the value as text), in step with the groups returned.
        /// </summary>
        public static List<ObservableCollection<CYDALIXDataRowWrapper>> DivCollection(CYDALIXCollection collection, string columnName, ref List<string> names)
        {
            if (names == null)
                names = new List<string>();
            var result = new List<ObservableCollection<CYDALIXDataRowWrapper>>();
            var groups = new Dictionary<string, ObservableCollection<CYDALIXDataRowWrapper>>();
            foreach (CYDALIXDataRowWrapper row in collection)
            {
                object value = row.Row[columnName];
                string name = value == null || value == DBNull.Value ? string.Empty : Convert.ToString(value);
                ObservableCollection<CYDALIXDataRowWrapper> group;
                if (!groups.TryGetValue(name, out group))
                {
                    group = new ObservableCollection<CYDALIXDataRowWrapper>();
                    groups.Add(name, group);
                    names.Add(name);
                    result.Add(group);
                }
                group.Add(row);
            }
            return result;
        }
    }
}

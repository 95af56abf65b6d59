/*
 * Builds the list of departments a user may pick, taken either from a stored report or from all
 * departments. DepartmentList decides once: with a report name it runs the report through
 * GetDepartmentByReport, otherwise it takes AllDepartmentList, and it caches the result. Both
 * routes pass through GetSortedDepartments, which keeps active, visible departments of the allowed
 * kinds, sorted by name. Reading the report also fills DepartmentNames with the names the report
 * supplies, keyed by department ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.ClientDescription;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.Interface;

namespace QUARATOR.CardNET.DALDAVEL.Application.ViewModel
{
    /// <summary>
    /// Класс который зачитывает подразделения из хранившейся в бд выбранной выборки
    /// </summary>
    internal class RDepartmentListByReportHelper
    {
        public RDepartmentListByReportHelper(string reportName, string reportParameters)
        {
            ReportName = reportName;
            ReportParameters = reportParameters;
        }

        /// <summary>
        /// Filled only as a side effect of GetDepartmentByReport; it stays empty when no report is
        /// used.
        /// </summary>
        private Dictionary<decimal, string> departmentNames = new Dictionary<decimal, string>();

        private string ReportName { get; set; }

        private string ReportParameters { get; set; }

        private CydaLixReport report;

        /// <summary>
        /// Loaded lazily on first read and cached; stays null while ReportName is null or empty.
        /// </summary>
        private CydaLixReport Report
        {
            get
            {
                if (report == null && !string.IsNullOrEmpty(ReportName))
                {
                    report = CydaLixReport.GetReport(ReportName);
                }

                return report;
            }
        }

        public bool IsEmptyReport
        {
            get { return string.IsNullOrEmpty(ReportName); }
        }

        /// <summary>
        /// GUID подразделения, имя подразделения
        /// </summary>
        public Dictionary<decimal, string> DepartmentNames
        {
            get { return departmentNames; }
        }

        private List<IDepartment> allDepartmentList;
        /// <summary>
        /// Подразделения посчитанные из всех подразделений
        /// </summary>
        public List<IDepartment> AllDepartmentList
        {
            get
            {
                // Computed on first use and cached, so later changes in the department manager are
                // not reflected.
                if (allDepartmentList == null)
                {
                    allDepartmentList = GetSortedDepartments(
                        REnvironment.Current.SystemPreferences.DepartmentManager.GetDepartments());
                }
                return allDepartmentList;
            }
        }

        private List<IDepartment> departmentList;
        /// <summary>
        /// Конечный список подразделений для дальнейшей работы в контроллерах
        /// </summary>
        public List<IDepartment> DepartmentList 
        {
            get
            {
                // The choice between report and all departments is made once; later reads return
                // the cached list.
                if (departmentList == null)
                {
                    if (!IsEmptyReport)
                    {
                        departmentList = GetDepartmentByReport();
                    }
                    else
                    {
                        departmentList = AllDepartmentList;
                    }
                }
                return departmentList;
            }
        }
      
        /// <summary>
        /// Извлечение подразделений из отчета и колонки "Название", если она есть
        /// </summary>
        public List<IDepartment> GetDepartmentByReport()
        {
            // The first column marked as object ID supplies department IDs; without one the report
            // cannot be used, and the exception names the report.
            RReportColumn objectIdColumn = Report.Columns.Where(p => p.IsObjectID).FirstOrDefault();
            if (objectIdColumn == null)
            {
                throw new RGeneralException("TEXT", "В отчете " + ReportName + " не найдена колонка, промеченная ролью ИД объекта");
            }
            // The name column is optional and matched case-insensitively, so Name and NAME both
            // match.
            RReportColumn nameColumn = Report.Columns.Where(p => p.Name.ToUpper() == "NAME").FirstOrDefault();

            List<IDepartment> departmentList = new List<IDepartment>();
            var p = new QUARATOR.Collection.CYDALIXCollection(Report.SqlExpression);
            // Report parameters are parsed into the collection before Fill, so the query runs with
            // them.
            ParameterExt.ParseParametersString(p, ReportParameters, false);
            p.Fill();
            foreach (var row in p)
            {
                //Подразделения из отчета
                object obj = row[objectIdColumn.Name];
                // Reset for each row; it stays 0 when the cell is empty or not a number, which
                // also keeps that row's name out of DepartmentNames.
                decimal departmentID = 0;
                if (obj != null && !string.IsNullOrEmpty(obj.ToString()))
                {
                    string idstr = obj.ToString();
                    
                    if (!string.IsNullOrEmpty(idstr) && decimal.TryParse(idstr, out departmentID))
                    {
                        // IDs unknown to the department manager are skipped without error.
                        var ret = REnvironment.Current.SystemPreferences.DepartmentManager.GetDepartments()
                        .Where(department => department.ID == departmentID).FirstOrDefault();
                        
                        if ( ret != null)
                        {
                            departmentList.Add(ret);
                        }

                    }
                }
                //Имена подразделений из отчета
                if (nameColumn != null)
                {
                    obj = row[nameColumn.Name];
                    // A name is recorded for any parsed non-zero ID, even when the department was
                    // not found or is later filtered out; a repeated ID makes Dictionary.Add
                    // throw.
                    if (obj != null && !string.IsNullOrEmpty(obj.ToString()) && departmentID != 0)
                    {
                        DepartmentNames.Add(departmentID, obj.ToString());
                    }
                }
            }
            // Departments taken from the report get the same filter and ordering as the full list.
            departmentList = GetSortedDepartments(departmentList);
            return departmentList;
        }

        /// <summary>
        /// Извлечь отсортированные подразделения только на которых можно производить действия и которые видны текущему пользователю
        /// </summary>
        public static List<IDepartment> GetSortedDepartments(List<IDepartment> deps)
        {
            // Keeps departments that are active, have one of the statuses Branch, ATM,
            // InfoTerminal or Information, and are visible to the current user, ordered by Name.
            var result = deps.Where(p => p.State == RDepartmentState.Active &&
                                        (p.Status == RDepartmentStatus.Branch
                                        || p.Status == RDepartmentStatus.ATM
                                        || p.Status == RDepartmentStatus.InfoTerminal
                                        || p.Status == RDepartmentStatus.Information)
                                        && p.IsVisibleToCurrentUser())
                                        .OrderBy(p => p.Name).ToList();
            return result;
        }
    }
}

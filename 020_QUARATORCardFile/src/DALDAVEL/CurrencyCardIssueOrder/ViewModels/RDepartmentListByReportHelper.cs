/*
 * Builds the department list offered for selection, either from the rows of a named report or,
 * when no report name is given, from all active departments the current user can see. The report
 * is loaded by name on first use; its SQL runs with the stored parameter string, and each row's
 * object-ID column is matched to a department. While reading rows, values of an optional NAME
 * column are gathered by department ID. DepartmentList is built once, with RDepartment.Empty at
 * index 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Card;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Collection.Builder.Query;
using QUARATOR.Common;

namespace QUARATOR.CardFile.DALDAVEL.CurrencyCardIssueOrder.ViewModels
{
    class RDepartmentListByReportHelper
    {
        public RDepartmentListByReportHelper(string reportName, string reportParameters)
        {
            this.ReportName = reportName;
            this.ReportParameters = reportParameters;
        }

        public string ReportName { get; private set; }
        public string ReportParameters { get; private set; }
        /// <summary>
        /// Cached report; stays null while ReportName is null or empty.
        /// </summary>
        CydaLixReport report;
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
        /// Filled only by GetDepartmentByReport, keyed by department ID.
        /// </summary>
        Dictionary<decimal, string> departmentNames = new Dictionary<decimal, string>();
        public Dictionary<decimal, string> DepartmentNames
        {
            get { return departmentNames; }
        }

        List<IDepartment> allDepartmentList;
        public List<IDepartment> AllDepartmentList
        {
            get
            {
                if (allDepartmentList == null)
                {
                    allDepartmentList = GetSortedDepartments(RDepartmentCollection.DepartmentsCollection);
                }
                return allDepartmentList;
            }
        }
        List<IDepartment> departmentList;
        public List<IDepartment> DepartmentList
        {
            get
            {
                // Built on the first read and reused after that.
                if (departmentList == null)
                {
                    if (!IsEmptyReport)
                        departmentList = GetDepartmentByReport();
                    else
                        departmentList = AllDepartmentList;
                    departmentList.Insert(0, RDepartment.Empty);
                }
                return departmentList;
            }
        }


        public List<IDepartment> GetDepartmentByReport()
        {
            // The report must have a column with the object-ID role, or an RGeneralException is
            // thrown.
            var colDepartmendID = (from p in Report.Columns where p.IsObjectID == true select p).FirstOrDefault();
            if (colDepartmendID == null)
            {
                throw new RGeneralException("TEXT",
                                            "В отчете " + ReportName + " не найдена колонка, промеченная ролью ИД объекта");
            }

            // The name column is optional and matched without regard to case.
            var colDepartmentName = (from p in Report.Columns where p.Name.ToUpper() == "NAME" select p).FirstOrDefault();

            List<IDepartment> sourceDepartments = new List<IDepartment>();

            CYDALIXCollection reportCollection = new CYDALIXCollection(Report.SqlExpression);
            reportCollection.ParseParametersString(ReportParameters, false);
            reportCollection.Fill();
            
            foreach (var row in reportCollection)
            {
                object value;

                value = row[colDepartmendID.Name];
                // Reset to 0 on each row, so a row whose ID fails to parse records no name.
                decimal currentDepartmentID = 0;
                if (value != null && !string.IsNullOrEmpty(value.ToString()))
                {
                    string stringValue = value.ToString();
                    if (!string.IsNullOrEmpty(stringValue) && decimal.TryParse(stringValue, out currentDepartmentID))
                    {
                        // Rows with an empty, unparsable or unknown ID add no department.
                        IDepartment department = (from p in RDepartmentCollection.DepartmentsCollection where p.ID == currentDepartmentID select p).FirstOrDefault();
                        if (department != null)
                        {
                            sourceDepartments.Add(department);
                        }
                    }
                }
                if (colDepartmentName != null)
                {
                    value = row[colDepartmentName.Name];
                    // The name is stored whenever the ID parsed to a nonzero value, even if no
                    // department has that ID; a row with ID "15" and NAME "X" adds department 15
                    // and sets DepartmentNames[15] to "X".
                    if (value != null && !string.IsNullOrEmpty(value.ToString()) && currentDepartmentID != 0)
                        DepartmentNames.Add(currentDepartmentID, value.ToString());
                }
            }
            return sourceDepartments;
        }


        /// <summary>
        /// Keeps departments that are active, visible to the current user and of status Bank,
        /// Branch, Division or Department, ordered by Name, in a new list.
        /// </summary>
        public static List<IDepartment> GetSortedDepartments(List<IDepartment> deps)
        {
            return new List<IDepartment>((from p in deps where p.State == RDepartmentState.Active && ((p.Status == RDepartmentStatus.Bank || p.Status == RDepartmentStatus.Branch || p.Status == RDepartmentStatus.Division || p.Status == RDepartmentStatus.Department) && p.IsVisibleToCurrentUser()) select p).OrderBy(p => p.Name).ToList<IDepartment>());
        }
    }
}

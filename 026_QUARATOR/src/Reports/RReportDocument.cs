/*
 * Intercepts data binding for a Crystal report: when any table in the report's Database needs
 * conversion, the incoming DataTable or DataSet is converted against that Database and its field
 * lengths adjusted before the base binds it; otherwise it is bound unchanged.
 */
using System;
using System.Text;
using CrystalDecisions.CrystalReports.Engine;
using System.Data;
using QUARATOR.CoreActivities.DataExport.Crystall;
namespace QUARATOR.Reports
{
    class RReportDocument: ReportDocument
    {
        public override void SetDataSource(DataTable dataTable)
        {
            if (IsNeedToConvertDataSource)
            {
                var tableSCR = RCrystalReportHelper.Convert(Database, dataTable);

                // Runs on Convert's result, so the base class binds the adjusted data.
                RCrystalReportHelper.CorrectFieldLen(tableSCR);

                base.SetDataSource(tableSCR);
            }
            else
                base.SetDataSource(dataTable);
        }
        public override void SetDataSource(DataSet dataSet)
        {
            if (IsNeedToConvertDataSource)
            {
                var dataSetSCR = RCrystalReportHelper.Convert(Database, dataSet);

                RCrystalReportHelper.CorrectFieldLen(dataSetSCR);

                base.SetDataSource(dataSetSCR);
            }
            else
                base.SetDataSource(dataSet);
        }

        private bool IsNeedToConvertDataSource
        {
            get
            {
                bool needToConvert = false;

                // One table needing conversion converts the whole source; the loop stops at the
                // first such table, and a Database with no tables yields false.
                foreach (Table tb in Database.Tables)
                {
                    needToConvert = RCrystalReportHelper.NeedToConvertTable(tb);

                    if (needToConvert)
                        break;
                }

                return needToConvert;
            }
        }
    }
}

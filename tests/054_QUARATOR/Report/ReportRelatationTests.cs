/*
 * Tests CydaLixReport.LoadRelatations and RefreshReportMapping. LoadRelatations reads R03 rows
 * from a data reader and files each one under the report or one of its parameters, by parent ID,
 * type and parameter ID. RefreshReportMapping hands the report's mappings to the report parameters
 * they name. The report and its parameters are built in memory, and the rows come from a DataTable
 * through a DataTableReader, so no database is involved.
 */
using System;
using System.Data;
using System.Linq;
using NUnit.Framework;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection.Builder;

namespace QUARATOR.Tests.Report
{
    /// <summary>
    /// A report read from the database puts the rows of its parameter relations (R03) where the
    /// running report and its editor look for them: a label under its parameter, a dependency under
    /// the parameter that depends, a report-parameter mapping under the report and its parameter.
    /// </summary>
    [TestFixture]
    public class ReportRelatationTests
    {
        /// <summary>
        /// Builds an empty table with the R03 columns in the order Add fills them: six decimal
        /// columns, then three string columns.
        /// </summary>
        private static DataTable Relatations()
        {
            DataTable table = new DataTable();
            foreach (string column in new[] { "R03RLID", "R03PTID", "R03TYPE", "R03PRID", "R03FLAG", "R03TRID" })
                table.Columns.Add(column, typeof(decimal));
            foreach (string column in new[] { "R03TOKN", "R03COND", "R03CFLD" })
                table.Columns.Add(column, typeof(string));
            return table;
        }

        /// <summary>
        /// Values go in by column position, and DBNull.Value or null leave a flag, transition or
        /// text empty.
        /// </summary>
        private static void Add(DataTable table, decimal id, decimal parent, int type, decimal parameter, object flags, object transition,
            string token, string condition, string field)
        {
            table.Rows.Add(id, parent, type, parameter, flags, transition, token, condition, field);
        }

        [Test]
        public void RelatationsGoWhereTheReportLooksForThem()
        {
            CydaLixReport report = new CydaLixReport();
            report.ID = 42m;
            report.ForEdit = true;
            RReportParameter branch = report.AddParameter(0);
            branch.ID = 11m;
            branch.Name = "BRANCH";
            RReportParameter account = report.AddParameter(1);
            account.ID = 12m;
            account.Name = "ACCOUNT";

            DataTable table = Relatations();
            // Row 1 hangs on the report (42) and points at BRANCH (11). Rows 2 and 3 hang on
            // ACCOUNT (12) and point at BRANCH. Row 5 carries a token that names no parameter.
            Add(table, 1m, 42m, 1, 11m, 1m, DBNull.Value, ":BRANCH", null, null);
            Add(table, 2m, 12m, 2, 11m, 4m, DBNull.Value, null, "=", "BRANCH_ID");
            Add(table, 3m, 12m, 4, 11m, DBNull.Value, DBNull.Value, ":BRANCH", null, null);
            Add(table, 4m, 42m, 5, 0m, 0m, 7m, "ACCOUNT", "ACC", "ACCOUNT");
            Add(table, 5m, 42m, 0, 0m, 0m, 0m, "NOT_A_PARAMETER", "BRANCH", "BRANCH");
            using (DataTableReader reader = table.CreateDataReader())
                report.LoadRelatations(reader);

            RReportParameterRelatation label = branch.ParameterLabelCollection.Single();
            Assert.AreEqual(":BRANCH", label.Name);
            // Loaded rows are expected as existing entries, not New ones.
            Assert.IsFalse(label.New);

            RDependedParameterLabel depends = account.DependsOnParametersCollection.Single();
            Assert.AreSame(branch, depends.ParentParameter);
            // Only row 2 becomes a dependency of ACCOUNT; row 3, with type 4, is not among them.
            Assert.AreEqual(2m, depends.ID);
            Assert.AreEqual("BRANCH_ID", depends.FieldName);
            Assert.IsTrue(account.DependsOnParametersCollection.HasNotSqlDependency);
            // The same BRANCH instance must feed ACCOUNT's possible values and its Max dependency,
            // while Min and Default stay empty and BRANCH depends on nothing.
            Assert.AreSame(branch, ((IParameterMetaData)account).DependsFromParameters_PossibleValues.Single());
            Assert.AreSame(branch, account.MaxDependsOnParametersCollection.Single().ParentParameter);
            Assert.AreEqual(0, account.MinDependsOnParametersCollection.Count + account.DefaultDependsOnParametersCollection.Count);
            Assert.AreEqual(0, branch.DependsOnParametersCollection.Count);
            // Loading must not leave these collections marked Changed.
            Assert.IsFalse(account.DependsOnParametersCollection.Changed || branch.ParameterLabelCollection.Changed);

            // Of rows 4 and 5, only row 5 ends up among the report's own mappings.
            Assert.AreEqual(5m, report.ReportParamMappingCollection.Single().ID);
        }

        [Test]
        public void AReportParameterHoldsItsOwnMappingsUntilItIsDeleted()
        {
            CydaLixReport report = new CydaLixReport();
            report.ID = 42m;
            report.ForEdit = true;
            // Both parameters are of type Report. The mapping rows carry the token CHILD and are
            // expected under that parameter only.
            RReportParameter child = report.AddParameter(0);
            child.Name = "CHILD";
            child.ParameterType = CYDALIXParameterType.Report;
            RReportParameter other = report.AddParameter(1);
            other.Name = "OTHER";
            other.ParameterType = CYDALIXParameterType.Report;

            DataTable table = Relatations();
            Add(table, 1m, 42m, 0, 0m, 0m, 0m, "CHILD", "BRANCH", "BRANCH_ID");
            Add(table, 2m, 42m, 0, 0m, 0m, 0m, "CHILD", "ACCOUNT", "ACCOUNT_ID");
            using (DataTableReader reader = table.CreateDataReader())
                report.LoadRelatations(reader);
            CollectionAssert.AreEqual(new[] { 1m, 2m }, child.ReportParamMappingCollection.Select(m => m.ID));
            Assert.AreEqual(string.Empty, child.ReportParamMappingCollection[0].Error);

            // As the editor adds a mapping: to the report's collection, then RefreshReportMapping.
            report.ReportParamMappingCollection.Add(new RReportReportMapping(report, child) { New = true });
            report.RefreshReportMapping();
            // After the refresh, the child holds the report's mappings in the same order: the two
            // loaded ones and the new one.
            CollectionAssert.AreEqual(report.ReportParamMappingCollection, child.ReportParamMappingCollection);
            Assert.AreEqual(3, child.ReportParamMappingCollection.Count(m => !m.Deleted));
            Assert.AreEqual(0, other.ReportParamMappingCollection.Count);

            // Deleting the parameter and refreshing again leaves every mapping in the report's
            // collection marked deleted.
            child.Deleted = true;
            report.RefreshReportMapping();
            Assert.IsTrue(report.ReportParamMappingCollection.All(m => m.Deleted));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.TypeManager;
using RunAssembly;

namespace QUARATOR.Common.Tests.Helpers
{
    /// <summary>
    /// Test helper for the object tests: opens the session as a start without the host does,
    /// creates test reports, operations and phases, saves and deletes objects in their own
    /// transactions and runs queries against the database.
    /// </summary>
    public static class TestHelper
    {
        /// <summary>
        /// Prefix of the names of the objects the tests create.
        /// </summary>
        private const string TestNamePrefix = "test";

        private static readonly List<RBaseObject> g_CreatedObjects = new List<RBaseObject>();

        /// <summary>
        /// Reads Config.ini and opens the SQL session with the configured login.
        /// </summary>
        public static void InitSimpleRwsConnection()
        {
            ConnectionItitialazer.InitConfig();
            ConnectionItitialazer.InitSQLSession();
        }

        /// <summary>
        /// The application's root activity, the parent of the models under test.
        /// </summary>
        public static IActivity Activity
        {
            get { return RActivityFactory.Current.RootActivity; }
        }

        /// <summary>
        /// Script state of the session's user, workstation and department, outside any operation.
        /// </summary>
        public static IScriptState GetSS()
        {
            return new ScriptState(null, false, REnvironment.Current.User, REnvironment.Current.Workstation,
                REnvironment.Current.Department, new ActivityParameters(), true, null);
        }

        private static string NewTestName()
        {
            return TestNamePrefix + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        public static CydaLixReport GenerateReport()
        {
            CydaLixReport report = new CydaLixReport(true);
            string name = NewTestName();
            report.Name = name;
            report.ShortName = name;
            g_CreatedObjects.Add(report);
            return report;
        }

        public static RTypicalPhase GeneratePhase()
        {
            RTypicalPhase phase = new RTypicalPhase();
            phase.New = true;
            phase.Name = NewTestName();
            g_CreatedObjects.Add(phase);
            return phase;
        }

        /// <summary>
        /// A new typical operation with one new phase as its first step.
        /// </summary>
        public static RTypicalOperation GenerateOperation()
        {
            RTypicalOperation operation = new RTypicalOperation();
            operation.New = true;
            operation.Name = NewTestName();
            RTypicalPhaseInOperation phaseInOperation = new RTypicalPhaseInOperation(operation, true);
            phaseInOperation.IdInOperation = 1;
            phaseInOperation.TypicalPhase = GeneratePhase();
            operation.TypicalPhasesInOperation.Add(phaseInOperation);
            g_CreatedObjects.Add(operation);
            return operation;
        }

        public static void SaveObject(RBaseObject obj)
        {
            InTransaction(obj.Save);
        }

        public static void DeleteRObject(RBaseObject obj)
        {
            if (obj == null)
            {
                return;
            }
            InTransaction(obj.Delete);
        }

        /// <summary>
        /// Deletes from the database every object the tests created that is stored there.
        /// </summary>
        public static void DeleteTestObjects()
        {
            foreach (RBaseObject obj in g_CreatedObjects.ToArray())
            {
                if (!obj.New && !obj.Deleted)
                {
                    DeleteRObject(obj);
                }
                g_CreatedObjects.Remove(obj);
            }
        }

        private static void InTransaction(Action<IRSaveProvider> action)
        {
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                provider.BeginTransaction(GetSS());
                try
                {
                    action(provider);
                    provider.Commit();
                }
                catch
                {
                    provider.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Rows of a query, each a column-to-value map with the column names as the database gives them.
        /// </summary>
        public static List<Dictionary<string, object>> testSql(string sql, NamedValue[] parameters = null)
        {
            RDynamicPropertyCollection binds = new RDynamicPropertyCollection();
            if (parameters != null)
            {
                foreach (NamedValue parameter in parameters)
                {
                    binds.Add(parameter.Name, parameter.Value);
                }
            }
            List<Dictionary<string, object>> result = new List<Dictionary<string, object>>();
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            using (IDataReader reader = provider.ExecuteReader(sql, binds))
            {
                while (reader.Read())
                {
                    Dictionary<string, object> row = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        row[reader.GetName(i)] = reader.GetValue(i);
                    }
                    result.Add(row);
                }
            }
            return result;
        }

        /// <summary>
        /// Number of rows the query gives for the object id bound as :ID.
        /// </summary>
        public static int testSqlCount(decimal id, string sql)
        {
            return testSql(sql, new[] { new NamedValue(id, "ID") }).Count;
        }
    }
}

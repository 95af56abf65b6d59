using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using NUnit.Framework;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.Core.OperationEngine;
using QUARATOR.SaveProvider.Core;
using QUARATOR.Unity.Core;

namespace QUARATOR.Tests.Core.OperationEngine
{
    /// <summary>
    /// The engine helper's transitions: a named transition called with no object list runs on the
    /// objects already selected in the database session, and a transition check that stops early
    /// caches no answer for the objects it did not ask the database about.
    /// </summary>
    [TestFixture]
    public class ROperationEngineHelperTests
    {
        /// <summary>
        /// What the database side saw and will answer: the calls made on the session pool, its
        /// sessions and their readers, and the rows the next queries give.
        /// </summary>
        private class Database
        {
            public readonly List<string> Calls = new List<string>();
            public readonly Queue<Dictionary<string, object>> Rows = new Queue<Dictionary<string, object>>();
            public Dictionary<string, object> Row;
        }

        /// <summary>
        /// A session pool, session or reader that notes each call and answers with empty values
        /// (no output parameters), reading out the rows queued in the database.
        /// </summary>
        private class Session : RealProxy
        {
            private readonly Database database;

            public Session(Type type, Database database) : base(type)
            {
                this.database = database;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var method = (MethodInfo)call.MethodBase;
                database.Calls.Add(call.MethodName == "Service" ? "Service " + call.Args[0] : call.MethodName);
                Type type = method.ReturnType;
                object result = type == typeof(void) ? null
                    : type.IsInterface ? new Session(type, database).GetTransparentProxy()
                    : type.IsValueType ? Activator.CreateInstance(type) : null;
                if (call.MethodName == "Read")
                {
                    database.Row = database.Rows.Count > 0 ? database.Rows.Dequeue() : null;
                    result = database.Row != null;
                }
                else if (call.MethodName == "get_Item" && call.Args[0] is string)
                {
                    result = database.Row[(string)call.Args[0]];
                }
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        private static readonly FieldInfo PoolField =
            typeof(SaveProviderPoolManager).GetField("m_SaveProviderPool", BindingFlags.NonPublic | BindingFlags.Static);

        private Database database;
        private object previousPool;
        private IEventManager previousManager;

        [SetUp]
        public void SetUp()
        {
            // The session pool, the locator and the event manager as the start sets them up; the
            // ones replaced are put back.
            database = new Database();
            previousPool = PoolField.GetValue(null);
            PoolField.SetValue(null, new Session(typeof(IRSaveProviderPool), database).GetTransparentProxy());
            if (ServiceLocator.Instance == null)
                new UnityRun().Run();
            previousManager = ServiceLocator.Instance.TryResolve<IEventManager>();
            ServiceLocator.Instance.RegisterInstance<IEventManager>(new RBaseEventManager());
        }

        [TearDown]
        public void TearDown()
        {
            PoolField.SetValue(null, previousPool);
            if (previousManager != null)
                ServiceLocator.Instance.RegisterInstance(previousManager);
        }

        [Test]
        public void ATransitionWithNoObjectListRunsOnTheSessionSelection()
        {
            new ROperationEngineHelper().ExecuteTransition("ЗАКРЫТЬ", new RUser { ID = 8m }, new RWorkstation { ID = 9m },
                new RDepartment { ID = 10m }, new DateTime(2020, 3, 14));

            Assert.That(database.Calls, Does.Contain("Service STATE_MACHINE.ExecuteTransition"));
            Assert.That(database.Calls, Does.Contain("Commit"));
        }

        [Test]
        public void AnObjectLeftUncheckedByAnEarlyStopIsAskedAboutNextTime()
        {
            var account = new RLightWeightObjectRefernce(1m, 50);
            var closed = new RLightWeightObjectRefernce(2m, 50);
            using (var helper = new ROperationEngineHelper())
            {
                // The database has no row for the closed object, so the transition is not allowed
                // for it, and that answer is cached.
                Assert.IsFalse(helper.CanExecuteTransitionBySystemName(closed, TransitionSystemName.View));
                // Both together stop at the cached answer for the closed object.
                Assert.IsFalse(helper.CanExecuteTransitionBySystemName(new List<IBDObjectReference> { account, closed }, TransitionSystemName.View));

                // The account alone is asked about, and the database allows it.
                database.Rows.Enqueue(new Dictionary<string, object> { { "ID", 1m }, { "TypeID", 50m }, { "Enabled", 1m } });
                Assert.IsTrue(helper.CanExecuteTransitionBySystemName(account, TransitionSystemName.View));
            }
        }
    }
}

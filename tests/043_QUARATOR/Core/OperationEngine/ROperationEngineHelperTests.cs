using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using NUnit.Framework;
using QUARATOR.Business.BankTopology;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.SaveProvider.Core;

namespace QUARATOR.Tests.Core.OperationEngine
{
    /// <summary>
    /// The engine helper's named transitions: a transition called with no object list runs on the
    /// objects already selected in the database session.
    /// </summary>
    [TestFixture]
    public class ROperationEngineHelperTests
    {
        /// <summary>
        /// A session pool, its sessions and their readers that note each call made on them and
        /// answer with empty values: no rows and no output parameters, as the database stand-in.
        /// </summary>
        private class Session : RealProxy
        {
            private readonly List<string> calls;

            public Session(Type type, List<string> calls) : base(type)
            {
                this.calls = calls;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var method = (MethodInfo)call.MethodBase;
                calls.Add(call.MethodName == "Service" ? "Service " + call.Args[0] : call.MethodName);
                Type type = method.ReturnType;
                object result = type == typeof(void) ? null
                    : type.IsInterface ? new Session(type, calls).GetTransparentProxy()
                    : type.IsValueType ? Activator.CreateInstance(type) : null;
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        [Test]
        public void ATransitionWithNoObjectListRunsOnTheSessionSelection()
        {
            // The session pool is the one the start sets up; the previous one is put back.
            FieldInfo poolField = typeof(SaveProviderPoolManager).GetField("m_SaveProviderPool", BindingFlags.NonPublic | BindingFlags.Static);
            object previous = poolField.GetValue(null);
            var calls = new List<string>();
            poolField.SetValue(null, new Session(typeof(IRSaveProviderPool), calls).GetTransparentProxy());
            try
            {
                new ROperationEngineHelper().ExecuteTransition("ЗАКРЫТЬ", new RUser { ID = 8m }, new RWorkstation { ID = 9m },
                    new RDepartment { ID = 10m }, new DateTime(2020, 3, 14));
            }
            finally
            {
                poolField.SetValue(null, previous);
            }

            Assert.That(calls, Does.Contain("Service STATE_MACHINE.ExecuteTransition"));
            Assert.That(calls, Does.Contain("Commit"));
        }
    }
}

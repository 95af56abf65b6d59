using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using NUnit.Framework;
using QUARATOR.Common;
using QUARATOR.FinancialMonitoring.Oes.Services;
using QUARATOR.SaveProvider.Core;

namespace QUARATOR.Tests.FinancialMonitoring.Oes
{
	/// <summary>
	/// The check whether an operational document is linked gives its session back to the pool.
	/// </summary>
	[TestFixture]
	public class OperationalDocumentExistenceCheckerTests
	{
		/// <summary>
		/// A session pool, session or reader that notes each call as "Interface.Method" and
		/// answers with empty values, so a reader has no rows.
		/// </summary>
		private class Session : RealProxy
		{
			private readonly Type type;
			private readonly List<string> calls;

			public Session(Type type, List<string> calls) : base(type)
			{
				this.type = type;
				this.calls = calls;
			}

			public override IMessage Invoke(IMessage msg)
			{
				var call = (IMethodCallMessage)msg;
				Type returned = ((MethodInfo)call.MethodBase).ReturnType;
				calls.Add(type.Name + "." + call.MethodName);
				object result = returned == typeof(void) ? null
					: returned.IsInterface ? new Session(returned, calls).GetTransparentProxy()
					: returned.IsValueType ? Activator.CreateInstance(returned) : null;
				return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
			}
		}

		private static readonly FieldInfo PoolField =
			typeof(SaveProviderPoolManager).GetField("m_SaveProviderPool", BindingFlags.NonPublic | BindingFlags.Static);

		[Test]
		public void TheSessionIsReturnedAfterTheCheck()
		{
			var calls = new List<string>();
			object previousPool = PoolField.GetValue(null);
			PoolField.SetValue(null, new Session(typeof(IRSaveProviderPool), calls).GetTransparentProxy());
			try
			{
				new OperationalDocumentExistenceChecker().CheckExistence(5m);
			}
			finally
			{
				PoolField.SetValue(null, previousPool);
			}

			Assert.That(calls, Does.Contain("IRSaveProvider.Dispose"));
		}
	}
}

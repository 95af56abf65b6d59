using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using QUARATOR.Common;
using QUARATOR.SaveProvider.Core;

namespace QUARATOR.Tests.SaveProvider
{
	/// <summary>
	/// Stands in for the program's session pool until it is disposed: each call on the pool, its
	/// sessions and their readers is noted with the interface it was made on, and answers with
	/// empty values, so a reader has no rows.
	/// </summary>
	internal sealed class RecordedSessionPool : IDisposable
	{
		private class Session : RealProxy
		{
			private readonly Type type;
			private readonly RecordedSessionPool pool;

			public Session(Type type, RecordedSessionPool pool) : base(type)
			{
				this.type = type;
				this.pool = pool;
			}

			public override IMessage Invoke(IMessage msg)
			{
				var call = (IMethodCallMessage)msg;
				Type returned = ((MethodInfo)call.MethodBase).ReturnType;
				pool.Calls.Add(type.Name + "." + call.MethodName);
				pool.Messages.Add(call);
				object result = returned == typeof(void) ? null
					: returned.IsInterface ? new Session(returned, pool).GetTransparentProxy()
					: returned.IsValueType ? Activator.CreateInstance(returned) : null;
				return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
			}
		}

		private static readonly FieldInfo PoolField =
			typeof(SaveProviderPoolManager).GetField("m_SaveProviderPool", BindingFlags.NonPublic | BindingFlags.Static);

		private readonly object previousPool;

		/// <summary>The calls, as "Interface.Method".</summary>
		public readonly List<string> Calls = new List<string>();

		/// <summary>The same calls with their arguments.</summary>
		public readonly List<IMethodCallMessage> Messages = new List<IMethodCallMessage>();

		public RecordedSessionPool()
		{
			previousPool = PoolField.GetValue(null);
			PoolField.SetValue(null, new Session(typeof(IRSaveProviderPool), this).GetTransparentProxy());
		}

		public void Dispose()
		{
			PoolField.SetValue(null, previousPool);
		}
	}
}

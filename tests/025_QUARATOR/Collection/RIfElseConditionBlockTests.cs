using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using NUnit.Framework;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;
using QUARATOR.SaveProvider.Core;

namespace QUARATOR.Tests.Framework.Collection
{
	/// <summary>
	/// Conditional blocks whose #IF condition is worked out by a PL/SQL block: the blocks sent to
	/// the database are noted by a session pool that runs nothing.
	/// </summary>
	[TestFixture]
	public class RIfElseConditionBlockTests
	{
		private class Session : RealProxy
		{
			private readonly List<string> blocks;

			public Session(Type type, List<string> blocks) : base(type)
			{
				this.blocks = blocks;
			}

			public override IMessage Invoke(IMessage msg)
			{
				var call = (IMethodCallMessage)msg;
				Type type = ((MethodInfo)call.MethodBase).ReturnType;
				if (call.MethodName == "ExecuteDml")
					blocks.Add((string)call.Args[0]);
				object result = type == typeof(void) ? null
					: type.IsInterface ? new Session(type, blocks).GetTransparentProxy()
					: type.IsValueType ? Activator.CreateInstance(type) : null;
				return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
			}
		}

		private static readonly FieldInfo PoolField =
			typeof(SaveProviderPoolManager).GetField("m_SaveProviderPool", BindingFlags.NonPublic | BindingFlags.Static);

		private List<string> blocks;
		private object previousPool;

		[SetUp]
		public void SetUp()
		{
			blocks = new List<string>();
			previousPool = PoolField.GetValue(null);
			PoolField.SetValue(null, new Session(typeof(IRSaveProviderPool), blocks).GetTransparentProxy());
		}

		[TearDown]
		public void TearDown()
		{
			PoolField.SetValue(null, previousPool);
		}

		private static string Evaluate(string text, CydaLixParameter parameter)
		{
			var parameters = new CydaLixParameterCollection();
			parameters.Add(parameter);
			return RIfElseConditionBlockExpression.Made(text).GetText(new CydaLixQuery(null), parameters, false);
		}

		[Test]
		public void AnIntegerListIsDeclaredAsANumberArray()
		{
			var ids = new CydaLixParameter(new CydaLixParameterMetaData("IDS", RPrimitiveTypes.Int));
			ids.Values = new RValueCollection("1,2", RPrimitiveTypes.Int);

			Evaluate("#IF <IDS> IS NOT NULL\nselect 1 from dual\n#END", ids);

			Assert.AreEqual(1, blocks.Count);
			StringAssert.Contains("arrA000 SERV.NUMBER_ARRAY;", blocks[0]);
		}

		[Test]
		public void AnUnsetIntegerIsBoundAsNull()
		{
			var number = new CydaLixParameter(new CydaLixParameterMetaData("N", RPrimitiveTypes.Int));

			string text = Evaluate("#IF <N> = 1\nselect 1 from dual\n#ELSE\nselect 2 from dual\n#END", number);

			Assert.AreEqual(1, blocks.Count);
			StringAssert.Contains("select 2 from dual", text);
		}
	}
}

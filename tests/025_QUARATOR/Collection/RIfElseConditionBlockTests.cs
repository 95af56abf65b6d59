using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;
using QUARATOR.Tests.SaveProvider;

namespace QUARATOR.Tests.Framework.Collection
{
	/// <summary>
	/// Conditional blocks whose #IF condition is worked out by a PL/SQL block: the blocks sent to
	/// the database are noted by a session pool that runs nothing.
	/// </summary>
	[TestFixture]
	public class RIfElseConditionBlockTests
	{
		private RecordedSessionPool pool;

		[SetUp]
		public void SetUp()
		{
			pool = new RecordedSessionPool();
		}

		[TearDown]
		public void TearDown()
		{
			pool.Dispose();
		}

		/// <summary>The PL/SQL blocks sent to the database.</summary>
		private List<string> Blocks
		{
			get { return pool.Messages.Where(m => m.MethodName == "ExecuteDml").Select(m => (string)m.Args[0]).ToList(); }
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

			Assert.AreEqual(1, Blocks.Count);
			StringAssert.Contains("arrA000 SERV.NUMBER_ARRAY;", Blocks[0]);
		}

		[Test]
		public void AnUnsetIntegerIsBoundAsNull()
		{
			var number = new CydaLixParameter(new CydaLixParameterMetaData("N", RPrimitiveTypes.Int));

			string text = Evaluate("#IF <N> = 1\nselect 1 from dual\n#ELSE\nselect 2 from dual\n#END", number);

			Assert.AreEqual(1, Blocks.Count);
			StringAssert.Contains("select 2 from dual", text);
		}
	}
}

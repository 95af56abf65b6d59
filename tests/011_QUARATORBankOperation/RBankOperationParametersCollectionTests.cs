using NUnit.Framework;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.Tests.BankOperation
{
	/// <summary>
	/// A long parameter value is stored as a "<<SUBSTR>>" marker and numbered chunks; the loaded
	/// collection joins the chunks into the marked parameter and drops them.
	/// </summary>
	[TestFixture]
	public class RBankOperationParametersCollectionTests
	{
		static RBankOperationParameter Param(string name, string value)
		{
			RBankOperationParameter p = new RBankOperationParameter();
			p.New = true;
			p.Name = name;
			p.Value = value;
			return p;
		}

		[Test]
		public void ChunksAreJoinedUpToTheFirstGapAndRemoved()
		{
			RBankOperationParametersCollection parameters = new RBankOperationParametersCollection();
			parameters.Add(Param("Text", "<<substr>>"));
			parameters.Add(Param("Text001", "ab"));
			parameters.Add(Param("TEXT002", "cd"));
			parameters.Add(Param("Text004", "ef"));
			parameters.Add(Param("Other", "x"));

			parameters.Normalize();

			Assert.AreEqual("abcd", parameters.Find("text").Value);
			Assert.IsNull(parameters.Find("Text001"));
			Assert.IsNull(parameters.Find("Text002"));
			Assert.AreEqual("ef", parameters.Find("Text004").Value);
			Assert.AreEqual(3, parameters.Count);
		}
	}
}

using System.Linq;
using NUnit.Framework;
using QUARATOR.Common;

namespace QUARATOR.Tests.Framework.Activity
{
	/// <summary>
	/// The database block that RPLSQLQueryActivity runs for a phase: the block text is what is
	/// sent, and the phase's own parameters are handed to the provider, so that the error it reads
	/// back after the step is the one the block set.
	/// </summary>
	[TestFixture]
	public class RPLSQLQueryBlockTests
	{
		[Test]
		public void TheBlockSendsItsTextWithThePhasesOwnParameters()
		{
			RSavedParam error = new RSavedParam();
			error.Name = "sError";
			error.OraType = DbParameterType.Varchar2;
			error.TypeVal = typeof(string);
			error.Size = 32000;
			error.Direct = System.Data.ParameterDirection.Output;
			RSavedParamCollection parameters = new RSavedParamCollection();
			parameters.Add(error);

			RPLSQLAnonumousBlockAdapter block = new RPLSQLAnonumousBlockAdapter("begin :sError := null; end;", false, parameters);

			Assert.AreEqual("begin :sError := null; end;", block.ServiceName);
			Assert.AreSame(error, RServiceAdapter.ConvertToSP(block.Parameters).Single());
		}
	}
}

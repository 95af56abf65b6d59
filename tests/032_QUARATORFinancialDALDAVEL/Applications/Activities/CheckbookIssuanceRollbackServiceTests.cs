using System.Linq;
using NUnit.Framework;
using QUARATOR.Business.Financial.Services;
using QUARATOR.Common;

namespace QUARATOR.Tests.Financial.Applications.Activities
{
	/// <summary>
	/// The call that the checkbook issuance rollback step makes in its transaction: the package
	/// procedure and the operation, phase, document type and accounting-document flag it passes.
	/// </summary>
	[TestFixture]
	public class CheckbookIssuanceRollbackServiceTests
	{
		[Test]
		public void TheRollbackCallCarriesTheOperationPhaseTypeAndFlag()
		{
			RCheckBookIssuanceRollback call = new RCheckBookIssuanceRollback(5001m, 3m, 42m, true);

			// The provider binds each parameter to the value that the call's property holds.
			var values = call.Parameters.Cast<RLinkPropertyParam>().ToDictionary(p => p._Param.Name, p => p._Param.IsOutput ? "out" : p.GetValue(call));

			Assert.AreEqual("CHECKBOOK_RKO.IssuanceRollback", call.ServiceName);
			Assert.AreEqual(5001m, values["m_nOPID"]);
			Assert.AreEqual(3m, values["m_nPHID"]);
			Assert.AreEqual(42m, values["m_nIDTP"]);
			// The flag goes as a number.
			Assert.AreEqual(1m, System.Convert.ToDecimal(values["p_ROLLBACK_UCH"]));
			// The error and its parameters come back from the procedure.
			Assert.AreEqual("out", values["P_ERROR"]);
			Assert.AreEqual("out", values["P_ERROR_PARAM"]);
		}
	}
}

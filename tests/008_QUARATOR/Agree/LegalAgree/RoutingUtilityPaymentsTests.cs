using NUnit.Framework;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Common;

namespace QUARATOR.Tests.Business.Agree.LegalAgree
{
	/// <summary>
	/// Route payments of a payment-system agreement: no two live ones share their identifier in the
	/// outside system.
	/// </summary>
	[TestFixture]
	public class RoutingUtilityPaymentsTests
	{
		[Test]
		public void TwoLivePaymentsWithOneIdentifierStopTheSave()
		{
			var payments = new RRoutingUtilityPayments(new RObject(77m, 109L, "agree"));
			payments.CreateNewElement().ExternalAgreeID = 5;
			payments.CreateNewElement().ExternalAgreeID = 5;

			Assert.Throws<RGeneralException>(() => payments.Save(null));
		}
	}

	/// <summary>
	/// Conditions of a minimum-payment schema: a new one is built before its schema is chosen.
	/// </summary>
	[TestFixture]
	public class MOPSchemaPaymentConditionTests
	{
		[Test]
		public void ANewConditionWithoutASchemaStartsWithZeroBounds()
		{
			var condition = new RMOPSchemaPaymentCondition(true);

			Assert.AreEqual(0m, condition.MinRepament);
			Assert.AreEqual(0m, condition.MaxRepament);
		}
	}
}

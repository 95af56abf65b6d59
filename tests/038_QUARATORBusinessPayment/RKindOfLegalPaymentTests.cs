using NUnit.Framework;
using QUARATOR.Business.Payment;

namespace QUARATOR.Tests.Business.Payment
{
	/// <summary>
	/// A kind of legal payment given its templates in memory, as the shared budget kind is.
	/// </summary>
	[TestFixture]
	public class RKindOfLegalPaymentTests
	{
		[Test]
		public void AssignedTemplatesAreKeptAndGiveTheTemplateID()
		{
			var templates = new RTypicalLegalPaymentTemplateCollection();
			templates.Add(new RTypicalLegalPaymentTemplate(true) { TemplateID = 5 });
			var kind = new RKindOfLegalPayment(true);

			kind.Templates = templates;

			Assert.AreSame(templates, kind.Templates);
			Assert.AreEqual(5m, kind.TemplateID);
		}
	}
}

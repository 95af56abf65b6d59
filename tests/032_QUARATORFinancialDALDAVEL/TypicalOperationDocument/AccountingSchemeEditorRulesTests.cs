using NUnit.Framework;
using QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp;

namespace QUARATOR.Tests.Financial.TypicalOperationDocument
{
    /// <summary>
    /// The rules of the accounting scheme that its editor rests on: the number a new card detail
    /// template takes, and the sums that a currency register template names.
    /// </summary>
    [TestFixture]
    public class AccountingSchemeEditorRulesTests
    {
        // A new scheme has nothing stored, so its lists start empty without the database.
        private static RFinancialAccountingSxema NewScheme()
        {
            return new RFinancialAccountingSxema { New = true };
        }

        [Test]
        public void ANewCardDetailTemplateFollowsTheHighestNotDeleted()
        {
            RFinancialAccountingSxema scheme = NewScheme();
            RCardDetailTemplateCollection templates = scheme.CardDetailTemplateCollection;
            Assert.AreEqual(1, templates.GetNextTemplateNumber());

            RCardDetailTemplate first = new RCardDetailTemplate(scheme) { TemplateNumber = 1 };
            RCardDetailTemplate fourth = new RCardDetailTemplate(scheme) { TemplateNumber = 4 };
            templates.Add(first);
            templates.Add(fourth);
            Assert.AreEqual(5, templates.GetNextTemplateNumber());

            // A deleted template's number is free again.
            fourth.Deleted = true;
            Assert.AreEqual(2, templates.GetNextTemplateNumber());
        }

        [Test]
        public void ACurrencyRegisterTemplateFindsItsSumsByNameInTheScheme()
        {
            RFinancialAccountingSxema scheme = NewScheme();
            RFinSummOld outcome = new RFinSummOld(scheme) { Name = "SUMOUT" };
            scheme.SummCollection.Add(outcome);

            RCurrencyReestrTemplate template = new RCurrencyReestrTemplate(scheme);
            template.OutcomeSummaName = "sumout";
            Assert.AreSame(outcome, template.OutcomeSumma);
            Assert.AreEqual("SUMOUT", template.OutcomeSummaName);

            // A name the scheme does not hold finds no sum.
            template.IncomeSummaName = "NOSUCH";
            Assert.IsNull(template.IncomeSumma);
        }
    }
}

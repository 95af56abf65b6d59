using System.Reflection;
using NUnit.Framework;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp;

namespace QUARATOR.Tests.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
    /// <summary>
    /// A card statement template keeps how its content is found and the content itself in one
    /// packed column ("method:content"), which the save writes and the load reads back.
    /// </summary>
    [TestFixture]
    public class CardDetailTemplateStoredFormTests
    {
        [Test]
        public void ConstantContentIsReadWithItsColons()
        {
            var template = new RCardDetailTemplate(new RFinancialAccountingSxema());
            PropertyInfo column = typeof(RCardDetailTemplate).GetProperty("CardDetailContentExpr", BindingFlags.Instance | BindingFlags.NonPublic);

            column.SetValue(template, (int)RCardDetailContentEvaluationMethod.Constant + ":Перевод: с карты на карту");

            Assert.AreEqual(RCardDetailContentEvaluationMethod.Constant, template.CardDetailContentEvaluationMethod);
            Assert.AreEqual("Перевод: с карты на карту", template.CardDetailContent);
            Assert.AreEqual("4:Перевод: с карты на карту", column.GetValue(template));
        }
    }
}

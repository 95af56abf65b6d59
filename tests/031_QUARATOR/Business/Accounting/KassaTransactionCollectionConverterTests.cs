using NUnit.Framework;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.Accounting.Converter;

namespace QUARATOR.Tests.Business.Accounting
{
	[TestFixture]
	public class KassaTransactionCollectionConverterTests
	{
		[Test]
		public void NoPostingsAreReadWithoutADocumentOrBeforeItIsPosted()
		{
			var converter = new KassaTransactionCollectionConverter();

			Assert.IsNull(converter.Convert(new object[] { 0m, true }, typeof(RAccountingTransactionCollection), null, null));
			Assert.IsNull(converter.Convert(new object[] { 15m, false }, typeof(RAccountingTransactionCollection), null, null));
		}
	}
}

using System.Linq;
using NUnit.Framework;
using QUARATOR.Card.DALDAVEL.Application.ViewModels;
using QUARATOR.Common;

namespace QUARATOR.Tests.Card.DALDAVEL.Application.ViewModels
{
	/// <summary>
	/// What the reject screen sends to create a reject of a card transaction: the transaction, the
	/// error codes and the operator, and whether a new message is made as the number 1 or 0.
	/// </summary>
	[TestFixture]
	public class AdapterCompleteRejectTests
	{
		private static object Sent(RServiceAdapter adapter, string name)
		{
			return adapter.Parameters.Cast<RLinkPropertyParam>().Single(p => p._Param.Name == name).GetValue(adapter);
		}

		[Test]
		public void TheNewMessageChoiceIsSentAsOneOrZero()
		{
			var withNew = new AdapterCompleteReject(1234m, true, "0101;0203", 77m);

			Assert.AreEqual(1m, Sent(withNew, "pNEW"));
			Assert.AreEqual(1234m, Sent(withNew, "pSTRF"));
			Assert.AreEqual("0101;0203", Sent(withNew, "pERRS"));
			Assert.AreEqual(77m, Sent(withNew, "pIDOPERATOR"));
			Assert.AreEqual(0m, Sent(new AdapterCompleteReject(1234m, false, "0101", 77m), "pNEW"));
		}
	}
}

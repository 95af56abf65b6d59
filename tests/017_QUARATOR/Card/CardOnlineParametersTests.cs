/*
 * Checks that RCardOnlineParameters decodes the SRVF bits and the COTB value into typed settings,
 * and that GetOnlineParameters gives the same codes back. Decode builds each instance with a
 * currency whose CRCF is 100, an OVDL of 1500 and the last four values null.
 */
using NUnit.Framework;
using QUARATOR.Business.Card;
using QUARATOR.Business.Money;
using QUARATOR.Card.Model.Implementation;

namespace QUARATOR.Tests.Card
{
	/// <summary>
	/// A card's online parameters are stored as bit codes (SRVF, COTB); the card screens decode them
	/// into typed settings and encode them again on save, so a load and save keeps the codes.
	/// </summary>
	[TestFixture]
	public class CardOnlineParametersTests
	{
		/// <summary>
		/// SRVF bit values that the tests add together; each is a distinct power of two, so the
		/// sums never overlap.
		/// </summary>
		private const decimal ServicingArea1 = 0x40, ServicingArea2 = 0x80, Operational = 0x10,
			CashOperations = 0x8, CashConversion = 0x2, MerchandiseCheckOff = 0x100;

		private static RCardOnlineParameters Decode(decimal srvf, decimal cotb)
		{
			var currency = new RCurrency { New = true, CRCF = 100 };
			return new RCardOnlineParameters(srvf, cotb, currency, 1500, null, null, null, null);
		}

		[Test]
		public void StoredCodesAreDecodedAndComeBackUnchanged()
		{
			// 0x40 + 0x80 + 0x10 + 0x8 + 0x2 + 0x100 gives 474. The two area bits together decode
			// as world.
			decimal srvf = ServicingArea1 + ServicingArea2 + Operational + CashOperations + CashConversion + MerchandiseCheckOff;
			RCardOnlineParameters parameters = Decode(srvf, 0);

			Assert.AreEqual(CardOnlineWorkingAreas.world, parameters.WorkingArea);
			Assert.AreEqual(CardOnlineMethodOfServices.Electron, parameters.MethodOfService);
			Assert.AreEqual(CardOnlineOperationTypes.Cash, parameters.OperationType);
			Assert.AreEqual(CardOnlineConversionTypes.Cash, parameters.ConversionType);
			Assert.AreEqual(CardOnlineOverdraftLimitCheckEvents.CashOut | CardOnlineOverdraftLimitCheckEvents.StripeWalletTranslation, parameters.OverdraftLimitCheckEvent);
			// COTB 0 decodes as enable, while COTB 1 in the next test decodes as disable.
			Assert.AreEqual(CardOnlineOTBCodes.enable, parameters.OTBCode);

			decimal? outSrvf, cotb, ovdl, rsvb, crco, crre;
			parameters.GetOnlineParameters(out outSrvf, out cotb, out ovdl, out rsvb, out crco, out crre);
			// The decoded settings encode back to exactly 474, together with COTB 0 and the OVDL
			// of 1500 passed in.
			Assert.AreEqual(srvf, outSrvf);
			Assert.AreEqual(0, cotb);
			Assert.AreEqual(1500, ovdl);
		}

		[Test]
		public void EachAreaBitAloneGivesItsOwnArea()
		{
			Assert.AreEqual(CardOnlineWorkingAreas.national, Decode(ServicingArea2, 1).WorkingArea);
			Assert.AreEqual(CardOnlineWorkingAreas.international, Decode(ServicingArea1, 1).WorkingArea);
			Assert.AreEqual(CardOnlineWorkingAreas.None, Decode(0, 1).WorkingArea);
			Assert.AreEqual(CardOnlineOTBCodes.disable, Decode(0, 1).OTBCode);
		}
	}
}

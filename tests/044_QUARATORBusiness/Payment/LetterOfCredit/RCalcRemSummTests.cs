using System.Linq;
using NUnit.Framework;
using QUARATOR.Common;
using QUARATOR.Payment.LetterOfCredit;

namespace QUARATOR.Tests.Business.Payment.LetterOfCredit
{
	/// <summary>
	/// The remaining sum that LC.LC_CalcRemSumm returns for a letter of credit reaches the
	/// service as it was returned.
	/// </summary>
	[TestFixture]
	public class RCalcRemSummTests
	{
		[Test]
		public void AFractionalResultIsKept()
		{
			var service = new RCalcRemSumm(1m, 2m, 3m, 4m, 5m);
			service.Parameters.Cast<RLinkPropertyParam>().Single(p => p._Param.Name == "Result")._Param.Value = 1234.5m;

			service.SetAdapterPropertys();

			Assert.AreEqual(1234.5m, service.RemunerationSumm);
		}
	}
}

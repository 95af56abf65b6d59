using NUnit.Framework;
using QUARATOR.Agree.DALDAVEL;
using QUARATOR.Agree.DALDAVEL.ViewModels;
using QUARATOR.Business.Agree;

namespace QUARATOR.Tests.Agree.DALDAVEL.ViewModels
{
	/// <summary>
	/// The tariff types of an interest accrual scheme: a saved scheme writes only the bindings its
	/// card changed.
	/// </summary>
	[TestFixture]
	public class RExtendedSchemaTests
	{
		/// <summary>
		/// A binding is saved when it was switched on and deleted when it was switched off; switched
		/// back it is left as loaded.
		/// </summary>
		[Test]
		public void TariffBindingTellsHowItChangedSinceLoading()
		{
			var on = new HelperClassSchema(1m, "Начисление процентов по счёту", false);
			var off = new HelperClassSchema(5m, "Комиссия", true);

			on.IsChecked = true;
			off.IsChecked = false;
			Assert.AreEqual(1m, on.GetChanged());
			Assert.AreEqual(-1m, off.GetChanged());

			on.IsChecked = false;
			Assert.AreEqual(0m, on.GetChanged());
		}

		/// <summary>
		/// A new scheme of the main tariff wrapped without the deposit's product settings has no
		/// flags instead of failing when they are read.
		/// </summary>
		[Test]
		public void SchemaWrappedWithoutProductSettingsHasNoFlags()
		{
			var account = new RAgreeAccount(null, 0m, false) { New = true };
			var schema = new RAccountShema(new RTarif(1m, account), 0m);
			var wrapper = new _RAgreeAcountSchemaWrapper(schema, false);

			Assert.AreEqual((RTarrigFlag)0, wrapper.DFlags);
			Assert.AreEqual(false, wrapper.CalcMode);
		}
	}
}

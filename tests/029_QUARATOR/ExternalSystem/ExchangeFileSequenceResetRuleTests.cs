using System.Reflection;
using NUnit.Framework;
using QUARATOR.ExternalSystem;

namespace QUARATOR.Tests.ExternalSystem
{
	/// <summary>
	/// The reset of an exchange file type's numbering is kept at position 3 of the flag string
	/// T91FPRP, which the save sends and the load sets back; the code T91MCON tells how the messages'
	/// fields are formed.
	/// </summary>
	[TestFixture]
	public class ExchangeFileSequenceResetRuleTests
	{
		// The flag string is the setting's saved property (RSavedProperty), private to it.
		private static readonly PropertyInfo Fprp =
			typeof(RExchangeFileTypeSetting).GetProperty("Fprp", BindingFlags.Instance | BindingFlags.NonPublic);

		private static RExchangeFileTypeSetting Loaded(object fprp)
		{
			RExchangeFileTypeSetting setting = new RExchangeFileTypeSetting { New = true };
			Fprp.SetValue(setting, fprp);
			return setting;
		}

		[Test]
		public void AModeOfTwoDigitsSurvivesASaveAndALoad()
		{
			RExchangeFileTypeSetting saved = Loaded("10161");

			saved.SequenceResetRule = RExchangeFileNumberSequenceResetModes.Permanent;
			object sent = Fprp.GetValue(saved);

			Assert.AreEqual(RExchangeFileNumberSequenceResetModes.Permanent, Loaded(sent).SequenceResetRule);
			// The flags around it keep their positions.
			Assert.AreEqual("10A61", sent);
		}

		[Test]
		public void FieldsFormedByAProcedureAreACustomFunctionAndOtherNegativeCodesAWholeMessage()
		{
			Assert.AreEqual(RExchangeFileMessageFieldsCreationMethods.CustomFunction, WithFieldsMethod(-1m).MessageCreationMethods);
			Assert.AreEqual(RExchangeFileMessageFieldsCreationMethods.Whole, WithFieldsMethod(-2m).MessageCreationMethods);
		}

		// The code of the fields' method is the setting's saved property T91MCON, private to it.
		private static RExchangeFileTypeSetting WithFieldsMethod(decimal mcon)
		{
			RExchangeFileTypeSetting setting = new RExchangeFileTypeSetting { New = true };
			typeof(RExchangeFileTypeSetting).GetProperty("MCON", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(setting, (decimal?)mcon);
			return setting;
		}

		[Test]
		public void StoredModesKeepTheirMeaning()
		{
			Assert.AreEqual(RExchangeFileNumberSequenceResetModes.Cyclic1_9, Loaded("009").SequenceResetRule);
			Assert.AreEqual(RExchangeFileNumberSequenceResetModes.Cyclic1_999, Loaded("00").SequenceResetRule);
		}
	}
}

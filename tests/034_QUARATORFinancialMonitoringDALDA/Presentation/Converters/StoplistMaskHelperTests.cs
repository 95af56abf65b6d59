/*
 * Tests StoplistMaskHelper.GetMaskTextRepresentation, which turns a decimal search mask into
 * labels for its set flags, choosing the flag set by object type: natural clients use the
 * registered client flags and organizations the legal client flags.
 */
using NUnit.Framework;
using QUARATOR.Core;
using QUARATOR.FinancialMonitoring;
using QUARATOR.FinancialMonitoring.DALDAVEL.Presentation.Converters;

namespace QUARATOR.Tests.FinancialMonitoring.DALDAVEL.Presentation.Converters
{
	[TestFixture]
	public class StoplistMaskHelperTests
	{
		[Test]
		public void NaturalClientMaskListsItsFlagsInTheFixedOrder()
		{
			// The flags are combined in a different order from the expected text, so the helper
			// lists labels in its own fixed order; each label is followed by a separator and the
			// last by a single space.
			var mask = StoplistSearchMaskForRegisteredCientFlags.BirthDate | StoplistSearchMaskForRegisteredCientFlags.Name
				| StoplistSearchMaskForRegisteredCientFlags.Surname | StoplistSearchMaskForRegisteredCientFlags.DocumentNumber;

			Assert.AreEqual("Ф | И | НомДок | Д/Р ",
				StoplistMaskHelper.GetMaskTextRepresentation(RObjectStandardTypes.NaturalClient, (decimal)mask));
		}

		[Test]
		public void NaturalClientSearchModesHaveTheirOwnLabels()
		{
			var mask = StoplistSearchMaskForRegisteredCientFlags.ConcatSeriesNumber | StoplistSearchMaskForRegisteredCientFlags.IncompleteAccordance
				| StoplistSearchMaskForRegisteredCientFlags.AutoActualization | StoplistSearchMaskForRegisteredCientFlags.ActualDocument
				| StoplistSearchMaskForRegisteredCientFlags.Transliteration;

			Assert.AreEqual("ДействДок | Тран | АвтоАкт | НС | Конкат ",
				StoplistMaskHelper.GetMaskTextRepresentation(RObjectStandardTypes.NaturalClient, (decimal)mask));
		}

		[Test]
		public void OrganizationMaskReadsTheLegalClientFlags()
		{
			var mask = StoplistSearchMaskForLegalCientFlags.INN | StoplistSearchMaskForLegalCientFlags.FuzzyMatch;

			Assert.AreEqual("ИНН | НечПоиск ",
				StoplistMaskHelper.GetMaskTextRepresentation(RObjectStandardTypes.Organization, (decimal)mask));
		}

		[Test]
		public void EmptyMaskHasNoDataAndAnotherObjectTypeHasNoLabels()
		{
			// A zero mask gives a fixed no-data text rather than an empty string.
			Assert.AreEqual("Нет данных", StoplistMaskHelper.GetMaskTextRepresentation(RObjectStandardTypes.NaturalClient, 0));
			// A non-zero mask whose bits give no label for the object type yields an empty string,
			// unlike the zero mask.
			Assert.AreEqual("", StoplistMaskHelper.GetMaskTextRepresentation(RObjectStandardTypes.Organization, 4096));
		}
	}
}

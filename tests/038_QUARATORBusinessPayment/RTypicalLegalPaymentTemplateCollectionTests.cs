/*
 * Tests RTypicalLegalPaymentTemplateCollection version look-up and the copy of versions that a
 * grouped template holds. GetTemplateForDate returns a version whose actual date is on or before
 * the day asked for, ignoring the time of day, and a version with no actual date is in force on
 * any day.
 */
using System;
using NUnit.Framework;
using QUARATOR.Business.Payment;

namespace QUARATOR.Tests.Business.Payment
{
	/// <summary>
	/// Versions of a typical legal payment template: the version in force on a day, and the
	/// versions a grouped template carries.
	/// </summary>
	[TestFixture]
	public class RTypicalLegalPaymentTemplateCollectionTests
	{
		private static RTypicalLegalPaymentTemplate Version(DateTime? actualDate)
		{
			return new RTypicalLegalPaymentTemplate(true) { ActualDate = actualDate };
		}

		[Test]
		public void TemplateForDateIsTheFirstVersionInForceThatDay()
		{
			var june = Version(new DateTime(2020, 6, 1));
			var january = Version(new DateTime(2020, 1, 1));
			var versions = new RTypicalLegalPaymentTemplateCollection();
			versions.Add(june);
			versions.Add(january);

			Assert.AreSame(june, versions.GetTemplateForDate(new DateTime(2020, 7, 15)));
			Assert.AreSame(january, versions.GetTemplateForDate(new DateTime(2020, 3, 15, 10, 30, 0)));
			// A time late on a version's own start day still finds that version.
			Assert.AreSame(june, versions.GetTemplateForDate(new DateTime(2020, 6, 1, 23, 59, 0)));
			// A day before every dated version gives null.
			Assert.IsNull(versions.GetTemplateForDate(new DateTime(2019, 12, 31)));

			versions.Add(Version(null));
			// An undated version is in force even before all the dated ones.
			Assert.IsNotNull(versions.GetTemplateForDate(new DateTime(2019, 12, 31)));
		}

		[Test]
		public void GroupedTemplateKeepsItsOwnVersionsSortedByDate()
		{
			var group = new RTypicalLegalPaymentTemplateCollection();
			group.Add(Version(new DateTime(2021, 1, 1)));
			group.Add(Version(new DateTime(2020, 1, 1)));
			var template = Version(null);

			// SetAllTemplates keeps its own sorted copy: clearing the group afterwards still
			// leaves the template two versions, earliest first, although they were added latest
			// first.
			template.SetAllTemplates(group);
			group.Clear();

			Assert.AreEqual(2, template.AllTemplates.Count);
			Assert.AreEqual(new DateTime(2020, 1, 1), template.AllTemplates[0].ActualDate);
			Assert.AreEqual(new DateTime(2021, 1, 1), template.AllTemplates[1].ActualDate);
		}
	}
}

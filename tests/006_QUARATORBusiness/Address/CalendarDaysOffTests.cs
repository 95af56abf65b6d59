using System;
using System.Linq;
using NUnit.Framework;
using QUARATOR.Address;

namespace QUARATOR.Tests.Business.Address
{
	/// <summary>
	/// The calendar screen marks the calendar's days off, which are saved with the calendar as its
	/// dates of kind 14.
	/// </summary>
	[TestFixture]
	public class CalendarDaysOffTests
	{
		[Test]
		public void ChosenDaysBecomeTheDaysOffAndTheOthersAreDeleted()
		{
			RCalendar calendar = new RCalendar();
			calendar.New = true;
			RCalendarDate kept = new RCalendarDate(new DateTime(2021, 1, 1), 14, calendar);
			RCalendarDate dropped = new RCalendarDate(new DateTime(2021, 1, 2), 14, calendar);
			RCalendarDate otherKind = new RCalendarDate(new DateTime(2021, 1, 3), 1, calendar);
			calendar.CalendarDateCollection.Add(kept);
			calendar.CalendarDateCollection.Add(dropped);
			calendar.CalendarDateCollection.Add(otherKind);

			calendar.SetDaysOff(new[] { new DateTime(2021, 1, 1), new DateTime(2021, 1, 9, 12, 0, 0) });

			Assert.IsFalse(kept.Deleted);
			Assert.IsTrue(dropped.Deleted);
			Assert.IsFalse(otherKind.Deleted);
			RCalendarDate added = calendar.CalendarDateCollection.Last();
			Assert.IsTrue(added.New);
			Assert.AreEqual(14, added.DateKind);
			CollectionAssert.AreEquivalent(new[] { new DateTime(2021, 1, 1), new DateTime(2021, 1, 9) }, calendar.DaysOff);
		}

		/// <summary>
		/// Outside the calendar's period, Saturday and Sunday are the days off.
		/// </summary>
		[Test]
		public void OutsideThePeriodTheWeekendIsOff()
		{
			RCalendar calendar = new RCalendar();
			calendar.New = true;

			Assert.IsFalse(calendar.IsWorkDay(new DateTime(2000, 1, 1)));
			Assert.IsFalse(calendar.IsWorkDay(new DateTime(2000, 1, 2)));
			Assert.IsTrue(calendar.IsWorkDay(new DateTime(2000, 1, 5)));
			Assert.IsTrue(calendar.IsWorkDay(new DateTime(2000, 1, 7)));
		}
	}
}

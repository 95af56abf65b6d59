/*
 * Covers the range collection's checks. CheckWeekDayPeriod compares a candidate's span of days
 * with the stored ranges, and CheckTimePeriod compares the hours of ranges over the same days.
 * Both return errors, which the tests count, and skip the stored range given as the second
 * argument. GetDistinctWeekRanges maps each start day to a finish day.
 */
using System;
using System.Linq;
using NUnit.Framework;
using QUARATOR.Business.Schedule;

namespace QUARATOR.Tests.Business.Schedule
{
	/// <summary>
	/// The schedule content editor accepts a range only when these checks find no error.
	/// </summary>
	[TestFixture]
	public class ScheduleRangeCollectionTests
	{
		/// <summary>
		/// Times are whole hours added to RScheduleRange.DefaultDateTime, so 9 and 13 give 9:00 to
		/// 13:00 on the same base date.
		/// </summary>
		private static RScheduleRange Range(RWeekDays from, RWeekDays to, int beginHour, int endHour)
		{
			var range = new RScheduleRange(true) { StartRangeDay = from, FinishRangeDay = to };
			range.BeginTime = RScheduleRange.DefaultDateTime.AddHours(beginHour);
			range.EndTime = RScheduleRange.DefaultDateTime.AddHours(endHour);
			return range;
		}

		[Test]
		public void WeekDayRangesMayNotCrossOrShareAStartWithAnotherEnd()
		{
			var weekdays = Range(RWeekDays.Monday, RWeekDays.Friday, 9, 13);
			var content = new RScheduleRangeCollection { weekdays };

			// The same Monday–Friday span with other hours gives no error, and neither does a span
			// of other days.
			Assert.AreEqual(0, content.CheckWeekDayPeriod(Range(RWeekDays.Monday, RWeekDays.Friday, 14, 18), null).Count);
			Assert.AreEqual(0, content.CheckWeekDayPeriod(Range(RWeekDays.Saturday, RWeekDays.Sunday, 10, 12), null).Count);

			// Monday–Wednesday starts on the stored range's Monday but ends elsewhere. This gives
			// one error whose Parameters name the stored range's days.
			var sameStart = content.CheckWeekDayPeriod(Range(RWeekDays.Monday, RWeekDays.Wednesday, 9, 13), null);
			Assert.AreEqual(1, sameStart.Count);
			StringAssert.Contains("Понедельник-Пятница", sameStart.OfType<QUARATOR.Common.RError>().First().Parameters);

			// Wednesday–Thursday lies inside Monday–Friday and also gives one error.
			Assert.AreEqual(1, content.CheckWeekDayPeriod(Range(RWeekDays.Wednesday, RWeekDays.Thursday, 9, 13), null).Count);

			// The range being edited is not checked against itself, nor are deleted ones.
			Assert.AreEqual(0, content.CheckWeekDayPeriod(Range(RWeekDays.Monday, RWeekDays.Wednesday, 9, 13), weekdays).Count);
			// Once the only range is deleted, the check skips it and HasActualRecords finds no
			// remaining record.
			weekdays.Deleted = true;
			Assert.AreEqual(0, content.CheckWeekDayPeriod(Range(RWeekDays.Wednesday, RWeekDays.Thursday, 9, 13), null).Count);
			Assert.IsFalse(content.HasActualRecords());
		}

		[Test]
		public void AWiderRangeMayNotEncloseAnExistingOne()
		{
			var content = new RScheduleRangeCollection { Range(RWeekDays.Wednesday, RWeekDays.Thursday, 9, 13) };

			// Monday–Friday encloses the stored Wednesday–Thursday, and the error names the
			// enclosed range.
			var enclosing = content.CheckWeekDayPeriod(Range(RWeekDays.Monday, RWeekDays.Friday, 9, 13), null);
			Assert.AreEqual(1, enclosing.Count);
			StringAssert.Contains("Среда-Четверг", enclosing.OfType<QUARATOR.Common.RError>().First().Parameters);
		}

		[Test]
		public void TimesOfTheSameDaysMayNotOverlapOrTouch()
		{
			var content = new RScheduleRangeCollection { Range(RWeekDays.Monday, RWeekDays.Friday, 9, 12) };

			Assert.AreEqual(0, content.CheckTimePeriod(Range(RWeekDays.Monday, RWeekDays.Friday, 13, 18), null).Count);
			// Traced against 9–12: 13–18 leaves a gap and passes, 12–15 touches at 12:00 and
			// fails, and 10–11 lies inside and fails.
			Assert.AreEqual(1, content.CheckTimePeriod(Range(RWeekDays.Monday, RWeekDays.Friday, 12, 15), null).Count);
			Assert.AreEqual(1, content.CheckTimePeriod(Range(RWeekDays.Monday, RWeekDays.Friday, 10, 11), null).Count);
			// Other days are not compared by time.
			Assert.AreEqual(0, content.CheckTimePeriod(Range(RWeekDays.Saturday, RWeekDays.Sunday, 9, 12), null).Count);
		}

		[Test]
		public void DistinctWeekRangesKeepTheFirstFinishOfEachStart()
		{
			var content = new RScheduleRangeCollection
			{
				Range(RWeekDays.Monday, RWeekDays.Friday, 9, 12),
				Range(RWeekDays.Monday, RWeekDays.Friday, 13, 18),
				Range(RWeekDays.Saturday, RWeekDays.Saturday, 10, 14)
			};

			// Both Monday ranges finish on Friday and collapse to one entry; the Saturday range
			// gives the second entry.
			var ranges = content.GetDistinctWeekRanges();
			Assert.AreEqual(2, ranges.Count);
			Assert.AreEqual(RWeekDays.Friday, ranges[RWeekDays.Monday]);
			Assert.AreEqual(RWeekDays.Saturday, ranges[RWeekDays.Saturday]);
		}
	}
}

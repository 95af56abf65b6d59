/*
 * Checks the collection's day-and-month check and its duplicate check. It also checks that
 * ApplyToCalendars set on the collection reaches holidays added afterwards.
 */
using NUnit.Framework;
using QUARATOR.Address;

namespace QUARATOR.Tests.Business.Address
{
	/// <summary>
	/// The holiday editor saves its list only when these checks pass.
	/// </summary>
	[TestFixture]
	public class HolidaysCollectionTests
	{
		private static RHoliday Holiday(int day, RMonth month)
		{
			return new RHoliday { New = true, Day = day, Month = month };
		}

		[Test]
		public void DayMustExistInItsMonth()
		{
			// 29 February counts as a real day, so leap days pass; 31 April does not.
			var holidays = new RHolidaysCollection { Holiday(29, RMonth.February), Holiday(31, RMonth.December) };
			Assert.IsTrue(holidays.CheckDayAndMonth());

			holidays.Add(Holiday(31, RMonth.April));
			Assert.IsFalse(holidays.CheckDayAndMonth());
		}

		[Test]
		public void SameDayOfSameMonthIsADouble()
		{
			// The same day in different months is not a double.
			var holidays = new RHolidaysCollection { Holiday(1, RMonth.May), Holiday(1, RMonth.June) };
			Assert.IsTrue(holidays.CheckForNoDoubles());

			holidays.Add(Holiday(1, RMonth.May));
			Assert.IsFalse(holidays.CheckForNoDoubles());
		}

		[Test]
		public void ApplyToCalendarsReachesHolidaysAddedLater()
		{
			var holidays = new RHolidaysCollection { Holiday(7, RMonth.January) };
			holidays.ApplyToCalendars = true;
			// This holiday is added after the flag was set and must still carry it.
			holidays.Add(Holiday(8, RMonth.March));

			foreach (RHoliday holiday in holidays)
				Assert.IsTrue(holiday.ApplyToCalendars);
		}
	}
}

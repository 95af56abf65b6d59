using System;
using NUnit.Framework;
using QUARATOR.Business.TypeManager.Reglament;

namespace QUARATOR.Tests.Reglament
{
    /// <summary>
    /// The start dates of a typical reglament: the stored timetable is parsed and asked for the
    /// next run, as RTypicalReglament.GetStartDate does.
    /// </summary>
    [TestFixture]
    public class TimetableTests
    {
        // Three runs a day (every 8 hours) inside the 09:00-18:00 window.
        private const string ThreeTimesADay = "0;3;1;2;09:00:00;18:00:00";

        [Test]
        public void PeriodicalTimetableKeepsRunsInsideTheWindow()
        {
            Timetable timetable = Timetable.GetTimetable(ThreeTimesADay);

            Assert.AreEqual(TimetableType.Periodical, timetable.TimetableType);
            // A first try inside the window runs at once; one before it waits for its start.
            Assert.AreEqual(new DateTime(2026, 3, 2, 10, 0, 0), timetable.GetNextDate(new DateTime(2026, 3, 2, 10, 0, 0), true));
            Assert.AreEqual(new DateTime(2026, 3, 2, 9, 0, 0), timetable.GetNextDate(new DateTime(2026, 3, 2, 7, 30, 0), true));
            // The next run is a third of a day later, and one past the window moves to the next day's start.
            Assert.AreEqual(new DateTime(2026, 3, 2, 18, 0, 0), timetable.GetNextDate(new DateTime(2026, 3, 2, 10, 0, 0), false));
            Assert.AreEqual(new DateTime(2026, 3, 3, 9, 0, 0), timetable.GetNextDate(new DateTime(2026, 3, 2, 12, 0, 0), false));
        }

        [Test]
        public void PeriodicalTimetableKeepsRunsAfterMidnightInANightWindow()
        {
            // Three runs a day inside the 22:00-02:00 window, which crosses midnight.
            Timetable timetable = Timetable.GetTimetable("0;3;1;2;22:00:00;02:00:00");

            Assert.AreEqual(new DateTime(2026, 3, 2, 1, 0, 0), timetable.GetNextDate(new DateTime(2026, 3, 2, 1, 0, 0), true));
        }

        [Test]
        public void RelationalTimetableRunsOnTheGivenDayOfEachMonth()
        {
            // The second day of every month, 10:00-12:00.
            Timetable timetable = Timetable.GetTimetable("1;2;2;5;10:00:00;12:00:00");

            Assert.AreEqual(TimetableType.RelationalDate, timetable.TimetableType);
            Assert.AreEqual(new DateTime(2026, 3, 2, 10, 0, 0), timetable.GetNextDate(new DateTime(2026, 3, 2, 8, 0, 0), true));
            Assert.AreEqual(new DateTime(2026, 4, 2, 10, 0, 0), timetable.GetNextDate(new DateTime(2026, 3, 15, 8, 0, 0), true));
        }

        [Test]
        public void RelationalTimetableAskedBeforeTheFirstPositionOfTheYearTakesIt()
        {
            // The second day of every month, asked on the first of January.
            Timetable timetable = Timetable.GetTimetable("1;2;2;5;10:00:00;12:00:00");

            Assert.AreEqual(new DateTime(2026, 1, 2, 10, 0, 0), timetable.GetNextDate(new DateTime(2026, 1, 1, 8, 0, 0), true));
        }

        [Test]
        public void AddMovesByWholePeriods()
        {
            DateTime date = new DateTime(2026, 1, 31);
            Assert.AreEqual(new DateTime(2026, 2, 28), Timetable.Add(date, PeriodType.MONTH));
            Assert.AreEqual(new DateTime(2026, 7, 31), Timetable.Add(date, PeriodType.HALFYEAR));
            Assert.AreEqual(new DateTime(2026, 2, 14), Timetable.Add(date, PeriodType.WEEK, 2));
        }

        [TestCase("")]
        [TestCase("0;3;1;2;09:00:00")]
        [TestCase("2;1;1;1;09:00:00;18:00:00")]
        public void WrongDescriptionIsRejected(string description)
        {
            Assert.Throws<FormatException>(() => Timetable.GetTimetable(description));
        }
    }
}

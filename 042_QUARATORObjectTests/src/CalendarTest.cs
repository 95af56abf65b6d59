/*
 * Round-trips every object of type 713 through XML export and import and through merge, using the
 * shared ObjectTestsBase helpers. Each test runs for the fixed id 4 and for each id that
 * GetCalendar1 returns.
 */
using System;
using System.Collections.Generic;
using NUnit.Framework;

using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Common.Tests.Helpers;
using QUARATOR.Core;
using QUARATOR.Object.Tests.ObjectTestsForTransfer;

namespace QUARATOR.Object.Tests
{
  [TestFixture]
  public class CalendarTest
  {
    [Category("ok")]
    [Test]
    [TestCase(4, Description = "календарь")]
    [TestCaseSource("GetCalendar1")]
    public void CalendarXMLTest(decimal id)
    {
      ObjectTestsBase.XmlTest(713, id, false);
    }


    [Test]
    [TestCase(4, Description = "календарь")]
    [TestCaseSource("GetCalendar1")]
    public void CalendarMegereTest(decimal id)
    {
      ObjectTestsBase.MergeTest(713, id);
    }

    public static List<TestCaseData> GetCalendar1()
    {
      // Builds one TestCaseData per object of type 713 found by the helper; both tests above take
      // their ids from this list.
      List<TestCaseData> testData = ObjectTestsBase.GetAllObjectsIdByType(713, 0);
      return testData;
    }

  }
}

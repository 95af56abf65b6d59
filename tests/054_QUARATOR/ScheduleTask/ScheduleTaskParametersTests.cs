/*
 * Checks that RScheduleTask.GetParameterCollection splits ReportParametersString into named values
 * in text order.
 */
using System.Collections.Generic;
using NUnit.Framework;
using QUARATOR.Business.ScheduleTask;
using QUARATOR.Core;

namespace QUARATOR.Tests.ScheduleTask
{
    /// <summary>
    /// A schedule task keeps its report parameters as one "name=value;" text.
    /// </summary>
    [TestFixture]
    public class ScheduleTaskParametersTests
    {
        [Test]
        public void ParametersAreReadFromTextEndingWithSeparator()
        {
            // The text ends with the separator, yet only two parameters are expected, so the
            // trailing ';' yields no empty entry. The value "2" stays text.
            RScheduleTask task = new RScheduleTask { New = true, ReportParametersString = "dDATE=01.03.2026;nMODE=2;" };

            List<NamedValue> parameters = task.GetParameterCollection();

            Assert.AreEqual(2, parameters.Count);
            Assert.AreEqual("nMODE", parameters[1].Name);
            Assert.AreEqual("2", parameters[1].Value);
        }
    }
}

using System;
using NUnit.Framework;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Controls.Xaml;

namespace QUARATOR.Tests.Controls.Xaml
{
    /// <summary>
    /// The .NET types that the columns of a report table are built with.
    /// </summary>
    [TestFixture]
    public class ReportHelperTests
    {
        [Test]
        public void EachReportTypeGivesItsOwnNetType()
        {
            Assert.AreEqual(typeof(bool), ReportHelper.ConvertToNetType(CydaLixType.Bool));
            Assert.AreEqual(typeof(DateTime), ReportHelper.ConvertToNetType(CydaLixType.Date));
            Assert.AreEqual(typeof(decimal), ReportHelper.ConvertToNetType(CydaLixType.Number));
            Assert.AreEqual(typeof(string), ReportHelper.ConvertToNetType(CydaLixType.String));
        }
    }
}

using NUnit.Framework;
using QUARATOR.ReportGeneration.ReportEditor.test;

namespace QUARATOR.Tests.ReportGeneration.ReportEditor
{
    /// <summary>
    /// The settings of the report tests keep each check in a bit of its own: turning one check on
    /// or off leaves the others as they were.
    /// </summary>
    [TestFixture]
    public class ReportTestSettingTests
    {
        [Test]
        public void EachCheckTurnsOnAndOffAlone()
        {
            RReportTestSetting setting = new RReportTestSetting();
            Assert.IsFalse(setting.CheskMainSql);
            Assert.IsTrue(setting.CheskOnlyDefaultForm);

            setting.CheskFormExist = true;
            setting.CheskMainSql = true;

            Assert.IsTrue(setting.CheskFormExist);
            Assert.IsTrue(setting.CheskMainSql);
            Assert.IsFalse(setting.CheskParamSql);
            Assert.IsTrue(setting.CheskOnlyDefaultForm);
            Assert.IsFalse(setting.CheskTransitions);

            setting.CheskMainSql = false;
            setting.CheskOnlyDefaultForm = false;

            Assert.IsFalse(setting.CheskMainSql);
            Assert.IsTrue(setting.CheskFormExist);
            Assert.IsFalse(setting.CheskOnlyDefaultForm);
        }
    }
}

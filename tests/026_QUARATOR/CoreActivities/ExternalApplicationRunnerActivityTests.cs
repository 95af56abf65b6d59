/*
 * Runs ExternalApplicationRunnerActivity with a shell command that sleeps one second and then
 * writes a mark file. Whether the file exists shows whether the program ran and whether it
 * finished before the step terminated.
 */
using System.IO;
using System.Threading;
using NUnit.Framework;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.CoreActivities;
using QUARATOR.Unity.Core;

namespace QUARATOR.Tests.CoreActivities
{
    /// <summary>
    /// The step that runs an outside program, started as the host starts a step: built with the
    /// script state, put under the root activity and started with the step's named parameters.
    /// It waits for the program to end; on rollback it runs nothing.
    /// </summary>
    [TestFixture]
    public class ExternalApplicationRunnerActivityTests
    {
        /// <summary>
        /// Path of the mark file, made unique per test so runs never see each other's files;
        /// TearDown deletes it.
        /// </summary>
        private string m_Mark;

        [SetUp]
        public void CreateRoot()
        {
            if (ServiceLocator.Instance == null)
                new UnityRun().Run();
            if (RActivityFactory.Current.RootActivity == null)
                RActivityFactory.Current.CreateActivity<QUARATOR.Activity.Application.RApplicationActivity>();
            m_Mark = Path.Combine(Path.GetTempPath(), "external-runner-" + Path.GetRandomFileName());
        }

        [TearDown]
        public void DeleteMark()
        {
            if (File.Exists(m_Mark))
                File.Delete(m_Mark);
        }

        private void RunStep(bool rollback)
        {
            // The third ScriptState argument is the rollback flag passed in by the test.
            ScriptState state = new ScriptState(null, 1, rollback, null, null, null, new ActivityParameters(), true, null);
            ExternalApplicationRunnerActivity step = new ExternalApplicationRunnerActivity(state);
            ActivityParameters parameters = new ActivityParameters();
            parameters.Add(new RNamedNullableValue("ApplicationName", new StringWrapper("/bin/sh")));
            // The mark path sits in single quotes inside the double-quoted script, so the shell
            // takes it as one argument.
            parameters.Add(new RNamedNullableValue("ApplicationParameters", new StringWrapper("-c \"sleep 1; echo done > '" + m_Mark + "'\"")));
            ManualResetEvent terminated = new ManualResetEvent(false);
            step.Terminated += sender => terminated.Set();
            RActivityFactory.Current.RootActivity.AddChildActivity(step);

            step.Start(parameters);

            // Waits up to thirty seconds for the step to terminate, while the program itself takes
            // about one second.
            Assert.IsTrue(terminated.WaitOne(30000), "the step kept running: " + step.State);
        }

        [Test]
        public void StepEndsOnlyAfterTheProgramHasEnded()
        {
            RunStep(false);

            Assert.IsTrue(File.Exists(m_Mark), "the step ended before the program it started");
        }

        [Test]
        public void RollbackRunsNoProgram()
        {
            RunStep(true);
            // A started program would write the mark after its one-second sleep, so waiting two
            // seconds gives the file time to appear before the check.
            Thread.Sleep(2000);

            Assert.IsFalse(File.Exists(m_Mark));
        }
    }
}

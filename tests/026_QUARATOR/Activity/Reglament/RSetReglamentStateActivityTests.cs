/*
 * Starts an RSetReglamentStateActivity with a state id it does not recognise. The test checks that
 * the step terminates and records, in the script state, a parameter error that names that
 * parameter.
 */
using System.Linq;
using System.Threading;
using NUnit.Framework;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.Reglament;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Unity.Core;

namespace QUARATOR.Tests.Activity.Reglament
{
    /// <summary>
    /// The step that sets the state of the reglament tasks of an operation checks its state id
    /// before it touches any task.
    /// </summary>
    [TestFixture]
    public class RSetReglamentStateActivityTests
    {
        [SetUp]
        public void CreateRoot()
        {
            // Builds the service locator and the root application activity only when they are
            // missing, because the step is added under the root below.
            if (ServiceLocator.Instance == null)
                new UnityRun().Run();
            if (RActivityFactory.Current.RootActivity == null)
                RActivityFactory.Current.CreateActivity<QUARATOR.Activity.Application.RApplicationActivity>();
        }

        [Test]
        public void UnknownStateIdEndsTheStepWithAParameterError()
        {
            // A fresh script state with rollback off. GetErrors on it afterwards returns what the
            // step recorded.
            ScriptState state = new ScriptState(null, 1, false, null, null, null, new ActivityParameters(), true, null);
            RSetReglamentStateActivity step = new RSetReglamentStateActivity(state);
            ActivityParameters parameters = new ActivityParameters();
            parameters.Add(new RNamedNullableValue("ИдентификаторСостояния", new NumberWrapper(4m)));
            // The step ends asynchronously, so the test waits for Terminated for up to ten seconds
            // and reports the step state if the event never comes.
            ManualResetEvent terminated = new ManualResetEvent(false);
            step.Terminated += sender => terminated.Set();
            RActivityFactory.Current.RootActivity.AddChildActivity(step);

            step.Start(parameters);

            Assert.IsTrue(terminated.WaitOne(10000), "the step kept running: " + step.State);
            string errors, errorParams;
            state.GetErrors(out errors, out errorParams);
            Assert.AreEqual("ERROR_PARAMS", errors);
            Assert.AreEqual("ИдентификаторСостояния", errorParams);
        }
    }
}

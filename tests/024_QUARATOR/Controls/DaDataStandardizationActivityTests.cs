using System;
using System.Threading;
using NUnit.Framework;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Unity.Core;

namespace QUARATOR.Tests.Controls
{
    /// <summary>
    /// The step that sends a phone, passport or e-mail to the address cleaning service is started
    /// by its class name, as the start starts a phase; it reads the service's account from the
    /// standard settings collection before it asks anything.
    /// </summary>
    [TestFixture]
    public class DaDataStandardizationActivityTests
    {
        [SetUp]
        public void CreateRoot()
        {
            if (ServiceLocator.Instance == null)
                new UnityRun().Run();
            if (RActivityFactory.Current.RootActivity == null)
                RActivityFactory.Current.CreateActivity<QUARATOR.Activity.Application.RApplicationActivity>();
        }

        [Test]
        public void WithoutTheServiceAccountTheStepEndsWithoutAResult()
        {
            Type type = typeof(RActivityFactory).Assembly.GetType("QUARATOR.Controls.DaDataStandardizationActivity", true, true);
            ScriptState state = new ScriptState(null, 1, false, null, null, null, new ActivityParameters(), true, null);
            IActivity step = (IActivity)type.GetConstructor(new[] { typeof(IScriptState) }).Invoke(new object[] { state });
            StringWrapper result = new StringWrapper();
            ActivityParameters parameters = new ActivityParameters();
            parameters.Add(new RNamedNullableValue("СтрокаПроверки", new StringWrapper("+7 495 123-45-67")));
            parameters.Add(new RNamedNullableValue("ТипЗапроса", new StringWrapper(" Phone")));
            parameters.Add(new RNamedNullableValue("XmlРезультат", result));
            ManualResetEvent terminated = new ManualResetEvent(false);
            step.Terminated += sender => terminated.Set();
            RActivityFactory.Current.RootActivity.AddChildActivity(step);

            step.Start(parameters);

            Assert.IsTrue(terminated.WaitOne(10000), "the step kept running: " + step.State);
            Assert.IsTrue(result.IsNull, "the step wrote: " + result.Value);
        }
    }
}

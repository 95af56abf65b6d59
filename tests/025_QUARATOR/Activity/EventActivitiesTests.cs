/*
 * Runs the event activities for real under a root activity. SetUp starts the container and the
 * root once. Each test then creates its activity through RActivityFactory.Current, starts it and
 * waits on a ManualResetEvent set from Started or Terminated. Each wait is capped at ten seconds,
 * and its failure message shows the activity's State.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using NUnit.Framework;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.Event;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.Unity.Core;

namespace QUARATOR.Tests.Framework.Activity
{
    /// <summary>
    /// The event services that the start creates under the root activity through the factory: the
    /// event manager activity registers the shared event manager while it runs, and the message
    /// bridge without a broker address ends without connecting.
    /// </summary>
    [TestFixture]
    public class EventActivitiesTests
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
        public void EventManagerHandsEventsOnOnlyWhileItsActivityRuns()
        {
            IEventManager manager = ServiceLocator.Instance.Resolve<IEventManager>();
            List<IEvent> received = new List<IEvent>();
            OnEventHandler handler = e => received.Add(e);
            // Subscribed before the activity starts, so the handler sees every event passed on
            // while it runs.
            manager.OnEvent += handler;
            IActivity activity = RActivityFactory.Current.CreateActivity<REventManagerActivity>(RActivityFactory.Current.RootActivity);
            ManualResetEvent started = new ManualResetEvent(false);
            // Attached before Start so that a Started raised during Start or right after it is not
            // missed.
            activity.Started += (sender, e) => started.Set();
            activity.Start(null);
            Assert.IsTrue(started.WaitOne(10000), "the event manager did not start: " + activity.State);

            IEvent first = manager.CreateEvent(this, REventType.ClassModified, 12, 0, 1);
            // This event is sent while the activity runs. The one created with 13 is sent after
            // the activity ends and must not arrive.
            manager.SetEvent(first);
            ManualResetEvent terminated = new ManualResetEvent(false);
            activity.Terminated += sender => terminated.Set();
            activity.Terminate();
            Assert.IsTrue(terminated.WaitOne(10000), "the event manager did not end: " + activity.State);
            manager.SetEvent(manager.CreateEvent(this, REventType.ClassModified, 13, 0, 1));

            CollectionAssert.AreEqual(new[] { first }, received);
            // Keeps the handler delegate reachable until this point, so it cannot be
            // garbage-collected before the asserts.
            GC.KeepAlive(handler);
        }

        [Test]
        public void MessageBridgeWithoutBrokerAddressEndsWithoutConnecting()
        {
            ActivityParameters parameters = new ActivityParameters();
            parameters.Add("HOST", string.Empty);
            // An empty HOST with PORT 0 gives the bridge no broker address; the other parameters
            // are still supplied.
            parameters.Add("PORT", 0m);
            parameters.Add("TOPIC", "TOPIC");
            parameters.Add("QUEUE", "EVENTS");
            parameters.Add("BASE_CREATOR", "OWNER");
            parameters.Add("LOGIN", "OPERATOR");
            IActivity bridge = RActivityFactory.Current.CreateActivity<JMSBridgeActivity>(RActivityFactory.Current.RootActivity);
            ManualResetEvent done = new ManualResetEvent(false);
            bridge.Terminated += sender => done.Set();

            bridge.Start(parameters);

            // Terminated must come on its own, without Terminate being called.
            Assert.IsTrue(done.WaitOne(10000), "the bridge kept running: " + bridge.State);
        }
    }
}

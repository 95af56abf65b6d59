using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using NUnit.Framework;
using QUARATOR.Business.TypeManager.Test;

namespace QUARATOR.Tests.TypeManagerTest
{
    /// <summary>
    /// The protocol log screen registers the listener with the trace listeners and takes each
    /// message from its "Message" notification.
    /// </summary>
    [TestFixture]
    public class RTestTraceListenerTests
    {
        [Test]
        public void TracedMessagesReachTheLogAndTheFile()
        {
            string file = Path.GetTempFileName();
            RTestTraceListener listener = new RTestTraceListener(file);
            List<string> messages = new List<string>();
            listener.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "Message")
                    messages.Add(listener.Message);
            };
            Trace.Listeners.Add(listener);
            try
            {
                Trace.WriteLine("first");
                Trace.Write("second");
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            CollectionAssert.AreEqual(new[] { "first", "second" }, messages);
            StringAssert.StartsWith("first", listener.Trace);
            StringAssert.EndsWith("second", listener.Trace);
            Assert.AreEqual("first" + System.Environment.NewLine + "second", File.ReadAllText(file));

            // Clearing empties the collected text only; the log file keeps it.
            listener.Clear();
            Assert.IsNull(listener.Trace);
            Assert.AreEqual("first" + System.Environment.NewLine + "second", File.ReadAllText(file));
            File.Delete(file);
        }
    }
}

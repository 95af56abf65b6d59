using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using NUnit.Framework;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Serialization;

namespace QUARATOR.Tests.Serialization
{
    /// <summary>
    /// The envelope that a delete request sends to the server, as the service adapters build it
    /// through the save mediator: its XML carries the step's state and the object's identifiers,
    /// and reads back to the same envelope.
    /// </summary>
    [TestFixture]
    public class ObjectSerializerTests
    {
        [Test]
        public void DeleteEnvelopeCarriesTheStateAndTheObjectAndRoundTrips()
        {
            ObjectSerializer serializer = new ObjectSerializer();
            RXmlSaveMediator mediator = new RXmlSaveMediator(serializer);
            ScriptState state = new ScriptState(null, 7, true, null, null, null, new ActivityParameters(), false, 55m);

            string xml = mediator.getDeleteEnvelope(state, new RObject(1234567m, 42L));

            StringAssert.Contains("<ID>1234567</ID>", xml);
            StringAssert.Contains("<TypeID>42</TypeID>", xml);
            // The state's members are written in the operation engine's data contract namespace (a prefix).
            StringAssert.Contains("PHID>7</", xml);
            StringAssert.Contains("SEID>55</", xml);
            StringAssert.Contains("Rollback>true</", xml);
            DataContractSerializer reader = new DataContractSerializer(typeof(DeleteEnvelope));
            DeleteEnvelope back = (DeleteEnvelope)reader.ReadObject(XmlReader.Create(new StringReader(xml)));
            Assert.AreEqual(xml, serializer.SerializeObject(back));
        }
    }
}

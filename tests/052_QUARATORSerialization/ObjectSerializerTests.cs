using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using NUnit.Framework;
using QUARATOR.Serialization;

namespace QUARATOR.Tests.Serialization
{
    /// <summary>
    /// The envelope that a delete request sends to the server: its XML carries the object's
    /// identifiers and reads back to the same envelope.
    /// </summary>
    [TestFixture]
    public class ObjectSerializerTests
    {
        [Test]
        public void DeleteEnvelopeRoundTrip()
        {
            ObjectSerializer serializer = new ObjectSerializer();
            DeleteEnvelope envelope = new DeleteEnvelope { ShortXmlObjects = new[] { new ShortXmlObject(1234567m, 42m) } };

            string xml = serializer.SerializeObject(envelope);

            StringAssert.Contains("<ID>1234567</ID>", xml);
            StringAssert.Contains("<TypeID>42</TypeID>", xml);
            DataContractSerializer reader = new DataContractSerializer(typeof(DeleteEnvelope));
            DeleteEnvelope back = (DeleteEnvelope)reader.ReadObject(XmlReader.Create(new StringReader(xml)));
            Assert.AreEqual(xml, serializer.SerializeObject(back));
        }
    }
}

/*
 * Writes a debug and a warning message through the protocol into a temporary file, then checks
 * that each line starts with the letter of its level.
 */
using System.IO;
using System.Linq;
using System.Text;
using NUnit.Framework;
using QUARATOR.Core.Log4Net;
using QUARATOR.Protocol.Core;

namespace QUARATOR.Tests.Framework.Core
{
	[TestFixture]
	public class Log4NetProtocolTests
	{
		[Test]
		public void EachLineStartsWithTheLetterOfItsLevel()
		{
			string fileName = Path.GetTempFileName();
			// The using block disposes the protocol before the file is read back below.
			using (var protocol = new Log4NetProtocol(true, fileName, false))
			{
				protocol.VirtPutMessage(new RProtocolMessage(RProtocolMessageTypes.Debug, "debug line"));
				protocol.VirtPutMessage(new RProtocolMessage(RProtocolMessageTypes.Warning, "warning line"));
			}

			string[] lines = File.ReadAllLines(fileName, Encoding.GetEncoding(866));
			File.Delete(fileName);
			// Single also fails if a message is found on no line or on more than one.
			StringAssert.StartsWith("D ", lines.Single(l => l.EndsWith("debug line")));
			StringAssert.StartsWith("W ", lines.Single(l => l.EndsWith("warning line")));
		}
	}
}

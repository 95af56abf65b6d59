/*
 * Checks that a double written into XML by AppendToXMLCLRProperties comes out exactly as
 * Convert.ToString renders it, exponent included.
 */
using System;
using System.Xml;
using NUnit.Framework;
using QUARATOR.Common;

namespace QUARATOR.Tests.Framework.Common
{
	[TestFixture]
	public class ObjectHelperTests
	{
		public class Rate
		{
			public double Value { get; set; }
		}

		[Test]
		public void NumberInExponentFormKeepsItsExponentInXml()
		{
			var doc = new XmlDocument();
			XmlNode root = doc.AppendChild(doc.CreateElement("Rate"));

			ObjectHelper.AppendToXMLCLRProperties(new Rate { Value = 1.5e20 }, root);

			Assert.AreEqual(Convert.ToString(1.5e20), root["Value"].InnerText);
		}
	}
}

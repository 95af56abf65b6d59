using System.IO;
using System.Xml.Serialization;
using NUnit.Framework;
using QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Tests.BankTopology.Applications
{
	/// <summary>
	/// The cash desks of the mode switch screen, read from the list the server sends: a desk works
	/// in the day or the night mode, never both, and goes back with the mode as 1 (day), 2 (night)
	/// or 0 (neither).
	/// </summary>
	[TestFixture]
	public class KassaModeTests
	{
		[Test]
		public void DeskReadInNightModeGoesBackInTheModeChosen()
		{
			string xml = "<ROWSET><ROW><ID>5</ID><NAME>Касса 1</NAME><MOD>2</MOD></ROW></ROWSET>";
			DepRowSet rows = (DepRowSet)new XmlSerializer(typeof(DepRowSet)).Deserialize(new StringReader(xml));
			RKassa desk = rows.Rows[0];
			desk.SetMOD();

			Assert.AreEqual(5m, desk.ID);
			Assert.IsTrue(desk.Night);
			Assert.AreEqual(2, desk.GetMOD());

			desk.Day = true;
			Assert.IsFalse(desk.Night, "the day mode clears the night mode");
			Assert.AreEqual(1, desk.GetMOD());

			desk.Day = false;
			Assert.AreEqual(0, desk.GetMOD());
		}
	}
}

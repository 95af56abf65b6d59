/*
 * Checks POSDataCode.Load against a one-row table with the four K06 columns. It also checks that
 * Equals compares the ID only.
 */
using System;
using System.Data;
using NUnit.Framework;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.Tests.Business.BankTopology
{
	/// <summary>
	/// A POS data code is read from the K06 row that the terminal screens list, and codes are told
	/// apart by their ID alone.
	/// </summary>
	[TestFixture]
	public class POSDataCodeTests
	{
		/// <summary>
		/// Read must come before Load, because a data reader has no current row until it is called.
		/// The reader is disposed once the code is filled.
		/// </summary>
		private static POSDataCode Read(decimal id, string name, string code, object rules)
		{
			var table = new DataTable();
			table.Columns.Add("K06POSI", typeof(decimal));
			table.Columns.Add("K06POSD", typeof(string));
			table.Columns.Add("K06P022", typeof(string));
			table.Columns.Add("K06POSC", typeof(string));
			table.Rows.Add(id, name, code, rules);

			var posDataCode = new POSDataCode();
			using (IDataReader reader = table.CreateDataReader())
			{
				reader.Read();
				posDataCode.Load(reader);
			}
			return posDataCode;
		}

		[Test]
		public void RowColumnsFillTheCode()
		{
			POSDataCode posDataCode = Read(12m, "Chip read", "051", "R1");

			Assert.AreEqual(12m, posDataCode.ID);
			Assert.AreEqual("Chip read", posDataCode.Name);
			Assert.AreEqual("051", posDataCode.PosDataCode);
			Assert.AreEqual("R1", posDataCode.Rules);

			// A DBNull rules column loads as an empty string, not as null.
			Assert.AreEqual(string.Empty, Read(13m, "Manual", "012", DBNull.Value).Rules);
		}

		[Test]
		public void CodesWithTheSameIdAreEqual()
		{
			POSDataCode first = Read(12m, "Chip read", "051", "R1");

			// A different name, code and rules still count as equal when the ID is the same, 12.
			Assert.IsTrue(first.Equals(Read(12m, "Other", "999", "R2")));
			Assert.IsFalse(first.Equals(Read(13m, "Chip read", "051", "R1")));
			Assert.IsFalse(first.Equals(null));
		}
	}
}

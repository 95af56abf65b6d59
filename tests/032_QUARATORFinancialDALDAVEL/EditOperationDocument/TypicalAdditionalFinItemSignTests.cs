using System;
using System.Data;
using NUnit.Framework;
using QUARATOR.Financial.OperationDocuments;

namespace QUARATOR.Tests.Financial.DALDAVEL.EditOperationDocument
{
	/// <summary>
	/// A sign of the typical additional item signs screen, read from its C89 row: the row's type
	/// code gives the type and the name is kept although a set type clears it; the sign read is not
	/// saved again until the user changes it.
	/// </summary>
	[TestFixture]
	public class TypicalAdditionalFinItemSignTests
	{
		[Test]
		public void SignReadFromItsRowKeepsTypeAndNameAndIsSavedOnlyWhenChanged()
		{
			var table = new DataTable();
			foreach (string column in new[] { "C89IDTP", "C89UNUM" })
				table.Columns.Add(column, typeof(decimal));
			foreach (string column in new[] { "C89TYPE", "C89NAME", "C89COMM", "C89FORM", "C89MASK" })
				table.Columns.Add(column, typeof(string));
			table.Rows.Add(5m, 2m, "S ", "SUMMA", DBNull.Value, "DOC.SUM", "999");

			var sign = new RTypicalAdditionalFinItemSign(7m);
			using (IDataReader reader = table.CreateDataReader())
			{
				reader.Read();
				sign.Load(reader);
			}

			Assert.AreEqual(TypicalAdditionalFinItemSignType.RefSumm, sign.SygnType);
			Assert.AreEqual("SUMMA", sign.Name);
			Assert.AreEqual(5m, sign.OperDocID);
			Assert.IsFalse(sign.NeedToSave, "a sign read is not saved again");

			sign.Formula = "DOC.SUM2";
			Assert.IsTrue(sign.NeedToSave);
		}
	}
}

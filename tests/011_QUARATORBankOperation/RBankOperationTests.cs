using NUnit.Framework;
using QUARATOR.BankOperation;

namespace QUARATOR.Tests.BankOperation
{
	/// <summary>
	/// Rules of a bank operation that hold before it is saved: the operational document it makes
	/// from a draft, and its flag mask.
	/// </summary>
	[TestFixture]
	public class RBankOperationTests
	{
		[Test]
		public void DocumentCopiesTheDraftAtTheCurrentPhase()
		{
			RBankOperation operation = new RBankOperation();
			operation.New = true;
			operation.CurrentPhaseNumber = 2;
			RDraftOperationDocument draft = new RDraftOperationDocument();
			draft.PrimaryObjectID = 11;
			draft.SecondaryObjectID = 12;
			draft.TypicalOperationDocumentID = 13;
			draft.Parameters.Add(new QUARATOR.Core.RNamedNullableValue("Sum", new QUARATOR.Core.StringWrapper("5")));

			ROperationDocument document = operation.CreateOperationDocument(draft);

			Assert.IsTrue(document.New);
			Assert.AreSame(operation, document.BankOperation);
			Assert.AreEqual(2, document.CreatedPhase);
			Assert.AreEqual(11m, document.PrimaryObjectID);
			Assert.AreEqual(12m, document.SecondaryObjectID);
			Assert.AreEqual(13m, document.TypicalOperationDocumentID);
			Assert.AreEqual("5", ((QUARATOR.Core.StringWrapper)document["Sum"]).Value);
			// The operation's document list was never loaded, so the new document is not cached in it.
			Assert.IsFalse(operation.IsOperationDocumentsLoaded);
		}

		[Test]
		public void FlagPropertiesSetTheirOwnBitsOfTheMask()
		{
			RBankOperation operation = new RBankOperation();
			operation.New = true;
			operation.IsAutoStart = 1;
			operation.IsProcessingQueriesExternalSystem = true;
			operation.IsExecutedInExclusiveMode = true;
			Assert.AreEqual(2 | 4 | 16, operation.BankOperationMask);
			Assert.IsTrue(operation.IsExecutedWithoutOperator);

			// Any auto-start value but 1 clears the bit, and the other flags stay.
			operation.IsAutoStart = 2;
			operation.IsExecutedInExclusiveMode = false;
			Assert.AreEqual(16, operation.BankOperationMask);
			Assert.AreEqual(0, operation.IsAutoStart);
		}

		/// <summary>
		/// A protocol record reads its rollback and system marks apart from each other.
		/// </summary>
		[Test]
		public void ProtocolRecordKeepsItsRollbackMark()
		{
			System.Data.DataTable table = new System.Data.DataTable();
			foreach (string column in new[] { "PHID", "RECORD_DATE", "ISROLLBACK", "TEXT", "ISSYSTEM", "RECORD_NUMBER" })
			{
				table.Columns.Add(column);
			}
			table.Rows.Add(1, new System.DateTime(2024, 1, 2), false, "Выполнено", false, 1);
			table.Rows.Add(2, new System.DateTime(2024, 1, 2), true, "Откат", false, 2);
			System.Data.DataTableReader reader = table.CreateDataReader();

			reader.Read();
			OperationProtocolRecord done = new OperationProtocolRecord();
			done.Load(reader);
			reader.Read();
			OperationProtocolRecord rolledBack = new OperationProtocolRecord();
			rolledBack.Load(reader);

			Assert.IsFalse(done.IsRollback);
			Assert.IsTrue(rolledBack.IsRollback);
			Assert.IsFalse(rolledBack.IsSystem);
		}
	}
}

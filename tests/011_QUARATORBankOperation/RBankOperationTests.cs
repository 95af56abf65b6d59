using NUnit.Framework;
using QUARATOR.BankOperation;

namespace QUARATOR.Tests.BankOperation
{
	/// <summary>
	/// An operation makes its operational document from a draft: the document copies the draft's
	/// objects and parameters and records the phase it was created in.
	/// </summary>
	[TestFixture]
	public class RBankOperationCreateOperationDocumentTests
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
	}
}

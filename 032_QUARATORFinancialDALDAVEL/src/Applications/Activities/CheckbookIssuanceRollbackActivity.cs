/*
 * Rolls back a checkbook issuance without a UI phase, deciding first whether the accounting
 * documents it created may be deleted. OnStarted loads the accounting transactions of the first
 * operation document. It sets deleteUchDoc when none of them has status 4. If one does,
 * RollbackMode decides whether a rollback that keeps those documents is refused, confirmed by the
 * user, or allowed. Process passes deleteUchDoc to RCheckBookIssuanceRollback and runs it inside
 * one save-provider transaction.
 */
using System;
using System.Linq;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Financial.Services;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
	public class CheckbookIssuanceRollbackActivity : RNonInterfacePhaseActivity
	{
		public CheckbookIssuanceRollbackActivity(IScriptState scriptState)
			: base(scriptState)
		{ }

		#region Props
		[ActivityParameter(AlternativeName = "РежимОтката")]
		public NumberWrapper RollbackMode
		{
			get
			{
				if (rollbackMode == null)
				{
					rollbackMode = new NumberWrapper();
				}
				return (rollbackMode);
			}
			set
			{
				rollbackMode = value;
			}
		}
		#endregion

		#region Private
		/// <summary>
		/// Set in OnStarted and read in Process, so OnStarted must run first.
		/// </summary>
		private bool deleteUchDoc;
		private NumberWrapper rollbackMode;
		#endregion

		#region Protected Members
		protected override void OnStarted()
		{
			// An unset mode defaults to 1, which asks the user for confirmation.
			if (!RollbackMode.Value.HasValue) {
				RollbackMode.Value = 1;
			}

			var operation = new RAccountingTransactionCollection();
			// Only the first operation document is used. The transaction collection is filtered by
			// its ID before Load.
			operation.OperationDocumentID = ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).ID;
			operation.Load();

			// For example, transactions with statuses 1 and 4 give false, so the documents are
			// kept. An empty collection gives true.
			deleteUchDoc = !operation.Any(i => i.Status == 4);
			// Mode 2 refuses such a rollback with a notice and mode 1 asks the user first. Any
			// other mode continues, keeping the documents.
			if (!deleteUchDoc)
			{
				if (RollbackMode.Value == 2)
				{
					System.Windows.MessageBox.Show(@"Внимание: Созданные ранее учетные документы переданы во внешние системы. Откат невозможен.", "Откат операции выдачи чековой книжки РКО", System.Windows.MessageBoxButton.OK);

					// Terminate throws on the starting thread, so base.OnStarted does not run.
					ScriptState.ErrorCollection.Add(RError.USER_CANCEL);
					Terminate();
				}
			}

			if (!deleteUchDoc)
			{
				if (RollbackMode.Value == 1)
				{
					// Answering No records USER_CANCEL and returns before base.OnStarted.
					// Answering Yes falls through with deleteUchDoc still false.
					if (System.Windows.MessageBox.Show(@"Внимание: Созданные ранее учетные документы переданы во внешние системы и при откате операции не удаляются. Подтверждаете откат операции?", "Откат операции выдачи чековой книжки РКО", System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.No)
					{
						ScriptState.ErrorCollection.Add(RError.USER_CANCEL);
						this.Terminate();
						return;
					}
				}
			}

			base.OnStarted();
		}

		protected override void Process(IActivityParameters parameters)
		{
			var r = new RCheckBookIssuanceRollback(ScriptState.OPID, (decimal)ScriptState.PHID, (decimal)ScriptState.IDTP, deleteUchDoc);

			using (var _provider = REnvironment.Current.SaveProviderPool.GetProvider())
			{
				try
				{
					// The script state is passed to BeginTransaction. Commit is reached only if
					// Execute completes without throwing.
					_provider.BeginTransaction(ScriptState);
					r.Execute(_provider);
					_provider.Commit();
				}
				catch (RGeneralException ex)
				{
					_provider.Rollback();
					// A general exception that carries only warnings still rolls the work back but
					// adds nothing to the script's errors.
					if (!ex.ErrorCollection.ContainsOnlyWarnings)
					{
						ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
					}
				}
				catch (Exception ex)
				{
					// Any other exception is rolled back and recorded as a single error.
					_provider.Rollback();
					ScriptState.ErrorCollection.Add(ex);
				}
			}
		}
		#endregion
	}
}

/*
 * Base view model for operation phases that edit accounting data. It lazily resolves the typical
 * operation document, either from the bound operation document or from the script state's bank
 * operation. Cash symbols, assignments and the typical accounting transaction document are all
 * derived from it. Accessible currencies come from the current department.
 * MakeAccountingTransactions fills the transaction and sum/factor collections, and
 * RollBackAccountingTransaction removes transactions for the current phase id. Most lazy getters
 * cache their first non-null result, so changing OperationDocument after TypicalOperationDocument
 * has been read does not re-resolve it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using QUARATOR.Activity.Core;
using QUARATOR.BankOperation;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Common;
using QUARATOR.CoreActivities;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
	public abstract class RBaseOperPhaseViewModel: RBaseEditablePhaseViewModel
	{
		public const string PARTIAL_ROLLBACK_FLAG = @"PartialRollbackFlag";
		public const string HP_TYPE_CURRRATE = @"#HP_TYPE_CURRRATE";

		public RBaseOperPhaseViewModel(IActivity activity) : base(activity) { }

		/// <summary>
		/// Created empty on first read, so bindings never see null; the setter also notifies the
		/// AccountingTransactions alias, since both names expose the same object.
		/// </summary>
		private RAccountingTransactionCollection accountingTransactionCollection = null;
		public RAccountingTransactionCollection AccountingTransactionCollection
		{
			get
			{
				if (accountingTransactionCollection == null)
					accountingTransactionCollection = new RAccountingTransactionCollection();
				return accountingTransactionCollection;
			}
			set
			{
				accountingTransactionCollection = value;
				RaisePropertyChanged(() => AccountingTransactionCollection);
				RaisePropertyChanged(() => AccountingTransactions);
			}
		}

		/// <summary>
		/// Alias of AccountingTransactionCollection with no setter; its change notification comes
		/// from that property's setter.
		/// </summary>
		public RAccountingTransactionCollection AccountingTransactions
		{
			get { return AccountingTransactionCollection; }
		}

		private RAccountingSumOrFactorCollection accountingSumOrFactorCollection = null;
		public RAccountingSumOrFactorCollection AccountingSumOrFactorCollection
		{
			get
			{
				if (accountingSumOrFactorCollection == null)
					accountingSumOrFactorCollection = new RAccountingSumOrFactorCollection();
				return accountingSumOrFactorCollection;
			}
			set
			{
				accountingSumOrFactorCollection = value;
				RaisePropertyChanged(() => AccountingSumOrFactorCollection);
				RaisePropertyChanged(() => AccountingSumOrFactors);
			}
		}

		public RAccountingSumOrFactorCollection AccountingSumOrFactors
		{
			get { return AccountingSumOrFactorCollection; }
		}

		private ICashSymbol cashSymbol;
		private ICashSymbolCollection cashSymbols;

		public virtual ICashSymbolCollection CashSymbols
		{
			get
			{
				// Filled once from the typical operation document; later reads reuse it until the
				// protected setter replaces it.
				if (cashSymbols == null)
					cashSymbols = TypicalOperationDocument.CashSymbolCollection;

				return cashSymbols;
			}

			// Keeps CashSymbol consistent with the new list. It is cleared when the list is null,
			// when no symbol is selected, or when the list has no entry with the current symbol's
			// code.
			protected set
			{
				cashSymbols = value;

				if (cashSymbols != null && CashSymbol != null)
				{
					if (cashSymbols.Find(CashSymbol.Code).Count == 0)
					{
						CashSymbol = null;
					}
				}
				else
				{
					CashSymbol = null;
				}

				RaisePropertyChanged(() => CashSymbols);
			}
		}

		public virtual ICashSymbol CashSymbol
		{
			get { return cashSymbol; }
			set
			{
				cashSymbol = value;
				// A symbol not found by both code and name is appended to CashSymbols, so the
				// selection always appears in the list; reading CashSymbols here may trigger its
				// lazy load.
				if (cashSymbol != null && CashSymbols.Find(cashSymbol.Code, cashSymbol.Name) == null)
					CashSymbols.Add(cashSymbol);

				RaisePropertyChanged(() => CashSymbol);
			}
		}

		public ICashSymbol DefaultCashSymbol
		{
			// Looks up the code held by the typical accounting transaction document and returns
			// the first match, or null if there is none.
			get { return CashSymbols.Find(TypicalAccountingTransactionDocument.DefaultCashSymbol).FirstOrDefault(); }
		}

		private ITypicalOperationDocument typicalOperationDocument;
		public virtual ITypicalOperationDocument TypicalOperationDocument
		{
			get
			{
				if (typicalOperationDocument == null)
				{
					// Without a bound operation document, the typical document comes from the
					// script state's bank operation.
					if (OperationDocument == null)
					{
						typicalOperationDocument = ScriptState.BankOperation.TypicalOperation.TypicalOperationDocument;
					}
					else
					{
						// The `as` cast yields null for other implementations; a null result is
						// not cached, so the next read resolves again.
						typicalOperationDocument = OperationDocument.TypicalOperationDocument as RTypicalOperationDocument;
					}
				}
				return typicalOperationDocument;
			}
			set
			{
				typicalOperationDocument = value;
				RaisePropertyChanged(() => TypicalOperationDocument);
			}
		}

		private RTypicalAccountingTransactionDocument typicalAccountingTransactionDocument;
		public RTypicalAccountingTransactionDocument TypicalAccountingTransactionDocument
		{
			get
			{
				// Needs TypicalOperationDocument to be resolvable, because its ID keys the lookup;
				// the result is cached afterwards.
				if (typicalAccountingTransactionDocument == null)
					typicalAccountingTransactionDocument = RTypicalAccountingTransactionDocument.GetTypicalOperationDocument(TypicalOperationDocument.ID);

				return typicalAccountingTransactionDocument;
			}
		}

		private ROperationDocument operationDocument;
		public virtual ROperationDocument OperationDocument
		{
			get { return operationDocument; }
			set
			{
				operationDocument = value;
				RaisePropertyChanged(() => OperationDocument);
			}
		}

		private RCurrencyCollection accessibleCurrencies;
		public virtual RCurrencyCollection AccessibleCurrencies
		{
			get
			{
				if (accessibleCurrencies == null)
				{
					// A department with its own currency list restricts the choice to those; an
					// empty list falls back to the service-wide collection.
					if (Department.DepartmentCurrencies.Count > 0)
					{
						accessibleCurrencies = new RCurrencyCollection(Department.DepartmentCurrencies);
					}
					else
					{
						accessibleCurrencies = RCurrencyCollection.CurrencyServicingCollection;
					}
				}
				return accessibleCurrencies;
			}
		}

		public RDepartment Department
		{
			get { return REnvironment.Current.Department as RDepartment; }
		}

		protected List<IAssignment> assigmentCollection;
		public virtual List<IAssignment> AssigmentCollection
		{
			get
			{
				if (assigmentCollection == null)
				{
					// Interpreted once against ScriptState.ODDT with no extra substitution values;
					// the interpreted list is then cached.
					assigmentCollection = TypicalOperationDocument.AssignmentCollection.Interpret(ScriptState.ODDT, new Dictionary<string, string>());
				}
				return assigmentCollection;
			}
		}

		private IAssignment selectedAssignment;
		public virtual IAssignment SelectedAssignment
		{
			get { return selectedAssignment; }
			set
			{
				selectedAssignment = value;
				RaisePropertyChanged(() => SelectedAssignment);
				// Selecting an assignment copies its value into AssignmentText; clearing the
				// selection empties the text.
				AssignmentText = selectedAssignment != null ? selectedAssignment.Value : String.Empty;
			}
		}

		public IAssignment DefaultAssignment
		{
			get { return AssigmentCollection.Where(a => (a.Template as IAssignmentTemplate).IsDefault).FirstOrDefault(); }
		}

		private string assignmentText;
		public virtual string AssignmentText
		{
			get
			{
				// Normalizes a null backing value to empty, so readers get either text or "".
				if (String.IsNullOrEmpty(assignmentText)) { assignmentText = String.Empty; }
				return assignmentText;
			}
			set
			{
				assignmentText = value;
				RaisePropertyChanged(() => AssignmentText);
			}
		}

		public Boolean IsCash
		{
			get { return TypicalOperationDocument.IsCash; }
		}

		/// <summary>
		/// Only RDBSavedException is wrapped, into an RGeneralException carrying its error
		/// collection; other exceptions propagate unchanged.
		/// </summary>
		protected void RollBackAccountingTransaction(IRSaveProvider pConnection, IScriptState scriptState, IOperationDocument operationDocument)
		{
			RErrorCollection errors = new RErrorCollection();
			try
			{
				RAccountingProcess.RemoveAccountingTransactions(pConnection, operationDocument, scriptState.PHID);
			}
			catch (RDBSavedException ex)
			{
				errors = ex.ErrorCollection;
				throw new RGeneralException(errors);
			}
		}

		protected void MakeAccountingTransactions(IRSaveProvider pConnection, Boolean ignoreWarnings, IScriptState scriptState, IOperationDocument operationDocument)
		{
			RErrorCollection errors = new RErrorCollection();
			try
			{
				// Any exception is wrapped in RGeneralException. The collections are replaced only
				// on success, so a failed run leaves the previous ones in place.
				var proc = RAccountingProcess.MakeAccountingTransactions(pConnection, operationDocument, scriptState.PHID, ignoreWarnings);
				// Going through the setters raises change notifications for both collections and
				// their aliases.
				AccountingTransactionCollection = proc.AccountingTransactionCollection;
				AccountingSumOrFactorCollection = proc.AccountingSumOrFactorCollection;
			}
			catch (Exception e)
			{
				errors.Add(e);
				throw new RGeneralException(errors);
			}
		}
	}
}

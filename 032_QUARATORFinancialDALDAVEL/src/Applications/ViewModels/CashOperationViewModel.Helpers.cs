/*
 * Helper members of the cash operation view model. They build per-currency TreasureTransaction
 * rows from AccountingTransactionCollection and start the exchange rate operation. They also
 * supply filter predicates over treasure register states. GetAccTransCredit and GetAccTransDebit
 * total cash-account postings per currency and hand each total to SubmitSelectedTreasure2, which
 * labels the row by the sign of that total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using QUARATOR.ViewModel.Core;
using QUARATOR.Client.DALDAVEL.Applications.ViewModels;
using QUARATOR.Core;
using TM = QUARATOR.Business.TypeManager;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Payment;
using Common = QUARATOR.Common;
using QUARATOR.Business.Money;
using F = QUARATOR.Business.Financial;
using U = QUARATOR.Business.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
	public partial class CashOperationViewModel : RBaseEditablePhaseViewModel
    {
		#region Вспомогательны методы

		#region Курс валюты

		/// <summary>
		/// Passes the selected rate type ID and the script state's ODDT and OPDT dates as named
		/// parameters to the exchange rate typical operation, then starts it through the operation
		/// engine resolved from the service locator.
		/// </summary>
		private void ShowExchangeRateCourse()
		{
			RNamedNullableValueListBase param = new RNamedNullableValueList();

			var p = new RNamedNullableValue("ratetype", new NumberWrapper(SelectedExchangeRate.ID));
			param.Add(p);
			p = new RNamedNullableValue("operdate", new DateWrapper(ScriptState.ODDT));
			param.Add(p);
			p = new RNamedNullableValue("datetimeoper", new DateWrapper(ScriptState.OPDT));
			param.Add(p);

			var typicalOperation = TM.RTypicalOperation.GetOperation(TM.TypicalOperationSystemName.ExchangeRateCource);
			var operationActivity = QUARATOR.Unity.Core.ServiceLocator.Instance
				.Resolve<QUARATOR.Activity.OperationEngine.IOperationEngineActivity>();
			operationActivity.Start(typicalOperation, param); ;
		}

		/// <summary>
		/// ShowExchangeRateCourse dereferences SelectedExchangeRate, so this returns false while no
		/// rate is selected.
		/// </summary>
		private bool CanShowExchangeRateCourse()
		{
			return SelectedExchangeRate != null;
		}
		#endregion

		#region Проводки по приходу на выбранную кассу
		private static bool IsInTransaction(Business.Accounting.RAccountingTransaction i)
		{
			return i.CreditAccount.IsCashAccount;
		}

		private static string InComputeCashAccounName(Business.Accounting.RAccountingSumOrFactor i)
		{
			return i.Name;
		}

		private bool IsInTreasureTransaction(TreasureTransaction i)
		{
			return i.Treasure.ID == InTreasure.ID;
		}
		#endregion

		#region Проводки по расходу с выбранной кассы
		/// <summary>
		/// Credits to cash accounts are negated when summed, so their totals come out below zero;
		/// two credits of 100 and 50 in one currency give −150, which becomes a row of 150 labelled
		/// "Расход".
		/// </summary>
		private IEnumerable<TreasureTransaction> GetAccTransCredit()
		{
			return from i in AccountingTransactionCollection
				   where i.CreditAccount.IsCashAccount
				   group i by new
				   {
					   CreditCurrency = i.CreditSum.Currency.ID
				   } into g
				   select new
				   {
					   CurrencyID = g.Key.CreditCurrency,
					   TransactionSum = -g.Sum(c => c.CreditSum.Amount)
				   } into g
				   group g by new
				   {
					   // Each currency already forms one group above, so this regrouping yields
					   // one-element groups with the Key.Currency and TransactionSum shape that
					   // SubmitSelectedTreasure2 reads.
					   Currency = g.CurrencyID
				   } into g
				   select SubmitSelectedTreasure2(g);
		}

		/// <summary>
		/// With AdjustmentTreasure set, a cash debit is dropped only when both its currency and
		/// amount equal ClientDoc.Sum: a 1000 debit against a 1000 document in the same currency is
		/// skipped, while 900, or any other currency, stays.
		/// </summary>
		private bool IsOutTransaction(Business.Accounting.RAccountingTransaction i)
		{
			if (i.DebitAccount.IsCashAccount)
			{
				if (!AdjustmentTreasure)
					return true;

				if (i.DebitSum.Currency.ID == ClientDoc.Sum.Currency.ID)
				{
					return i.DebitSum.Amount != ClientDoc.Sum.Amount;
				}
				return true;

			}
			return false;
		}

		/// <summary>
		/// Same pipeline as the credit side, but over IsOutTransaction rows with positive totals,
		/// so the rows come out as "Приход".
		/// </summary>
		private IEnumerable<TreasureTransaction> GetAccTransDebit()
		{
			return from i in AccountingTransactionCollection
				   where IsOutTransaction(i)
				   group i by new
				   {
					   DebitCurrency = i.DebitSum.Currency.ID
				   } into g
				   select new
				   {
					   CurrencyID = g.Key.DebitCurrency,
					   TransactionSum = g.Sum(c => c.DebitSum.Amount)
				   } into g
				   group g by new
				   {
					   Currency = g.CurrencyID
				   } into g
				   select SubmitSelectedTreasure2(g);
		}
		#endregion

		/// <summary>
		/// Group members are bound dynamically at run time, so a missing Currency or TransactionSum
		/// member fails only when this runs.
		/// </summary>
		private TreasureTransaction SubmitSelectedTreasure2(IGrouping<dynamic, dynamic> cl)
		{
			var objTreasure = GetTreasure(cl.Key.Currency, cl.Sum(c => (decimal?)c.TransactionSum));
			var amount = cl.Sum(c => (decimal?)c.TransactionSum);

			// A positive total gives "Приход", while zero or null gives "Расход"; the stored sum
			// is the absolute value, with null taken as 0.
			return new TreasureTransaction(
				objTreasure,
				Math.Abs(amount ?? 0),
				amount > 0 ? "Приход" : "Расход");
		}

		/// <summary>
		/// True for any non-zero sum and for null, so filtering with it drops only rows whose sum
		/// is zero.
		/// </summary>
		private static bool IsTransNull(TreasureTransaction i)
		{
			return (i.TransactionSum != 0 || i.TransactionSum == null);
		}

		#endregion

		#region Выбор кассы

		#region Свойства

		/// <summary>
		/// This and IsOutTreasure accept any state with category state ID 1, whatever the treasure.
		/// </summary>
		private static bool IsInTreasure(RRegistersTreasureState i)
		{
			return i.TreasureCategoryStateID == 1;
		}

		private static bool IsOutTreasure(RRegistersTreasureState i)
		{
			return i.TreasureCategoryStateID == 1;
		}

		private bool IsInOutTreasure(RRegistersTreasureState i)
		{
			// With nothing selected, the typical treasure ID is compared with 3 instead of
			// throwing; IsOutInTreasure does the same with 2.
			return i.TypicalTreasure.ID == (SelectedInTreasure == null ? 3 : SelectedInTreasure.ID) &&
				   i.TreasureCategoryStateID == 1;
		}

		private bool IsOutInTreasure(RRegistersTreasureState i)
		{
			return i.TypicalTreasure.ID == (SelectedOutTreasure == null ? 2 : SelectedOutTreasure.ID)
				   && i.TreasureCategoryStateID == 1;
		}

		private static bool IsInTreasureRUR(RRegistersTreasureState i)
		{
			// Matches on the currency short name "RUR"; this variant needs category state 2, the
			// out variant needs 1.
			return i.TypicalTreasure.Currency.ShortName == "RUR" && i.TreasureCategoryStateID == 2;
		}

		private static bool IsOutTreasureRUR(RRegistersTreasureState i)
		{
			return i.TypicalTreasure.Currency.ShortName == "RUR" && i.TreasureCategoryStateID == 1;
		}

		/// <summary>
		/// From here on, each predicate reads SelectedInTreasure or SelectedOutTreasure without a
		/// null check, so the matching selection must be set first; each predicate requires one
		/// typical treasure ID and one category state ID.
		/// </summary>
		private bool IsRestOutTreasure(RRegistersTreasureState i)
		{
			return i.TypicalTreasure.ID == SelectedOutTreasure.ID && i.TreasureCategoryStateID == 1;
		}

		private bool IsActualInTreasure(RRegistersTreasureState i)
		{
			return i.TypicalTreasure.ID == SelectedInTreasure.ID &&
				   i.TreasureCategoryStateID == 3;
		}

		private bool IsActualOutTreasure(RRegistersTreasureState i)
		{
			return i.TypicalTreasure.ID == SelectedOutTreasure.ID &&
				   i.TreasureCategoryStateID == 1;
		}

		private bool IsExcessInTreasure(RRegistersTreasureState i)
		{
			return i.TypicalTreasure.ID == SelectedInTreasure.ID &&
				   i.TreasureCategoryStateID == 3;
		}

		private bool IsExcessOutTreasure(RRegistersTreasureState i)
		{
			return i.TypicalTreasure.ID == SelectedOutTreasure.ID &&
				   i.TreasureCategoryStateID == 1;
		}

		private bool IsTakeInTreasure(RRegistersTreasureState i)
		{
			return i.TypicalTreasure.ID == SelectedInTreasure.ID &&
				   i.TreasureCategoryStateID == 1;
		}

		private bool IsTakeOutTreasure(RRegistersTreasureState i)
		{
			return i.TypicalTreasure.ID == SelectedOutTreasure.ID &&
				   i.TreasureCategoryStateID == 1;
		}

		private bool IsTotalInTreasure(RRegistersTreasureState i)
		{
			return i.TypicalTreasure.ID == SelectedInTreasure.ID &&
				   i.TreasureCategoryStateID == 1;
		}

		private bool IsTotalOutTreasure(RRegistersTreasureState i)
		{
			return i.TypicalTreasure.ID == SelectedOutTreasure.ID &&
				   i.TreasureCategoryStateID == 1;
		}

		private bool IsActualInTreasureAfter(RRegistersTreasureState i)
		{
			return i.TypicalTreasure.ID == SelectedInTreasure.ID &&
				   i.TreasureCategoryStateID == 2;
		}

		private bool IsActualOutTreasureBefore(RRegistersTreasureState i)
		{
			return i.TypicalTreasure.ID == SelectedOutTreasure.ID &&
				   i.TreasureCategoryStateID == 1;
		}

		private bool IsExcessInTreasureBefore(RRegistersTreasureState i)
		{
			return i.TypicalTreasure.ID == SelectedInTreasure.ID &&
				   i.TreasureCategoryStateID == 2;
		}

		private bool IsReturnInTreasure(RRegistersTreasureState i)
		{
			return i.TypicalTreasure.ID == SelectedOutTreasure.ID &&
				   i.TreasureCategoryStateID == 1;
		}

		private bool IsFinalRestInTreasure(RRegistersTreasureState i)
		{
			return i.TypicalTreasure.ID == SelectedInTreasure.ID &&
				   i.TreasureCategoryStateID == 3;
		}

		/// <summary>
		/// The only predicate here that matches category state ID 5.
		/// </summary>
		private bool IsFinalRestInCashDeskTreasure(RRegistersTreasureState i)
		{
			return i.TypicalTreasure.ID == SelectedInTreasure.ID &&
				   i.TreasureCategoryStateID == 5;
		}

		private bool IsFinalRestInMainTreasure(RRegistersTreasureState i)
		{
			return i.TypicalTreasure.ID == SelectedInTreasure.ID &&
				   i.TreasureCategoryStateID == 3;
		}
		#endregion

		#endregion

	}
}

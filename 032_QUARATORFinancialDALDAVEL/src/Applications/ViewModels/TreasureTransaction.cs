/*
 * Wraps one per-currency treasure turnover as a display row. A TypeAction of "Расход" makes every
 * computed property read the debit side of the complex turnover, and any other value reads the
 * credit side. AmountFromClient and AmountToClient total the turnover's treasure list entries by a
 * sign of −1 or +1, and IsOkTreasureTurnover checks them against TransactionSum. RefreshAmount
 * raises notifications for these three computed values, since no setter in the class notifies.
 */
using System;
using QUARATOR.Business.Financial;
using QUARATOR.Core;
using System.Linq;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
	public class TreasureTransaction : ObservableObject
	{
		public TreasureTransaction() { }

		public TreasureTransaction(
			RTreasureComplexTurnover treasure,
			decimal? transactionSum,
			string typeAction)
		{
			Treasure = treasure;
			TransactionSum = transactionSum;
			TypeAction = typeAction;
		}

		private RTreasureComplexTurnover objTreasure;
		public RTreasureComplexTurnover Treasure
		{
			get { return objTreasure; }
			set { objTreasure = value; }
		}

		public string TreasureName
		{
			get
			{
				if (TypeAction == "Расход")
				{
					return Treasure.DebitTreasureTurnover.TypicalTreasure.Currency.ShortName + " " +
						   Treasure.DebitTreasureTurnover.TypicalTreasure.Name;
				}
				return Treasure.CreditTreasureTurnover.TypicalTreasure.Currency.ShortName + " " +
					   Treasure.CreditTreasureTurnover.TypicalTreasure.Name;
			}
		}

		public string TreasureState
		{
			get
			{
				if (TypeAction == "Расход")
				{
					return Treasure.DebitTreasureTurnover.TypicalTreasureState.TypicalState.Name;
				}
				return Treasure.CreditTreasureTurnover.TypicalTreasureState.TypicalState.Name;
			}
		}

		private decimal? objTransactionSum;
		public decimal? TransactionSum
		{
			get { return objTransactionSum; }
			set { objTransactionSum = value; }
		}

		public string TypeAction { get; set; }

		public decimal? AmountFromClient
		{
			get
			{
				// On the debit side, entries with sign −1 count as from the client; the credit
				// side uses +1 instead, and both return the absolute total.
				if (TypeAction == "Расход")
				{
					decimal? amount =
						 Treasure.DebitTreasureTurnover.TreasureList.Where(i => i.SignUnitCount == -1).Sum(s => s.TreasureSum.Amount);

					return Math.Abs(amount ?? 0);
				}
				else
				{
					decimal? amount =
						 Treasure.CreditTreasureTurnover.TreasureList.Where(i => i.SignUnitCount == 1)
							 .Sum(s => s.TreasureSum.Amount);
					return Math.Abs(amount ?? 0);
				}
			}
		}

		public decimal? AmountToClient
		{
			get
			{
				if (TypeAction == "Расход")
				{
					decimal? amount =
						 Treasure.DebitTreasureTurnover.TreasureList.Where(i => i.SignUnitCount == 1).Sum(s => s.TreasureSum.Amount);

					return Math.Abs(amount ?? 0);
				}
				else
				{
					decimal? amount =
						 Treasure.CreditTreasureTurnover.TreasureList.Where(i => i.SignUnitCount == -1).Sum(
							 s => s.TreasureSum.Amount);
					return Math.Abs(amount ?? 0);
				}
			}
		}

		public bool IsOkTreasureTurnover
		{
			get
			{
				if (TypeAction == "Расход")
				{
					// The debit side balances when the sum equals to-client minus from-client,
					// e.g. 150 = 200 − 50; a null TransactionSum never matches, because both
					// amounts are never null.
					if (TransactionSum == AmountToClient - AmountFromClient)
						return true;

					// A turnover that keeps neither a nominal nor a pieces register also passes
					// when nothing was counted in either direction.
					if (
						!Treasure.DebitTreasureTurnover.NominalRegister &&
						!Treasure.DebitTreasureTurnover.PiecesRegister)
						if ((AmountToClient ?? 0) == 0 && (AmountFromClient ?? 0) == 0)
							return true;

					return false;
				}
				else
				{
					if (TransactionSum == (AmountFromClient - AmountToClient))
						return true;

					if (!Treasure.CreditTreasureTurnover.NominalRegister &&
						!Treasure.CreditTreasureTurnover.PiecesRegister)
						if ((AmountToClient ?? 0) == 0 && (AmountFromClient ?? 0) == 0)
							return true;

					return false;
				}
			}
		}

		/// <summary>
		/// Call after the treasure list changes so bindings re-read the three computed values.
		/// </summary>
		public void RefreshAmount()
		{
			RaisePropertyChanged(() => this.AmountFromClient);
			RaisePropertyChanged(() => this.AmountToClient);
			RaisePropertyChanged(() => this.IsOkTreasureTurnover);
		}
	}
}

/*
 * Reconfigures the cash-operation editor when an operation is chosen. SetOperation stores the
 * operation, clears the treasure selections and lists, and resets the enable flags. It then calls
 * SetVisualProperty, which switches on the operation ID to decide which input and output fields
 * are editable or visible. After that it hands off to the exchange, treasure or kass setup picked
 * by the script state's typical-operation ID, and finally selects the first fee treasure. Failures
 * are caught and shown to the user rather than rethrown.
 */
using System;
using System.Linq;
using QUARATOR.Client.DALDAVEL.dsCommon;
using QUARATOR.ViewModel.Interfaces;
using QUARATOR.ViewModel.Core;
using QUARATOR.Interfaces;
using QUARATOR.Collection;
using QUARATOR.Business.Money;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Security;
using QUARATOR.Common;
using QUARATOR.Dao.Eql;
using QUARATOR.Business.Banking;
using System.Windows;
using QUARATOR.BankOperation;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
	public partial class CashOperationViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Starts from one baseline: both treasures disabled, amount types and currencies editable,
        /// all output fields visible. At most one branch then overrides part of it. An operation ID
        /// that matches no branch keeps the baseline. IsEnabledInTreasureState is not reset here;
        /// it relies on SetOperation having cleared it first.
        /// </summary>
        private void SetVisualProperty()
        {
            this.IsEnabledInTreasure = false;
            this.IsEnabledOutTreasure = false;
            this.IsEnabledInAmountType = true;
            this.IsEnabledInCurrency = true;
            this.IsEnabledOutAmountType = true;
            this.IsEnabledOutCurrency = true;
            this.IsVisOutAmountType = System.Windows.Visibility.Visible;
            this.IsVisOutSum = System.Windows.Visibility.Visible;
            this.IsVisOutCurrency = System.Windows.Visibility.Visible;

            // For currency buy and sale, the output amount type is locked and the output sum is
            // hidden. Only one currency is editable, chosen by comparing SelectedAmType with the
            // operation ID. If SelectedAmType equals the BuyCur ID while BuyCur is selected, the
            // input currency is editable and the output currency is locked. Any other value
            // reverses this.
            if(SelectedOperation.ID == (int)EOperation.BuyCur || SelectedOperation.ID == (int)EOperation.SaleCur)
            {
                this.IsEnabledOutAmountType = false;
                this.IsVisOutSum = System.Windows.Visibility.Collapsed;
                if(this.SelectedAmType == this.SelectedOperation.ID)
                {
                    this.IsEnabledInCurrency = true;
                    this.IsEnabledOutCurrency = false;
                }
                else
                {
                    this.IsEnabledInCurrency = false;
                    this.IsEnabledOutCurrency = true;
                }
            }
            else if(SelectedOperation.ID == (int)EOperation.OtFiz || SelectedOperation.ID == (int)EOperation.IzFiz)
            {
                // Only the input amount type is locked here; the output sum, amount type and
                // currency stay visible and editable.
                this.IsVisOutSum = System.Windows.Visibility.Visible;
                this.IsEnabledInAmountType = false;
                this.IsEnabledOutAmountType = true;
                this.IsEnabledOutCurrency = true;
            }
            else if(SelectedOperation.ID == (int)EOperation.Change || SelectedOperation.ID == (int)EOperation.RepSymbols)
            {
                // These operations, like SwapFitTreasure and the FitTreasure group below, hide
                // every output field and lock the input amount type.
                this.IsEnabledInAmountType = false;
                this.IsVisOutAmountType = System.Windows.Visibility.Collapsed;
                this.IsVisOutSum = System.Windows.Visibility.Collapsed;
                this.IsVisOutCurrency = System.Windows.Visibility.Collapsed;
            }
            else if (SelectedOperation.ID == (int)EOperation.SwapFitTreasure)
            {
                this.IsEnabledInAmountType = false;
                this.IsVisOutAmountType = System.Windows.Visibility.Collapsed;
                this.IsVisOutSum = System.Windows.Visibility.Collapsed;
                this.IsVisOutCurrency = System.Windows.Visibility.Collapsed;
            }
            else if (SelectedOperation.ID == (int)EOperation.Visit)
            {
                this.IsEnabledInAmountType = false;
                this.IsEnabledInCurrency = true;
                this.IsEnabledOutAmountType = false;
                this.IsVisOutSum = System.Windows.Visibility.Collapsed;
                this.IsEnabledOutCurrency = false;
            }
            else if(SelectedOperation.ID == (int)EOperation.In || SelectedOperation.ID == (int)EOperation.Out)
            {
                // Exactly one treasure becomes editable: the input one for In, the output one for
                // Out. All amount types and currencies are locked.
                this.IsEnabledInTreasure = SelectedOperation.ID == (int)EOperation.In ? true : false;
                this.IsEnabledOutTreasure = SelectedOperation.ID == (int)EOperation.Out ? true : false;
                this.IsEnabledInAmountType = false;
                this.IsEnabledInCurrency = false;
                this.IsEnabledOutAmountType = false;
                this.IsVisOutSum = System.Windows.Visibility.Collapsed;
                this.IsEnabledOutCurrency = false;
            }
            else if (SelectedOperation.ID == (int)EOperation.InTreasure || SelectedOperation.ID == (int)EOperation.OutTreasure)
            {
                // Unlike In/Out, only the input side is locked; the output amount type and
                // currency keep their baseline editable state.
                this.IsEnabledInTreasure = SelectedOperation.ID == (int)EOperation.InTreasure ? true : false;
                this.IsEnabledOutTreasure = SelectedOperation.ID == (int)EOperation.OutTreasure ? true : false;
                this.IsEnabledInAmountType = false;
                this.IsEnabledInCurrency = false;
            }
            else if(SelectedOperation.ID == (int)EOperation.FitInputTreasure || SelectedOperation.ID == (int)EOperation.FitOutputTreasure || SelectedOperation.ID == (int)EOperation.InkassaTreasure)
            {
                this.IsEnabledInTreasure = true;
                // This is the only branch that enables the input treasure state.
                this.IsEnabledInTreasureState = true;
                this.IsEnabledInAmountType = false;
                this.IsEnabledInCurrency = false;
                this.IsVisOutAmountType = System.Windows.Visibility.Collapsed;
                this.IsVisOutSum = System.Windows.Visibility.Collapsed;
                this.IsVisOutCurrency = System.Windows.Visibility.Collapsed;
            }
            else if(SelectedOperation.ID == (int)EOperation.FitTreasure || SelectedOperation.ID == (int)EOperation.FitTreasureRep 
                || SelectedOperation.ID == (int)EOperation.FitTreasureWithOwner)
            {
                this.IsEnabledInAmountType = false;
                this.IsVisOutAmountType = System.Windows.Visibility.Collapsed;
                this.IsVisOutSum = System.Windows.Visibility.Collapsed;
                this.IsVisOutCurrency = System.Windows.Visibility.Collapsed;
            }
            else if(SelectedOperation.ID == (int)EOperation.FitOutputOutTreasure)
            {
                // Mirrors the FitInput group on the output side: only the output treasure is
                // enabled and every output field is hidden.
                this.IsEnabledOutTreasure = true;
                this.IsEnabledInAmountType = false;
                this.IsEnabledInCurrency = false;
                this.IsVisOutAmountType = System.Windows.Visibility.Collapsed;
                this.IsVisOutSum = System.Windows.Visibility.Collapsed;
                this.IsVisOutCurrency = System.Windows.Visibility.Collapsed;
            }
        }

        private void SetOperation(COperation Operation)
        {
            try
            {
                this.SelectedOperation = Operation;
                // At least one registered treasure state is required. If there is none, the
                // exception is caught below, but SelectedOperation has already been replaced.
                if(RegistersTreasureStates.Count == 0)
                    throw new RGeneralException("Не заданы ценности для средства хранения");
                DeleteTreasure();
                if(!IsFirstStart)
                {
                    // On every start except the first, the turnover amounts are re-seeded from the
                    // client document's sums. A null minimal-unit amount becomes 0.
                    InTreasure.CreditTreasureTurnover.Amount = new RSum(ClientDoc.Sum.Currency, ClientDoc.Sum.AmountInMinimalUnit ?? 0);
                    OutTreasure.DebitTreasureTurnover.Amount = new RSum(ClientDoc.ExchangeSum.Currency, ClientDoc.ExchangeSum.AmountInMinimalUnit ?? 0);
                }
                // Clears the selections, lists and flags left by the previous operation, so that
                // SetVisualProperty applies its branch on a known baseline.
                this.InOutTreasureEqual = false;
                AdjustmentTreasure = false;
                this.SelectedInTreasureState = null;
                this.SelectedOutTreasureState = null;
                this.SelectedOutAmountType = null;
                this.ListInTypicalTreasure = null;
                this.ListOutTypicalTreasure = null;
                this.VisInfo = Visibility.Collapsed;
                this.IsEnabledInTreasure = false;
                this.IsEnabledInTreasureState = false;
                this.IsEnabledInAmountType = true;
                this.IsEnabledInCurrency = true;
                this.IsEnabledOutTreasure = false;
                this.IsEnabledOutTreasureState = false;
                this.ListAmType = null;
                this.ListOutAmountType = null;
                this.SetVisualProperty();
                // Unknown typical-operation IDs raise an error that includes the ID in its
                // message; the fee treasure below is then not selected.
                if(ScriptState.IDTP == (decimal)ETypicalOperation.Exchange)
                    SetOperationExchange();
                else if(ScriptState.IDTP == (decimal)ETypicalOperation.Treasure)
                {
                    SetOperationTreasure();
                }
                else if(ScriptState.IDTP == (decimal)ETypicalOperation.Kass)
                    SetOperationInkasso();
                else
                    throw new RGeneralException("Типовой операционный докумет " + ScriptState.IDTP + " не поддерживается");
                // Selects null when the fee list is empty.
                this.SelectedFeeTreasure = ListFeeTypicalTreasure.FirstOrDefault();
            }
            catch(RGeneralException ex)
            {
                // RGeneralException is shown with its error collection; any other exception is
                // shown on its own. Neither is rethrown, so the caller continues with whatever
                // state was applied before the failure.
                base.ShowErrors(ex.ErrorCollection,ex.Message);
            }
            catch(Exception ex)
            {
                base.ShowErrors(ex);
            }
        }
    }
}

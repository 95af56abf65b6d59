/*
 * Starts the treasure phase for one treasure turnover handed in by the caller. The constructor
 * stores the turnover, incoming sum, mode and member ID. OnStarting passes those values to
 * CashOperationTreasuresViewModel and sets the required unit count. It stops with a warning when a
 * debit on a pieces register has nothing to choose from. It then recomputes the turnover amount
 * from its treasures and hooks each treasure to the view model's TreasureChanged handler.
 */
namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    using QUARATOR.Activity.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Business.Financial;
    using QUARATOR.Business.Money;
    using QUARATOR.Business.Payment;
    using QUARATOR.Collection;
    using QUARATOR.Common;
    using QUARATOR.Financial;
    using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
    using QUARATOR.Financial.DALDAVEL.Presentation;
    using QUARATOR.View.Core;
    using QUARATOR.ViewModel.Core;

    internal class CashOperationTreasuresActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Protected internal, so subclasses and other code in the assembly can read the values the
        /// phase was started with.
        /// </summary>
        protected internal RTreasureTurnover treasureTurnover;
        protected internal RSum inSumma;
        protected internal int mode;
        protected internal decimal memberId;

    public CashOperationTreasuresActivity(IScriptState scriptState, RTreasureTurnover TreasureTurnover, int Mode, RSum InSumma, decimal MemberId) : 
            base(scriptState)
        {
            this.treasureTurnover = TreasureTurnover;
            this.inSumma = InSumma;
            this.mode = Mode;
            this.memberId = MemberId;
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            ((CashOperationTreasuresViewModel) base.ViewModel).TreasureTurnover = this.treasureTurnover;
            ((CashOperationTreasuresViewModel) base.ViewModel).InSumma = this.inSumma;
            ((CashOperationTreasuresViewModel) base.ViewModel).Mode = this.mode;
            ((CashOperationTreasuresViewModel) base.ViewModel).MemberId = this.memberId;
            CashOperationTreasuresViewModel viewModel = (CashOperationTreasuresViewModel) base.ViewModel;
            decimal? treasureUnitCount = this.treasureTurnover.TreasureUnitCount;
            decimal num = 0M;
            // A unit count of zero is passed on as null, the same as a missing count; any other
            // value is copied, e.g. 5 stays 5.
            decimal? requiredUnitCount = ((treasureUnitCount.GetValueOrDefault() == num) & treasureUnitCount.HasValue) ? null : this.treasureTurnover.TreasureUnitCount;
            viewModel.RequiredUnitCount = requiredUnitCount;
            // A debit on a register kept by pieces needs at least one treasure on the current
            // register; with none, a warning box is shown and the activity terminates.
            if (this.treasureTurnover.PiecesRegister && this.treasureTurnover.IsDebit && (((CashOperationTreasuresViewModel) base.ViewModel).CurrentRegisterTreasureList.Count == 0))
            {
                ((CashOperationTreasuresViewModel) base.ViewModel).ShowMessageWindow("Нет доступных ценностей на регистре!", "Предупреждение", MessageBoxServiceButton.Ok, MessageBoxServiceImage.Warning);
                base.Terminate();
            }
            decimal d = 0M;
            // Each treasure is subscribed to TreasureChanged so later edits reach the view model.
            foreach (RTreasure treasure in this.treasureTurnover.TreasureList)
            {
                treasure.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(((CashOperationTreasuresViewModel) base.ViewModel).TreasureChanged);
                decimal? amount = treasure.TreasureSum.Amount;
                d += (amount.HasValue) ? amount.GetValueOrDefault() : 0M;
            }
            // The turnover amount is rebuilt as the sum of the treasure amounts, with missing
            // amounts counted as zero: 100, null and 50 give 150, and an empty list gives 0.
            this.treasureTurnover.Amount.Amount = new decimal?(d);
        }

        protected override IView OnGetView() => 
            new CashOperationTreasuresView();

        protected override IViewModel OnGetViewModel() => 
            new CashOperationTreasuresViewModel(this);
    }
}

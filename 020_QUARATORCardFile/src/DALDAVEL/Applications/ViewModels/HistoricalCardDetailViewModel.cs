/*
 * Shows a historical snapshot of a card on the card detail screen. It replaces the card loading of
 * CardDetailViewModel: the snapshot is built from the activity's CardID or, without one, from the
 * primary object of the single operation document, then set as Card so the inherited display
 * properties work on it.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Card.Model.Implementation;
using QUARATOR.Common;
using QUARATOR.CardFile.DALDAVEL.Applications.Activities;
using QUARATOR.Business.BankOperation;
using QUARATOR.BusinessFactory;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Представление подробной информации по карте
    /// </summary>
    public class HistoricalCardDetailViewModel : CardDetailViewModel
    {
        public HistoricalCardDetailViewModel(IActivity activity) : base(activity) 
        {
            this.activity = activity as CardDetailActivity;
        }

        protected override void DoOnOnInitialize()
        {
            try
            {
                RCardBaseCutOfHistory cardHistory = null;
                // Same rules as the base: no operation document gives VBS04 and more than one
                // OPERDOC004.
                if (activity.CardID.IsNull)
                {
                    if (ScriptState.OperationDocuments.Count == 0)
                        throw new RGeneralException("VBS04", ScriptState.OPID.ToString());

                    if (ScriptState.OperationDocuments.Count > 1)
                        throw new RGeneralException("OPERDOC004", ScriptState.OPID.ToString());

                    cardHistory = new RCardBaseCutOfHistory(((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID);
                    cardHistory.Load();
                }
                else
                {
                    cardHistory = new RCardBaseCutOfHistory((decimal)activity.CardID.Value);
                }
                cardHistory.Load();
                // Assigning Card raises the inherited property notifications.
                Card = cardHistory;

            }
            catch (RGeneralException ex)
            {
                // Card is assigned last, so a failure leaves it unset here and the title below is
                // skipped while it is null.
                this.ShowErrors(ex.ErrorCollection);
                this.ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
                this.Activity.Terminate();
            }

            // The title is set only when a card is present, and reads the card number.
            if (Card != null)
                Title = "Подробная информация по срезу истории по карте " + this.VisibleCardNumber;
        }

    }
}

/*
 * Saves the links the user made between SWIFT cancel requests and their answers. Every pair in
 * LinkedMessagesCollection becomes one call of the linking procedure, all inside a single
 * transaction. The pairs are cleared and the form closed only after that transaction commits.
 */
using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Business.Money;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    public partial class RSWIFTCancelMessageLinkWithAnswerViewModel
    {
        /// <summary>
        /// Saves each linked pair (cancel request, its answer and the sum returned) in one
        /// transaction, then closes the form.
        /// </summary>
        private void saveLinks()
        {
            var provider = REnvironment.Current.SaveProviderPool.GetProvider();
            try
            {
                // All pairs share one transaction, so a failing pair rolls back the links already
                // made in this run.
                provider.BeginTransaction(ScriptState);
                foreach (var pair in this.LinkedMessagesCollection)
                {
                    RLinkSWIFTCancelMessageWithAnswerAdapter adapter = new RLinkSWIFTCancelMessageWithAnswerAdapter();
                    adapter.CancelMessageID = pair.Item1.ID;
                    adapter.AnswerMessageID = pair.Item2.ID;
                    // Without a third item, both amount and currency are sent as null; a sum with
                    // no currency sends its amount with a null currency.
                    adapter.Amount = pair.Item3 != null ? pair.Item3.Amount : null;
                    adapter.CurrencyID = pair.Item3 != null && pair.Item3.Currency != null ? pair.Item3.Currency.ID : (decimal?)null;
                    adapter.Execute(provider);
                }
                provider.Commit();
            }
            catch (Exception)
            {
                // After the rollback the exception is rethrown, so the pairs stay in the
                // collection and the form stays open.
                provider.Rollback();
                throw;
            }
            this.LinkedMessagesCollection.Clear();
            base.OnCloseCommand();
        }
    }

    /// <summary>
    /// Links a cancel request (MT n92) with the answer to it (MT n96) and the sum returned.
    /// </summary>
    [RServiceName("SWIFT_DATA_EXCHANGE.LinkCancelMessageWithAnswer", AutoAddErrorParam = true)]
    internal class RLinkSWIFTCancelMessageWithAnswerAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// Each property feeds the procedure parameter named in its attribute; the two message IDs
        /// are always set, while amount and currency may be null.
        /// </summary>
        [RServiceProperty("p_nCancelMessageID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Id)]
        public decimal CancelMessageID { get; set; }

        [RServiceProperty("p_nAnswerMessageID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Id)]
        public decimal AnswerMessageID { get; set; }

        [RServiceProperty("p_nAmount", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal? Amount { get; set; }

        [RServiceProperty("p_nCurrencyID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Id)]
        public decimal? CurrencyID { get; set; }
    }
}

using QUARATOR.Protocol.Core;

namespace QUARATOR.Business.Accounting
{
    /// <summary>
    /// Результат формирования проводок: the protocol of the posting service, the postings and the
    /// sums stored for the document.
    /// </summary>
    public class RAccountingProcessResult
    {
        public RAccountingProcessResult(RProtocolMessage message, RAccountingTransactionCollection transactions, RAccountingSumOrFactorCollection sums)
        {
            Message = message;
            AccountingTransactionCollection = transactions;
            AccountingSumOrFactorCollection = sums;
        }

        /// <summary>
        /// Протокол формирования проводок
        /// </summary>
        public RProtocolMessage Message { get; private set; }

        public RAccountingTransactionCollection AccountingTransactionCollection { get; private set; }

        public RAccountingSumOrFactorCollection AccountingSumOrFactorCollection { get; private set; }
    }
}

/*
 * Declares a reversal card transaction: the shared card transaction contract plus a settable
 * extension carrying the original transaction's references, amounts and reason codes, as for
 * chargebacks.
 */
using QUARATOR.Business.Core;
using QUARATOR.Business.Card;
using QUARATOR.Core;
using QUARATOR.Data.Core;
using QUARATOR.Core.Security;
using QUARATOR.Core.DocBase.Library;
using QUARATOR.Business.Money;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Core.DocBase;
using QUARATOR.Business.Core.AdditionalInfo;

namespace QUARATOR.Business.Card
{
    public interface IReversalCardTransaction :
        IBaseCardTransaction
    {
        ICardTransactionNotOriginal NotOriginalExtension
        {
            get;
            set;
        }
    }
}

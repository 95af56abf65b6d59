/*
 * Declares a chargeback card transaction: the shared card transaction contract plus a settable
 * extension that holds references, amounts and reason codes of the original transaction.
 */
using QUARATOR.Business.Core;
using QUARATOR.Data.Core;
using QUARATOR.Core.Security;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Core.DocBase.Library;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Card
{
    public interface IChargebackCardTransaction
        : IBaseCardTransaction
    {
        ICardTransactionNotOriginal NotOriginalExtension
        {
            get;
            set;
        }
    }
}

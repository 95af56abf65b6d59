using System.Collections.Generic;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Messages of a card transaction register.
    /// </summary>
    public interface ICardTransactionRegisterMessagesCollection : IList<ICardTransaction>
    {
    }
}

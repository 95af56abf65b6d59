/*
 * Adjustment card transactions: the base card transaction contract plus one extension object of
 * type ICardTransactionNotOriginal, which callers can read or replace whole.
 */
using QUARATOR.Business.Money;
using QUARATOR.Core.Serealizing;
using QUARATOR.Core.Serealizing.PersistentStorage;
using QUARATOR.Data.Access.PersistentStorage;
using QUARATOR.Core.DataEngine.Core;

namespace QUARATOR.Business.Card
{
  public interface IAdjusmentCardTransaction : IBaseCardTransaction
  {
    /// <summary>
    /// Слабоподключенное расширение данных
    /// операции корректировки
    /// </summary>
    ICardTransactionNotOriginal NotOriginalExtension 
    {
      get;
      set;
    }

  }
}

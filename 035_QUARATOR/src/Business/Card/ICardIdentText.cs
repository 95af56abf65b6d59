/*
 * Three read-only identification text lines; ICard extends this, so every card exposes them.
 */
using QUARATOR.Core.Reflection.DescribingTypes;
using QUARATOR.Business.Core.SerealizingForDataContract;
using QUARATOR.Business.Core;
using QUARATOR.Core.Persistence;

namespace QUARATOR.Business.Card
{
  public interface ICardIdentText:IBaseObject
  {
    string IdentText1 { get; }
    string IdentText2 { get; }
    string IdentText3 { get; }

  }

}

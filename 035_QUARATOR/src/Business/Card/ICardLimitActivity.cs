/*
 * Activity limit tied to a single card through its PAN; ICardLimitActivityCollection holds these.
 */
using QUARATOR.Core.Reflection.DescribingTypes;
using QUARATOR.Business.Core.SerealizingForDataContract;
using QUARATOR.Business.Core;
using QUARATOR.Core.Persistence;

namespace QUARATOR.Business.Card
{
  public interface ICardLimitActivity : ICardLimitActivityBase
  {
    string PAN { get; set; }
  }

}

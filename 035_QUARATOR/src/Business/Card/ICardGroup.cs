/*
 * Card group contract: a named, stored object with read-only online parameters, codes for design,
 * BIN range and agreement, deletion and obsolescence flags, and calls returning its designs,
 * ranges and date range.
 */
using QUARATOR.Core.Reflection.DescribingTypes;
using QUARATOR.Business.Core.SerealizingForDataContract;
using QUARATOR.Business.Core;
using QUARATOR.Core.Persistence;

namespace QUARATOR.Business.Card
{
  public interface ICardGroup : IBDObjectReference, IName, IObject
  {
    ICardOnlineParameters OnlineParameters { get; }
    int DesignCode { get; set; }
    int IssBINRangCode { get; set; }
    decimal? ExpiryMonth { get; set; }
    decimal AgreementCode { get; set; }
    bool IsDelete { get; set; }
    ICardDisingCollection getGroupDisigns();
    ICardDataRangeCollection getRanges();
    int GetCardGroupDateRange();
    ICardRange CardBinRange { get; }
    string Name { get; set; }
    bool IsObsolete { get; }

  }

}

using System.Collections.Generic;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Region restrictions of card online parameters, one per acquirer network.
    /// </summary>
    public interface ICardRegionRestrictionsCollection : IList<ICardRegionRestrictions>
    {
        ICardRegionRestrictions FindByAquirerNet(CardOnlineAquirerNetTypes netType);
    }
}

using System.Collections.Generic;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Activity limits of a card group, one per limit variant.
    /// </summary>
    public interface ICardGroupLimitActivityCollection : IList<ICardGroupLimitActivity>
    {
    }
}

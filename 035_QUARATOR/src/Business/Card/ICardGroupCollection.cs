using System.Collections.Generic;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Card groups, looked up by ID.
    /// </summary>
    public interface ICardGroupCollection : IList<ICardGroup>
    {
        ICardGroup getByID(decimal iD);
    }
}

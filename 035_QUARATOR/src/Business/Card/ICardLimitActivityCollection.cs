/*
 * A list of card-level activity limits that also hands out an empty collection of its own type
 * through a property.
 */
using System.Collections;
using System.Collections.Generic;
using QUARATOR.Core.Reflection.DescribingTypes;
using QUARATOR.Business.Core.SerealizingForDataContract;
using QUARATOR.Business.Core;
using QUARATOR.Core.Persistence;

namespace QUARATOR.Business.Card
{
  public interface ICardLimitActivityCollection : IList<ICardLimitActivity>
  {
    ICardLimitActivityCollection EmptyLimitActivityCollection { get; }

  }

}

/*
 * A list of card designs that adds one lookup returning a single design for a decimal design code.
 */
using System.Collections;
using System.Collections.Generic;
using QUARATOR.Core.Reflection.DescribingTypes;
using QUARATOR.Business.Core.SerealizingForDataContract;
using QUARATOR.Business.Core;
using QUARATOR.Core.Persistence;

namespace QUARATOR.Business.Card
{
    public interface ICardDisingCollection : IList<ICardDising>
    {
        ICardDising getDisgn(decimal disignCode); 
    }

}

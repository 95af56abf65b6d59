/*
 * A list of card ranges that adds a lookup of one range by decimal code and two filter calls, one
 * of them taking a department id.
 */
using System.Collections;
using System.Collections.Generic;
using QUARATOR.Core.Reflection.DescribingTypes;
using QUARATOR.Business.Core.SerealizingForDataContract;
using QUARATOR.Business.Core;
using QUARATOR.Core.Persistence;

namespace QUARATOR.Business.Card
{
    public interface ICardDataRangeCollection:IList<ICardRange>
    {
        ICardRange getDataRange(decimal dataRangeCode);
        void FilterCreate();
        void FilterEdit(decimal DepartmentID);
    }

}

/*
 * Orders typical treasure nominals by ascending UnitCount for sorting, and treats any comparison
 * involving a null nominal as equal.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Common;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    internal class TreasureNominalNull : IComparer<RTypicalTreasureNominal>
    {
        #region IComparer<RTypicalTreasureNominal> Members

        public int Compare(RTypicalTreasureNominal x, RTypicalTreasureNominal y)
        {
            if (y == null || x == null) return 0; // сравнение с пустыми параметрами (при добавлении нового номинала)
            // Example: UnitCount 5 against 10 gives a negative result, so the nominal with 5 sorts
            // first.
            return x.UnitCount.CompareTo(y.UnitCount);
        }

        #endregion
    }
}

/*
 * Two states of a card design: actual (1) and obsolete (2).
 */
using System;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Card
{
    public enum CardDesingStates
    {
        Actual = 1,
        Obsolete = 2
    }
}

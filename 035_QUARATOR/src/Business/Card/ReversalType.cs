/*
 * Lists the reversal kinds, Full or Partial, each carrying a display label.
 */
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Card
{
    public enum ReversalType
    {
        [DisplayString("полная")]
        Full = 0,
        [DisplayString("частичная")]
        Partial = 1,
    }
}

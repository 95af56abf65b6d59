/*
 * Reuses the whole result-value collection it inherits and binds only a different read procedure,
 * TREE.GetChResultColumns.
 */
using QUARATOR.Common;

namespace QUARATOR.TypeManager.Common
{
    [RReadCollection("TREE.GetChResultColumns", ThisOnly = true)]
    public class RNamedListOfChoiceCheckedResultAvailableValuesCollection : RNamedListOfChoiceResultAvailableValuesCollection
    {
        public RNamedListOfChoiceCheckedResultAvailableValuesCollection()
            : base()
        {
        }
    }
}

using QUARATOR.Common;
using QUARATOR.TypeManager.Common;

namespace QUARATOR.BankProduct.Product
{
    /// <summary>
    /// Named lists of choice built on one typical named list of choice.
    /// </summary>
    [RReadCollection("TREE.GetSetOfNListOfChoice", ThisOnly = true)]
    public class RNamedListOfChoiceCollection : RObjectCollection<RNamedListOfChoice>
    {
        public RNamedListOfChoiceCollection(decimal typicalNamedListOfChoiceID)
        {
            TypicalNamedListOfChoiceID = typicalNamedListOfChoiceID;
        }

        /// <summary>
        /// The typical named list of choice whose lists are read.
        /// </summary>
        [RServiceProperty("p_nCNMK")]
        public decimal TypicalNamedListOfChoiceID { get; set; }
    }
}

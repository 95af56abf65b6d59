/*
 * Cached entry types: cutPhase adds Author and tags itself as TypicalPhase; cutOperation adds
 * ConstantName and re-tags itself as TypicalOperation.
 */
using QUARATOR.Core;

namespace QUARATOR.TypeManager
{
    public class cutPhase : CutObject
    {
        public string Author { get; set; }

        public cutPhase()
        {
            TypeID = (long)QUARATOR.Core.RObjectStandardTypes.TypicalPhase;
        }
    }

    public class cutOperation : cutPhase
    {
        public string ConstantName { get; set; }

        public cutOperation()
        {
            // Runs after the base constructor, so this overrides the TypicalPhase tag.
            TypeID = (long)QUARATOR.Core.RObjectStandardTypes.TypicalOperation;
        }

    }
}

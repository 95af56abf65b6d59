using System;

namespace QUARATOR.Core.Metadata.ValidationRule
{
    /// <summary>
    /// Bits of a validation rule's flag column (P02FLAG).
    /// </summary>
    [Flags]
    public enum RValidationRuleFlags
    {
        NoBits = 0,
        Standard = 1,
        CheckBeforeSaving = 2,
        CheckAfterSaving = 4
    }
}

using QUARATOR.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// The object types that own the accounts of a credit payment: a legal or natural client's agreement,
    /// and a unit of the bank or of a subsidiary bank
    /// </summary>
    public enum BankOperationObjectTypes : long
    {
        LegalPersonAccount = (long)RObjectStandardTypes.LegalAgree,
        PhysicalPersonAccount = (long)RObjectStandardTypes.PhysicalAgree,

        // The bank's own and a subsidiary bank's branches and processing centres; placeholders for the
        // database's keys
        OurBranch = -22914,
        OurProcessingCenter = -22915,
        FilialBranch = -22916,
        FilialProcessingCenter = -22917
    }
}

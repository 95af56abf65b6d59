using QUARATOR.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// The object types that own the debited account of a debit payment: a legal or a payer's agreement, and a
    /// cash or transit unit of the bank; and the agreement that is the primary object of a returned payment
    /// </summary>
    public enum RMetadataReferences : long
    {
        LegalAct = (long)RObjectStandardTypes.LegalAgree,
        PayerAgree = (long)RObjectStandardTypes.PhysicalAgree,
        GeneralAgreement = (long)RObjectStandardTypes.LegalAgree,

        // The bank's transit unit, office cash, department cash and office cash in transit; placeholders for
        // the database's keys
        TransitDepartment = -22922,
        OfficeCash = -22923,
        DepartmentCash = -22924,
        OfficeCashInTransit = -22925
    }
}

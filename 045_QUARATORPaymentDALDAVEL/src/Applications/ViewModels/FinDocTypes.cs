namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Typical operation documents of financial operations, by their database IDs. The code does not
    /// give the IDs: the values are placeholders.
    /// </summary>
    public enum FinDocTypes
    {
        RASHOD_ORDER = -22600,
        PRIHOD_ORDER = -22601,
        RASHOD_DOC_ORDER = -22602,
        RASHOD_REJDOC_ORDER = -22603,
        PEREVOD_ORDER = -22604,
        PAYMENT_IN_ORDER = -22605,
        REPAYMENT_IN_ORDER = -22606,
        REPAYMENT_ORDER = -22607,
        PAYMENT_OUT_ORDER = -22608,
        PAYMENT_CASS_ORDER = -22609,
        DEBITACC_ORDER = -22610,
        DEBITAGREE_ORDER = -22611,
        CREDITACC_ORDER = -22612,
        CREDITAGREE_ORDER = -22613,
        PRIHOD_FROMEXTACC_ORDER = -22614,
        RASHOD_TOEXTACC_ORDER = -22615,
        PAYMENTJUR_OUT_ORDER = -22616,
        COMMUNAL_ORDER = -22617,
        INTEREST_PAYMENT = -22618,
        NPROCENT_ORDER = -22619
    }
}

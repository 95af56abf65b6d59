/*
 * Free payment variant that adds nothing to RServiceMigomLegalPayment: the LegalPayment lookup,
 * fields and persistence are all inherited. Each constructor forwards to the matching base
 * constructor, and the parameterless one passes false for bNew.
 */
namespace QUARATOR.Business.ProviderServices
{
    /// <summary>
    /// Предоставление сервиса "Мигом Безвозмездный Платеж"
    /// </summary>
    public class RServiceMigomFreePayment : RServiceMigomLegalPayment
    {
        #region Constructors
        public RServiceMigomFreePayment(decimal p_nID, string p_sName)
            : base(p_nID, p_sName)
        {
        }

        public RServiceMigomFreePayment(decimal p_nID, long p_nType)
            : base(p_nID, p_nType)
        {
        }

        public RServiceMigomFreePayment(decimal p_nID)
            : base(p_nID)
        {
        }

        public RServiceMigomFreePayment()
            : base(false)
        {
        }

        public RServiceMigomFreePayment(bool bNew)
            : base(bNew)
        {
        }
        #endregion
    }
}

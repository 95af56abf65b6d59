/*
 * Carries one agreement ID for the collection read named in the attribute. The ID is stored in a
 * private field at construction and exposed only through the read-only AgreeID property, which
 * binds it to p_nAGID.
 */
using System.Diagnostics.CodeAnalysis;
using QUARATOR.Common;

namespace QUARATOR.Agree.Services
{
    /// <summary>
    /// Договор
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    [RReadCollection("AGREEND.PaymentSettingsGetCRS")]
    class RPaymentSettingsLegalAgreeLoadService : RCollectionServiceAdapter
    {
        private decimal m_AgreeID;

        public RPaymentSettingsLegalAgreeLoadService(decimal agreeID)
        {
            m_AgreeID = agreeID;
        }

        #region Properties

        [RServiceProperty("p_nAGID")]
        public decimal AgreeID
        {
            get { return m_AgreeID; }
        }
        #endregion
    }
}

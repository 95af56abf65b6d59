/*
 * Provider service whose source document is a legal payment. The first read of LegalPayment
 * fetches that payment from the business object factory by SourceDocID and caches it. The
 * constructors mirror the base ones and then reset Name to an empty string.
 */
using QUARATOR.Business.Payment;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;

namespace QUARATOR.Business.ProviderServices
{
    /// <summary>
    /// Предоставление сервиса "Мигом Юридический Платеж"
    /// </summary>
    public class RServiceMigomLegalPayment : RBaseProviderService
    {
        /// <summary>
        /// Cache for LegalPayment; null until the first read, and only the private setter assigns
        /// it otherwise.
        /// </summary>
        RProviderLegalPayment objLegalPayment = null;

        #region Constructors
        public RServiceMigomLegalPayment(decimal p_nID, string p_sName)
            : base(p_nID, p_sName)
        {
            this.Initialization();
        }

        public RServiceMigomLegalPayment(decimal p_nID, long p_nType)
            : base(p_nID, p_nType)
        {
            this.Initialization();
        }

        public RServiceMigomLegalPayment(decimal p_nID)
            : base(p_nID)
        {
            this.Initialization();
        }

        public RServiceMigomLegalPayment()
            : base(false)
        {
            this.Initialization();
        }

        public RServiceMigomLegalPayment(bool bNew)
            : base(bNew)
        {
            this.Initialization();
        }
        #endregion
        private void Initialization()
        {
            this.Name = string.Empty;
        }

        /// <summary>
        /// Юридический платёж
        /// </summary>
        public RProviderLegalPayment LegalPayment
        {
            get
            {
                // This getter does not call CheckLoad itself, but reading SourceDocID does. The
                // as-cast gives null if the factory returns another type, and the next read then
                // asks the factory again.
                if (this.objLegalPayment == null)
                    this.objLegalPayment = RBusinessObjectFactory.Current.GetObject(this.SourceDocID, typeof(RProviderLegalPayment)) as RProviderLegalPayment;
                return this.objLegalPayment;
            }
            private set
            {
                this.objLegalPayment = value;
                NotifyPropertyChanged("LegalPayment");
            }
        }
    }
}

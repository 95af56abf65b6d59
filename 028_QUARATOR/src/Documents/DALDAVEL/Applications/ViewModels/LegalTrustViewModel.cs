using QUARATOR.Activity.Core;
using QUARATOR.Business.Document;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;

namespace QUARATOR.Documents.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления распоряжения-доверенности на обслуживание счета: a third party rights
    /// document of the legal trust type, with the trust's owner, agreement and trustee links.
    /// </summary>
    public class LegalTrustViewModel : ThirdPartyRightsDocumentViewModel<LegalTrustState>
    {
        public LegalTrustViewModel(IActivity activity)
            : base(activity)
        {
            this.m_nDocumentAgreeLinkId = (decimal)StandardTypicalLink.WARRANT_AGREES;
            this.m_nDocumentThirdPartyLinkId = (decimal)StandardTypicalLink.WARRANT_PERSONS;

            this.m_nDocumentOBTP = (long)RObjectStandardTypes.LegalTrust;
            this.m_BaseDocumentType = typeof(RLegalTrust);

            this.m_sDocumentOwnerOsStyle = "AddPrincipalOsStyle";
            this.m_sAgreementOsStyle = "AddAgreementOsStyle";
            this.m_sThirdPartyOsStyle = "AddTrusteeOsStyle";

            this.IsFormEnabled = true;
            this.DocumentTypicalRestrictionCategory = TypicalRestricitonCategory.TypicalRestrictionForTrust;
        }

        /// <summary>
        /// The model over a trust the service step was handed
        /// </summary>
        public LegalTrustViewModel(IActivity activity, RLegalTrust trust)
            : this(activity)
        {
            this.Document = trust;
        }

        /// <summary>
        /// Распоряжение-доверенность
        /// </summary>
        public ILegalTrust Trust
        {
            get { return this.Document as RLegalTrust; }
        }

        protected override void OnValidate()
        {
            // The errors of an earlier run are dropped, so a date once corrected no longer
            // blocks saving.
            this.m_ValidationErrors.Clear();
            base.OnValidate();
        }
    }
}

using QUARATOR.Activity.Core;
using QUARATOR.Business.Document;
using QUARATOR.Business.TrustAgree;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;
using QUARATOR.Documents.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Documents.DALDAVEL.TrustAgree.ViewModels
{
    /// <summary>
    /// Модель представления подписания доверенности: a third party rights document of the trust
    /// agreement type, with the trust's owner, agreement and trustee links and restrictions.
    /// </summary>
    public class TrustAgreeViewModel : ThirdPartyRightsDocumentViewModel<TrustAgreeState>
    {
        public TrustAgreeViewModel(IActivity activity)
            : base(activity)
        {
            this.m_nDocumentAgreeLinkId = 11;
            this.m_nDocumentThirdPartyLinkId = 163;

            this.m_nDocumentOBTP = (long)RObjectStandardTypes.TrustAgree;
            this.m_BaseDocumentType = typeof(RTrustAgree);

            this.m_sDocumentOwnerOsStyle = "AddPrincipalOsStyle";
            this.m_sAgreementOsStyle = "AddAgreementOsStyle";
            this.m_sThirdPartyOsStyle = "AddTrusteeOsStyle";

            this.IsFormEnabled = true;
            this.DocumentTypicalRestrictionCategory = TypicalRestricitonCategory.TypicalRestrictionForTrust;
        }

        /// <summary>
        /// Документ доверенности
        /// </summary>
        public RTrustAgree TrustAgree
        {
            get { return this.Document as RTrustAgree; }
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

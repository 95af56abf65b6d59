/*
 * Represents a trust-management founding document whose participant pair IDs come from the
 * WARRANT_AGREES, WARRANT_PERSONS and FILE_OBJECT typical links for its TypeID, which Initialize
 * defaults to 923. Saving runs the base save and then registers the object in the connection's
 * HistoryObjects.
 */
using System.Collections.Generic;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Document;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Client;

namespace QUARATOR.Business.Document
{
    /// <summary>
    /// Учредительный документ доверительного управления (договор доверительного управления)
    /// </summary>
    public class RLegalTrust : RDocument<LegalTrustState>, ILegalTrust
    {
        #region Ctors

        public RLegalTrust()
            : base()
        {
        }
        #endregion

        protected override void Initialize()
        {
            if (TypeID == 0)
                TypeID = 923;
            base.Initialize();
        }

        #region IDocument Members


        public override decimal GetDocumentAgreePairId()
        {
            return GetTypicalLinkMemberID(StandardTypicalLink.WARRANT_AGREES, TypeID);
        }

        public override List<decimal> GetDocumentThirdPartyPairIDs()
        {
            return GetTypicalLinkMemberIDs(StandardTypicalLink.WARRANT_PERSONS, TypeID);
        }

        public override decimal GetDocumentFilePairId()
        {
            return GetTypicalLinkMemberID(StandardTypicalLink.FILE_OBJECT, TypeID);
        }

        /// <summary>
        /// The third party's own TypeID narrows the WARRANT_PERSONS lookup to a single pair,
        /// whereas GetDocumentThirdPartyPairIDs returns every pair for this document type.
        /// </summary>
        public override decimal GetDocumentThirdPartyPairID(INatural thirdParty)
        {
            return GetTypicalLinkMemberID(StandardTypicalLink.WARRANT_PERSONS, TypeID, thirdParty.TypeID);
        }
        #endregion

        #region non-virtual methods

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Registration comes after the base save, so if base.VirtSave throws, the object is
            // not added to HistoryObjects.
            base.VirtSave(pConnection);
            pConnection.HistoryObjects.Add(this);
        }

        #endregion
    }
}

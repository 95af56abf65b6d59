using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Link between a financial card message and the authorisation it settles, keyed by the
    /// financial message.
    /// </summary>
    [RLoadProcedure("TRANZ.GetConnectionAuthWithFinMes", ThisOnly = true)]
    [RSavedProcedure("TRANZ.SaveConnectionAuthWithFinMes", CallLoad = false, ThisOnly = true)]
    [RDeleteProcedure("TRANZ.RemoveConnectionAuthWithFinMes")]
    [RSavedClassProperty("p_nFMID", "", "FinMessageId", LoadDirection = ParameterDirection.Input, LoadOraType = DbParameterType.Decimal, DeleteName = "p_nFMID", DeleteOraType = DbParameterType.Decimal)]
    [RSavedClassProperty("", "p_bNew", "New", SavedDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Decimal)]
    public class RConnectionAuthWithFinMes : RBaseObject
    {
        private decimal nFMID;
        private decimal nAMID;
        private bool bADEL;

        /// <summary>
        /// The stored link of an existing financial message.
        /// </summary>
        public RConnectionAuthWithFinMes(decimal finMessageId)
            : this(finMessageId, false)
        {
        }

        public RConnectionAuthWithFinMes(decimal finMessageId, bool bNew)
            : base(bNew)
        {
            nFMID = finMessageId;
        }

        [RSavedProperty("FIN_MESSAGE_ID", "p_nFMID")]
        public decimal FinMessageId
        {
            get { CheckLoad(); return nFMID; }
            set { nFMID = value; RaisePropertyChanged(() => FinMessageId); }
        }

        [RSavedProperty("AUTH_MESSAGE_ID", "p_nAMID")]
        public decimal AuthMessageId
        {
            get { CheckLoad(); return nAMID; }
            set { nAMID = value; RaisePropertyChanged(() => AuthMessageId); }
        }

        /// <summary>
        /// True when the linked authorisation no longer exists, so the link is to be removed.
        /// </summary>
        [RSavedProperty("AUTH_DELETED", "")]
        public bool AuthWasDeleted
        {
            get { CheckLoad(); return bADEL; }
            set { bADEL = value; RaisePropertyChanged(() => AuthWasDeleted); }
        }
    }
}

namespace QUARATOR.CardFile.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// A restriction link of a frozen account document: the link's id, the restriction that owns
    /// the link and the agreement of the restricted account.
    /// </summary>
    internal class g<TLinkID, TRestriction, TAgreement>
    {
        public g(TLinkID linkID, TRestriction restriction, TAgreement agreement)
        {
            LinkID = linkID;
            Restriction = restriction;
            Agreement = agreement;
        }

        public TLinkID LinkID { get; private set; }

        public TRestriction Restriction { get; private set; }

        public TAgreement Agreement { get; private set; }
    }
}

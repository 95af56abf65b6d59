/*
 * Carries a fixed set of client, agreement, document and organisation identifiers plus three name
 * strings as one value object. All properties have private setters, so their values are fixed once
 * the constructor runs; T85Mbid has no constructor parameter and keeps the default 0.
 */
namespace QUARATOR.CardNET.DALDAVEL.Application.ViewModel
{
    public class Input
    {
        public decimal p_OwnID { get; private set; }

        public decimal ClientID { get; private set; }

        public decimal AgreeID { get; private set; }

        public decimal DocumentID { get; private set; }

        public decimal OrganisationCode { get; private set; }

        public decimal T85Mbid { get; private set; }

        public string ClientName { get; private set; }

        public string ClientSerName { get; private set; }

        public string ClientSecondaryName { get; private set; }

        /// <summary>
        /// Assigns each argument to the property in the same position; nothing is validated, so
        /// null names are stored as given.
        /// </summary>
        public Input(decimal p_OwnID_, decimal clientID, decimal agreeID, decimal documentID, decimal organisationCode, string clientName, string clientSerName, string clientSecondaryName)
        {
            p_OwnID = p_OwnID_;
            ClientID = clientID;
            AgreeID = agreeID;
            DocumentID = documentID;
            OrganisationCode = organisationCode;
            ClientName = clientName;
            ClientSerName = clientSerName;
            ClientSecondaryName = clientSecondaryName;
        }
    }
}

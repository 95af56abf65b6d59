/*
 * Builds lists of business objects from semicolon-separated ID strings by loading each ID through
 * the current business object factory. The list keeps the input order and any repeated IDs.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Client;
using QUARATOR.BusinessFactory;
using QUARATOR.Core;

namespace QUARATOR.Documents.DALDAVEL.Applications.ViewModels
{
    public class ThirdPartyRightsHelper
    {
        public static List<IBaseAgree> GetAgreementsFromList(string sAgreeList)
        {
            var result = new List<IBaseAgree>();
            // A null or empty string gives an empty list.
            if (!string.IsNullOrEmpty(sAgreeList))
            {
                var agreesList = sAgreeList.Split(';');
                decimal agId;
                foreach (var sAgId in agreesList)
                {
                    // A trailing separator leaves an empty token, and decimal.Parse throws
                    // FormatException on it. Parsing follows the current culture.
                    agId = decimal.Parse(sAgId);
                    var agree = GetAgreement(agId);
                    // The as cast yields null when the loaded object is not an IBaseAgree, and
                    // that null is still added.
                    result.Add(agree);
                }
            }
            return result;
        }

        public static List<INatural> GetThirdPartiesFromList(string sThirdPartyList)
        {
            var result = new List<INatural>();
            if (!string.IsNullOrEmpty(sThirdPartyList))
            {
                var thirdPartyIdList = sThirdPartyList.Split(';');
                decimal thirdPartyId;
                foreach (var sThirdPartyId in thirdPartyIdList)
                {
                    // Same parsing rules as the agreement list. Every ID is loaded as a natural
                    // client.
                    thirdPartyId = decimal.Parse(sThirdPartyId);
                    var thirdParty = GetThirdParty(thirdPartyId);
                    result.Add(thirdParty);
                }
            }
            return result;
        }

        public static IBaseAgree GetAgreement(decimal nAgreeId)
        {
            return RBusinessObjectFactory.Current.GetObject(nAgreeId, RObjectStandardTypes.Agreement) as IBaseAgree;
        }

        public static INatural GetThirdParty(decimal nThirdPartyId)
        {
            return RBusinessObjectFactory.Current.GetObject(nThirdPartyId, RObjectStandardTypes.NaturalClient) as INatural;
        }

        /// <summary>
        /// Loads an owner of any client type, where the type is passed in, not fixed to natural
        /// clients.
        /// </summary>
        public static IClient GetThirdParty(decimal nOwnerId, RObjectStandardTypes ownerType)
        {
            return RBusinessObjectFactory.Current.GetObject(nOwnerId, ownerType) as IClient;
        }
    }
}

/*
 * Lists the states of an account restriction document as integer ids: UserDefined below zero,
 * three fixed states numbered from 0, and Opened with a large negative id.
 */
using System.Xml.Serialization;
using QUARATOR.Business.Balance;
using QUARATOR.Business.Core;
using QUARATOR.Business.Identification;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Rules;
using QUARATOR.Business.TypeManager;
using UBS.Data.Access;
using QUARATOR.Business.Card.Common;
using QUARATOR.Business.Card;
using QUARATOR.Business.Core.Attributes.ValidationAttributes;
using QUARATOR.Business.CreditContract;
using QUARATOR.Business.DepositContract;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Document;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Core.Interfaces;
using QUARATOR.Business.Core.AdditionalInfo;
namespace QUARATOR.Business.Document
{
    public enum AccountRestrictionDocumentState
    {
        /// <summary>
        /// No other member has -1, so code that stores the state as an integer can tell it apart
        /// from the fixed states 0 to 2.
        /// </summary>
        UserDefined = -1,
        New = 0,
        InForce = 1,
        Closed = 2,
        // The opened document's state; its id is not in the code
        Opened = -26630,
    }
}

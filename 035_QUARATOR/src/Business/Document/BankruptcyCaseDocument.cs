/*
 * Declares a bankruptcy case as a stateful business object with two states and five read-only
 * flags for what the case permits: lending, debit transactions over the limit, debit transactions
 * for all accounts, the same by the case manager, and opening accounts.
 */
using System;
using System.ComponentModel;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Core;
using QUARATOR.Data.Access.Common;
using UBS.Data.Access;
namespace QUARATOR.Business.Document
{
    public enum BankruptcyCaseState
    {
        UserDefined = -1,
        Created = 0,
    }

    /// <summary>
    /// The interface offers getters only, so code that holds it can read the flags but cannot
    /// change them.
    /// </summary>
    public interface IBankruptcyCase : IBusinessObject<BankruptcyCaseState>, IBusinessObject, IObject, IObjectReference,
        IBDObjectReference, IDynamicTypeDescriptor, IBaseObject, IComparableObject, ICloneable,
        INotifyPropertyChanged, IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze,
        IName, IStateableObject<BankruptcyCaseState>
    {
        bool PermissionOfLending { get; }

        bool AuthorizationForDebitTransactionsOverLimit { get; }

        bool AuthorizationForDebitTransactionsForAllAccounts { get; }

        bool AuthorizationForDebitTransactionsByCaseManagerForAllAccounts { get; }

        bool PermissionForOpeningAccounts { get; }
    }
}

/*
 * Declares a collection document with its states, a debtor, the sum to collect, and the executive
 * and bailiff document data that the arrest document also has. It adds collection settings: a
 * minimum sum, a full-sum-only flag, an auto-collect flag and an int priority order. The
 * applicant's side is given as an object, a bank and an account number, next to a retail payment
 * template.
 */
using System;
using System.Collections;
using System.ComponentModel;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Money;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.Business.Document
{
    public enum CollectState
    {
        UserDefined = -1,
        Created = 0,
        Ready = 1,
        Collected = 2,
        /// <summary>
        /// PartialCollected (3) and Collected (2) have the same ids as PartialArrested and Arrested
        /// in ArrestState, but Ready takes 1 here, an id that ArrestState leaves unused.
        /// </summary>
        PartialCollected = 3,
        Canceled = 4,
    }

    public interface ICollectDocument : IBusinessObject<CollectState>, IBusinessObject, IObject, IObjectReference,
        IBDObjectReference, IDynamicTypeDescriptor, IBaseObject, IComparableObject, ICloneable,
        INotifyPropertyChanged, IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze,
        IName, IStateableObject<CollectState>
    {
        IObject Debtor { get; }

        ISum CollectAmount { get; }

        ICollection DebtorAccountNumbers { get; }

        bool IsBailiffPresent { get; }

        DateTime? ExecutiveDocumentStartDate { get; }

        string ExecutiveDocumentNumber { get; }

        string ExecutiveDocumentSourceDepartment { get; }

        string BailiffDocumentNumber { get; }

        DateTime? BailiffDocumentDate { get; }

        INatural Bailiff { get; }

        ITypicalRestriction TypicalRestriction { get; }

        ISum MinCollectingAmount { get; }

        bool IsCollectOnlyFullSumma { get; }

        bool IsAutoCollecting { get; }

        IObject Applicant { get; }

        IBank ApplicantBank { get; }

        string ApplicantAccountNumber { get; }

        IRetailPaymentTemplate PaymentTemplate { get; }

        int PriorityOrder { get; }
    }
}

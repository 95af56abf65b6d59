/*
 * Declares the read-only contract of an arrest document, with the debtor, the arrested amount, the
 * debtor's account numbers, and the data of the executive and bailiff documents. Through
 * IStateableObject<ArrestState> and the generic IBusinessObject, the document's state is typed by
 * the ArrestState enum. The other base interfaces add attribute lookup through
 * IDynamicTypeDescriptor, cloning, change notification, validation and XML serialization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using QUARATOR.Business.Core;
using QUARATOR.Business.Document.Validation;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.Client;
using QUARATOR.Business.Legal;
using QUARATOR.Core;
using QUARATOR.Business.IndividualBooking;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Rules;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.Business.Document
{
    public enum ArrestState
    {
        UserDefined = -1,
        Created = 0,
        /// <summary>
        /// The ids skip 1, so a state stored as an integer has to be cast by value and not by its
        /// position in the list.
        /// </summary>
        Arrested = 2,
        PartialArrested = 3,
        Canceled = 4,
    }

    public interface IArrestDocument : IBusinessObject<ArrestState>, IBusinessObject, IObject, IObjectReference,
        IBDObjectReference, IDynamicTypeDescriptor, IBaseObject, IComparableObject, ICloneable,
        INotifyPropertyChanged, IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze,
        IName, IStateableObject<ArrestState>
    {
        IObject Debtor { get; }

        ISum ArrestAmount { get; }

        ICollection DebtorAccountNumbers { get; }

        bool IsSearch { get; }

        bool IsArrest { get; }

        bool IsBailiffPresent { get; }

        DateTime? StartDate { get; }

        DateTime? ExecutiveDocumentStartDate { get; }

        string ExecutiveDocumentNumber { get; }

        string ExecutiveDocumentSourceDepartment { get; }

        string BailiffDocumentNumber { get; }

        DateTime? BailiffDocumentDate { get; }

        INatural Bailiff { get; }

        ITypicalRestriction TypicalRestriction { get; }
    }
}

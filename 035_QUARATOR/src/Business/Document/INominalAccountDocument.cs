/*
 * Declares nominal account documents, a collection of them tied to one agreement, and a manager
 * that returns that collection for a given agreement. A caller gets an agreement's documents from
 * IAgreeDocumentManager and can add to them with CreateDocument. The whole list is persisted with
 * Save or Delete through an IRSaveProvider.
 */
using System;
using QUARATOR.BLToolKit.Access;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Card;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using System.Collections.Generic;
using System.ComponentModel;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.IndividualBooking;
using QUARATOR.Business.Identification;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Agree;
using QUARATOR.Business.CreditContract;
using QUARATOR.Business.DepositContract;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Card;
using QUARATOR.Business.Client;
using QUARATOR.Common;
using QUARATOR.Core;
using System.Collections;
using QUARATOR.Business.Core.AdditionalInfo;
using Welbetro.UNP.BusinessValidation;
namespace QUARATOR.Business.Document
{
    public enum NominalAccountDocumentState
    {
        UserDefined = -1,
        New = 0,
        InForce = 1,
        Closed = 2,
        // Deleted document; its database state id is not in the code
        DELETED = -21020,
    }

    public interface INominalAccountDocument : IBusinessObject<NominalAccountDocumentState>, IBusinessObject, IObject,
        IObjectReference, IBDObjectReference, IDynamicTypeDescriptor, IBaseObject, IComparableObject, ICloneable,
        INotifyPropertyChanged, IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze,
        IName, IStateableObject<NominalAccountDocumentState>
    {
        /// <summary>
        /// Beneficiary and both dates have setters, but Agreement is read-only, so a document's
        /// agreement cannot be changed through this interface.
        /// </summary>
        IObject Beneficiary { get; set; }

        IBaseAgree Agreement { get; }

        DateTime? StartDate { get; set; }

        DateTime? FinishDate { get; set; }

        /// <summary>
        /// Validation errors are exposed as a collection of the card validation error type.
        /// </summary>
        ICardValidationErrorCollection ValidationErrors { get; }
    }

    public interface INominalAccountDocumentCollection : IList<INominalAccountDocument>,
        ICollection<INominalAccountDocument>, IEnumerable<INominalAccountDocument>, IEnumerable
    {
        IBaseAgree Agree { get; }

        /// <summary>
        /// Takes the agreement and a metadata type as arguments even though the collection already
        /// exposes Agree; whether the new document is also added to the list is left to the
        /// implementer.
        /// </summary>
        INominalAccountDocument CreateDocument(IBaseAgree agree, IMetadataType type);

        void Delete(IRSaveProvider provider);

        void Save(IRSaveProvider provider);
    }

    public interface IAgreeDocumentManager
    {
        INominalAccountDocumentCollection GetAgreeNominalAccountDocuments(IBaseAgree agree);
    }
}

/*
 * Represents a document attached to an agreement's nominal account, loaded, saved and deleted
 * through the stored procedures named in the class attributes. The beneficiary is kept as a
 * CLID/CLTP pair and turned into an object on first read. VirtSave runs Validate first and refuses
 * to save while any error is reported. VirtValidateBeforeSaving adds this class's own checks, and
 * each one goes through SetError. SetError returns the error to the caller and also files it per
 * property in ValidationErrors, which is emptied at the start of each pass.
 */
using System;
using System.Data;

using QUARATOR.Business.Agree;
using QUARATOR.Business.Card;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TransactionDispatcher.TransInformationDocument.CardImage;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.BusinessFactory;

namespace QUARATOR.Business.Document
{
    /// <summary>
    /// Документ номинального счета
    /// </summary>
    [RLoadProcedure("SOURCEDOC.DocumentGet", ThisOnly = true)]
    [RSavedProcedure("AGREE.NominalAccount_SaveDocument", ThisOnly = true)]
    [RDeleteProcedure("AGREE.NominalAccount_DeleteDocument", ThisOnly = true)]
    [RSavedClassProperty("DocumentID", "DocumentID", "ID",SavedOraType = DbParameterType.Int64, SavedDirection = ParameterDirection.InputOutput, LoadOraType = DbParameterType.Int64, LoadDirection = ParameterDirection.Input, DeleteName = "p_nDocumentID")]
    [RSavedClassProperty("N42SCDE", "State", "ApplicationStateID")]
    [RSavedClassProperty("N42DOCD", "DocNumber", "Name")]
    [RSavedClassProperty("N42OBTP", "TypeID", "TypeID", DeleteName = "")]
    [RSavedClassProperty("", "New", "New")]
    public class RNominalAccountDocument : RDocument<NominalAccountDocumentState>, INominalAccountDocument
    {
        public RNominalAccountDocument() { }
        /// <summary>
        /// Builds an unsaved document bound to the given agreement and type, with New set and the
        /// state starting at NominalAccountDocumentState.New.
        /// </summary>
        public RNominalAccountDocument(RBaseAgree agree, long typeID): base()
        {
            New = true;
            Agreement = agree; 
            SetTypeID(typeID);
            ApplicationState = NominalAccountDocumentState.New;
        }
        /// <summary>
        /// Opens an existing document by its ID through the base constructor.
        /// </summary>
        public RNominalAccountDocument(decimal iD): base(iD) { }


        #region egr
        IObject beneficiary;
        public IObject Beneficiary
        {
            get
            {
                // CheckLoad runs on every read, even when the object is already cached, so CLID
                // and CLTP come from the loaded record before they are used.
                CheckLoad();//вызываем всегда!
                if (beneficiary == null)
                {
                    // Both the ID and the type must be positive. A null or zero value leaves the
                    // beneficiary null, which validation then reports as a missing beneficiary
                    // type.
                    if (CLID > 0 && CLTP > 0)
                    {
                        beneficiary = RBusinessObjectFactory.Current.GetObject(CLID.Value, CLTP.Value);

                    }
                }
                return beneficiary;
            }
            set
            {
                // Keeps CLID and CLTP in step with the assigned object so the saved pair and the
                // cached object describe the same beneficiary. Assigning null clears both.
                beneficiary = value;
                if (beneficiary != null)
                {
                    CLID = beneficiary.ID;
                    CLTP = beneficiary.TypeID;
                }
                else
                {
                    CLID = null;
                    CLTP = null;
                }
                RaisePropertyChanged(() => this.Beneficiary);
            }
        }
        #endregion egr
        #region valid

        
        ICardValidationErrorCollection validationErrors;
        public ICardValidationErrorCollection ValidationErrors
        {
            get
            {
                // Taken from the card manager on first access and reused afterwards. SetError adds
                // entries to it and VirtValidateBeforeSaving clears it.
                if (validationErrors == null)
                {
                   var colman = REnvironment.Current.SystemPreferences.CardManager;
                    validationErrors = colman.EmptyCardValidationErrorCollection;
                }
                return validationErrors;

            }
        }

        #endregion valid
        #region аналогично RProductVincula
        protected override void Initialize()
        {
            // A type of 0 means none was set, so the fixed default 1050 is applied before base
            // initialization runs.
            if (TypeID == 0)
            {
                TypeID = 1050;
            }
            
            base.Initialize();

        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Any validation error stops the save entirely: base.VirtSave is reached only when the
            // returned collection is empty.
            IErrorCollection errors = this.Validate(pConnection);
            if (errors.Count > 0)
            {
                throw new RGeneralException(errors);
            }

            base.VirtSave(pConnection);
        }


        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            IErrorCollection result = base.VirtValidateBeforeSaving(provider);
            // Cleared before the checks below so that per-property errors from an earlier pass do
            // not linger next to the current ones.
            ValidationErrors.Clear();
        
            if (MetadataObject == null)
            {
                result.Add(SetError("Не задан тип документа Бенефициара","DocumentType"));
            }
            // A null Beneficiary and one whose ID is 0 are reported under different property
            // names. Reading Beneficiary here may build it from CLID and CLTP.
            if (Beneficiary == null)
            {
                result.Add(SetError("Не задан тип Бенефициара", "BeneficiaryType"));
            }
            else if (Beneficiary.ID == 0)
            {
                result.Add(SetError("Не задан Бенефициар", "Beneficiary"));
            }
            // The dates are compared only when both are set, so an open start or end always
            // passes. A start one day after the finish adds an error against StartDate.
            if (StartDate != null)
            {
                if (FinishDate != null)
                {
                    if (StartDate > FinishDate)
                    {
                        result.Add(SetError("Дата начала действия больше даты окончания действия", "StartDate"));
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Builds a TEXT error from the message. When a property name is given, the same RError is
        /// also recorded against that property in ValidationErrors, so it appears both in the
        /// returned collection and on the card.
        /// </summary>
        RError SetError(string parameters, string propertyName)
        {
            RError result = new RError("TEXT", parameters);
            if (!string.IsNullOrEmpty(propertyName))
            {
                ValidationErrors.AddError(propertyName, result);
            }
            return result;
        }
        #endregion аналогично RProductVincula
    }
}

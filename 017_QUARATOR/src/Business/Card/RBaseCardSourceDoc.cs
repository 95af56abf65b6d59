/*
 * Represents a card operation source document and attaches, according to DocumentType, one of two
 * lazily built extensions: an extended document (RCardSourceDoc) for the Reissue, NewLink, Change,
 * Prolong and NewMain types, and a status extension (RCardBlockSourceDocExtension) for the
 * SetBlock and SetNull types. The static Has... predicates decide which extension may exist, and
 * the getters build it on first read once OperationDocumentID is positive. Three boolean
 * properties read and write single bits of AdditionalAnalyticalSignFlag. VirtValidateBeforeSaving
 * adds checks per document type, and VirtSave hands six types to dedicated services. Any other
 * type runs the base save and then the extended document save, and collects warnings from both
 * into one exception raised at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Core;
using QUARATOR.Collection;
using QUARATOR.Business.Core;
using QUARATOR.Business.CollectionFactory;
using QUARATOR.Common;
using QUARATOR.Business.Module;
using QUARATOR.Business.Security;
using QUARATOR.Business.Security.Collection;
using QUARATOR.Business.BatchMessageProcessing;
using QUARATOR.Business.Client;
using QUARATOR.Card.Model.Implementation;
using QUARATOR.Expression;
using QUARATOR.Card.Event;
using QUARATOR.Business.Card.Services;
using QUARATOR.IPC;
using System.Linq.Expressions;
using QUARATOR.Business.BusinessTypes;
using QUARATOR.Expression.Function;
using QUARATOR.ExternalRequest;
using System.Dynamic;
using QUARATOR.Business.Core.Collection;
using QUARATOR.Business.Agree;
using QUARATOR.BusinessFactory;
using QUARATOR.BusinessCollectionFactory;
using QUARATOR.Business.Agree.Collection;
using QUARATOR.Business.Agree.Services;
using QUARATOR.Expression.CodeLevel;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.ExternalSystem.Parameters;
using QUARATOR.Business.PriorityCoefficient;
using QUARATOR.Expression.CodeLevel.Dynamic;
using QUARATOR.Common.Security;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// The extensions and the fee agreement are held in private caches that are filled on first
    /// read. Callers should go through the properties rather than the fields, because only the
    /// getters build missing objects.
    /// </summary>
    public class RBaseCardSourceDoc : RBaseCardOperationSourceDoc
    {        
        /// <summary>
        /// Stays null for document types without an extended document. The OperationDocumentID
        /// setter clears it so that the next read builds a document for the new identifier.
        /// </summary>
        private RCardSourceDoc objCardSourceDoc;
        /// <summary>
        /// Unlike objCardSourceDoc, this cache is not cleared when OperationDocumentID changes;
        /// only the property setter or External_SetStatusCardSourceDoc replaces it.
        /// </summary>
        private RCardBlockSourceDocExtension objStatusCardSourceDoc;
        /// <summary>
        /// Scratch copy of AdditionalAnalyticalSignFlag. Every flag getter and setter overwrites it
        /// before use, so its value between calls holds no meaning beyond the last read.
        /// </summary>
        private RCardSourceDocAdditionalAnalyticalSignFlags enumAdditionalAnalyticalSignFlag;
        /// <summary>
        /// Cleared by the FeeAgreeID setter, so the FeeAgree getter reloads the agreement after the
        /// identifier changes.
        /// </summary>
        private RBaseAgree objFeeAgree;

        /// <summary>
        /// Passes false to the base constructor and then sets the type identifier through
        /// Initialization.
        /// </summary>
        public RBaseCardSourceDoc()
            : base(false)
        {
            Initialization();
        }

        private void Initialization()
        {
            SetTypeID(837L);
        }

        /// <summary>
        /// The setter writes the identifier through to the base and drops the cached extended
        /// document. It then raises a change for ExtendedCardSourceDoc so that bound views read it
        /// again.
        /// </summary>
        [Dependency()]
        [MetadataChangeDependency()]
        public decimal OperationDocumentID
        {
            get
            {
                return base.OperationDocumentID;
            }

            set
            {
                base.OperationDocumentID = value;
                objCardSourceDoc = null;
                NotifyPropertyChanged<RCardSourceDoc>(() => this.ExtendedCardSourceDoc);
            }
        }

        /// <summary>
        /// The getter builds the extension only when the type allows one, none is cached and the
        /// identifier is positive. With type Prolong and identifier 15, the first read creates it
        /// and later reads return the same instance; with identifier 0 it returns null. The setter
        /// ignores null and the instance already held.
        /// </summary>
        public RCardSourceDoc ExtendedCardSourceDoc
        {
            get 
            {
                CheckLoad();
                if (HasExtendedCardSourceDoc && objCardSourceDoc == null && OperationDocumentID > 0)
                {
                    objCardSourceDoc = new RCardSourceDoc(this);
                }

                return objCardSourceDoc; 
            }

            set 
            {
                if (objCardSourceDoc != value && value != null)
                {
                    // The extended document must share the base document's identifier. A mismatch
                    // throws ArgumentException and leaves the cache unchanged.
                    if (OperationDocumentID == value.ID)
                    {
                        objCardSourceDoc = value;
                        NotifyPropertyChanged("ExtendedCardSourceDoc");
                    }
                    else
                    {
                        throw new ArgumentException("Идентификатор расширяющего исходного документа не равен идентификатору базового исходного документа");
                    }
                }
            }
        }

        /// <summary>
        /// The getter follows the same lazy rule as ExtendedCardSourceDoc, using
        /// HasStatusCardSourceDoc. The setter accepts any value, including null or an object with
        /// another identifier, without checks.
        /// </summary>
        public RCardBlockSourceDocExtension StatusCardSourceDoc
        {
            get
            {
                CheckLoad();
                if (HasStatusCardSourceDoc && objStatusCardSourceDoc == null && OperationDocumentID > 0)
                {
                    objStatusCardSourceDoc = new RCardBlockSourceDocExtension(this);
                }

                return objStatusCardSourceDoc;
            }

            set
            {
                objStatusCardSourceDoc = value;

                RaisePropertyChanged(() => this.StatusCardSourceDoc);
            }
        }

        /// <summary>
        /// A null flag field is treated as 0, so all three flag properties read false until some
        /// bit is set.
        /// </summary>
        public Boolean IsExpressPersonalization
        {
            get
            {
                CheckLoad();
                // The flag field is reread on every get. The setters below reread it as well
                // before changing their bit.
                enumAdditionalAnalyticalSignFlag = (RCardSourceDocAdditionalAnalyticalSignFlags)(AdditionalAnalyticalSignFlag.HasValue ? (uint)AdditionalAnalyticalSignFlag.Value : 0);
                return BitUtility.BitGet<RCardSourceDocAdditionalAnalyticalSignFlags>(enumAdditionalAnalyticalSignFlag, RCardSourceDocAdditionalAnalyticalSignFlags.ExpressPersonalization);
            }
            set
            {
                // Reading the stored field here, rather than trusting the scratch field, keeps
                // bits that other setters or direct writes to AdditionalAnalyticalSignFlag have
                // changed since the last get.
                enumAdditionalAnalyticalSignFlag = (RCardSourceDocAdditionalAnalyticalSignFlags)(AdditionalAnalyticalSignFlag.HasValue ? (uint)AdditionalAnalyticalSignFlag.Value : 0);
                if (value == true)
                {
                    // Only the express personalization bit changes. The other bits of the flag
                    // field are written back unchanged.
                    AdditionalAnalyticalSignFlag = (int)BitUtility.BitSet<RCardSourceDocAdditionalAnalyticalSignFlags>(enumAdditionalAnalyticalSignFlag, RCardSourceDocAdditionalAnalyticalSignFlags.ExpressPersonalization);
                }
                else
                {
                    // Clearing still writes the field: a null AdditionalAnalyticalSignFlag becomes
                    // 0 after setting this property to false.
                    AdditionalAnalyticalSignFlag = (int)BitUtility.BitClear<RCardSourceDocAdditionalAnalyticalSignFlags>(enumAdditionalAnalyticalSignFlag, RCardSourceDocAdditionalAnalyticalSignFlags.ExpressPersonalization);
                }

                NotifyPropertyChanged("IsExpressPersonalization");
            }
        }

        /// <summary>
        /// Same read, set and clear pattern as IsExpressPersonalization, applied to the
        /// DoNotChangePIN bit.
        /// </summary>
        public bool IsDoNotChangePIN
        {
            get
            {
                CheckLoad();
                enumAdditionalAnalyticalSignFlag = (RCardSourceDocAdditionalAnalyticalSignFlags)(AdditionalAnalyticalSignFlag.HasValue ? (uint)AdditionalAnalyticalSignFlag.Value : 0);
                return BitUtility.BitGet<RCardSourceDocAdditionalAnalyticalSignFlags>(enumAdditionalAnalyticalSignFlag, RCardSourceDocAdditionalAnalyticalSignFlags.DoNotChangePIN);
            }
            set
            {
                enumAdditionalAnalyticalSignFlag = (RCardSourceDocAdditionalAnalyticalSignFlags)(AdditionalAnalyticalSignFlag.HasValue ? (uint)AdditionalAnalyticalSignFlag.Value : 0);
                if (value)
                {
                    AdditionalAnalyticalSignFlag = (int)BitUtility.BitSet<RCardSourceDocAdditionalAnalyticalSignFlags>(enumAdditionalAnalyticalSignFlag, RCardSourceDocAdditionalAnalyticalSignFlags.DoNotChangePIN);
                }
                else
                {
                    AdditionalAnalyticalSignFlag = (int)BitUtility.BitClear<RCardSourceDocAdditionalAnalyticalSignFlags>(enumAdditionalAnalyticalSignFlag, RCardSourceDocAdditionalAnalyticalSignFlags.DoNotChangePIN);
                }

                NotifyPropertyChanged("IsDoNotChangePIN");
            }
        }

        /// <summary>
        /// Same pattern applied to the DoNotUseEnvelopePIN bit; the change is raised through the
        /// expression overload instead of a string name.
        /// </summary>
        public bool IsDoNotUseEnvelopePIN
        {
            get
            {
                CheckLoad();
                enumAdditionalAnalyticalSignFlag = (RCardSourceDocAdditionalAnalyticalSignFlags)(AdditionalAnalyticalSignFlag.HasValue ? (uint)AdditionalAnalyticalSignFlag.Value : 0);

                return BitUtility.BitGet<RCardSourceDocAdditionalAnalyticalSignFlags>(enumAdditionalAnalyticalSignFlag, RCardSourceDocAdditionalAnalyticalSignFlags.DoNotUseEnvelopePIN);
            }
            set
            {
                enumAdditionalAnalyticalSignFlag = (RCardSourceDocAdditionalAnalyticalSignFlags)(AdditionalAnalyticalSignFlag.HasValue ? (uint)AdditionalAnalyticalSignFlag.Value : 0);
                if (value)
                {
                    AdditionalAnalyticalSignFlag = (int)BitUtility.BitSet<RCardSourceDocAdditionalAnalyticalSignFlags>(enumAdditionalAnalyticalSignFlag, RCardSourceDocAdditionalAnalyticalSignFlags.DoNotUseEnvelopePIN);
                }
                else
                {
                    AdditionalAnalyticalSignFlag = (int)BitUtility.BitClear<RCardSourceDocAdditionalAnalyticalSignFlags>(enumAdditionalAnalyticalSignFlag, RCardSourceDocAdditionalAnalyticalSignFlags.DoNotUseEnvelopePIN);
                }

                NotifyPropertyChanged(() => this.IsDoNotUseEnvelopePIN);
            }
        }

        /// <summary>
        /// Private and declared with new, so outside code changes the agreement only through
        /// FeeAgree. The setter clears objFeeAgree so that the next FeeAgree read loads the
        /// matching agreement.
        /// </summary>
        [Dependency()]
        [MetadataChangeDependency()]
        private new decimal? FeeAgreeID
        {
            get
            {
                return base.FeeAgreeID;
            }

            set
            {
                base.FeeAgreeID = value;
                objFeeAgree = null;
                NotifyPropertyChanged(() => this.FeeAgree);
            }
        }

        /// <summary>
        /// The getter loads the agreement from the object factory only when FeeAgreeID is positive.
        /// A null result is not cached, so each read with no agreement queries again. In the
        /// setter, assigning FeeAgreeID clears objFeeAgree once more, so the next read fetches the
        /// agreement from the factory by its identifier.
        /// </summary>
        public RBaseAgree FeeAgree
        {
            get 
            {
                CheckLoad();
                if(objFeeAgree == null)
                {
                    if(FeeAgreeID > 0 && FeeAgreeID != null)
                    {
                        // The cast with as yields null when the factory returns an object that is
                        // not an RBaseAgree.
                        objFeeAgree = RBusinessObjectFactory.Current.GetObject(FeeAgreeID.Value, typeof(RBaseAgree)) as RBaseAgree;
                    }
                }
                
                return objFeeAgree; 
            }

            set 
            {
                if (objFeeAgree != value)
                {
                    objFeeAgree = value;

                    if (objFeeAgree != null)
                    {
                        FeeAgreeID = objFeeAgree.ID;
                    }
                    else
                    {
                        FeeAgreeID = null;
                    }

                    NotifyPropertyChanged(() => this.FeeAgree);
                    NotifyPropertyChanged(() => this.FeeAgreeID);
                }
            }
        }

        /// <summary>
        /// Casts the numeric CardObjectTypeID to CardTypes. A null identifier gives
        /// default(CardTypes), the enum's zero value.
        /// </summary>
        public CardTypes CreationCardType
        {
            get
            {
                CheckLoad();
                CardTypes creationCardType = default(CardTypes);

                if (CardObjectTypeID != null)
                {
                    creationCardType = (CardTypes)CardObjectTypeID.Value;
                }

                return creationCardType;
            }
        }

        #region Обработка событий изменения и сохранения карточного операционного документа

        /// <summary>
        /// Passes the New flag on to the extensions once the object is loaded. Reading the
        /// properties here can build an extension that did not exist yet.
        /// </summary>
        protected override void OnNewChanged()
        {
            base.OnNewChanged();
            if (IsLoad)
            {
                if (ExtendedCardSourceDoc != null)
                {
                    ExtendedCardSourceDoc.New = New;
                }

                if (StatusCardSourceDoc != null)
                {
                    StatusCardSourceDoc.New = New;
                }
            }
        }

        /// <summary>
        /// True when the status extension, the extended document or the base needs saving. Reading
        /// the getters can build the extensions as a side effect.
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                if(
                        (StatusCardSourceDoc != null ? StatusCardSourceDoc.NeedToSave : false) ||
                        (ExtendedCardSourceDoc != null ? ExtendedCardSourceDoc.NeedToSave : false) ||
                        base.NeedToSave
                   )
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Reissue, NewLink, Prolong, Change, SetNull and SetBlock are each saved by their own
        /// service and return early, which skips the base save and the extended document save
        /// further down. Every other type falls through to that generic path.
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            RSetCardSourceDocReissueParametersService objSetReissueParametersService;
            if (DocumentType == RCardSourceDocOperationTypes.Reissue)
            {
                objSetReissueParametersService = new RSetCardSourceDocReissueParametersService(this);
                objSetReissueParametersService.Execute(pConnection);
                return;
            }

            RSetCardSourceDocNewLinkParametersService objSetNewLinkParametersService;
            if (DocumentType == RCardSourceDocOperationTypes.NewLink)
            {
                // The two change flags are set before the service is built and run.
                // IsLimitActivityChanged is true only when the collection holds at least one limit
                // activity. The collection is then saved on the same connection after the service.
                IsMainCardParametersChanged = true;
                IsLimitActivityChanged = !ExtendedCardSourceDoc.LimitActivityCollection.IsEmpty;
                objSetNewLinkParametersService = new RSetCardSourceDocNewLinkParametersService(this);
                objSetNewLinkParametersService.Execute(pConnection);
                ExtendedCardSourceDoc.LimitActivityCollection.Save(pConnection);

                return;
            }

            RSetCardSourceDocProlongParametersService objSetProlongParametersService;
            if (DocumentType == RCardSourceDocOperationTypes.Prolong)
            {
                objSetProlongParametersService = new RSetCardSourceDocProlongParametersService(this);
                objSetProlongParametersService.Execute(pConnection);
                return;
            }

            RSetCardSourceDocEditParametersService objSetEditParametersService;
            if (DocumentType == RCardSourceDocOperationTypes.Change)
            {
                IsMainCardParametersChanged = true;
                // Change prepares the flags and saves the limit activities in the same order as
                // NewLink, but runs the edit service.
                IsLimitActivityChanged = !ExtendedCardSourceDoc.LimitActivityCollection.IsEmpty;
                objSetEditParametersService = new RSetCardSourceDocEditParametersService(this);
                objSetEditParametersService.Execute(pConnection);
                ExtendedCardSourceDoc.LimitActivityCollection.Save(pConnection);

                return;
            }

            RSetCardSourceDocNullParametersService objSetNullParametersService;
            if (DocumentType == RCardSourceDocOperationTypes.SetNull)
            {
                // The status code is looked up by its code string in the shared collection of all
                // codes. The purge date is taken from the card's expiry date and the reason is set
                // to ISSUER, and all three are filled before the service runs.
                StatusCardSourceDoc.CardStatusCode = RCardStatusCodeCollectionPull.AllStatusCodes.GetByStatusCode("10") as QUARATOR.Card.Model.Implementation.RCardStatusCode;
                StatusCardSourceDoc.PurgeDate = Card.ExpiryDate;
                StatusCardSourceDoc.InsertionReasonCode = QUARATOR.Card.Model.Implementation.RCardStatusCodeInsertionReasons.ISSUER;
                objSetNullParametersService = new RSetCardSourceDocNullParametersService(this);
                objSetNullParametersService.Execute(pConnection);
                return;
            }

            RSetCardSourceDocToPersonParametersService objSetToPersonParametersService;
            if (DocumentType == RCardSourceDocOperationTypes.ToPerson)
            {
                objSetToPersonParametersService = new RSetCardSourceDocToPersonParametersService(this);
                objSetToPersonParametersService.Execute(pConnection);
                return;
            }

            RSetCardSourceDocBlockParametersService objSetBlockCollectionParametersService;
            if (DocumentType == RCardSourceDocOperationTypes.SetBlock)
            {
                // For this exception indicator the purge date is cleared before saving. This
                // matches validation, which requires a purge date only when the indicator differs.
                if (StatusCardSourceDoc.CardStatusCode.ExceptionIndicator == "00")
                {
                    StatusCardSourceDoc.PurgeDate = null;
                }
                objSetBlockCollectionParametersService = new RSetCardSourceDocBlockParametersService(this);
                objSetBlockCollectionParametersService.Execute(pConnection);
                return;
            }

            // A base save exception that holds only warnings is caught so that the extended
            // document is still saved. Any exception holding a real error stops the save at once.
            RErrorCollection errors = new RErrorCollection();
            try
            {
                base.VirtSave(pConnection);
            }
            catch (RGeneralException ex)
            {
                if (ex.ErrorCollection.ContainsOnlyWarnings)
                {
                    errors.AddRange(ex.ErrorCollection);
                }
                else
                {
                    throw ex;
                }
            }

            // Only an extended document that has already been read or assigned is saved, because
            // the field is used here and not the lazily building property.
            if (objCardSourceDoc != null)
            {
                // For a new document the base save runs first, and the identifier it leaves in
                // OperationDocumentID is copied into the extended document before that document is
                // saved.
                if (New)
                {
                    objCardSourceDoc.ID = OperationDocumentID;
                }
                
                try
                {       
                    objCardSourceDoc.Save(pConnection);
                }
                catch (RGeneralException ex)
                {
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                    {
                        errors.AddRange(ex.ErrorCollection);
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }

            // Warnings gathered from both saves are raised together as one RGeneralException,
            // after both saves have finished.
            if (errors.Count > 0)
            {
                throw new RGeneralException(errors);
            }
        }
        #endregion

        #region Валидация карточного операционного документа

        /// <summary>
        /// Allows editing the validity period on Change only for cards whose ApplicationStateID is
        /// 0 or 4; VirtValidateBeforeSaving uses it to decide whether to check the period.
        /// </summary>
        public Boolean CanEditCardDatePeriodOnCardChange
        {
            get
            {
                return Card.State.ApplicationStateID == 0
                    || Card.State.ApplicationStateID == 4;
            }
        }
        
        /// <summary>
        /// Dates are compared by year and month only, each cut to the first day of its month. An
        /// agreement deactivation on day 15 and a card expiry on day 31 of the same month both
        /// become day 1 and pass. An expiry in the following month fails.
        /// </summary>
        private void ValidateCardDatePeriod(IErrorCollection ec)
        {
            DateTime dateTimeAgree;
            DateTime dateTimeCard;

            if (ExtendedCardSourceDoc.StartingDate == null)
            {
                ec.Add(SetError("Не указана дата начала действия", "StartingDate"));
            }

            if (ExtendedCardSourceDoc.DateOfExpiry == null)
            {
                ec.Add(SetError("Не указана дата окончания действия", "DateOfExpiry"));
            }
            else
            {
                // The agreement check runs only when CardAgree exists and has a deactivation date.
                // The error message shows the agreement date already cut to the first of its
                // month.
                if (CardAgree != null && CardAgree.AgreeDeActivateDate != null)
                {
                    dateTimeAgree = CardAgree.AgreeDeActivateDate.Value;
                    dateTimeCard = ExtendedCardSourceDoc.DateOfExpiry.Value;
                    dateTimeAgree = new DateTime(dateTimeAgree.Year, dateTimeAgree.Month, 1);
                    dateTimeCard = new DateTime(dateTimeCard.Year, dateTimeCard.Month, 1);
                    if (dateTimeCard > dateTimeAgree)
                    {
                        ec.Add(SetError("Cрок действия превышает срок действия договора " + dateTimeAgree.ToString("dd.MM.yyyy"), "DateOfExpiry"));
                    }
                }

                // A start and an expiry in the same month are accepted; a start month later than
                // the expiry month is reported against DateOfExpiry. When the expiry is missing,
                // neither comparison runs.
                if (ExtendedCardSourceDoc.StartingDate != null)
                {
                    dateTimeAgree = ExtendedCardSourceDoc.StartingDate.Value;
                    dateTimeAgree = new DateTime(dateTimeAgree.Year, dateTimeAgree.Month, 1);
                    dateTimeCard = ExtendedCardSourceDoc.DateOfExpiry.Value;
                    dateTimeCard = new DateTime(dateTimeCard.Year, dateTimeCard.Month, 1);
                    if (dateTimeCard < dateTimeAgree)
                    {
                        ec.Add(SetError("Дата начала больше даты окончания действия", "DateOfExpiry"));
                    }
                }
            }
        }


        /// <summary>
        /// Prepared card ranges skip every embossing name check. An empty name reports one error
        /// and returns, so the length and character checks run only on a non-empty name. This
        /// method reads CardBinRange without a null check.
        /// </summary>
        private void ValidateClientEmbossingName(IErrorCollection ec)
        {
            if (!ExtendedCardSourceDoc.CardBinRange.IsPreparedCardRange)
            {
                if (String.IsNullOrEmpty(ExtendedCardSourceDoc.EmbossingClientName))
                {
                    ec.Add(SetError("Не задано эмбоссируемое имя клиента", "EmbossingClientName"));
                    return;
                }

                if (ExtendedCardSourceDoc.EmbossingClientName.Length > ExtendedCardSourceDoc.CardBinRange.LenEmboss)
                {
                    // RCardRange.EmbossingClientNameLengthErrorLevel decides whether an overlong
                    // name blocks saving as an error or only adds a warning; the message is the
                    // same in both cases.
                    if (RCardRange.EmbossingClientNameLengthErrorLevel == RFunctionalityErrorLevels.Error)
                    {
                        ec.Add(SetError(ExtendedCardSourceDoc.CardBinRange.EmbossingClientNameLengthErrorMessage(RCardBase.MakeMask(ExtendedCardSourceDoc.ReissueCardNumberMasked)), "EmbossingClientName"));
                    }
                    else
                    {
                        ec.Add(new RWarning("TEXT", ExtendedCardSourceDoc.CardBinRange.EmbossingClientNameLengthErrorMessage(RCardBase.MakeMask(ExtendedCardSourceDoc.ReissueCardNumberMasked))));
                    }

                }
                if (!ExtendedCardSourceDoc.CardBinRange.IsValidEmbossingNameForLanguageBans(ExtendedCardSourceDoc.EmbossingClientName))
                {
                    ec.Add(SetError("Неверное использование символов в эмбоссируемом имени", "EmbossingClientName"));
                }

            }
        }

        /// <summary>
        /// Set only by ValidateEx and never reset, so a list given once also applies to later
        /// validations of the same object.
        /// </summary>
        private RCardDisingCollection availableCardDesigns;
        /// <summary>
        /// Расширенный метод валидации со списком доступных для использования при переиздании дизайн-макетов
        /// </summary>
        public IErrorCollection ValidateEx(RCardDisingCollection availableCardDesigns)
        {
            // Stores the list of allowed designs for ValidateDesign and then runs the normal
            // Validate.
            this.availableCardDesigns = availableCardDesigns;
            return Validate();
        }

        /// <summary>
        /// Ranges that are not prepared must have a design. For a prepared or missing range, the
        /// chosen design is checked against availableCardDesigns, and only when both the list and a
        /// design exist. NoPersDesignUnavailableErrorLevel decides between error and warning.
        /// </summary>
        private void ValidateDesign(IErrorCollection ec)
        {
            if (ExtendedCardSourceDoc.CardBinRange != null && !ExtendedCardSourceDoc.CardBinRange.IsPreparedCardRange)
            {
                if (ExtendedCardSourceDoc.CardDesign == null)
                {
                    ec.Add(SetError("Не задан дизайн карты", "CardDesign"));
                }
            }
            else
            {
                if (availableCardDesigns != null && ExtendedCardSourceDoc.CardDesign != null)
                {
                    if (availableCardDesigns.getDisgn(ExtendedCardSourceDoc.CardDesign.ID) == null)
                    {
                        if (RCardRange.NoPersDesignUnavailableErrorLevel == RFunctionalityErrorLevels.Error)
                        {
                            ec.Add(SetError(RCardRange.NoPersDesignUnavailableErrorMessage(), "CardDesign"));
                        }
                        else
                        {
                            ec.Add(new RWarning("TEXT", RCardRange.NoPersDesignUnavailableErrorMessage()));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts from the base errors, clears ValidationErrors and then adds checks for the
        /// current DocumentType. Each type is tested in its own if block, but the types are
        /// distinct, so at most one block adds errors.
        /// </summary>
        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            IErrorCollection errors = base.VirtValidateBeforeSaving(provider);

            ValidationErrors.Clear();

            // новый, перевыпуск и реиссю мастер-карты
            if (DocumentType == RCardSourceDocOperationTypes.Reissue || DocumentType == RCardSourceDocOperationTypes.NewLink)
            {
                #region Номер карты
                if (String.IsNullOrEmpty(CardNumber))
                {
                    errors.Add(SetError("Не задан номер карты", "CardNumber"));
                }
                #endregion

                #region Период действия карты
                ValidateCardDatePeriod(errors);
                #endregion

                #region Владелец карты
                // The owner must be present and have a positive identifier; a client object with
                // identifier 0 counts as missing.
                if (ExtendedCardSourceDoc.Client == null || !(ExtendedCardSourceDoc.Client.ID > 0))
                {
                    errors.Add(SetError("Не определен владелец карты", "Client"));
                }
                #endregion

                #region Диапазон номеров карт
                // The embossing name is checked only when a range exists, because
                // ValidateClientEmbossingName reads the range without a null check.
                if (ExtendedCardSourceDoc.CardBinRange == null)
                {
                    errors.Add(SetError("Не задан диапазон номеров карт", "CardBinRange"));
                }
                else
                {
                    ValidateClientEmbossingName(errors);
                }
                #endregion

                #region Дизайн карты
                // Virtual cards skip the design check entirely.
                if (CreationCardType != CardTypes.VirtualCard)
                {
                    ValidateDesign(errors);
                }
                #endregion

                if (DocumentType == RCardSourceDocOperationTypes.NewLink)
                {
                    if (ExtendedCardSourceDoc.IdentDocType == null)
                    {
                        errors.Add(SetError("Не задан тип документа, удостоверяющего личность", "IdentDocType"));
                    }

                    // Collects the errors already recorded on each limit activity; they are not
                    // validated again here.
                    foreach (RSourceDocLimitActivity limitActivity in ExtendedCardSourceDoc.LimitActivityCollection)
                    {
                        errors.AddRange(limitActivity.ValidationErrors.AllErrors);
                    }
                }
            }


            // On Prolong the embossing name is checked only when the card has an agreement, while
            // the validity period is always checked.
            if (DocumentType == RCardSourceDocOperationTypes.Prolong)
            {
                if (Card.Agree != null)
                {
                    ValidateClientEmbossingName(errors);
                }

                ValidateCardDatePeriod(errors);
            }

            // On Change the design is required whatever the range type, unlike ValidateDesign. The
            // period is checked only when CanEditCardDatePeriodOnCardChange allows it.
            if (DocumentType == RCardSourceDocOperationTypes.Change)
            {
                if (Card.Agree != null)
                {
                    ValidateClientEmbossingName(errors);
                }

                foreach (RSourceDocLimitActivity limitActivity in ExtendedCardSourceDoc.LimitActivityCollection)
                {
                    errors.AddRange(limitActivity.ValidationErrors.AllErrors);
                }

                if (ExtendedCardSourceDoc.CardDesign == null)
                {
                    errors.Add(SetError("Не задан дизайн карты", "CardDesign"));
                }

                if (CanEditCardDatePeriodOnCardChange)
                {
                    ValidateCardDatePeriod(errors); 
                }

            }

            if (DocumentType == RCardSourceDocOperationTypes.SetNull)
            {
                // SetNull needs only an annulment date; the status code, purge date and reason are
                // filled in by VirtSave.
                if (StatusCardSourceDoc.AnnulmentDate == null)
                {
                    errors.Add(SetError("Не задана дата окончания срока аннулирования", "AnnulmentDate"));
                }
            }

            // Applies only when deleting a non-supplement card whose PAN_Active is 1. Other cards
            // on the same agreement are matched by a PAN different from this document's
            // CardNumber.
            if (DocumentType == RCardSourceDocOperationTypes.Delete && !Card.IsSupplement && Card.PAN_Active == 1)
            {
                var otherSoappCards = CardAgree.Cards;

                // Any other card with ApplicationStateID 4 or 14 blocks the deletion.
                if (otherSoappCards.Where(c => c.PAN != this.CardNumber && (c.State.ApplicationStateID == 4 || c.State.ApplicationStateID == 14)).FirstOrDefault() != null)
                {
                    errors.Add(SetError("Существуют переизданные неперсонализированные карты", "CardNumber"));
                }

                // Another supplement card (SupplmntCardFlag 1) not in ApplicationStateID 6 blocks
                // the deletion, unless the card's date range has FlagDeleteCard set to 1.
                if (otherSoappCards.Where(c => c.PAN != CardNumber && c.State.ApplicationStateID != 6 &&
                                              c.SupplmntCardFlag == 1).FirstOrDefault() != null &&
                                              Card.CardDateRange.FlagDeleteCard != 1)
                {
                    errors.Add(SetError("Существуют не удаленные линкованные карты", "CardNumber"));
                }
            }

            if (DocumentType == RCardSourceDocOperationTypes.SetBlock)
            {
                // A purge date is needed only when the status code's exception indicator differs
                // from the value that VirtSave handles by clearing the purge date.
                if (StatusCardSourceDoc.CardStatusCode == null)
                {
                    errors.Add(SetError("Не задан статус блокировки", "CardStatusCode"));
                }
                else if (StatusCardSourceDoc.CardStatusCode.ExceptionIndicator != "00")
                {
                    if (StatusCardSourceDoc.PurgeDate == null)
                    {
                        errors.Add(SetError("Не указана дата окончания действия статуса", "PurgeDate"));
                    }
                    else
                    {
                        DateTime sysDate = REnvironment.Current.SystemPreferences.DBSysdate;
                        // The limit is one day before the database system time. With a system time
                        // of 14:00 on day D, the limit is 14:00 on day D-1, so midnight of D-1 is
                        // rejected and midnight of D is accepted.
                        if (StatusCardSourceDoc.PurgeDate < sysDate.AddDays(-1))
                        {
                            errors.Add(SetError("Дата окончания действия статуса меньше текущей даты", "PurgeDate"));
                        }
                    }
                }

                // Checked whether or not a status code is set, so a document can report both
                // errors together.
                if (StatusCardSourceDoc.InsertionReason == null)
                {
                    errors.Add(SetError("Не указано по чьему требованию установлена блокировка", "InsertionReason"));
                }
            }

            return errors;
        } 

        #endregion

        /// <summary>
        /// Ignored when the document type has no extended document. Unlike the public setter, there
        /// is no identifier check; the owner back-link is set before listeners are notified.
        /// </summary>
        internal void External_SetExtendedCardSourceDoc(RCardSourceDoc extendedCardSourceDoc)
        {
            if (HasExtendedCardSourceDoc)
            {
                objCardSourceDoc = extendedCardSourceDoc;
                objCardSourceDoc.OwnerDocument = this;

                RaisePropertyChanged(() => this.ExtendedCardSourceDoc);
            }
        }

        /// <summary>
        /// Same as External_SetExtendedCardSourceDoc for the status extension, ignored for types
        /// other than SetBlock and SetNull.
        /// </summary>
        internal void External_SetStatusCardSourceDoc(RCardBlockSourceDocExtension statusCardSourceDoc)
        {
            if (HasStatusCardSourceDoc)
            {
                objStatusCardSourceDoc = statusCardSourceDoc;
                objStatusCardSourceDoc.OwnerDocument = this;

                RaisePropertyChanged(() => this.StatusCardSourceDoc);
            }
        }

        /// <summary>
        /// Runs the service through its parameterless Execute, outside the save provider that
        /// VirtSave uses.
        /// </summary>
        public void SaveCardRangeIDAutonomous()
        {
            var setCardSourceDocChangeN23AutonomousService = new RSetCardSourceDocChangeN23AutonomousService(this);
            setCardSourceDocChangeN23AutonomousService.Execute();
        }

        /// <summary>
        /// Like SaveCardRangeIDAutonomous, runs its service on its own, without a save provider.
        /// </summary>
        public void SaveP002Autonomous()
        {
            var setCardSourceDocChangeN22P002AutonomousService = new RSetCardSourceDocChangeN22P002AutonomousService(this);
            setCardSourceDocChangeN22P002AutonomousService.Execute();
        }

        /// <summary>
        /// Lists the same five types as HasDocumentTypeExtendedCardSourceDoc, so it is true exactly
        /// when an extended document may exist.
        /// </summary>
        public bool HasOnlineParameters
        {
            get
            {
                CheckLoad();
                return  DocumentType == RCardSourceDocOperationTypes.Reissue ||
                        DocumentType == RCardSourceDocOperationTypes.NewLink ||
                        DocumentType == RCardSourceDocOperationTypes.Change ||
                        DocumentType == RCardSourceDocOperationTypes.Prolong ||
                        DocumentType == RCardSourceDocOperationTypes.NewMain;
            }
        }

        /// <summary>
        /// Static, so callers can decide for a type before any document instance is loaded.
        /// </summary>
        public static bool HasDocumentTypeExtendedCardSourceDoc(RCardSourceDocOperationTypes documentType)
        {
            return  documentType == RCardSourceDocOperationTypes.Reissue ||
                    documentType == RCardSourceDocOperationTypes.NewLink ||
                    documentType == RCardSourceDocOperationTypes.Change ||
                    documentType == RCardSourceDocOperationTypes.Prolong ||
                    documentType == RCardSourceDocOperationTypes.NewMain;
        }

        public bool HasExtendedCardSourceDoc
        {
            get
            {
                CheckLoad();
                return HasDocumentTypeExtendedCardSourceDoc(DocumentType);
            }
        }

        /// <summary>
        /// VirtSave and VirtValidateBeforeSaving read StatusCardSourceDoc for these two types only.
        /// </summary>
        public static bool HasDocumentTypeStatusCardSourceDoc(RCardSourceDocOperationTypes documentType)
        {
            return  documentType == RCardSourceDocOperationTypes.SetBlock ||
                    documentType == RCardSourceDocOperationTypes.SetNull;
        }

        public bool HasStatusCardSourceDoc
        {
            get
            {
                CheckLoad();
                return HasDocumentTypeStatusCardSourceDoc(DocumentType);
            }
        }

        /// <summary>
        /// Matches the two types for which VirtSave sets IsLimitActivityChanged and saves
        /// LimitActivityCollection.
        /// </summary>
        public static bool HasDocumentTypeLimitActivityCardSourceDoc(RCardSourceDocOperationTypes documentType)
        {
            return  documentType == RCardSourceDocOperationTypes.NewLink ||
                    documentType == RCardSourceDocOperationTypes.Change;
        }

        public bool HasLimitActivityCardSourceDoc
        {
            get
            {
                CheckLoad();
                return HasDocumentTypeLimitActivityCardSourceDoc(DocumentType);
            }
        }

        /// <summary>
        /// Returns the reissued card's agreement when the extended document names a reissue card
        /// number, and otherwise the current card's agreement. Validity period checks and deletion
        /// checks use it.
        /// </summary>
        public IBaseAgree CardAgree
        {
            get
            {
                CheckLoad();
                IBaseAgree card = null;

                if (ExtendedCardSourceDoc != null && !String.IsNullOrEmpty(ExtendedCardSourceDoc.ReissueCardNumber))
                {
                    card = ExtendedCardSourceDoc.ReissueCard.Agree;
                }
                else
                {
                    card = Card.Agree;
                }

                return card;
            }
        }


    }
}

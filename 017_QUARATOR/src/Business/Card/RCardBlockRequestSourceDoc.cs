/*
 * Represents a request to set or cancel a card block as an operation document, with the block
 * details kept in a separate extension object. The two-argument constructor creates a new
 * extension bound to this document and stamps its block type. A loaded document either creates its
 * extension lazily from OperationDocumentID or receives one from the collection loader through
 * External_SetStatusCardSourceDoc. Block properties on the document delegate to the extension,
 * while cancellation data is kept in inherited fields (ROID, FeeAgreeID, OutgoingFileID,
 * IncomingFileID) under new names. Setting and cancelling run through separate services, and
 * VirtValidateBeforeSaving checks the combination of New, CreationFlag and the block fields.
 */
using System;

using QUARATOR.Business.Card.Services;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Card;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Money;
using QUARATOR.Card.Model.Implementation;

namespace QUARATOR.Business.Card
{

    /// <summary>
    /// Объект документа "Заявление на установку/снятие блокировки карты"
    /// </summary>
    public class RCardBlockRequestSourceDoc : RBaseCardOperationSourceDoc
    {
        #region Поля

        /// <summary>
        /// Extension holding the block fields. When it is null, the delegating properties read as
        /// null and ignore writes.
        /// </summary>
        private RCardBlockRequestSourceDocExtension objStatusCardSourceDoc;
        private IUser cancelRequestUser;
        /// <summary>
        /// Selects which validation rules apply: on a new document it requires the block fields,
        /// and on an existing one it is rejected.
        /// </summary>
        private bool creationFlag = false;
        private RStandardCollectionItem cancellationReason;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Used for documents that are loaded; the extension is created later, on first access.
        /// </summary>
        public RCardBlockRequestSourceDoc() : base(false) { Initialization(); }

        public RCardBlockRequestSourceDoc(RCardBlockType blockType, RCardBase card)
            : base(true)
        {
            Initialization();
            // The extension is marked new so it is treated as an unsaved record carrying this
            // document's ID.
            objStatusCardSourceDoc = new RCardBlockRequestSourceDocExtension(this);
            objStatusCardSourceDoc.New = true;
            objStatusCardSourceDoc.BlockType = blockType;
            Card = card;
        }

        /// <summary>
        /// Sets the operation document class to a fixed type ID; both constructors call this first.
        /// </summary>
        private void Initialization()
        {
            //Указываем класс операционного документа
            SetTypeID(931L);
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Пользователь, по требованию которого сбрасывается блокировка
        /// </summary>
        public IUser CancelRequestUser
        {
            get
            {
                CheckLoad();
                // The requesting user is stored as an ID in the inherited ROID field and resolved
                // through the business object factory on first read. A result that is not an IUser
                // stays null.
                if (cancelRequestUser == null)
                    if (ROID != null)
                        cancelRequestUser = RBusinessObjectFactory.Current.GetObject(ROID.Value, typeof(IUser)) as IUser;
                return cancelRequestUser;
            }
            set
            {
                cancelRequestUser = value;
                ROID = cancelRequestUser == null ? null : (decimal?)cancelRequestUser.ID;
                RaisePropertyChanged(() => CancelRequestUser);
            }
        }

        /// <summary>
        /// Расширение, содержащее данные блокировки
        /// </summary>
        public RCardBlockRequestSourceDocExtension StatusCardSourceDoc
        {
            get
            {
                CheckLoad();
                // A missing extension is created on demand only for a document with a positive
                // OperationDocumentID, so it takes that ID and can load its own data. A new
                // unsaved document without one gets null.
                if (objStatusCardSourceDoc == null && OperationDocumentID > 0)
                    objStatusCardSourceDoc = new RCardBlockRequestSourceDocExtension(this);
                return objStatusCardSourceDoc;
            }
            set
            {
                objStatusCardSourceDoc = value;
                RaisePropertyChanged(() => StatusCardSourceDoc);
            }
        }

        /// <summary>
        /// Дата окончания действия статуса
        /// </summary>
        public DateTime? PurgeDate
        {
            get
            {
                CheckLoad();
                // Returns null when there is no extension, and the setter below ignores writes in
                // that case; the same pattern holds for CardStatusCode and InsertionReason.
                if (StatusCardSourceDoc == null)
                    return null;
                return StatusCardSourceDoc.PurgeDate;
            }
            set
            {
                if (StatusCardSourceDoc != null)
                {
                    StatusCardSourceDoc.PurgeDate = value;
                    RaisePropertyChanged(() => PurgeDate);
                    // Changed is raised as well, so bindings on the document's change state
                    // refresh after a write that only touched the extension.
                    RaisePropertyChanged(() => Changed);
                }
            }
        }
        /// <summary>
        /// Статус карты
        /// </summary>
        public ICardStatusCode CardStatusCode
        {
            get
            {
                CheckLoad();
                if (StatusCardSourceDoc == null)
                    return null;
                return StatusCardSourceDoc.CardStatusCode;
            }
            set
            {
                if (StatusCardSourceDoc != null)
                {
                    StatusCardSourceDoc.CardStatusCode = value;
                    RaisePropertyChanged(() => CardStatusCode);
                    RaisePropertyChanged(() => Changed);
                }
            }
        }

        /// <summary>
        /// Причина установки блокировки
        /// </summary>
        public RStandardCollectionItem InsertionReason
        {
            get
            {
                CheckLoad();
                if (StatusCardSourceDoc == null)
                    return null;
                return StatusCardSourceDoc.InsertionReason;
            }
            set
            {
                if (StatusCardSourceDoc != null)
                {
                    StatusCardSourceDoc.InsertionReason = value;
                    RaisePropertyChanged(() => InsertionReason);
                    RaisePropertyChanged(() => Changed);
                }
            }
        }

        /// <summary>
        /// Признак того, что в текущем запросом выполняется установка/переустановка блокировки
        /// </summary>
        public bool CreationFlag
        {
            get { return creationFlag; }
            set
            {
                creationFlag = value;
                RaisePropertyChanged(() => CreationFlag);
            }
        }
        /// <summary>
        /// Причина снятия блокировки
        /// </summary>
        public RStandardCollectionItem CancellationReason
        {
            get
            {
                if (cancellationReason == null)
                {
                    // The cancellation reason is stored as an ID in the inherited FeeAgreeID
                    // field. It is looked up in the same insertion reasons collection as the block
                    // reason, and only for positive IDs.
                    if (FeeAgreeID > 0 && FeeAgreeID != null)
                        cancellationReason = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.CardBlockInsertionReasons).FindByID((int)FeeAgreeID.Value);
                }
                return cancellationReason;
            }
            set
            {
                cancellationReason = value;
                FeeAgreeID = cancellationReason == null ? null : (decimal?)cancellationReason.ID;
                NotifyPropertyChanged(() => CancellationReason);
                RaisePropertyChanged(() => Changed);
            }
        }
        /// <summary>
        /// Причина снятия блокировки (код)
        /// </summary>
        public RCardStatusCodeInsertionReasons CancellationReasonCode
        {
            // Returns Unknown when no cancellation reason is set; IDs outside the enum map to
            // Unknown.
            get
            {
                CheckLoad();
                RCardStatusCodeInsertionReasons code = RCardStatusCodeInsertionReasons.Unknown;
                if (CancellationReason != null && Enum.IsDefined(typeof(RCardStatusCodeInsertionReasons), CancellationReason.ID))
                    code = (RCardStatusCodeInsertionReasons)CancellationReason.ID;
                return code;
            }
            set
            {
                RCardStatusCodeInsertionReasons code = value;
                // As with the insertion reason code, Unknown is ignored and leaves any existing
                // cancellation reason in place.
                if (code != RCardStatusCodeInsertionReasons.Unknown)
                {
                    CancellationReason = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.CardBlockInsertionReasons).FindByID((int)code);
                    RaisePropertyChanged(() => CancellationReasonCode);
                    RaisePropertyChanged(() => Changed);
                }
            }
        }
        /// <summary>
        /// ID операции, отменившей блокировку
        /// </summary>
        public decimal? CancellationOperationID
        {
            get
            {
                CheckLoad();
                // The inherited OutgoingFileID field holds the cancelling operation's ID.
                return OutgoingFileID;
            }
            set
            {
                OutgoingFileID = value;
                RaisePropertyChanged(() => CancellationOperationID);
                RaisePropertyChanged(() => Changed);
            }
        }
        /// <summary>
        /// ID операции, по которой создалась блокировка
        /// </summary>
        public decimal? CreationOperationID
        {
            get
            {
                CheckLoad();
                // The inherited IncomingFileID field holds the creating operation's ID.
                return IncomingFileID;
            }
            set
            {
                IncomingFileID = value;
                RaisePropertyChanged(() => CreationOperationID);
                RaisePropertyChanged(() => Changed);
            }
        }

        #endregion

        #region Методы

        public void SetBlockRequest(IRSaveProvider pConnection
                                   , IScriptState scriptState)
        {
            // The service receives this document and the script state. After it runs, its result
            // becomes the document's ID.
            RSetCardBlockRequestService service = new RSetCardBlockRequestService(this, scriptState);
            service.Execute(pConnection);
            SetID(service.Result.Value);
        }

        public void CancelBlockRequest(IRSaveProvider pConnection
                                  , IScriptState scriptState
                                  , IOperationDocument operationDocument)
        {
            // Unlike SetBlockRequest, this leaves the document's ID unchanged; the given operation
            // document is passed on to the service.
            RCancelCardBlockRequestService service = new RCancelCardBlockRequestService(this, scriptState, operationDocument);
            service.Execute(pConnection);
        }

        #endregion

        #region IValidation

        protected override IErrorCollection VirtValidateBeforeSaving(QUARATOR.Common.IRSaveProvider provider)
        {
            IErrorCollection errors = base.VirtValidateBeforeSaving(provider);
            // ValidationErrors is cleared after base validation has run, while the base errors
            // stay in the returned collection.
            ValidationErrors.Clear();
            // A card number is required unless a cancellation reason is set.
            if (String.IsNullOrEmpty(CardNumber) && CancellationReason == null)
                errors.Add(SetError("Не указан номер карты", "CardNumber"));
            // An existing document cannot be re-blocked while CreationFlag is set. Naming a
            // requesting user there also demands a cancellation reason.
            if (!New)
            {
                if (CreationFlag)
                    errors.Add(SetError("Переблокировка без сброса текущей блокировки невозможна", "CardStatusCode"));
                if (CancelRequestUser != null && CancellationReason == null)
                    errors.Add(SetError("Не указано по чьему требованию сбрасывается блокировка", "CancellationReason"));
            }
            if (New && CreationFlag)
            {
                // This branch relies on an extension being present, as the block type constructor
                // provides.
                if (StatusCardSourceDoc.CardStatusCode == null)
                    errors.Add(SetError("Не задан статус блокировки", "CardStatusCode"));

                if (!StatusCardSourceDoc.PurgeDate.HasValue)
                    errors.Add(SetError("Не указана дата окончания действия статуса", "PurgeDate"));
                else
                {
                    DateTime cur = REnvironment.Current.SystemPreferences.DBSysdate;
                    // The purge date may lie up to one day before the database date. Example: with
                    // DBSysdate on day 10 at 15:00, a purge date on day 9 at 16:00 passes and one
                    // on day 9 at 14:00 fails.
                    if (StatusCardSourceDoc.PurgeDate < cur.AddDays(-1))
                        errors.Add(SetError("Дата окончания действия статуса меньше текущей даты", "PurgeDate"));
                    if (StatusCardSourceDoc.BlockType.MinBlockPeriod != null)
                    {
                        // The date is cut to midnight before the block type's minimum period is
                        // applied, so the earliest allowed purge date does not depend on the time
                        // of day. A null end date skips the check.
                        cur = new DateTime(cur.Year, cur.Month, cur.Day);
                        DateTime? maxDate = StatusCardSourceDoc.BlockType.MinBlockPeriod.GetFinishPeriodDate(cur);
                        if (maxDate.HasValue)
                            if (StatusCardSourceDoc.PurgeDate < maxDate)
                                errors.Add(SetError("Дата окончания действия статуса меньше разрешенной для вида блокировки (" + maxDate.Value.ToString("dd.MM.yyyy") + ")", "PurgeDate"));
                    }
                }
                // The insertion reason records who requested the block and is required for every
                // new block.
                if (StatusCardSourceDoc.InsertionReason == null)
                    errors.Add(SetError("Не указано по чьему требованию установлена блокировка", "InsertionReason"));
            }
            return errors;
        }

        #endregion

        #region Вспомогательные свойства и методы

        /// <summary>
        /// Lets the collection loader attach a preloaded extension, or null when none matched. A
        /// null value is replaced on first read by the lazy creation in StatusCardSourceDoc when
        /// the document has a positive OperationDocumentID.
        /// </summary>
        internal void External_SetStatusCardSourceDoc(RCardBlockRequestSourceDocExtension cardSourceDocExtention)
        {
            objStatusCardSourceDoc = cardSourceDocExtention;
            RaisePropertyChanged(() => StatusCardSourceDoc);
        }

        #endregion
    }
}

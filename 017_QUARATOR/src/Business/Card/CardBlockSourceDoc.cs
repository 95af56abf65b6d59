/*
 * Holds the block-specific data of a card block operation document in a separate persisted object
 * whose ID equals the owning document's OperationDocumentID. Stored values sit in private fields
 * that getters read after calling CheckLoad. Richer views (status code, insertion reason, block
 * type) are resolved lazily from shared lookup collections and cached. Their setters write back
 * the underlying code or ID field, so the object and its key stay in step. The abstract base
 * carries the common fields, and the request subclass adds a block type object over the protected
 * BlockTypeID.
 */
using System;
using System.Linq;
using QUARATOR.Card;
using QUARATOR.Card.Model.Implementation;
using QUARATOR.Collection;
using QUARATOR.Common;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Loading calls the named procedure with p_nSEID bound from ID as an input. On save the same
    /// parameter is mapped both ways, so a value written back lands in ID.
    /// </summary>
    [RLoadProcedure("RCARD_NET.CardBlockSourceDoc_GetCRS", AutoAddErrorParam = false)]
    [RSavedProcedure("DUMMY", CallLoad = false)]
    [RDeleteProcedure("DUMMY")]
    [RSavedClassProperty("p_nSEID", "p_nSEID", "ID", LoadOraType = DbParameterType.Number, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.InputOutput)]
    public abstract class RBaseCardBlockSourceDocExtension : RObject
    {
        #region Fields
        private RBaseCardOperationSourceDoc ownerDocument;
        private string eXIN;
        /// <summary>
        /// Cached lookup result for EXIN, cleared only by the CardStatusCode setter, so a later
        /// change to EXIN alone does not refresh it.
        /// </summary>
        private ICardStatusCode cardStatusCode;
        private DateTime? purgeDate;
        private decimal? insertionReasonID;
        private DateTime? annulmentDate;
        private DateTime? effectiveTime;
        private decimal? blockTypeID;
        /// <summary>
        /// Cached item resolved from InsertionReasonID; the setter keeps both in step.
        /// </summary>
        private RStandardCollectionItem insertionReason;
        #endregion

        public RBaseCardBlockSourceDocExtension() : base() { }
        public RBaseCardBlockSourceDocExtension(RBaseCardOperationSourceDoc ownerDocument)
            : this()
        {
            // The ID must equal the owner's OperationDocumentID. It is the key passed to the load
            // procedure and the key the collection loader uses to pair extensions with documents.
            SetID(ownerDocument.OperationDocumentID);
            OwnerDocument = ownerDocument;
        }

        internal RBaseCardOperationSourceDoc OwnerDocument
        {
            get
            {
                CheckLoad();
                return ownerDocument;
            }
            set
            {
                ownerDocument = value;
                RaisePropertyChanged(() => OwnerDocument);
            }
        }

        /// <summary>
        /// Признак исключения, <see cref="ICardStatusCode.ExceptionIndicator"/>
        /// </summary>
        [RSavedProperty("n25exin",
        "p_sEXIN")]
        private string EXIN
        {
            get
            {
                CheckLoad();
                // A null value is turned into an empty string and stored, so readers such as
                // CardStatusCode never see null.
                if (String.IsNullOrEmpty(eXIN))
                    eXIN = String.Empty;
                return eXIN;
            }
            set
            {
                eXIN = value;
                RaisePropertyChanged(() => EXIN);
            }
        }
        public ICardStatusCode CardStatusCode
        {
            get
            {
                CheckLoad();
                if (cardStatusCode == null && !String.IsNullOrEmpty(EXIN))
                {
                    // The lookup runs only for a non-empty code. A match that is not an
                    // RCardStatusCode leaves the cache null, so the lookup repeats on the next
                    // read.
                    cardStatusCode = RCardStatusCodeCollectionPull.AllStatusCodes.GetByStatusCode(EXIN) as RCardStatusCode;
                }
                return cardStatusCode;
            }
            set
            {
                cardStatusCode = value;
                // Writing the exception indicator keeps the persisted code in line with the
                // object. Assigning null stores an empty code, which the getter then treats as no
                // status.
                EXIN = cardStatusCode == null ? String.Empty : cardStatusCode.ExceptionIndicator;
                RaisePropertyChanged(() => CardStatusCode);
            }
        }

        /// <summary>
        /// Дата окончания действия статуса
        /// </summary>
        [RSavedProperty("n25purd",
        "p_dtPURD")]
        public DateTime? PurgeDate
        {
            get
            {
                CheckLoad();
                return purgeDate;
            }
            set
            {
                purgeDate = value;
                RaisePropertyChanged(() => PurgeDate);
            }
        }

        /// <summary>
        /// Код причины изменения статуса
        /// </summary>
        [RSavedProperty("n25isrs",
        "p_nISRS")]
        protected decimal? InsertionReasonID
        {
            get
            {
                CheckLoad();
                return insertionReasonID;
            }
            set
            {
                insertionReasonID = value;
                RaisePropertyChanged(() => InsertionReasonID);
            }
        }

        /// <summary>
        /// Дата аннулирования
        /// </summary>
        [RSavedProperty("n25annd",
        "p_dtANND")]
        public DateTime? AnnulmentDate
        {
            get
            {
                CheckLoad();
                return annulmentDate;
            }
            set
            {
                annulmentDate = value;
                RaisePropertyChanged(() => AnnulmentDate);
            }
        }

        /// <summary>
        /// Дата вступления
        /// </summary>
        [RSavedProperty("n25efdt",
        "p_dtEFDT")]
        public DateTime? EffectiveTime
        {
            get
            {
                CheckLoad();
                return effectiveTime;
            }
            set
            {
                effectiveTime = value;
                RaisePropertyChanged(() => EffectiveTime);
            }
        }

        /// <summary>
        /// ID вида блокировки
        /// </summary>
        [RSavedProperty("n25type",
        "p_nTYPE")]
        protected decimal? BlockTypeID
        {
            get
            {
                CheckLoad();
                return blockTypeID;
            }
            set
            {
                blockTypeID = value;
                RaisePropertyChanged(() => BlockTypeID);
            }
        }

        /// <summary>
        /// Причина установки/снятия блокировки
        /// </summary>
        public RStandardCollectionItem InsertionReason
        {
            get
            {
                if (insertionReason == null)
                {
                    // Only positive IDs are looked up in the block insertion reasons collection. A
                    // null or non-positive ID leaves the reason null and is rechecked on every
                    // read.
                    if (InsertionReasonID > 0 && InsertionReasonID != null)
                        insertionReason = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.CardBlockInsertionReasons).FindByID((int)InsertionReasonID.Value);
                }
                return insertionReason;
            }
            set
            {
                insertionReason = value;
                // Updating the ID through its property raises its change event, so the new reason
                // is what the ID field carries; null clears the ID.
                InsertionReasonID = insertionReason == null ? null : (decimal?)insertionReason.ID;
                NotifyPropertyChanged(() => InsertionReason);
            }
        }
        /// <summary>
        /// Причина установки/снятия блокировки (код)
        /// </summary>
        public RCardStatusCodeInsertionReasons InsertionReasonCode
        {
            // A missing reason and IDs outside the enum map to Unknown.
            get
            {
                CheckLoad();
                RCardStatusCodeInsertionReasons code = RCardStatusCodeInsertionReasons.Unknown;
                // A reason whose ID is a value the enum defines maps to that member. A missing
                // reason, or an ID the enum does not define, yields Unknown.
                if (InsertionReason != null && Enum.IsDefined(typeof(RCardStatusCodeInsertionReasons), InsertionReason.ID))
                    code = (RCardStatusCodeInsertionReasons)InsertionReason.ID;
                return code;
            }
            set
            {
                RCardStatusCodeInsertionReasons code = value;
                // Assigning Unknown does nothing, so this property cannot clear an existing
                // reason; only InsertionReason = null does that. Other values are resolved by ID
                // from the same collection and stored through InsertionReason, which also updates
                // InsertionReasonID.
                if (code != RCardStatusCodeInsertionReasons.Unknown)
                {
                    InsertionReason = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.CardBlockInsertionReasons).FindByID((int)code);
                    RaisePropertyChanged(() => InsertionReasonCode);
                }
            }
        }
    }

    /// <summary>
    /// Request-side extension that exposes the block type as an object over the inherited
    /// BlockTypeID.
    /// </summary>
    public class RCardBlockRequestSourceDocExtension : RBaseCardBlockSourceDocExtension
    {
        private RCardBlockType blockType;

        public RCardBlockRequestSourceDocExtension() : base() { }
        public RCardBlockRequestSourceDocExtension(RCardBlockRequestSourceDoc ownerDocument)
            : base(ownerDocument)
        { }

        public RCardBlockType BlockType
        {
            get
            {
                CheckLoad();
                // The block type is found by a linear scan of all known types matching
                // BlockTypeID. With no match it stays null, and the scan runs again on the next
                // read.
                if (blockType == null)
                   if (BlockTypeID != null)
                        blockType = RCardBlockTypeCollectionPull.AllBlockTypes.Where(b => b.ID == BlockTypeID).FirstOrDefault();
                return blockType;
            }
            set
            {
                blockType = value;
                RaisePropertyChanged(() => BlockType);
                // The ID is updated after the BlockType notification, so a listener for that event
                // still reads the old BlockTypeID.
                BlockTypeID = blockType == null ? null : (decimal?)blockType.ID;
            }
        }
    }
}

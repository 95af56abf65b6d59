/*
 * Abstract base for card operation source documents: a persisted business object whose properties
 * are mapped by attributes to load and save parameters of a database layer, with a named load
 * procedure. Most persisted getters call CheckLoad before returning their backing field, and
 * setters raise change notifications for bound views. Several ID properties are paired with object
 * properties (card, classifier, authorization center, acceptor, source type) that are resolved
 * lazily from the ID, cached, and dropped when the ID changes. Four boolean properties read and
 * write single bits of one numeric extension flag, and a validation error collection is filled
 * through SetError.
 */
using System;
using System.Data;
using QUARATOR.BankTopology;
using QUARATOR.BusinessFactory;
using QUARATOR.Card.Model.Implementation;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ExternalSystem;
using QUARATOR.Security;
using QUARATOR.SignService;
using QUARATOR.Collection;
using QUARATOR.Business.Card.Resources;
using QUARATOR.Address;
using QUARATOR.Address.Ellipsis.FIAS;
using QUARATOR.Money;
using QUARATOR.Business.Card.Enumerators;
using QUARATOR.Core.Business;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Class-level mappings: the first argument names the load-side value and the second the
    /// save-side parameter. ID is sent as InputOutput on save, so the save call can return a value
    /// into it. New has an empty load name and is only sent on save.
    /// </summary>
    [RSavedClassProperty("n22tbli", "p_sTBLI", "Name")]
    [RSavedClassProperty("p_nOBID", "p_nOBID", "ID", LoadOraType = QUARATOR.Common.DbParameterType.Number,
        LoadDirection = ParameterDirection.Input, SavedOraType = QUARATOR.Common.DbParameterType.Number, SavedDirection = ParameterDirection.InputOutput)]
    [RSavedClassProperty("p_nOBTP", "p_nOBTP", "TypeID", LoadOraType = QUARATOR.Common.DbParameterType.Number,
        LoadDirection = ParameterDirection.Input, SavedOraType = QUARATOR.Common.DbParameterType.Number, SavedDirection = ParameterDirection.Input)]
    [RSavedClassProperty("n22scde", "p_nSCDE", "ApplicationStateID")]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = QUARATOR.Common.DbParameterType.Number, SavedDirection = ParameterDirection.Input)]
    [RLoadProcedure("RCARD_NET.BaseCardSourceDoc_GetCRS", AutoAddErrorParam = false)]
    public abstract class RBaseCardOperationSourceDoc : RBusinessObject
    {
        /// <summary>
        /// isNew is passed straight to the base object; it is the value that the class-level
        /// mapping sends as p_bNew on save.
        /// </summary>
        public RBaseCardOperationSourceDoc(bool isNew)
            : base(isNew)
        {
        }
        #region basic properties

        #region operation document properties

        private decimal nOperationDocumentID;

        /// <summary>
        /// Persisted through the n22seid / p_nSEID pair; the getter runs CheckLoad first, as every
        /// persisted getter below does.
        /// </summary>
        [RSavedProperty("n22seid", "p_nSEID")]
        public decimal OperationDocumentID
        {
            get
            {
                CheckLoad();
                return nOperationDocumentID;
            }
            set
            {
                nOperationDocumentID = value;
                NotifyPropertyChanged(() => OperationDocumentID);
            }
        }

        #endregion // operationdocument

        #region card consideration properties

        private string sCardNumber;

        [RSavedProperty("n22p002", "p_sP002")]
        public string CardNumber
        {
            get
            {
                // A null backing value is replaced by string.Empty and stored, so callers never
                // get null; Card and CardNumberMasked depend on this.
                CheckLoad();

                if (sCardNumber == null)
                    sCardNumber = string.Empty;

                return sCardNumber;
            }
            set
            {
                // Changing the number drops the cached card, and both CardNumber and the derived
                // masked number are announced, because CardNumberMasked has no field of its own.
                sCardNumber = value;
                // для повторной загрузки объекта при обращении к свойству Card
                objCard = null;

                RaisePropertyChanged(() => CardNumber);
                RaisePropertyChanged(() => CardNumberMasked);

            }
        }

        /// <summary>
        /// Computed on each read from CardNumber through RCardBase.MakeMask, so it is never stale
        /// and never stored.
        /// </summary>
        public string CardNumberMasked
        {
            get
            {
                return RCardBase.MakeMask(CardNumber);
            }
        }

        /// <summary>
        /// Cache for the card object; it is only filled from CardNumber or through
        /// External_SetCard.
        /// </summary>
        private RCardBase objCard;
        public RCardBase Card
        {
            get
            {

                // The lookup runs only when nothing is cached and the number is non-empty; an
                // empty number returns null without a lookup. The result is kept until CardNumber
                // is set again.
                if (objCard == null && !string.IsNullOrEmpty(CardNumber))
                    objCard = RCardBase.GetCardByNumber(CardNumber) as RCardBase;

                return objCard;
            }
            set
            {
                // Assigning the same instance does nothing. For a new card, CardNumber is set to
                // its PAN, and that setter clears objCard again, so the next read of Card looks
                // the card up by PAN instead of returning the assigned instance. Assigning null
                // sets the number to string.Empty.
                if (objCard != value)
                {
                    objCard = value;

                    if (value != null)
                        CardNumber = value.PAN;
                    else
                        CardNumber = string.Empty;

                    NotifyPropertyChanged(() => Card);
                }
            }
        }

        /// <summary>
        /// The numeric value is what gets persisted. enumExtentionFlag mirrors it as a flags enum
        /// for the bit properties below and is updated only inside the ExtentionFlag setter.
        /// </summary>
        private decimal nExtentionFlag;
        private RCardSourceDocExtentionFlags enumExtentionFlag;
        [RSavedProperty("n22cdct", "p_nCDCT")]
        internal decimal ExtentionFlag
        {
            get
            {
                CheckLoad();
                return nExtentionFlag;
            }
            set
            {
                nExtentionFlag = value;
                NotifyPropertyChanged(() => ExtentionFlag);

                // Casting keeps the enum in step with the decimal. The four Is...Changed getters
                // read only enumExtentionFlag, so any write that bypasses this setter would not be
                // seen by them.
                enumExtentionFlag = (RCardSourceDocExtentionFlags)nExtentionFlag;
                // чтобы, активировали кнопки - тут перечисление только
                NotifyPropertyChanged(() => ExtentionFlag);


            }
        }

        /// <summary>
        /// Reads the MainParameters bit of the extension flag. Setting true ORs the bit in and
        /// setting false clears it, leaving every other bit as it was. Example: with only
        /// DebitApplication set, setting true gives DebitApplication|MainParameters.
        /// </summary>
        public bool IsMainCardParametersChanged
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                CheckLoad();
                return (BitUtility.BitGet(enumExtentionFlag, RCardSourceDocExtentionFlags.MainParameters));
            }
            set
            {
                // The new combined value is written back through ExtentionFlag rather than into
                // enumExtentionFlag, so the persisted decimal and the enum mirror change together.
                if (value == true)
                    ExtentionFlag = (decimal)BitUtility.BitSet(enumExtentionFlag, RCardSourceDocExtentionFlags.MainParameters);
                else
                    ExtentionFlag = (decimal)BitUtility.BitClear(enumExtentionFlag, RCardSourceDocExtentionFlags.MainParameters);

                NotifyPropertyChanged("IsMainCardParametersChanged");
            }
        }

        /// <summary>
        /// Same pattern for the DebitApplication bit: read through BitGet, and written through
        /// BitSet or BitClear into ExtentionFlag.
        /// </summary>
        public bool IsDebitApplicationChanged
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                CheckLoad();
                return (BitUtility.BitGet(enumExtentionFlag, RCardSourceDocExtentionFlags.DebitApplication));
            }
            set
            {
                if (value == true)
                    ExtentionFlag = (decimal)BitUtility.BitSet(enumExtentionFlag, RCardSourceDocExtentionFlags.DebitApplication);
                else
                    ExtentionFlag = (decimal)BitUtility.BitClear(enumExtentionFlag, RCardSourceDocExtentionFlags.DebitApplication);

                NotifyPropertyChanged("IsDebitApplicationChanged");
            }
        }

        /// <summary>
        /// Same pattern for the LimitsActivity bit of the extension flag.
        /// </summary>
        public bool IsLimitActivityChanged
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                CheckLoad();
                return (BitUtility.BitGet(enumExtentionFlag, RCardSourceDocExtentionFlags.LimitsActivity));
            }
            set
            {
                if (value == true)
                    ExtentionFlag = (decimal)BitUtility.BitSet(enumExtentionFlag, RCardSourceDocExtentionFlags.LimitsActivity);
                else
                    ExtentionFlag = (decimal)BitUtility.BitClear(enumExtentionFlag, RCardSourceDocExtentionFlags.LimitsActivity);

                NotifyPropertyChanged("IsLimitActivityChanged");
            }
        }

        /// <summary>
        /// Same pattern for the Blocking bit of the extension flag.
        /// </summary>
        public bool IsBlockChanged
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                CheckLoad();
                return (BitUtility.BitGet(enumExtentionFlag, RCardSourceDocExtentionFlags.Blocking));
            }
            set
            {
                if (value == true)
                    ExtentionFlag = (decimal)BitUtility.BitSet(enumExtentionFlag, RCardSourceDocExtentionFlags.Blocking);
                else
                    ExtentionFlag = (decimal)BitUtility.BitClear(enumExtentionFlag, RCardSourceDocExtentionFlags.Blocking);

                NotifyPropertyChanged("IsBlockChanged");
            }
        }

        #endregion // card consideration

        #region analytic part -- classifier

        private decimal nClassifierId;

        /// <summary>
        /// Numeric classifier ID. Classifier resolves it into a collection item, and DocumentType
        /// casts it to the operation type enum, so a write here has to invalidate and announce
        /// both.
        /// </summary>
        [RSavedProperty("n22cdop", "p_nCDOP")]
        protected decimal ClassifierId
        {
            get
            {
                CheckLoad();
                return nClassifierId;
            }
            set
            {
                nClassifierId = value;

                NotifyPropertyChanged(() => ClassifierId);

                // по идее, изменение ID - изменение и остальных зависимых свойств
                objClassifier = null;
                NotifyPropertyChanged(() => Classifier);
                RaisePropertyChanged(() => DocumentType);
            }
        }

        private RStandardCollectionItem objClassifier;
        public RStandardCollectionItem Classifier
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                // A lookup is made only when nothing is cached and the ID is positive, so 0 means
                // no classifier and returns null. The decimal ID is cast to int for FindByID.
                if (objClassifier == null && ClassifierId > 0)
                    objClassifier = RStandardCollectionPull.GetStandardCollection(
                        RStandardCollectionTypes.CardSourceDocClassifier).FindByID((int)ClassifierId);

                return objClassifier;

            }
            set
            {
                if (objClassifier != value)
                {
                    objClassifier = value;

                    // When the item is non-null, the backing ID is written directly and the three
                    // names are announced below. When it is null, ArgumentNullException is thrown
                    // after objClassifier has already been overwritten; nClassifierId keeps its
                    // old value, so the next read reloads the item from that ID.
                    if (objClassifier != null)
                        nClassifierId = objClassifier.ID;
                    else
                        // в базе аналитика в любом случае должна быть
                        // а если объект null, то он по сути и не будет отправлен
                        throw new ArgumentNullException();

                    NotifyPropertyChanged("Classifier");
                    NotifyPropertyChanged("ClassifierId");
                    RaisePropertyChanged(() => DocumentType);

                }
            }
        }

        /// <summary>
        /// A straight numeric cast of ClassifierId; for example, ClassifierId 3 gives the enum
        /// member whose value is 3, whether or not such a member is defined. The setter routes
        /// through ClassifierId, so the classifier cache is cleared as well.
        /// </summary>
        public RCardSourceDocOperationTypes DocumentType
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return (RCardSourceDocOperationTypes)ClassifierId;

            }
            set
            {
                ClassifierId = (decimal)value;

                RaisePropertyChanged(() => DocumentType);
            }
        }

        #endregion // analytic

        #region file source properties

        private decimal nARHU;

        /// <summary>
        /// Private but still persisted by its attribute. It is saved as an InputOutput Number, so
        /// the save call can write a value back into it.
        /// </summary>
        [RSavedProperty("n22_arh", "p_nARHU", SavedDirection = ParameterDirection.InputOutput, SavedOraType = QUARATOR.Common.DbParameterType.Number)]
        private decimal ArchiveFlag
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                CheckLoad();
                return nARHU;
            }
            set
            {
                nARHU = value;
                NotifyPropertyChanged(() => ArchiveFlag);
            }
        }


        private decimal? nFRID;

        /// <summary>
        /// The incoming and outgoing file IDs are nullable, so a document can exist without either
        /// file reference. They are protected so that derived documents can set them.
        /// </summary>
        [RSavedProperty("n22frid", "p_nFRID")]
        protected decimal? IncomingFileID
        {
            get
            {
                CheckLoad();
                return nFRID;
            }
            set
            {
                nFRID = value;
                NotifyPropertyChanged(() => IncomingFileID);
            }
        }

        private decimal? nFSID;

        [RSavedProperty("n22fsid", "p_nFSID")]
        protected decimal? OutgoingFileID
        {
            get
            {
                CheckLoad();
                return nFSID;
            }
            set
            {
                nFSID = value;
                NotifyPropertyChanged(() => OutgoingFileID);
            }
        }



        #endregion // file source

        #region external source properties

        private decimal? nP100;

        /// <summary>
        /// Private ID behind the public AuthorizationCenter. Setting it clears the cached external
        /// system so that the next read resolves the new ID.
        /// </summary>
        [RSavedProperty("n22p100", "p_nP100")]
        private decimal? AuthorizationCenterID
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                CheckLoad();
                return nP100;
            }
            set
            {
                nP100 = value;
                NotifyPropertyChanged(() => AuthorizationCenterID);

                objAuthorizationCenter = null;
                NotifyPropertyChanged(() => AuthorizationCenter);
            }
        }

        private RExternalSystem objAuthorizationCenter;
        public RExternalSystem AuthorizationCenter
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                // The lifted comparison is false for null, so a null or non-positive ID skips the
                // factory call and returns null.
                if (objAuthorizationCenter == null && AuthorizationCenterID > 0)
                    objAuthorizationCenter = RBusinessObjectFactory.Current.GetObject(AuthorizationCenterID, typeof(RExternalSystem)) as RExternalSystem;

                return objAuthorizationCenter;

            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                // The ID is written to nP100 directly instead of through AuthorizationCenterID,
                // because that setter would null the object just assigned. Null clears the ID to
                // null.
                objAuthorizationCenter = value;
                NotifyPropertyChanged(() => AuthorizationCenter);
                nP100 = objAuthorizationCenter == null ? (decimal?)null : objAuthorizationCenter.ID;
                NotifyPropertyChanged(() => AuthorizationCenterID);
            }
        }

        private decimal? nIIDC;

        [RSavedProperty("n22iidc", "p_nIIDC")]
        public decimal? IssuerID
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                CheckLoad();
                return nIIDC;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                nIIDC = value;
                NotifyPropertyChanged(() => IssuerID);
            }
        }


        private string sFileTypeID;

        [RSavedProperty("n22fltp", "p_sFLTP")]
        public string FileTypeID
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                CheckLoad();

                if (sFileTypeID == null)
                    sFileTypeID = string.Empty;

                return sFileTypeID;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                sFileTypeID = value;
                NotifyPropertyChanged(() => FileTypeID);
            }
        }



        private decimal? nP024;

        [RSavedProperty("n22p024", "p_nP024")]
        public decimal? FunctionalCode
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                CheckLoad();
                return nP024;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                nP024 = value;
                NotifyPropertyChanged(() => FunctionalCode);
            }
        }


        private decimal? nP011;

        /// <summary>
        /// TransactionID, TransactionDate, FunctionalCode and ActionCode are nullable mirrors of
        /// persisted columns. They have no dependent properties, so they only announce themselves.
        /// </summary>
        [RSavedProperty("n22p011", "p_nP011")]
        public decimal? TransactionID
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                CheckLoad();
                return nP011;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                nP011 = value;
                NotifyPropertyChanged(() => TransactionID);
            }
        }

        private DateTime? dtP012;

        [RSavedProperty("n22p012", "p_dtP012")]
        public DateTime? TransactionDate
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                CheckLoad();
                return dtP012;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                dtP012 = value;
                NotifyPropertyChanged(() => TransactionDate);
            }
        }

        
        private decimal? nP039;

        [RSavedProperty("n22p039", "p_nP039")]
        public decimal? ActionCode
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                CheckLoad();
                return nP039;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                nP039 = value;
                NotifyPropertyChanged(() => ActionCode);
            }
        }

        private decimal? nCRAS;
        /// <summary>
        /// Internal and nullable; it is persisted like the others but is only reachable from within
        /// the assembly.
        /// </summary>
        [RSavedProperty("n22cras", "p_nCRAS")]
        internal decimal? AdditionalAnalyticalSignFlag
        {
            get
            {
                CheckLoad();
                return nCRAS;
            }
            set
            {
                nCRAS = value;
                NotifyPropertyChanged(() => AdditionalAnalyticalSignFlag);
            }
        }

        #endregion // external source

        #region createfile source
        private decimal? nROID;

        /// <summary>
        /// Protected persisted values filled when the document creates a file: ROID, the card state
        /// ID and, below, the fee agreement ID. None of them has a lazily resolved object.
        /// </summary>
        [RSavedProperty("n22roid", "p_nROID")]
        protected decimal? ROID
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                CheckLoad();
                return nROID;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                nROID = value;
                NotifyPropertyChanged(() => ROID);
            }
        }

        private decimal? nCardStateID;

        [RSavedProperty("n22stat", "p_nSTAT")]
        protected decimal? CardStateID
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                CheckLoad();
                return nCardStateID;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                nCardStateID = value;
                NotifyPropertyChanged(() => CardStateID);
            }
        }

        // ID договора вознаграждения
        private decimal? nAGID;
        [RSavedProperty("n22agid", "p_nAGID")]
        protected decimal? FeeAgreeID
        {
            get
            {
                CheckLoad();
                return nAGID;
            }
            set
            {
                nAGID = value;
                NotifyPropertyChanged(() => FeeAgreeID);
            }
        }
        #endregion // createfile source

        #region aftercreate source

        private string sRejectCode;

        [RSavedProperty("n22rjcd", "p_sRJCD")]
        public string RejectCode
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                // RejectCode is normalised to string.Empty when null, so callers can test it with
                // a plain emptiness check.
                CheckLoad();

                if (sRejectCode == null)
                    sRejectCode = string.Empty;

                return sRejectCode;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                sRejectCode = value;
                NotifyPropertyChanged(() => RejectCode);
            }
        }

        private decimal? nAcceptorID;

        [RSavedProperty("n22opri", "p_nOPRI")]
        private decimal? AcceptorID
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                CheckLoad();
                return nAcceptorID;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                nAcceptorID = value;

                // The cached user is dropped so that Acceptor re-resolves from the new ID; both
                // names are announced.
                objAcceptor = null;

                NotifyPropertyChanged(() => AcceptorID);
                NotifyPropertyChanged(() => Acceptor);
            }
        }

        private IUser objAcceptor;
        public IUser Acceptor
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                // As with AuthorizationCenter, a null ID compares false with 0, so no lookup is
                // made. AcceptorID.Value is safe here because the comparison already excluded
                // null.
                if (objAcceptor == null && AcceptorID > 0)
                    objAcceptor = RBusinessObjectFactory.Current.GetObject(AcceptorID.Value, typeof(IUser)) as IUser;

                return objAcceptor;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                if (objAcceptor != value)
                {
                    objAcceptor = value;
                    // The ID field is written directly, so the AcceptorID setter does not clear
                    // the cache that was just set. Null gives a null ID.
                    nAcceptorID = objAcceptor == null ? (decimal?)null : objAcceptor.ID;
                    NotifyPropertyChanged(() => Acceptor);
                }
            }
        }
        #endregion // after create

        #region DebitCC

        private decimal? nSourceTypeID;

        [RSavedProperty("n22soid", "p_nSOID")]
        private decimal? SourceTypeID
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                CheckLoad();
                return nSourceTypeID;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                nSourceTypeID = value;

                // Clearing the cached item here makes the next SourceType read look it up again in
                // the ClearDebitCashType collection.
                objSourceType = null;

                NotifyPropertyChanged(() => SourceTypeID);
                NotifyPropertyChanged(() => SourceType);
            }
        }

        private RStandardCollectionItem objSourceType;
        public RStandardCollectionItem SourceType
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                // The lookup runs only for a positive, non-null ID; the decimal value is cast to
                // int for FindByID.
                if (objSourceType == null && SourceTypeID > 0)
                    objSourceType = RStandardCollectionPull.GetStandardCollection(
                        RStandardCollectionTypes.ClearDebitCashType).FindByID((int)SourceTypeID.Value); ;

                return objSourceType;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                if (objSourceType != value)
                {
                    objSourceType = value;
                    // Assigning a different item updates the ID field directly and announces both
                    // names; assigning the same instance does nothing.
                    nSourceTypeID = objSourceType == null ? (decimal?)null : objSourceType.ID;
                    NotifyPropertyChanged(() => SourceType);
                    NotifyPropertyChanged(() => SourceTypeID);
                }
            }
        }
        #endregion

        #endregion // basic

        #region dictionary

        // словари у базовых документов для StandardCollectionDataBind в XAML

        private static RStandardCollection objClassifierList;

        /// <summary>
        /// Static and lazily created on first access, so every document instance shares one
        /// classifier collection for binding. Classifier fetches its items from the pool
        /// separately.
        /// </summary>
        public static RStandardCollection ClassifierList
        {
            get
            {
                if (objClassifierList == null)
                    objClassifierList = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.CardSourceDocClassifier);

                return objClassifierList;
            }
        }

        private static RStandardCollection objSourceTypeList;

        /// <summary>
        /// Shared static list of source types, filled on first access from the same collection type
        /// that SourceType uses.
        /// </summary>
        public static RStandardCollection SourceTypeList
        {
            get
            {
                if (objSourceTypeList == null)
                    objSourceTypeList = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ClearDebitCashType);

                return objSourceTypeList;
            }
        }

        #endregion

        #region secret properties

        #region card object type

        private decimal? nCardObjectTypeID;

        /// <summary>
        /// Protected persisted card object type. It is announced through RaisePropertyChanged, and
        /// no other property depends on it.
        /// </summary>
        [RSavedProperty("n22cobt", "p_nCOBT")]
        protected decimal? CardObjectTypeID
        {
            get
            {
                CheckLoad();
                return nCardObjectTypeID;
            }
            set
            {
                nCardObjectTypeID = value;
                RaisePropertyChanged(() => CardObjectTypeID);
            }
        }

        #endregion // cardobjecttype

        #region validation errors

        RCardValidationErrorCollection validationErrors;
        public RCardValidationErrorCollection ValidationErrors
        {
            get
            {
                // Created on first access, so the collection is never null for callers, even if
                // SetError has never been called.
                if (validationErrors == null)
                    validationErrors = new RCardValidationErrorCollection();

                return validationErrors;
            }
        }


        #endregion // validationerrors

        /// <summary>
        /// Sets the cached card without touching CardNumber, so the instance is kept until
        /// CardNumber changes. The Card setter, by contrast, rewrites the number and so drops the
        /// instance.
        /// </summary>
        internal void External_SetCard(RCardBase card)
        {
            objCard = card;
            RaisePropertyChanged(() => Card);
        }


        #endregion // secret properties

        #region helpers

        /// <summary>
        /// Builds an error from parameters and, when a property name is given, also files it under
        /// that name in ValidationErrors. The error is returned in every case, so callers can use
        /// it even when nothing was recorded.
        /// </summary>
        protected RError SetError(string parameters, string propertyName)
        {
            RError error = new RError("TEXT", parameters);
            // A null or empty propertyName skips registration, so the error is only returned and
            // does not appear in ValidationErrors.
            if (!string.IsNullOrEmpty(propertyName))
                // сообщение о том, что есть ошибка в свойстве
                this.ValidationErrors.AddError(propertyName, error);

            // The caller receives the same instance that was added to the collection, so later
            // changes to it are visible through ValidationErrors.
            return error;
        }

        #endregion // helpers

    }
}

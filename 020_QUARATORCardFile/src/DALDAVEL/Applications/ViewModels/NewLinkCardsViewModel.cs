/*
 * View model for a new-link card activity, layered over the shared reissue-or-new-link view model.
 * The selected source document drives almost every property: Client, AgreeOwner, ident document
 * type, online parameters and ident text are read from or written to its ExtendedCardSourceDoc.
 * Changing the selection or the client clears the cached list of owner ident document types and
 * raises change notifications so the bound lists rebuild. For the PermanentEmergency card type,
 * the card ranges, groups and designs offered by the base class are narrowed. Saving runs in one
 * transaction and, after errors are shown, may retry in a second transaction with a looser card
 * validation mode.
 */
using System;
using System.Linq;
using System.Windows.Input;
using QUARATOR.Business.Card;
using QUARATOR.Business.Client;
using QUARATOR.Card.Model.Implementation;
using QUARATOR.CardFile.DALDAVEL.Applications.Activities;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Financial;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core.ActivityCommand;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    public class NewLinkCardsViewModel : CardReissueOrNewLinkViewModel
    {
        /// <summary>
        /// Typed view of the constructor's activity; it supplies the FormedByCardGroup,
        /// CardForAgreeOwner and ClientEmbossingNameByAgreeOwner flags read below.
        /// </summary>
        NewLinkCardsActivity activity;

        #region Конструктор
        public NewLinkCardsViewModel(QUARATOR.Activity.Core.IActivity activity)
            : base(activity)
        {
            this.activity = activity as NewLinkCardsActivity;
            // An unset FormedByCardGroup value counts as false.
            FormedByCardGroup = this.activity.FormedByCardGroup.Value.HasValue ? this.activity.FormedByCardGroup.Value.Value : false;
        }
        #endregion

        #region Event Handling
        protected override void OnStarting()
        {
            base.OnStarting();
            // When CardForAgreeOwner is set and true, each document is selected in turn and its
            // client is set to the client of the card being reissued, running the full Client
            // setter for each; the last document stays selected.
            if (!activity.CardForAgreeOwner.IsNull)
                if (activity.CardForAgreeOwner.Value.Value)
                    foreach (RBaseCardSourceDoc doc in this.Documents)
                    {
                        this.SelectedDocument = doc;
                        this.Client = doc.ExtendedCardSourceDoc.ReissueCard.Client as RClient;
                    }

        }
        #endregion

        #region Public Properties
        public override RBaseCardSourceDoc SelectedDocument
        {
            get
            {
                return base.SelectedDocument;
            }
            set
            {
                // The base selection is updated first, so every property raised or read below
                // already refers to the new document.
                base.SelectedDocument = value;
                this.RaisePropertyChanged(() => AgreeOwner);
                this.RaisePropertyChanged(() => Client);
                // Clears the cache so CardOwnerDocuments rebuilds from the new document's client.
                cardOwnerDocuments = null;
                var docType = this.IdentDocType;
                this.RaisePropertyChanged(() => CardOwnerDocuments);
                // The new document's stored type is swapped for the entry with the same ID in the
                // rebuilt owner list, or null if that list lacks it, so the bound value is always
                // an item of the list.
                IdentDocType = docType != null && CardOwnerDocuments != null ? CardOwnerDocuments.Find(docType.ID) : null;
                this.RaisePropertyChanged(() => OnlineParameters);
                this.RaisePropertyChanged(() => IdentText);
            }
        }

        /// <summary>
        /// For PermanentEmergency documents only ranges marked IsForEmergencyCard are offered; a
        /// new collection is built on every read.
        /// </summary>
        public override RCardDataRangeCollection CardRanges
        {
            get
            {
                if (SelectedDocument != null && SelectedDocument.CreationCardType == CardProductType.PermanentEmergency)
                {
                    RCardDataRangeCollection rangeCollection =
                        new RCardDataRangeCollection(from p in base.CardRanges where p.IsForEmergencyCard select p);
                    return rangeCollection;
                }
                else
                    return base.CardRanges;
            }
        }

        /// <summary>
        /// For PermanentEmergency documents the group with ID 0 is kept whatever its BIN range, and
        /// obsolete groups are dropped in every case.
        /// </summary>
        public override RCardGroupCollection CardGroups
        {
            get
            {
                if (SelectedDocument != null && SelectedDocument.CreationCardType == CardProductType.PermanentEmergency)
                {
                    RCardGroupCollection groupCollection =
                        new RCardGroupCollection(from p in base.CardGroups
                                                 where
                                                   (p.ID == 0 || p.CardBinRange.IsForEmergencyCard) && !p.IsObsolete
                                                 select p);
                    return groupCollection;
                }
                else
                    return base.CardGroups;
            }
        }

        public override RCardDisingCollection CardDesigns
        {
            get
            {
                if (SelectedDocument != null && SelectedDocument.CreationCardType == CardProductType.PermanentEmergency)
                {
                    // Designs are narrowed by GetActualDesigns, then EmptyCardDesign is put at
                    // index 0.
                    RCardDisingCollection disingCollection =
                        RCardDesignCollectionPull.GetActualDesigns(new RCardDisingCollection(base.CardDesigns));
                    disingCollection.Insert(0, RCardDesignCollectionPull.EmptyCardDesign);

                    return disingCollection;
                }
                else
                    return base.CardDesigns;
            }
        }

        /// <summary>
        /// For PermanentEmergency documents the getter always returns the empty design, whatever
        /// was set; the setter always stores into the base.
        /// </summary>
        public override RCardDising CardDesign
        {
            get
            {
                if (SelectedDocument != null && SelectedDocument.CreationCardType == CardProductType.PermanentEmergency)
                {
                    return RCardDesignCollectionPull.EmptyCardDesign as RCardDising;
                }
                else
                    return base.CardDesign;
            }
            set
            {
                base.CardDesign = value;
            }
        }

        public override RCardGroup SelectedCardGroups
        {
            get
            {
                return base.SelectedCardGroups;
            }
            set
            {
                base.SelectedCardGroups = value;
                // A group change re-notifies OnlineParameters.
                this.RaisePropertyChanged(() => OnlineParameters);
            }
        }

        /// <summary>
        /// Client of the card being reissued, or null when nothing is selected or that client is
        /// not an INatural.
        /// </summary>
        public INatural AgreeOwner
        {
            get 
            { 
                return (SelectedDocument == null) ? 
                    null : SelectedDocument.ExtendedCardSourceDoc.ReissueCard.Client as INatural; }
        }


        public QUARATOR.Business.Client.RClient Client
        {
            get 
            {
                if (SelectedDocument == null) 
                    return null; 
                return SelectedDocument.ExtendedCardSourceDoc.Client; 
            }
            set
            {
                // A document held in selectedDocumentCurrent is made the selection first and then
                // cleared, so the client is written to that document.
                if (selectedDocumentCurrent != null)
                {
                    SelectedDocument = selectedDocumentCurrent;
                    selectedDocumentCurrent = null;
                }
                SelectedDocument.ExtendedCardSourceDoc.Client = value;
                this.RaisePropertyChanged(() => Client);
                if (!activity.ClientEmbossingNameByAgreeOwner.IsNull)
                {
                    // The embossing name is fixed to the reissued card's cardholder emboss name
                    // only when the flag is set and true and the chosen client has the same ID as
                    // AgreeOwner; any other case removes the fix.
                    if (activity.ClientEmbossingNameByAgreeOwner.Value.Value && Client != null && Client.ID == AgreeOwner.ID)
                    {
                        SetFixClientEmbossingName(SelectedDocument.ID, SelectedDocument.ExtendedCardSourceDoc.ReissueCard.CardholdEmbossName);
                    }
                    else
                    {
                        RemoveFixClientEmbossingName(SelectedDocument.ID);
                    }
                }
                else
                {
                    RemoveFixClientEmbossingName(SelectedDocument.ID);
                }
                SetEmbossingClientName();
                // Owner ident types are rebuilt for the new client, and the ident type defaults to
                // the first one (lowest SortOrder) or null when the client has none.
                cardOwnerDocuments = null;
                this.RaisePropertyChanged(() => CardOwnerDocuments);
                if (CardOwnerDocuments != null && CardOwnerDocuments.Count > 0)
                    IdentDocType = CardOwnerDocuments[0];
                else
                    IdentDocType = null;
                FixChangeProperty();
            }
        }

        /// <summary>
        /// Cached owner ident types; null means not built yet.
        /// </summary>
        RClientIdentDocTypeCollection cardOwnerDocuments;
        public RClientIdentDocTypeCollection CardOwnerDocuments
        {
            get 
            {
                // The list stays null while there is no client. The local list gathers the types
                // of the client's active ident documents, and only its copy sorted by SortOrder is
                // stored in the field.
                if (cardOwnerDocuments == null && Client != null)
                {
                    RClientIdentDocTypeCollection cardOwnerDocuments = new RClientIdentDocTypeCollection();
                    foreach (var doc in Client.ActiveIdentDocs)
                        cardOwnerDocuments.Add(doc.Type);
                    this.cardOwnerDocuments = new RClientIdentDocTypeCollection(from r in cardOwnerDocuments orderby r.SortOrder select r);
                }
                return cardOwnerDocuments; 
            }
        }

        public RClientIdentDocType IdentDocType
        {
            get
            {
                if (SelectedDocument == null)
                    return null;
                return SelectedDocument.ExtendedCardSourceDoc.IdentDocType;
            }
            set
            {
                // With no selection the value is dropped and nothing is raised.
                if (SelectedDocument != null)
                {
                    SelectedDocument.ExtendedCardSourceDoc.IdentDocType = value;
                    RaisePropertyChanged(() => IdentDocType);
                    FixChangeProperty();
                }
            }
        }

        public RCardOnlineParameters OnlineParameters
        {
            get
            {
                if (SelectedDocument == null)
                    return null;
                return SelectedDocument.ExtendedCardSourceDoc.OnlineParameters;
            }
        }

        RCardValidationErrorCollection onlineParametersValidationErrors;
        public RCardValidationErrorCollection OnlineParametersValidationErrors
        {
            get
            {
                return onlineParametersValidationErrors;
            }
            set
            {
                // Each assignment notifies and calls FixChangeProperty, even when the value is
                // unchanged.
                onlineParametersValidationErrors = value;
                this.RaisePropertyChanged(() => OnlineParametersValidationErrors);
                FixChangeProperty();
            }
        }

        public ICardIdentText IdentText
        {
            get
            {
                if (SelectedDocument == null)
                    return null;
                return SelectedDocument.ExtendedCardSourceDoc.CardIdentText;
            }
        }

        bool isSelectedMainTab;
        public bool IsSelectedMainTab
        {
            get { return isSelectedMainTab; }
            set
            {
                isSelectedMainTab = value;
                this.RaisePropertyChanged(() => IsSelectedMainTab);
                // FixChangeProperty runs only when the main tab becomes selected, not when it is
                // left.
                if (isSelectedMainTab)
                    FixChangeProperty();
            }
        }
        private void SetCardOwnerAsAgreeOwner()
        {
            // Runs the full Client setter; if AgreeOwner is not an RClient, the client becomes
            // null.
            Client = AgreeOwner as RClient;
        }

        public ITypicalOperation TypicalOperationGetClient
        {
            get
            {
                // Looked up by the CLIENT_LIST system name on every read.
                return RTypicalOperation.GetOperation(QUARATOR.Business.TypeManager.TypicalOperationSystemName.CLIENT_LIST);
            }
        }

        #endregion

        #region Public Methods
        protected override bool SaveDocuments()
        {
            bool bResult = false;

            using (QUARATOR.Common.IRSaveProvider savePool = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    // The first attempt uses CutInvalid mode for the card tree.
                    savePool.BeginTransaction(ScriptState);
                    Documents.Save(savePool);
                    Documents.ExecuteOperation(savePool, ScriptState, RNeedValidCardForTreeModes.CutInvalid);
                    savePool.Commit();
                    bResult = true;
                }
                catch (RGeneralException exc)
                {
                    if (savePool.IsTransactionActive)
                        savePool.Rollback();
                    // The transaction is rolled back before errors are shown; ShowErrors' result
                    // decides whether the save is retried.
                    bool needToRemove = ShowErrors(exc.ErrorCollection);
                    if (needToRemove)
                    {
                        try
                        {
                            // The retry saves the documents again in a new transaction and runs
                            // the operation in Default mode.
                            savePool.BeginTransaction(ScriptState);
                            Documents.Save(savePool);
                            Documents.ExecuteOperation(savePool, ScriptState, RNeedValidCardForTreeModes.Default);
                            savePool.Commit();
                            bResult = true;
                        }
                        catch (RGeneralException e)
                        {
                            // If the collection holds real errors the retry is rolled back; if it
                            // holds only other entries and the transaction is still active, it is
                            // committed and counts as success.
                            if (e.ErrorCollection.GetOnlyErrorsCollection.Count > 0)
                            {
                                if (savePool.IsTransactionActive)
                                    savePool.Rollback();
                                ShowErrors(e.ErrorCollection);
                            }
                            else if (savePool.IsTransactionActive)
                            {
                                savePool.Commit();
                                bResult = true;
                            }
                        }
                        catch (Exception retryException)
                        {
                            // Any other failure during the retry rolls back and is shown.
                            if (savePool.IsTransactionActive)
                                savePool.Rollback();
                            ShowErrors(retryException);
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Failures other than RGeneralException on the first attempt are rolled back
                    // and shown without a retry.
                    if (savePool.IsTransactionActive)
                        savePool.Rollback();
                    ShowErrors(exc);
                }
            }
            // True only after a commit in one of the attempts.
            return bResult;
        }
        #endregion

        public ICommand SetCardOwnerAsAgreeOwnerCommand
        {
            // A new command is built on every read.
            get { return new RDelegateCommand(SetCardOwnerAsAgreeOwner); }
        }
    }
}

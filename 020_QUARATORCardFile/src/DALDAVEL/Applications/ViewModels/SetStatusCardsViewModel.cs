/*
 * Edits the status fields of a set of card documents, either one document at a time through the
 * selected document or for all documents at once in group mode. The single-document properties
 * read and write the selected document's StatusCardSourceDoc and call FixChangeProperty after
 * every change. The Multi properties only hold values until GroupModeOkSingle copies them into a
 * document, and it copies each one only when its IsChecked flag is set. OnStarting sets each
 * document's purge date from its card's expiry date. SaveDocuments saves the documents and runs
 * the operation inside one provider transaction, rolling back and showing errors on failure.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Card;
using QUARATOR.Card.Model.Implementation;
using QUARATOR.CardFile.DALDAVEL.Applications.Activities;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    public class SetStatusCardsViewModel : BaseMultiEditCardGroupOperationViewModel
    {
        /// <summary>
        /// Set with an as cast, so it is null when the constructor receives an activity of another
        /// type.
        /// </summary>
        private SetStatusCardsActivity activity;

        public SetStatusCardsViewModel(IActivity activity)
            : base(activity)
        {
            this.activity = activity as SetStatusCardsActivity;
        }

        private RCardStatusCodeCollection cardStatuses;

        public RCardStatusCodeCollection CardStatuses
        {
            get
            {
                // Filled on the first read and cached, so later reads return the same collection
                // without asking the pull again.
                if (cardStatuses == null)
                {
                    cardStatuses = RCardStatusCodeCollectionPull.IssuerAvailableStatusCodes;
                }
                return cardStatuses;
            }
        }

        /// <summary>
        /// Reads through to SelectedDocument, so a selected document must exist before this is
        /// bound or read.
        /// </summary>
        public ICardStatusCode CardStatusCode
        {
            get { return this.SelectedDocument.StatusCardSourceDoc.CardStatusCode; }
            set
            {
                this.SelectedDocument.StatusCardSourceDoc.CardStatusCode = value;
                this.RaisePropertyChanged(() => this.CardStatusCode);
                FixChangeProperty();
            }
        }

        private RStandardCollection cardStatusInsertionReasons;
        public RStandardCollection CardStatusInsertionReasons
        {
            get
            {
                if (cardStatusInsertionReasons == null)
                {
                    // Keeps only the insertion reasons with ID 1 or 2 and sorts them by ID, so the
                    // list has at most two entries with ID 1 first; it is built once and cached.
                    cardStatusInsertionReasons = new RStandardCollection(
                        RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.CardBlockInsertionReasons)
                        .Where(v => v.ID == 1 || v.ID == 2)
                        .OrderBy(o => o.ID));
                }
                return cardStatusInsertionReasons;
            }
        }

        public RStandardCollectionItem InsertionReason
        {
            get { return this.SelectedDocument.StatusCardSourceDoc.InsertionReason; }
            set
            {
                this.SelectedDocument.StatusCardSourceDoc.InsertionReason = value;
                this.RaisePropertyChanged(() => this.InsertionReason);
                FixChangeProperty();
            }
        }

        public DateTime? PurgeDate
        {
            get { return this.SelectedDocument.StatusCardSourceDoc.PurgeDate; }
            set
            {
                this.SelectedDocument.StatusCardSourceDoc.PurgeDate = value;
                this.RaisePropertyChanged(() => this.PurgeDate);
                FixChangeProperty();
            }
        }

        private bool isCheckedMultiCardStatusCode;
        public bool IsCheckedMultiCardStatusCode
        {
            get
            {
                return isCheckedMultiCardStatusCode;
            }
            set
            {
                isCheckedMultiCardStatusCode = value;
                this.RaisePropertyChanged(() => this.IsCheckedMultiCardStatusCode);
            }
        }

        private RCardStatusCode multiCardStatusCode;
        /// <summary>
        /// Setting any value here, null included, also sets IsCheckedMultiCardStatusCode to true so
        /// group mode will apply it; clearing that flag is left to its own setter.
        /// </summary>
        public RCardStatusCode MultiCardStatusCode
        {
            get
            {
                return multiCardStatusCode;
            }
            set
            {
                multiCardStatusCode = value;
                this.RaisePropertyChanged(() => this.MultiCardStatusCode);
                this.IsCheckedMultiCardStatusCode = true;
            }
        }

        private bool isCheckedMultiInsertionReason;
        public bool IsCheckedMultiInsertionReason
        {
            get
            {
                return isCheckedMultiInsertionReason;
            }
            set
            {
                isCheckedMultiInsertionReason = value;
                this.RaisePropertyChanged(() => this.IsCheckedMultiInsertionReason);
            }
        }

        private RStandardCollectionItem multiInsertionReason;
        public RStandardCollectionItem MultiInsertionReason
        {
            get
            {
                return multiInsertionReason;
            }
            set
            {
                multiInsertionReason = value;
                this.RaisePropertyChanged(() => this.MultiInsertionReason);
                this.IsCheckedMultiInsertionReason = true;
            }
        }

        private DateTime? multiPurgeDate;
        public DateTime? MultiPurgeDate
        {
            get
            {
                return multiPurgeDate;
            }
            set
            {
                multiPurgeDate = value;
                this.RaisePropertyChanged(() => this.MultiPurgeDate);
                this.IsCheckedMultiPurgeDate = true;
            }
        }

        private bool isCheckedMultiPurgeDate;
        public bool IsCheckedMultiPurgeDate
        {
            get
            {
                return isCheckedMultiPurgeDate;
            }
            set
            {
                isCheckedMultiPurgeDate = value;
                this.RaisePropertyChanged(() => this.IsCheckedMultiPurgeDate);
            }
        }

        /// <summary>
        /// Copies only the checked group values into the document. For example, with only
        /// IsCheckedMultiPurgeDate set, the document gets MultiPurgeDate and keeps its own status
        /// code and insertion reason.
        /// </summary>
        protected override void GroupModeOkSingle(RBaseCardSourceDoc doc)
        {
            if (this.IsCheckedMultiPurgeDate)
            {
                doc.StatusCardSourceDoc.PurgeDate = this.MultiPurgeDate;
            }
            if (this.IsCheckedMultiCardStatusCode)
            {
                doc.StatusCardSourceDoc.CardStatusCode = this.MultiCardStatusCode;
            }
            if (this.IsCheckedMultiInsertionReason)
            {
                doc.StatusCardSourceDoc.InsertionReason = this.MultiInsertionReason;
            }
            // Invoke is synchronous, so validation and change marking run on the application's
            // dispatcher and finish before this method returns.
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
            {
                doc.Validate();
                FixChangeProperty(doc);
            });
        }

        protected override void OnStarting()
        {
            // Each document is placed in the selectedDocument field in turn so that the
            // parameterless FixChangeProperty runs with it. After the loop the last document stays
            // selected, and an empty Documents changes nothing.
            foreach (RBaseCardSourceDoc doc in Documents)
            {
                this.selectedDocument = doc;
                this.selectedDocument.StatusCardSourceDoc.PurgeDate = this.selectedDocument.Card.ExpiryDate;
                FixChangeProperty();
            }
        }

        protected override bool SaveDocuments()
        {
            bool isSuccess = false;
            // The using block disposes the provider whether the save succeeds or throws.
            using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    // The documents are saved before the operation runs, and the commit happens
                    // only after both steps succeed, so isSuccess turns true only after the
                    // commit.
                    provider.BeginTransaction(this.ScriptState);
                    this.Documents.Save(provider);
                    this.Documents.ExecuteOperation(provider, this.ScriptState, RNeedValidCardForTreeModes.ValidateWithWarning);
                    provider.Commit();
                    isSuccess = true;
                }
                catch (RGeneralException ex)
                {
                    // The rollback is guarded because the failure may happen before or after the
                    // transaction is active, for example in BeginTransaction itself.
                    if (provider.IsTransactionActive)
                    {
                        provider.Rollback();
                    }
                    // RGeneralException reports its own error collection. Any other exception is
                    // shown as a whole in the next catch, and both paths return false.
                    ShowErrors(ex.ErrorCollection);
                }
                catch (Exception ex)
                {
                    if (provider.IsTransactionActive)
                    {
                        provider.Rollback();
                    }
                    ShowErrors(ex);
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// These three properties have no storage of their own and read from the selected document,
        /// so a change of selection must re-raise them for bindings to refresh.
        /// </summary>
        protected override void OnSelectedDocument()
        {
            this.RaisePropertyChanged(() => this.CardStatusCode);
            this.RaisePropertyChanged(() => this.PurgeDate);
            this.RaisePropertyChanged(() => this.InsertionReason);
        }

        public override bool CanGroupModeOk()
        {
            // Group mode is allowed once at least one group field is checked, even if the checked
            // value itself is null.
            return IsCheckedMultiPurgeDate || IsCheckedMultiCardStatusCode || IsCheckedMultiInsertionReason;
        }
    }
}

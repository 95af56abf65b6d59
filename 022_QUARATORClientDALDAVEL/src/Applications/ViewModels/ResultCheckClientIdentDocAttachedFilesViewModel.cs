/*
 * Records the outcome of checking a client's identity documents. The user either approves and
 * picks the document the check relied on, or rejects and picks a failure reason. Once either of
 * IsApproved and IsCancelled is set, the other holds its opposite. OK validates the choice and
 * returns it as the activity result, and closing returns an Error result.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Client;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core;

namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    public class ResultCheckClientIdentDocAttachedFilesViewModel : RBaseEditableViewModel
    {
        /// <summary>
        /// Both start false, which is the no-decision state that OK refuses; after the first
        /// assignment through either setter, exactly one is true.
        /// </summary>
        bool isApproved;
        bool isCancelled;
        List<RClientIdentDoc> documents;
        RClientIdentDoc selectedDocument;
        IUserCollection failureReasons;
        IUserCollectionItem failureReason;

        #region Конструкторы

        /// <summary>
        /// The list and the initial selection come from the caller; SelectedDocument may be null,
        /// and approval then needs the user to choose one.
        /// </summary>
        public ResultCheckClientIdentDocAttachedFilesViewModel(IActivity activity, List<RClientIdentDoc> documents, RClientIdentDoc selectedDocument)
            : base(activity)
        {
            this.Documents = documents;
            this.SelectedDocument = selectedDocument;
        }

        #endregion

        #region Свойства

        public bool IsApproved
        {
            get
            {
                return isApproved;
            }
            set
            {
                isApproved = value;
                this.RaisePropertyChanged(() => this.IsApproved);

                //Два флага взаимоисключающие, поэтому второй сразу меняем
                isCancelled = !this.isApproved;
                this.RaisePropertyChanged(() => this.IsCancelled);
            }
        }

        public bool IsCancelled
        {
            get
            {
                return isCancelled;
            }
            set
            {
                isCancelled = value;
                this.RaisePropertyChanged(() => this.IsCancelled);

                //Два флага взаимоисключающие, поэтому второй сразу меняем
                isApproved = !this.isCancelled;
                this.RaisePropertyChanged(() => this.IsApproved);
            }
        }

        public List<RClientIdentDoc> Documents
        {
            get
            {
                return documents;
            }
            set
            {
                documents = value;
                this.RaisePropertyChanged(() => this.Documents);
            }
        }

        public RClientIdentDoc SelectedDocument
        {
            get
            {
                return selectedDocument;
            }
            set
            {
                selectedDocument = value;
                this.RaisePropertyChanged(() => this.SelectedDocument);
            }
        }

        //Причина отказа в сверке
        public IUserCollection FailureReasons
        {
            get
            {
                // Loaded once from the user collection pool and cached, so later reads return the
                // same collection.
                if (failureReasons == null)
                {
                    failureReasons = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.IdenDocCheckFailureReason);
                }
                return failureReasons;
            }
        }

        public IUserCollectionItem FailureReason
        {
            get { return failureReason; }
            set
            {
                failureReason = value;
                this.RaisePropertyChanged(() => this.FailureReason);
            }
        }

        #endregion

        #region Переопределенные методы

        protected override void OnOkCommand()
        {
            bool checkSuccess = true;

            // Each failed check throws and is caught right here, so only the first missing item is
            // shown and the dialog stays open. Example: rejecting without a reason passes the
            // first two checks and stops at the third.
            try
            {
                if (!IsApproved && !isCancelled)
                {
                    throw new RGeneralException("Не указано решение по сверке");
                }
                if (IsApproved && SelectedDocument == null)
                {
                    throw new RGeneralException("Не выбран документ, на основании которого производилась сверка");
                }
                if (IsCancelled && FailureReason == null)
                {
                    throw new RGeneralException("Не указана причина отказа");
                }
            }
            catch (RGeneralException ex)
            {
                checkSuccess = false;
                ShowErrors(ex);
            }

            if (checkSuccess)
            {
                IActivityResult result = null;
                // Both outcomes carry OK status; the result object is the chosen document on
                // approval or the failure reason on rejection, so the caller tells them apart by
                // type.
                if (IsApproved)
                {
                    result = new RActivityResult(ActivityResultStatus.OK, SelectedDocument);
                }
                else if (IsCancelled)
                {
                    result = new RActivityResult(ActivityResultStatus.OK, FailureReason);
                }
                this.SetResult(result);
                base.OnOkCommand();
            }
        }

        protected override void OnCloseCommand()
        {
            // Closing counts as no decision: an Error status with no object, distinct from both OK
            // outcomes.
            IActivityResult result = new RActivityResult(ActivityResultStatus.Error, null);
            this.SetResult(result);

            base.OnCloseCommand();
        }

        protected override bool OnCanOkCommand()
        {
            // Keeps OK disabled until a decision exists; the document and the reason are checked
            // only when OK runs.
            return base.OnCanOkCommand() && (IsApproved || isCancelled);
        }

        #endregion
    }
}

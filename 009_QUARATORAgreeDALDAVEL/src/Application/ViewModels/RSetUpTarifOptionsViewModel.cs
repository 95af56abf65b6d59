/*
 * Exposes the product, client, agreement, modes and option strings of an
 * RSetUpAgreeOptionsActivity to an options editor. It coordinates validation and completion
 * through the RaiseValidationErrors, ValidationErrors and FinishWork properties. Every property
 * reaches the activity through an as-cast, so with any other activity type reads return null and
 * writes are dropped. OK sets RaiseValidationErrors and then reads ValidationErrors: any errors
 * are shown and the base OK is skipped, otherwise FinishWork is set and the base OK runs. Close
 * always leaves USER_CANCEL as the only error.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Agree.DALDAVEL.Activity;
using QUARATOR.BankProduct.Product;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    public class RSetUpTarifOptionsViewModel : RBaseEditablePhaseViewModel
    {
        public RSetUpTarifOptionsViewModel(IActivity activity)
            : base(activity)
        { }

        public RProductBase Product
        {
            get
            {
                RSetUpAgreeOptionsActivity a = Activity as RSetUpAgreeOptionsActivity;
                if (a != null)
                {
                    return a.Product;
                }
                else
                {
                    return null;
                }
            }
        }

        public IClient Client
        {
            get
            {
                RSetUpAgreeOptionsActivity a = Activity as RSetUpAgreeOptionsActivity;
                if (a != null)
                {
                    return a.Client;
                }
                else
                {
                    return null;
                }
            }
        }

        public string XMLOptionString
        {
            get
            {
                RSetUpAgreeOptionsActivity a = Activity as RSetUpAgreeOptionsActivity;
                if (a != null)
                {
                    return a.XmlOptionString.Value;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                RSetUpAgreeOptionsActivity a = Activity as RSetUpAgreeOptionsActivity;
                if (a != null)
                {
                    // This setter replaces the whole wrapper with a new StringWrapper, whereas the
                    // ActionsListString setter writes into the existing wrapper's Value.
                    a.XmlOptionString = new StringWrapper(value);
                }
            }
        }

        /// <summary>
        /// Set true on a successful OK, and on close unless ModeOfWork is 3. It is an auto
        /// property, so each assignment is followed by an explicit change notification.
        /// </summary>
        public bool FinishWork { get; private set; }

        public decimal? ModeOfWork
        {
            get
            {
                RSetUpAgreeOptionsActivity a = Activity as RSetUpAgreeOptionsActivity;
                if (a != null)
                {
                    // Returns the wrapper's nullable value; it is also null when the activity is
                    // not the expected type.
                    return a.ModeOfWork.Value;
                }
                else
                {
                    return null;
                }
            }
        }

        public decimal? ModeOfView
        {
            get
            {
                RSetUpAgreeOptionsActivity a = Activity as RSetUpAgreeOptionsActivity;
                if (a != null)
                {
                    return a.ModeOfView.Value;
                }
                else
                {
                    return null;
                }
            }
        }

        public RBaseAgree Agree
        {
            get
            {
                RSetUpAgreeOptionsActivity a = Activity as RSetUpAgreeOptionsActivity;
                if (a != null)
                {
                    return a.Agree;
                }
                else
                {
                    return null;
                }
            }
        }

        public string FilterString
        {
            get
            {
                RSetUpAgreeOptionsActivity a = Activity as RSetUpAgreeOptionsActivity;
                if (a != null)
                {
                    return a.FilterString.Value;
                }
                else
                {
                    return null;
                }
            }
        }

        public string ReadOnlyString
        {
            get
            {
                RSetUpAgreeOptionsActivity a = Activity as RSetUpAgreeOptionsActivity;
                if (a != null)
                {
                    return a.ReadOnlyString.Value;
                }
                else
                {
                    return null;
                }
            }
        }

        public string ActionsListString
        {
            get
            {
                RSetUpAgreeOptionsActivity a = Activity as RSetUpAgreeOptionsActivity;
                if (a != null)
                {
                    return a.ActionsListString.Value;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                RSetUpAgreeOptionsActivity a = Activity as RSetUpAgreeOptionsActivity;
                if (a != null)
                {
                    a.ActionsListString.Value = value;
                }
                // Raised even when no matching activity exists and the value was dropped.
                RaisePropertyChanged(() => ActionsListString);
            }
        }

        bool raiseValidationErrors;
        public bool RaiseValidationErrors
        {
            get
            {
                return raiseValidationErrors;
            }
            set
            {
                raiseValidationErrors = value;
                RaisePropertyChanged(() => RaiseValidationErrors);
            }
        }

        IErrorCollection validationErrors;
        public IErrorCollection ValidationErrors
        {
            get
            {
                return validationErrors;
            }
            set
            {
                validationErrors = value;
                RaisePropertyChanged(() => ValidationErrors);
            }
        }

        protected override void OnOkCommand()
        {
            bool ok = true;
            // The change notification fires before ValidationErrors is read. A handler that runs
            // synchronously on it can therefore fill ValidationErrors in time to affect this
            // check.
            RaiseValidationErrors = true;
            // A null or empty collection counts as valid. On failure RaiseValidationErrors stays
            // true and the base OK is not called.
            if (ValidationErrors != null && ValidationErrors.Count > 0)
            {
                ok = false;
                ShowErrors(ValidationErrors);
            }

            if (ok)
            {
                FinishWork = true;
                RaisePropertyChanged(() => FinishWork);
                // Reset to false only after a successful OK, just before the base OK runs.
                RaiseValidationErrors = false;
                base.OnOkCommand();
            }
        }

        protected override void OnCloseCommand()
        {
            var mode = ModeOfWork;
            // A null ModeOfWork or any value other than 3 marks the work finished. Example:
            // ModeOfWork 3 leaves FinishWork unchanged, while 1 or null sets it.
            if (mode != 3 || !mode.HasValue)
            {
                FinishWork = true;
                RaisePropertyChanged(() => FinishWork);
            }
            // Unlike OK, close clears whatever the collection held, warnings included, and records
            // USER_CANCEL as the only error.
            ScriptState.ErrorCollection.Clear();
            ScriptState.ErrorCollection.Add(RError.USER_CANCEL);
            base.OnCloseCommand();
        }
    }
}

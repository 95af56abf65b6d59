/*
 * View model of the error list form. It keeps its own copy of the errors it is given and exposes
 * them as Errors, along with the selected error. It also decides what the script's shared error
 * collection holds when the form is left through OK or close.
 */
using System.Collections.Generic;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.GuptaInterop;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Common;
using QUARATOR.View.Core;
using System.Windows;

namespace QUARATOR.ViewModel.Core
{
    public class RShowErrorViewModel : RBaseEditablePhaseViewModel
    {
        private IErrorCollection m_ErrorCollection;

        public RShowErrorViewModel(IActivity activity, IErrorCollection errCollection)
            : base(activity)
        {
            // A new collection is filled from the argument, so a null argument gives an empty
            // list, and later changes to the caller's collection do not reach this copy.
            m_ErrorCollection = new RErrorCollection();
            if (errCollection != null)
            {
                m_ErrorCollection.AddRange(errCollection);
            }
        }

        protected override void OnOkCommand()
        {
            // OK empties the shared error collection before the base handles OK.
            ErrorCollection.Clear();
            base.OnOkCommand();
        }

        protected override void OnCloseCommand()
        {
            // On close, unless all shown errors are warnings, the shared collection is replaced by
            // the shown errors. With only warnings, it is left unchanged.
            if (!this.Errors.ContainsOnlyWarnings)
            {
                this.ErrorCollection.Clear();
                this.ErrorCollection.AddRange(Errors);
            }
            base.OnCloseCommand();
        }
  

        public IErrorCollection Errors
        {
            get { return m_ErrorCollection; }
        }

        private IError m_SelectedError;

        /// <summary>
        /// The error chosen in the form's list, whose selection is bound here; the form copies the
        /// text of the list's selection itself.
        /// </summary>
        public IError SelectedError
        {
            get { return m_SelectedError; }
            set
            {
                m_SelectedError = value;
                RaisePropertyChanged(() => SelectedError);
            }
        }
    }
}

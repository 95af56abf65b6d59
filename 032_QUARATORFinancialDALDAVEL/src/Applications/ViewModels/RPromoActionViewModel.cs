/*
 * Asks for a comment on a promo-action status and passes it to RPromoActionActivity, or records a
 * user cancel instead. Both the OK and cancel commands finish through OnOkCommand, and the
 * b_cancel flag chooses the branch.
 */
namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    using System;
    using QUARATOR.Activity.Core;
    using QUARATOR.Common;
    using QUARATOR.Financial.DALDAVEL.Applications.Activities;
    using QUARATOR.ViewModel.Core;
    using QUARATOR.InputValidators;
    using System.Windows.Input;
    using QUARATOR.Core;

    /// <summary>
    /// Модель предсталения - Промо-действие.
    /// </summary>
    public class RPromoActionViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Set only by the cancel command; it sends OnOkCommand down the cancel branch.
        /// </summary>
        private bool b_cancel;
        private string s_comment;
       
        public RPromoActionViewModel(IActivity activity)
            : base(activity)
		{
			
		}
        
        #region Properties

        public string Comment
        {
            get
            {
                return this.s_comment;
            }
            set
            {
                this.s_comment = value;
                this.RaisePropertyChanged(() => this.Comment);
            }
        }
        private void m_cancelCommand()
        {
            b_cancel = true;
            this.OnOkCommand();
        }

        #endregion Properties
        
        #region overriden methods

        protected override void OnOkCommand()
        {
            if (!b_cancel)
            {
                // A comment is required on the OK path. Without one, the message is shown and the
                // phase stays open.
                if (String.IsNullOrEmpty(this.Comment))
                {
                    REnvironment.Current.ShowExceptionMessage("Не задан комментарий к статусу", null);
                    return;
                }
                RPromoActionActivity acivity = this.Activity as RPromoActionActivity;
                acivity.PromoStatComment = new QUARATOR.Core.StringWrapper(this.Comment);
                base.OnOkCommand();
            }
            else
            {
                // The USER_CANCEL error in the script state is how the cancel is reported before
                // the phase completes.
                this.ScriptState.AddError("USER_CANCEL", "");
                base.OnOkCommand();
            }
        }

        protected override bool OnCanCloseCommand()
        {
            // Returning false blocks the close command, so the phase can end only through OK or
            // cancel.
            return false;
        }
        #endregion


        #region ICommand Members

        public ICommand CancelCommand
        {
            get
            {
                return new RDelegateCommand(() => { this.m_cancelCommand(); });
            }
        }

        #endregion 
    }
}

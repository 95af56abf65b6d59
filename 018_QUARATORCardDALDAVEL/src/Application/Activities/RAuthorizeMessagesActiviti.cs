/*
 * Activity that opens the message authorisation screen. OnGetViewModel builds
 * RAuthoriseMessageViewModel only when both S52MessageId and ModeOfWork_ hold values, and passes
 * their unwrapped numbers. If either value is missing, it returns null instead of throwing. Both
 * getters lazily create empty wrappers, so reading them never yields null.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

using QUARATOR.Card.DALDAVEL.Applications.ViewModels;
using QUARATOR.Card.DALDAVEL.Application.ViewModels;
using QUARATOR.Card.DALDAVEL.Views;

using QUARATOR.Business.BankOperation;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine.Data;


namespace QUARATOR.Card.DALDAVEL.Application.Activities
{
	public class RAuthorizeMessagesActiviti : RBasePhaseActivity
	{
		[ActivityParameter(AlternativeName = "S52MessageId")]
		public NumberWrapper S52MessageId {
			get {
				if (s52MessageId == null) {
					s52MessageId = new NumberWrapper();
				}
				return s52MessageId;
			}
			set {
				s52MessageId = value;
			}
		}
		NumberWrapper s52MessageId = null;
		private NumberWrapper modeOfWork = null;
		[ActivityParameter(AlternativeName = "ModeOfWork_")]
		public NumberWrapper ModeOfWork_ {
			get {
				if (modeOfWork == null) {
					modeOfWork = new NumberWrapper();
				}
				return modeOfWork;
			}
			set {
				modeOfWork = value;
			}
		}
		public RAuthorizeMessagesActiviti(IScriptState scriptState) : base(scriptState)
		{
		}
		
		
		protected override IView OnGetView()
		{
			return new RAuthorizeMessageView();
		}


		protected override IViewModel OnGetViewModel()
		{
			if (S52MessageId != null) {
				if (S52MessageId.Value != null) {
					if (ModeOfWork_ != null) {
						if (ModeOfWork_.Value != null) {
							// The mode is passed before the message id.
							return new RAuthoriseMessageViewModel(this, ModeOfWork_.Value.Value, S52MessageId.Value.Value);
						}
					}
				}
			}
			return null;
		}
	}
}

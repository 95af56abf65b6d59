/*
 * Activity that opens the adjustment screen for an original card transaction. OnGetView supplies
 * RAdjustmentView. OnGetViewModel builds the view model from the activity itself only when
 * S01MessageId holds a value, and otherwise throws. ModeOfWork falls back lazily to a wrapper
 * holding 2 when nothing was bound to it.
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
	public class RAdjustmentActivity : RBasePhaseActivity
	{
		private bool b_modeOfWorkDetermined = false;
		private ModeOfWork u_modeOfWork;
		[ActivityParameter(AlternativeName = "ИдОригинальнойТранзакции")]
		public NumberWrapper S01MessageId {
			get;
			set;
		}
		private NumberWrapper modeOfWork = null;
		[ActivityParameter(AlternativeName = "ModeOfWork")]
		public NumberWrapper ModeOfWork {
			get {
				if (modeOfWork == null) {
					modeOfWork = new NumberWrapper(2);
				}
				return modeOfWork;
			}
			set {
				modeOfWork = value;
			}
		}
		public RAdjustmentActivity(IScriptState scriptState) : base(scriptState)
		{
		}

		
		protected override IView OnGetView()
		{
			return new RAdjustmentView();
		}


		protected override IViewModel OnGetViewModel()
		{
            if (S01MessageId != null)
			{
				if (S01MessageId.Value != null)
				{
						return new RAdjustmentViewModel(this);
				}
			}
            // This point is reached both when the wrapper is absent and when it holds no value, so
            // the screen never opens without the original message identifier.
            throw new RGeneralException("Не указан идентификатор оригинального сообщения (S01STRF)");
		}
	}
}

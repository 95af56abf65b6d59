/*
 * Activity that opens the chargeback screen for an original card transaction. OnGetView supplies
 * RChargebackView. OnGetViewModel builds the view model from the activity itself only when
 * S01MessageId holds a value, and otherwise throws. When nothing is bound, ModeOfWork falls back
 * lazily to 2 and TypeOfMess to 1.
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
	public class RChargebackActivity : RBasePhaseActivity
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
		private NumberWrapper _typeOfMess = null;
		[ActivityParameter(AlternativeName = "ТипТранзакцииВозврата")]
		public NumberWrapper TypeOfMess {
			get {
                if (_typeOfMess == null)
                {
                    // Default used when no return transaction type was bound.
                    _typeOfMess = new NumberWrapper(1);
				}
				return _typeOfMess;
			}
			set {
				_typeOfMess = value;
			}
		}
		public RChargebackActivity(IScriptState scriptState) : base(scriptState)
		{
		}

		
		protected override IView OnGetView()
		{
			return new RChargebackView();
		}


		protected override IViewModel OnGetViewModel()
		{
            if (S01MessageId != null)
			{
				if (S01MessageId.Value != null)
				{
						return new RChargebackViewModel(this);
				}
			}
			// Both a missing wrapper and an empty wrapper end here, so the chargeback screen
			// cannot open without the original message identifier.
			throw new RGeneralException("Не указан идентификатор оригинального сообщения (S01STRF)");
		}
	}
}

/*
 * Defines the limit-entry stage, which builds a FloorLimitView and a FloorLimitViewModel bound to
 * this activity. On start it passes the work mode and the payment-system string from the stage
 * parameters to the view model. It does not look at the operation documents at all.
 */
namespace QUARATOR.BankTopology.DALDAVEL.Applications.Activities
{

	using System;
	using QUARATOR.Activity.Core;
	using QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels;
	using QUARATOR.BankTopology.DALDAVEL.Applications.Views;
	using QUARATOR.Core;
	using QUARATOR.Core.OperationEngine;


	/// <summary>
	/// Этап ввода лимита
	/// </summary>
	[ActivityParameters(typeof(ActivityParametersCollection))]
	public class FloorLimitActivity : RBasePhaseActivity
	{
		public FloorLimitActivity(IScriptState scriptState)
			: base(scriptState)
		{
		}


		protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
		{
			return new FloorLimitViewModel(this);
		}

		protected override QUARATOR.View.Core.IView OnGetView()
		{
			return new FloorLimitView();
		}

		protected override void OnStarting(IActivityParameters parameters)
		{
			// Проверка режима работы
			FloorLimitViewModel floorLimitViewModel = ViewModel as FloorLimitViewModel;
			if (floorLimitViewModel == null)
			{
				// Код ошибик.
				Terminate();
			}

			// The whole wrapper is replaced rather than only its Value being set, so this default
			// of Readed works even when the parameter object itself was never bound.
			if (Mode == null || Mode.IsNull) Mode = new NumberWrapper((decimal)FloorLimitViewModel.WorkModesFLoorLimit.Readed);

			// Режим работы формы
			floorLimitViewModel.WorkMode = (FloorLimitViewModel.WorkModesFLoorLimit)Convert.ToInt32(Mode.Value);

			// The payment system is a required parameter, and a wrapper that is null or IsNull
			// terminates the stage.
			if (PaySystem == null || PaySystem.IsNull)
			{
				this.Terminate();
			}
			
            floorLimitViewModel.PaySys = PaySystem.Value;

			base.OnStarting(parameters);

		}

		/// <summary>
		/// Режим работы
		/// "Работа", "Создана", "Изменение"
		/// </summary>
		[QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "РежимРаботы")]
		public QUARATOR.Core.NumberWrapper Mode { get; set; }

		/// <summary>
		/// Платежная система
		/// </summary>
		[QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "ПлатежнаяСистема")]
		public QUARATOR.Core.StringWrapper PaySystem { get; set; }

	}
}

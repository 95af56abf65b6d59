/*
 * Defines the correspondent-category stage, which creates a FirmCategoryView and a
 * FirmCategoryViewModel bound to this activity. On start it copies the work mode from the Mode
 * parameter into the view model. Outside Created mode, it requires exactly one operation document
 * and otherwise reports an error with the operation id and terminates.
 */
namespace QUARATOR.BankTopology.DALDAVEL.Applications.Activities
{

	using System;
	using QUARATOR.Activity.Core;
	using QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels;
	using QUARATOR.BankTopology.DALDAVEL.Applications.Views;
	using QUARATOR.Core.OperationEngine;
	using QUARATOR.Core;


	/// <summary>
	///  Этап категории корреспондента
	/// </summary>
	[ActivityParameters(typeof(ActivityParametersCollection))]
	public class FirmCategoryActivity : RBasePhaseActivity
	{
		public FirmCategoryActivity(IScriptState scriptState)
			: base(scriptState)
		{
		}


		protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
		{
			return new FirmCategoryViewModel(this);
		}

		protected override QUARATOR.View.Core.IView OnGetView()
		{
			return new FirmCategoryView();
		}

		protected override void OnStarting(IActivityParameters parameters)
		{
			// Проверка режима работы
			FirmCategoryViewModel firmViewModel = ViewModel as FirmCategoryViewModel;
			if (firmViewModel == null)
			{
				// Код ошибик.
				Terminate();
			}

			// An unset mode is written back into the parameter as Readed, so Readed is the default
			// and the document check below applies. The decimal is then turned into the enum with
			// Convert.ToInt32, which rounds to the nearest integer and sends halves to the even
			// one, so 1.5 becomes 2.
			if (Mode.IsNull) Mode.Value = (decimal)FirmCategoryViewModel.WorkModesFirmCategory.Readed;

			// Режим работы формы
			firmViewModel.WorkMode = (FirmCategoryViewModel.WorkModesFirmCategory)Convert.ToInt32(Mode.Value);

			// Проверка условий создания драфта.
			if (firmViewModel.WorkMode != FirmCategoryViewModel.WorkModesFirmCategory.Created)
			{
				// Открытие диалога допускается если документ был создан одни и только один
				if (ScriptState.OperationDocuments.Count == 0 || ScriptState.OperationDocuments.Count > 1)
				{
					ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
					Terminate();
				}
			}

			base.OnStarting(parameters);

		}

		/// <summary>
		/// Режим работы
		/// "Работа", "Создана", "Изменение"
		/// </summary>
		[QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "РежимРаботы")]
		public QUARATOR.Core.NumberWrapper Mode { get; set; }


	}
}

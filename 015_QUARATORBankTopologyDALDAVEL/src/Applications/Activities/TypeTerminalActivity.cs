namespace QUARATOR.BankTopology.DALDAVEL.Applications.Activities
{

	using System;
	using QUARATOR.Activity.Core;
	using QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels;
	using QUARATOR.BankTopology.DALDAVEL.Applications.Views;
	using QUARATOR.Core.OperationEngine;
	using QUARATOR.Core;


	/// <summary>
	///  Этап видов терминалов
	/// </summary>
	[ActivityParameters(typeof(ActivityParametersCollection))]
	public class TypeTerminalActivity : RBasePhaseActivity
	{
		public TypeTerminalActivity(IScriptState scriptState)
			: base(scriptState)
		{
		}


		protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
		{
			return new TypeTerminalViewModel(this);
		}

		protected override QUARATOR.View.Core.IView OnGetView()
		{
			return new TypeTerminalView();
		}

		protected override void OnStarting(IActivityParameters parameters)
		{
			// Проверка режима работы
			TypeTerminalViewModel typeTerminalViewModel = ViewModel as TypeTerminalViewModel;
			if (typeTerminalViewModel == null)
			{
				// Код ошибик.
				Terminate();
			}

			// A missing mode defaults to Readed, so the document check below applies.
			if (Mode.IsNull) Mode.Value = (decimal)TypeTerminalViewModel.WorkModesTypeTerminal.Readed;

			// Режим работы формы
			typeTerminalViewModel.WorkMode = (TypeTerminalViewModel.WorkModesTypeTerminal)Convert.ToInt32(Mode.Value);

			// Проверка условий создания драфта.
			if (typeTerminalViewModel.WorkMode != TypeTerminalViewModel.WorkModesTypeTerminal.Created)
			{
				// Открытие диалога допускается если документ был создан одни и только один
				if (ScriptState.OperationDocuments.Count == 0 || ScriptState.OperationDocuments.Count > 1)
				{
					// Every mode except Created needs exactly one operation document; zero or
					// several record OPERDOC004.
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

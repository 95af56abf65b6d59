namespace QUARATOR.BankTopology.DALDAVEL.Applications.Activities
{

	using System;
	using QUARATOR.Activity.Core;
	using QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels;
	using QUARATOR.BankTopology.DALDAVEL.Applications.Views;
	using QUARATOR.Core.OperationEngine;
	using QUARATOR.Core;


	/// <summary>
	/// Этап терминалов
	/// </summary>
	[ActivityParameters(typeof(ActivityParametersCollection))]
	public class TerminalActivity : RBasePhaseActivity
	{
		public TerminalActivity(IScriptState scriptState)
			: base(scriptState)
		{
		}


		protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
		{
			return new TerminalViewModel(this);
		}

		protected override QUARATOR.View.Core.IView OnGetView()
		{
			return new TerminalView();
		}

		protected override void OnStarting(IActivityParameters parameters)
		{
			// Проверка режима работы
			TerminalViewModel terminalViewModel = ViewModel as TerminalViewModel;
			if (terminalViewModel == null)
			{
				// Код ошибик.
				Terminate();
			}

			// A missing mode defaults to List, which is not Created, so the document check below
			// applies.
			if (Mode.IsNull) Mode.Value = (decimal)TerminalViewModel.WorkModesTerminal.List;

			// Режим работы формы
			terminalViewModel.WorkMode = (TerminalViewModel.WorkModesTerminal)Convert.ToInt32(Mode.Value);

			// Для формирования списка при массовом создании и проверки. 
			// Два состояния fsBlockedSend или fsErrorSendMissing. Для остальных состояний они бы  не пришли 
			//  в этот этап.
			if (terminalViewModel.WorkMode == TerminalViewModel.WorkModesTerminal.ChangeState && NewState != null && !NewState.IsNull && NewState.IsNumber)
			{
				// NewState is used only in ChangeState mode, and only when it holds a number;
				// otherwise the view model keeps its own value.
				terminalViewModel.NewState = NewState.Value;
			}

			// Проверка условий создания драфта.
			if (terminalViewModel.WorkMode != TerminalViewModel.WorkModesTerminal.Created)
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

		/// <summary>
		/// Новое состояние терминала
		/// </summary>
		[QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "НовоеСостояние")]
		public QUARATOR.Core.NumberWrapper NewState { get; set; }


	}
}

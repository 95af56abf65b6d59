namespace QUARATOR.BankTopology.DALDAVEL.Applications.Activities
{

	using System;
	using QUARATOR.Activity.Core;
	using QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels;
	using QUARATOR.BankTopology.DALDAVEL.Applications.Views;
	using QUARATOR.Core.OperationEngine;
	using QUARATOR.Core;


	/// <summary>
	///  Этап фирмы партнера
	/// </summary>
	[ActivityParameters(typeof(ActivityParametersCollection))]
	public class FirmActivity : RBasePhaseActivity
	{
		public FirmActivity(IScriptState scriptState)
			: base(scriptState)
		{
		}


		protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
		{
			return new FirmViewModel(this);
		}

		protected override QUARATOR.View.Core.IView OnGetView()
		{
			return new FirmView();
		}

		protected override void OnStarting(IActivityParameters parameters)
		{
			// Проверка режима работы
			FirmViewModel firmViewModel = ViewModel as FirmViewModel;
			if (firmViewModel == null)
			{
				// Код ошибик.
				Terminate();
			}

			// A missing mode defaults to Work, which is not Created, so the document check below
			// applies.
			if (this.Mode.IsNull) this.Mode.Value = (decimal)FirmViewModel.WorkModesFirm.Readed;

			// Режим работы формы
			firmViewModel.WorkMode = (FirmViewModel.WorkModesFirm)Convert.ToInt32(Mode.Value);

			// Проверка условий создания драфта.
			if (firmViewModel.WorkMode != FirmViewModel.WorkModesFirm.Created)
			{
				// Открытие диалога допускается если документ был создан одни и только один
				if (ScriptState.OperationDocuments.Count == 0 || ScriptState.OperationDocuments.Count > 1)
				{
					// Ошибка, если идентификатор фирмы не передан
					if (IdFirm == null || IdFirm.IsNull || !IdFirm.Value.HasValue)
					{
						// Zero or several operation documents are accepted when a firm identifier
						// is passed as a parameter; OPERDOC004 is recorded only when both are
						// missing.
						ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
						Terminate();
					}
				}
			}

			base.OnStarting(parameters);

		}

		/// <summary>
		/// Идентификатор фирмы
		/// </summary>
		public decimal FirmID
		{
			get
			{
				// При редактировании ид документа средствами платформы не выдает при открытии. Заполняется ид отдельно.
				if (ScriptState.OperationDocuments.Count > 0)
				{
					// The first operation document takes priority over the ИдФирмы parameter; 0 is
					// returned when neither is available.
					return this.ScriptState.OperationDocuments[0].PrimaryObjectID;
				}
				else if(!IdFirm.IsNull && IdFirm.Value.HasValue) // Идентификатор, переданный параметром этапа
				{
					return IdFirm.Value.Value;
				}

				return 0;
			}
		}

		/// <summary>
		/// Идентификатор фирмы
		/// </summary>
		[QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "ИдФирмы")]
		protected QUARATOR.Core.NumberWrapper IdFirm { get; set; }

		/// <summary>
		/// Режим работы
		/// "Работа", "Создана", "Изменение"
		/// </summary>
		[QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "РежимРаботы")]
		public QUARATOR.Core.NumberWrapper Mode { get; set; }

	}
}

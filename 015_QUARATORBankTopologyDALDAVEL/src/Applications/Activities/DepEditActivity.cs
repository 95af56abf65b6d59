namespace QUARATOR.BankTopology.DALDAVEL.Applications.Activities
{
	using System;
	using QUARATOR.Activity.Core;
	using QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels;
	using QUARATOR.BankTopology.DALDAVEL.Applications.Views;
	using QUARATOR.Core;
	using QUARATOR.Core.OperationEngine;
	using QUARATOR.Legal;


	/// <summary>
	///  Этап подразделения BT
	/// </summary>
	[ActivityParameters(typeof(ActivityParametersCollection))]
	internal class DepEditActivity : RBasePhaseActivity
	{
		// Разрешение на закрытие счетов по умолчанию
		private BoolWrapper _isCanDeleteAccount = new BoolWrapper(true);

		public DepEditActivity(IScriptState scriptState)
			: base(scriptState)
		{
		}

		protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
		{
			return new DepEditViewModel(this);
		}

		protected override QUARATOR.View.Core.IView OnGetView()
		{
			return new DepEditView();
		}

		protected override void OnStarting(IActivityParameters activityParameters)
		{
			// Проверка режима работы
			DepEditViewModel depEditViewModel = ViewModel as DepEditViewModel;
			if (depEditViewModel == null)
			{
				// Код ошибик.
				Terminate();
				return;
			}

			// A missing mode defaults to Open, which makes the single-document check below apply.
			if (Mode.IsNull) Mode.Value = (decimal)QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels.WorkModes.Readed;

			// Режим работы формы
			depEditViewModel.WorkMode = (QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels.WorkModes)Convert.ToInt32(Mode.Value);

			// A null flag falls back to true, matching the getter default, so account closing is
			// allowed unless explicitly disabled.
			depEditViewModel.IsCanDeleteAccount = IsCanDeleteAccounts.Value.HasValue ? IsCanDeleteAccounts.Value.Value : true;

			// Условия "При создании одного документа самого создаваемого подразделения".

			// Проверка условий создания драфта.
			if (depEditViewModel.WorkMode != QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels.WorkModes.Created)
			{
				// Открытие диалога допускается если документ был создан одни и только один
				if (ScriptState.OperationDocuments.Count == 0 || ScriptState.OperationDocuments.Count > 1)
				{
					// Outside Create mode the form needs exactly one operation document; zero or
					// several both record OPERDOC004.
					ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
					Terminate();
				}
			}

			// Для подразделений с кодами типов с CreateDepartmentStatusCode > 130
			if (depEditViewModel.WorkMode == QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels.WorkModes.Created)
			{
				// Create mode requires the type code of the new department; without it Z0211 is
				// recorded.
				if (CreateDepartmentStatusCode.IsNull)
				{
					ScriptState.AddError("Z0211", ScriptState.OPID.ToString());
					Terminate();
				}
				else
				{
					depEditViewModel.CreateDepartmentStatusCode = CreateDepartmentStatusCode.Value.Value;
				}

				// Only department types coded above Office also need exactly one operation
				// document in Create mode; Office and lower codes pass with any count.
				if (depEditViewModel.CreateDepartmentStatusCode > (decimal)RCBSideSubdivisionKind.Office)
				{
					// Открытие диалога допускается если документ был создан одни и только один
					if (ScriptState.OperationDocuments.Count == 0 || ScriptState.OperationDocuments.Count > 1)
					{
						ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
						Terminate();
					}
				}
			}

			base.OnStarting(activityParameters);

		}

		/// <summary>
		/// Режим работы
		/// "Открыть", "Создать", "Редактировать"
		/// </summary>
		[QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "РежимРаботы")]
		public QUARATOR.Core.NumberWrapper Mode { get; set; }

		/// <summary>
		/// Код пб 700 типа создаваемого подразделения
		/// </summary>
		[QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "КодТипаСоздаваемогоПодразделения")]
		public QUARATOR.Core.NumberWrapper CreateDepartmentStatusCode { get; set; }

		/// <summary>
		/// Разрешить закрывать счета
		/// </summary>
		[QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "РазрешитьЗакрыватьСчета")]
		public QUARATOR.Core.BoolWrapper IsCanDeleteAccounts
		{
			// A null or empty wrapper is replaced by a true-valued one, so this getter never
			// returns null.
			get
			{
				if (this._isCanDeleteAccount == null || this._isCanDeleteAccount.IsNull)
				{
					_isCanDeleteAccount = new BoolWrapper(true);
				}

				return this._isCanDeleteAccount;
			}

			set
			{
				this._isCanDeleteAccount = value;
			}
		}

	}
}

/*
 * Pairs ScheduledOperationView with a ScheduledOperationViewModel built on this activity. On start
 * it fills in a missing mode, reports an error and terminates when the document count does not
 * suit the mode, and passes the mode to the view model as flags before the base start logic runs.
 */
using System.CodeDom.Compiler;

using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Utility;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.OperationEngine.Activities;
using QUARATOR.Core.Reflection;
using QUARATOR.Core.OperationEngine.Interpreter;
using QUARATOR.TypeManager.DALDAVEL.Business;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.TypeManager.Common.Applications;
using QUARATOR.TypeManager.Common.Applications.ViewModels;
using QUARATOR.TypeManager.Common.Applications.Views;
using QUARATOR.TypeManager.DALDAVEL.View;
using QUARATOR.TypeManager.Applications.ViewModels;
using QUARATOR.TypeManager.Presentation;

namespace QUARATOR.TypeManager.DALDAVEL.Activities
{
	/// <summary>
	/// Класс представляет форму редактирования расписания рассылки
	/// </summary>
	internal class ScheduledOperationActivity : RBasePhaseActivity
	{
		/// <summary>
		/// Конструктор класса
		/// </summary>
		/// <param name="scriptState">Состояние сценария</param>
		public ScheduledOperationActivity(IScriptState scriptState)
			: base(scriptState)
		{ }

		/// <summary>
		/// Holds the WorkRegime wrapper; OnStarting may write 0 into its Value.
		/// </summary>
		private NumberWrapper nWorkRegime;

		/// <summary>
		/// Тип редактирования - попадание из журнала
		/// 0 - Редактирование (Значение по умолчанию)
		/// 1 - Просмотр
		/// 2 - Копирование
		 /// </summary>
		[ActivityParameter(AlternativeName = "РежимПросмотра")]
		public NumberWrapper WorkRegime
		{
			get { return nWorkRegime; }
			set { nWorkRegime = value; }
		}

		/// <summary>
		/// Возвращает представление
		/// </summary>
		/// <returns>Представление</returns>
		protected override IView OnGetView()
		{
			return new ScheduledOperationView();
		}

		/// <summary>
		/// Возвращает действие, задаваемое классом
		/// </summary>
		/// <returns>Действие</returns>
		protected override IViewModel OnGetViewModel()
		{
			return new ScheduledOperationViewModel(this);

		}

		/// <summary>
		/// Вызывается при запуске операции
		/// </summary>
		/// <param name="activityParameters">Параметры действия</param>
		protected override void OnStarting(IActivityParameters activityParameters)
		{

			// A wrapper with no value becomes 0, so the form opens for editing by default.
			if (this.WorkRegime.IsNull)
			{
				this.WorkRegime.Value = 0;
			}

			// Zero documents are accepted only in copy mode (2); mode 1 with zero documents, for
			// example, adds the error.
			if (ScriptState.OperationDocuments.Count == 0 && (WorkRegime.Value != 2 || WorkRegime.Value ==null))
			{
				ScriptState.AddError("VBS04", ScriptState.OPID.ToString());
				Terminate();
			}
			// Two or more documents add the error whatever the mode.
			if (ScriptState.OperationDocuments.Count > 1)
			{
				ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
				Terminate();
			}
			// 0 sets IsEditMode true, 1 sets it false, and 2 sets IsCreateNew and IsEditMode;
			// other values leave the view model as built. The casts rely on OnGetViewModel
			// returning a ScheduledOperationViewModel.
			if (WorkRegime.Value == 0 && WorkRegime.Value != null)
			{
				((ScheduledOperationViewModel)ViewModel).IsEditMode = true;
			}
			else if (WorkRegime.Value == 1 && WorkRegime.Value != null)
			{
				((ScheduledOperationViewModel)ViewModel).IsEditMode = false;

			}
			else if (WorkRegime.Value == 2 && WorkRegime.Value != null)
			{
				((ScheduledOperationViewModel)ViewModel).IsCreateNew = true;
				((ScheduledOperationViewModel)ViewModel).IsEditMode = true;
			}

			// The base start is called after the flags are set.
			base.OnStarting(activityParameters);
		}
	}
}

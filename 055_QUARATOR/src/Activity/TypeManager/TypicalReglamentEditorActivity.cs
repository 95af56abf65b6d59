using System;
using QUARATOR.Core;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.TypeManager;
using QUARATOR.View.TypeManager;

namespace QUARATOR.Activity.TypeManager
{
	/// <summary>Активность редактирования/удаления типового регламента</summary>
	public class TypicalReglamentEditorActivity : RBasePhaseActivity
	{
		/// <summary>Конструктор "по умолчанию" для использования в сценариях</summary>
		/// <param name="scriptState">Состояние сценария</param>
		public TypicalReglamentEditorActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState)
			: base(scriptState)
		{
		}

		/// <summary>Идентификатор типового регламента, подлежащего редактированию</summary>
		[ActivityParameter(AlternativeName = "ИдентификаторТиповогоРегламента")]
		public NumberWrapper TypicalReglamentID { get; set; }

		/// <summary>Режим работы ViewModel (добавление или редактирование)</summary>
		[ActivityParameter(AlternativeName = "РежимРаботы")]
		public NumberWrapper EditMode { get; set; }

		/// <summary>Получение представления для фазы редактирования типового регламента</summary>
		/// <returns>Фаза редактирования типового регламента</returns>
		protected override IView OnGetView()
		{
			return new TypicalReglamentEditorWindow();
		}

		/// <summary>Получение ViewModel для фазы редактирования типового регламента</summary>
		/// <returns>ViewModel редактирования типового регламента</returns>
		protected override IViewModel OnGetViewModel()
		{
			// Zero means no stored routine: with Add mode it opens a blank one, and a missing or
			// null scenario parameter falls back to it.
			var InTypicalReglamentId = 0m;
			if (TypicalReglamentID != null && !TypicalReglamentID.IsNull)
				InTypicalReglamentId = TypicalReglamentID.Value.Value;
			
			// Without an EditMode parameter the window opens for editing; a supplied number is
			// cast straight to ViewModelEditMode with no range check.
			ViewModelEditMode InEditMode = ViewModelEditMode.Edit;
			if (EditMode != null && !EditMode.IsNull)
				InEditMode = (ViewModelEditMode)Convert.ToInt32(EditMode.Value.Value);

			// The ID is passed as a decimal, matching the decimal ID the routine object is loaded
			// by.
			return new TypicalReglamentEditorViewModel(this, InTypicalReglamentId, InEditMode);
		}
	}
}

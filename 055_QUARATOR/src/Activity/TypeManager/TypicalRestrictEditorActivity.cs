using System;
using QUARATOR.Core;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.TypeManager;
using QUARATOR.View.TypeManager;

namespace QUARATOR.Activity.TypeManager
{
	/// <summary>Активность редактирования/удаления типового ограничения</summary>
	public class TypicalRestrictEditorActivity : RBasePhaseActivity
	{
		/// <summary>Конструктор "по умолчанию" для использования в сценариях</summary>
		/// <param name="scriptState">Состояние сценария</param>
		public TypicalRestrictEditorActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState)
			: base(scriptState)
		{
		}

		/// <summary>Идентификатор типового ограничения, подлежащего редактированию</summary>
		[ActivityParameter(AlternativeName = "ИдентификаторТиповогоОграничения")]
		public NumberWrapper TypicalRestrictID { get; set; }

		/// <summary>Режим работы ViewModel (добавление или редактирование)</summary>
		[ActivityParameter(AlternativeName = "РежимРаботы")]
		public NumberWrapper EditMode { get; set; }

		/// <summary>Получение представления для фазы редактирования типового ограничения</summary>
		/// <returns>Фаза редактирования типового ограничения</returns>
		protected override IView OnGetView()
		{
			return new TypicalRestrictEditorWindow();
		}

		/// <summary>Получение ViewModel для фазы редактирования типового ограничения</summary>
		/// <returns>ViewModel редактирования типового ограничения</returns>
		protected override IViewModel OnGetViewModel()
		{
			// The variable name mentions a routine, yet it holds the restriction ID; 0 is used
			// when the parameter is missing or null.
			var InTypicalReglamentId = 0L;
			// Converted to long because the restriction view model takes a long, unlike the
			// decimal the routine editor takes.
			if (TypicalRestrictID != null && !TypicalRestrictID.IsNull)
				InTypicalReglamentId = Convert.ToInt64(TypicalRestrictID.Value.Value);

			// Without an EditMode parameter the window opens for editing; a supplied number is
			// cast to ViewModelEditMode as is.
			ViewModelEditMode InEditMode = ViewModelEditMode.Edit;
			if (EditMode != null && !EditMode.IsNull)
				InEditMode = (ViewModelEditMode)Convert.ToInt32(EditMode.Value.Value);

			return new TypicalRestrictEditorViewModel(this, InTypicalReglamentId, InEditMode);
		}
	}
}

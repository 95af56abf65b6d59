/*
 * Backs the legal-entity unit view and view model, exposing the unit's input and output
 * parameters. It resolves the unit id and the edit mode from those parameters or from the script's
 * operation documents. The delete variant only presets the working-mode value to 2 in its
 * constructor.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Legal.Applications.ViewModels;
using QUARATOR.Legal.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Legal.Applications.Activities
{
	public class RLegalUnitActivity : RBasePhaseActivity
	{
		public RLegalUnitActivity(IScriptState scriptState)
			: base(scriptState)
		{
		}

		protected override IView OnGetView()
		{
			return new RLegalUnitView();
		}

		protected override IViewModel OnGetViewModel()
		{
			return new RLegalUnitViewModel(this);
		}

		/// <summary>
		/// Код подразделения
		/// </summary>
		public decimal UnitId
		{
			// With no operation documents the id comes from LegalUnitId, where null gives 0.
			// Otherwise the first document's primary object id is used, even when the parameter is
			// set.
			get { return ScriptState.OperationDocuments.Count == 0 ? (LegalUnitId.Value == null ? 0 : LegalUnitId.Value.Value) : ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID; }
		}

		/// <summary>
		/// [In] Режим работы.
		/// </summary>
		[ActivityParameter(AlternativeName = "РежимРаботы")]
		public NumberWrapper WorkingModeParam { get; set; }

		/// <summary>
		/// [In] Режим работы.
		/// </summary>
		public ViewModelEditMode WorkingMode
		{
			get
			{
				// A null parameter is treated as 0 before the cast to ViewModelEditMode.
				var workingMode = (ViewModelEditMode)(WorkingModeParam.Value == null ? 0 : (int)WorkingModeParam.Value);

				switch (workingMode)
				{
					// Create and ReadOnly are returned unchanged; any other value, including 0, is
					// resolved in the default branch.
					case ViewModelEditMode.Create:
					case ViewModelEditMode.ReadOnly:
						return workingMode;
					// Edit is chosen only when there is exactly one operation document and its
					// primary object type id equals 99; every other case gives Direct.
					default:
						// Если режим работы неопределенный или Direct
						return ScriptState.OperationDocuments.Count == 1 && (decimal)ScriptState.OperationDocuments[0].PrimaryObjectTypeID == 99 ? ViewModelEditMode.Edit : ViewModelEditMode.Direct;
				}
			}
		}

		/// <summary>
		/// Параметр - идентификатор создаваемой организации
		/// </summary>
		[ActivityParameter(AlternativeName = "КодПодразделения")]
		public NumberWrapper LegalUnitId
		{
			get;
			set;
		}

		/// <summary>
		/// [Out] Код новой организации
		/// </summary>
		[ActivityParameter(AlternativeName = "ВыходКодПодразделения")]
		public NumberWrapper OutLegalUnitId
		{
			get;
			set;
		}


		/// <summary>
		/// Отчет для договоров
		/// </summary>
		[ActivityParameter(AlternativeName = "ОтчетДляДоговоров")]
		public StringWrapper AgreeReportName
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Активность для удаления подразделений юр. лиц
	/// </summary>
	public class RLegalUnitDeleteActivity : RLegalUnitActivity
	{
		public RLegalUnitDeleteActivity(IScriptState scriptState)
			: base(scriptState)
		{
			// Presets the raw working-mode value 2 at construction, so WorkingMode resolves from
			// it unless the parameter is assigned again.
			WorkingModeParam = new NumberWrapper(2);
		}
	}
}

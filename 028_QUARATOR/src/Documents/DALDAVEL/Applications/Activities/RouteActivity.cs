using System.Collections.Generic;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.BankOperation;
using Quarator.Core.PropertyBag;
using QUARATOR.Documents.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Documents.DALDAVEL.Applications.Activities
{
	/// <summary>
	/// Этап действий с Маршрутом контроля
	/// </summary>
    public class RouteActivity : RBasePhaseActivity
    {
		/// <summary>
		/// Конструктор
		/// </summary>
		public RouteActivity(IScriptState scriptState)
			: base(scriptState)
		{

		}

		/// <summary>
		/// Режим работы этапа (Параметр "РежимРаботы")
		/// </summary>
		[ActivityParameter(AlternativeName = "РежимРаботы")]
		public NumberWrapper WorkingModeParam { get; set; }

		/// <summary>
		/// Режим работы этапа
		/// </summary>
		public ViewModelEditMode WorkingMode 
		{
			get
			{
				ViewModelEditMode _workingMode;
				// Any non-None mode, including Create or View, is collapsed to Edit, so the window
				// only ever sees Edit or None.
				_workingMode = (WorkingModeParam.Value != null) ? (ViewModelEditMode)WorkingModeParam.Value.Value : ViewModelEditMode.None;
				if (_workingMode != ViewModelEditMode.None)
					return ViewModelEditMode.Edit;
				else
					return _workingMode;
			}
		}

		/// <summary>
		/// Идентификатор документа (Параметр "ИдДокумента")
		/// </summary>
		[ActivityParameter(AlternativeName = "ИдДокумента")]
		public NumberWrapper DocumentIdParam { get; set; }

		/// <summary>
		/// Идентификатор документа
		/// </summary>
		public decimal? DocumentId
		{
			get
			{
				return DocumentIdParam.Value;
			}
			set
			{
				DocumentIdParam.Value = value;
			}
		}
			
		/// <summary>
		/// Тип документа (Параметр "ТипДокумента")
		/// </summary>
		[ActivityParameter(AlternativeName = "ТипДокумента")]
		public NumberWrapper DocumentTypeParam { get; set; }

		/// <summary>
		/// Тип документа
		/// </summary>
		public decimal? DocumentType
		{
			get
			{
				return DocumentTypeParam.Value;
			}
			set
			{
				DocumentTypeParam.Value = value;
			}
		}

		/// <summary>
		/// Подразделение регистрации (Параметр "ПодразделениеРегистрации")
		/// </summary>
		[ActivityParameter(AlternativeName = "ПодразделениеРегистрации")]
		public NumberWrapper RegistryOwidParam { get; set; }

		/// <summary>
		/// Подразделение регистрации
		/// </summary>
		public decimal? RegistryOwid
		{
			get
			{
				return RegistryOwidParam.Value;
			}
			set
			{
				RegistryOwidParam.Value = value;
			}
		}

		/// <summary>
		/// Режим выборки (Параметр "РежимВыборки")
		/// </summary>
		[ActivityParameter(AlternativeName = "РежимВыборки")]
		public NumberWrapper SelectModeParam { get; set; }

		/// <summary>
		/// Режим выборки
		/// </summary>		
		public SelectedModes SelectMode
		{
			get
			{
				// An unset parameter maps to the SelectedModes value 0.
				return (SelectedModes)(SelectModeParam.Value ?? 0);
			}
		}

		/// <summary>
		/// Перед стартом выполнения деятельности
		/// </summary>
		/// <param name="activityParameters">Параметры</param>
		protected override void OnStarting(IActivityParameters activityParameters)
		{
			try
			{
				// If any one of the three object parameters is missing, all three are overwritten
				// from the operation document, including any that were set explicitly.
				if ((DocumentId == null || DocumentType == null || RegistryOwid == null))
				{
					// Exactly one operation document is required when falling back; zero documents
					// or several documents both raise OPERDOC004.
					if (this.ScriptState.OperationDocuments.Count != 1)
					{
						throw new QUARATOR.Common.RGeneralException("OPERDOC004", this.ScriptState.OPID.ToString());
					}

						//Извлекаем информацию об объекте
					this.DocumentId = (this.ScriptState.OperationDocuments[0] as IDraftOperationDocument).PrimaryObjectID;					
					this.DocumentType = this.ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
					this.RegistryOwid = (this.ScriptState.OperationDocuments[0] as IDraftOperationDocument).PrimaryObjectDivisionID;

					// The document itself may lack an id, type or division, so the values are
					// checked again after being copied.
					if ((DocumentId == null || DocumentType == null || RegistryOwid == null))
					{
						//Если параметры объекта не заданы, то выбрасываем исключение					
						throw new QUARATOR.Common.RGeneralException("Не задан ID или тип владельца маршрута или подразделение регистрации владельца маршрута");
					}

				}
			
				base.OnStarting(activityParameters);
			}
			catch (QUARATOR.Common.RGeneralException ex)
			{
				this.ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
				this.Terminate();
			}
		}

		protected override IView OnGetView()
		{
			return new QUARATOR.Documents.DALDAVEL.Presentation.RouteView();
		}

		protected override IViewModel OnGetViewModel()
		{
			return new RouteViewModel(this);
		}
	}
}

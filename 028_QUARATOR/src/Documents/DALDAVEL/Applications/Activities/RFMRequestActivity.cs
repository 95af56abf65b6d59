using System.Collections.Generic;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;
using QUARATOR.View.Core;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Document;
using QUARATOR.Business.Payment;
using QUARATOR.Documents.DALDAVEL.Presentation;
using QUARATOR.Documents.DALDAVEL.Applications.ViewModels;
using QUARATOR.Business.BankOperation;
using Quarator.Core.PropertyBag;

namespace QUARATOR.Documents.DALDAVEL.Applications.Activities
{
	/// <summary>
	/// Этап по вызову окна заявки на проверку соотв-я поиск.клиента
	/// </summary>
	public class RFMRequestActivity : RBasePhaseActivity
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		public RFMRequestActivity(IScriptState scriptState)
			: base(scriptState)
		{ }

		/// <summary>
		/// Режим работы этапа (Параметр "РежимРаботы")
		/// </summary>
		[ActivityParameter(AlternativeName = "РежимРаботы")]
		public NumberWrapper WorkingModeParam { get; set; }

		/// <summary>
		/// Режим работы этапа
		/// </summary>
		public int WorkingMode 
		{
			get
			{
				// Casting the nullable value throws when the parameter is unset, and a fractional
				// value is truncated toward zero (for example, 2.7 becomes 2).
				return (int)WorkingModeParam.Value;
			}
		}

		/// <summary>
		/// Идентификатор заявки на для РФМ клиента (Параметр "ИдЗапроса")
		/// </summary>
		[ActivityParameter(AlternativeName = "ИдЗапроса")]
		public NumberWrapper DocumentIdParam { get; set; }

		/// <summary>
		/// Идентификатор заявки на для РФМ клиента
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
		/// Имя отчёта поиска клиента (Параметр "ОтчетПоискаКлиента")
		/// </summary>
		[ActivityParameter(AlternativeName = "ОтчетПоискаКлиента")]
		public StringWrapper ReportNameParam { get; set; }

		/// <summary>
		/// Имя отчёта поиска клиента
		/// </summary>
		/// <remarks>Имя отчёта по-умолчанию. Если не задано - RFMFindClient</remarks>
		public string ReportName
		{
			get
			{
				if (string.IsNullOrEmpty(ReportNameParam.Value))
				{
					return "RFMFindClient";
				}
				else
				{
					return ReportNameParam.Value;
				}
			}
		}

		/// <summary>
		/// Тип докуемента
		/// </summary>
		public long DocumentType
		{
			get
			{
				// This document type is fixed for this step and cannot be set through a parameter.
				return 970L;
			}
		}

		/// <summary>
		/// Перед стартом выполнения деятельности
		/// </summary>
		/// <param name="activityParameters">Параметры</param>
		protected override void OnStarting(IActivityParameters activityParameters)
		{
			ViewModelEditMode wMode = (ViewModelEditMode)WorkingMode;
			try
			{
				//Проверяем корректность параметра "ИдЗапроса" в случаи ПРОСМОТРА, РЕДАКТИРОВАНИЯ и УДАЛЕНИЯ
				if (wMode != ViewModelEditMode.Create)
				{
					// The missing-id check applies only when the operation carries no documents;
					// with exactly one, the id is taken from that document further down.
					if (this.ScriptState.OperationDocuments.Count == 0)
					{
						//Если ID запроса не задан, то выбрасываем исключение
						if (!this.DocumentId.HasValue)
							throw new QUARATOR.Common.RGeneralException("Не задан ID документа");
					}
				}

				// This runs in every mode, including Create, so an operation with two or more
				// documents is always rejected.
				if (this.ScriptState.OperationDocuments.Count > 1)
				{
					throw new QUARATOR.Common.RGeneralException("OPERDOC004", this.ScriptState.OPID.ToString());
				}

				if (wMode != ViewModelEditMode.Create)
				{
					if (this.ScriptState.OperationDocuments.Count == 1)
					{
						// An explicit "ИдЗапроса" parameter takes priority over the operation
						// document's id.
						if (!this.DocumentId.HasValue)
							this.DocumentId = (this.ScriptState.OperationDocuments[0] as IDraftOperationDocument).PrimaryObjectID;
					}
				}

				// The base start runs only after all checks pass; on failure the errors are
				// recorded and the step is terminated instead of throwing.
				base.OnStarting(activityParameters);
			}
			catch (RGeneralException ex)
			{
				this.ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
				this.Terminate();
			}
		}

		protected override IView OnGetView()
		{
			return new RFMRequestView();
		}

		protected override IViewModel OnGetViewModel()
		{
			return new RFMRequestViewModel(this);
		}
	}
}

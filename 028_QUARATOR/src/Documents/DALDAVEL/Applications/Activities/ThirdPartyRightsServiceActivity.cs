using QUARATOR.Core;
using QUARATOR.Business.Document;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.Business.Client;
using QUARATOR.Business.Bank;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Documents.DALDAVEL.Applications.Activities
{
	/// <summary>
	/// Базовая сервисная деятельность для работы с разрешениями/распоряжениями физлицам, имеющим право на распоряжение ДС Доверителя
	/// </summary>
	public class ThirdPartyRightsServiceActivity : RBaseEditableVisualActivity, IThirdPartyRightsActivity
	{
		/// <summary>
		/// Режим работы окна
		/// </summary>
		public ViewModelEditMode WorkingMode
		{
			get;
			set;
		}

		/// <summary>
		/// Идентификатор разрешения/распоряжения
		/// </summary>
		public decimal? DocumentId
		{
			get;
			set;
		}

		/// <summary>
		/// Разрешение/распоряжение
		/// </summary>
		public IDocument Document
		{
			get;
			protected set;
		}

		/// <summary>
		/// Владелец
		/// </summary>
		public IClient Owner
		{
			get;
			set;
		}

		/// <summary>
		/// Перед стартом выполнения деятельности
		/// </summary>
		/// <param name="parameters">Параметры</param>
		protected override void OnStarting(IActivityParameters parameters)
		{
			// The base start runs first, so WorkingMode and DocumentId must already be set by the
			// time it returns.
			base.OnStarting(parameters);
			if (WorkingMode != ViewModelEditMode.Create)
			{
				// Outside Create mode, either an id or a loaded Document is enough to continue.
				if (!DocumentId.HasValue && Document == null)
				{
					throw new RGeneralException("ИД Доверенности не задан");
				}
			}
		}
	}
}

using System;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Documents.DALDAVEL.Presentation;
using QUARATOR.Documents.DALDAVEL.Applications.ViewModels;
using QUARATOR.Business.Document;
using QUARATOR.Business.Client;
using QUARATOR.Common;
using QUARATOR.Business.Agree;

namespace QUARATOR.Documents.DALDAVEL.Applications.Activities
{
	/// <summary>
	/// Деятельность создания/удаления распоряжения-доверенности на обслуживание счета
	/// </summary>
	/// <remarks>
	/// Инварианты доступных видов деятельности
	/// Рабочие места: "М/з Нотариусу"
	/// Виды работ со счетом: "Закрытие счета", "Переуступка ДС", "Распоряжение по счету"
	/// Инварианты доступных видов деятельности:
	/// 1) "Создание доверенности"
	/// 2) "Удаление доверенности"
	/// </remarks>
	public class LegalTrustActivity : ThirdPartyRightsActivity, ILegalTrustEditActivity
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		public LegalTrustActivity(IScriptState scriptState)
			: base(scriptState) { }

		/// <summary>
		/// Получить (или создать окно для деятельности
		/// </summary>
		protected override IView OnGetView()
		{
			return new LegalTrustView();
		}

		/// <summary>
		/// ВьюМодель
		/// </summary>
		LegalTrustViewModel m_ViewModel = null;

		/// <summary>
		/// Получить (или создать) ViewModel для деятельности
		/// </summary>
		protected override IViewModel OnGetViewModel()
		{
			// The view model is created once and cached, so the OnStarting check and later calls
			// all see the same instance.
			if(m_ViewModel == null)
				m_ViewModel = new LegalTrustViewModel(this);

			return m_ViewModel;
		}

		/// <summary>
		/// Перед стартом выполнения деятельности
		/// </summary>
		/// <param name="activityParameters">Параметры</param>
		protected override void OnStarting(IActivityParameters activityParameters)
		{
			// Вызов метода родительского класса
			base.OnStarting(activityParameters);

			// This runs after the base start; a null ViewModel here means the base start did not
			// obtain one.
			if (this.ViewModel == null)
			{
				throw new RGeneralException("Не задана ViewModel для деятельности LegalTrustActivity");
			}
		}

		protected override RObjectStandardTypes GetOwnerType()
		{
			return RObjectStandardTypes.CurrentTransaction;
		}

		#region ActivityParameters

		#region IN-параметры
		/// <summary>
		/// Входящий параметр. Идентификатор договора
		/// </summary>
		[ActivityParameter(AlternativeName = "ИдДоговора")]
		protected NumberWrapper AgreeIdProperty
		{
			get;
			set;
		}

		public IBaseAgree Agree
		{
			get
			{
				// Если пришел null
				if (AgreeIdProperty.Value == null)
					return null;
				
				// Every read loads the agreement again from the id; nothing is cached.
				return ThirdPartyRightsHelper.GetAgreement(AgreeIdProperty.Value.Value);
			}
			set
			{
				// This is read-only by design: the value always comes from the "ИдДоговора"
				// parameter, and assigning it throws.
				throw new NotImplementedException("В рамках этапа установка значения свойству-обертке не предусматривается, в этом режиме источник данных - параметр этапа ИдДоговора");
			}
		}

		/// <summary>
		/// Входящий параметр. Дата окончания действия документа. Заполняется тольок на этапе подтверждения доверенности УК
		/// </summary>
		[ActivityParameter(AlternativeName = "ДатаОкончанияДействия")]
		protected DateWrapper DocumentFinishDateProperty
		{
			get;
			set;
		}

		public DateTime? DocumentFinishDate
		{
			get
			{
				return DocumentFinishDateProperty.Value;
			}
			set
			{
				DocumentFinishDateProperty.Value = value;
			}
		}

		/// <summary>
		/// Входящий параметр. Клиент
		/// </summary>
		[ActivityParameter(AlternativeName = "ИдКлиента")]
		protected NumberWrapper ClientIdProperty
		{
			get;
			set;
		}

		public INatural Client
		{
			get 
			{
				// Если пришел null
				if (ClientIdProperty.Value == null)
					return null;

				// The client is looked up again on every access from "ИдКлиента".
				return ThirdPartyRightsHelper.GetThirdParty(ClientIdProperty.Value.Value);
			}
			set
			{
				throw new NotImplementedException("В рамках этапа установка значения свойству-обертке не предусматривается, в этом режиме источник данных - параметр этапа ИдКлиента");
			}
		}
		#endregion
		#endregion
	}
}

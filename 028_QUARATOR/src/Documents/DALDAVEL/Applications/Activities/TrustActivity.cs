using System;
using System.Collections.Generic;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Document;
using QUARATOR.Business.Client;
using QUARATOR.Business.Agree;
using QUARATOR.Common;
using QUARATOR.Documents.DALDAVEL.Presentation;
using QUARATOR.Documents.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Documents.DALDAVEL.Applications.Activities
{
	/// <summary>
	/// Работа с Доверенностью
	/// </summary>
	public class TrustActivity : ThirdPartyRightsActivity
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		public TrustActivity(IScriptState scriptState)
			: base(scriptState) { }

		/// <summary>
		/// Получить (или создать) окно для деятельности
		/// </summary>
		protected override IView OnGetView()
		{
			return new TrustView();
		}

		/// <summary>
		/// Получить (или создать) ViewModel для деятельности
		/// </summary>
		protected override IViewModel OnGetViewModel()
		{
			return new TrustViewModel(this);
		}

		/// <summary>
		/// Перед стартом выполнения деятельности
		/// </summary>
		/// <param name="activityParameters">Параметры</param>
		protected override void OnStarting(IActivityParameters activityParameters)
		{
			//Вызов метода родительского класса
			base.OnStarting(activityParameters);

			//Проверка корректности значения ИД типа документа
			if (WorkingMode == ViewModelEditMode.Create)
			{
				// Create mode needs the "ТипДокумента" parameter; in the other modes it may be
				// empty.
				if (this.DocumentTypeID == null)
				{
					throw new RGeneralException("При создании документа представителя клиента не задан ИД типа документа");
				}
			}
		}

		/// <summary>
		/// Входящий параметр "ДляТретьихЛиц"
		/// </summary>
		[ActivityParameter(AlternativeName = "ДляТретьихЛиц")]
		protected BoolWrapper InFavourOfThirdPartyProperty
		{
			get;
			set;
		}
 
		/// <summary>
		/// Входящий параметр "ДляТретьихЛиц"
		/// </summary>
		public bool? InFavourOfThirdParty
		{
			get
			{
				return InFavourOfThirdPartyProperty.Value;
			}
			set
			{
				InFavourOfThirdPartyProperty.Value = value;
			}
		}

		List<IBaseAgree> m_AgreeList = new List<IBaseAgree>();

		/// <summary>
		/// Входящий параметр "СписокИДДоговоров"
		/// </summary>
		[ActivityParameter(AlternativeName = "СписокИДДоговоров")]
		protected StringWrapper AgreeIdListProperty
		{
			get;
			set;
		}

		/// <summary>
		/// Входящий параметр "СписокИДДоговоров"
		/// </summary>
		public List<IBaseAgree> AgreeList
		{
			get
			{
				// Every read re-parses "СписокИДДоговоров", so a list assigned through the setter
				// is not returned by the next get.
				m_AgreeList = ThirdPartyRightsHelper.GetAgreementsFromList(AgreeIdListProperty.Value);
				return m_AgreeList;
			}
			set
			{
				m_AgreeList = value;
			}
		}

		List<INatural> m_ClientList = new List<INatural>();

		/// <summary>
		/// Входящий параметр "СписокИДКлиентов"
		/// </summary>
		[ActivityParameter(AlternativeName = "СписокИДКлиентов")]
		protected StringWrapper ClientIdListProperty
		{
			get;
			set;
		}

		/// <summary>
		/// Входящий параметр "СписокИДКлиентов"
		/// </summary>
		public List<INatural> ClientList
		{
			get
			{
				// Each access rebuilds the list from the "СписокИДКлиентов" string, so the
				// setter's value is not kept.
				m_ClientList = ThirdPartyRightsHelper.GetThirdPartiesFromList(ClientIdListProperty.Value);
				return m_ClientList;
			}
			set
			{
				m_ClientList = value;
			}
		}

		/// <summary>
		/// Входящий параметр "АвтоПодтверждение"
		/// </summary>
		[ActivityParameter(AlternativeName = "АвтоПодтверждение")]
		protected BoolWrapper AutoConfirmProperty
		{
			get;
			set;
		}

		/// <summary>
		/// Входящий параметр "АвтоПодтверждение"
		/// </summary>
		public bool? AutoConfirm
		{
			get
			{
				return AutoConfirmProperty.Value;
			}
			set
			{
				AutoConfirmProperty.Value = value;
			}
		}

		/// <summary>
		/// Входящий параметр "ТипДокумента"
		/// </summary>
		[ActivityParameter(AlternativeName = "ТипДокумента")]
		protected NumberWrapper DocumentTypeIDProperty
		{
			get;
			set;
		}

		/// <summary>
		/// Входящий параметр "ТипДокумента"
		/// </summary>
		public decimal? DocumentTypeID
		{
			get
			{
				return DocumentTypeIDProperty.Value;
			}
			set
			{
				DocumentTypeIDProperty.Value = value;
			}
		}

		/// <summary>
		/// Входящий параметр "ДатаОкончанияДействия"
		/// </summary>
		[ActivityParameter(AlternativeName = "ДатаОкончанияДействия")]
		protected DateWrapper DocumentFinishDateProperty
		{
			get;
			set;
		}

		/// <summary>
		/// Входящий параметр "ДатаОкончанияДействия"
		/// </summary>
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

		protected override RObjectStandardTypes GetOwnerType()
		{
			// Trusts and testaments share this owner type; LegalTrustActivity uses
			// CurrentTransaction instead.
			return RObjectStandardTypes.TrustManagement;
		}
	}
}

/*
 * Runs a phase that shows the testament window over a TestamentViewModel and gives it the
 * agreements, clients and auto-confirm flag received as phase parameters. The agreement and client
 * lists arrive as ID strings. ThirdPartyRightsHelper turns them into business objects each time
 * AgreeList or ClientList is read. The owner type reported to the base class is trust management.
 */
using System.Collections.Generic;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Document;
using QUARATOR.Business.Client;
using QUARATOR.Business.Agree;
using QUARATOR.Documents.DALDAVEL.Presentation;
using QUARATOR.Documents.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Documents.DALDAVEL.Applications.Activities
{
	public class TestamentActivity : ThirdPartyRightsActivity
	{
		public TestamentActivity(IScriptState scriptState)
			: base(scriptState) { }

		protected override IView OnGetView()
		{
			return new TestamentView();
		}

		protected override IViewModel OnGetViewModel()
		{
			// A new view model is built on every call, and no instance is kept in a field.
			return new TestamentViewModel(this);
		}

		protected override RObjectStandardTypes GetOwnerType()
		{
			return RObjectStandardTypes.TrustManagement;
		}

		/// <summary>
		/// Only AgreeList touches this field, and its getter always replaces it before returning.
		/// </summary>
		List<IBaseAgree> m_AgreeList = new List<IBaseAgree>();

		/// <summary>
		/// Идентификаторы договоров, по которым оформляется разрешение
		/// </summary>
		[ActivityParameter(AlternativeName = "СписокИДДоговоров")]
		protected StringWrapper AgreeIdListProperty
		{
			get;
			set;
		}

		/// <summary>
		/// Договоры (связанные), по которым подтверждаются права
		/// </summary>
		public List<IBaseAgree> AgreeList
		{
			get
			{
				// The ID string is resolved again on every read, so a list assigned through the
				// setter is lost on the next get.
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
		/// Идентификаторы клиентов, для которых предоставляются права
		/// </summary>
		[ActivityParameter(AlternativeName = "СписокИДКлиентов")]
		protected StringWrapper ClientIdListProperty
		{
			get;
			set;
		}

		/// <summary>
		/// Представители, получающие права
		/// </summary>
		public List<INatural> ClientList
		{
			get
			{
				// As with AgreeList, each read rebuilds the list from the client ID string and
				// discards any list set earlier.
				m_ClientList = ThirdPartyRightsHelper.GetThirdPartiesFromList(ClientIdListProperty.Value);
				return m_ClientList;
			}
			set
			{
				m_ClientList = value;
			}
		}

		/// <summary>
		/// Признак необходимости автоподтверждения - работа по шаблонам
		/// </summary>
		[ActivityParameter(AlternativeName = "АвтоПодтверждение")]
		protected BoolWrapper AutoConfirmProperty
		{
			get;
			set;
		}

		/// <summary>
		/// Режим необходимости автоподтверждения - работа по шаблонам
		/// </summary>
		public bool? AutoConfirm
		{
			get
			{
				// The nullable flag is passed through unchanged, so null stays distinct from
				// false.
				return AutoConfirmProperty.Value;
			}
			set
			{
				AutoConfirmProperty.Value = value;
			}
		}

	}
}

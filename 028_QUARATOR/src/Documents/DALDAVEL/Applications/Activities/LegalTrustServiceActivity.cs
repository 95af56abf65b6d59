using System;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Client;
using QUARATOR.Business.Document;
using QUARATOR.Business.Bank;
using QUARATOR.Documents.DALDAVEL.Presentation;
using QUARATOR.Documents.DALDAVEL.Applications.ViewModels;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;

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
	public class LegalTrustServiceActivity : ThirdPartyRightsServiceActivity,
		ILegalTrustEditServiceActivity
	{
		/// <summary>
		/// Доверенность Банка
		/// </summary>
		public ILegalTrust Trust
		{
			get
			{
				// This returns null when Document is not an ILegalTrust.
				return Document as ILegalTrust;
			}
			set
			{
				Document = value;
			}
		}

		/// <summary>
		/// Договор
		/// </summary>
		public IBaseAgree Agree
		{
			get;
			set;
		}

		/// <summary>
		/// Дата окончания действия документа
		/// </summary>
		public DateTime? DocumentFinishDate
		{
			get;
			set;
		}

		/// <summary>
		/// Клиент
		/// </summary>
		public INatural Client
		{
			get;
			set;
		}

		/// <summary>
		/// Получить (или создать окно для деятельности)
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
			// The view model is cached after the first call, so a Trust or WorkingMode set later
			// no longer changes which constructor was used.
			if (m_ViewModel == null)
			{
				// Если документ задан и на форме не создание, то оформление моделью документа
				if (WorkingMode != ViewModelEditMode.Create
					&& Trust != null)
					m_ViewModel = new LegalTrustViewModel(this, Trust as RLegalTrust);
				else
					m_ViewModel = new LegalTrustViewModel(this);

				// Проставляем признак привязки работы с моделью к конечному сервису деятельности
				m_ViewModel.IsServiceActivityMode = true;
			}

			return m_ViewModel;
		}

		public ILegalTrust GetTrustReadyForSave()
		{
			LegalTrustViewModel viewModel = ViewModel as LegalTrustViewModel;
			// This assumes the view model is a LegalTrustViewModel; otherwise viewModel is null
			// and the property access throws.
			return viewModel.Trust;
		}
	}
}

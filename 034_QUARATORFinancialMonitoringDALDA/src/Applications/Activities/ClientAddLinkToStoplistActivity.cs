using System;
using System.Collections.Generic;
using QUARATOR.Activity.Core;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels;
using QUARATOR.FinancialMonitoring.DALDAVEL.Presentation;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.BankOperation;
using QUARATOR.Collection;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Core;
using QUARATOR.Goto.Core;
using QUARATOR.Form.Core;
using QUARATOR.Business.Client;
using QUARATOR.Business;
using QUARATOR.Interfaces;
using QUARATOR.FinancialMonitoring;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities
{
	/// <summary>
	/// Добавление связи с записью из стоп-листа
	/// </summary>
	public class ClientAddLinkToStoplistActivity : RBasePhaseActivity
	{

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="scriptState">состояние скрипта</param>
		public ClientAddLinkToStoplistActivity(IScriptState scriptState) : base(scriptState)
		{
		}

		/// <summary>
		/// Идентификатор записи из стоп-листа
		/// </summary>
		[ActivityParameter(AlternativeName = "ИдЗаписиСтопЛиста")] 
		public NumberWrapper StoplistSubjectIdProperty { get; set; }

		/// <summary>
		/// Идентификатор записи из стоп-листа
		/// </summary>
		public Decimal StoplistSubjectId
		{
			// Throws if the parameter has no value; OnStarting checks this before anything reads
			// it.
			get { return StoplistSubjectIdProperty.Value.Value; }
			set { StoplistSubjectIdProperty.Value = value; }
		}

		/// <summary>
		/// Идентификатор клиента
		/// </summary> 
		[ActivityParameter(AlternativeName = "ИдКлиента")] 
		public NumberWrapper ClientIdProperty { get; set; }

		/// <summary>
		/// Идентификатор клиента
		/// </summary>
		public Decimal ClientId
		{
			// Throws if the client id is unset; OnStarting rejects that case first.
			get { return ClientIdProperty.Value.Value; }
			set { ClientIdProperty.Value = value; }
		}


		/// <summary>
		/// Тип клиента
		/// </summary>
		[ActivityParameter(AlternativeName = "ТипКлиента")] 
		public NumberWrapper ClientTypeIdProperty { get; set; }

		/// <summary>
		/// Тип клиента
		/// </summary>
		public Int64 ClientTypeId
		{
			// Decimal is truncated to Int64 here, so a fractional type value loses its fraction.
			get { return (Int64)ClientTypeIdProperty.Value.Value; }
			set { ClientTypeIdProperty.Value = value; }
		}


		/// <summary>
		/// Создание ViewModel'и для работы с данными активности
		/// <returns>ViewModel фазы</returns>
		/// </summary>
		protected override IViewModel OnGetViewModel()
		{
			return new ClientAddLinkToStoplistViewModel(this);
		}

		/// <summary>
		/// Создание визуального представления
		/// <returns>Визуальное представление</returns>
		/// </summary>
		protected override IView OnGetView()
		{
			return new ClientAddLinkToStoplistView();
		}

		/// <summary>
		/// Вызывается при запуске этапа
		/// <param name="activityParameters">Параметры активности</param>
		/// </summary>
		protected override void OnStarting(IActivityParameters activityParameters)
		{
			try
			{
                // All three ids are required; the getters above dereference .Value and would throw
                // on a missing one.
                if (!StoplistSubjectIdProperty.Value.HasValue || !ClientIdProperty.Value.HasValue || !ClientTypeIdProperty.Value.HasValue)
                {
                   throw new RGeneralException("Все параметры должны быть заданы");
                }
			}
			catch (RGeneralException ex)
			{
				// Errors are moved into the script state so the user sees why the phase stopped.
				ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
				Terminate();
			}
			// Runs even after Terminate, so the base start logic always executes.
			base.OnStarting(activityParameters);
		}
}
}

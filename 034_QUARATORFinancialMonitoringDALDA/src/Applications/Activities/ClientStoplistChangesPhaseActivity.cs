using System;
using QUARATOR.Activity.Core;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels;
using QUARATOR.FinancialMonitoring.DALDAVEL.Presentation;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Business.Core;
using QUARATOR.Interfaces;
using QUARATOR.Business.Client;
using QUARATOR.Business;
using QUARATOR.FinancialMonitoring;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities
{
	/// <summary>
	/// Phase that loads a natural person's stop-list changes, run inside a criterion or standalone.
	/// </summary>
	public class ClientStoplistChangesPhaseActivity : RBasePhaseActivity
	{
		#region Параметры и свойства
		/// <summary>
		/// Идентификатор клиента
		/// </summary> 
		[ActivityParameter(AlternativeName = "ИдКлиента")] 
		protected NumberWrapper ClientIdProperty { get; set; }

		/// <summary>
		/// Идентификатор клиента
		/// </summary>
		public Decimal? ClientId
		{
			get { return ClientIdProperty.Value; }
		}

		/// <summary>
		/// Свойство "Количество вхождений клиента в стоп-листы", с помощью которого можно получить/изменить значение в ViewModel
		/// </summary>
		[ActivityParameter(AlternativeName = "КоличествоВхожденийВСтопЛисты")] 
		protected NumberWrapper StoplistMatchCountProperty { get; set; }

		/// <summary>
		/// Свойство "Количество вхождений клиента в стоп-листы", с помощью которого можно получить/изменить значение в ViewModel
		/// </summary>
		public Decimal? StoplistMatchCount
		{
			get { return StoplistMatchCountProperty.Value; }
			set { StoplistMatchCountProperty.Value = value; }
		}

		
		#endregion

		#region Конструкторы
		/// <summary>
		/// Конструктор
		/// </summary>
		public ClientStoplistChangesPhaseActivity(IScriptState scriptState) : base(scriptState)
		{
		}
		#endregion

		/// <summary>
		///Создает визуального представления
		///<returns>Визуальное представление</returns>
		/// </summary>
		protected override IView OnGetView()
		{
			return new ClientStoplistChangesView();
		}
		
		/// <summary>
		/// Создание ViewModel'и для работы с данными активности
		/// <returns>ViewModel фазы</returns>
		/// </summary>
		protected override IViewModel OnGetViewModel()
		{
			return new ClientStoplistChangesViewModel(this);
		}
		
		/// <summary>
		/// Инициализация базового класса и параметров завершения.
		/// <param name="parameters">Параметры активности</param>
		/// </summary>
		protected override void OnStarting(IActivityParameters parameters)
		{
			base.OnStarting(parameters);

		  // Unlike the other activities this throws straight out of OnStarting, after
		  // base.OnStarting has already run.
		  if (!ClientId.HasValue)
         {
         	throw new RGeneralException("ИД физического лица не задан!");
         }

		 // Устанавливаем режим запуска этапа в составе критерия
			   ((ClientStoplistChangesViewModel)ViewModel).IsStandaloneActivityMode = false;	
				
         // The client is always fetched as INatural, so only natural persons are handled.
         var natural = RBusinessObjectFactory.Current.GetObject<INatural>(ClientId.Value);
         //Всегда смотрим как выполнена проверка событий - сначала выполняем проверку для текущего поиска, затем для всех остальных
         if (NeedToCheckForStoplistChanges == StoplistCheckForChangedClientOptions.ForCurrentSearchFirstElseForAllOthers)
         {
         	// In this mode the manager is built from the client alone, without the current
         	// operation and phase ids.
         	m_ClientStoplistInfoManager = new RClientStoplistInfoManager(natural);	
         }
         else
         {
         	// The other modes bind the check to the current OPID and PHID.
         	m_ClientStoplistInfoManager = new RClientStoplistInfoManager(natural, ScriptState.OPID, ScriptState.PHID);
         }
         // Устанавливаем режим запуска этапа автономно, чтобы получить из модели нужные параметры
			((ClientStoplistChangesViewModel)ViewModel).IsStandaloneActivityMode = true;	
		   // The view model must be in standalone mode before loading, or it would not return the
		   // needed parameters.
		   var loadDataSuccessful = ((ClientStoplistChangesViewModel)ViewModel).LoadClientStoplistInfo(true, m_ClientStoplistInfoManager);
		 	
		 // On a failed load the errors are dropped and the script stops silently.
		 if (!loadDataSuccessful)
			{
				// Сбрасываем ошибки
				ScriptState.ErrorCollection.Clear(); 
				// Прерываем выполнение скрипта
				Terminate(); 
			}
		}
		
		/// <summary>
		/// Set once per start in OnStarting and passed to the view model's load.
		/// </summary>
		private IClientStoplistInfoManager m_ClientStoplistInfoManager;

		
		/// <summary>
		/// Необходимо ли выполнять проверку событий стоп-листов для всех клиентов без ограниченя для уже проверенных
		/// </summary>
		private StoplistCheckForChangedClientOptions NeedToCheckForStoplistChanges
		{
			get 
			{
				// Reads the user-configured option for how changed clients are checked.
				IStandardCollection optionsCollection = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.USERCOLL_STOPLIST_OPTIONS_FOR_SUBJECT_CHECK_FOR_CHANGE);
				// An empty collection means no option is set; the current-search check is the
				// default.
				if (optionsCollection.Count == 0)
				{
					return StoplistCheckForChangedClientOptions.ForCurrentSearch;
				}
				// Only the first element counts; its Name must parse as an integer or Int32.Parse
				// throws.
				return (StoplistCheckForChangedClientOptions)Int32.Parse(optionsCollection[0].Name);
			}	
		}
	}	
}

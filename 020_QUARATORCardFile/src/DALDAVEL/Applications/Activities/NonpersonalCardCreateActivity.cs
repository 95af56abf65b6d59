using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.OperationEngine.Business;
using QUARATOR.Core.OperationEngine.OperationList;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Interfaces;
using QUARATOR.CardInterfaces;
using QUARATOR.Errors;
using QUARATOR.Errors.Business;
using QUARATOR.Client;
using QUARATOR.Core.Localization;
using System.Data.Common;
using QUARATOR.Core.Settings;
using QUARATOR.Core.Settings.Business;
using QUARATOR.CardFile.DALDAVEL.Presentation;
using QUARATOR.CardFile.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.CardFile.DALDAVEL.Applications.Activities
{
	/// <summary>
	/// Declared without an access modifier, so it is internal to this assembly. It pairs
	/// NonpersonalCardCreateView with NonpersonalCardCreateViewModel.
	/// </summary>
	class NonpersonalCardCreateActivity : RBasePhaseActivity
	{
		/// <summary>
		/// All setup is left to the base phase activity, which receives the script state unchanged.
		/// </summary>
		public NonpersonalCardCreateActivity(IScriptState scriptState)
			: base(scriptState)
		{
		}

		/// <summary>
		/// Возвращает форму для окна фазы активности
		/// </summary>
		/// <returns>Форма фазы активности</returns>
		protected override IView OnGetView()
		{
			// A new view instance is created on every call, so no state is kept between calls.
			return new NonpersonalCardCreateView();
		}

		/// <summary>
		/// Возвращает ViewModel для окна фазы активности
		/// </summary>
		/// <returns>ViewModel для окна фазы активности</returns>
		protected override IViewModel OnGetViewModel()
		{
			// Passing this activity gives the view model access to the public parameters below:
			// count limit, start-date interval, embossed-name rule, branch report, currency and
			// PIN-envelope flags.
			return new NonpersonalCardCreateViewModel(this);
		}

		/// <summary>
		/// Максимально допустимое количество карт, которые можно создать.
		/// </summary>
		[ActivityParameter(AlternativeName = "МаксимальноеЧислоКарт")]
		public NumberWrapper MaxCount { get; set; }

		/// <summary>
		/// Допустимый интервал начала действия карты.
		/// </summary>
		[ActivityParameter(AlternativeName = "ДопустимыйИнтервалНачалаДействия")]
		public NumberWrapper IntervalMonthBeforeStartDate { get; set; }

		/// <summary>
		/// Влияет на правило, по которому получивается эмбоссируемое имя карты по умолчанию.
		/// </summary>
		[ActivityParameter(AlternativeName = "ПравилоДляЭмбоссируемогоИмени")]
		public NumberWrapper CMENRule { get; set; }

		/// <summary>
		///	Имя отчета, вызываемого для получения списка подразделений выдачи.
		/// </summary>
		[ActivityParameter(AlternativeName = "ОтчетДляПолученияПодразделенийВыдачи")]
        public StringWrapper DistributionDepartmentReportName { get; set; }

        /// <summary>
        /// Параметры для вызова отчета для получения списка подразделений выдачи.
        /// </summary>
		[ActivityParameter(AlternativeName = "ПараметрыОтчетаДляПолученияПодразделенийВыдачи")]
        public StringWrapper DistributionDepartmentReportParameters { get; set; }
		/// <summary>
		/// Проверка обязательности валюты.
		/// </summary>
		[ActivityParameter(AlternativeName = "ВалютаОбязательна")]
		public NumberWrapper MandatoryCurrency { get; set; }

        /// <summary>
        /// Признак того, что карты создаются без PIN-конвертов.
        /// </summary>
        [ActivityParameter(AlternativeName = "КартаБезPINКонверта")]
        public BoolWrapper DoNotUseEnvelopePIN { get; set; }

        /// <summary>
        ///  Признак того, что карты создаются без PIN-конвертов по диапазону.
        /// </summary>
        [ActivityParameter(AlternativeName = "ПризнакКартаБезPINКонвертаПоДиапазону")]
        public BoolWrapper DoNotUseEnvelopePINOnCardRange { get; set; }

	}
}

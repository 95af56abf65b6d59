using System;
using System.Linq.Expressions;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Collections;
using QUARATOR.Core.Data;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.FinancialMonitoring
{
	/// <summary>
	/// Флаги проверки по измененному список стоп-листа
	/// </summary>
	public enum StoplistCheckForChangedClientOptions
	{
		/// <summary>
		/// Не проверять
		/// </summary>
		No,
		/// <summary>
		/// Да, с подтверждением при вводе
		/// </summary>
		YesInstantConfirmation,
		/// <summary>
		/// Да, с подтверждением перед выполнением операции
		/// </summary>
		YesDelayedConfirmation
,
		// The options of the check of a changed client that the stop-list phase reads; their codes are not given in the code
		ForCurrentSearch = -23441,
		ForCurrentSearchFirstElseForAllOthers = -23442
	}
    /// <summary>
    /// Флаги проверки клиента в стоп-листе
    /// </summary>
    public enum RStoplistCheckClientFlags
    {
        /// <summary>
        /// Включена
        /// </summary>
        [DisplayString("Включена")]
        On,

        /// <summary>
        /// Выключена
        /// </summary>
        [DisplayString("Выключена")]
        Off
    }
	/// <summary>
	/// Флаги для источника проверки
	/// </summary>
	[Flags]
	public enum RStoplistFlags
	{
		/// <summary>
		/// Разрешено задание диапазонов серий и номеров документов
		/// </summary>
		[DisplayString("Разрешено задание диапазонов серий и номеров документов")]
		CanUseDocumentSeriesAndNumberRange = 1,
		/// <summary>
		/// Наименование субъекта стоп-листа можно не задавать
		/// </summary>
		[DisplayString("Наименование субъекта стоп-листа можно не задавать")]
		IsStoplistSubjectNameNonMandatory = 2,
		/// <summary>
		/// Сохранять историю изменения записей
		/// </summary>
		[DisplayString("Сохранять историю изменения записей стоп-листа")]
		SaveEntryHistory = 4
	}

	/// <summary>
	/// Кого уведомлять об найденной записи в стоп-листе на этапе проверки операции
	/// </summary>
	public enum RStoplistOperPhaseRecipientFlags
	{
		/// <summary>
		/// Определяется системной настройкой
		/// </summary>
		[DisplayString("<Определяется системной настройкой>")]
		NotSet = 0,

		/// <summary>
		/// Предупреждение
		/// </summary>
		[DisplayString("Предупреждение")]
		Warning = 1,

		/// <summary>
		/// Ошибка
		/// </summary>
		[DisplayString("Ошибка")]
		Error = 2,

		/// <summary>
		/// Не проверяется
		/// </summary>
		[DisplayString("Не проверяется")]
		NoValidate = 3
	}

	/// <summary>
	/// Ошибки сервисов
	/// </summary>
	[Flags]
	public enum RStoplistServiceFlags
	{
		/// <summary>
		/// Zero means no check context; the other values are single bits, so several contexts can
		/// be combined, e.g. B1|B3 is 10.
		/// </summary>
		NotSet = 0,
		/// <summary>
		/// При проверке клиента найдена запись в стоп-листе
		/// </summary>
		B0 = 1,
		/// <summary>
		/// При проверке кредитовой стороны в документе
		/// </summary>
		B1 = 2,
		/// <summary>
		/// При проверке дебетовой стороны в документе
		/// </summary>
		B2 = 4,
		/// <summary>
		/// При проверке юрлица
		/// </summary>
		B3 = 8,
		/// <summary>
		/// При проверки в аккредитиве
		/// </summary>
		B4 = 16,
		/// <summary>
		/// При проверке клиента на этапе заключения депозита
		/// </summary>
		B5 = 32,
		/// <summary>
		/// При проверке клиента на этапе заключения кредита
		/// </summary>
		B6 = 64,
		/// <summary>
		/// При проверке клиента на этапе продажи товара
		/// </summary>
		B7 = 128
	}

    /// <summary>
    /// Стратегия проверки стоп-листа
    /// </summary>
    public enum StoplistInfoReadStrategy
    {
        /// <summary>
        /// Текущая
        /// </summary>
        CurrentStrategy,

        /// <summary>
        /// Историческая
        /// </summary>
        HistoricalStrategy
    }
}

using QUARATOR.Core;
using QUARATOR.Business.RoleAccess;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Тип создаваемого субъекта стоп-листа.
    /// </summary>
    public enum StoplistSubjectTypeForCreate
    {
        /// <summary>
        /// Юридическое лицо.
        /// </summary>
        LegalPerson,

        /// <summary>
        /// Физическое лицо.
        /// </summary>
        PhysicalPerson
    }
}

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
	#region WorkingMode

	/// <summary>
	/// Режим работы ViewModel
	/// </summary>
	public enum WorkingModes
	{
        /// <summary>
        /// Непроверенные
        /// </summary>
        ShowUnActualized = 0,

        /// <summary>
        /// Проверенные
        /// </summary>
        ShowActualized = 1,

        /// <summary>
        /// Исключенные
        /// </summary>
        ShowExcluded = 2,

        /// <summary>
		/// Не определен
		/// </summary>
		Undefined = -1,

        // Clients whose check is put off; its code is not given in the code
        PostponedClients = -23302
	}
	#endregion

    /// <summary>
    /// Removed -1, Unaffected 0 and Added 1 match the numbers of the same-named members of
    /// StoplistContentsChanges. Changed (2) exists only there. Because Unaffected is 0, a field
    /// that is never assigned reads as Unaffected.
    /// </summary>
    public enum ClientStoplistMatchAction
    {
        /// <summary>
        /// Удален из стоп-листа.
        /// </summary>
        Removed = -1,

        /// <summary>
        /// Не подлежит формированию.
        /// </summary>
        Unaffected = 0,

        /// <summary>
        /// Новый члена операции в стоп-листе.
        /// </summary>
        Added = 1
    }

    /// <summary>
    /// Состояние содержимого стоп-листа.
    /// </summary>
    public enum StoplistContentsChanges
    {
        /// <summary>
        /// Участник операции был безвозвратно удален.
        /// </summary>
        Removed = -1,

        /// <summary>
        /// Тождественны.
        /// </summary>
        Unaffected = 0,

        /// <summary>
        ///  Участник операции стал новым в стоп-листе.
        /// </summary>
        Added = 1,

        /// <summary>
        /// У участника операции изменилось состояние/данные.
        /// </summary>
        Changed = 2
    }

    /// <summary>
    /// Режимы сохранения стоп-листа.
    /// </summary>
    public enum StopListResultsSaveModes
    {
        /// <summary>
        /// Сохранить всегда.
        /// </summary>
        Save = 1,

        /// <summary>
        /// Сохранить существующий стоп-лист с безвозвратным удалением участника операции, даже если признак Модифицирован(состояние) не активен.
        /// Если член операции - не участник стоплиста, то операция не выполняется.
        /// </summary>
        SavePurge = 2
    }

    /// <summary>
    /// Режимы сохранения данных об участнике стоп-листа.
    /// </summary>
    public enum StoplistSubjectSaveMode
    {
        /// <summary>
        /// Сохранить.
        /// </summary>
        Save,

        /// <summary>
        /// Удалить.
        /// </summary>
        Delete
    }

    /// <summary>
    /// Режимы сохранения стоп-листа.
    /// </summary>
    public enum StoplistSaveMode
    {
        /// <summary>
        /// Сохранить.
        /// </summary>
        Save,

        /// <summary>
        /// Удалить.
        /// </summary>
        Delete
    }
    #region OesClientDefinitionMode

    /// <summary>
    /// Режимы определения и поиска клиента ОЭС.
    /// </summary>
    public enum ClientDefinitionModes
    {
        /// <summary>
        /// Режим установки значения клиента в параметре фазы.
        /// </summary>
        ClientInPhaseParameter,

        /// <summary>
        /// Режим установки начения клиента по идентификатору в операционном документе.
        /// </summary>
        ClientIdOperationalDocument,

        /// <summary>
        /// Режим не определен.
        /// </summary>
        Undefined
    }
	#endregion
}

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities
{
    #region OesSuspectOperationPhaseWorkingMode

    /// <summary>
    /// Режимы работы ViewModel.
    /// </summary>
    public enum OesSuspectOperationPhaseWorkingMode
    {
        /// <summary>
        /// Режим просмотра сообщений текущего филиала.
        /// </summary>
        CurrentFilialMessagesView,

        /// <summary>
        /// Режим просмотра по всему банку.
        /// </summary>
        WholeBankMessagesView,
    }
    #endregion
}
/// <summary>
/// Declared outside any namespace, so this type lives in the global namespace. TerminateAgreement
/// takes the implicit value 2. Because RejectMakeAgreement is 0, an unassigned field of this type
/// reads as a refusal to make an agreement.
/// </summary>
public enum RejectOesPhaseProcessingType
{
	/// <summary>
	/// Отказать в заключении договора.
	/// </summary>
	RejectMakeAgreement = 0,

	/// <summary>
	/// Отказать в выполнении операции.
	/// </summary>
	RejectPerformOperation = 1,

	/// <summary>
	/// Расторгнуть договор.
	/// </summary>
	TerminateAgreement
}

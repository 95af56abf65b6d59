using System;
using QUARATOR.Common;


namespace QUARATOR.Core.OperationEngine.Internal.Service
{
  /// <summary>
  ///   <para>Сервис создания дочерней операции</para>
  /// </summary>
  [RServiceNameAttribute("OPERATION_RUNNER.CreateChildOperations2Z08")]
  internal class RCreateChildBankOperationService : RExecServiceAdapter
  {
    /// <summary>
    ///   <para>Родительская операция</para>
    /// </summary>
    [RServicePropertyAttribute("p_nParentOPID")]
    public Int64 ParentOperationID { get; set; }

    /// <summary>
    ///   <para>Внутренний идентификатор типовой операции</para>
    /// </summary>
    [RServicePropertyAttribute("p_nTypicalOperationID")]
    public Int64 TypicalOperationID { get; set; }
    
    /// <summary>
    ///   <para>Режим копирования фаз родительской операции</para>
    /// </summary>
    [RServicePropertyAttribute("p_nCopyElementsMode")]
    public Int32 CopyElementsMode { get; set; }

    /// <summary>
    ///   <para>Копировать параметры родительской операции</para>
    /// </summary>
    [RServicePropertyAttribute("p_bCopyParameters")]
    public Int32 CopyParameters { get; set; }

    /// <summary>
    ///   <para>Идентификатор ТД дочерней операции</para>
    /// </summary>
    [RServicePropertyAttribute("p_nIDTPSettingMode")]
    public Int64 IDTPSettingMode { get; set; }

    /// <summary>
    ///   <para>Дату операции дочерней</para>
    /// </summary>
    [RServicePropertyAttribute("p_nOperDateMode")]
    public Int32 OperDateMode { get; set; }

    /// <summary>
    ///   <para>Режим установки даты</para>
    /// </summary>
    [RServicePropertyAttribute("p_nShiftOperDate")]
    public Int32 ShiftOperDate { get; set; }

    /// <summary>
    ///   <para>Ссылка из ГД дочерней на ГД родительской</para>
    /// </summary>
    [RServicePropertyAttribute("p_nSaveReferenceToSourceDoc")]
    public Int32 SaveReferenceToSourceDoc { get; set; }

    /// <summary>
    ///   <para>Идентификатор пользователя текущего сеанса</para>
    /// </summary>
    [RServicePropertyAttribute("p_nEMID")]
    public Int64 UserID { get; set; }

    /// <summary>
    ///   <para>Идентификатор рабочего места операции</para>
    /// </summary>
    [RServicePropertyAttribute("p_nOFID")]
    public Int64 WorkplaceID { get; set; }

    /// <summary>
    ///   <para>Владелец операции</para>
    /// </summary>
    [RServicePropertyAttribute("p_nOWID")]
    public Int64 DepartmentID { get; set; }

    /// <summary>
    ///   <para>Создать связь между созданным новым документом и текущим ГД</para>
    /// </summary>
    [RServicePropertyAttribute("p_bLinkOperation")]
    public Int32 LinkOperation { get; set; }

    /// <summary>
    ///   <para>Режим запуска дочернеей ГД</para>
    /// </summary>
    [RServicePropertyAttribute("p_nChildOperationStartMode")]
    public Int32 ChildOperationStartMode { get; set; }

    /// <summary>
    ///   <para>Дочерняя ГД для документов в маркере</para>
    /// </summary>
    [RServicePropertyAttribute("p_bOnlyMarkingDocuments")]
    public Int32 OnlyMarkedDocuments { get; set; }

    /// <summary>
    ///   <para>Режим ожидания завершения всех / хотя бы одной дочерней ГД</para>
    /// </summary>
    [RServicePropertyAttribute("p_nWaitChildOperationMode")]
    public Int32 WaitChildOperationMode { get; set; }
  }
}

using System;
using System.Data;
using QUARATOR.Common;


namespace QUARATOR.Core.OperationEngine.Internal.Service
{
  /// <summary>
  ///   <para>Сервис создания операции</para>
  /// </summary>
  [RServiceNameAttribute("RMON.CreateOperationExNew2")]
  internal class RCreateBankOperationService : RExecServiceAdapter
  {
    /// <summary>
    ///   <para>Флаги операции</para>
    /// </summary>
    [RServicePropertyAttribute("p_nFLAG", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Int32)]
    public Int32 OperationFlags { get; set;}

    /// <summary>
    ///   <para>Состояние операции</para>
    /// </summary>
    [RServicePropertyAttribute("p_nSTAT", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Int32)]
    public Int32 OperationState { get; set; }

    /// <summary>
    ///   <para>AutoStart</para>
    /// </summary>
    [RServicePropertyAttribute("p_nAutoStart", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int32)]
    public Int32 AutoStart { get; set; }

    /// <summary>
    ///   <para>Создавать ГД</para>
    /// </summary>
    [RServicePropertyAttribute("p_nProcessOperDocsOk", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int32)]
    public Int32 ProcessOperationDocumentsWithoutTerminating { get; set; }


    /// <summary>
    ///   <para>Типовой документ ГД</para>
    /// </summary>
    [RServicePropertyAttribute("p_nIDTP", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
    public Int64 TypicalOperationDocumentID { get; set; }

    /// <summary>
    ///   <para>Дата создания</para>
    /// </summary>
    [RServicePropertyAttribute("p_dtOPDT", Direction = ParameterDirection.Output, OutDbType = DbParameterType.DateTime)]
    public DateTime CreationDate { get; set; }

    /// <summary>
    ///   <para>Родительская операция</para>
    /// </summary>
    [RServicePropertyAttribute("p_nPRID")]
    public Int64 ParentOperationID { get; set; }

    /// <summary>
    ///   <para>Внутренний идентификатор типовой операции</para>
    /// </summary>
    [RServicePropertyAttribute("p_nOPTP")]
    public Int64 TypicalOperationID { get; set; }
    
    /// <summary>
    ///   <para>Результат - внутренний идентификатор созданной операции</para>
    /// </summary>
    [RServicePropertyAttribute("p_nOPID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Numeric)]
    public Int64 OperationID { get; set; }

    /// <summary>
    ///   <para>Идентификатор пользователя</para>
    /// </summary>
    [RServicePropertyAttribute("p_nEMID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
    public Int64 UserID { get; set; }

    /// <summary>
    ///   <para>Идентификатор рабочего места</para>
    /// </summary>
    [RServicePropertyAttribute("p_nOFID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
    public Int64 WorkplaceID { get; set; }

    /// <summary>
    ///   <para>Владелец операции</para>
    /// </summary>
    [RServicePropertyAttribute("p_nOWID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
    public Int64 DepartmentID { get; set; }

    /// <summary>
    ///   <para>Дата операционного дня</para>
    /// </summary>
    [RServicePropertyAttribute("p_dtOperDate", Direction = ParameterDirection.Input, OutDbType = DbParameterType.DateTime)]
    public DateTime OperDate { get; set; }
    
    /// <summary>
    ///   <para>Фаза родительской операции</para>
    /// </summary>
    [RServicePropertyAttribute("p_nPHID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int32)]
    public Int32 ParentPhaseNumber { get; set; }
  }
}

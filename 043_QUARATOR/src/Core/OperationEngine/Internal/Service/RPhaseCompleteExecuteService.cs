/*
 * Describes the parameters for completing a processing phase of an operation. The caller sets the
 * operation ID, the phase number, and an error code with its parameters. After the call it reads
 * back the number of linked documents, the operational document ID, and the new phase flags and
 * state. Each property is bound to the parameter named in its RServiceProperty attribute, and the
 * Direction there decides whether the value is sent, returned or both.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Core.OperationEngine.Internal.Service
{
  /// <summary>
  ///   Сервис завершения фазы обработки
  /// </summary>
  [RServiceName("RMON.ForwardCompletePhaseNew2")]
  internal class RPhaseCompleteExecuteService : RExecServiceAdapter
  {
    /// <summary>
    /// The error code and its parameters are inputs here, not results: they stay null unless a
    /// caller sets them, and are passed to the service as given.
    /// </summary>
    private string m_error = null;
    private string m_error_param = null;
    /// <summary>
    /// Numeric backing fields start at 0, so any input left unset is sent as 0, and any output
    /// reads as 0 until a value comes back.
    /// </summary>
    private decimal m_idMainOperation = 0;

    /// <summary>
    /// Null means no operational document ID is held; the nullable type keeps that case apart from
    /// an ID of 0.
    /// </summary>
    private decimal? m_idOperationalDocument = null;
    private int m_idPhase = 0;
    private int m_countOperationDocuments = 0;
    private int m_newPhaseMask = 0;
    private int m_newPhaseState = 0;

    public RPhaseCompleteExecuteService()
    {}


    /// <summary>
    ///   <para>Код ошибки для обработки</para>
    /// </summary>
    [RServiceProperty("p_sERRS", Direction = ParameterDirection.Input, OutDbType = DbParameterType.NVarchar)]
    public string Error
    {
      get { return m_error; }
      set { m_error = value; }
    }

    /// <summary>
    ///   <para>Параметры сообщения для обработки</para>
    /// </summary>
    [RServiceProperty("p_sERRP", Direction = ParameterDirection.Input, OutDbType = DbParameterType.NVarchar)]
    public string ErrorParams
    {
      get { return m_error_param; }
      set { m_error_param = value; }
    }

    /// <summary>
    ///   <para>Идентификатор операции</para>
    /// </summary>
    [RServiceProperty("p_nOPID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Numeric)]
    public decimal OperationID
    {
      get { return m_idMainOperation; }
      set { m_idMainOperation = value; }
    }

    /// <summary>
    ///   <para>Номер фазы</para>
    /// </summary>
    [RServiceProperty("p_nPHID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Int32)]
    public int PhaseNumber
    {
      // PhaseNumber is InputOutput, so after the call it may hold a different phase than the one
      // the caller set; read it again rather than reusing the value sent.
      get { return m_idPhase; }
      set { m_idPhase = value; }
    }

    /// <summary>
    ///   <para>Количество связанных с операцией документов</para>
    /// </summary>
    [RServiceProperty("p_nNewGRFL", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Numeric)]
    public int OperationDocumentsCount
    {
      get { return m_countOperationDocuments; }
      // Output properties have private setters, so code outside this class can only read them.
      private set { m_countOperationDocuments = value; }
    }

    /// <summary>
    ///   <para>Идентификатор операционного документа</para>
    /// </summary>
    [RServiceProperty("p_nNewSEID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Numeric)]
    public decimal? OperationalDocumentID
    {
      get { return m_idOperationalDocument; }
      private set { m_idOperationalDocument = value; }
    }

    /// <summary>
    ///   <para>Новые флаги фазы обработки</para>
    /// </summary>
    [RServiceProperty("p_nNewPhaseFLAG", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Int32)]
    public int NewPhaseMask
    {
      get { return m_newPhaseMask; }
      private set { m_newPhaseMask = value; }
    }

    /// <summary>
    ///   <para>Новое состояние фазы обработки</para>
    /// </summary>
    [RServiceProperty("p_nNewPhaseSTAT", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Int32)]
    public int NewPhaseState
    {
      // NewPhaseState and NewPhaseMask are plain ints, so before the call both read as 0.
      get { return m_newPhaseState; }
      private set { m_newPhaseState = value; }
    }
  }
}

/*
 * Describes the parameters for undoing the completion of a processing phase. The caller sets the
 * operation ID, the phase number, and an error code with its parameters. After the call it reads
 * the linked-document count, the operational document ID, the new state and an auto-start flag.
 * Unlike RPhaseCompleteExecuteService, the phase number here is input only, and the output
 * properties have public setters.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Core.OperationEngine.Internal.Service
{
  /// <summary>
  ///   Сервис отмены завершения фазы обработки
  /// </summary>
  [RServiceName("RMON.RollbackCompletePhaseNew2")]
  internal class RPhaseCompleteRollbackService : RExecServiceAdapter
  {
    private string m_error = null;
    private string m_error_param = null;
    private decimal m_idMainOperation = 0;
    private decimal? m_idOperationalDocument = null;
    private int m_idPhase = 0;
    private int m_countOperationDocuments = 0;
    private int m_newPhaseState = 0;
    
    /// <summary>
    /// Holds the raw auto-start value. It starts at 0, which IsAutoStart reads as false.
    /// </summary>
    private int m_nAutoStart = 0;


    public RPhaseCompleteRollbackService()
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
    [RServiceProperty("p_nPHID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Numeric)]
    public int PhaseNumber
    {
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
      // This setter is public, so a caller can overwrite a returned count before it is read
      // elsewhere.
      set { m_countOperationDocuments = value; }
    }

    /// <summary>
    ///   <para>Идентификатор операционного документа</para>
    /// </summary>
    [RServiceProperty("p_nNewSEID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Numeric)]
    public decimal? OperationalDocumentID
    {
      get { return m_idOperationalDocument; }
      set { m_idOperationalDocument = value; }
    }

    /// <summary>
    ///   <para>Новое состояние</para>
    /// </summary>
    [RServiceProperty("p_nNewSTAT", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Numeric)]
    public int NewPhaseState
    {
      get { return m_newPhaseState; }
      set { m_newPhaseState = value; }
    }
    
    /// <summary>
    /// The raw value is private and marked as an output parameter. Outside code sees only the
    /// derived IsAutoStart flag.
    /// </summary>
    [RServiceProperty("p_nAutoStart", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Numeric)]
    private int AutoStart
    {
      get { return m_nAutoStart; }
      set { m_nAutoStart = value; }
    }
    
    /// <summary>
    /// Marked as a non-service property, because it is computed from AutoStart rather than
    /// exchanged with the service.
    /// </summary>
    [RNonServiceProperty]
    public bool IsAutoStart
    {
      get
      {
        // Only the exact value 1 gives true; 0, 2 or −1 all give false.
        if (this.AutoStart == 1)
          return true;
        else
          return false;
      }
    }
  }
}

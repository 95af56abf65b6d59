/*
 * Describes the parameters for taking a phase out of processing. The caller passes the operation
 * ID, the phase number, and the previous user, department, workstation and phase state. Every
 * property is an input with a public setter and none is an output, so nothing is read back after
 * the call.
 */
using System.Data;
using QUARATOR.Common;


namespace QUARATOR.Core.OperationEngine.Internal.Service
{
  /// <summary>
  ///   Сервис вывода из обработки фазы
  /// </summary>
  [RServiceName("RMON.ReleasePhaseNew2", AutoAddErrorParam = true)]
  internal class RPhaseReleaseService : RExecServiceAdapter
  {
    private decimal m_idMainOperation = 0;
    private int m_idPhase = 0;
    /// <summary>
    /// The previous IDs default to null, so an unset one is sent as null rather than 0. Their names
    /// and types match the previous-value outputs of RPhaseExecuteService and
    /// RPhaseRollbackService.
    /// </summary>
    private decimal? m_prevIdPerson = null;
    private decimal? m_prevIdOwnerDivision = null;
    private decimal? m_prevIdWorkPlace = null;
    private int m_prevPhaseState = 0;
    
    public RPhaseReleaseService()
    {}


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
      // The phase number is an int but is declared Numeric here, as is every parameter of this
      // service.
      get { return m_idPhase; }
      set { m_idPhase = value; }
    }
    
    /// <summary>
    ///   <para>Старый идентификатор физического лица</para>
    /// </summary>
    [RServiceProperty("p_nPREVEMID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Numeric)]
    public decimal? PreviousIUserID
    {
      get { return m_prevIdPerson; }
      set { m_prevIdPerson = value; }
    }

    /// <summary>
    ///   <para>Старый идентификатор владельца операции</para>
    /// </summary>
    [RServiceProperty("p_nPREVOWID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Numeric)]
    public decimal? PreviousDepartmentID
    {
      get { return m_prevIdOwnerDivision; }
      set { m_prevIdOwnerDivision = value; }
    }

    /// <summary>
    ///   <para>Старый идентификатор рабочего места</para>
    /// </summary>
    [RServiceProperty("p_nPREVOFID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Numeric)]
    public decimal? PreviousWorkstationID
    {
      get { return m_prevIdWorkPlace; }
      set { m_prevIdWorkPlace = value; }
    }

    /// <summary>
    ///   <para>Старое состояние фазы</para>
    /// </summary>
    [RServiceProperty("p_nPREVSTAT", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Numeric)]
    public int PreviousPhaseState
    {
      // PreviousPhaseState is a plain int defaulting to 0, so if a caller does not set it the
      // service receives phase state 0.
      get { return m_prevPhaseState; }
      set { m_prevPhaseState = value; }
    }
  }
}

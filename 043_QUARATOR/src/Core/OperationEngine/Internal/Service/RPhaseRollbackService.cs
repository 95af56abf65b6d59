/*
 * Describes the parameters for undoing the start of a processing phase. The inputs are the
 * operation ID, the phase number, and the user, department and workstation IDs. The outputs are
 * the previous user, department, workstation and phase state, the same set RPhaseExecuteService
 * returns. Unlike that class, every parameter is declared Numeric, and PreviousPhaseState is
 * output only, so no phase state is sent in. The previous values can feed the matching inputs of
 * RPhaseReleaseService.
 */
using System.Data;
using QUARATOR.Common;


namespace QUARATOR.Core.OperationEngine.Internal.Service
{
  /// <summary>
  ///   Сервис отмены запуска фазы обработки операции
  /// </summary>
  [RServiceName("RMON.RollbackPhaseNew2")]
  internal class RPhaseRollbackService : RExecServiceAdapter
  {
    private decimal m_idMainOperation = 0;
    private int m_idPhase = 0;
    /// <summary>
    /// The current user, department and workstation IDs are inputs with a default of 0; a caller
    /// that leaves one unset sends 0.
    /// </summary>
    private decimal m_idPerson = 0;
    private decimal m_idOwnerDivision = 0;
    private decimal m_idWorkPlace = 0;

    /// <summary>
    /// These fields have no initializer. Nullable fields default to null, so each previous value
    /// reads as null until one is returned.
    /// </summary>
    private decimal? m_prevIdPerson;
    private decimal? m_prevIdOwnerDivision;
    private decimal? m_prevIdWorkPlace;
    private int m_prevPhaseState = 0;
    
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
      // The phase number is an int but is declared Numeric here, while RPhaseExecuteService sends
      // it as Int32.
      get { return m_idPhase; }
      set { m_idPhase = value; }
    }
    
    /// <summary>
    ///   <para>Идентификатор физического лица</para>
    /// </summary>
    [RServiceProperty("p_nEMID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Numeric)]
    public decimal UserID
    {
      get { return m_idPerson; }
      set { m_idPerson = value; }
    }

    /// <summary>
    ///   <para>Идентификатор владельца</para>
    /// </summary>
    [RServiceProperty("p_nOWID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Numeric)]
    public decimal DepartmentID
    {
      get { return m_idOwnerDivision; }
      set { m_idOwnerDivision = value; }
    }

    /// <summary>
    ///   <para>Идентификатор рабочего места</para>
    /// </summary>
    [RServiceProperty("p_nOFID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Numeric)]
    public decimal WorkstationID
    {
      get { return m_idWorkPlace; }
      set { m_idWorkPlace = value; }
    }
    
    /// <summary>
    ///   <para>Старый идентификатор физического лица</para>
    /// </summary>
    [RServiceProperty("p_nPrevEMID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Numeric)]
    public decimal? PreviousUserID
    {
      get { return m_prevIdPerson; }
      // Output setters are private, so code outside this class can only read the previous values.
      private set { m_prevIdPerson = value; }
    }

    /// <summary>
    ///   <para>Старый идентификатор владельца операции</para>
    /// </summary>
    [RServiceProperty("p_nPrevOWID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Numeric)]
    public decimal? PreviousDepartmentID
    {
      get { return m_prevIdOwnerDivision; }
      private set { m_prevIdOwnerDivision = value; }
    }

    /// <summary>
    ///   <para>Старый идентификатор рабочего места</para>
    /// </summary>
    [RServiceProperty("p_nPrevOFID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Numeric)]
    public decimal? PreviousWorkstationID
    {
      get { return m_prevIdWorkPlace; }
      private set { m_prevIdWorkPlace = value; }
    }

    /// <summary>
    ///   <para>Старое состояние фазы</para>
    /// </summary>
    [RServiceProperty("p_nPrevSTAT", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Numeric)]
    public int PreviousPhaseState
    {
      get { return m_prevPhaseState; }
      // PreviousPhaseState is a non-nullable int, so before the call it reads as 0, and it cannot
      // hold null the way the previous IDs can.
      private set { m_prevPhaseState = value; }
    }
  }
}

/*
 * Carries the parameters for DIVISION.GetDepartmentByJPID. JPID is sent as p_nJPID, and OWID is
 * read back from the output p_nOWID. OWID starts at 0 until the call fills it.
 */
namespace QUARATOR.Business.BankTopology
{
  using System.Data;
  using System.Diagnostics.CodeAnalysis;
  using Common;


  [RServiceName("DIVISION.GetDepartmentByJPID", AutoAddErrorParam = false)]
  public class RGetDepartmentByJPIDAdapter : RExecServiceAdapter
  {
    private decimal m_nJPID;
    private decimal m_nOWID;

    public RGetDepartmentByJPIDAdapter(decimal legalID)
    {
      m_nJPID = legalID;
      m_nOWID = 0;
    }

    [RServiceProperty("p_nJPID")]
    public decimal JPID
    {
      get { return m_nJPID; }
      set { m_nJPID = value; }
    }

    [RServiceProperty("p_nOWID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
    public decimal OWID
    {
      get { return m_nOWID; }
      set { m_nOWID = value; }
    }
  }
}

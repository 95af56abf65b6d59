/*
 * Describes rows read by calling the RMON.LoadWorkingPhases_CRS procedure for one user and one
 * workstation, both required by the constructor and sent as p_nEMID and p_nOFID.
 */
namespace QUARATOR.Common.Internal.Service
{
  [RReadCollection("RMON.LoadWorkingPhases_CRS", Method = RReadMethod.Procedure)]
  internal class RLoadWorkingPhaseCollectionService : RCollectionServiceAdapter
  {
    public RLoadWorkingPhaseCollectionService(long userID, long workstationID)
      : base()
    {
      this.UserID = userID;
      this.WorkstationID = workstationID;
    }

    [RServiceProperty("p_nEMID")]
    public long UserID { get; set; }

    [RServiceProperty("p_nOFID")]
    public long WorkstationID { get; set; }
  }
}

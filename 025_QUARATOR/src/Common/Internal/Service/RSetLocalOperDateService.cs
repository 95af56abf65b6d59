/*
 * Declares the FIN.SetLocalOperDate service call with one nullable date parameter, p_dtOperDate.
 */
using System;

namespace QUARATOR.Common.Internal.Service
{
  [RServiceName("FIN.SetLocalOperDate", AutoAddErrorParam = false)]
  internal class RSetLocalOperDateService : RExecServiceAdapter
  {
    [RServiceProperty("p_dtOperDate")]
    public DateTime? OperDate
    {
      get;
      set;
    }
  }
}

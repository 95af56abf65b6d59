using RGeneralException = QUARATOR.Common.RGeneralException;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Raised when a typical phase is not found by its ID (PHTP).
    /// </summary>
    public class RTypicalPhaseNotFoundException : RGeneralException
    {
        public RTypicalPhaseNotFoundException(object p_nPHTP)
            : base("SM001", p_nPHTP.ToString())
        {
        }
    }
}

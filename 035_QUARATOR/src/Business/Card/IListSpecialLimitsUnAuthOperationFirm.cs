using System.Collections.Generic;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Special limits of a firm for unauthorised operations.
    /// </summary>
    public interface IListSpecialLimitsUnAuthOperationFirm : IList<IFirmUnAuthOperationsSpecialLimits>
    {
    }
}

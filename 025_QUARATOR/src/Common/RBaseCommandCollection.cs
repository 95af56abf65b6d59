using System.Collections.Generic;

namespace QUARATOR.Common
{
    /// <summary>
    /// Ordered list of the commands a query is built into.
    /// </summary>
    public class RBaseCommandCollection : List<RBaseCommand>
    {
    }
}

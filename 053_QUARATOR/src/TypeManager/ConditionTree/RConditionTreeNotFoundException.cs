using System;
using QUARATOR.Common;

namespace QUARATOR.TypeManager.ConditionTree
{
    /// <summary>
    /// Raised when a condition tree is loaded by an ID that matches no stored tree.
    /// </summary>
    public class RConditionTreeNotFoundException : RDBNotFoundException
    {
        public RConditionTreeNotFoundException(decimal id, Exception innerException)
            : base(String.Format("Не найдено дерево выбора с идентификатором {0}", Convert.ToInt64(id)), innerException)
        {
        }
    }
}

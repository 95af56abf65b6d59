namespace QUARATOR.Business.TypeManager
{
    using System.Collections.Generic;

    /// <summary>
    /// Typical restrictions.
    /// </summary>
    public interface ITypicalRestrictionCollection : IList<ITypicalRestriction>
    {
    }
}

namespace QUARATOR.Business.TypeManager
{
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// Child domains of a domain.
    /// </summary>
    public interface IDomainCollection : ICollection<IDomain>, ICollectionViewFactory
    {
    }
}

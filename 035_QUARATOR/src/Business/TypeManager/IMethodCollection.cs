/*
 * Declares a non-indexed collection of methods that can back a collection view, with lookup by
 * decimal id or name.
 */
namespace QUARATOR.Business.TypeManager
{
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;

    public interface IMethodCollection : ICollection<IMethod>, IEnumerable<IMethod>, IEnumerable, ICollectionViewFactory
    {
        IMethod FindByID(decimal id);

        IMethod FindByName(string name);
    }
}

/*
 * Declares a collection of transitions; lookup by name is scoped to a source state id, so one name
 * may recur across states.
 */
namespace QUARATOR.Business.TypeManager
{
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;

    public interface ITransitionCollection : ICollection<ITransition>, IEnumerable<ITransition>, IEnumerable, ICollectionViewFactory
    {
        ITransition FindByID(decimal id);

        ITransition FindByName(int sourceStateID, string name);
    }
}

/*
 * Declares a collection of states that can back a collection view, with lookups by id, by system
 * name and by application state code.
 */
namespace QUARATOR.Business.TypeManager
{
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;

    public interface IStateCollection : ICollection<IState>, IEnumerable<IState>, IEnumerable, ICollectionViewFactory
    {
        IState FindByApplicationStateID(int applicationCode);

        IState FindByID(decimal id);

        IState FindBySystemName(StateSystemName systemName);
    }
}

/*
 * Declares an ordered, indexable attribute collection that can also back a tree and a collection
 * view, with single-item lookups by several different keys and one filtering method.
 */
namespace QUARATOR.Business.TypeManager
{
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using QUARATOR.Core;

    public interface IAttributeCollection : IList<IAttribute>, ICollection<IAttribute>, IEnumerable<IAttribute>, IEnumerable, ITreeModel, ICollectionViewFactory
    {
        IAttribute FindByID(long id);

        IAttribute FindByExpression(string expression);

        IAttribute FindByINCD(int incd);

        IAttribute FindByName(string name);

        IAttribute FindByAnyName(string name);

        IAttribute FindBySystemName(AttributeSystemName systemName);

        IAttribute FindByPropertyName(string propertyName);

        IAttribute FindByShortName(string shortName);

        /// <summary>
        /// Unlike the Find methods, this returns a collection, so it filters by type realization
        /// rather than picking one attribute.
        /// </summary>
        IAttributeCollection SelectByTypeRealization(ITypeRealization typeRealization);
    }
}

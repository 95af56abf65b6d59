/*
 * Declares an indexable collection of attribute realizations that can back a collection view, with
 * lookups by decimal id, by name and by type realization.
 */
namespace QUARATOR.Business.TypeManager
{
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;

    public interface IAttributeRealizationCollection : IList<IAttributeRealization>, ICollection<IAttributeRealization>, IEnumerable<IAttributeRealization>, IEnumerable, ICollectionViewFactory
    {
        IAttributeRealization FindByID(decimal id);

        IAttributeRealization FindByName(string name);

        /// <summary>
        /// Three overloads take one realization or a collection of general or table realizations,
        /// and each returns a single match.
        /// </summary>
        IAttributeRealization FindByTypeRealization(ICollection<ITypeRealization> typeRealizations);

        IAttributeRealization FindByTypeRealization(ICollection<ITypeTableRealization> typeRealizations);

        IAttributeRealization FindByTypeRealization(ITypeRealization typeRealization);
    }
}

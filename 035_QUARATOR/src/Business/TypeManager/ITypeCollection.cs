/*
 * Declares a collection of metadata types that can back a tree and a collection view, with lookups
 * by decimal id and by name.
 */
namespace QUARATOR.Business.TypeManager
{
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using QUARATOR.Core;

    public interface ITypeCollection : ICollection<IMetadataType>, IEnumerable<IMetadataType>, IEnumerable, ICollectionViewFactory, ITreeModel
    {
        IMetadataType FindByID(decimal id);

        IMetadataType FindByName(string name);
    }
}

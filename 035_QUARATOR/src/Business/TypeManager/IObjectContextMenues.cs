/*
 * Declares an indexable list of object context menus with settable object and object type
 * identifiers, loadable either through a given IRSaveProvider or without one.
 */
namespace QUARATOR.Business.TypeManager
{
    using System.Collections;
    using System.Collections.Generic;
    using QUARATOR.Common;

    public interface IObjectContextMenues : IList<IRObjectContextMenu>, ICollection<IRObjectContextMenu>, IEnumerable<IRObjectContextMenu>, IEnumerable
    {
        decimal ObjectID { get; set; }

        decimal ObjectTypeID { get; set; }

        void Load(IRSaveProvider provider);

        void Load();
    }
}

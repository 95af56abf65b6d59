/*
 * Declares an indexable list of context menu items with settable menu and object identifiers and a
 * parameterless Load method.
 */
namespace QUARATOR.Business.TypeManager
{
    using System.Collections;
    using System.Collections.Generic;

    public interface IObjectContextMenuItems : IList<IRObjectContextMenuItem>, ICollection<IRObjectContextMenuItem>, IEnumerable<IRObjectContextMenuItem>, IEnumerable
    {
        decimal MenuID { get; set; }

        decimal ObjectIID { get; set; }

        void Load();
    }
}

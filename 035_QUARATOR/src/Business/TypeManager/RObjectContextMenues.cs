/*
 * Keeps the context menus of one owner object: Load fills an RObjectContextMenuList with the
 * owner's ID and type, reads it through the given provider, or by the list's own load when none is
 * given, then replaces the contents with the menus read.
 */
using System.Collections.ObjectModel;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager
{
    public class RObjectContextMenues : Collection<IRObjectContextMenu>, IObjectContextMenues
    {
        public decimal ObjectID { get; set; }

        public decimal ObjectTypeID { get; set; }

        /// <summary>
        /// Replaces the menus with those stored for the object, read through the given provider.
        /// </summary>
        public void Load(IRSaveProvider provider)
        {
            RObjectContextMenuList list = new RObjectContextMenuList();
            list.ObjectID = ObjectID;
            list.ObjectTypeID = ObjectTypeID;
            if (provider != null)
                list.Load(provider);
            else
                list.Load();
            // Cleared only after the read, so a read that throws leaves the old menus in place.
            Clear();
            foreach (RObjectContextMenu menu in list)
                Add(menu);
        }

        public void Load()
        {
            Load(null);
        }
    }
}

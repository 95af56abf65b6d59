/*
 * Sends a menu item's ID and a hotkey to the MENU_MANAGER.MenuItem_DuplicateHotKey service and
 * receives the p_nDUPL output into IsDuplicate. A caller constructs it, executes it, and only then
 * reads IsDuplicate.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.TypeManager.Applications.ViewModels
{
    /// <summary>
    /// Asks whether another menu item than the given one already uses the hotkey: IsDuplicate is 1
    /// when one does
    /// </summary>
    [RServiceName("MENU_MANAGER.MenuItem_DuplicateHotKey", AutoAddErrorParam = false)]
    internal class RDuplicateHotKeyForMenuItemAdapter : RExecServiceAdapter
    {
        private decimal m_MenuItemID;
        private string m_HotKey;
        private int m_IsDuplicate;

        public RDuplicateHotKeyForMenuItemAdapter(decimal menuItemID, string hotKey)
        {
            m_MenuItemID = menuItemID;
            m_HotKey = hotKey;
        }

        [RServiceProperty("p_nITID")]
        private decimal MenuItemID
        {
            get { return m_MenuItemID; }
        }

        [RServiceProperty("p_sHKEY")]
        private string HotKey
        {
            // A null hotkey is sent as an empty string.
            get { return m_HotKey ?? string.Empty; }
        }

        [RServiceProperty("p_nDUPL", OutDbType = DbParameterType.Int32, Direction = ParameterDirection.Output)]
        public int IsDuplicate
        {
            get { return m_IsDuplicate; }
            set { m_IsDuplicate = value; }
        }
    }
}

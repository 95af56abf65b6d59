/*
 * Holds the ID, name and description of one selected hierarchy item, shown as a row in the
 * selection grid.
 */
using System.ComponentModel;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Mvvm.Helpers;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Вью модель пункта иерархия контекстного меню
    /// </summary>
    public class SWMenuItem : QUARATOR.Core.ObservableObject
    {
        private decimal m_id;

        private string m_name;

        private string m_description;

        /// <summary>
        /// Built from a tree item's ID, Name and Description when an item is picked, or when it is
        /// restored from the activity's ID list.
        /// </summary>
        public SWMenuItem(decimal id, string name, string description)
        {
            m_id = id;
            m_name = name;
            m_description = description;
        }

        /// <summary>
        /// ИД объекта меню
        /// </summary>
        public decimal ID
        {
            // The selector compares rows by ID to reject duplicates and to find the row to remove,
            // and joins the IDs with ';' when saving.
            get
            {
                return m_id;
            }
            // These setters assign without raising PropertyChanged, so the handlers the selector
            // attaches to items do not fire from them.
            set
            {
                m_id = value;
            }
        }

        /// <summary>
        /// Название объекта меню
        /// </summary>
        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }

        /// <summary>
        /// Считывает описание 
        /// </summary>
        public string Description
        {
            get
            {
                return m_description;
            }
            set
            {
                m_description = value;
            }
        }
    }
}

/*
 * Plain data holders for the notification event screen: RPackageNotificationEventVM pairs a
 * nullable ID with a name for the package pick list, and CheckedItem is one labelled checkbox row
 * whose only writable state is Checked, optionally carrying an IObject.
 */
using QUARATOR.Business.Core;

namespace QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Row of the package list; ID is nullable so a placeholder entry with a null ID can sit beside
    /// loaded packages.
    /// </summary>
    class RPackageNotificationEventVM
    {
        private decimal? nID;
        private string sName;

        public RPackageNotificationEventVM(decimal? p_nID, string p_sName)
        {
            ID = p_nID;
            Name = p_sName;
        }
        public decimal? ID
        {
            get { return nID; }
            set { nID = value; }
        }
        public string Name
        {
            get { return sName; }
            set { sName = value; }
        }
    }
    /// <summary>
    /// Класс для построчного вывода на форму
    /// Checked - индикатор состояния флага
    /// Name - Наименование поля
    /// Editable - редактируемость поля
    /// </summary>
    public class CheckedItem
    {
        private string _name;
        private bool _editable;
        private bool _checked ;
        private IObject obj;
        /// <summary>
        /// Shared by both public constructors; on its own it leaves Checked false and Obj null.
        /// </summary>
        private CheckedItem(string name, bool editable)
        {
            _name = name;
            _editable = editable;
        }

        public CheckedItem(string name, bool editable, bool value) : this(name, editable)
        {
            _checked = value;
        }

        /// <summary>
        /// Chains through the three-argument constructor, so name, editability and initial value
        /// are set before the object is attached.
        /// </summary>
        public CheckedItem(string name, bool editable, bool value, IObject p_obj) : this (name, editable, value)
        {
            obj = p_obj;
        }


        /// <summary>
        /// Значение (индикатор состояния флага)
        /// </summary>
        public bool Checked
        {
            // The only mutable state of a row; the notification view model reads it back from row
            // 0 when saving.
            get { return _checked; }
            set
            {
                _checked = value;
            }
        }
        /// <summary>
        /// Наименование
        /// </summary>
        public string Name
        {
            get { return _name; }
        }
        /// <summary>
        /// Редактируемость
        /// </summary>
        public bool Editable
        {
            get { return _editable; }
        }

        public IObject Obj
        {
            get { return obj; }
        }
        
    }
}

/*
 * Models one tree node: child nodes of the same type sit in Items, Check holds a selection flag,
 * and id, Title, allowed, level and parent each carry an RSavedPropertyAttribute key naming their
 * stored field.
 */
using System.Collections.ObjectModel;

using QUARATOR.Common;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    public class RHiDepsItem : RObject
    {
        public RHiDepsItem() : base(false) {
            Initialization();
            // Items is created after Initialization runs, so a new node starts with an empty child
            // list rather than null; the public setter can still replace it.
            Items = new ObservableCollection<RHiDepsItem>();
        }


        #region Props

        /// <summary>
        /// Check and Items are plain auto-properties, so this class raises no change notification
        /// when they are set.
        /// </summary>
        public bool Check { get; set; }
        public ObservableCollection<RHiDepsItem> Items { get; set; }

        #endregion Props


        #region Properties

        private decimal _id;
        [RSavedPropertyAttribute("t28owid")]
        public decimal id { get { return _id; } set { _id = value; } }


        private string _name;
        [RSavedPropertyAttribute("t28ownm")]
        public string Title { get { return _name; } set { _name = value; } }


        private decimal _allowed;
        [RSavedPropertyAttribute("allowed")]
        public decimal allowed { get { return _allowed; } set { _allowed = value; } }


        private decimal _level;
        [RSavedPropertyAttribute("level")]
        public decimal level { get { return _level; } set { _level = value; } }


        private decimal _parent;
        [RSavedPropertyAttribute("parent")]
        public decimal parent { get { return _parent; } set { _parent = value; } }

        #endregion Properties


        // -----------------------------------------------------

        #region Functions

        private void Initialization()
        {
        }
        #endregion Functions
    }
}

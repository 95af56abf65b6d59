using System.Collections.Specialized;
using QUARATOR.Common;

namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// Child departments. Each item gets a reference to the collection that holds it
    /// (<see cref="RDepartment.OwnerCollection"/>).
    /// </summary>
    [RReadCollection("DIVISION.GetChildDepartments", Method = RReadMethod.Own, ColID = "t28owid")]
    public class RDepsChildCollection : RObjectCollection<RDepartment>
    {
        /// <summary>
        /// Set when the collection is loaded through the department tree adapter (<see cref="RSpecAdapterSky"/>).
        /// </summary>
        public bool skyFlag;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">The parent department; null for the root of the tree.</param>
        public RDepsChildCollection(RDepartment parent)
        {
            Parent = parent;
            CollectionChanged += OnCollectionChanged;
        }

        /// <summary>
        /// The parent department.
        /// </summary>
        [RNonServiceProperty]
        public RDepartment Parent { get; private set; }

        /// <summary>
        /// Id of the parent department.
        /// </summary>
        [RServiceProperty("p_nOWID")]
        private decimal OWID
        {
            get { return Parent == null ? 0 : Parent.ID; }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (RDepartment itm in e.OldItems)
                {
                    itm.OwnerCollection = null;
                }
            }

            if (e.NewItems != null)
            {
                foreach (RDepartment itm in e.NewItems)
                {
                    itm.OwnerCollection = this;
                }
            }
        }
    }
}

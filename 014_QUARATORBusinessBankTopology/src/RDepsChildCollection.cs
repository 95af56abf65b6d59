using System.Collections.Specialized;
using QUARATOR.Common;

namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// Коллекция дочерних подразделений. Каждому элементу проставляется ссылка на коллекцию,
    /// в которой он состоит (<see cref="RDepartment.OwnerCollection"/>).
    /// </summary>
    [RReadCollection("DIVISION.GetChildDepartments", Method = RReadMethod.Own, ColID = "t28owid")]
    public class RDepsChildCollection : RObjectCollection<RDepartment>
    {
        /// <summary>
        /// Признак загрузки через адаптер дерева подразделений (<see cref="RSpecAdapterSky"/>).
        /// </summary>
        public bool skyFlag;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="parent">Родительское подразделение; null - корень дерева.</param>
        public RDepsChildCollection(RDepartment parent)
        {
            Parent = parent;
            CollectionChanged += OnCollectionChanged;
        }

        /// <summary>
        /// Родительское подразделение.
        /// </summary>
        [RNonServiceProperty]
        public RDepartment Parent { get; private set; }

        /// <summary>
        /// Id родительского подразделения.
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

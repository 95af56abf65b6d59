namespace QUARATOR.Business.TypeManager
{
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// Columns of a database table type.
    /// </summary>
    public interface IDBTableColumnCollection : ICollection<IDBTableColumn>, ICollectionViewFactory
    {
    }
}

/*
 * Declares a list of IAccount objects that also raises collection-change notifications and carries
 * three settable values: an owner object, an optional actual date and an optional account state.
 */
namespace QUARATOR.Business.Financial
{
    using System;
    using System.Collections.Generic;

    public interface IAccountCollection : QUARATOR.Collection.IObjectCollection<QUARATOR.Business.Financial.IAccount>, QUARATOR.Collection.IBaseObjectCollection<QUARATOR.Business.Financial.IAccount>, System.Collections.Specialized.INotifyCollectionChanged, QUARATOR.Collection.IRCollection<QUARATOR.Business.Financial.IAccount>, QUARATOR.Collection.IRCollection, System.Collections.Generic.IList<QUARATOR.Business.Financial.IAccount>, System.Collections.Generic.ICollection<QUARATOR.Business.Financial.IAccount>, System.Collections.Generic.IEnumerable<QUARATOR.Business.Financial.IAccount>, System.Collections.IEnumerable
    {
        QUARATOR.Business.Core.IObject Owner { get; set; }

        DateTime? ActualDate { get; set; }

        /// <summary>
        /// Nullable, so the collection can hold no AccountState value at all.
        /// </summary>
        AccountState? AccountStatus { get; set; }
    }
}

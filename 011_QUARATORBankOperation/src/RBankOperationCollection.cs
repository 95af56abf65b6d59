/*
 * An empty subclass that gives bank operations an observable collection type that also meets
 * IBankOperationCollection; its constructor only calls the base.
 */
using QUARATOR.Business.BankOperation;
using QUARATOR.Core;
using QUARATOR.Data;
using QUARATOR.Common;
using QUARATOR.BankOperation.Service;

namespace QUARATOR.BankOperation
{
    public class RBankOperationCollection : QUARATOR.Collection.ObservableCollectionWithViewFactory<IBankOperation>, IBankOperationCollection
    {
        public RBankOperationCollection() : base()
        {
        }
    }
}

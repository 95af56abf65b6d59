/*
 * Declares a collection service read from the database through RMON.GetSelectedBankOperations. The
 * class adds no members of its own.
 */
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Interfaces;

namespace QUARATOR.ViewModel.OperationEngine.Internal.Service
{
    [RReadCollection("RMON.GetSelectedBankOperations", Method = RReadMethod.Database)]
    internal class RLoadSelectedBankOperationsService : RCollectionServiceAdapter
    {
        public RLoadSelectedBankOperationsService() : base()
        {
            
        }
    }
}

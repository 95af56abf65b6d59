/*
 * Holds the phases of an operation; FindByOrderNumber scans them in order and returns the first
 * phase whose order number equals the argument, or null if none matches.
 */
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.BankOperation
{
	/// <summary>
	/// Коллекция стадий операций.
	/// </summary>
	internal class RBankOperationPhasesCollection : ObservableCollectionWithViewFactory<IBankPhase>, IBankOperationPhasesCollection
    {
        public RBankOperationPhasesCollection()
        {
        }

        public IBankPhase FindByOrderNumber(int phid)
        {
            RBankPhase retval = null;
            // Every item is cast to RBankPhase while scanning.
            foreach (RBankPhase p in this)
            {
                if (p.OrderNumber == phid)
                {
                    retval = p;
                    break;
                }
            }
            return retval;
        }

    }
}

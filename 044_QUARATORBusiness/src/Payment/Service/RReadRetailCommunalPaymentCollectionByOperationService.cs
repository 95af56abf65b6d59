/*
 * Service adapter that reads retail communal payments for a bank operation through a database
 * function, passing the operation's ID as the function parameter.
 */
using QUARATOR.Business.BankOperation;
using QUARATOR.Common;

namespace QUARATOR.Business.Payment.Service
{
    [RReadCollection("LEGAL_PAYMENT.Get_N59_ByOPID_CRS", Method = RReadMethod.Function)]
    public class RReadRetailCommunalPaymentCollectionByOperationService : RCollectionServiceAdapter
    {
        private IBankOperation operation;

        public RReadRetailCommunalPaymentCollectionByOperationService(IBankOperation operation)
        {
            this.Operation = operation;
        }

        [RNonServiceProperty]
        public IBankOperation Operation
        {
            get
            {
                return operation;
            }
            set
            {
                operation = value;
            }
        }

        /// <summary>
        /// Supplies p_nOPID from Operation.ID, so Operation must not be null when the collection is
        /// read.
        /// </summary>
        [RServiceProperty("p_nOPID")]
        private decimal OPID
        {
            get
            {
                return operation.ID;
            }
        }
    }
}

/*
 * Runs the PROVIDER_PAYMENT.SET_SETT_READY_BY_TIMEOUT procedure. Its only parameter, PODDT, is the
 * operation date given to the constructor.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Business.ProviderServices;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    [RServiceName("PROVIDER_PAYMENT.SET_SETT_READY_BY_TIMEOUT", AutoAddErrorParam = false)]
    internal class RMakeJ21ReadyToSettlementByTymeService : RExecServiceAdapter
    {
        private DateTime operationDate;

        public RMakeJ21ReadyToSettlementByTymeService(DateTime operDate)
        {
            operationDate = operDate;
        }

        [RServiceProperty("PODDT")]
        public DateTime OperationDate
        {
            get { return operationDate; }
            set { operationDate = value; }
        }
    }
}

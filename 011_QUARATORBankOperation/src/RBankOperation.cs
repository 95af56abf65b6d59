/*
 * Adds static registration and whole-range phase driving to the bank operation type.
 * RegisterNonProcessedOperation runs a registration service with event class 0 and the given kind,
 * date, branch and agency, then loads the operation by the id the service reports. CompleteForward
 * and CompleteBackward each call the transition manager's full backward transition first and then
 * run their phase loop. Any exception sets IsError and stores the full exception text in
 * ErrorMessage.
 */
using System;
using System.Linq;
using System.Transactions;
using QUARATOR.Business.BankOperation;
using QUARATOR.Common;
using QUARATOR.BankOperation.Service;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Shared;
using QUARATOR.Registration.Service;

namespace QUARATOR.BankOperation
{
    // internal portion of BankOperation
    public sealed partial class RBankOperation : IBankOperation
    {

        /// <summary>
        /// Register Event without data processing
        /// </summary>
        /// <returns>New BankOperation object</returns>
        public static IBankOperation RegisterNonProcessedOperation(decimal eventKindId,
            DateTime operationDate, decimal? branchId, decimal? agencyId)
        {
            var service = new RRegisterOperationService()
            {
                EventClassID = 0,
                EventKindID = eventKindId,
                OperationDate = operationDate,
                BranchID = branchId,
                AgencyID = agencyId
            };
            service.Execute();
            return GetOperation(service.OperationID);
        }



        /// <summary>
        /// Provide forward complete mode 
        /// Start from Current opration phase / end on maxPhaseIndex
        /// </summary>
        /// <param name="maxPhaseIndex">Max phase.</param>
        public void CompleteForward(int maxPhaseIndex)
        {
            try
            {
                TransitionManager.FullBackwardTransition();
                FullForwardPhase(maxPhaseIndex);
            }
            catch (Exception ex)
            {
                IsError = true;
                ErrorMessage = ex.ToString();
                // A bare throw keeps the original stack trace, so callers see where the step
                // failed while the operation itself still carries the error state.
                throw;
            }
        }


        /// <summary>
        /// Completes the backward.
        /// </summary>
        /// <param name="phaseCount">Phase count.</param>
        public void CompleteBackward(int phaseCount)
        {
            try
            {
                TransitionManager.FullBackwardTransition();
                FullBackwardPhase(phaseCount);
            }
            catch (Exception ex)
            {
                IsError = true;
                ErrorMessage = ex.ToString();
                throw;
            }
        }
    }
}

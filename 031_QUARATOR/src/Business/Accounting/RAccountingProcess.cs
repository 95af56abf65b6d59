/*
 * Runs accounting services for an operation document against a save provider through static entry
 * points. Each method builds a service or adapter from keys taken from the document, such as its
 * typical-document ID and its own ID, then executes it on the given connection. The transaction
 * and sum methods tolerate a general exception only when the caller asked to ignore warnings and
 * every collected error is a warning. After a successful or tolerated run, results are read back
 * into freshly loaded collections.
 */
namespace QUARATOR.Business.Accounting
{
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Accounting.Service;
    using LANVOVO.Financial.DALDAVEL.Service;
	using QUARATOR.Common;
	using QUARATOR.Protocol.Core;

    public class RAccountingProcess
    {
        public static RAccountingProcessResult MakeAccountingTransactions(IRSaveProvider pConnection, IOperationDocument operDoc, int phaseID, bool ignoreWarnings)
        {
            RMakeAccountingTransactionService lService = new RMakeAccountingTransactionService(operDoc.BankOperation.ID, operDoc.TypicalOperationDocumentID, phaseID, operDoc.ID);
            try
            {
                lService.Execute(pConnection);
            }
            catch (RGeneralException e)
            {
                // Warnings-only failures are swallowed on request so the loads below still run;
                // any real error, or ignoreWarnings false, rethrows with the original stack.
                if (!ignoreWarnings || !e.ErrorCollection.ContainsOnlyWarnings) { throw; }
            }

            // Both collections are filtered by the document ID before Load, so they hold what the
            // service stored for this document.
            RAccountingTransactionCollection atx = new RAccountingTransactionCollection();
            atx.OperationDocumentID = operDoc.ID;
            atx.Load();

            RAccountingSumOrFactorCollection sum = new RAccountingSumOrFactorCollection();
            sum.OperationDocumentID = operDoc.ID;
            sum.Load();

            // The returned message carries the service's protocol text.
            RProtocolMessage lMsg = new RProtocolMessage(RProtocolMessageTypes.Message, lService.Protocol);
            return new RAccountingProcessResult(lMsg, atx, sum);
        }

        public static void RemoveAccountingTransactions(IRSaveProvider pConnection, IOperationDocument operDoc, int phaseID)
        {
            RRemoveAccountingTransactionService lService = new RRemoveAccountingTransactionService(operDoc.TypicalOperationDocumentID, phaseID,operDoc.ID);
            
            lService.Execute(pConnection);
        }
        
        public static void Actual(IRSaveProvider pConnection, IOperationDocument operDoc,decimal popid,decimal swod)
        {
            // Actual and SetAccountsOnly differ only in the fourth adapter argument, 0 here and 1
            // there.
            ActualAdapter adapter = new ActualAdapter(operDoc.TypicalOperationDocumentID,operDoc.ID,popid,0,swod);
            adapter.Execute(pConnection);
        }

        public static void SetAccountsOnly(IRSaveProvider pConnection, IOperationDocument operDoc,decimal popid,decimal swod)
        {
            ActualAdapter adapter = new ActualAdapter(operDoc.TypicalOperationDocumentID,operDoc.ID,popid,1,swod);
            adapter.Execute(pConnection);
        }
        
        public static void TreasureActual(IRSaveProvider pConnection, decimal popid)
        {
            // No document is involved here; only popid and a fixed flag of 1 reach the adapter.
            TreasureActualAdapter adapter = new TreasureActualAdapter(popid,1);
            adapter.Execute(pConnection);

        }
        
        public static RCalcSumCollection MakeAccountingSums(IRSaveProvider p_objConnection, IOperationDocument p_objOperDoc, bool p_bIgnoreWarnings, decimal? p_nDCID = null, decimal? p_nDCTP = null)
        {
            RCalcSumCollection p_objRes = null;

            RMakeSumsService lService = new RMakeSumsService(p_objOperDoc.BankOperation.ID, p_objOperDoc.TypicalOperationDocumentID, p_objOperDoc.ID, p_nDCID, p_nDCTP);
            try
            {
                lService.Execute(p_objConnection);

                // The service can report errors through ErrorCodes without throwing; raising them
                // here lets the same warnings-only check decide.
                if (!string.IsNullOrEmpty(lService.ErrorCodes))
                    throw new RGeneralException(lService.ErrorCodes, lService.ErrorParameters);
            }
            catch (RGeneralException e)
            {
                if (!p_bIgnoreWarnings || !e.ErrorCollection.ContainsOnlyWarnings) 
                    throw;
            }

            // Unlike the transaction loader, this collection gets no document filter before Load.
            p_objRes = new RCalcSumCollection();
            p_objRes.Load();

            return p_objRes;
        }

    }
}

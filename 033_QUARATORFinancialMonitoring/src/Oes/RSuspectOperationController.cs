/*
 * Runs one of two services for an operation document taken from a script state: a suspicion check,
 * or an OES creation that also returns the new OES ID. The IOperationDocument and string overloads
 * reduce their input to a decimal ID and forward to the decimal overload, so each operation checks
 * for a missing document and calls its service in one place. Each path builds its service from the
 * script state's OWID, EMID and OPDT, calls Execute with the caller's save provider and returns
 * the service's Errors collection. A missing, zero or non-numeric document ID throws
 * RGeneralException instead of returning errors.
 */
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.RunSession;
using QUARATOR.FinancialMonitoring.Oes.Services;
using QUARATOR.Business.BankOperation;
using QUARATOR.FinancialMonitoring.BankOperation;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Core.RunSession;

namespace QUARATOR.FinancialMonitoring.Oes
{
    /// <summary>
    /// Реализация интерфейса для работы контроллера подозрительной операции.
    /// </summary>
    public class RSuspectOperationController : ISuspectOperationController
    {
        #region Construction

        /// <summary>
        /// The class has no fields, so every method works only from its arguments and one instance
        /// can serve any number of calls.
        /// </summary>
        public RSuspectOperationController()
        {
            
        }

        #endregion

        #region ISuspectOperationController Members

        /// <see cref="ISuspectOperationController.CheckSingleOperationDocumentAndWriteOES(IScriptState, QUARATOR.Common.IRSaveProvider)"/>
        public IErrorCollection CheckSingleOperationDocumentAndWriteOES(IScriptState scriptState, QUARATOR.Common.IRSaveProvider provider)
        {
            // Only index 0 of OperationDocuments is checked, so a state holding three documents
            // runs the service once. An empty list throws rather than returning an empty error
            // collection.
            if(scriptState.OperationDocuments.Count > 0)
            {
                // Unlike the ID-based overloads, this path takes the document ID from the script
                // state itself; OPID and the trailing true are passed the same way in both check
                // methods.
                OperationalDocumentSuspecCheckService service = new OperationalDocumentSuspecCheckService(
                    scriptState.OPID,
                    scriptState.OperationDocuments[0].ID,
                    scriptState.OWID,
                    scriptState.EMID,
                    scriptState.OPDT,
                    true);
                service.Execute(provider);

                // Problems found by the service come back in Errors after Execute rather than as
                // exceptions, so callers must inspect the result; only missing input is thrown
                // from here.
                return service.Errors;
            }
            else
            {
                throw new RGeneralException("TEXT", "В операци нет операционных документов");
            }
        }

        /// <see cref="ISuspectOperationController.CheckOperationDocumentAndWriteOES(IScriptState, IOperationDocument, QUARATOR.Common.IRSaveProvider)"/>
        public IErrorCollection CheckOperationDocumentAndWriteOES(IScriptState scriptState, IOperationDocument operdoc, QUARATOR.Common.IRSaveProvider provider)
        {
            // A null document gets the same message as a zero or blank ID in the other overloads,
            // so callers see one kind of error whatever form they passed.
            if (operdoc != null)
            {
                // Forwards only the ID, so a document object whose ID is 0 is still rejected, by
                // the decimal overload.
                return CheckOperationDocumentAndWriteOES(scriptState, operdoc.ID, provider);
            }
            else
            {
                throw new RGeneralException("TEXT", "Операционный документ не указан");
            }
        }

        /// <see cref="ISuspectOperationController.CheckOperationDocumentAndWriteOES(IScriptState, decimal, QUARATOR.Common.IRSaveProvider)"/>
        public IErrorCollection CheckOperationDocumentAndWriteOES(IScriptState scriptState, decimal nOperdocID, QUARATOR.Common.IRSaveProvider provider)
        {
            // Zero means no document: 0 throws, while any other value, including a negative one,
            // reaches the service.
            if (nOperdocID != 0)
            {
                // Built as in CheckSingleOperationDocumentAndWriteOES, except that the document ID
                // comes from the caller.
                OperationalDocumentSuspecCheckService service = new OperationalDocumentSuspecCheckService(
                    scriptState.OPID,
                    nOperdocID,
                    scriptState.OWID,
                    scriptState.EMID,
                    scriptState.OPDT,
                    true);
                service.Execute(provider);

                return service.Errors;
            }
            else
            {
                throw new RGeneralException("TEXT", "Операционный документ не указан");
            }
        }

        /// <see cref="ISuspectOperationController.CheckOperationDocumentAndWriteOES(IScriptState, string, QUARATOR.Common.IRSaveProvider)"/>
        public IErrorCollection CheckOperationDocumentAndWriteOES(IScriptState scriptState, string sOperdocID, QUARATOR.Common.IRSaveProvider provider)
        {
            // Null, empty and whitespace-only strings are all rejected here, before any parsing.
            if (!string.IsNullOrWhiteSpace(sOperdocID))
            {
                decimal nDocID = 0;
                // decimal.TryParse reads the string with the current culture: "123" gives 123,
                // while "12a" fails and throws below. "0" parses, then throws in the decimal
                // overload as an unspecified document.
                bool bConverted = decimal.TryParse(sOperdocID, out nDocID);
                if (!bConverted)
                {
                    throw new RGeneralException("TEXT", "Переданный ИД операционного документа не является числом");
                }

                return CheckOperationDocumentAndWriteOES(scriptState, nDocID, provider);
            }
            else
            {
                throw new RGeneralException("TEXT", "Операционный документ не указан");
            }
        }

        /// <see cref="ISuspectOperationController.CreateOES(IScriptState, decimal, bool, out decimal, QUARATOR.Common.IRSaveProvider)"/>
        public IErrorCollection CreateOES(IScriptState scriptState, decimal nOperdocID, bool bNeedToEvalDecision, out decimal nOesID, QUARATOR.Common.IRSaveProvider provider)
        {
            // The same zero rule as the decimal check overload. On this throwing path nOesID is
            // never assigned, which C# allows because the method leaves by exception.
            if (nOperdocID != 0)
            {
                // Unlike the check service, this one receives no OPID; bNeedToEvalDecision is
                // passed through unchanged.
                OperationalDocumentCreateOESService service = new OperationalDocumentCreateOESService(
                                                                    nOperdocID,
                                                                    scriptState.OWID,
                                                                    scriptState.EMID,
                                                                    scriptState.OPDT,
                                                                    bNeedToEvalDecision);
                service.Execute(provider);
                // Read after Execute, so it holds whatever the service set during the run. It is
                // copied out even when Errors is not empty.
                nOesID = service.OesID;

                return service.Errors;
            }
            else
            {
                throw new RGeneralException("TEXT", "Операционный документ не указан");
            }
        }

        /// <see cref="ISuspectOperationController.CreateOES(IScriptState, string, bool, out decimal, QUARATOR.Common.IRSaveProvider)"/>
        public IErrorCollection CreateOES(IScriptState scriptState, string sOperdocID, bool bNeedToEvalDecision, out decimal nOesID, QUARATOR.Common.IRSaveProvider provider)
        {
            if (!string.IsNullOrWhiteSpace(sOperdocID))
            {
                decimal nDocID = 0;
                bool bConverted = decimal.TryParse(sOperdocID, out nDocID);
                if (!bConverted)
                {
                    throw new RGeneralException("TEXT", "Переданный ИД операционного документа не является числом");
                }

                // Parsed by the same rules as the string check overload, so "0" ends in the
                // decimal CreateOES exception, and nOesID is set there from the service.
                return CreateOES(scriptState, nDocID, bNeedToEvalDecision, out nOesID, provider);
            }
            else
            {
                throw new RGeneralException("TEXT", "Операционный документ не указан");
            }
        }        

        #endregion
    }
}

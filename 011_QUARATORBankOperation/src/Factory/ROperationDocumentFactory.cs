/*
 * Looks up and creates operation documents through the factory base. One overload makes a new
 * document tied to a bank operation and registers it with AddObject, and one fetches by id through
 * GetObject. The third fetches by id and throws if the document found belongs to another bank
 * operation. A null result skips that check. The != on interface references compares identity, so
 * a separate but equal operation object also throws.
 */
using System;
using QUARATOR.Interfaces.BankOperation.ISession;
using QUARATOR.Business.BankOperation;
using QUARATOR.Common;

namespace QUARATOR.BankOperation.Factory
{
    [RFactoryAttribute]
    public class ROperationDocumentFactory : RFactoryBase
    {
        public IOperationDocument GetOperationDocument(IBankOperation bankOperation, decimal id)
        {
            IOperationDocument document = GetOperationDocument(id);

            if ((document != null) && (document.BankOperation != bankOperation))
                throw new Exception(QUARATOR.BankOperation.Errors.ResourceAdapter.Current.OperationDocumentBankOperationMismatchError.ToString());

            return document;
        }
        public IOperationDocument GetOperationDocument(decimal id)
        {
            IOperationDocument document = GetObject<ROperationDocument>(id);

            return document;
        }
        
        public IOperationDocument GetOperationDocument(IBankOperation bankOperation)
        {
            ROperationDocument document = new ROperationDocument(bankOperation);
            AddObject(document);
            return document;
        }
    }
}

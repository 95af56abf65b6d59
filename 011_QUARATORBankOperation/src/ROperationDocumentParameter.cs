/*
 * Concrete, memberless subclass of the new parameter base.
 */
namespace QUARATOR.BankOperation
{
    public class ROperationDocumentParameter : RBankOperationParameterNew
    {
    }
}

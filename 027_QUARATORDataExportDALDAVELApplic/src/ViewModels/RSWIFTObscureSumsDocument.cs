/*
 * Gives RSWIFTOperation its own type, under which the collection and factory load these documents.
 */
using QUARATOR.Business.Payment;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    public class RSWIFTObscureSumsDocument : RSWIFTOperation
    {
        public RSWIFTObscureSumsDocument(decimal id) : base(id) { }

        public RSWIFTObscureSumsDocument() { }
    }
}

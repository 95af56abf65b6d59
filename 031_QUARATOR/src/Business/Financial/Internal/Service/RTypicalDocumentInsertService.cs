/*
 * Exec adapter for the insert procedure. It inherits the input-output ID parameter from the delete
 * adapter and adds one mapped parameter per document field. The caller fills every property and
 * then calls Execute. ParentTypeDoc is nullable, so a document without a parent sends null.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Financial.Internal.Service
{
    [RServiceName("FINANCIALSHEMA.TypicalDocument_Insert", AutoAddErrorParam = true)]
    class RTypicalDocumentInsertService: RTypicalDocumentDeleteService
    {
        [RServiceProperty("TYPEID")]
        public decimal TypeID { get; set; }
        [RServiceProperty("findocname")]
        public string Name { get; set; }
        [RServiceProperty("finnumbertemplate")]
        public string NumberTemplate { get; set; }
        [RServiceProperty("printcopy")]
        public int PrintCopy { get; set; }
        [RServiceProperty("typedoc")]
        public int TypeDoc { get; set; }
        [RServiceProperty("sxemaflags")]
        public string Flags { get; set; }
        [RServiceProperty("kassasimvol")]
        public string KassaSymbol { get; set; }
        [RServiceProperty("cash")]
        public int CashFlags { get; set; }
        [RServiceProperty("printreportname")]
        public string PrintReportName { get; set; }
        [RServiceProperty("ParentTypeDoc")]
        public decimal? ParentTypeDoc { get; set; }
    }
}

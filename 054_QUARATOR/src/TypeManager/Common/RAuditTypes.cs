/*
 * Audit kinds numbered from 792: SingleObjectAudit is 792, and the next three follow as 793, 794
 * and 795.
 */
namespace QUARATOR.TypeManager.Common
{
    using QUARATOR.Business.Core;    
    using QUARATOR.Business.Core.DataAccess;
    using QUARATOR.Core;
    using System.Xml.XPath;
    
    public enum RAuditTypes
    {
        SingleObjectAudit = 792,
        MultiObjectAuditInReport,
        MultiObjectAuditInTypicalPhase,
        AuditWithoutObjects,
    }
}

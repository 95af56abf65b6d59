/*
 * Gives the two states of an audit rule, Disabled as 0 and Enabled as 1. Each member carries a
 * DisplayString attribute with its Russian label, which is the text used when the state is shown.
 */
namespace QUARATOR.Core.Metadata.Audit {
    using System.Xml.Serialization;
    using QUARATOR;
    using QUARATOR.ViewModel.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Core.Metadata;
    using QUARATOR.Core.Metadata.Audit;
    using QUARATOR.Business.BankSecurity;
    using QUARATOR.Business.TypeManager;

    public enum AuditRuleState {
        /// <summary>
        /// Недействующий
        /// </summary>
        [DisplayString("Недействующий")]
        Disabled = 0,
        
        [DisplayString("Действующий")]
        Enabled = 1,
    }
}

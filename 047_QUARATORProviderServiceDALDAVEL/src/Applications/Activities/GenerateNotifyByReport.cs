/*
 * Declares the parameters of a long-running phase that generates notifications from a report. All
 * behaviour comes from the LongPhase base, which receives RNOTIFY.GENERATE_NOTIFY_BYREPORT,
 * GENERATENOTIFY and false from the constructor.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Activity.Core.LongProcedure;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.BankOperation;
using QUARATOR.BusinessWork.ProviderServices.Notification;
using QUARATOR.Common.ProcedureInterfaces;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.ProviderServices.Notification;
using QUARATOR.Common;
using QUARATOR.Business.Address;
using QUARATOR.BusinessWork.Address;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.ProviderServices;
using QUARATOR.BusinessWork.ExternalSystem;
using QUARATOR.Business.TypeManager;
using UDT;
using QUARATOR.TypeManager;
using QUARATOR.Framework;

namespace QUARATOR.ProviderService.DALDAVEL.Applications.Activities
{
    internal sealed class GenerateNotifyByReport : LongPhase
    {
        [ActivityParameter(AlternativeName = "ТиповоеУведомление")]
        protected NumberWrapper NotifyType { get; set; }

        [ActivityParameter(AlternativeName = "ПроверкаУникальности")]
        protected NumberWrapper UnicFlag { get; set; }

        [ActivityParameter(AlternativeName = "КаналОтсылки")]
        protected NumberWrapper CanalType { get; set; }

        /// <summary>
        /// Bound under ВнешняяСистема here, although GenerateNotifyPhase binds a property of the
        /// same name to ФункцияАдреса.
        /// </summary>
        [ActivityParameter(AlternativeName = "ВнешняяСистема")]
        protected StringWrapper AddressFunction { get; set; }

        /// <summary>
        /// Report parameters exist only in this phase, not in GenerateNotifyPhase.
        /// </summary>
        [ActivityParameter(AlternativeName = "ПараметрыОтчета")]
        protected StringWrapper ReportParam { get; set; }

        public GenerateNotifyByReport(IScriptState scriptState)
            : base(scriptState, "RNOTIFY.GENERATE_NOTIFY_BYREPORT", "GENERATENOTIFY", false)
        {
        }
    }
}

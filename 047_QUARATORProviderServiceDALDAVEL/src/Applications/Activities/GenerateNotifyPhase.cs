/*
 * Declares the parameters of the notification generation phase. The LongPhase base receives
 * RNOTIFY.GENERATE_NOTIFY_PHASE and GENERATENOTIFY, without the third argument that
 * GenerateNotifyByReport passes.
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
    internal sealed class GenerateNotifyPhase : LongPhase
    {
        /// <summary>
        /// The parameters are exposed only through their attributes and protected accessors;
        /// nothing in this class reads them.
        /// </summary>
        [ActivityParameter(AlternativeName = "ТиповоеУведомление")]
        protected NumberWrapper NotifyType { get; set; }

        [ActivityParameter(AlternativeName = "ПроверкаУникальности")]
        protected NumberWrapper UnicFlag { get; set; }

        [ActivityParameter(AlternativeName = "КаналОтсылки")]
        protected NumberWrapper CanalType { get; set; }

        /// <summary>
        /// Bound under ФункцияАдреса, whereas the report variant maps AddressFunction to
        /// ВнешняяСистема.
        /// </summary>
        [ActivityParameter(AlternativeName = "ФункцияАдреса")]
        protected StringWrapper AddressFunction { get; set; }

        public GenerateNotifyPhase(IScriptState scriptState)
            : base(scriptState, "RNOTIFY.GENERATE_NOTIFY_PHASE", "GENERATENOTIFY")
        {
        }
    }
}

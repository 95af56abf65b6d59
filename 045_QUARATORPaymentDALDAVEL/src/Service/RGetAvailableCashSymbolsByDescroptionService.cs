/*
 * Describes a collection read through a stored function. The function returns the cash symbols
 * available for an external service at a point of service, optionally narrowed by a complex
 * assignment's template. The constructor keeps the service, the point of service, the assignment
 * and the provider system name. Each property marked RServiceProperty supplies one named function
 * parameter and is computed from those objects whenever it is read, so it reflects their IDs at
 * that moment. Only the assignment may be null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.DataExport.DALDAVEL;
using QUARATOR.External_System;
using QUARATOR.Business;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.BP;
using QUARATOR.Business.BP;
using QUARATOR.Business.Card;
using QUARATOR.Business.CardFile;
using QUARATOR.Business.AutomaticNotifications;
using QUARATOR.Business.AutomaticNotifications.Model;
using QUARATOR.Business.Client;
using QUARATOR.Business.Client.Rule;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.Topology;
using QUARATOR.Business.Data;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Legal;
using QUARATOR.Business.LegalPayment;
using QUARATOR.Business.LegalPayment.Budget;
using QUARATOR.Business.LegalPayment.CommunalWater;
using QUARATOR.Business.LegalPayment.Internet;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Payment.CashDeskVisitIdentificationAndVerification;

using QUARATOR.Core;
using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Service {
    /// <summary>
    /// Описывает получение списка кассых символов по описанию (внешней услуги)
    /// </summary>
    [RReadCollection("PROVIDER_SERVICES.Directory_GetKSSVListByDESC", Method = RReadMethod.RStoredFunction)]
    class RGetAvailableCashSymbolsByDescroptionService : RCollectionServiceAdapter {
        /// <summary>
        /// Формирует объект сервиса из параметров
        /// </summary>
        /// <param name="p_sProviderSystemName">Имя системы провайдера</param>
        /// <param name="p_objService">Внешняя услуга</param>
        /// <param name="p_objPointOfService">Точка обслуживания</param>
        /// <param name="p_objAssignment">Комплексное назначение(может быть null)</param>
        public RGetAvailableCashSymbolsByDescroptionService(string p_sProviderSystemName, RAnyService p_objService, RPointOfService p_objPointOfService, IAssignment p_objAssignment) {
            // References are kept as given. ServiceID and PointOfServiceID dereference the service
            // and the point of service when they are read, while the assignment is allowed to be
            // null.
            objAssignment = p_objAssignment;
            objPointOfService = p_objPointOfService;
            objService = p_objService;
            sProviderSystemName = p_sProviderSystemName;
        }

        /// <summary>
        /// Идентификатор услуги
        /// </summary>
        [RServiceProperty("p_nServiceId")]
        public Decimal ServiceID { get { return objService.ID; } }

        /// <summary>
        /// Идентификатор точки обслуживания
        /// </summary>
        [RServiceProperty("p_nSourcePointID")]
        public Decimal PointOfServiceID { get { return objPointOfService.ID; } }

        /// <summary>
        /// Идентификатор т комплексного назначения или null
        /// </summary>
        [RServiceProperty("p_nDescriptionID")]
        public Decimal? AssignmentID {
            // This sends the ID of the assignment's template, not of the assignment itself. It is
            // null when there is no assignment or the assignment has no template.
            get {
                if (objAssignment != null && objAssignment.Template != null) {
                    return objAssignment.Template.ID;
                }
                else {
                    return null;
                }
            }
        }

        /// <summary>
        /// Имя системы провайдера
        /// </summary>
        [RServiceProperty("p_sSYSN")]
        public string ProviderSystemName { get { return sProviderSystemName; } }

        /// <summary>
        /// State read by the property getters; it is set only in the constructor.
        /// </summary>
        RAnyService objService;
        RPointOfService objPointOfService;
        IAssignment objAssignment;
        string sProviderSystemName;
    }

}

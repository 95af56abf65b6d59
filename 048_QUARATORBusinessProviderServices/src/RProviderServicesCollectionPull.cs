/*
 * Builds cached, filtered copies of standard collections that list the settings of typical
 * provider messages. Directions take every OutOfBankDirection entry whose ID is positive. Each of
 * the other getters keeps only the OutOfBankSendMode entry with one fixed ID, from 1 to 8. Each
 * static field is filled on the first call and returned unchanged on later calls. The cached
 * collection is not rebuilt if the source collection changes later.
 */
#region

using System.Linq;

using QUARATOR.Collection;

#endregion

namespace QUARATOR.Business.ProviderServices
{
    /// <summary>
    /// Фабрика списков параметров типовых сообщений ДБО
    /// </summary>
    public class RProviderServicesCollectionPull
    {
        /// <summary>
        /// Направление сообщения 
        /// </summary>
        private static RStandardCollection objTypicalProviderMessageDirections;

        /// <summary>
        /// Способ отправки ответного сообщения
        /// </summary>
        private static RStandardCollection objTypicalProviderMessageAnswerModeTypes;

        /// <summary>
        /// Способ доставки сообщения
        /// </summary>
        private static RStandardCollection objTypicalProviderMessageDeliveryModeTypes;

        /// <summary>
        /// Способ подписки
        /// </summary>
        private static RStandardCollection objTypicalProviderMessageSubscriptionModeTypes;

        /// <summary>
        /// Связь с открытым сервисом
        /// </summary>
        private static RStandardCollection objTypicalProviderMessageServiceLinkTypes;

        /// <summary>
        /// Требуется ли решение по сообщению
        /// </summary>
        private static RStandardCollection objTypicalProviderMessageNeedDecisionTypes;

        /// <summary>
        /// Внутреубанковская доставка
        /// </summary>
        private static RStandardCollection objTypicalProviderMessageInsideDeliviryModeTypes;

        /// <summary>
        /// EMail доставка
        /// </summary>
        private static RStandardCollection objTypicalProviderMessageEMailDeliviryModeTypes;

        /// <summary>
        /// SMS доставка
        /// </summary>
        private static RStandardCollection objTypicalProviderMessageSMSDeliviryModeTypes;

        /// <summary>
        /// Направление сообщения 
        /// </summary>
        public static RStandardCollection GetTypicalProviderMessageDirections()
        {
            if (objTypicalProviderMessageDirections == null)
            {
                // Entries with an ID of 0 or below are left out of the direction list.
                var entries = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.OutOfBankDirection).Where(entry => entry.ID > 0);
                objTypicalProviderMessageDirections = new RStandardCollection(entries);
            }
            return objTypicalProviderMessageDirections;
        }

        /// <summary>
        /// Способ отправки ответного сообщения
        /// </summary>
        public static RStandardCollection GetTypicalProviderMessageAnswerModeTypes()
        {
            if (objTypicalProviderMessageAnswerModeTypes == null)
            {
                // Keeps only the entry with ID 1. If the source has no such entry, the cached
                // collection is empty and stays cached, because the null check only rebuilds a
                // missing field.
                var entries = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.OutOfBankSendMode).Where(entry => entry.ID == 1);
                objTypicalProviderMessageAnswerModeTypes = new RStandardCollection(entries);
            }
            return objTypicalProviderMessageAnswerModeTypes;
        }


        /// <summary>
        ///  Способ обработки сообщения
        /// </summary>
        public static RStandardCollection GetTypicalProviderMessageDeliveryModeTypes()
        {
            if (objTypicalProviderMessageDeliveryModeTypes == null)
            {
                // Keeps only the send-mode entry with ID 2.
                var entries = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.OutOfBankSendMode).Where(entry => entry.ID == 2);
                objTypicalProviderMessageDeliveryModeTypes = new RStandardCollection(entries);
            }
            return objTypicalProviderMessageDeliveryModeTypes;
        }


        /// <summary>
        ///  Способ подписки
        /// </summary>
        public static RStandardCollection GetTypicalProviderMessageSubscriptionModeTypes()
        {
            if (objTypicalProviderMessageSubscriptionModeTypes == null)
            {
                // Keeps only the send-mode entry with ID 3.
                var entries = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.OutOfBankSendMode).Where(entry => entry.ID == 3);
                objTypicalProviderMessageSubscriptionModeTypes = new RStandardCollection(entries);
            }
            return objTypicalProviderMessageSubscriptionModeTypes;
        }

        /// <summary>
        ///  Связь с открытым сервисом
        /// </summary>
        public static RStandardCollection GetTypicalProviderMessageServiceLinkTypes()
        {
            if (objTypicalProviderMessageServiceLinkTypes == null)
            {
                // Keeps only the send-mode entry with ID 4.
                var entries = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.OutOfBankSendMode).Where(entry => entry.ID == 4);
                objTypicalProviderMessageServiceLinkTypes = new RStandardCollection(entries);
            }
            return objTypicalProviderMessageServiceLinkTypes;
        }

        /// <summary>
        ///  Требуется ли решение по сообщению
        /// </summary>
        public static RStandardCollection GetTypicalProviderMessageNeedDecisionTypes()
        {
            if (objTypicalProviderMessageNeedDecisionTypes == null)
            {
                // Keeps only the send-mode entry with ID 5.
                var entries = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.OutOfBankSendMode).Where(entry => entry.ID == 5);
                objTypicalProviderMessageNeedDecisionTypes = new RStandardCollection(entries);
            }
            return objTypicalProviderMessageNeedDecisionTypes;
        }


        /// <summary>
        ///  Внутреубанковская доставка
        /// </summary>
        public static RStandardCollection GetTypicalProviderMessageInsideDeliviryModeTypes()
        {
            if (objTypicalProviderMessageInsideDeliviryModeTypes == null)
            {
                // Keeps only the send-mode entry with ID 6.
                var entries = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.OutOfBankSendMode).Where(entry => entry.ID == 6);
                objTypicalProviderMessageInsideDeliviryModeTypes = new RStandardCollection(entries);
            }
            return objTypicalProviderMessageInsideDeliviryModeTypes;
        }
        /// <summary>
        ///  EMail доставка
        /// </summary>
        public static RStandardCollection GetTypicalProviderMessageEMailDeliviryModeTypes()
        {
            if (objTypicalProviderMessageEMailDeliviryModeTypes == null)
            {
                // Keeps only the send-mode entry with ID 7.
                var entries = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.OutOfBankSendMode).Where(entry => entry.ID == 7);
                objTypicalProviderMessageEMailDeliviryModeTypes = new RStandardCollection(entries);
            }
            return objTypicalProviderMessageEMailDeliviryModeTypes;
        }

        /// <summary>
        ///  SMS доставка
        /// </summary>
        public static RStandardCollection GetTypicalProviderMessageSMSDeliviryModeTypes()
        {
            if (objTypicalProviderMessageSMSDeliviryModeTypes == null)
            {
                // Keeps only the send-mode entry with ID 8. Like the others, it is built once and
                // reused.
                var entries = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.OutOfBankSendMode).Where(entry => entry.ID == 8);
                objTypicalProviderMessageSMSDeliviryModeTypes = new RStandardCollection(entries);
            }
            return objTypicalProviderMessageSMSDeliviryModeTypes;
        }
    }
}

/*
 * Turns a client into a historical snapshot object. The private helper looks up the client's cut
 * of history, passing null as the date. The public overloads wrap the found cut's ID in a
 * historical natural-client or legal-client object.
 */
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Legal;
using QUARATOR.Common;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
    class HistoricalHelper
    {
        /// <summary>
        /// If no cut of history is found, this throws RGeneralException with the client's TypeID
        /// and ID in the message, so callers never receive null.
        /// </summary>
        private static RCutOfHistory getLastClientCutOfHistory(IClient client)
        {
            RCutOfHistory cutOfHistory = RCutOfHistory.GetObjectCutOfHistoryOnDate(client, null);
            if (cutOfHistory == null)
            {
                throw new RGeneralException("TEXT", string.Format("Для объекта: Тип={0}, ИД={1}, не найден актуальный срез истории", client.TypeID, client.ID));
            }
            return cutOfHistory;
        }

        /// <summary>
        /// The natural and legal overloads share the lookup and differ only in the historical type
        /// built from the cut's ID.
        /// </summary>
        public static IHistoricalRegisteredClient GetLastHistoricalClientState(INatural naturalClient)
        {
            RCutOfHistory cutOfHistory = getLastClientCutOfHistory(naturalClient);
            return new RHistoricalRegisteredClient(cutOfHistory.ID);
        }

        public static IHistoricalRegisteredLegal GetLastHistoricalClientState(ILegal legalClient)
        {
            RCutOfHistory cutOfHistory = getLastClientCutOfHistory(legalClient);
            return new RHistoricalRegisteredLegal(cutOfHistory.ID);
        }
    }
}

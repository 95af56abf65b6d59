/*
 * Builds a history record for a client's stop-list state, keyed by the client's ID, with a type ID
 * chosen by whether the client is natural or legal. Both constructors set the same fields, and the
 * stop-list manager adds this object to the save provider's history objects.
 */
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.FinancialMonitoring
{
    /// <summary>
    /// Класс для истории клиентов в стоп-листах
    /// </summary>
    public class RClientStoplistHistoryInfo : RObject
    {
        private RObjectStandardTypes ClientType { get; set; }

        public RClientStoplistHistoryInfo(decimal nCientID, RObjectStandardTypes clientType)
            : base(true)
        {
            ID = nCientID;
            ClientType = clientType;
            // Any client type other than NaturalClient maps to LegalClientStoplistInfo, not just
            // legal clients.
            this.SetTypeID(ClientType == RObjectStandardTypes.NaturalClient ? RObjectStandardTypes.ClientStoplistInfo : RObjectStandardTypes.LegalClientStoplistInfo);
        }

        public RClientStoplistHistoryInfo(QUARATOR.Business.Client.IClient client)
            : base(true)
        {
            ID = client.ID;
            ClientType = (RObjectStandardTypes)client.TypeID;
            this.SetTypeID(ClientType == RObjectStandardTypes.NaturalClient ? RObjectStandardTypes.ClientStoplistInfo : RObjectStandardTypes.LegalClientStoplistInfo);
        }
    }
}

using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.Client.Services
{
    /// <summary>
    /// Получить полный адрес в соответствии с шаблоном для HistoricalClient
    /// </summary>
    [RServiceName("H_ADRESS.GetTemplateAddress", AutoAddErrorParam = false)]
    internal class RGetHistoricalClientFullAddressService : RExecServiceAdapter
    {
        /// <summary>
        /// Инициализация с параметрами
        /// </summary>
        /// <param name="client">Клиент</param>
        /// <param name="templateID">Шаблон</param>
        /// <param name="addressType">Вид адреса</param>
        public RGetHistoricalClientFullAddressService(RHistoricalClient client, decimal templateID, decimal addressType)
        {
            Client = client;
            TemplateID = templateID;
            // The procedure's return value, the full address, is limited to 2000 characters.
            AddressType = addressType;
        }

        /// <summary>
        /// Клиент
        /// </summary>
        [RNonServiceProperty]
        public RHistoricalClient Client { get; set; }

        /// <summary>
        /// HTID
        /// </summary>
        [RServiceProperty("p_HTID")]
        private decimal HTID { get { return Client.ID; } }

        /// <summary>
        /// Id объекта
        /// </summary>
        [RServiceProperty("P_ObjectID")]
        private decimal ObjectID { get { return Client.ClientId; } }

        /// <summary>
        /// Тип объекта
        /// </summary>
        [RServiceProperty("P_ObjectType")]
        private decimal ObjectType { get { return Client.TypeID; } }

        /// <summary>
        /// Id шаблона
        /// </summary>
        [RServiceProperty("P_TemplateID")]
        public decimal TemplateID { get; set; }

        /// <summary>
        /// Вид адреса
        /// </summary>
        [RServiceProperty("P_AddressType")]
        public decimal AddressType { get; set; }

        /// <summary>
        /// Полный адрес
        /// </summary>
        [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Varchar2, Size = 2000)]
        public string ResultAddress { get; set; }
    }
}

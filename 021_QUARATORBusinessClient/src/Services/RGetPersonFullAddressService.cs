/*
 * Binds a client to the PERSON.GetPersonFullAddress service. Three input parameters (identifier,
 * residency flag and type) are computed from the client whenever they are read, and one string
 * parameter holds the address. The address property is marked as an output of up to 2000
 * characters and is the only parameter with a setter, so its value is assigned from outside rather
 * than from the client.
 */
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Business.Client.Services
{
    /// <summary>
    /// Получить полный адрес клиента.
    /// </summary>
    [RServiceNameAttribute("PERSON.GetPersonFullAddress", AutoAddErrorParam = false)]
    class RGetPersonFullAddressService : RExecServiceAdapter
    {
        #region Конструкторы

        /// <summary>
        /// Сервис получения полного адреса клиента.
        /// </summary>
        /// <param name="client">Клиент.</param>
        public RGetPersonFullAddressService(RBaseClient client)
        {
            // Client also has a public setter, so it can be replaced after construction; the
            // getters use whichever client is current.
            Client = client;
        }

        #endregion //Конструкторы

        #region Свойства

        /// <summary>
        /// Клиент.
        /// </summary>
        [RNonServicePropertyAttribute]
        public RBaseClient Client { get; set; }
        /// <summary>
        /// Id клиента
        /// </summary> 
        [RServicePropertyAttribute("p_nClientID")]
        private decimal CLID
        {
            get
            {
                return Client.ID;
            }
        }
        /// <summary>
        /// Признак резидента
        /// </summary>
        [RServicePropertyAttribute("p_nIsResident")]
        private decimal IsResident
        {
            get
            {
                // Only a Resident value of exactly 1 yields 1; any other value, for example 0 or
                // 2, is sent as 0.
                return Client.Resident == 1 ? 1 : 0;
            }
        }
        /// <summary>
        /// Тип
        /// </summary>
        [RServicePropertyAttribute("p_nClientType")]
        private decimal TPID
        {
            get
            {
                return Client.TypeID;
            }
        }
        /// <summary>
        /// Полный адрес клиента
        /// </summary>
        [RServicePropertyAttribute("p_sAddress",
            Direction = ParameterDirection.Output,
            OutDbType = DbParameterType.NVarChar,
            Size = 2000)]
        public string ResultAddress
        { get; set; }

        #endregion //Свойства
    }
}

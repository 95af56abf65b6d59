/*
 * Wraps a client so that its identifier and modification date become the two parameters of the
 * PERSON.SetPersonChangeDate service, through properties tagged with parameter names. Both values
 * are read from the client each time the properties are read, so the client's current state is
 * what gets passed.
 */
using QUARATOR.Common;
using System;
using System.Collections.Concurrent;

namespace QUARATOR.Business.Client.Services
{
    [RServiceNameAttribute("PERSON.SetPersonChangeDate", AutoAddErrorParam = false)]
    class ClientSetPersonChangeDateService : RExecServiceAdapter
    {
        #region Конструкторы

        /// <summary>
        /// Сервис актуализации даты изменения клиента.
        /// </summary>
        /// <param name="client">Клиент.</param>
        public ClientSetPersonChangeDateService(RClient client)
        {
            // A null client is accepted here, but both parameter getters then throw when read.
            Client = client;
        }


        #endregion Конструкторы

        #region Свойства

        /// <summary>
        /// Клиент.
        /// </summary>
        [RNonServicePropertyAttribute]
        private RClient Client { get; set; }
        /// <summary>
        /// Id клиента
        /// </summary> 
        [RServicePropertyAttribute("p_nCLID")]
        private decimal ClientID
        {
            get
            {
                return Client.ID;
            }
        }
        /// <summary>
        /// Дата изменения клиента.
        /// </summary> 
        [RServicePropertyAttribute("p_dtCDAT")]
        private DateTime? ModifyDate
        {
            get
            {
                // Null when the client has no modification date, since the property is nullable.
                return Client.ModifyDate;
            }
        }

        #endregion Свойства
    }
}

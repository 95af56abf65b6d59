using System.Data;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.Core;

namespace QUARATOR.Core.Event.Service
{
    /// <summary>
    /// Polling call with only output parameters. Each XML output has a buffer of 32000 characters,
    /// and each count goes with its XML.
    /// </summary>
    [RServiceName("EVENT.GetUDPMessageList", AutoAddErrorParam = false)]
    internal class GetUDPMessageListService : RExecServiceAdapter
    {
        /// <summary>
        /// XML-документ в виде строки, содержащий UDP-сообщения всех подписчиков текущего
        /// клиента
        /// </summary>
        [RServiceProperty("p_sUDPXML", Direction=ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 32000)]
        public string UDPXML { get; private set; }

        /// <summary>
        /// Также содержит количество новых UDP-сообщения для текущего клиента,
        /// добавленных после предыдущей выборки
        /// </summary>
        [RServiceProperty("p_nUDPCount", Direction=ParameterDirection.Output, OutDbType = DbParameterType.Int32)]
        public int UDPCount { get; private set; }

        /// <summary>
        /// XML-документ в виде строки, содержащий новые динамические мнемоники для
        /// текущего клиента
        /// </summary>
        [RServiceProperty("p_sOperationsXML", Direction=ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 32000)]
        public string OperationsXML { get; private set; }

        /// <summary>
        /// Содержит количество новых динамических мнемоник, для текущего клиента
        /// </summary>
        [RServiceProperty("p_nOperationsCount", Direction=ParameterDirection.Output, OutDbType = DbParameterType.Int32)]
        public int OperationsXMLCount { get; private set; }

        /// <summary>
        /// XML-документ в виде строки, содержащий новые JMS-сообщения.
        /// </summary>
        [RServiceProperty("p_sJMSXML", Direction=ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 32000)]
        public string JMSXML { get; private set; }

        /// <summary>
        /// Содержит количество новых JMS-сообщений.
        /// </summary>
        [RServiceProperty("p_nJMSCount", Direction=ParameterDirection.Output, OutDbType = DbParameterType.Int32)]
        public int JMSCount { get; private set; }
    }
}

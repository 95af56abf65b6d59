/*
 * Starts and stops the event manager resolved from ServiceLocator as part of the activity
 * lifecycle. When that manager is a UDPEventManager, OnStarted first configures its schema name,
 * database name and multicast group. Each setting comes from activity parameters first, then from
 * configuration or the server parameter table. Register is called only after all of this, and
 * OnTerminating calls Unregister before the base termination.
 */
using System;
using System.Net;
using QUARATOR.Activity.Core;
using QUARATOR.Core.Event;
using QUARATOR.Unity.Core;
using QUARATOR.Configuration.Core;
using QUARATOR.Protocol.Core;
using QUARATOR.Common;
using QUARATOR.Collection;

namespace QUARATOR.Activity.Event
{
    /// <summary>
    /// Удаленное оповещение другие модули об изменениях каких либо
    /// данных на сервере. Запуск обработчика событий
    /// </summary>
    internal class REventManagerActivity : RBaseActivity
    {
        /// <summary>
        /// Resolved once in the constructor, so OnStarted and OnTerminating always act on the same
        /// manager instance.
        /// </summary>
        private IEventManager m_EventManager;

        /// <summary>
        /// Конструктор
        /// </summary>
        public REventManagerActivity()
        {
            // The code below calls Register and Unregister on this value without a null check, so
            // the ServiceLocator registration must exist before the activity runs.
            m_EventManager = ServiceLocator.Instance.Resolve<IEventManager>();
        }

        /// <summary>
        /// Операции перед началом Активности
        /// </summary>
        protected override void OnStarting(IActivityParameters parameters)
        {
            RProtocolManager.Current.PutMessage(
                RProtocolMessageTypes.Information,
                "Запуск обработчика событий...");
            base.OnStarting(parameters);
        }

        /// <summary>
        /// Весь код связанный с запуском активности выполняется в этом
        /// месте.
        /// </summary>
        protected override void OnStarted()
        {
            // Получаем SCHEMA и DBNAME, если нужно то в первую очередь параметры через командную строку
            var udpMgr = m_EventManager as UDPEventManager;
            string strMulticastGroupName = null;
            // Parameter lookups happen only for a UDP manager. A parameter that is absent or null
            // leaves the manager's current value in place.
            if (udpMgr != null && Parameters != null)
            {
                var schemaParameterValue = Parameters["SCHEMA"];
                if (schemaParameterValue != null && !schemaParameterValue.IsNull)
                {
                    udpMgr.SchemaName = (string)schemaParameterValue.Value.GetValue();
                }
                schemaParameterValue = Parameters["DBNAME"];
                if (schemaParameterValue != null && !schemaParameterValue.IsNull)
                {
                    udpMgr.DBName = (string)schemaParameterValue.Value.GetValue();
                }
                schemaParameterValue = Parameters["UDP_MULTICAST_GROUP_NAME"];
                if (schemaParameterValue != null && !schemaParameterValue.IsNull)
                {
                    strMulticastGroupName = (string)schemaParameterValue.Value.GetValue();
                }
            }
            // если не передано, то из config
            if (udpMgr != null && String.IsNullOrEmpty(udpMgr.SchemaName))
            {
                // Used only when no SCHEMA parameter set a name; BaseCreator from the
                // connection-parameters section becomes the schema.
                var connectionParameters = RConfigurationManager.Instance.GetConnectionParametersSection();
                udpMgr.SchemaName = connectionParameters.BaseCreator;
            }
            // можно получить из БД из таблицы параметров сервера
            if (String.IsNullOrEmpty(strMulticastGroupName) && REnvironment.Current.IsSQLInitialized)
            {
                // A failure reading the server parameter table is logged and not rethrown, so
                // startup continues with the default group.
                try
                {
                    strMulticastGroupName = REnvironment.Current.BankConfigReader.GetStringValue(RUserCollectionTypes.EventsMulticastGroupName);
                }
                catch (Exception e)
                {
                    REnvironment.Current.Protocol.PutExceptionMessage(e);
                }
            }
            // если нигде не присутствует информация, то используется адрес по умолчанию
            if (udpMgr != null && !String.IsNullOrWhiteSpace(strMulticastGroupName))
            {
                // The value is read as "address:port". Text before the first colon becomes
                // GroupAddress, the second part becomes ReceivePort, and any further parts are
                // ignored. A value with no colon changes only the address.
                string[] arrMulticastGroupName = strMulticastGroupName.Split(':');
                if (arrMulticastGroupName.Length > 0)
                {
                    try
                    {
                        // On a parse failure the error is logged and the manager keeps its
                        // previous GroupAddress, so an invalid address falls back to the default
                        // group rather than stopping startup.
                        udpMgr.GroupAddress = IPAddress.Parse(arrMulticastGroupName[0]);
                    }
                    catch (Exception e)
                    {
                        REnvironment.Current.Protocol.PutExceptionMessage(e);
                        REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.TechError, String.Format(
                            "Неверный формат адреса групповой рассылки: '{0}'", arrMulticastGroupName[0]));
                    }
                    if (arrMulticastGroupName.Length > 1)
                    {
                        try
                        {
                            // A non-numeric port, such as "abc" after the colon, is logged and
                            // leaves ReceivePort unchanged.
                            udpMgr.ReceivePort = Int32.Parse(arrMulticastGroupName[1]);
                        }
                        catch (Exception e)
                        {
                            REnvironment.Current.Protocol.PutExceptionMessage(e);
                            REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.TechError, String.Format(
                                "Неверный формат номера порта '{0}' в адресе групповой рассылки", arrMulticastGroupName[1]));
                        }
                    }
                }
            }

            // All settings are applied first: UDPEventManager's VirtRegister passes GroupAddress
            // and ReceivePort to its listener thread as values when the thread starts, so changes
            // made afterwards do not move a running listener.
            m_EventManager.Register();
            base.OnStarted();
        }

        /// <summary>
        /// Выполнить перед окончанием работы Активности
        /// </summary>
        protected override void OnTerminating()
        {
            // останов диспетчера событий
            m_EventManager.Unregister();
            // The manager is unregistered before base termination runs, so its listener threads
            // are stopped first.
            base.OnTerminating();
        }
    }
}

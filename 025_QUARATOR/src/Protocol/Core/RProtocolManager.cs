/*
 * Lazily builds the single IProtocol returned by Current and caches it in a static field. The kind
 * comes from the protocol configuration section. A missing section or an empty or "Y"
 * UseOuterLogger gives a Log4NetProtocol; any other value asks the service locator. Any exception
 * while building falls back first to a Log4NetProtocol built with other arguments, then to an
 * RFileProtocol, and each fallback logs the exception it caught.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Configuration.Core;
using QUARATOR.Core.Log4Net;
using QUARATOR.Unity.Core;
using QUARATOR.ViewModel.Application;

namespace QUARATOR.Protocol.Core
{
    /// <summary>
    /// Класс, содержащий методы и поля для работы с Протоколом.
    /// </summary>
    internal static class RProtocolManager
    {
        private static IProtocol m_Current = null;
        private static ISplashViewModel m_Splash = null;

        public static IProtocol Current
        {
            get { return GetCurrent(); }
        }

        private static IProtocol GetCurrent()
        {
            // The unlocked read lets every call after the first return the cached protocol without
            // taking the lock.
            IProtocol protocol = RProtocolManager.m_Current;

            if (protocol == null)
            {
                lock (typeof(RProtocolManager))
                {
                    // Read again under the lock, because another thread may have built and stored
                    // a protocol while this one waited.
                    protocol = RProtocolManager.m_Current;
                    if (protocol == null)
                    {
                        try
                        {
                            string useOuterLogger = "Y";

                            RProtocolSection protocolSection = null;
                            // Configuration errors are swallowed, so the "Y" default above applies
                            // and Log4Net is chosen.
                            try
                            {
                                protocolSection = RConfigurationManager.Instance.GetProtocolSection();
                            }
                            catch
                            {
                            }

                            if (protocolSection != null)
                                useOuterLogger = protocolSection.UseOuterLogger;

                            // The comparison ignores case, so "y" also selects Log4Net; a value
                            // such as "N" goes to the service locator.
                            if (String.IsNullOrEmpty(useOuterLogger) || String.Compare(useOuterLogger, "Y", true) == 0)
                            {
                                protocol = new Log4NetProtocol();
                            }
                            else
                            {
                                try
                                {
                                    protocol = ServiceLocator.Instance.Resolve<IProtocol>();
                                }
                                catch (ResolutionFailedException)
                                {
                                    // If resolution fails before SQL is initialized, protocol
                                    // stays null, null is cached and returned, and the next read
                                    // of Current tries again.
                                    if (REnvironment.Current.SQLInitialized)
                                        protocol = new RBaseProtocol(false);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            //Пробуем записать ошибку в лог-файл, чтобы не потерять её
                            try
                            {
                                // Reached when building the chosen protocol throws; if this
                                // fallback throws too, RFileProtocol is the last resort.
                                protocol = new Log4NetProtocol(true, null, true);
                                protocol.PutExceptionMessage(e);
                            }
                            catch (Exception ie)
                            {
                                protocol = new RFileProtocol();
                                protocol.PutExceptionMessage(ie);
                            }
                        }
                        RProtocolManager.m_Current = protocol;
                    }
                }
            }

            return protocol;
        }

        private static ISplashViewModel Splash
        {
            get { return m_Splash; }
            set { m_Splash = value; }
        }
    }
}

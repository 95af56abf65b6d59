using System;

namespace QUARATOR.Unity.Core
{
    /// <summary>
    /// Locates the service and service life cycle
    /// </summary>
    public class ServiceLocator
    {
        /// <summary>
        /// Initializing the Service Locator
        /// </summary>
        /// <param name="serviceLocator">Instance of service locator</param>
        public static void SetServiceLocatorProvider(IServiceLocator serviceLocator)
        {
            Instance = serviceLocator;             
        }

        public static void SetServiceLocatorProvider(Func<IServiceLocator> serviceLocator)
        {
            // The factory is invoked once, here, and only its result is stored; later calls to
            // Instance never re-run it.
            Instance = serviceLocator.Invoke(); 
        }

        /// <summary>
        /// Stays null until one of the SetServiceLocatorProvider overloads has run.
        /// </summary>
        public static IServiceLocator Instance { get; internal set; }
    }
}

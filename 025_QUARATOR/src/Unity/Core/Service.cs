/*
 * Provides the application's service locator: a map from interface types to implementation
 * entries, filled once from an XML resource and extended at run time by the Register methods. Each
 * resolve looks the interface up under the shared lock, loads the implementing assembly and caches
 * its parameterless constructor on first use, then returns the cached singleton or a new instance.
 * TryResolve reports failure by returning null or default and leaving the cause in a thread-static
 * field; Resolve logs that cause as a debug message and rethrows it. UnityRun.Run installs a new
 * locator, which reads the XML in its constructor, as ServiceLocator.Instance.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Reflection;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Windows.Interop;
using System.Runtime.ExceptionServices;
using QUARATOR.ServiceModel.WCF;
using QUARATOR.ServicesModel.WCF;
using QUARATOR.Core.Properties;


namespace QUARATOR.Unity.Core
{
	/// <summary>
	/// One entry per interface: the assembly file and type name to load, the constructor cached
	/// once loaded, and for singletons the shared instance; IsRegistered false means the next
	/// resolve must load the type first.
	/// </summary>
	class Interface2TypeDescription
	{
		public string AssemblyName { get; set; }
		public string TypeName { get; set; }
		public bool IsRegistered { get; set; }
		public bool IsSingleton { get; set; }
		public ConstructorInfo Constructor { get; set; }
		public object SingletonObject { get; set; }
	}

    class ServiceLocatorHelper : MultiThreadCompatibleObject, IServiceLocator
    {
		private IDictionary<Type, Interface2TypeDescription> m_Interface2TypeMap;
		/// <summary>
		/// Shared by all locator instances but separate per thread; Register also writes it when a
		/// type lacks a parameterless constructor, though Register itself does not throw.
		/// </summary>
		[ThreadStatic]
		private static Exception tryResolveInnerException;

		public ServiceLocatorHelper()
            : base()
        {
			InitializeInterfacesMap();
        }

		/// <summary>
		/// Double-checked so the map is built once; each SharedComponents element names an
		/// interfaces assembly, and its component entries map an interface name to a realization
		/// type and a singleton flag.
		/// </summary>
		private void InitializeInterfacesMap()
		{
			if (m_Interface2TypeMap == null)
				lock (SyncObject)
					if (m_Interface2TypeMap == null)
					{
						Dictionary<Type, Interface2TypeDescription> map = new Dictionary<Type, Interface2TypeDescription>();
						XmlDocument doc = new XmlDocument();
						// With no resolver, the resource XML cannot pull in external DTDs or
						// entities.
						doc.XmlResolver = null;
						doc.LoadXml(Resources.Interfaces);
						Resources.ResourceManager.ReleaseAllResources();
						XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
						XmlElement root = doc.DocumentElement;
						var sharedComponents = root.SelectNodes("//SharedComponents", nsmgr);
						foreach (XmlNode sharedComponentNode in sharedComponents)
						{
                            string interfacesAssemblyName = sharedComponentNode.Attributes["interfacesAssemblyName"].Value;
                            // The interfaces assembly is loaded at once to turn names into Type
                            // keys, while implementation assemblies are only recorded by file name
                            // and loaded on first resolve.
                            var interfacesAssembly = AssemblyHelper.LoadFrom(interfacesAssemblyName);
							var assemblies = sharedComponentNode.SelectNodes("assembly", nsmgr);
							foreach (XmlNode assemblyNode in assemblies)
							{
								string assemblyPath = assemblyNode.Attributes["assemblyFile"].Value;
								var components = assemblyNode.SelectNodes(".//component", nsmgr);
								foreach (XmlNode componentNode in components)
								{
									// A missing attribute, an unparsable isSingleton, an unknown
									// interface name (GetType throws) or an interface listed twice
									// (Add throws) makes the constructor fail.
									string sInterfaceName = componentNode.Attributes["interfaceName"].Value;
									string sRealizationType = componentNode.Attributes["realizationType"].Value;
									string sIsSingleton = componentNode.Attributes["isSingleton"].Value;

									Interface2TypeDescription propertyMap = new Interface2TypeDescription();
									// Interned so entries from the same assembly element share one
									// string instance.
									propertyMap.AssemblyName = string.Intern(assemblyPath);
									propertyMap.TypeName = sRealizationType;
									propertyMap.IsSingleton = Convert.ToBoolean(sIsSingleton);

									Type TInterface = interfacesAssembly.GetType(sInterfaceName, true);
									map.Add(TInterface, propertyMap);
								}
							}
						}
						// Assigned only after the map is complete.
						m_Interface2TypeMap = map;
					}
		}

		/// <summary>
		/// Returns default(T) when the untyped resolve gives null; an object not of type T throws
		/// InvalidCastException.
		/// </summary>
		private T _TryResolve<T>()
		{
			object resObj = _TryResolve(typeof(T));
			if (resObj != null)
				return (T)resObj;
			return default(T);
		}

		private object _TryResolve(Type typeToResolve)
		{
			object retVal = null;
			// The last failure is kept in a per-thread field for Resolve to rethrow; it is reset on
			// each attempt.
			tryResolveInnerException = null;
			// Lookup, lazy load and singleton creation all run under the lock, so concurrent first
			// resolves create a singleton once.
			lock (SyncObject)
			{
				try
				{
					Interface2TypeDescription typeConfig = null;
					if (m_Interface2TypeMap.TryGetValue(typeToResolve, out typeConfig))
					{
						if (!typeConfig.IsRegistered)
						{   //Тип известен, но не был загружен ранее.
							// Uses the same fixed version and no-key form as AssemblyHelper, but
							// keeps the file name's case.
							AssemblyName name = new AssemblyName(string.Format("{0}, Version=2.8.14.0, Culture=neutral, PublicKeyToken=null", typeConfig.AssemblyName.Replace(".dll", "")));
							Assembly a = Assembly.Load(name);
							Type t = a.GetType(typeConfig.TypeName, true);
                            var constructor = t.GetConstructor(Type.EmptyTypes);
                            if (constructor != null)
                            {                                
                                typeConfig.Constructor = constructor;
                                typeConfig.IsRegistered = true;//можно создавать по запросу.
                            }
                            else
                            {
                                // The entry stays unregistered, so retVal stays null and every
                                // later resolve retries the load and fails the same way.
                                tryResolveInnerException = new ResolutionFailedException(string.Format("Не найден конструктор без параметров для типа '{0}'", t));
                            }
						}
						if (typeConfig.IsRegistered)
						{   //Тип известен и был загружен.
							if (typeConfig.IsSingleton)
							{   //сначала пытаемся создать экземпляр;
								// Created on first resolve and reused; if the constructor throws,
								// SingletonObject stays null and the next resolve tries again.
								if (typeConfig.SingletonObject == null)
									typeConfig.SingletonObject = typeConfig.Constructor.Invoke(null);
								retVal = typeConfig.SingletonObject;
							}
							else
							{   //запрошен новый обект, не отслеживаемый.
								retVal = typeConfig.Constructor.Invoke(null);
							}
						}
					}
					else
					{   //тип не зарегистрован в таблице трансляции интерфейсов.
						tryResolveInnerException = new ResolutionFailedException(string.Format("Не найден запрашиваемый разделяемый компонент, реализующий '{0}'", typeToResolve));
					}
				}
				catch (Exception ex)
				{
					// Load, type and constructor failures are stored, not thrown; the caller only
					// sees null.
					tryResolveInnerException = ex;
				}
			}
			return retVal;
		}

		private T ResolveUsingSharedAssembliesConfiguration<T>()
		{
			// TryResolve resets and fills the thread's failure field, so after a null result that
			// field holds the cause that is logged and rethrown.
			T retVal = TryResolve<T>();
			if (retVal != null)
				return retVal;
			QUARATOR.Common.REnvironment.Current.Protocol.PutDebugMessage(tryResolveInnerException.Message);
			throw tryResolveInnerException;
		}

		#region IServiceLocator Members

		public T Resolve<T>()
		{
			return ResolveUsingSharedAssembliesConfiguration<T>();
		}
		public T TryResolve<T>()
		{
			return _TryResolve<T>();
		}
		/// <summary>
		/// Untyped form of Resolve&lt;T&gt; with the same log-and-throw handling.
		/// </summary>
		public object Resolve(Type objectType)
		{
			object retVal = _TryResolve(objectType);
			if (retVal == null)
			{
				QUARATOR.Common.REnvironment.Current.Protocol.PutDebugMessage(tryResolveInnerException.Message);
				throw tryResolveInnerException;
			}
			else
				return retVal;
		}

        /// <summary>
        /// Updates an existing entry in place, dropping any cached singleton but keeping its
        /// IsSingleton flag; the implementor type is used as given, with no assembly load.
        /// </summary>
        public void Register(Type TInterface, Type TImplementor)
        {
            lock (SyncObject)
            {
                Interface2TypeDescription t2Tm;
                if (!m_Interface2TypeMap.TryGetValue(TInterface, out t2Tm))
                {
                    t2Tm = new Interface2TypeDescription();
                    m_Interface2TypeMap.Add(TInterface, t2Tm);
                }
                t2Tm.SingletonObject = null;

                Type t = TImplementor;
                var constructor = t.GetConstructor(Type.EmptyTypes);
                if (constructor != null)
                {
                    t2Tm.Constructor = constructor;
                    t2Tm.IsRegistered = true;//можно создавать по запросу.
                }
                else
                {
                    t2Tm.IsRegistered = false;//query to load assembly.
                    tryResolveInnerException = new ResolutionFailedException(string.Format("Не найден конструктор без параметров для типа '{0}'", t));
                }
            }
        }

		/// <summary>
		/// Pins an existing instance as the singleton for TInterface, replacing any configured
		/// type; resolves then return it without calling a constructor.
		/// </summary>
		public void RegisterInstance<TInterface>(TInterface instance)
		{
            lock (SyncObject)
            {
                Interface2TypeDescription t2Tm;
                if (m_Interface2TypeMap.TryGetValue(typeof(TInterface), out t2Tm))
                {
                    t2Tm.SingletonObject = instance;
                    t2Tm.IsSingleton = true;
                    t2Tm.IsRegistered = true;
                }
                else
                {
                    t2Tm = new Interface2TypeDescription();
                    t2Tm.SingletonObject = instance;
                    t2Tm.IsSingleton = true;
                    t2Tm.IsRegistered = true;
                    m_Interface2TypeMap.Add(typeof(TInterface), t2Tm);
                }
            }

		}

		#endregion
		#region IServiceLocator Members

		public void Register<TInterface, TImplementor>()
			where TImplementor : TInterface
		{
			Register(typeof(TInterface), typeof(TImplementor));
		}

		/// <summary>
		/// The lock is re-entrant, so Register and the singleton flag change happen in one hold and
		/// no resolve sees the type registered but not yet a singleton.
		/// </summary>
		public void RegisterAsSingleton(Type TInterface, Type TImplementor)
		{
            lock (SyncObject)
            {
                Register(TInterface, TImplementor);
                // Register adds an entry when one is missing, so this indexer finds it.
                var t2Tm = m_Interface2TypeMap[TInterface];
                t2Tm.IsSingleton = true;
                t2Tm.SingletonObject = null;
            }
		}

		public void RegisterAsSingleton<TInterface, TImplementor>()
			where TImplementor : TInterface
		{
			RegisterAsSingleton(typeof(TInterface), typeof(TImplementor));
		}

		#endregion
    }

    public class UnityRun
	{
		public void Run()
		{
			// Each call builds a fresh locator, re-reading the XML and replacing the global
			// instance; singletons of the previous locator are not carried over.
			ServiceLocator.Instance = new ServiceLocatorHelper();
		}
	}
}

/*
 * Keeps process-wide caches of metadata type declarations keyed by type ID: one for full
 * declarations and one for declarations loaded without mandatory and validation rules, both
 * guarded by a lock on the full cache. Lookups build the type object with CreateMetadataType, load
 * it through a save provider and cache it. IDs whose declaration is not found are remembered, so
 * later lookups return null instead of retrying. The first lookup or full load attaches the static
 * handlers to the environment event manager; each handler takes a snapshot of both caches and
 * forwards the metadata event to the cached types. LoadFull reads every type from one data reader
 * and refreshes or prunes the full cache, and MakeCSharpRealizationForAllTypes saves missing C#
 * property realizations for business type attributes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.RejectionHandling;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core.Persistent;
using QUARATOR.Core.Event;
using QUARATOR.Core.Metadata.Internal.Service;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Core;

namespace QUARATOR.TypeManager
{
	public static class RTypePull
	{
		public const int BusinessTypeRootID = 3;
		/// <summary>
		/// StructureTypeRoot resolves this ID through the full cache with loading.
		/// </summary>
		public const int StructureTypeRootID = 24;
		/// <summary>
		/// Holds IDs whose load threw RTypeDeclarationNotFoundException; nothing in this class
		/// removes them, and Remove and Reset leave them in place.
		/// </summary>
		private static HashSet<long> m_LoadFailedTypeID = new HashSet<long>();

		/// <summary>
		/// Декларация типов поиск по TYPE_ID
		/// </summary>
		private static IDictionary<long, IMetadataType> m_TypeDeclarationCache = new Dictionary<long, IMetadataType>();
		/// <summary>
		/// Декларация типов без правил по TYPE_ID
		/// </summary>
		private static IDictionary<long, IMetadataType> m_TypeDeclarationWithoutValidationRulesCache = new Dictionary<long, IMetadataType>();

		/// <summary>
		/// Set by SubscribeOnEvents so the handlers are attached only once.
		/// </summary>
		private static bool m_bEventSubscribe = false;
		static RTypePull()
		{
		}

		/// <summary>
		/// Copies both caches under the lock so handlers can notify types without holding it. An ID
		/// cached in both dictionaries adds two distinct objects, and each of them is notified.
		/// </summary>
		private static List<IMetadataType> GetCachedMetadataType()
		{
			List<IMetadataType> result = null;
			lock (m_TypeDeclarationCache)
			{
				result = new List<IMetadataType>(m_TypeDeclarationCache.Values);
				result.AddRange(new List<IMetadataType>(m_TypeDeclarationWithoutValidationRulesCache.Values));
			}
			return result;
		}

		/// <summary>
		/// Evicts the deleted IDs from both caches before taking the snapshot, so the deleted types
		/// themselves are not notified.
		/// </summary>
		private static void OnClassDeleted(IEvent e)
		{
			foreach (IEventObject eo in e.Objects)
			{
				RTypePull.Remove(eo.ObjectID);
			}

			{
				List<IMetadataType> l = GetCachedMetadataType();
				// The foreach casts each entry to RMetadataType, so an entry not deriving from it
				// throws InvalidCastException.
				foreach (RMetadataType type in l)
				{
					type.OnClassDeleted(e);
				}
			}
		}

		private static void OnClassModified(IEvent e)
		{
			List<IMetadataType> l = GetCachedMetadataType();
			foreach (RMetadataType type in l)
			{
				type.OnClassModified(e);
			}
		}

		/// <summary>
		/// After a full load, each added class is loaded into the full cache so that GetChildren
		/// and the snapshot include it; before a full load nothing is preloaded. The nested lock in
		/// GetTypeDeclaration re-enters the same monitor on this thread.
		/// </summary>
		private static void OnClassAdded(IEvent e)
		{
			lock (m_TypeDeclarationCache)
			{
				foreach (IEventObject eo in e.Objects)
				{
					if (RTypePull.IsFullLoaded) RTypePull.GetTypeDeclaration(eo.ObjectID);
				}
			}
			{
				// The snapshot is taken after the preload, so newly added types receive the event
				// too.
				List<IMetadataType> l = GetCachedMetadataType();
				foreach (RMetadataType type in l)
				{
					type.OnClassAdded(e);
				}
			}
		}

		private static void OnAttributeModified(IEvent e)
		{
			List<IMetadataType> l = GetCachedMetadataType();
			foreach (RMetadataType type in l)
			{
				type.OnAttributeModified(e);
			}
		}

		private static void OnAttributeAdded(IEvent e)
		{
			List<IMetadataType> l = GetCachedMetadataType();
			foreach (RMetadataType type in l)
			{
				type.OnAttributeAdded(e);
			}
		}

		private static void OnAttributeDeleted(IEvent e)
		{
			List<IMetadataType> l = GetCachedMetadataType();
			foreach (RMetadataType type in l)
			{
				type.OnAttributeDeleted(e);
			}
		}

		/// <summary>
		/// Method, transition, state, validation rule and audit rule events reach only cached RType
		/// instances; other RMetadataType entries are skipped.
		/// </summary>
		private static void OnMethodModified(IEvent e)
		{
			List<IMetadataType> l = GetCachedMetadataType();
			foreach (RMetadataType type in l)
			{
				if (type is RType) ((RType)type).OnMethodModified(e);
			}
		}

		private static void OnMethodAdded(IEvent e)
		{
			List<IMetadataType> l = GetCachedMetadataType();
			foreach (RMetadataType type in l)
			{
				if (type is RType) ((RType)type).OnMethodAdded(e);
			}
		}

		private static void OnMethodDeleted(IEvent e)
		{
			List<IMetadataType> l = GetCachedMetadataType();
			foreach (RMetadataType type in l)
			{
				if (type is RType) ((RType)type).OnMethodDeleted(e);
			}
		}
		private static void OnTransitionAdded(IEvent e)
		{
			List<IMetadataType> l = GetCachedMetadataType();
			foreach (RMetadataType type in l)
			{
				if (type is RType) ((RType)type).OnTransitionAdded(e);
			}
		}

		private static void OnTransitionModified(IEvent e)
		{
			List<IMetadataType> l = GetCachedMetadataType();
			foreach (RMetadataType type in l)
			{
				if (type is RType) ((RType)type).OnTransitionModified(e);
			}
		}

		private static void OnTransitionDeleted(IEvent e)
		{
			List<IMetadataType> l = GetCachedMetadataType();
			foreach (RMetadataType type in l)
			{
				if (type is RType) ((RType)type).OnTransitionDeleted(e);
			}
		}
		private static void OnStateAdded(IEvent e)
		{
			List<IMetadataType> l = GetCachedMetadataType();
			foreach (RMetadataType type in l)
			{
				if (type is RType) ((RType)type).OnStateAdded(e);
			}
		}

		private static void OnStateModified(IEvent e)
		{
			List<IMetadataType> l = GetCachedMetadataType();
			foreach (RMetadataType type in l)
			{
				if (type is RType) ((RType)type).OnStateModified(e);
			}
		}

		private static void OnStateDeleted(IEvent e)
		{
			List<IMetadataType> l = GetCachedMetadataType();
			foreach (RMetadataType type in l)
			{
				if (type is RType) ((RType)type).OnStateDeleted(e);
			}
		}

		private static void OnValidationRuleAdded(IEvent e)
		{
			List<IMetadataType> l = GetCachedMetadataType();
			foreach (RMetadataType type in l)
			{
				if (type is RType) ((RType)type).OnValidationRuleAdded(e);
			}
		}

		private static void OnValidationRuleModified(IEvent e)
		{
			List<IMetadataType> l = GetCachedMetadataType();
			foreach (RMetadataType type in l)
			{
				if (type is RType) ((RType)type).OnValidationRuleModified(e);
			}
		}

		private static void OnValidationRuleDeleted(IEvent e)
		{
			List<IMetadataType> l = GetCachedMetadataType();
			foreach (RMetadataType type in l)
			{
				if (type is RType) ((RType)type).OnValidationRuleDeleted(e);
			}
		}

		private static void OnAuditRuleAdded(IEvent e)
		{
			List<IMetadataType> l = GetCachedMetadataType();
			foreach (RMetadataType type in l)
			{
				if (type is RType) ((RType)type).OnAuditRuleAdded(e);
			}
		}

		private static void OnAuditRuleModified(IEvent e)
		{
			List<IMetadataType> l = GetCachedMetadataType();
			foreach (RMetadataType type in l)
			{
				if (type is RType) ((RType)type).OnAuditRuleModified(e);
			}
		}

		private static void OnAuditRuleDeleted(IEvent e)
		{
			List<IMetadataType> l = GetCachedMetadataType();
			foreach (RMetadataType type in l)
			{
				if (type is RType) ((RType)type).OnAuditRuleDeleted(e);
			}
		}

		/// <summary>
		/// For any event flagged as a metadata event, resets the business object factory and the
		/// report implementation and runs RResetCacheService; it does not touch the caches of this
		/// class.
		/// </summary>
		private static void OnEvent(IEvent newEvent)
		{
			// Declarification for Factory is changed in sertain cases
			if (newEvent.MetadataEvent)
			{
				RBusinessObjectFactory.Current.Reset();
				QUARATOR.Business.TypeManager.Report.MetadataTypeReportImplementation.Reset();

				RResetCacheService service = new RResetCacheService();
				service.Execute();
			}
		}

		#region Public Methods

		/// <summary>
		/// Both IDs are loaded through the cache; an ID that failed earlier resolves to null, so a
		/// failed typeID1 throws NullReferenceException here.
		/// </summary>
		public static bool IsInherits(decimal typeID1, decimal typeID2)
		{
			IMetadataType type1 = RTypePull.GetMetadataType(typeID1);
			IMetadataType type2 = RTypePull.GetMetadataType(typeID2);

			return type1.IsInheritsFrom(type2);
		}

		/// <summary>
		/// Creates an uncached object in edit mode, whereas the cache paths pass false.
		/// </summary>
		public static IMetadataType CreateMetadataType(RObjectStandardTypes typeID)
		{
			return RTypePull.CreateMetadataType(Convert.ToInt64(typeID), true);
		}

		/// <summary>
		/// Only constructs the object, without loading it. BackOfficeDynamicType is checked first,
		/// so it wins over the range test. For example, 11000 or -11000 gives RProductBasedType,
		/// while 10999 is looked up in the AgreeTypes collection by the string "10999" and becomes
		/// RAgreeType if found, otherwise RType.
		/// </summary>
		internal static IMetadataType CreateMetadataType(long id, bool editMode)
		{
			RMetadataType result = null;
			if (id == (long)RObjectStandardTypes.BackOfficeDynamicType)
			{
				result = new RBaseDBTableType(id, editMode);
			}
			else if (id >= 11000L || id <= -11000L)
			{
				result = new RProductBasedType(id, editMode);
			}
			else
			{
				IStandardCollection collection = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.AgreeTypes);
				IStandardCollectionItem item = collection.FindByID(Convert.ToInt64(id).ToString());

				if (item != null)
				{
					result = new RAgreeType(id, editMode);
				}
				else
				{
					result = new RType(id, editMode);
				}
			}

			return result;
		}

		internal static IMetadataType GetMetadataType(decimal nTYPE)
		{
			return RTypePull.GetTypeDeclaration(nTYPE, true);
		}

		/// <summary>
		/// The hard cast throws InvalidCastException for a declaration that is not an IType; a null
		/// result passes through as null.
		/// </summary>
		public static IType GetMetadataType(RObjectStandardTypes typeID)
		{
			return (IType)RTypePull.GetMetadataType((decimal)Convert.ToInt64(typeID));
		}

		/// <summary>
		/// Unlike the overload above, the as cast turns a non-IType declaration into null.
		/// </summary>
		public static IType GetTypeDeclaration(decimal nTYPE)
		{
			return (RTypePull.GetTypeDeclaration(nTYPE, true) as IType);
		}

		/// <summary>
		/// Business type by the name of its class (short or full); null when no type has it.
		/// </summary>
		public static IType GetTypeDeclaration(string className)
		{
			// Scans the business root's descendants linearly, and the first match wins. For
			// example, "Client" matches "Client" or "A.B.Client" but not "A.BClient", because the
			// dot is required.
			foreach (IType type in BusinessTypeRoot.AllChildrenTypes)
			{
				string name = type.ClassName;
				if (!String.IsNullOrEmpty(name) && (name == className || name.EndsWith("." + className)))
				{
					return type;
				}
			}
			return null;
		}

		/// <summary>
		/// Декларация типов без загрузки правил проверки
		/// </summary>
		public static IMetadataType GetTypeDeclarationWithoutValidationRules(long typeID)
		{
			// Uses its own cache, separate from the full one, so the same ID can exist as two
			// different objects with different rule modes.
			IMetadataType result = null;

			lock (m_TypeDeclarationCache)
			{
				// A previously failed ID skips everything and returns null.
				if (!m_LoadFailedTypeID.Contains(typeID))
				{
					// Сначала ищем без правил
					bool hasInCache = m_TypeDeclarationWithoutValidationRulesCache.TryGetValue(typeID, out result);
					if (!hasInCache)
					{
						IMetadataType type = RTypePull.CreateMetadataType(typeID, false);
						// The mode flag is set only when the object was not already loaded at
						// construction.
						if (!type.IsLoaded)
						{
							try
							{
								// Если он не был загружен, загружаем декларацию целиком
								using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
								{
									type.Load(provider);

									// И ставим ему флаг не загружать правила
									((type) as RType).IsWithoutMandatoryAndValidationRulesMode = true;
								}
							}
							catch (RTypeDeclarationNotFoundException)
							{
								// Records the ID and rethrows, so only the first caller sees the
								// exception. The throw also skips the SubscribeOnEvents call
								// below.
								m_LoadFailedTypeID.Add(typeID);
								throw;
							}
						}

						m_TypeDeclarationWithoutValidationRulesCache.Add((long)type.ID, type);
						result = type;
					}
				}

				// Runs on cache hits and for failed IDs as well, so any lookup that does not throw
				// ensures the event subscription.
				SubscribeOnEvents();
			}

			return result;
		}

		/// <summary>
		/// The cast to long truncates the decimal, so 24.9 looks up type 24.
		/// </summary>
		internal static IMetadataType GetTypeDeclaration(decimal nTYPE, bool load)
		{
			return RTypePull.GetTypeDeclaration((long)nTYPE, load, null);
		}

		/// <summary>
		/// If the caller supplies a provider, the caller owns it and it is not disposed here; a
		/// null provider is replaced by one taken from the pool and disposed after the load. With
		/// load false the unloaded object is cached, and a later call with load true returns that
		/// cached object without loading it.
		/// </summary>
		internal static IMetadataType GetTypeDeclaration(long typeID, bool load, IRSaveProvider provider)
		{
			lock (m_TypeDeclarationCache)
			{
				IMetadataType result = null;

				if (!m_LoadFailedTypeID.Contains(typeID))
				{
					bool hasInCache = m_TypeDeclarationCache.TryGetValue(typeID, out result);
					if (!hasInCache)
					{
						IMetadataType type = RTypePull.CreateMetadataType(typeID, false);
						if (load && !type.IsLoaded)
						{
							try
							{
								if (provider == null)
								{
									using (provider = REnvironment.Current.SaveProviderPool.GetProvider())
									{
										type.Load(provider);
									}
								}
								else
								{
									type.Load(provider);
								}
							}
							catch (RTypeDeclarationNotFoundException)
							{
								m_LoadFailedTypeID.Add(typeID);
								throw;
							}
						}

						// Keyed by type.ID after loading, which later lookups by typeID must
						// match.
						m_TypeDeclarationCache.Add((long)type.ID, type);
						result = type;
					}
				}

				SubscribeOnEvents();

				return result;
			}
		}

		#endregion

		#region Type Root Methods

		#region Structure
		public static IType StructureTypeRoot
		{
			get
			{
				return RTypePull.GetTypeDeclaration(new decimal(StructureTypeRootID));
			}
		}
		#endregion

		#region Business
		/// <summary>
		/// Collects attributes whose short name is a property on the type's C# class but not on the
		/// parent's C# class, so inherited properties belong to the parent. Attributes that already
		/// have a C# property realization are skipped. All new realizations are saved in one
		/// transaction.
		/// </summary>
		internal static void MakeCSharpRealizationForAllTypes()
		{
			List<IAttribute> allAttributes = new List<IAttribute>();
			IList<IAttributeRealization> allAttributesCSHARP = new List<IAttributeRealization>();

			IType rootBusinessType = BusinessTypeRoot;
			ITypeCollection allRootBusinessTypes = rootBusinessType.AllChildrenTypes;
			foreach (IType type in allRootBusinessTypes)
			{
				ITypeCSharpRealization typeCSHARP = type.CSharpRealization;
				if (typeCSHARP != null)
				{
					Type tType = null;
					try
					{
						// Any exception while reflecting over one type is logged, and the loop
						// goes on with the next type; attributes already collected for that type
						// stay in the list.
						tType = typeCSHARP.Type;

						if (tType != null)
						{
							foreach (IAttribute attribute in type.Attributes)
							{
								if (!String.IsNullOrWhiteSpace(attribute.ShortName))
								{
									bool insert = false;
									System.Reflection.PropertyInfo info = tType.GetPropertyEx(attribute.ShortName);

									if (info != null)
									{
										insert = true;

										IMetadataType typeParent = type.ParentType;
										if (typeParent != null)
										{
											ITypeCSharpRealization typeParentCSHARP = typeParent.CSharpRealization;
											if (typeParentCSHARP != null)
											{
												Type tTypeParent = typeParentCSHARP.Type;
												System.Reflection.PropertyInfo infoParrent = tTypeParent.GetPropertyEx(attribute.ShortName);

												if (infoParrent != null)
												{
													insert = false;
												}
											}
										}
									}

									if (insert)
									{
										IAttributeRealizationCSharpTypeProperty realizationCSHARP = attribute.CSharpPropertyRealization;
										if (realizationCSHARP != null)
										{
											insert = false;
										}
									}


									if (insert)
									{
										allAttributes.Add(attribute);
									}
								}
							}
						}
					}
					catch (Exception exp)
					{
						QUARATOR.Common.REnvironment.Current.Protocol.PutExceptionMessage(exp);
					}
				}
			}

			// No provider is opened when there is nothing to insert.
			if (allAttributes.Count > 0)
			{
				using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
				{
					try
					{
						provider.BeginTransaction(null);

						foreach (IAttribute attribute in allAttributes)
						{
							// Marked New so that Save creates it; the standard flag is copied from
							// the attribute and the name equals the short name the property was
							// matched by.
							RAttributeCSharpTypePropertyRealization realization =
								new RAttributeCSharpTypePropertyRealization(attribute, true, null)
								{
									New = true,
									IsStandard = ((IDomain)attribute).IsStandard,
									Name = attribute.ShortName
								};
							
							realization.Save(provider);
						}

						provider.Commit();
					}
					catch
					{
						provider.Rollback();
						throw;
					}
				}
			}

		}

		public static IType BusinessTypeRoot
		{
			get
			{
				// Delegates to RType, so this root does not pass through the lookup cache in this
				// class.
				return RType.BusinessTypeRoot;
			}
		}
		#endregion

		#endregion

		#region Internal Methods
		/// <summary>
		/// Set only by LoadFull and cleared only by Reset; OnClassAdded preloads new classes only
		/// while it is true.
		/// </summary>
		private static bool m_bFullLoaded = false;

		internal static bool IsFullLoaded
		{
			get
			{
				return m_bFullLoaded;
			}
			private set
			{
				m_bFullLoaded = value;
			}
		}

		/// <summary>
		/// Attaches to the event manager of REnvironment.Current at the first call; later calls do
		/// nothing.
		/// </summary>
		private static void SubscribeOnEvents()
		{
			if (!m_bEventSubscribe)
			{
				m_bEventSubscribe = true;

				QUARATOR.Common.REnvironment.Current.EventManager.OnEvent += OnEvent;

				QUARATOR.Common.REnvironment.Current.EventManager.OnClassDeleted += OnClassDeleted;
				QUARATOR.Common.REnvironment.Current.EventManager.OnClassAdded += OnClassAdded;
				QUARATOR.Common.REnvironment.Current.EventManager.OnClassModified += OnClassModified;

				QUARATOR.Common.REnvironment.Current.EventManager.OnAttributeModified += OnAttributeModified;
				QUARATOR.Common.REnvironment.Current.EventManager.OnAttributeDeleted += OnAttributeDeleted;
				QUARATOR.Common.REnvironment.Current.EventManager.OnAttributeAdded += OnAttributeAdded;

				QUARATOR.Common.REnvironment.Current.EventManager.OnMethodModified += OnMethodModified;
				QUARATOR.Common.REnvironment.Current.EventManager.OnMethodDeleted += OnMethodDeleted;
				QUARATOR.Common.REnvironment.Current.EventManager.OnMethodAdded += OnMethodAdded;

				QUARATOR.Common.REnvironment.Current.EventManager.OnTransitionModified += OnTransitionModified;
				QUARATOR.Common.REnvironment.Current.EventManager.OnTransitionDeleted += OnTransitionDeleted;
				QUARATOR.Common.REnvironment.Current.EventManager.OnTransitionAdded += OnTransitionAdded;

				QUARATOR.Common.REnvironment.Current.EventManager.OnStateModified += OnStateModified;
				QUARATOR.Common.REnvironment.Current.EventManager.OnStateDeleted += OnStateDeleted;
				QUARATOR.Common.REnvironment.Current.EventManager.OnStateAdded += OnStateAdded;

				QUARATOR.Common.REnvironment.Current.EventManager.OnValidationRuleModified += OnValidationRuleModified;
				QUARATOR.Common.REnvironment.Current.EventManager.OnValidationRuleDeleted += OnValidationRuleDeleted;
				QUARATOR.Common.REnvironment.Current.EventManager.OnValidationRuleAdded += OnValidationRuleAdded;

				QUARATOR.Common.REnvironment.Current.EventManager.OnAuditRuleModified += OnAuditRuleModified;
				QUARATOR.Common.REnvironment.Current.EventManager.OnAuditRuleDeleted += OnAuditRuleDeleted;
				QUARATOR.Common.REnvironment.Current.EventManager.OnAuditRuleAdded += OnAuditRuleAdded;
			}
		}

		/// <summary>
		/// The flag is checked before and again inside the lock, so concurrent callers read the
		/// table only once.
		/// </summary>
		internal static void LoadFull()
		{
			IMetadataType parent = null;

			if (!RTypePull.IsFullLoaded)
			{
				lock (m_TypeDeclarationCache)
				{
					if (!RTypePull.IsFullLoaded)
					{
						List<decimal> all = new List<decimal>();
						using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
						{
							RTypesAllLoadService service = new RTypesAllLoadService();
							using (IDataReader dataReader = service.GetDataReader(provider))
							{
								while (dataReader.Read())
								{
									// Column 0 of each row is the type ID; the rest of the row is
									// handed to Load.
									long nTYPEID = dataReader.GetInt64(0);
									all.Add(nTYPEID);

									bool has_In_Cache = m_TypeDeclarationCache.TryGetValue(nTYPEID, out parent);
									if (!has_In_Cache)
									{
										parent = RTypePull.CreateMetadataType(nTYPEID, false);
										if (!parent.IsLoaded)
										{
											// A new type is loaded from the current reader row,
											// with no separate query per type.
											parent.Load(dataReader);
										}
										m_TypeDeclarationCache.Add((long)parent.ID, parent);
									}
									else
									{
										// Даже если был загружен, то надо обновить инфо (TR_SYS_CLASS_LM_UTC - юниты на примере FN_SECUREPAYMENT имеют LM, устаревшую старше по времени, чем реально обновились в системе)
										((IBaseObject)parent).Load(dataReader);
									}
								}
							}
						}

						// Drops cached IDs the reader did not return. For example, with 5 and 7
						// cached and rows 5 and 9, 5 is refreshed, 9 is added and 7 is removed.
						// The cache without validation rules is not pruned.
						List<long> removedKeys = new List<long>(m_TypeDeclarationCache.Keys);
						foreach (long removedKey in removedKeys)
						{
							if (!all.Contains(removedKey))
							{
								m_TypeDeclarationCache.Remove(removedKey);
							}
						}

						RTypePull.IsFullLoaded = true;
					}
				}
			}

			SubscribeOnEvents();
		}

		/// <summary>
		/// Filters a snapshot of the full cache only, so children not yet cached are missing unless
		/// LoadFull ran; the filter runs outside the lock.
		/// </summary>
		internal static ITypeCollection GetChildren(long parentTypeID)
		{
			RTypeCollection types = new RTypeCollection();
			List<IMetadataType> cachedTypes = null;
			lock (m_TypeDeclarationCache)
			{
				cachedTypes = new List<IMetadataType>(m_TypeDeclarationCache.Values);
			}
			foreach (RMetadataType type in cachedTypes)
			{
				if (type.ParentTypeID == parentTypeID)
				{
					types.Add(type);
				}
			}

			return types;
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Does nothing unless a full load happened; otherwise it clears the flag and reloads,
		/// refreshing cached objects in place rather than emptying the cache.
		/// </summary>
		public static void Reset()
		{
			if (RTypePull.IsFullLoaded)
			{
				RTypePull.IsFullLoaded = false;
				RTypePull.LoadFull();
			}
		}

		/// <summary>
		/// Evicts the ID from both caches; a failed-ID mark remains, so lookups still return null.
		/// </summary>
		public static void Remove(long typeID)
		{
			lock (m_TypeDeclarationCache)
			{
				m_TypeDeclarationCache.Remove(typeID);
				m_TypeDeclarationWithoutValidationRulesCache.Remove(typeID);
			}
		}

		#endregion



	}
}

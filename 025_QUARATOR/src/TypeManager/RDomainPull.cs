using System;
using System.Collections.Generic;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using System.Data;

namespace QUARATOR.TypeManager
{
	/// <summary>
	/// Фабрика для получения доменов
	/// </summary>
	public static class RDomainPull
	{
		/// <summary>
		/// Кеш доменов; используется при получении домена по ид
		/// </summary>
		internal static IDictionary<Int64, IDomain> m_DomainCache;

		/// <summary>
		/// Статический конструктор
		/// </summary>
		static RDomainPull()
		{
			m_DomainCache = new Dictionary<Int64, IDomain>();
		}

		/// <summary>
		/// Пустой домен
		/// </summary>
		public static IDomain Empty
		{
			get { return RDomain.Empty; }
		}

		/// <summary>
		/// Домен логического типа
		/// </summary>
		public static IDomain BooleanDomain
		{
			get { return GetDomain(RWellKnownDomains.Boolean); }
		}

		/// <summary>
		/// Домен "Бинарный"
		/// </summary>
		public static IDomain BinaryDomain
		{
			get { return GetDomain(RWellKnownDomains.Binary); }
		}

		/// <summary>
		/// Домен даты
		/// </summary>
		public static IDomain DateDomain
		{
			get { return GetDomain(RWellKnownDomains.Date); }
		}

		/// <summary>
		/// Домен числовых значений
		/// </summary>
		public static IDomain NumberDomain
		{
			get { return GetDomain(RWellKnownDomains.Number); }
		}

		/// <summary>
		/// Домен ссылки на объект
		/// </summary>
		public static IDomain ObjectDomain
		{
			get { return GetDomain(RWellKnownDomains.Object); }
		}

		/// <summary>
		/// Домен строки
		/// </summary>
		public static IDomain StringDomain
		{
			get { return GetDomain(RWellKnownDomains.String); }
		}

		/// <summary>
		/// Домен суммы 2 знака после запятой
		/// </summary>
		public static IDomain CurrencyDomain
		{
			get { return GetDomain(RWellKnownDomains.Currency); }
		}

		/// <summary>
		/// Домен суммы произвольный
		/// </summary>
		public static IDomain SummaDomain
		{
			get { return GetDomain(RWellKnownDomains.Summa); }
		}

		/// <summary>
		/// Корневой домен 
		/// </summary>
		public static IDomain RootDomain
		{
			get
			{
				// The number domain is requested only for its side effect: a cache miss loads all
				// domains, which fills RDomain.RootDomain before it is read.
				GetDomain(RWellKnownDomains.Number);//обращение к домену числового значения дергает подгрузку всех доменов
				return RDomain.RootDomain;
			}
		}

		#region МЕТОДЫ

		/// <summary>
		/// Each call builds a new enum domain; it is never cached.
		/// </summary>
		public static IDomain GetDomain<T>() where T : struct
		{
			return new RDomainEnum<T>();
		}

		#region ДОМЕН ПО ИД и ПО ИМЕНИ

		/// <summary>
		/// Метод возвращает домен по его типу
		/// </summary>
		/// <param name="domain">Тип домена</param>
		/// <returns>Домен</returns>
		public static IDomain GetDomain(RWellKnownDomains domain)
		{
			return GetDomain(Convert.ToInt64(domain));
		}

		/// <summary>
		/// Метод возвращает домен по его ИД
		/// ВАЖНО: метод обращается к перечню доменов и возвращает домен из кэша, та как РЕПОЗИТОРИ ДОМЕНОВ
		/// никогда не предоставит "свежий" домен, то метод вернет первый попавшийся в коллекцию домен с заданным ид, а НЕ домен из РЕПОЗИТОРИ
		/// </summary>
		/// <param name="domainID"></param>
		/// <returns></returns>
		public static IDomain GetDomain(Int64 domainID)
		{
			IDomain retVal = null;
			// ID 0 is reserved for the empty domain and never touches the cache or the database.
			if (domainID == 0)
			{
				retVal = RDomain.Empty;
			}
			else
			{
				// The cache is a plain Dictionary, so every read and fill happens under this lock;
				// ReadAllDomainsPrivate assumes the caller already holds it.
				lock (m_DomainCache)
				{
					bool isFound = m_DomainCache.TryGetValue(domainID, out retVal);
					if (isFound == false)
					{
						// On a miss the whole P07 table is reread, so an unknown ID costs a
						// database query on every call and still returns null.
						ReadAllDomainsPrivate();//если домен не прочитан выше по стеку, то будет вызван этот метод
                        m_DomainCache.TryGetValue(domainID, out retVal);
					}
				}
			}
			return retVal;
		}

		internal static void ReadAllDomains()
		{
			lock (m_DomainCache)
			{
                // Only the first call loads; later calls return at once while the cache has any
                // entry.
                if(m_DomainCache.Count == 0)
				    ReadAllDomainsPrivate();
			}
		}
		private static void ReadAllDomainsPrivate()
		{
			// Before SQL is initialized nothing is loaded, and lookups of uncached domains return
			// null.
			if (REnvironment.Current.SQLInitialized)
			{
				using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
				{
					const string sql = @"select P07DMID,P07NAME,P07FLAG,P07PRID,P07BSTP,P07_SQL,P07TYPE from P07 where P07TYPE = -2";
					RBaseCommand cmd = new RBaseCommand(sql);
					using (IDataReader reader = provider.ExecuteReader(cmd.SQL, cmd.Parameters))
					{
						while (reader.Read())
						{
							// хеширование в кэш
							IDomain tmpDomain;
							Int64 key = reader.GetInt64(0);
							// Rows whose ID is already cached are skipped, so a reload adds new
							// domains but never replaces loaded ones.
							if (m_DomainCache.TryGetValue(key, out tmpDomain) == false)
							{
								RDomain domain = new RDomain();
								domain.Load(reader);
								m_DomainCache.Add((long)domain.ID, domain);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Метод возвращает домен по его имени
		/// ВАЖНО: метод собирает коллекцию доменов и возвращает домен из кэша, та как РЕПОЗИТОРИ ДОМЕНОВ
		/// никогда не предоставит "свежий" домен, то метод вернет первый попавшийся в коллекцию домен с заданным именем, а НЕ домен из РЕПОЗИТОРИ 
		/// </summary>
		/// <param name="domainName">Имя домена</param>
		/// <returns>Домен</returns>
		public static IDomain GetDomain(String domainName)
		{
			IDomain retVal = null;

			lock (m_DomainCache)
			{
				retVal = FindByName(domainName);
				if (retVal == null)
				{
					// An unknown name triggers a full reread on every call, like an unknown ID.
					ReadAllDomainsPrivate();
					retVal = FindByName(domainName);
				}
			}
			return retVal;
		}

		private static IDomain FindByName(string domainName)
		{
			IDomain retVal = null;
			foreach (IDomain item in m_DomainCache.Values)
			{
				// Names match case-insensitively; the first match in dictionary order wins if two
				// domains share a name.
				if (string.Compare(item.Name, domainName,true) == 0)
				{
					retVal = item;
					break;
				}
			}
			return retVal;
		}

		#endregion
		#region ФАБРИКИ ДЛЯ ОТПРЕДЕЛЕНИЯ ДОМЕНА ПО ОБЪЕКТУ

		public static IDomain GetDomainOnObject(Object obj)
		{
            IDomain retVal = RDomain.Empty;
			// Null gives TypeCode.Empty and other unlisted types give Object or DBNull, all
			// falling through to the empty domain.
			TypeCode tc = Convert.GetTypeCode(obj);
			switch (tc)
			{
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
					retVal = GetDomain(RWellKnownDomains.Number);
					break;

				case TypeCode.DateTime:
					retVal = GetDomain(RWellKnownDomains.Date);
					break;

				case TypeCode.Boolean:
					retVal = GetDomain(RWellKnownDomains.Boolean);
					break;

				case TypeCode.Char:
				case TypeCode.String:
					retVal = GetDomain(RWellKnownDomains.String);
					break;
			}
			return retVal;
		}

        public static IDomain GetDomainOnObject(INamedValue obj)
		{
            if (obj == null)
                throw new ArgumentNullException();

			IDomain retVal = RDomain.Empty;
            AttributeNamedValue attributeNamedValue = obj as AttributeNamedValue;
            // A value bound to an attribute takes the attribute's declared domain rather than one
            // guessed from the runtime type.
            if (attributeNamedValue != null && attributeNamedValue.Attribute != null)
                retVal = ((INamedValueDescriptionBase)attributeNamedValue.Attribute).Domain;
            else
                retVal = GetDomainOnObject(obj.Value);
			return retVal;
		}

		#endregion

		
		/// <summary>
		/// Метод сбрасывает внутренний кэш доменов
		/// </summary>
		public static void ResetCache()
		{
			(RootDomain as RDomain).ResetChildrenCollection();
		}

		#endregion
	}
}

/*
 * Domains form a tree of value types read from table P07. Each domain keeps its parent's ID and
 * resolves the parent through RDomainPull, with RootDomainID meaning top level. Children, possible
 * values and SQL text live in keyed fields through GetField/SetField. Children and possible values
 * are built on first use under a lock and then cached. Possible values come from running the
 * domain's SQL through CYDALIXCollection, while RDomainEnum builds them from an enum's entries
 * instead. A domain is effectively standard only while its whole ancestor chain is standard, and
 * GetNextID keeps standard and user domain IDs on opposite sides of MaxStandardDeliveryID.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Protocol.Core;

namespace QUARATOR.TypeManager
{
	[DebuggerDisplay("RDomain «{Name}» ")]
	[RBusinessFactoryCacheable]
	class RDomain : RMetadataObject, IDomain
	{
		#region RDomainFlags

		/// <summary>
		/// Bits loaded from P07FLAG in VirtLoad.
		/// </summary>
		[Flags]
		private enum RDomainFlags : uint
		{
			NoBits			= 0,
			Standard		= 1 << 0,	// Стандарный, нельзя изменять
			ComparableRoot	= 1 << 1,
			Sealed			= 1 << 2,	// Нельзя создавать дочерние домены

			AllBits			= 0xffff_ffff
		}

		#endregion

		/// <summary>
		/// Keys into the per-object field store used by the m_sSQL, m_PossibleValues and m_Children
		/// properties.
		/// </summary>
		private static readonly object KEY_CHILDREN = new object();
		private static readonly object KEY_POSSIBLEVALUES = new object();
		private static readonly object KEY_SQL = new object();

		private static RDomain m_Empty = null;	// Пустой домен

		/// <summary>
		/// A stored parent ID of 0 is turned into RootDomainID (-1) by VirtLoad, and Parent returns
		/// null for it.
		/// </summary>
		internal const int RootDomainID = -1;
		internal const int EmptyDomainID = 0;
		private static RRootDomain m_RootDomain = new RRootDomain();

		private RPrimitiveTypes m_nPrimitiveType;
		private RDomainFlags m_nFlags;
		private long m_nParentDomainID;

		/// <summary>
		/// SQL-запрос для выборки контрольных значений
		/// </summary>
		private String m_sSQL
		{
			// Whitespace-only or empty text is stored as null, so HasPossibleValues stays false
			// for it.
			get { return GetField<String>(KEY_SQL); }
			set
			{
				SetField(KEY_SQL, String.IsNullOrWhiteSpace(value) ? null : value);
			}
		}

		/// <summary>
		/// Допустимые значения
		/// </summary>
		protected INamedValueCollection m_PossibleValues
		{
			get { return GetField<INamedValueCollection>(KEY_POSSIBLEVALUES); }
			set
			{
				SetField(KEY_POSSIBLEVALUES, value);
			}
		}

		private RDomainCollection m_Children
		{
			get { return GetField<RDomainCollection>(KEY_CHILDREN); }
			set
			{				
				SetField(KEY_CHILDREN, value);
			}
		}

		/// <summary>
		/// Корневой простой домен.
		/// Считается родителем для встроенных доменов - String и Number
		/// </summary>
		public static IDomain RootDomain
		{
			get { return m_RootDomain; }
		}

		/// <summary>
		/// New domains start with the Standard flag set, hang under the root, use type ID -2 and no
		/// primitive type, and have no children cached yet.
		/// </summary>
		public RDomain()
			: base(false)
		{
			this._IsLoad = true;

			this.m_nFlags = RDomainFlags.Standard;

			this.ParentDomainID = RDomain.RootDomainID;
			this.SetTypeID(-2L); // Тип Домен
			this.m_nPrimitiveType = RPrimitiveTypes.None;
			this.m_sSQL = String.Empty;			

			this.m_Children = null;
		}
		private RDomainFlags Flags
		{
			get { return m_nFlags; }
			set
			{
				m_nFlags = value;
			}
		}

		/// <summary>
		/// Looked up in RDomainPull on every call; a top-level domain returns null instead of
		/// RootDomain.
		/// </summary>
		public IDomain Parent
		{
			get
			{
				IDomain parentDomain = null;

				if (this.ParentDomainID != RootDomainID)
				{
					parentDomain = RDomainPull.GetDomain(ParentDomainID);
				}
				return parentDomain;
			}
		}

		public ICollection<INamedValueDescription> StructureElements
		{
			get { return new List<INamedValueDescription>(); }
		}

		/// <summary>
		/// Walks upward from this domain only, returning true when the argument equals this domain
		/// or one of its ancestors. The test is one-way: if D's parent is Number,
		/// D.IsComparableWith(Number) is true but Number.IsComparableWith(D) is false.
		/// </summary>
		public bool IsComparableWith(IDomain domain)
		{
			if (domain == null)
				throw new ArgumentException("domain");

			bool ret = false;
			IDomain currDomain = this;
			while (currDomain != null)
			{
				if(currDomain.Equals(domain))
				{
					ret = true;
					break;
				}

				currDomain = currDomain.Parent;
			}

			return ret;
		}
		protected Int64 ParentDomainID
		{
			get { return m_nParentDomainID; }
			set { m_nParentDomainID = value; }
		}

		public String SQL
		{
			get { return m_sSQL; }
			internal set { m_sSQL = value; }
		}

		public RPrimitiveTypes PrimitiveType
		{
			get { return m_nPrimitiveType; }
			protected set { m_nPrimitiveType = value; }
		}

		/// <summary>
		/// Split point for domain IDs: GetNextID numbers standard domains below 1000 and all others
		/// above it.
		/// </summary>
		internal static Decimal MaxStandardDeliveryID => 1000;

		public bool IsNumber
		{
			get
			{
				return (this.m_nPrimitiveType == RPrimitiveTypes.Number);
			}
		}
		/// <summary>
		/// IsSumma and IsImage depend only on the fixed IDs 8 and 22, not on flags or primitive
		/// type.
		/// </summary>
		public bool IsSumma
		{
			get { return (this.ID == 8); }
		}
		public bool IsString
		{
			get
			{
				return (this.m_nPrimitiveType == RPrimitiveTypes.String);
			}
		}
		public bool IsDate
		{
			get
			{
				return (this.m_nPrimitiveType == RPrimitiveTypes.Date);
			}
		}

		/// <summary>
		/// True for top-level domains; otherwise it uses the parent's effective IsStandard, which
		/// recurses up the whole chain.
		/// </summary>
		protected override bool IsStandardOwners
		{
			get { return (Parent == null || Parent.IsStandard); }
		}


		[RSavedProperty("IsStandard")]
		public override bool IsStandard
		{
			get
			{
				bool isStandard = this.IsStandardOwners;
				if (isStandard)
					isStandard = Flags.BitGet(RDomainFlags.Standard);

				return isStandard;
			}
			// Setting true under a non-standard parent throws; the check uses effective
			// standardness, so a non-standard grandparent blocks it too.
			set
			{
				if (value && !IsStandardOwners)
					throw new InvalidOperationException("Домен не может быть стандартным, если базовый домен нестандартный");

                Flags = Flags.SetFlag(RDomainFlags.Standard, value);
				NotifyPropertyChanged(() => IsStandard);
			}
		}

		public bool IsComparableRoot
		{
			get { return Flags.BitGet(RDomainFlags.ComparableRoot); }
			internal set
			{
				Flags = Flags.SetFlag(RDomainFlags.ComparableRoot, value);
				NotifyPropertyChanged(() => IsComparableRoot);
			}
		}

		public bool IsBinary
		{
			get
			{
				return (this.m_nPrimitiveType == RPrimitiveTypes.Binary);
			}
		}
		public bool IsImage { get { return ID == 22; } }
		public bool IsBoolean
		{
			get
			{
				return (this.m_nPrimitiveType == RPrimitiveTypes.Boolean);
			}
		}

		public bool IsObject
		{
			get
			{
				return false;
			}
		}

		public bool IsStructure
		{
			get
			{
				return false;
			}
		}

		public bool IsSealed
		{
			get { return Flags.BitGet(RDomainFlags.Sealed); }
			set
			{
				Flags = Flags.SetFlag(RDomainFlags.Sealed, value);
				NotifyPropertyChanged(() => IsSealed);
			}
		}
		public string Description { get { return this.Name; } }

		/// <summary>
		/// Created once, with a double-checked lock on typeof(RDomain): ID 0 (EmptyDomainID), with
		/// the default flags and root parent from the constructor.
		/// </summary>
		static public RDomain Empty
		{
			get
			{
				RDomain empty = m_Empty;
				if (empty == null)
				{
                    lock (typeof(RDomain))
					{
						empty = m_Empty;
                        if (empty == null)
						{
							empty = new RDomain();
							empty.ID = 0;
							empty.Name = "<Нет>";
							m_Empty = empty;
						}
					}
				}

				return empty;
			}
		}
		
		#region IHasPossibleValues

		public virtual bool HasPossibleValues
		{
			get
			{
				return !String.IsNullOrWhiteSpace(this.SQL);
			}
		}

		public INamedValueCollection PossibleValues
		{
			get
			{
				return this.GetPossibleValues(null);
			}
		}

		/// <summary>
		/// The first call with SQL present runs the query under SyncObject and caches the result,
		/// so parameters only take effect on that first fill; later calls return the cached
		/// collection. Without SQL it returns whatever is cached, which may be null.
		/// </summary>
		public virtual INamedValueCollection GetPossibleValues(ICollection<INamedValue> parameters)
		{
			INamedValueCollection possibleValues = this.m_PossibleValues;
			if (this.HasPossibleValues && possibleValues == null)
			{
				lock (this.SyncObject)
				{
					possibleValues = this.m_PossibleValues;
					if (possibleValues == null)
					{
						possibleValues = new NamedValueCollection();

						if (String.IsNullOrWhiteSpace(this.SQL))
						{
							REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Warning, "Метаданные: Невозможно получить список допустимых значений для ограничения: SQL-запрос не задан");
						}
						else
						{
							RStringExpression sqlExpression = new RStringExpression(this.SQL);
							var valuesCollection = new CYDALIXCollection(sqlExpression, parameters);
							valuesCollection.Fill();

							possibleValues = valuesCollection;
						}

						m_PossibleValues = possibleValues;
					}
				}
			}

			return possibleValues;
		}

		#endregion

		/// <summary>
		/// Вычисляет следующий номер доменов
		/// </summary>
		/// <param name="pConnection">Соединение с БД</param>
		/// <param name="bStandard">Если true - создается стандартный домен</param>
		/// <returns>Следующий номер</returns>
		static internal decimal GetNextID(IRSaveProvider pConnection, Boolean bStandard)
		{
			Decimal ret = 0;

			var sSQL = "";
			if (bStandard)
			{
				sSQL = "select nvl(max(P07DMID), 0) + 1 as NextID from P07 where P07DMID < :nMAX";
			}
			else
			{
				sSQL = "select nvl(max(P07DMID), :nMAX) + 1 as NextID from P07 where P07DMID > :nMAX";
			}

			var cmd = new RBaseCommand(sSQL);
			cmd.Parameters.Add("nMAX", RDomain.MaxStandardDeliveryID);

			using (System.Data.IDataReader rdr = pConnection.ExecuteReader(cmd.SQL, cmd.Parameters))
			{
				if (rdr.Read())
				{
					ret = rdr.GetDecimal(0);
				}
			}

			return ret;
		}
		
		public virtual bool HasChildren
		{
			get	{ return true; }
		}

		/// <summary>
		/// Ordinals of the select list in VirtLoad; the record overload reads by position, so the
		/// query's column order must match.
		/// </summary>
		internal enum ColumnPosition
		{
			P07DMID = 0,
			P07NAME = 1,
			P07FLAG = 2,
			P07PRID = 3,
			P07BSTP = 4,
			P07_SQL = 5,
			P07TYPE = 6
		}
		/// <summary>
		/// Loads this domain's row by ID and throws RDomainNotFoundException when no row matches.
		/// </summary>
		protected override void VirtLoad(IRSaveProvider pConnection)
		{
			String sSQL = "select P07DMID,P07NAME,P07FLAG,P07PRID,P07BSTP,P07_SQL,P07TYPE from P07 where P07DMID = :nDOMAIN";

			RBaseCommand cmd = new RBaseCommand(sSQL);
			cmd.Parameters.Add("nDOMAIN", this.ID);

			using (System.Data.IDataReader rdr = pConnection.ExecuteReader(cmd.SQL, cmd.Parameters))
			{
				if (rdr.Read())
				{
					this.Load(rdr);
				}
				else
				{
					throw new RDomainNotFoundException(this.ID);
				}
			}
		}

		protected override void VirtLoad(System.Data.IDataRecord reader)
		{
			SetID(reader.GetDecimal((int)ColumnPosition.P07DMID));
			Name = reader.GetString((int)ColumnPosition.P07NAME);

			// Convert.ToInt16 throws for stored flag values above 32767.
			this.Flags = (RDomainFlags)Convert.ToInt16(reader.GetDecimal((int)ColumnPosition.P07FLAG));
			decimal nParentDomain = reader.GetDecimal((int)ColumnPosition.P07PRID);
			this.ParentDomainID = (nParentDomain == 0) ? RDomain.RootDomainID : (long)nParentDomain;

			string sql = reader.GetString((int)ColumnPosition.P07_SQL);
			if (!String.IsNullOrWhiteSpace(sql))
			{
				// Removes every "SQL:" occurrence; a blank column leaves the current SQL
				// unchanged.
				this.SQL = sql.Replace("SQL:", String.Empty);
			}
			this.SetTypeID(reader.GetInt64((int)ColumnPosition.P07TYPE));
			this.PrimitiveType = (RPrimitiveTypes)Convert.ToInt16(reader.GetDecimal((int)ColumnPosition.P07BSTP));
		}

		public void ResetChildrenCollection()
		{
			this.m_Children = null;
		}
		public IDomainCollection Children
		{
			get
			{
				return this.GetChildren();
			}
		}

		/// <summary>
		/// Makes sure every domain is in RDomainPull's cache, then collects those whose
		/// ParentDomainID equals this ID. The result stays cached until ResetChildrenCollection.
		/// Because top-level domains store -1, RootDomain (ID -1) lists them as its children.
		/// </summary>
		private RDomainCollection GetChildren()
		{
			RDomainCollection deliveries = this.m_Children;
			if (deliveries == null)
			{
				lock (this.SyncObject)
				{
					deliveries = this.m_Children;
					if (deliveries == null)
					{
						RDomainPull.ReadAllDomains();
						deliveries = new RDomainCollection();

						foreach (RDomain delivery in RDomainPull.m_DomainCache.Values)
						{
							if (delivery.ParentDomainID == this.ID)
							{
								deliveries.Add(delivery);
							}
						}
						m_Children = deliveries;
					}
				}
			}

			return deliveries;
		}

		/// <summary>
		/// Depth-first and rebuilt on every call: each child is followed by all of its descendants.
		/// </summary>
		private RDomainCollection GetAllChildren()
		{
			RDomainCollection deliveries = new RDomainCollection();

			foreach (IDomain domain in this.Children)
			{
				deliveries.Add(domain);
				deliveries.AddRange(domain.AllChildren);
			}

			return deliveries;
		}

		public IDomainCollection AllChildren
		{
			get
			{
				return this.GetAllChildren();
			}
		}
	}

	/// <summary>
	/// Named root instance with ID -1; its children are the top-level domains, whose Parent still
	/// returns null.
	/// </summary>
	class RRootDomain : RDomain
	{
		internal RRootDomain()
		{
			Name = "Простой тип";
			ID = RDomain.RootDomainID;
		}
	}

	/// <summary>
	/// Domain whose values are an enum's members: its ID is the negated hash of the enum type, its
	/// parent is the well-known Number domain, and it is a comparable root, which stops ancestor
	/// walks here.
	/// </summary>
	class RDomainEnum<T> : RDomain where T : struct
	{
		internal RDomainEnum()
		{
			Type type = typeof(T);

			this.Name = type.Name + " домен";
			this.ID = -1 * type.GetHashCode();

			this.ParentDomainID = Convert.ToInt64(RWellKnownDomains.Number);
			this.PrimitiveType = RPrimitiveTypes.Number;
			this.IsComparableRoot = true;
		}

		#region IHasPossibleValues

		public override bool HasChildren
		{
			get { return false; }
		}

		public override bool HasPossibleValues
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Builds the values once from EnumUtility.GetDictionary, without a lock, converting each
		/// key to decimal with its dictionary string as name; parameters are ignored.
		/// </summary>
		public override INamedValueCollection GetPossibleValues(ICollection<INamedValue> parameters)
		{
			INamedValueCollection possibleValues = this.m_PossibleValues;
			if (this.HasPossibleValues && possibleValues == null)
			{
				possibleValues = new NamedValueCollection();

				IDictionary<T, String> dict = EnumUtility.GetDictionary<T>();
				foreach (var kvp in dict)
				{
					NamedValue val = new NamedValue(Convert.ToDecimal(kvp.Key), kvp.Value);

					possibleValues.Add(val);
				}

				m_PossibleValues = possibleValues;
			}

			return possibleValues;
		}

		#endregion
	}
}

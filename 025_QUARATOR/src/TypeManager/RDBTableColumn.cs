/*
 * Represents a database table column as a cached metadata object that also acts as a leaf domain,
 * so a column can be typed and compared like any other domain. VirtLoad fills it from one data
 * record and gives it the next value of a process-wide pseudo ID counter. The stored Oracle data
 * type drives IsNumber, IsString, IsDate and IsBinary. Those in turn choose the primitive type and
 * the well-known parent domain used by IsComparableWith. One flags word holds the standard and
 * mandatory bits, and the standard bit only counts when the owning table is itself standard.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Protocol.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.TypeManager
{
	/// <summary>
	/// Реализует колонку в метаданных БД, только для кэширования	
	/// </summary>
	
	[RSavedClassProperty("P02NAME", "Name")]
	class RDBTableColumn : RMetadataObject, IDBTableColumn
	{
		/// <summary>
		/// Bit set persisted in P14FLAG through the Flags property; only bit 0 (Standard) and bit 6
		/// (Mandatory) are read or written here.
		/// </summary>
		[Flags]
		private enum RDBTableColumnFlags : uint
		{
			NoBits = 0,
			Standard = 1 << 0,

			Mandatory = 1 << 6,

			AllBits = 0xffff_ffff
		}

		/// <summary>
		/// Shared counter: each VirtLoad call takes its current value as the column ID and then
		/// increments it, so no two columns loaded in the process get the same ID.
		/// </summary>
		private static long g_PseudoColumnID = 1;

		private RDBTableColumnFlags m_nFlags;
		private Int32 m_MaxLength;
		private Int32? m_Scale;
		private OracleDataType m_OracleDataType;

		internal RDBTableColumn(IDBTableType typeDecl) : base(typeDecl) { }


		/// <summary>
		/// Resets a fresh column to defaults, so a column that is never loaded reports Varchar2,
		/// which makes IsString true, with length 0 and no scale; -3 is the type ID used for
		/// columns.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			this._IsLoad = true;

			this.TypeID = -3; // Тип Колонка
			m_nFlags = RDBTableColumnFlags.NoBits;
			this.m_MaxLength = 0;
			this.m_Scale = null;
			this.m_OracleDataType = OracleDataType.Varchar2;
		}

		[RSavedProperty("P14ORTP")]
		public OracleDataType OracleDataType
		{
			get { return this.m_OracleDataType; }
			set
			{
				this.m_OracleDataType = value;
				NotifyPropertyChanged("OracleDataType");
			}
		}

		[RSavedProperty("P14FLAG")]
		private RDBTableColumnFlags Flags
		{
			// This getter calls CheckLoad before returning the bits, so IsStandard and IsMandatory
			// go through it too.
			get { this.CheckLoad(); return this.m_nFlags; }
			set
			{
				this.m_nFlags = value;
				NotifyPropertyChanged("Flags");
			}
		}

		[RSavedProperty("P14MAXL")]
		public Int32 MaxLength
		{
			get { return this.m_MaxLength; }
			set
			{
				this.m_MaxLength = value;
				NotifyPropertyChanged("MaxLength");
			}
		}

		[RSavedProperty("P14SCAL")]
		public Int32? Scale
		{
			get { return this.m_Scale; }
			set
			{
				this.m_Scale = value;
				NotifyPropertyChanged("Scale");
			}
		}

		/// <summary>
		/// The owning table decides whether this column may be standard; the table is read through
		/// its IDomain interface.
		/// </summary>
		protected override bool IsStandardOwners
		{
			get { return ((IDomain)Table).IsStandard; }
		}

		[RSavedProperty("IsStandard")]
		public override bool IsStandard
		{
			// Both conditions must hold: a standard table with the Standard bit set gives true,
			// while a non-standard table gives false whatever the bit says.
			get
			{
				bool isStandard = this.IsStandardOwners;
				if (isStandard)
					isStandard = Flags.BitGet(RDBTableColumnFlags.Standard);

				return isStandard;
			}
			set
			{
				// Marking a column standard under a non-standard table throws; clearing the bit is
				// allowed in every case.
				if (value && !IsStandardOwners)
					throw new InvalidOperationException("Колонка не может быть стандартным, если таблица нестандартная");

				Flags = Flags.SetFlag(RDBTableColumnFlags.Standard, value);
				NotifyPropertyChanged(() => IsStandard);
			}
		}

		public IDBTableType Table { get { return this.OwnedObject as IDBTableType; } }

		public bool IsMandatory
		{
			get { return Flags.BitGet(RDBTableColumnFlags.Mandatory); }
			set
			{
				Flags = Flags.SetFlag(RDBTableColumnFlags.Mandatory, value);
				this.NotifyPropertyChanged(() => IsMandatory);
			}
		}

		public bool IsNumber
		{
			get
			{
				bool isNumber = false;
				switch (this.OracleDataType)
				{
					case OracleDataType.Number:
						isNumber = true;
						break;
					default:
						break;
				}

				return isNumber;
			}
		}

		public bool IsBoolean
		{
			get
			{
				return false;
			}
		}

		public bool IsString
		{
			get
			{
				bool isString = false;
				switch (this.OracleDataType)
				{
					case OracleDataType.Varchar2:
					case OracleDataType.Clob:
					case OracleDataType.VarChar:
					case OracleDataType.NVarChar:
						isString = true;
						break;
					default:
						break;
				}

				return isString;
			}
		}

		public bool IsDate
		{
			get
			{
				bool isDate = false;
				switch (this.OracleDataType)
				{
					case OracleDataType.Date:
					case OracleDataType.TimeStamp:
						isDate = true;
						break;
					default:
						break;
				}

				return isDate;
			}
		}

		public bool IsBinary
		{
			get
			{
				bool isBinary = false;
				switch (this.OracleDataType)
				{
					case OracleDataType.Blob:
					case OracleDataType.LongRaw:
						isBinary = true;
						break;
					default:
						break;
				}

				return isBinary;
			}
		}

		/// <summary>
		/// The explicit IDomain members make a column a sealed leaf domain: no structure, no
		/// children and no possible values, and each call returns a new empty collection.
		/// </summary>
		ICollection<INamedValueDescription> IDomain.StructureElements
		{
			get
			{
				return new List<INamedValueDescription>();
			}
		}
		bool IDomain.IsImage
		{
			get
			{
				return false;
			}
		}
		bool IDomain.IsStructure
		{
			get
			{
				return false;
			}
		}

		string IDomain.Description
		{
			get
			{
				return this.Name;
			}
		}
		bool IDomain.IsObject
		{
			get
			{
				return false;
			}
		}
		bool IDomain.IsSumma
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// IsStructure is false, so a column is never a comparable root, and IsComparableWith walks
		/// on to its Parent.
		/// </summary>
		bool IDomain.IsComparableRoot
		{
			get
			{
				return ((IDomain)this).IsStructure;
			}
		}
		bool IDomain.HasChildren
		{
			get
			{
				return ((IDomain)this).IsStructure;
			}
		}

		/// <summary>
		/// Number is checked before Date, and every other Oracle type maps to String; for example,
		/// Blob gives String even though IsBinary is true.
		/// </summary>
		RPrimitiveTypes IDomain.PrimitiveType
		{
			get
			{
				RPrimitiveTypes primType = RPrimitiveTypes.String;
				if (this.IsNumber)
				{
					primType = RPrimitiveTypes.Number;
				}
				else if (this.IsDate)
				{
					primType = RPrimitiveTypes.Date;
				}

				return primType;
			}
		}
		IDomainCollection IDomain.AllChildren
		{
			get
			{
				return new RDomainCollection();
			}
		}

		IDomainCollection IDomain.Children
		{
			get
			{
				return new RDomainCollection();
			}
		}

		bool IDomain.IsSealed
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Returns the well-known String, Number or Date domain matching the column type, which
		/// links the column into the domain tree for comparisons.
		/// </summary>
		IDomain IDomain.Parent
		{
			get
			{
				var d = RDomainPull.GetDomain(RWellKnownDomains.String);
				if (this.IsNumber)
				{
					d = RDomainPull.GetDomain(RWellKnownDomains.Number);
				}
				else if (this.IsDate)
				{
					d = RDomainPull.GetDomain(RWellKnownDomains.Date);
				}

				return d;
			}
		}

		/// <summary>
		/// After a reference-equality check, builds the ancestor chain of each side, stopping after
		/// the first comparable root or a null parent, and returns true if the chains share any
		/// element. For example, two Number columns both have the Number well-known domain in their
		/// chains, so they compare true.
		/// </summary>
		bool IDomain.IsComparableWith(IDomain domain)
		{
			// A null argument throws ArgumentException instead of returning false.
			if (domain == null)
			{
				throw new ArgumentException("domain");
			}


			bool ret = (this == domain);
			if (!ret)
			{
				HashSet<IDomain> ancestors = new HashSet<IDomain>();
				HashSet<IDomain> currAncestors = new HashSet<IDomain>();

				IDomain currDomain = this;
				while (currDomain != null)
				{
					ancestors.Add(currDomain);
					if (currDomain.IsComparableRoot)
					{
						break;
					}

					currDomain = currDomain.Parent;
				}

				currDomain = domain;
				while (currDomain != null)
				{
					currAncestors.Add(currDomain);
					if (currDomain.IsComparableRoot)
					{
						break;
					}

					currDomain = currDomain.Parent;
				}

				foreach (var d in ancestors)
				{
					if (currAncestors.Contains(d))
					{
						ret = true;
						break;
					}
				}
			}

			return ret;
		}

		#region IHavePossibleValues

		/// <summary>
		/// Delegates to GetPossibleValues, which ignores its parameters and returns a new empty
		/// collection; HasPossibleValues is false to match.
		/// </summary>
		INamedValueCollection IHavePossibleValues.PossibleValues
		{
			get
			{
				return ((IHavePossibleValues)this).GetPossibleValues(null);
			}
		}

		INamedValueCollection IHavePossibleValues.GetPossibleValues(ICollection<INamedValue> parameters)
		{
			return new NamedValueCollection();
		}

		bool IHavePossibleValues.HasPossibleValues
		{
			get
			{
				return false;
			}
		}

		#endregion

		/// <summary>
		/// Reads one column-metadata row. A DBNull length leaves MaxLength at 0, and Scale is read
		/// from COL_PRECISION only for Number columns, so other types keep a null Scale.
		/// </summary>
		protected override void VirtLoad(System.Data.IDataRecord reader)
		{
			SetID(g_PseudoColumnID++);
			Name = Convert.ToString(reader["COL_NAME"]);

			// The COL_TYPE integer is cast straight to the enum, so its numbering must match
			// OracleDataType.
			OracleDataType = (OracleDataType)Convert.ToInt32(reader["COL_TYPE"]);

			object val = reader["COL_LENGTH"];
			if (val != DBNull.Value)
			{
				MaxLength = Convert.ToInt32(val);
			}

			if (OracleDataType == OracleDataType.Number)
			{
				val = reader["COL_PRECISION"];
				if (val != DBNull.Value)
				{
					Scale = Convert.ToInt32(val);
				}
			}

			// Обязательный  – всегда задается
			int nIsNull = Convert.ToInt32(reader["COL_ISNULL"]);
			// A COL_ISNULL of 0 means the column is mandatory; any other number makes it optional.
			IsMandatory = (nIsNull == 0);

			if (IsEditMode)
			{
				SavedPropColl.SetDinProp(this);
			}
		}
	}
}

/*
 * Keeps one method of a type as a metadata object and moves it to and from the database. VirtLoad
 * reads a single row by column position, and VirtSave chooses the insert or update service and
 * packs the flag bits. VirtDelete calls the delete service for persisted methods. The owning type,
 * the parent method and the typical operation are each held both as an ID and as a lazily resolved
 * object, and the ID getters prefer the resolved object's ID. Inherited copies, merging and
 * cloning reset these cached objects so they resolve again against the new context.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Internal.Service;

namespace QUARATOR.TypeManager
{
	[RSavedClassProperty("P08NAME", "Name")]
	internal class RMethod : RMetadataObject, IMethod, IObject, IObjectReference, IBDObjectReference, IDynamicTypeDescriptor, IBaseObject, IComparableObject, ICloneable, IValidateableObject, IXmlSerialaze, IName
	{
		/// <summary>
		/// Shared placeholder built on the first read of Empty and marked standard.
		/// </summary>
		private static RMethod m_Empty;

		private RMethodFlags m_nFlags;

		private long m_nTypeDeclarationID;

		private long m_TypicalOperationID;

		private ITypicalOperation m_TypicalOperation;

		private long m_nParentMethodID;

		private IMethod m_BaseMethod;

		public RMethod(IType typeDecl, bool editMode) : base(typeDecl, editMode)
		{
			if (typeDecl != null)
			{
				this.m_nTypeDeclarationID = Convert.ToInt64(typeDecl.ID);
			}
		}

		/// <summary>
		/// Creates a reference by ID whose data is not yet read, unlike Empty, which sets _IsLoad
		/// to true.
		/// </summary>
		internal RMethod(decimal id, IMetadataType coerceTypeDecl, bool editMode) : base(editMode)
		{
			base.ID = id;
			if (coerceTypeDecl != null)
			{
				this.m_nTypeDeclarationID = Convert.ToInt64(coerceTypeDecl.ID);
			}
			this._IsLoad = false;
		}

		protected override void Initialize()
		{
			base.Initialize();
			base.SetTypeID(RObjectStandardTypes.Method);
			this.m_nFlags = RMethodFlags.NoBits;
		}

		public static RMethod Empty
		{
			get
			{
				RMethod rmethod = RMethod.m_Empty;
				if (rmethod == null)
				{
					rmethod = new RMethod(null, true);
					rmethod._IsLoad = true;
					rmethod.Name = "<Нет>";
					rmethod.IsStandard = true;
					RMethod.m_Empty = rmethod;
				}
				return rmethod;
			}
		}

		[RSavedProperty("P08TPID")]
		private long TypeDeclarationID
		{
			get
			{
				base.CheckLoad();
				// When an owning object is attached, its ID wins over the stored field.
				return (long)((base.OwnedObject == null) ? ((decimal)this.m_nTypeDeclarationID) : base.OwnedObject.ID);
			}
			set
			{
				this.m_nTypeDeclarationID = value;
				this.NotifyPropertyChanged<long>(() => this.TypeDeclarationID);
			}
		}

		[RSavedProperty("P08FLAG")]
		private RMethodFlags Flags
		{
			get
			{
				base.CheckLoad();
				return this.m_nFlags;
			}
			set
			{
				this.m_nFlags = value;
			}
		}

		[RSavedProperty("P08PRID")]
		public long ParentMethodID
		{
			get
			{
				base.CheckLoad();
				return (long)((this.m_BaseMethod == null) ? ((decimal)this.m_nParentMethodID) : this.m_BaseMethod.ID);
			}
			private set
			{
				this.m_nParentMethodID = value;
			}
		}

		/// <summary>
		/// Reuse of a typical operation yields a warning, not an error. A zero ID is ignored,
		/// deleted siblings are skipped, and only the first clash is reported.
		/// </summary>
		protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider pConnection)
		{
			IErrorCollection errorCollection = base.VirtValidateBeforeSaving(pConnection);
			foreach (RMethod rmethod in this.TypeDeclaration.Methods)
			{
				if (!base.Equals(rmethod) && !rmethod.Deleted && this.TypicalOperationID != 0L && this.TypicalOperationID == rmethod.TypicalOperationID)
				{
					errorCollection.Add(new RWarning("TEXT", string.Format("Уже существует метод '{0}' в котором используется типовая операция '{1}, {2}'", rmethod.Name, Convert.ToInt64(rmethod.TypicalOperation.ID), rmethod.TypicalOperation.Name)));
					break;
				}
			}
			return errorCollection;
		}

		/// <summary>
		/// Unchanged persisted methods are not written. Because the update service derives from the
		/// insert service, both receive the same assignments.
		/// </summary>
		protected override void VirtSave(IRSaveProvider provider)
		{
			if (base.New || base.Changed)
			{
				RMethodInsertService rmethodService = null;
				if (base.New)
				{
					rmethodService = new RMethodInsertService();
				}
				else
				{
					rmethodService = new RMethodUpdateService();
				}
				rmethodService.MethodID = base.ID;
				rmethodService.Name = this.Name;
				rmethodService.ParentMethodID = this.ParentMethodID;
				rmethodService.TypeDeclarationID = this.TypeDeclarationID;
				rmethodService.TypicalOperationID = this.TypicalOperationID;
				// The stored bits are merged with the current properties. For example, Flags 8
				// (Static) with IsStandard and IsConstructor both true gives 8|2|1 = 11.
				RMethodFlags rmethodFlags = this.Flags.SetFlag(RMethodFlags.Standard, this.IsStandard);
				rmethodFlags = rmethodFlags.SetFlag(RMethodFlags.Constructor, this.IsConstructor);
				rmethodService.Flags = (int)rmethodFlags;
				rmethodService.TypeID = this.TypeID;
				rmethodService.ForwardToChildren = Convert.ToDecimal(!this.IsMerged);
				rmethodService.Execute(provider);
				if (base.New)
				{
					// The new ID comes back through the in/out MethodID parameter and is applied
					// before any error check.
					base.SetID(rmethodService.MethodID);
				}
				if (rmethodService.Errors.Length > 0)
				{
					RErrorCollection errors = new RErrorCollection(rmethodService.Errors, rmethodService.ErrorParameters);
					if (errors.Count > 0)
					{
						throw new RDBSavedException(string.Empty, rmethodService.ServiceName, errors);
					}
				}
			}
		}

		protected override void VirtDelete(IRSaveProvider pConnection)
		{
			// A method that was never saved has no row, so deleting it sends nothing.
			if (!base.New)
			{
				RMethodDeleteService rmethodService = new RMethodDeleteService();
				rmethodService.MethodID = base.ID;
				rmethodService.Execute(pConnection);
				if (rmethodService.Errors.Length > 0)
				{
					RErrorCollection errors = new RErrorCollection(rmethodService.Errors, rmethodService.ErrorParameters);
					if (errors.Count > 0)
					{
						throw new RDBSavedException(string.Empty, rmethodService.ServiceName, errors);
					}
				}
			}
		}

		public IType TypeDeclaration
		{
			get
			{
				// If no owning type is attached, the type is fetched by the stored ID and cached
				// as the owner.
				IType type = base.OwnedObject as IType;
				if (type == null)
				{
					type = RTypePull.GetTypeDeclaration((decimal)this.TypeDeclarationID);
					base.OwnedObject = (type as RObject);
				}
				return type;
			}
		}

		[RSavedProperty("P08OPTP")]
		public long TypicalOperationID
		{
			get
			{
				base.CheckLoad();
				return (long)((this.m_TypicalOperation == null) ? ((decimal)this.m_TypicalOperationID) : this.m_TypicalOperation.ID);
			}
			private set
			{
				this.m_TypicalOperationID = value;
				this.NotifyPropertyChanged<long>(() => this.TypicalOperationID);
				this.NotifyPropertyChanged<ITypicalOperation>(() => this.TypicalOperation);
			}
		}

		public ITypicalOperation TypicalOperation
		{
			get
			{
				// An ID of 0 resolves to the factory's empty typical operation rather than null;
				// any other ID loads that object.
				if (this.m_TypicalOperation == null)
				{
					if (this.TypicalOperationID == 0L)
					{
						this.m_TypicalOperation = (RBusinessObjectFactory.Current.GetEmptyObject(RObjectStandardTypes.TypicalOperation) as ITypicalOperation);
					}
					else
					{
						this.m_TypicalOperation = (RBusinessObjectFactory.Current.GetObject((decimal)this.TypicalOperationID, RObjectStandardTypes.TypicalOperation) as ITypicalOperation);
					}
				}
				return this.m_TypicalOperation;
			}
			set
			{
				ITypicalOperation typicalOperation = value;
				// Null is replaced by the empty object. Since the ID getter reads the object's ID,
				// setting the object also changes TypicalOperationID.
				if (typicalOperation == null)
				{
					typicalOperation = (RBusinessObjectFactory.Current.GetEmptyObject(RObjectStandardTypes.TypicalOperation) as ITypicalOperation);
				}
				if (this.m_TypicalOperation != typicalOperation)
				{
					this.m_TypicalOperation = typicalOperation;
					this.NotifyPropertyChanged<ITypicalOperation>(() => this.TypicalOperation);
				}
			}
		}

		[XmlIgnore]
		public bool IsInherited
		{
			get
			{
				// A method counts as inherited exactly when it has a non-zero parent ID.
				return this.ParentMethodID != 0L;
			}
		}

		[XmlIgnore]
		public override bool IsRoot
		{
			get
			{
				return this.ParentMethodID == 0L;
			}
		}

		protected override void VirtLoad(IRSaveProvider provider)
		{
			// Exactly one row is required. With two rows, both are applied before the
			// InvalidOperationException is thrown; with none, RMethodDeclarationNotFoundException
			// is thrown.
			RMethodLoadService rmethodLoadService = new RMethodLoadService(base.ID, (decimal)this.m_nTypeDeclarationID);
			using (IRDataReader datareader = rmethodLoadService.GetDataReader(provider))
			{
				int rowCount = 0;
				while (datareader.Read())
				{
					this.Load(datareader);
					rowCount++;
				}
				if (rowCount > 1)
				{
					throw new InvalidOperationException(string.Format("Для метода {0} загружено {1} строк данных", base.ID, rowCount));
				}
				if (rowCount == 0)
				{
					throw new RMethodDeclarationNotFoundException(base.ID);
				}
			}
		}

		protected override void VirtLoad(IDataRecord reader)
		{
			// Ordinals follow ColumnPosition: 0 ID, 1 name, 2 parent, 3 typical operation, 4 type,
			// 5 flags, 6 type declaration. The flags column is read as a decimal and then
			// converted.
			base.SetID(reader.GetDecimal(0));
			this.Name = reader.GetString(1);
			this.Flags = (RMethodFlags)Convert.ToInt32(reader.GetDecimal(5));
			this.ParentMethodID = reader.GetInt64(2);
			base.SetTypeID(reader.GetInt64(4));
			this.TypeDeclarationID = reader.GetInt64(6);
			// The cached operation is cleared first so that the ID getter returns the value just
			// read and not a stale object's ID.
			this.m_TypicalOperation = null;
			this.TypicalOperationID = reader.GetInt64(3);
			if (base.IsEditMode)
			{
				base.SavedPropColl.SetDinProp(this);
			}
		}

		public bool IsConstructor
		{
			get
			{
				// A constructor also needs the Static bit. Flags 1 reads false, while flags 9
				// reads true.
				return this.IsStatic && this.Flags.BitGet(RMethodFlags.Constructor);
			}
			set
			{
				this.Flags = this.Flags.SetFlag(RMethodFlags.Constructor, value);
				this.NotifyPropertyChanged<bool>(() => this.IsConstructor);
			}
		}

		public bool IsStatic
		{
			get
			{
				return this.Flags.BitGet(RMethodFlags.Static);
			}
			set
			{
				this.Flags = this.Flags.SetFlag(RMethodFlags.Static, value);
				this.NotifyPropertyChanged<bool>(() => this.IsStatic);
				// IsConstructor depends on the Static bit, so both changes are announced.
				this.NotifyPropertyChanged<bool>(() => this.IsConstructor);
			}
		}

		[XmlIgnore]
		public override bool IsStandardEnabled
		{
			get
			{
				bool isStandardEnabled = base.IsStandardEnabled;
				if (isStandardEnabled)
				{
					// Only root methods can be made standard, even if the base class allows it.
					isStandardEnabled = this.IsRoot;
				}
				return isStandardEnabled;
			}
		}

		protected override bool IsStandardOwners
		{
			get
			{
				return this.TypeDeclaration.IsStandard;
			}
		}

		[RSavedProperty("IsStandard")]
		public override bool IsStandard
		{
			get
			{
				// A method is standard only when both its owning type is standard and its own
				// Standard bit is set.
				bool isStandardOwners = this.IsStandardOwners;
				if (isStandardOwners)
				{
					isStandardOwners = this.Flags.BitGet(RMethodFlags.Standard);
				}
				return isStandardOwners;
			}
			set
			{
				// Marking a method standard on a nonstandard type throws unless the object is
				// being loaded from XML.
				if (!this.IsLoadedFromXML && value && !this.IsStandardOwners)
				{
					throw new InvalidOperationException("Метод не может быть стандартным, если тип нестандартный");
				}
				this.Flags = this.Flags.SetFlag(RMethodFlags.Standard, value);
				this.NotifyPropertyChanged<bool>(() => this.IsStandard);
			}
		}

		public bool IsAutoGenerated
		{
			get
			{
				return this.Flags.BitGet(RMethodFlags.AutoGenerated);
			}
		}

		public override string ToString()
		{
			return string.Format("Метод: {0}, {1}", base.ID, this.Name);
		}

		/// <summary>
		/// Asks the ID service for the next method ID, passing the standard flag.
		/// </summary>
		internal static decimal GetNextID(IRSaveProvider pConnection, bool bStandard)
		{
			decimal result = new decimal(0);
			RGetNextMethodIDService rgetNextMethodIDService = new RGetNextMethodIDService(bStandard);
			rgetNextMethodIDService.Execute(pConnection);
			result = rgetNextMethodIDService.MethodID;
			return result;
		}

		protected override RMetadataObject VirtCreateInheritedCopyFor(RMetadataObject dest)
		{
			RType rtype = (RType)dest;
			// Clone clears the cached parent and typical operation. The copy then becomes a new,
			// unsaved method with ID 0, owned by the destination type, whose parent is this
			// method, so its ParentMethodID reads this method's ID.
			RMethod rmethod = (RMethod)this.Clone();
			rmethod.New = true;
			rmethod.SetID(new decimal(0));
			rmethod.OwnedObject = rtype;
			rmethod.ParentMethod = this;
			rmethod.Name = this.Name;
			rmethod.Flags = this.Flags;
			rmethod.TypicalOperationID = this.TypicalOperationID;
			rtype.Methods.Add(rmethod);
			return rmethod;
		}

		protected override void VirtMerge(IBaseObject source, MergeMode mode)
		{
			base.VirtMerge(source, mode);
			RMethod rmethod = (RMethod)source;
			this.Name = rmethod.Name;
			this.Flags = rmethod.Flags;
			// Name and flags are always copied. The typical operation is copied on All, and on
			// Standard only when both IDs are below 10000: 500 and 700 copy, 500 and 12000 keep
			// the current value.
			if (mode == MergeMode.All)
			{
				this.TypicalOperationID = rmethod.TypicalOperationID;
				this.m_TypicalOperation = null;
				return;
			}
			if (mode == MergeMode.Standard && this.TypicalOperationID < 10000L && rmethod.TypicalOperationID < 10000L)
			{
				this.TypicalOperationID = rmethod.TypicalOperationID;
				this.m_TypicalOperation = null;
			}
		}

		protected override void VirtRestoreReferencesAfterXMLLoading()
		{
			this.ForceSetBaseMethod();
		}

		/// <summary>
		/// Cached objects are cleared so the clone resolves its own parent and typical operation
		/// instead of sharing this instance's.
		/// </summary>
		public override object Clone()
		{
			object result = base.Clone();
			RMethod rmethod = result as RMethod;
			rmethod.m_BaseMethod = null;
			rmethod.m_TypicalOperation = null;
			return result;
		}

		private void ForceSetBaseMethod()
		{
			// Nothing is resolved for root methods or once a parent is cached. While merging, the
			// parent type's method with the same name (case-insensitive) is tried first, then the
			// stored parent ID.
			if (this.m_BaseMethod == null && !this.IsRoot)
			{
				IType type = this.TypeDeclaration.ParentType as IType;
				if (this.IsMerging)
				{
					this.m_BaseMethod = type.Methods.FindByName(this.Name);
				}
				if (this.m_BaseMethod == null)
				{
					this.m_BaseMethod = type.Methods.FindByID((decimal)this.ParentMethodID);
				}
			}
		}

		private IMethod GetParentMethod()
		{
			this.ForceSetBaseMethod();
			return this.m_BaseMethod;
		}

		public IMethod ParentMethod
		{
			get
			{
				return this.GetParentMethod();
			}
			internal set
			{
				this.m_BaseMethod = value;
				this.RaisePropertyChanged<IMethod>(() => this.ParentMethod);
			}
		}

		private IMethod GetRootMethod()
		{
			IMethod result = this;
			if (!this.IsRoot)
			{
				// Walks the parent chain recursively until it reaches a method whose parent ID is
				// 0.
				result = this.ParentMethod.RootMethod;
			}
			return result;
		}

		public IMethod RootMethod
		{
			get
			{
				return this.GetRootMethod();
			}
		}

		/// <summary>
		/// Bit values are stored as an int in the P08FLAG column; AllBits sets all 32 bits.
		/// </summary>
		[Flags]
		private enum RMethodFlags : uint
		{
			NoBits = 0u,
			Constructor = 1u,
			Standard = 2u,
			AutoGenerated = 4u,
			Static = 8u,
			AllBits = 4294967295u
		}

		/// <summary>
		/// Names the reader ordinals that VirtLoad(IDataRecord) uses as literal numbers, in the
		/// same order.
		/// </summary>
		private enum ColumnPosition
		{
			P08MTID,
			P08NAME,
			P08PRID,
			P08OPTP,
			P08TYPE,
			P08FLAG,
			P08TPID
		}
	}
}

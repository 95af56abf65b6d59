/*
 * Base class for persistent objects: it keeps their lifecycle state (new, deleted, loaded, edit
 * mode, merging and several once-only guards) as bits of one flags field and runs loading, saving,
 * deleting, XML export and import, merging and comparison through virtual hooks that derived
 * classes override. Loading is lazy: once the object is initialized, CheckLoad calls Load at most
 * once until Refresh, and by default Load hands the work to the per-type
 * RSavedPropertyClassCollection returned by SavedPropColl. Save and Delete require an open
 * transaction on the provider. They validate before and after the work, collect warnings in the
 * provider's error collection, and subscribe OnCommit and OnRollback, so a commit clears the New
 * and Deleted flags. The XML and merge code walks the object's properties by reflection, choosing
 * scalar properties by XmlIgnore and saved-property attributes and collections by
 * LoadedCollectionAttribute.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.ExceptionHelpers;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.Core.Event.Internal.Service;
using QUARATOR.Core.Exceptions;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Common
{
	/// <summary>
	/// Объект доступа к Базе данных
	/// </summary>
	[DataContract]
	public abstract class RBaseObject : RValidateableObject, IBaseObject, IComparableObject, IXmlSerialaze
	{
		/// <summary>
		/// Identity-only keys for values kept in the base class field store through GetField and
		/// SetField; because each is a fresh object, no other key can collide with them.
		/// </summary>
		private static readonly Object KEY_DYNAMICPROPERTIES = new object();
		private static readonly Object KEY_FORVISUALIZATIONCOMPARATION = new object();

		/// <summary>
		/// Holds every lifecycle bit of the object; the boolean state properties below read and
		/// write single bits of it, so this is the only place that state lives.
		/// </summary>
		private RBaseObjectFlags m_Flags;

		/// <summary>
		/// The values are distinct powers of two, so several states can be set at once, e.g. New |
		/// EditMode = 0x21 for a freshly created editable object.
		/// </summary>
		[Flags]
		private enum RBaseObjectFlags
		{
			None = 0x0,
			New = 0x1,  //Объект вновь созданный
			Deleted = 0x2,  // Объект удален
			IsLoaded = 0x4, // Полная загрузка объета
			DisableAutoLoad = 0x8, // Вызывающий код говорит - отключить автомат. загрузку
			SaveAlreadyCalled = 0x10, // Сохранение уже сделали по commit
			EditMode = 0x20, //Объект используется в режиме редактирования
			VirtSaveAlreadyCalled = 0x40, //VirtSave вызывался
			ValueChangingByAttributeValue = 0x80, // Изменение значения идет по присвоению Атрибуту нового атрибут. значения
			MetadataObjectInitializedFailed = 0x100, //  Объект с метаинформацией (стуктурные атрибут. объекта) не удалось инициализировать
			Merged = 0x200, // Объект инициализирован через слияие.
			Merging = 0x400, // Объект инициализируется через слияние.
			CheckLoadCalled = 0x800,
			CallLoading = 0x1000,
			Initialized = 0x2000,
		}

		/// <summary>
		/// One-shot flag set by EndInitialize; once it is set, any further assignment throws, so it
		/// can never be cleared or set twice. CheckLoad does nothing until this flag is set, which
		/// keeps lazy loading from running during construction.
		/// </summary>
		[XmlIgnore]
		private bool IsInitialized
		{
			get { return m_Flags.BitGet(RBaseObjectFlags.Initialized); }
			set
			{
				if (IsInitialized)
				{
					throw new InvalidOperationException();
				}
				m_Flags = m_Flags.SetFlag(RBaseObjectFlags.Initialized, value);
			}
		}

		#region RBaseObject
		/// <summary>
		/// Called by the _IsLoad setter after every write of the loaded bit, with the new value,
		/// including when Load restores the old value after a failure.
		/// </summary>
		protected virtual void OnSetLoaded(bool val)
		{

		}
		/// <summary>
		/// Конструктор по умолчанию
		/// </summary>
		public RBaseObject()
			: this(ObjectUsingMode.Edit) { }
		/// <summary>
		/// Runs the default constructor first, so the object is already in edit mode. Passing true
		/// then raises the New and save-state notifications from the constructor, while false
		/// leaves the bit unchanged and raises nothing.
		/// </summary>
		public RBaseObject(bool isNew)
			: this()
		{
			this.New = isNew;
		}

		/// <summary>
		/// Only ObjectUsingMode.Edit turns on edit mode; any other mode leaves every flag clear
		/// until New or Deleted is set.
		/// </summary>
		public RBaseObject(ObjectUsingMode usingMode)
		{
			if (usingMode == ObjectUsingMode.Edit)
			{
				this.IsEditMode = true;
			}
		}

		#region FieldDictionary

		#region DynamicProperties
		/// <summary>
		/// Kept in the field store rather than in a field, so it costs nothing until
		/// DynamicProperties first creates it; Refresh sets it back to null.
		/// </summary>
		private RDynamicPropertyCollection m_DynamicProperties
		{
			get { return GetField<RDynamicPropertyCollection>(KEY_DYNAMICPROPERTIES); }
			set { SetField(KEY_DYNAMICPROPERTIES, value); }
		}

		/// <summary>
		/// Guards Save and Delete so that the work runs and the commit and rollback handlers are
		/// attached once per transaction; MakeSaved (on commit) and OnRollback clear it again.
		/// </summary>
		[XmlIgnore]
		public bool IsSaveAlreadyCalled
		{
			get { return m_Flags.BitGet(RBaseObjectFlags.SaveAlreadyCalled); }
			set
			{
				m_Flags = m_Flags.SetFlag(RBaseObjectFlags.SaveAlreadyCalled, value);
			}
		}
		/// <summary>
		/// Set by Save just before the VirtSave step and cleared only by OnRollback.
		/// </summary>
		[XmlIgnore]
		internal bool IsVirtSaveAlreadyCalled
		{
			get { return m_Flags.BitGet(RBaseObjectFlags.VirtSaveAlreadyCalled); }
			set
			{
				m_Flags = m_Flags.SetFlag(RBaseObjectFlags.VirtSaveAlreadyCalled, value);
			}
		}
		/// <summary>
		/// Turned on by the Edit-mode constructor and by setting New or Deleted to true. While it
		/// is on, every property change also raises the save-state notifications, and TestProperty
		/// validates only in this mode.
		/// </summary>
		[XmlIgnore]
		public bool IsEditMode
		{
			get { return m_Flags.BitGet(RBaseObjectFlags.EditMode); }
			set
			{
				m_Flags = m_Flags.SetFlag(RBaseObjectFlags.EditMode, value);
			}
		}

		/// <summary>
		/// Hands the object to the per-type saved-property collection, the same call MakeSaved
		/// makes after committing a new object or one that has dynamic properties.
		/// </summary>
		public void SaveDinProp()
		{
			SavedPropColl.SetDinProp(this);
		}
		/// <summary>
		/// The loaded bit; every write, even of the same value, calls OnSetLoaded.
		/// </summary>
		protected internal bool _IsLoad
		{
			get { return m_Flags.BitGet(RBaseObjectFlags.IsLoaded); }
			set
			{
				m_Flags = m_Flags.SetFlag(RBaseObjectFlags.IsLoaded, value);
				OnSetLoaded(value);
			}
		}

		#endregion

		#endregion
		/// <summary>
		/// Дополнительные действия при инициализации объекта
		/// </summary>
		protected sealed override void BeforeInitialize()
		{
		}

		/// <summary>
		/// Marks the object initialized, which enables CheckLoad; a second initialization pass
		/// would throw from the IsInitialized setter.
		/// </summary>
		protected sealed override void EndInitialize()
		{
			IsInitialized = true;

		}
		protected override void Initialize()
		{
			base.Initialize();
		}

		#region Instance Metods

		#region ChangeNotification

		/// <summary>
		/// While a merge runs, no notifications are raised at all. Otherwise, in edit mode, a
		/// change of any property other than Changed, IsObjectNeedToSave and NeedToSave also raises
		/// those three, because they are computed from the others. Excluding those three names
		/// keeps their own notifications from raising them again.
		/// </summary>
		protected sealed override void VirtNotifyPropertyChangedInternal(PropertyChangedEventArgs args, bool async)
		{
			if (!this.IsMerging)
			{
				base.VirtNotifyPropertyChangedInternal(args, async);
				bool needToRaiseNeedToSave = false;
				if (IsEditMode)
				{
					needToRaiseNeedToSave = !(String.Compare(args.PropertyName, "Changed", true) == 0
						|| String.Compare(args.PropertyName, "IsObjectNeedToSave", true) == 0
						|| String.Compare(args.PropertyName, "NeedToSave", true) == 0);
				}
				if (needToRaiseNeedToSave)
				{
					RaiseNeedToSavePropertyChanged(async);
				}
			}
		}

		public void RaiseNeedToSavePropertyChanged()
		{
			RaiseNeedToSavePropertyChanged(false);
		}

		/// <summary>
		/// The async argument is not passed on; the three names are raised in this order each time.
		/// </summary>
		public void RaiseNeedToSavePropertyChanged(bool async)
		{
			RaisePropertyChanged("Changed");
			RaisePropertyChanged("IsObjectNeedToSave");
			RaisePropertyChanged("NeedToSave");
		}

		/// <summary>
		/// True after LoadFromXML until MakeSaved clears it; while it is true, CheckLoad does not
		/// read from the database, so values taken from XML are not overwritten.
		/// </summary>
		protected virtual bool IsLoadedFromXml { get; set; }

		internal bool IsLoadedFromXmlInternal
		{
			get { return IsLoadedFromXml; }
		}

		#endregion

		/// <summary>
		/// Вычисление состояния объекта - является ли он вновь созданным
		/// </summary>
		[XmlIgnore]
		[DataMember]
		public bool New
		{
			// The getter goes through the virtual IsNew, so a derived class may report a state
			// that differs from the stored bit; the setter compares against the stored bit only.
			// Assigning the current value does nothing. A real change turns on edit mode when the
			// object becomes new, calls OnNewChanged, then raises New and the three save-state
			// notifications.
			get { return IsNew(); }
			set
			{
				if (this.m_Flags.BitGet(RBaseObjectFlags.New) != value)
				{
					this.m_Flags = this.m_Flags.SetFlag(RBaseObjectFlags.New, value);
					if (value)
					{
						this.IsEditMode = true;
					}
					OnNewChanged();
					NotifyPropertyChanged(() => this.New);
					RaiseNeedToSavePropertyChanged(false);
				}
			}
		}

		protected virtual void OnNewChanged()
		{

		}


		[XmlIgnore]
		[DataMember]
		public bool Deleted
		{
			// Same pattern as New: nothing happens when the stored bit already has the value.
			// Otherwise edit mode is turned on when marking deleted, then OnDeletedChanged runs
			// and the Deleted and save-state notifications are raised.
			get { return IsDeleted(); }
			set
			{
				if (this.m_Flags.BitGet(RBaseObjectFlags.Deleted) != value)
				{
					this.m_Flags = this.m_Flags.SetFlag(RBaseObjectFlags.Deleted, value);
					if (value)
					{
						this.IsEditMode = true;
					}
					OnDeletedChanged();
					NotifyDeletedChanged();
					RaiseNeedToSavePropertyChanged(false);
				}
			}
		}
		internal void NotifyDeletedChanged()
		{
			NotifyPropertyChanged(() => this.Deleted);
		}
		protected virtual void OnDeletedChanged()
		{
		}
		/// <summary>
		/// Было ли модификация объекта ( сравнения полей с БД )
		/// </summary>
		[XmlIgnore]
		public bool Changed
		{
			// Computed on each read through IsChanged, so the result is never cached.
			get { return IsChanged(); }
		}
		/// <summary>
		/// Exposes Changed to DataContract serialization under that name; the empty setter discards
		/// incoming values, so deserialization cannot alter the computed state.
		/// </summary>
		[DataMember(Name="Changed")]
		private bool InnerChanged
		{
			get { return Changed; }
			set { }
		}

		/// <summary>
		/// Commit handler attached by Save and Delete: it first resets the lifecycle flags through
		/// MakeSaved, then lets derived classes react.
		/// </summary>
		private void OnCommit(object sender, EventArgs args)
		{
			this.MakeSaved();

			VirtOnCommit();
		}
		protected virtual void VirtOnCommit()
		{

		}

		/// <summary>
		/// Rollback handler: it clears both save guards so the object can be saved again in a later
		/// transaction, but leaves New, Deleted and the loaded state as they were.
		/// </summary>
		private void OnRollback(object sender, EventArgs args)
		{
			this.IsSaveAlreadyCalled = false;
			this.IsVirtSaveAlreadyCalled = false;
			VirtOnRollback();
		}

		protected virtual void VirtOnRollback()
		{

		}

		/// <summary>
		/// Нужно ли сохранять
		/// </summary>
		[XmlIgnore]
		public virtual bool NeedToSave
		{
			// Virtual so derived classes can change the rule; VirtSave checks it together with
			// SavedPropColl.IsXmlSave.
			get { return IsObjectNeedToSave; }
		}

		/// <summary>
		/// Нужно ли сохранять
		/// </summary>
		[XmlIgnore]
		public virtual bool IsObjectNeedToSave
		{
			// New and not deleted means an insert. New and deleted means nothing was ever stored,
			// so the result is false. An existing object needs saving when it is deleted or
			// changed. E.g. New=true and Deleted=true give false, while New=false and Changed=true
			// give true.
			get { return (New && !Deleted) || (!New && (Deleted || Changed)); }
		}

		/// <summary>
		/// Brings the object to its stored state after a commit. The loaded bit is set unless
		/// dynamic properties exist and the type's collection reports CallLoad. Deleted and New are
		/// cleared through their setters, so notifications fire. The finally block clears the save
		/// guard even if a step throws, so the next transaction saves again.
		/// </summary>
		private void MakeSaved()
		{
			try
			{
				this.IsLoadedFromXml = false;
				if (m_DynamicProperties == null || !SavedPropColl.CallLoad)
				{
					this._IsLoad = true;
				}
				this.Deleted = false;
				// Captured before the reset because New is false afterwards; together with dynamic
				// properties it decides whether SetDinProp runs.
				bool oldNew = this.New;
				this.New = false;
				if (oldNew || this.m_DynamicProperties != null)
				{
					SavedPropColl.SetDinProp(this);
				}
			}
			finally
			{
				this.IsSaveAlreadyCalled = false;
			}
		}

		/// <summary>
		/// Also marked DataMember, so DataContract serialization writes this bit while XML
		/// serialization skips it.
		/// </summary>
		[XmlIgnore]
		[DataMember]
		internal bool ValueChangingByAttributeValue
		{
			get { return m_Flags.BitGet(RBaseObjectFlags.ValueChangingByAttributeValue); }
			set
			{
				m_Flags = m_Flags.SetFlag(RBaseObjectFlags.ValueChangingByAttributeValue, value);
			}
		}

		[XmlIgnore]
		internal bool MetadataObjectInitializedFailed
		{
			get { return m_Flags.BitGet(RBaseObjectFlags.MetadataObjectInitializedFailed); }
			set
			{
				m_Flags = m_Flags.SetFlag(RBaseObjectFlags.MetadataObjectInitializedFailed, value);
			}
		}

		#region GetSavedProperties

		/// <summary>
		/// Looked up again on each access from the runtime type, so a derived class gets the
		/// collection for its own type.
		/// </summary>
		protected RSavedPropertyClassCollection SavedPropColl
		{
			get { return RSavedData.GetInheritanceClasses(this.GetType()); }
		}

		#endregion

		#endregion
		#region Load

		/// <summary>
		/// Полная загрузка объекта
		/// </summary>
		public void FullLoad()
		{
			// The default VirtFullLoad only runs CheckLoad, so a full load follows the same
			// once-only and DisableAutoLoad rules.
			VirtFullLoad();
		}


		public void Load()
		{
			// Takes a provider from the environment's pool for this one load and disposes of it
			// afterwards.
			using (var pConnection = REnvironment.Current.SaveProviderPool.GetProvider())
			{
				this.Load(pConnection);
			}
		}

		public void Load(IRSaveProvider pConnection)
		{
			// The loaded bit is set before VirtLoad, so property getters that call CheckLoad
			// during loading see the object as loaded and do not start a second load. If loading
			// throws, the previous value is restored and the exception is rethrown.
			bool iil = this._IsLoad;
			try
			{
				this._IsLoad = true;
				VirtLoad(pConnection);
			}
			catch (Exception)
			{
				this._IsLoad = iil;
				throw;
			}
		}

		protected virtual void VirtLoad(IRSaveProvider pConnection)
		{
			this.SavedPropColl.Load(this, pConnection);
		}


		/// <summary>
		/// Загрузить данные объекта из записи
		/// </summary>
		/// <param name="rec"></param>
		public void Load(RDynamicPropertyCollection rec)
		{
			this.Load((IDataRecord)rec);
		}

		/// <summary>
		/// Загрузка объекта
		/// </summary>
		/// <param name="rec">рекорд из которого загружать</param>
		public void Load(IDataRecord rec)
		{
			// Unlike the provider overload, this one leaves the loaded bit set if VirtLoad or
			// OnLoaded throws; OnLoaded runs only after VirtLoad returns.
			_IsLoad = true;
			VirtLoad(rec);
			OnLoaded(rec);
		}

		/// <summary>
		/// Виртуальный метод загрузки объекта из записи
		/// </summary>
		/// <param name="rec">рекорд из которого загружать</param>
		protected virtual void VirtLoad(IDataRecord rec)
		{
			// Загрузка свойств объекта
			this.SavedPropColl.Load(this, rec);
		}

		protected virtual void OnLoaded(IDataRecord rec)
		{

		}
		#endregion

		/// <summary>
		/// Set only by Merge, for the span of VirtMerge and reference restoration; it suppresses
		/// property-change notifications during that time.
		/// </summary>
		protected internal bool IsMerging
		{
			get { return this.m_Flags.BitGet(RBaseObjectFlags.Merging); }
			private set
			{
				this.m_Flags = this.m_Flags.SetFlag(RBaseObjectFlags.Merging, value);
			}
		}

		/// <summary>
		/// When set, CheckLoad and OldCheckLoad never load from the database, and CheckLoad does
		/// not mark itself as called, so clearing the flag later lets lazy loading run.
		/// </summary>
		[XmlIgnore]
		public bool DisableAutoLoad
		{
			get { return this.m_Flags.BitGet(RBaseObjectFlags.DisableAutoLoad); }
			set { this.m_Flags = this.m_Flags.SetFlag(RBaseObjectFlags.DisableAutoLoad, value); }
		}
		/// <summary>
		/// Set after CheckLoad has run once, unless auto-load was disabled; only Refresh clears it.
		/// </summary>
		[XmlIgnore]
		private bool CheckLoadCalled
		{
			get { return this.m_Flags.BitGet(RBaseObjectFlags.CheckLoadCalled); }
			set
			{
				this.m_Flags = this.m_Flags.SetFlag(RBaseObjectFlags.CheckLoadCalled, value);
			}
		}

		/// <summary>
		/// Reentrancy guard: true while CheckLoad is inside its load step, so a nested CheckLoad on
		/// the same thread, which gets past the lock, returns without loading.
		/// </summary>
		[XmlIgnore]
		protected bool CallLoading
		{
			get { return this.m_Flags.BitGet(RBaseObjectFlags.CallLoading); }
			private set
			{
				this.m_Flags = this.m_Flags.SetFlag(RBaseObjectFlags.CallLoading, value);
			}
		}

		/// <summary>
		/// Loads under the lock whenever the object is neither new nor loaded, with no once-only
		/// flag, initialization check or reentrancy guard.
		/// </summary>
		protected internal void OldCheckLoad()
		{
			if (this.DisableAutoLoad || this.New)
			{
				return;
			}
			lock (this.SyncObject)
			{
				bool crl = !this._IsLoad && !this.New;
				if (crl)
				{
					this.Load();
				}
			}

		}

		/// <summary>
		/// Lazy-load entry point used by VirtFullLoad, VirtGetXml and Merge. The flag is tested
		/// first without the lock as a cheap fast path, then again under the lock together with the
		/// XML and reentrancy guards. Nothing happens before EndInitialize. New or
		/// auto-load-disabled objects return without loading, yet the finally block still marks the
		/// call as done (except when auto-load is disabled), so it does not run again until
		/// Refresh.
		/// </summary>
		protected internal void CheckLoad()
		{
			if ((this.m_Flags & RBaseObjectFlags.CheckLoadCalled) == 0)
			{
				if (IsInitialized)
				{
					lock (this.SyncObject)
					{
						if (!this.IsLoadedFromXml && !CheckLoadCalled && !CallLoading)
						{
							CallLoading = true;
							try
							{
								if (this.DisableAutoLoad || this.New)
								{
									return;
								}
								bool crl = !this._IsLoad && !this.New;
								if (crl)
								{
									this.Load();
								}
							}
							finally
							{
								// The object is marked as called even when Load threw, so
								// CheckLoad does not retry a failed load until Refresh.
								if (!this.DisableAutoLoad)
								{
									this.CheckLoadCalled = true;
								}

								CallLoading = false;
							}
						}
					}
				}
			}
		}
		public void CreateNewAsCopy()
		{
			VirtCreateNewAsCopy();
		}

		/// <summary>
		/// Loads everything first so all stored values are in memory, then marks the object new so
		/// the next Save goes through VirtSave with New set; setting New also turns on edit mode.
		/// </summary>
		protected virtual void VirtCreateNewAsCopy()
		{
			this.VirtFullLoad();
			this.New = true;
		}

		protected virtual void VirtFullLoad()
		{
			CheckLoad();
		}


		/// <summary>
		/// Стандартный геттер свойства. Получает и делает load всех полей объета Типа классов объектов
		/// </summary>
		/// <param name="prop">Попытка получить свойство</param>
		/// <param name="propname">Имя свойства - для проверочки</param>
		/// <returns></returns>
		protected virtual object StdGet(object prop, string propname)
		{
			// Creates a reference-type property value on demand when the passed value is null. The
			// property named propname is found by reflection among public and non-public members,
			// an instance of its type is made through RSavedPropertyAttribute.NewObject, and the
			// type's instance method Load(object, PropertyInfo), if there is one, is called with
			// this object and the property. The new value is only returned; a non-null value comes
			// back unchanged.
			object rezult = prop;
			if (rezult == null)
			{
				PropertyInfo pi = this.GetType().GetProperty(propname, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.FlattenHierarchy);
				if (pi == null)
				{
					// An unknown name throws ArgumentException carrying the name.
					throw new ArgumentException("Неизвестное свойство:" + propname);
				}
				Type pt = pi.PropertyType;
				rezult = RSavedPropertyAttribute.NewObject(pt);
				MethodInfo mi = pt.GetMethod("Load", new Type[] { typeof(object), typeof(PropertyInfo) });
				if (mi != null)
				{
					mi.Invoke(rezult, new object[] { this, pi });
				}
			}
			return rezult;
		}

		/// <summary>
		/// Стандартный геттер свойства, заполняющий поле, переданное по ссылке
		/// </summary>
		protected void StdGet<T>(ref T prop, string propname)
		{
			// Writes the result back into the caller's field, so the value is created once and
			// reused on later reads.
			prop = (T)StdGet((object)prop, propname);
		}

		/// <summary>
		/// Стандартный геттер свойства, вызываемый из самого свойства: имя свойства берется из места вызова
		/// </summary>
		protected T StdGet<T>(object prop, [System.Runtime.CompilerServices.CallerMemberName] string propname = null)
		{
			// CallerMemberName fills propname with the calling property's name when the argument
			// is omitted.
			return (T)StdGet(prop, propname);
		}



		internal decimal GetTypeID(PropertyInfo prop, String path)
		{
			return new decimal(0);
		}

		#region Save & Delete

		/// <summary>
		/// Deletes a stored object inside the provider's active transaction; a new object has
		/// nothing in the database, so the call does nothing. The once-per-transaction guard and
		/// the commit and rollback subscription work as in Save. The order is: validation before
		/// deleting (only when both the object and the provider ask for it), the audit hook,
		/// VirtDelete, then validation after deleting. Errors throw at once, while warnings are
		/// added to the provider's collection.
		/// </summary>
		public void Delete(IRSaveProvider pConnection)
		{
			// Предусловия
			if (pConnection == null)
			{
				throw new ArgumentNullException();
			}
			if (!pConnection.IsTransactionActive)
			{
				throw new InvalidOperationException("Удаление объекта в базе данных вне транзакции");
			}
			if (!this.New)
			{
				// The rest of the method works through the IRSaveProviderInternal view of the
				// provider for the call depth, the commit events and the shared error collection.
				IRSaveProviderInternal provider = pConnection as IRSaveProviderInternal;
				if (!this.IsSaveAlreadyCalled)
				{
					this.IsSaveAlreadyCalled = true;
					provider.OnCommit += this.OnCommit;
					provider.OnRollback += this.OnRollback;
					// CallStackLevel counts nested Save and Delete calls on this provider; only
					// the outermost call (level 0) turns collected entries into an exception, and
					// the finally block always restores the depth.
					int thisLevel = provider.CallStackLevel;
					provider.CallStackLevel++;
					var toThrowFirst = true;
					try
					{
						try
						{
							IErrorCollection ec = null;
							bool validate = this.NeedUserValidate && provider.IsValidate;
							if (validate)
							{
								ec = VirtValidateBeforeDeleting(provider);
							}
							if (ec != null && ec.Count > 0)
							{
								if (!ec.ContainsOnlyWarnings)
								{
									throw new RGeneralException(ec);
								}
								else
								{
									provider.ErrorCollection.AddRange(ec);
								}
							}
							VirtDeleteForAudit(provider);
							VirtDelete(provider);

							ec = null;
							if (validate)
							{
								ec = VirtValidateAfterDeleting(provider);
							}
							if (ec != null && ec.Count > 0)
							{
								if (!ec.ContainsOnlyWarnings)
								{
									throw new RGeneralException(ec);
								}
								else
								{
									provider.ErrorCollection.AddRange(ec);
								}
							}
							// At the outermost level, anything collected by this call or nested
							// calls is thrown, unless the provider ignores warnings and the
							// after-deleting validation ran and returned a collection reporting
							// only warnings.
							if (thisLevel == 0 && provider.ErrorCollection.Count > 0)
							{
								bool toThrow = true;
								if (provider.IsIgnoreWarnings)
								{
									if (ec != null)
									{
										if (ec.ContainsOnlyWarnings)
										{
											toThrow = false;
										}
									}
								}
								if (toThrow)
								{
									// Cleared so the catch below does not add the provider's own
									// entries to that collection a second time.
									toThrowFirst = false;
									throw new RGeneralException(provider.ErrorCollection);
								}
							}
						}
						catch (RGeneralException ex)
						{
							// An exception from this level or a nested call has its entries merged
							// into the provider's collection once. The outermost call rethrows
							// everything collected, keeping the original as the inner exception; a
							// nested call rethrows only real errors and swallows warning-only
							// exceptions, leaving their warnings for the outermost call.
							if (toThrowFirst)
							{
								provider.ErrorCollection.AddRange(ex.ErrorCollection);
							}
							if (thisLevel == 0)
							{
								throw new RGeneralException(provider.ErrorCollection, ex);
							}
							else
							{
								if (!ex.ErrorCollection.ContainsOnlyWarnings)
								{
									throw new RGeneralException(pConnection.ErrorCollection, ex);
								}
							}
						}
					}
					finally
					{
						provider.CallStackLevel--;
					}
				}
			}
		}

		/// <summary>
		/// Удаление объекта из БД
		/// </summary>
		protected virtual void VirtDelete(IRSaveProvider pConnection)
		{
			// Удаление свойств объекта
			this.SavedPropColl.Delete(this, pConnection);

		}

		/// <summary>
		/// Сохранение объекта в БД
		/// </summary>
		public void Save(IRSaveProvider pConnection)
		{
			// Предусловия
			if (pConnection == null)
			{
				// Save needs a provider and an active transaction; both checks throw before any
				// flag or subscription changes.
				throw new ArgumentNullException();
			}
			if (!pConnection.IsTransactionActive)
			{
				throw new InvalidOperationException("Сохранение объекта в базе данных вне транзакции");
			}
			bool ntsv = this.NeedToSave;
			IRSaveProviderInternal provider = pConnection as IRSaveProviderInternal;

			// A deleted object is sent to Delete before the save guard, so Delete's own guard and
			// validation apply instead.
			if (Deleted)
			{
				Delete(provider);
				return;
			}
			// Repeated Save calls within one transaction do the work and subscribe to commit and
			// rollback only once.
			if (!this.IsSaveAlreadyCalled)
			{
				IsSaveAlreadyCalled = true;
				provider.OnCommit += this.OnCommit;
				provider.OnRollback += this.OnRollback;
				int thisLevel = provider.CallStackLevel;
				provider.CallStackLevel++;
				bool toThrowFirst = true;
				try
				{
					IErrorCollection ec = null;

					bool validateAfterSave = true;
					bool validate = this.NeedUserValidate && provider.IsValidate;
					// When the provider limits validation to a set of attribute IDs and this
					// object is an attribute value whose attribute is not in the set, validation
					// is skipped, and VirtSave runs only if the value is a structure value;
					// VirtSaveForAudit still runs. E.g. with ValidateableAttributes = {5} and a
					// plain attribute value for ID 7, the value is neither validated nor passed to
					// VirtSave.
					if (provider.ValidateableAttributes != null && provider.ValidateableAttributes.Count > 0)
					{
						var av = this as QUARATOR.Business.Core.AdditionalInfo.IAttributeValue;
						if (av != null)
						{
							QUARATOR.Business.TypeManager.IAttribute attr = av.Attribute;
							if (attr != null && !provider.ValidateableAttributes.Contains((long)attr.ID))
							{
								validate = false;
								validateAfterSave = av is QUARATOR.Business.Core.AdditionalInfo.IAttributeStructureValue;
							}
						}
					}
					if (validate)
					{
						ec = VirtValidateBeforeSaving(provider);
					}
					if (ec != null && ec.Count > 0)
					{
						if (!ec.ContainsOnlyWarnings)
						{
							throw new RGeneralException(ec);
						}
						else
						{
							provider.ErrorCollection.AddRange(ec);
						}
					}

					// Set before VirtSave, and it stays set even when VirtSave is skipped; only
					// OnRollback clears it.
					IsVirtSaveAlreadyCalled = true;


					if (validateAfterSave)
					{
						VirtSave(provider);
					}
					VirtSaveForAudit(provider);

					ec = null;
					if (validate)
					{
						ec = VirtValidateAfterSaving(provider);
					}
					if (ec != null && ec.Count > 0)
					{
						if (!ec.ContainsOnlyWarnings)
						{
							throw new RGeneralException(ec);
						}
						else
						{
							provider.ErrorCollection.AddRange(ec);
						}
					}

					// At the outermost level, collected entries throw unless the provider ignores
					// warnings and the after-saving validation either did not run or returned only
					// warnings; unlike in Delete, a null ec here also suppresses the throw.
					if (thisLevel == 0 && provider.ErrorCollection.Count > 0)
					{

						bool toThrow = true;
						if (provider.IsIgnoreWarnings)
						{
							if (ec == null || ec.ContainsOnlyWarnings)
							{
								toThrow = false;
							}
						}
						if (toThrow)
						{
							toThrowFirst = false;
							throw new RGeneralException(provider.ErrorCollection);
						}
					}
				}
				catch (RGeneralException ex)
				{
					// Same merging and rethrow rules as in Delete: entries are merged once, the
					// outermost call rethrows everything, and nested calls swallow warning-only
					// exceptions.
					if (toThrowFirst)
					{
						provider.ErrorCollection.AddRange(ex.ErrorCollection);
					}
					if (thisLevel == 0)
					{
						throw new RGeneralException(provider.ErrorCollection, ex);
					}
					else
					{
						if (!ex.ErrorCollection.ContainsOnlyWarnings)
						{
							throw new RGeneralException(provider.ErrorCollection, ex);
						}
					}
				}
				finally
				{
					// Restores the depth on every path, including rethrows, so the next top-level
					// call starts at its own level.
					provider.CallStackLevel--;
				}
			}
		}

		protected virtual void VirtSaveForAudit(IRSaveProvider pConnection)
		{
		}

		protected virtual void VirtDeleteForAudit(IRSaveProvider pConnection)
		{

		}

		/// <summary>
		/// Cохранение объекта в БД
		/// </summary>
		protected virtual void VirtSave(IRSaveProvider provider)
		{
			// Сохраняем только вновь созданные или измененные объекты 

			// Сохраняем свойства объекта
			if (this.New || this.Changed || (this.NeedToSave && SavedPropColl.IsXmlSave))
			{
				// Writes through the type's saved-property collection only when the object is new,
				// changed, or needs saving and its type is saved as XML. Warning-only exceptions
				// from the write are kept in the provider's collection instead of stopping the
				// save; anything with a real error is rethrown.
				try
				{
					SavedPropColl.Save(this, provider);
				}
				catch (RGeneralException ex)
				{
					if (ex.ErrorCollection.ContainsOnlyWarnings)
					{
						provider.ErrorCollection.AddRange(ex.ErrorCollection);
					}
					else
					{
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Проверяет как результат Validate. Если объект не на удаление проверка по базовой логике
		/// .Если объект на Удаление то результатом выдается пустой тип IErrorCollection
		/// </summary>
		/// <param name="provider">Объект провайдер</param>
		/// <returns>Список посылаемых в вызывающее место ошибок </returns>
		public sealed override IErrorCollection Validate(IRSaveProvider provider)
		{
			// A deleted object is not validated and the result is null, not an empty collection,
			// so callers must allow for null.
			IErrorCollection ec = null;
			if (!this.Deleted)
			{
				ec = base.Validate(provider);
			}
			return ec;
		}

		/// <summary>
		/// The default validation hooks return an empty collection, which Save and Delete treat as
		/// having no errors or warnings.
		/// </summary>
		protected virtual IErrorCollection VirtValidateAfterSaving(IRSaveProvider pConnection)
		{
			return new RErrorCollection();
		}


		protected virtual IErrorCollection VirtValidateBeforeDeleting(IRSaveProvider pConnection)
		{
			return new RErrorCollection();
		}

		protected virtual IErrorCollection VirtValidateAfterDeleting(IRSaveProvider pConnection)
		{
			return new RErrorCollection();
		}

		protected bool CheckToAudit(IRSaveProvider provider)
		{
			return VirtCheckToAudit(provider);
		}

		/// <summary>
		/// Returns false unless a derived class overrides it.
		/// </summary>
		protected virtual bool VirtCheckToAudit(IRSaveProvider provider)
		{
			return false;
		}
		#endregion


		#region Refresh
		/// <summary>
		/// Перезагрузка объекта (которая повлечет за собой загрузку при обращении
		/// к его атрибутам/свойствам)
		/// </summary>
		public void Refresh()
		{
			// Under the lock, drops the loaded state, the once-only CheckLoad mark and any dynamic
			// properties, so the next CheckLoad reloads from the database. IsLoadedFromXml is not
			// reset, so CheckLoad still does not reload an object that came from XML.
			lock (this.SyncObject)
			{
				_IsLoad = false;
				this.CheckLoadCalled = false;
				this.m_DynamicProperties = null;
				OnRefresh();
			}
		}

		protected virtual void OnRefresh()
		{}
		#endregion


		/// <summary>
		/// IsLoad and IsLoaded both report the same bit as _IsLoad.
		/// </summary>
		[XmlIgnore]
		public bool IsLoad
		{
			get { return _IsLoad; }
		}

		[XmlIgnore]
		public bool IsLoaded
		{
			get { return IsLoad; }
		}
		#endregion

		#region OtherMethods

		/// <summary>
		/// Runs only inside the provider's transaction and throws before sending anything
		/// otherwise. It executes RAddUDPMessageService with the event data. The type ID is
		/// converted to RObjectStandardTypes, and for struct classes and type-property attribute
		/// realizations a SystemChange event is also added through RAddRServEventService.
		/// </summary>
		protected void SetEvent(IRSaveProvider provider, REventType eventType, decimal objectID, decimal objectTypeID, decimal parentObjectID)
		{
			if (!provider.IsTransactionActive)
			{
				throw new RGeneralException("Рассылка событий должна осуществляться только внутри транзакции");
			}
			RObjectStandardTypes ost = (RObjectStandardTypes)Convert.ToInt32(objectTypeID);

			new RAddUDPMessageService { EventType = eventType, ObjectID = objectID, ObjectTypeID = objectTypeID, ParentObjectID = parentObjectID }.Execute(provider);
			if (ost == RObjectStandardTypes.StructClass || ost == RObjectStandardTypes.AttributeRealization_TypeProperty)
			{
				new RAddRServEventService { EventType = (int)REventType.SystemChange }.Execute(provider);
			}
		}

		/// <summary>
		/// Delegates to the type's saved-property collection; the Changed property reads this
		/// value.
		/// </summary>
		protected virtual bool IsChanged()
		{
			return SavedPropColl.IsChanged(this);
		}

		protected virtual bool IsDeleted()
		{
			return this.m_Flags.BitGet(RBaseObjectFlags.Deleted);

		}
		private bool IsNewInternal
		{
			get { return this.m_Flags.BitGet(RBaseObjectFlags.New); }
		}
		/// <summary>
		/// Virtual so derived types can compute newness; the New getter reads this, not the stored
		/// bit.
		/// </summary>
		protected virtual bool IsNew()
		{
			return IsNewInternal;
		}


		public virtual bool IsChanged(string fullpropname)
		{
			return SavedPropColl.IsChanged(this, fullpropname);
		}

		internal object GetLoadValue(string fullpropname)
		{
			return SavedPropColl.GetLoadValue(this, fullpropname);
		}

		public void SetLoadValues()
		{
			SavedPropColl.SetLoadValues(this);
		}

		#region DynDynProp

		/// <summary>
		/// Created on first access with double-checked locking: the unlocked read skips the lock
		/// when the collection exists, and the second read under the lock keeps two threads from
		/// each creating one.
		/// </summary>
		internal RDynamicPropertyCollection DynamicProperties
		{
			get
			{
				RDynamicPropertyCollection rez = this.m_DynamicProperties;
				if (rez == null)
				{
					lock (this.SyncObject)
					{
						rez = this.m_DynamicProperties;
						if (rez == null)
						{
							rez = new RDynamicPropertyCollection();
							this.m_DynamicProperties = rez;
						}
					}

				}
				return rez;
			}
		}

		#endregion


		/// <summary>
		/// Загрузка данных об объекте, полученных в формате XML
		/// </summary>
		public void LoadFromXML(XmlNode node)
		{
			// Marks the object loaded and XML-sourced before reading, so CheckLoad will not
			// overwrite the XML values from the database. New is true while the properties are
			// read and false afterwards, even if reading throws. Each of these assignments raises
			// the New and save-state notifications, and setting New turns on edit mode, which
			// stays on.
			_IsLoad = true;
			try
			{
				IsLoadedFromXml = true;
				this.New = true;
				VirtLoadFromXML(node);
			}
			finally
			{
				this.New = false;
			}
		}

		/// <summary>
		/// Загрузка данных из XML-документа
		/// </summary>
		/// <param name="node">Узел XML</param>
		protected virtual void VirtLoadFromXML(XmlNode node)
		{
			LoadPropertiesFromXml(node, true);
		}


		/// <summary>
		/// Сохранение объекта в формате XML
		/// </summary>
		/// <returns>Узел XML</returns>
		public XmlNode AppendToXML(XmlNode parent = null)
		{
            // Returns null for a deleted object and appends nothing. Without a parent, a new
            // document with an empty root element is built and the object is appended under that
            // root; a document passed as parent is replaced by its first child. The returned node
            // is the object's element, which reaches its document through OwnerDocument.
            XmlNode ownerNode = null;
            XmlDocument doc = null;

            if (!this.Deleted)
			{
				if (parent == null)
				{
					doc = new XmlDocument();
					doc.LoadXml("<root></root>");
					parent = doc.FirstChild;
				}
				if (parent is XmlDocument)
				{
					parent = parent.FirstChild;
				}
				ownerNode = VirtAppendToXML(parent);
			}
			return ownerNode;

		}

		/// <summary>
		/// Создание XML-документа
		/// </summary>
		/// <returns>XML-документ</returns>
		public XmlDocument GetXml()
		{
			return VirtGetXml();
		}

		protected virtual XmlDocument VirtGetXml()
		{
			// Loads first so the exported values are complete. The document itself is passed as
			// parent, so the object's element becomes the document element.
			CheckLoad();
			XmlDocument retDoc = new XmlDocument();
			this.VirtAppendToXML(retDoc);
			return retDoc;
		}

		/// <summary>
		/// Виртуальный метод сохранения объекта в формате XML
		/// </summary>
		/// <returns>Узел XML</returns>
		protected virtual XmlNode VirtAppendToXML(XmlNode parent)
		{
			// OwnerDocument is null when parent is itself a document, hence the fallback to the
			// parent cast as a document. The element is named after the runtime type, e.g. a
			// derived class Foo produces <Foo>, and it receives the scalar saved properties and
			// the loaded collections.
			XmlDocument ownerDoc = parent.OwnerDocument ?? parent as XmlDocument;
			string nodeName = this.GetType().Name;
			XmlElement el = ownerDoc.CreateElement(nodeName);
			parent.AppendChild(el);

			AppendToXMLVGKProperties(el, null, true);
			return el;
		}
#endregion

#region Merge
		/// <summary>
		/// Copies state from a source of the same runtime type; a null source skips the type check
		/// and goes to VirtMerge as is. The object is loaded first, so lazy loading cannot later
		/// overwrite merged values. Notifications are off while IsMerging is set; afterwards
		/// references are restored and the object is marked merged and loaded. IsMerging is cleared
		/// even if merging throws, but then IsMerged and the loaded bit stay unchanged.
		/// </summary>
		public void Merge(IBaseObject source, MergeMode mode)
		{
			if (source!=null && this.GetType() != source.GetType())
			{
				throw new InvalidOperationException("Типы объединяемых объектов должны совпадать");
			}

			this.CheckLoad();
			try
			{
				this.IsMerging = true;

				this.VirtMerge(source, mode);

				this.RestoreReferencesAfterXMLLoading();

				this.IsMerged = true;
				this._IsLoad = true;
			}
			finally
			{
				this.IsMerging = false;
			}

		}

		protected internal void RestoreReferencesAfterXMLLoading()
		{
			this.VirtRestoreReferencesAfterXMLLoading();
		}

		protected virtual void VirtRestoreReferencesAfterXMLLoading()
		{ }

        protected internal bool IsMerged
        {
                get { return this.m_Flags.BitGet(RBaseObjectFlags.Merged); }
                private set { this.m_Flags = this.m_Flags.SetFlag(RBaseObjectFlags.Merged, value); }
        }

		/// <summary>
		/// ID, Guid and New go to CompareObjectExt.SimpleMerge as the property list, together with
		/// the mode.
		/// </summary>
		protected virtual void VirtMerge(IBaseObject source, MergeMode mode)
		{
			List<string> propertyListForMerge =
				new List<string>{ 
					"ID",
					"Guid",
					"New"
				};
			CompareObjectExt.SimpleMerge(this, source, propertyListForMerge, mode);
		}
#endregion

#region Сохранение объектов в виде XML

		/// <summary>
		/// Добавление свойств объекта, описанных с атрибутами свойств, в XML-документ
		/// </summary>
		/// <param name="parent">Родительский элемент</param>
		protected void AppendToXMLCLRProperties(XmlNode parent)
		{
			// Создание свойств на основе свойств, описанных как XML-атрибуты
			XmlDocument doc = parent.OwnerDocument;
			// Writes one child element for each public instance property whose type is a value
			// type or string and that has no XmlIgnore, in the order reflection returns them;
			// collections and other reference types are skipped.
			Type currentType = this.GetType();
			PropertyInfo[] pis = currentType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
			foreach (PropertyInfo pi in pis)
			{
                if (pi.PropertyType.IsValueType || pi.PropertyType == typeof(String))
				{
					object[] atts1 = pi.GetCustomAttributes(typeof(XmlIgnoreAttribute), true);
					if (atts1.Length == 0)
					{
						SetPropertyValueToXml(parent, doc, pi);

					}
				}
			}
		}

		protected void SetPropertyValueToXml(XmlNode parent, String propertyName)
		{
			// Looks only at public instance properties.
			PropertyInfo pi = this.GetType().GetProperty(propertyName);
			SetPropertyValueToXml(parent, parent.OwnerDocument, pi);
		}

		/// <summary>
		/// Writes &lt;PropertyName&gt;value&lt;/PropertyName&gt;, and a null value becomes an empty
		/// element. Convert.ToString does the conversion, so the current culture decides the
		/// decimal separator. Any failure is replaced by an exception naming the type and property,
		/// without the original as its inner exception.
		/// </summary>
		private void SetPropertyValueToXml(XmlNode parent, XmlDocument doc, PropertyInfo pi)
		{
			String val;
			try
			{
				object objval = pi.GetValue(this, null);
				if (objval != null)
				{
					val = Convert.ToString(objval);
				}
				else
				{
					val = String.Empty;
				}
				if (pi.PropertyType.IsNumericType())
				{
					// Trailing fractional zeros are cut only when the text has a separator and no
					// exponent. E.g. "12.500" becomes "12.5"; "100,00" becomes "100" once the
					// zeros and then the separator are trimmed; "100" stays as is because it has
					// no separator; "1.0E-05" is left alone so the exponent keeps its digits.
					if ((val.Contains(',') || val.Contains('.')) && !val.Contains('E') && !val.Contains('e'))
					{
						val = val.TrimEnd('0').TrimEnd(',').TrimEnd('.');
					}
				}
				XmlElement tmpElement = doc.CreateElement(pi.Name);
				XmlText tmpText = doc.CreateTextNode(val);
				tmpElement.AppendChild(tmpText);
				parent.AppendChild(tmpElement);
			}
			catch (System.Exception)
			{
				throw new System.Exception(this.GetType().Name + " Oшибка установки свойства " + pi.Name);
			}
		}

		/// <summary>
		/// Добавление свойств объекта, описанных в специальном списке CLASSPROPERTY, в XML-документ
		/// </summary>
		/// <param name="parent">Родительский элемент</param>
		protected void AppendToXMLVGKProperties(XmlNode parent, IList<string> addList = null, bool addCollection = false)
		{
			// Walks public and non-public instance properties that are not marked XmlIgnore. A
			// value-type or string property is written when addList names it, when it carries
			// RSavedPropertyAttribute, or when a class-level RSavedClassPropertyAttribute names
			// it. Other properties go to AppendCollectionProperties only if addCollection is true.
			// Attributes are read with inheritance, so markings on base types count.
			XmlDocument doc = parent.OwnerDocument;
			Type currentType = this.GetType();
			object[] atts = currentType.GetCustomAttributes(typeof(RSavedClassPropertyAttribute), true);
			// Создание свойств на основе свойств, описанных в специальном списке
			foreach (PropertyInfo pi in currentType.GetProperties(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public))
			{
				object[] atts1 = pi.GetCustomAttributes(typeof(XmlIgnoreAttribute), true);
				if (atts1.Length == 0)
				{
					if (pi.PropertyType.IsValueType || pi.PropertyType == typeof(String))
					{
						if (addList != null && addList.Contains(pi.Name))
						{
							SetPropertyValueToXml(parent, doc, pi);
						}
						else
						{
							object[] atts2 = pi.GetCustomAttributes(typeof(RSavedPropertyAttribute), true);
							if (atts2.Length > 0)
							{
								SetPropertyValueToXml(parent, doc, pi);
							}
							else
							{
								foreach (RSavedClassPropertyAttribute clpa in atts)
								{
									if (pi.Name == clpa.PropName)
									{
										SetPropertyValueToXml(parent, doc, pi);
										break;
									}
								}
							}
						}
					}
					else if (addCollection)
					{
						this.AppendCollectionProperties(parent, addList, pi);
					}
				}
			}
		}
		/// <summary>
		/// Considers reference-type properties, string included, that are not marked XmlIgnore;
		/// AppendCollectionProperties then decides which of them are written.
		/// </summary>
		protected void AppendToXmlCollectionProperties(XmlNode parent, IList<string> addList = null)
		{
			Type currentType = this.GetType();
			foreach (PropertyInfo pi in currentType.GetProperties(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public))
			{
				if (!pi.PropertyType.IsValueType || pi.PropertyType == typeof(String))
				{
					object[] atts1 = pi.GetCustomAttributes(typeof(XmlIgnoreAttribute), true);
					if (atts1.Length <= 0)
					{
						this.AppendCollectionProperties(parent, addList, pi);

					}
				}
			}
		}

		/// <summary>
		/// A property is written through XMLHelper.AppendCollection when addList names it or it
		/// carries LoadedCollectionAttribute; its current value is read by reflection and passed on
		/// as is.
		/// </summary>
		private void AppendCollectionProperties(XmlNode parent, IList<string> addList, PropertyInfo pi)
		{
			bool af = false;
			if (addList != null)
			{
				if (addList.Contains(pi.Name))
				{
					af = true;
				}
			}
			if (!af)
			{
				object[] atts2 = pi.GetCustomAttributes(typeof(LoadedCollectionAttribute), true);
				if (atts2.Length > 0)
				{
					af = true;
				}
			}
			if (af)
			{
				object ob = pi.GetValue(this, null);
				XMLHelper.AppendCollection(parent, pi.Name, ob);
			}
		}

		/// <summary>
		/// Загрузка свойств объекта, описанных как XML-атрибуты свойств
		/// </summary>
		/// <param name="node">Узел XML</param>
		protected void LoadPropertiesFromXml(XmlNode node, bool loadCollection = false)
		{
			// Reverse of the export: each writable value-type or string property not marked
			// XmlIgnore takes its value from the child element of the same name. A missing or
			// empty element leaves the current value in place, and a value that fails conversion
			// or assignment is skipped silently. Other properties, read-only scalars among them,
			// are handled as collections only when loadCollection is true.
			Type currentType = this.GetType();
			foreach (PropertyInfo pi in currentType.GetProperties(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public))
			{
				Type piType = pi.PropertyType;
				if (pi.CanWrite)
				{
					if (pi.PropertyType.IsValueType || pi.PropertyType == typeof(String))
					{
						object[] atts1 = pi.GetCustomAttributes(typeof(XmlIgnoreAttribute), true);

						if (atts1.Length == 0)
						{
							XmlNode tmpNode = node.SelectSingleNode(pi.Name);
							if (tmpNode == null || string.IsNullOrEmpty(tmpNode.InnerText))
							{
								continue;
							}
							try
							{
								Object val = ObjectHelper.ConvertType(piType, tmpNode.InnerText);
								pi.SetValue(this, val, null);
							}
							catch (System.Exception)
							{
								// didn't return value
							}
						}
						continue;
					}
				}
				if (loadCollection)
				{
					object[] atts2 = pi.GetCustomAttributes(typeof(XmlIgnoreAttribute), true);
					if (atts2.Length == 0)
					{

						object[] atts1 = pi.GetCustomAttributes(typeof(LoadedCollectionAttribute), true);
						if (atts1.Length > 0)
						{
							// Only the first LoadedCollectionAttribute is used. When
							// DisableLoadFromXml is off, the property's current value as IList
							// goes to XMLHelper.LoadCollection together with the type, method and
							// arguments that GetConstuctorParam derives from the attribute.
							LoadedCollectionAttribute lca = atts1[0] as LoadedCollectionAttribute;
							if (!lca.DisableLoadFromXml)
							{
								MethodInfo lmi;
								Type type;
								object[] objs;
								IList lcoll = pi.GetValue(this, null) as IList;
								CompareObjectExt.GetConstuctorParam(lca, this, lcoll, out type, out objs, out lmi);
								XMLHelper.LoadCollection(node, this, type, lmi, lcoll, pi.Name, objs);
							}
						}
					}
				}
			}
		}
		#endregion


		/// <summary>
		/// Returns an empty list unless a derived class overrides it.
		/// </summary>
		public virtual IList<IBDObjectReference> GetReferencesOnUsedObjects()
		{
			return new List<IBDObjectReference>();
		}

#region compare

		/// <summary>
		/// Stored in the field store only while true: false removes the entry, so objects that are
		/// never compared in full keep no entry, and a missing entry reads as false.
		/// </summary>
		private bool _forVisualizationComparation
		{
			get
			{
				bool rez = false;
				object val = this.GetField(KEY_FORVISUALIZATIONCOMPARATION);
				if (val != null)
				{
					rez = (bool)val;
				}
				return rez;
			}
			set
			{
				if (!value)
				{
					this.SetField(KEY_FORVISUALIZATIONCOMPARATION, null);
				}
				else
				{
					this.SetField(KEY_FORVISUALIZATIONCOMPARATION, value);
				}
			}
		}
		
		public ICompareResult Compare(IComparableObject obj)
		{
			return this.Compare(obj, false);
		}
		/// <summary>
		/// The full flag is set only for the span of VirtCompare and reset in finally, so it
		/// affects just this call; CompareObjectExt.Compare receives it as its last argument.
		/// </summary>
		public ICompareResult Compare(IComparableObject obj, bool full)
		{
			if (full)
			{
				this._forVisualizationComparation = full;
			}
			try
			{
				return VirtCompare(obj);
			}
			finally
			{
				if (full)
				{
					this._forVisualizationComparation = false;
				}
			}

		}

		protected virtual ICompareResult VirtCompare(IComparableObject otherObj)
		{
			// By default ID is the only name passed as ignoreNames.
			return VirtCompare(otherObj, new List<String> { "ID" });
		}

		protected virtual ICompareResult VirtCompare(IComparableObject otherObj, IList<string> ignoreNames)
		{
			return CompareObjectExt.Compare(this, otherObj, ignoreNames, this._forVisualizationComparation);
		}
		#endregion

#region Equals
		/// <summary>
		/// Переопределение метода равенства 
		/// </summary>
		/// <param name="obj">Объект, с которой производится проверка равенства</param>
		/// <returns>Результат - равно или нет</returns>
		public virtual bool SimpleEquals(Object obj)
		{
			// Throws NotImplementedException, with the type name, for any class that does not
			// override it.
			throw new NotImplementedException(String.Format("Для класса {0} .Метод SimpleEquals надо реализовать !!!", this.GetType().Name));
		}
#endregion
#region CheckPropertyForUnique

		/// <summary>
		/// Validates a string property of this object for uniqueness within a collection, then for
		/// being filled, then for length. Each failed check records an error under fieldName and
		/// stops, and each passed check removes that field's error. It runs only in edit mode. The
		/// property must exist or an exception is thrown, and its value must be a string because it
		/// is cast to String.
		/// </summary>
		protected void TestProperty(string fieldName, IEnumerable<RBaseObject> collection, bool checkOther, int len, bool upper)
		{
			if (!IsEditMode) return;
			bool isUnique = true;

			MethodInfo miGet;
			String val = String.Empty;
			PropertyInfo pi = this.GetType().GetProperty(fieldName);
			if (pi != null)
			{
				miGet = pi.GetGetMethod();
				val = (String)miGet.Invoke(this, null);
			}
			else
			{

				throw new Exception("Нет свойства с именем " + fieldName);
			}
			if (collection != null)
			{
				foreach (RBaseObject checkObj in collection)
				{
					// Deleted objects and this object itself are skipped. With checkOther, each
					// other object is also tested against the collection with checkOther false, so
					// the recursion stops after one level.
					if (!checkObj.Deleted && !checkObj.Equals(this))
					{
						if (checkOther)
						{
							checkObj.TestProperty(fieldName, collection, false, len, upper);
						}
						object chVal = miGet.Invoke(checkObj, null);
						// Empty values never count as duplicates; with upper the comparison goes
						// through ToUpper, e.g. "Abc" and "ABC" clash only when upper is true.
						if (!String.IsNullOrEmpty(val) && !String.IsNullOrEmpty(chVal as String))
						{
							if (upper)
							{
								if (val.ToUpper() == chVal.ToString().ToUpper())
								{
									isUnique = false;
								}
							}
							else
							{
								if (val == chVal.ToString())
								{
									isUnique = false;
								}
							}
						}
					}
				}
			}
			if (!isUnique)
			{
				AddError(fieldName, new RError("Неуникальное свойство \"" + fieldName + "\""));
				return;
			}
			else
			{
				RemoveError(fieldName);
			}
			if (String.IsNullOrEmpty(val))
			{
				AddError(fieldName, new RError("Свойство \"" + fieldName + "\" не  может быть не заполненым"));
				return;
			}
			RemoveError(fieldName);
			// A len of zero or below means no limit; e.g. len 10 rejects an 11-character value.
			if (val.Length > len && len > 0)
			{
				AddError(fieldName, new RError("Длина свойства \"" + fieldName + "\" не может быть более \"" + len.ToString() + "\" символов"));
				return;
			}
			RemoveError(fieldName);
		}

#endregion

	}
}

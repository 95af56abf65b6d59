/*
 * Represents one node of a hierarchical address reference book whose load, save and delete are
 * described by the class attributes naming stored procedures. Scalar values are read after
 * CheckLoad. Country, creator and parent objects are resolved lazily from stored IDs and cached
 * until the ID changes, and the level is looked up from its ID on each read. Children and synonyms
 * are collections created on first access; NeedToSave and VirtSave consider only collections
 * already created, and VirtSave writes this node, then its children, then its synonyms. A
 * persisted flags number is mirrored into an enum for two boolean properties.
 */
namespace QUARATOR.Business.Address.ReferenceBooks
{
    #region Using

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Collection;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.BusinessFactory;
    using System.ComponentModel;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Address.ReferenceBooks.Services;

    #endregion

    /// <summary>
    /// Элемент справочника адресов
    /// </summary>
    [RLoadProcedure("ADRESS.ReferenceBook_GetCRS", AutoAddErrorParam = false)]
    [RDeleteProcedure("ADRESS.ReferenceBook_Delete", ThisOnly = true)]
    [RSavedProcedure("ADRESS.ReferenceBook_Save", CallLoad = false, ThisOnly = true)]
    [RSavedClassProperty("p_nPTID", "ID", LoadOraType = DbParameterType.Number, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.InputOutput)]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.Input)]
    [RSavedClassProperty("j01mbst", "p_nMBST", "TypeID")]
    [RSavedClassProperty("j01nmru", "p_sNMRU", "Name")]
    [RSavedClassProperty("j01stat", "p_nSTAT", "ApplicationStateID")]
    public class RAddressReferenceBookElement : RBusinessObject
    {
        #region Fields

        private decimal? nCountryID;
        private RCountry objCountry;
        private string sComment;
        private DateTime? dtCreate;
        private decimal? nCreatorID;
        private IUser objCreator;
        /// <summary>
        /// Starts at 0; the save mapping marks it InputOutput, so the save procedure can hand a
        /// value back into it.
        /// </summary>
        private decimal nArhiveID = 0;
        private string sExternalSystemName;
        private string sEnglishName;
        private string sExternalCode;
        private decimal? nLevelID;
        /// <summary>
        /// nFlags is the persisted number and enumAddressReferenceBookFlags its enum copy; the
        /// Flags setter rebuilds the enum from the number, and the two boolean setters rebuild the
        /// number from the enum, so both must change together.
        /// </summary>
        private decimal nFlags = 0;
        private RAddressReferenceBookFlags enumAddressReferenceBookFlags = 0;
        private RAddressSynonymCollection objSynonymCollection;
        /// <summary>
        /// Both null and 0 are read back by ParentID as -1, the value used for having no parent.
        /// </summary>
        private decimal? nParentID = null;
        private RAddressReferenceBookElement objParentElement = null;
        private RAddressReferenceBookCollection objChilds;
        /// <summary>
        /// Checked only when Childs first creates its collection; changing it later neither loads
        /// nor drops children already created.
        /// </summary>
        private bool bDoNotLoadChilds = false;

        #endregion

        #region Constructors

        /// <summary>
        /// Конструктор
        /// </summary>
        public RAddressReferenceBookElement()
            : base()
        {
            // Initialization is virtual, so a derived override runs here before the derived
            // constructor body.
            this.Initialization();
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="p_objCountry">Страна к которой относится данный элемент</param>
        /// <param name="p_objUser">Создатель элемента справочника</param>
        /// <param name="p_objLevel">Уровень на котором находится данный элемент</param>
        /// <param name="p_objParentElement">Родительский элемент</param>
        public RAddressReferenceBookElement(RCountry p_objCountry, IUser p_objUser, RStandardCollectionItem p_objLevel, RAddressReferenceBookElement p_objParentElement)
            : base(true)
        {
            // Initialization runs first so the assignments below work on reset state. Country is
            // set before ParentElement, and a parent with a different non-null country then
            // replaces it. Setting Country reads Childs, which loads children from the store
            // unless New or DoNotLoadChilds is set.
            this.Initialization();
            this.Country = p_objCountry;
            this.Creator = p_objUser;
            this.Level = p_objLevel;
            this.ParentElement = p_objParentElement;
        }

        /// <summary>
        /// инициализация полей класса в момент его создания
        /// </summary>
        protected virtual void Initialization()
        {
            // Initialize sets up the base object; DoNotLoadChilds is then reset so children load
            // lazily by default, and its setter raises a change notification.
            this.Initialize();
            this.DoNotLoadChilds = false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Получить корневой элемент. Если его нет, то он создается
        /// </summary>
        /// <param name="p_nTypeID">Тип иерархии</param>
        /// <returns></returns>
        public static RAddressReferenceBookElement GetRootElement(decimal p_nTypeID)
        {
            RAddressReferenceBookElement objAddressReferenceBookRoot = null;
            // The provider is taken from the shared pool and disposed when the using block ends;
            // the service runs on it and the root is read from the service before disposal.
            using (IRSaveProvider objProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                RGetAddressReferenceBookRootElementService objGetService
                    = new RGetAddressReferenceBookRootElementService(p_nTypeID);
                objGetService.Execute(objProvider);
                objAddressReferenceBookRoot = objGetService.AddressReferenceBookRootElement;
            }
            // Returns whatever the service exposed after Execute; nothing here checks it for null.
            return objAddressReferenceBookRoot;
        }

        /// <summary>
        /// Получить максимальный уровень Childs элемента
        /// </summary>
        /// <returns></returns>
        public decimal? GetChildsMaxLevel()
        {
            // The service is given this element before a provider is taken; ChildsMaxLevel is read
            // after the provider has been disposed, so the service must already hold the value.
            // The nullable result is passed through unchanged.
            RGetMaxChildLevelService objGetMaxChildService = new RGetMaxChildLevelService(this);
            using (IRSaveProvider objProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                objGetMaxChildService.Execute(objProvider);
            }
            return objGetMaxChildService.ChildsMaxLevel;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Необходимо ли сохранить коллекцию
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                // Reads the objChilds and objSynonymCollection fields, not the Childs and
                // SynonymCollection properties, so asking whether to save never triggers a load;
                // collections never accessed count as unchanged.
                if (base.NeedToSave)
                {
                    return true;
                }
                if (objChilds != null && objChilds.Changed)
                {
                    return true;
                }
                if (this.objSynonymCollection != null && this.objSynonymCollection.Changed)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Страна к которой относится данный элемент(ID)
        /// </summary>
        [RSavedProperty("j01cntr", "p_nCNTR")]
        private decimal? CountryID
        {
            get
            {
                CheckLoad();
                return nCountryID;
            }
            set
            {
                // Clearing objCountry makes the Country getter resolve the object again from the
                // new ID.
                this.nCountryID = value;
                this.objCountry = null;
                NotifyPropertyChanged("Country");
            }
        }

        /// <summary>
        /// Страна к которой относится данный элемент
        /// </summary>
        public RCountry Country
        {
            get
            {
                if (objCountry == null)
                {
                    // The country is fetched through the factory only when an ID is stored; the as
                    // cast yields null if the factory returns another type.
                    if (CountryID != null)
                    {
                        this.objCountry = RBusinessObjectFactory.Current.GetObject((decimal)CountryID, typeof(RCountry)) as RCountry;
                    }
                }
                return this.objCountry;
            }
            set
            {
                // Only a different reference is applied. A non-null country is pushed to every
                // child through Childs, which may load the children first, and each child's own
                // setter pushes it further, so one assignment reaches the whole loaded subtree.
                // Clearing to null sets only this element's ID to null and leaves the children as
                // they are.
                if (this.objCountry != value)
                {
                    this.objCountry = value;
                    if (this.objCountry != null)
                    {
                        this.nCountryID = this.objCountry.ID;
                        foreach (RAddressReferenceBookElement objCild in this.Childs)
                        {
                            objCild.Country = this.objCountry;
                        }
                    }
                    else
                    {
                        this.nCountryID = null;
                    }
                    NotifyPropertyChanged("Country");
                }
            }
        }

        /// <summary>
        /// Комментарий
        /// </summary>
        [RSavedProperty("j01comm", "p_sCOMM")]
        public string Comment
        {
            get
            {
                CheckLoad();
                // A null value is replaced by string.Empty and kept, so this getter never returns
                // null; the other string properties here follow the same pattern.
                if (sComment == null)
                {
                    sComment = string.Empty;
                }
                return sComment;
            }
            set
            {
                sComment = value;
                NotifyPropertyChanged("Comment");
            }
        }

        /// <summary>
        /// Дата создания
        /// </summary>
        [RSavedProperty("j01dtst", "p_dtDTST")]
        public System.DateTime? CreateDate
        {
            get
            {
                CheckLoad();
                return dtCreate;
            }
            set
            {
                dtCreate = value;
                NotifyPropertyChanged("CreateDate");
            }
        }

        /// <summary>
        /// Создатель ID
        /// </summary>
        [RSavedProperty("j01emid", "p_nEMID")]
        private decimal? CreatorID
        {
            get
            {
                CheckLoad();
                return nCreatorID;
            }
            set
            {
                nCreatorID = value;
                objCreator = null;
                NotifyPropertyChanged("Creator");
            }
        }

        /// <summary>
        /// Создатель
        /// </summary>
        public IUser Creator
        {
            get
            {
                if (objCreator == null)
                {
                    if (CreatorID != null)
                    {
                        objCreator = RBusinessObjectFactory.Current.GetObject((decimal)CreatorID, typeof(IUser)) as IUser;
                    }
                }
                return objCreator;
            }
            set
            {
                // The object is cached first, but assigning CreatorID then runs its setter, which
                // clears objCreator, so the next read of Creator fetches the user again through
                // the factory by ID. A null value stores a null ID.
                objCreator = value;
                if (objCreator != null)
                {
                    CreatorID = objCreator.ID;
                }
                else
                {
                    CreatorID = null;
                }
                NotifyPropertyChanged("Creator");
            }
        }

        /// <summary>
        /// ID в базе данных заархивированной версии
        /// </summary>
        [RSavedProperty("j01_arh", "p_nARH", SavedDirection = System.Data.ParameterDirection.InputOutput, SavedOraType = DbParameterType.Number)]
        private decimal ArhiveID
        {
            get
            {
                CheckLoad();
                return nArhiveID;
            }
            set
            {
                // Unlike the other setters here, this one raises no change notification.
                nArhiveID = value;
            }
        }

        /// <summary>
        /// Название системы из которой импортирован элемент
        /// </summary>
        [RSavedProperty("j01sysn", "p_sSYSN")]
        private string ExternalSystemName
        {
            get
            {
                CheckLoad();
                if (sExternalSystemName == null)
                {
                    sExternalSystemName = string.Empty;
                }
                return sExternalSystemName;
            }
            set
            {
                sExternalSystemName = value;
                // The notification names ExternalSystem, the public property built from this
                // string, so anything bound to it refreshes.
                NotifyPropertyChanged("ExternalSystem");
            }
        }

        /// <summary>
        /// Название системы из которой импортирован элемент
        /// </summary>
        public RStandardCollectionItem ExternalSystem
        {
            get
            {
                CheckLoad();
                // The field is read directly after CheckLoad; a null or empty name returns null
                // instead of searching ExternalSystemNames, which is searched by string ID.
                if (!string.IsNullOrEmpty(sExternalSystemName))
                {
                    return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystemNames).FindByID(sExternalSystemName);
                }
                return null;
            }
            set
            {
                // Stores the item's StringID; null is stored as string.Empty, which the getter
                // then reads as no system.
                if (value != null)
                {
                    sExternalSystemName = value.StringID;
                }
                else
                {
                    sExternalSystemName = string.Empty;
                }
                NotifyPropertyChanged("ExternalSystem");
            }
        }

        /// <summary>
        /// Английское название
        /// </summary>
        [RSavedProperty("j01neng", "p_sNENG")]
        public string EnglishName
        {
            get
            {
                CheckLoad();
                if (sEnglishName == null)
                {
                    sEnglishName = string.Empty;
                }
                return sEnglishName;
            }
            set
            {
                sEnglishName = value;
                NotifyPropertyChanged("EnglishName");
            }
        }

        /// <summary>
        /// Код элемента адреса в той системе из которой он импортирован
        /// </summary>
        [RSavedProperty("j01code", "p_sCODE")]
        public string ExternalCode
        {
            get
            {
                CheckLoad();
                if (sExternalCode == null)
                {
                    sExternalCode = string.Empty;
                }
                return sExternalCode;
            }
            set
            {
                sExternalCode = value;
                NotifyPropertyChanged("ExternalCode");
            }
        }

        /// <summary>
        /// Уровень на котором находится данный элемент(ID)
        /// </summary>
        [RSavedProperty("j01levl", "p_nLEVL")]
        private decimal? LevelID
        {
            get
            {
                CheckLoad();
                return nLevelID;
            }
            set
            {
                nLevelID = value;
                NotifyPropertyChanged("Level");
            }
        }

        /// <summary>
        /// Уровень на котором находится данный элемент
        /// </summary>
        public RStandardCollectionItem Level
        {
            get
            {
                if (LevelID != null)
                {
                    // The LevelID getter runs CheckLoad. Convert.ToInt32 rounds the decimal to the
                    // nearest integer, halves to even, and throws OverflowException outside the
                    // Int32 range, before the lookup in AddressReferenceBookLevels.
                    return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.AddressReferenceBookLevels).FindByID(Convert.ToInt32(LevelID));
                }
                return null;
            }
            set
            {
                if (value != null)
                {
                    // Writes the field directly instead of going through the LevelID setter; both
                    // raise the same Level notification.
                    nLevelID = new decimal(value.ID);
                }
                else
                {
                    nLevelID = null;
                }
                NotifyPropertyChanged("Level");
            }
        }

        /// <summary>
        /// Persisted flags number; its setter is the only place that rebuilds the enum copy from
        /// nFlags.
        /// </summary>
        [RSavedProperty("j01flag", "p_nFLAG")]
        private decimal Flags
        {
            get
            {
                CheckLoad();
                return this.nFlags;
            }
            set
            {
                this.nFlags = value;
                // The explicit cast to UInt32 drops any fraction and throws OverflowException for
                // a negative value or one above UInt32.MaxValue. Notifications follow for Flags
                // and both boolean views, since all three depend on the same bits.
                this.enumAddressReferenceBookFlags = (RAddressReferenceBookFlags)((UInt32)this.nFlags);
                NotifyPropertyChanged("Flags");
                NotifyPropertyChanged("IsExistTargetingPointOfService");
                NotifyPropertyChanged("IsExistNotTargetingPointOfService");
            }
        }

        /// <summary>
        /// Возвращает признак, что пункт обслуживания имеет связь с направлением перевода
        /// </summary>
        public bool IsExistTargetingPointOfService
        {
            get
            {
                CheckLoad();
                // CheckLoad runs before the enum copy is tested for the
                // PointOfServiceTargetingRemittance bit, so a pending load happens first.
                return this.enumAddressReferenceBookFlags.BitGet(RAddressReferenceBookFlags.PointOfServiceTargetingRemittance);
            }
            set
            {
                if (value)
                {
                    // Only this one bit is set or cleared; every other bit in the enum is kept.
                    this.enumAddressReferenceBookFlags = this.enumAddressReferenceBookFlags.BitSet(RAddressReferenceBookFlags.PointOfServiceTargetingRemittance);
                }
                else
                {
                    this.enumAddressReferenceBookFlags = this.enumAddressReferenceBookFlags.BitClear(RAddressReferenceBookFlags.PointOfServiceTargetingRemittance);
                }
                // The enum goes back to the stored number through UInt32 and Int32; nFlags is
                // assigned directly, so no Flags notification is raised and only this property's
                // change is announced.
                this.nFlags = (Decimal)((Int32)((UInt32)this.enumAddressReferenceBookFlags));
                NotifyPropertyChanged("IsExistTargetingPointOfService");
            }
        }

        /// <summary>
        /// Возвращает признак, что пункт обслуживания не имеет связи с направлением перевода
        /// </summary>
        public bool IsExistNotTargetingPointOfService
        {
            get
            {
                CheckLoad();
                // Mirrors IsExistTargetingPointOfService for the
                // PointOfServiceNotTargetingRemittance bit, with the same write-back into nFlags
                // in the setter.
                return this.enumAddressReferenceBookFlags.BitGet(RAddressReferenceBookFlags.PointOfServiceNotTargetingRemittance);
            }
            set
            {
                if (value)
                {
                    this.enumAddressReferenceBookFlags = this.enumAddressReferenceBookFlags.BitSet(RAddressReferenceBookFlags.PointOfServiceNotTargetingRemittance);
                }
                else
                {
                    this.enumAddressReferenceBookFlags = this.enumAddressReferenceBookFlags.BitClear(RAddressReferenceBookFlags.PointOfServiceNotTargetingRemittance);
                }
                this.nFlags = (Decimal)((Int32)((UInt32)this.enumAddressReferenceBookFlags));
                NotifyPropertyChanged("IsExistNotTargetingPointOfService");
            }
        }
        
        /// <summary>
        /// Родительский элемент(ID)
        /// </summary>
        [RSavedProperty("j01ppid", "p_nPPID")]
        private decimal? ParentID
        {
            get
            {
                CheckLoad();
                // null and 0 are rewritten to -1 and stored, so this getter never returns null: a
                // loaded 0 reads back as -1, and -1 stands for no parent.
                if ((nParentID == null) || (nParentID == 0))
                {
                    nParentID = -1;
                }
                return nParentID;
            }
            set
            {
                nParentID = value;
                // Clearing objParentElement makes ParentElement resolve the parent again from the
                // new ID.
                this.objParentElement = null;
                NotifyPropertyChanged("ParentElement");
            }
        }

        /// <summary>
        /// Родительский элемент
        /// </summary>
        public RAddressReferenceBookElement ParentElement
        {
            get
            {
                if (objParentElement == null)
                {
                    // ParentID is never null after its getter, so the real test is ParentID > -1:
                    // an ID of 57 fetches element 57, while -1 gives no parent. The parent is
                    // fetched with this element's own TypeID and then watched for ID changes.
                    if (ParentID != null)
                    {
                        if (ParentID > -1)
                        {
                            objParentElement = RBusinessObjectFactory.Current.GetObject((decimal)ParentID, this.TypeID) as RAddressReferenceBookElement;
                            objParentElement.PropertyChanged += new PropertyChangedEventHandler(ParentElement_PropertyChanged);
                        }
                    }
                }
                return objParentElement;
            }
            set
            {
                // Unsubscribes from the previous parent before replacing it; a new delegate for
                // the same method and target equals the one added, so -= removes it.
                if (objParentElement != null)
                {
                    objParentElement.PropertyChanged -= new PropertyChangedEventHandler(ParentElement_PropertyChanged);
                }
                objParentElement = value;
                if (objParentElement != null)
                {
                    // nParentID is set directly, because the ParentID setter would clear the
                    // objParentElement just assigned.
                    nParentID = objParentElement.ID;
                    objParentElement.PropertyChanged += new PropertyChangedEventHandler(ParentElement_PropertyChanged);
                    // Only a parent whose country differs from this element's is applied: the
                    // Country setter updates this element and cascades to its children, and the
                    // loop then assigns the parent's country to each direct child again.
                    if ((objParentElement.Country != null) && !this.objParentElement.Country.Equals(this.Country))
                    {
                        Country = objParentElement.Country;

                        foreach (RAddressReferenceBookElement objChild in Childs)
                        {
                            objChild.Country = objParentElement.Country;
                        }
                    }
                }
                else
                {
                    // A null parent is stored as -1, the same no-parent value the ParentID getter
                    // produces.
                    nParentID = -1;
                }
                NotifyPropertyChanged("ParentElement");
            }
        }

        /// <summary>
        /// Keeps nParentID equal to the parent's ID whenever the parent reports a change named ID,
        /// so this element's next save sends the parent's current ID.
        /// </summary>
        private void ParentElement_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ID")
            {
                nParentID = this.objParentElement.ID;
            }
        }

        /// <summary>
        /// Дети
        /// </summary>
        public RAddressReferenceBookCollection Childs
        {
            get
            {
                // The collection is created once and kept; it is loaded from the store only when
                // the element is not New and DoNotLoadChilds is not set, so a new element starts
                // with an empty collection.
                if (this.objChilds == null)
                {
                    this.objChilds = new RAddressReferenceBookCollection(this);
                    if ((!this.DoNotLoadChilds) && (!this.New))
                    {
                        this.objChilds.Load();
                    }
                }
                return this.objChilds;
            }
        }

        /// <summary>
        /// Коллекция синонимов данного элемента
        /// </summary>
        public RAddressSynonymCollection SynonymCollection
        {
            get
            {
                // Unlike Childs, synonyms are loaded on first access whether or not the element is
                // New or DoNotLoadChilds is set.
                if (this.objSynonymCollection == null)
                {
                    this.objSynonymCollection = new RAddressSynonymCollection(this);
                    this.objSynonymCollection.Load();
                }
                return this.objSynonymCollection;
            }
        }

        /// <summary>
        /// Признак, что не нужно загружать дочерние элементы 
        /// (Свойство необходимо для того, чтобы при загрузке синонимов или страны
        /// не происходил вызов каскадной загрузки всего дерева справочника адресов)
        /// </summary>
        public bool DoNotLoadChilds
        {
            get
            {
                return this.bDoNotLoadChilds;
            }
            set
            {
                this.bDoNotLoadChilds = value;
                NotifyPropertyChanged("DoNotLoadChilds");
            }
        }

        #endregion

        #region Validations

        /// <summary>
        /// Проверить на наличие страны в иерархии
        /// </summary>
        /// <returns></returns>
        protected bool HierarhyIsCountryExist()
        {
            // Walks up the parent chain recursively: the first element whose Level ID is 0 gives
            // true, and reaching an element without a parent gives false. For a city under a
            // region under a country, the city and region fail the level test and the country
            // returns true. Each step may fetch a parent through the factory.
            bool check = false;
            // проверяем уровень текущего элемента: если элемент - страна, то страна в иерархии есть
            if ((Level != null) && (this.Level.ID == 0))
            {
                return true;
            }
            if (this.ParentElement != null)
            {
                check = this.ParentElement.HierarhyIsCountryExist();
            }
            return check;
        }

        /// <summary>
        /// Проверить заполненость иерархии
        /// </summary>
        public void CheckHierarhy()
        {
            // Throws RGeneralException when no element up the chain, this one included, is at
            // level 0; on success nothing happens.
            if (!HierarhyIsCountryExist())
            {
                throw new RGeneralException("TEXT", "В иерархии местоположения обязательно должна присутствовать страна");
            }
        }

        #endregion

        #region Save

        /// <summary>
        /// Сохранение узла справочника адресов
        /// </summary>
        /// <param name="pConnection">Соединение</param>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Gathers warnings from all three saves so they can be raised together at the end.
            RErrorCollection objResultErrorCollection = new RErrorCollection();
            // The node itself is written only when New or Changed, and always before its children
            // and synonyms.
            if (New || Changed)
            {
                try
                {
                    base.VirtSave(pConnection);
                }
                catch (RGeneralException ex)
                {
                    // An error collection holding only warnings is kept and saving continues; any
                    // other failure is rethrown at once, leaving the later steps unsaved.
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                    {
                        objResultErrorCollection.AddRange(ex.ErrorCollection);
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }
            // сохранение дочерних элементов
            if ((this.objChilds != null) && (this.objChilds.Count() > 0))
            {
                try
                {
                    this.objChilds.Save(pConnection);
                }
                catch (RGeneralException ex)
                {
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                    {
                        objResultErrorCollection.AddRange(ex.ErrorCollection);
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }
            // сохранение коллекции синонимов данного элемента
            if ((this.objSynonymCollection != null) && (this.objSynonymCollection.Count() > 0))
            {
                try
                {
                    this.objSynonymCollection.Save(pConnection);
                }
                catch (RGeneralException ex)
                {
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                    {
                        objResultErrorCollection.AddRange(ex.ErrorCollection);
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }
            // Any kept warnings are raised as one new RGeneralException after every step has run;
            // for example, a child save that only warns followed by a clean synonym save ends with
            // an exception carrying the child's warnings.
            if (objResultErrorCollection.Count > 0)
            {
                throw new RGeneralException(objResultErrorCollection);
            }
        }

        #endregion
    }
}

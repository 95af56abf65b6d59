/*
 * Holds reference-book items and lists of them, read from table T80 (or T81 for user items), and
 * keeps loaded lists per type in static caches. An item gets its fields either from a constructor,
 * which marks it as loaded, or from a data row in VirtLoad; RStandardCollection builds one item
 * per row of a reader. RStandardCollectionPull and RUserCollectionPull look up their cache under a
 * lock on their own type. On a miss they load a list and store it, storing user lists only when
 * rights are not checked. They then return a new collection filled from that list, optionally with
 * an empty item first. Reset on either pull empties its cache, so the next request reads the
 * database again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUARATOR.Common;
using System.Data;
using System.ComponentModel;

using WindowsListCollectionView = System.Windows.Data.ListCollectionView;

namespace QUARATOR.Collection
{
    ///<summary>
    /// Базовый класс элемента стандартного справочника.
    ///</summary>
    public class RStandardCollectionItem : RBaseObject, IStandardCollectionItem, QUARATOR.Business.Core.IObject
    {
        #region Конструкторы
        /// <summary>
        /// Создать элемент из полного контекста.
        /// </summary>
        /// <param name="id">Идентификатор элемента.</param>
        /// <param name="sID">Строковый идентификатор элемента.</param>
        /// <param name="shortName">Краткое наименование элемента.</param>
        /// <param name="name">Полное наименование элемента.</param>
        public RStandardCollectionItem(Int32 id, string sID, string shortName, string name)
        {
            // Если через конструктор задаём содержимое, то не надо его догружать со стороны!
            _IsLoad = true;

            SetID(id);
            m_sID = sID;
            m_sShortName = shortName;
            // Name goes through the public setter, so a null name throws ArgumentNullException and
            // PropertyChanged is raised for Name and SafetyName; the code and short name are
            // written straight to their fields.
            Name = name;
        }

        /// <summary>
        /// Создать элемент из полного контекста. 
        /// </summary>
        /// <param name="id">Идентификатор элемента.</param>
        /// <param name="sID">Строковый идентификатор элемента.</param>
        /// <param name="shortName">Краткое наименование элемента.</param>
        /// <param name="name">Полное наименование элемента.</param>
        /// <param name="typeID">Тип-владелец значения</param>
        public RStandardCollectionItem(int id, string sID, string shortName, string name, long typeID)
            : this(id, sID, shortName, name)
        {
            // The owner type id is what VirtGetMetadataObject uses to look up the type
            // declaration; items made by the other constructors keep 0 and so get no metadata.
            _nTypeID = typeID;
        }

        /// <summary>
        /// Создать пустой элемент.
        /// </summary>
        public RStandardCollectionItem()
        {
        }

        /// <summary>
        /// Element known by its id only.
        /// </summary>
        public RStandardCollectionItem(int id)
        {
            // Unlike the full constructor, this one does not set _IsLoad, so the code and names
            // are left for CheckLoad to supply when they are read.
            SetID(id);
        }

        #endregion

        #region Свойства для работы с элементом

        #region ID
        private Int32 _nID;
        /// <summary>
        /// SetID writes the field without CheckLoad or change notification; the constructors, the
        /// ID setter and VirtLoad all go through it.
        /// </summary>
        protected void SetID(Int32 id)
        {
            _nID = id;
        }

        /// <summary>
        /// ID bypasses CheckLoad, so reading it on an item known only by its id never triggers a
        /// load.
        /// </summary>
        public Int32 ID
        {
            get
            {
                return _nID;
            }
            set
            {
                SetID(value);
            }
        }

        #endregion

        #region Реализация  QUARATOR.Business.Core.IBDObjectReference.TypeID
        /// <summary>
        /// Holds 0 unless the five-argument constructor or the IBDObjectReference.TypeID setter
        /// assigns it.
        /// </summary>
        long _nTypeID;
        long QUARATOR.Business.Core.IBDObjectReference.TypeID
        {
            get { return _nTypeID;}
            set { _nTypeID = value; }
        }

        #endregion


        #region Реализация  QUARATOR.Business.Core.IBDObjectReference.ID

        decimal QUARATOR.Business.Core.IBDObjectReference.ID
        {
            get
            {
                return Convert.ToDecimal(this.ID);
            }
            set
            {
                // Convert.ToInt32 rounds a decimal to the nearest integer, with halves going to
                // the even neighbour, so 7.5 becomes 8 and 2.5 becomes 2; values outside the Int32
                // range throw OverflowException.
                this._nID = Convert.ToInt32(value);
            }
        }
        #endregion

        #region Реализация QUARATOR.Business.Core.IObject.GetBlockingOperation

        QUARATOR.Business.BankOperation.IBankOperation QUARATOR.Business.Core.IObject.GetBlockingOperation()
        {
            return null;
        }

        QUARATOR.Business.Core.IObjectRouteCollection QUARATOR.Business.Core.IObject.RObjectRouteColl
        {
            get { return null;  }
        }
        #endregion

        decimal QUARATOR.Business.Core.IObjectReference.HistoryID
        {
            // The history id is fixed at zero, which makes IsHistoryMode below always false for
            // these items.
            get { return 0m; }
        }

        bool QUARATOR.Business.Core.IObjectReference.IsHistoryMode
        {
            get { return ((QUARATOR.Business.Core.IObjectReference)this).HistoryID != 0m; }
        }

        #region StringID
        protected string m_sID;
        /// <summary>
        /// Read-only from outside; it is filled by a constructor or by VirtLoad, and each read goes
        /// through CheckLoad first.
        /// </summary>
        public string StringID
        {
            get
            {
                CheckLoad();
                return m_sID;
            }

        }

        #endregion

        #region ShortName
        protected string m_sShortName;
        public string ShortName
        {
            get
            {
                CheckLoad();
                return m_sShortName;
            }

        }

        #endregion

        #region Реализация QUARATOR.Business.Core.IName.Name
        private string m_sName;

        string QUARATOR.Business.Core.IName.Name
        {
            get
            {
                // When the stored name is null or empty, the value is read again through Name,
                // which calls CheckLoad before returning the field; this gives a not-yet-loaded
                // item the chance to fill its name.
                string sValue = m_sName;

                if (sValue == null || sValue == String.Empty)
                    sValue = Name;

                return sValue;
            }
        }

        #endregion

        #region Name
        /// <summary>
        /// Полное наименование элемента.
        /// </summary>
        public string Name
        {
            get
            {
                CheckLoad();
                return m_sName;
            }

            set
            {
                // Only null is rejected; an empty string is accepted. Convert.ToString turns a
                // DBNull column into an empty string, so a null name column still loads.
                if (value == null)
                    throw new ArgumentNullException();

                m_sName = value;
                NotifyPropertyChanged(() => Name);
                // SafetyName is just Name, so it is notified together with Name to keep bindings
                // on either property current.
                NotifyPropertyChanged(() => SafetyName);
            }
        }

        #endregion

        #region Реализация SafetyName
        public string SafetyName
        {
            get { return Name; }
        }

        #endregion

        #region FullName
        public string FullName
        {
            get
            {
                StringBuilder sb = new StringBuilder(200);

                // Example: StringID "A1" and Name "Cash" give "A1 - Cash"; an empty or null
                // StringID gives just "Cash", with no separator.
                if (!String.IsNullOrEmpty(StringID))
                {
                    sb.Append(StringID);
                    sb.Append(' ');
                    sb.Append('-');
                    sb.Append(' ');
                }

                sb.Append(Name);

                return sb.ToString();
            }
        }
        #endregion

        #endregion
        #region Equals/GetHashCode
        public override bool Equals(object standardCollectionItem)
        {
            if (standardCollectionItem == null)
                return false;

            // The as-cast also accepts subclasses such as RUserCollectionItem, so a user item can
            // equal a standard item with the same data.
            RStandardCollectionItem db = standardCollectionItem as RStandardCollectionItem;
            if ((object)db == null)
                return false;

            if (ReferenceEquals(this, db))
                return true;

            // Matching non-zero ids count only together with matching codes: items with ID 5 and
            // code "X" are equal even if their names differ. Items with ID 0, such as the "<Нет>"
            // empty item, fall through to the field comparison below.
            if ((ID == db.ID) && (ID != 0) && (StringID == db.StringID))
                return true;

            // Field comparison: FullName, Name, ShortName and StringID must all match by ordinal
            // string equality; each of these getters calls CheckLoad.
            if ((FullName == db.FullName) &&
                (Name == db.Name) &&
                (ShortName == db.ShortName) &&
                (StringID == db.StringID))
                return true;

            return false;
        }

        /// <summary>
        /// The hash is built only from the string code, which both comparisons in Equals require
        /// to match, so any two items that Equals accepts get the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            StringBuilder sb = new StringBuilder(100);

            // Appending a null StringID adds nothing, so an item without a code hashes the same as
            // one with an empty code.
            sb.Append(StringID);

            return sb.ToString().GetHashCode();

        }

        #endregion

        #region Реализация QUARATOR.Business.Core.IObjectReference.MetadataObject
        QUARATOR.Business.TypeManager.IType QUARATOR.Business.Core.IObjectReference.MetadataObject
        {
            get { return VirtGetMetadataObject();}
        }

        /// <summary>
        /// Resolves the owner type declaration lazily on each call, without caching a successful
        /// result here.
        /// </summary>
        protected virtual QUARATOR.Business.TypeManager.IType VirtGetMetadataObject()
        {
            QUARATOR.Business.TypeManager.IType t = null;
            decimal idType = this._nTypeID;
            // A type id of 0 or less skips the lookup and returns null. Once a lookup has failed,
            // the MetadataObjectInitializedFailed flag stops any further attempts for this item.
            if (idType > 0 && !this.MetadataObjectInitializedFailed)
            {
                try
                {
                    t = QUARATOR.TypeManager.RTypePull.GetTypeDeclaration(idType);
                    // Both a null result and RTypeDeclarationNotFoundException set the flag; any
                    // other exception from the lookup propagates to the caller.
                    if (t == null)
                        this.MetadataObjectInitializedFailed = true;
                }
                catch (QUARATOR.TypeManager.RTypeDeclarationNotFoundException)
                {
                    this.MetadataObjectInitializedFailed = true;
                }
            }
            return t;
        }
        #endregion

        #region Загрузка объекта

        /// <summary>
        /// Виртуальный метод загрузки данных
        /// </summary>
        /// <param name="reader"></param>
        /// <code>
        /// prop = reader["name"];
        /// </code>
        protected override void VirtLoad(IDataRecord reader)
        {
            object data;

            // The numeric key column becomes ID. Convert.ToInt32 of a DBNull value throws
            // InvalidCastException, so this row must have a key; RUserCollectionItem handles a
            // null key instead.
            data = reader["T80CNMK"];
            SetID(Convert.ToInt32(data));

            data = reader["T80CSTK"];
            // Code and short name are written to their fields directly, without notification,
            // while the long name goes through the Name setter, which raises PropertyChanged.
            m_sID = Convert.ToString(data);

            data = reader["T80CSDS"];
            m_sShortName = Convert.ToString(data);

            data = reader["T80CLDS"];
            Name = Convert.ToString(data);
        }

        /// <summary>
        /// Загрузка элемента из T80 для объекта, у которого может быть несколько стандартных представлений T80,
        /// с отбором по атрибуту типа объекта.
        /// </summary>
        /// <param name="pConnection"></param>
        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            // The column used to filter T80 by object type comes from the metadata: type
            // declaration, then its object-type attribute, then that attribute's table-field
            // realization; a missing link at any step leaves it null.
            QUARATOR.Business.TypeManager.IAttributeRealizationTableField attrRealization = null;
            QUARATOR.Business.TypeManager.IType metadata = ((QUARATOR.Business.Core.IObjectReference)this).MetadataObject;
            if (metadata != null)
            {
                QUARATOR.Business.TypeManager.IAttribute attr = metadata.ObjectTypeIDAttribute;
                if (attr != null)
                    attrRealization = attr.TableFieldRealization;
            }

            if (attrRealization != null && !String.IsNullOrWhiteSpace(attrRealization.Expression))
            {
                // The realization's expression is placed into the where clause as the column
                // compared with :typeid, and the numeric ID selects the row, so only a row of this
                // item's type is read.
                string sSql = String.Format("select T80CNMK, T80CSTK, T80CLDS, T80CSDS from T80 where {0} = :typeid and T80CNMK = :id", attrRealization.Expression);
                RBaseCommand cm = new RBaseCommand(sSql);
                cm.Parameters.Add("id", this.ID);
                cm.Parameters.Add("typeid", ((QUARATOR.Business.Core.IBDObjectReference)this).TypeID);

                using (IDataReader reader = pConnection.ExecuteReader(cm.SQL, cm.Parameters))
                {
                    // Only the first row is used; when no row matches, the fields keep their
                    // current values.
                    if (reader.Read())
                    {
                        Load(reader);
                    }
                }
            }
            else
            {
                throw new NotImplementedException();
            }

        }

        QUARATOR.Business.Core.AdditionalInfo.IAttributeValue QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor.this[string attributeName]
        {
            get { throw new NotImplementedException(); }
        }

        QUARATOR.Business.Core.AdditionalInfo.IAttributeValue QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor.this[QUARATOR.Business.TypeManager.AttributeSystemName systemName]
        {
            get { throw new NotImplementedException(); }
        }

        QUARATOR.Business.Core.AdditionalInfo.IAttributeValue QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor.this[QUARATOR.Business.TypeManager.IAttribute attribute]
        {
            get { throw new NotImplementedException(); }
        }

        IList<QUARATOR.Business.Core.AdditionalInfo.IAttributeValue> QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor.FindValuesByAttribute(QUARATOR.Business.TypeManager.IAttribute attr, bool ifLoaded)
        {
            return null;
        }

        ICollection<QUARATOR.Core.INamedValue> QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor.Values
        {
            get { return null;}
        }

        ICollection<QUARATOR.Business.Core.AdditionalInfo.IAttributeValue> QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor.AttributeValues
        {
            get { return null; }
        }

        bool QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor.HasAttributeValues
        {
            get { return false; }
        }

        bool QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor.TryGetValueIfLoaded(QUARATOR.Business.TypeManager.IAttribute attribute, out QUARATOR.Business.Core.AdditionalInfo.IAttributeValue value)
        {
            bool bRetVal = false;
            value = null;
            return bRetVal;
        }

        bool QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor.TryGetValue(string[] attributesNamePath, out QUARATOR.Business.Core.AdditionalInfo.IAttributeValue value)
        {
            bool bRetVal = false;
            value = null;
            return bRetVal;
        }

        bool QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor.TryGetValue(QUARATOR.Business.TypeManager.IAttribute attribute, out QUARATOR.Business.Core.AdditionalInfo.IAttributeValue value)
        {
            bool bRetVal = false;
            value = null;
            return bRetVal;
        }

        bool QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor.TryGetValue(string attributeName, out QUARATOR.Business.Core.AdditionalInfo.IAttributeValue value)
        {
            bool bRetVal = false;
            value = null;
            return bRetVal;
        }

        bool QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor.TryGetValue(QUARATOR.Business.TypeManager.AttributeSystemName systemName, out QUARATOR.Business.Core.AdditionalInfo.IAttributeValue value)
        {
            bool bRetVal = false;
            value = null;
            return bRetVal;
        }

        QUARATOR.Business.Core.AdditionalInfo.IAttributeValue QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor.GetAttributeValueByPath(string[] paths)
        {
            return null;
        }

        QUARATOR.Business.Core.AdditionalInfo.IAttributeValue QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor.GetAttributeValueByPath(string path, char separator)
        {
            return null;
        }

        QUARATOR.Business.Core.AdditionalInfo.IAttributeValue QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor.GetAttributeValueByPath(string path)
        {
            return null;
        }

        QUARATOR.Business.Core.ICutOfHistoryCollection QUARATOR.Business.Core.IObjectReference.CutOfHistoryCollection
        {
            get { return null;}
        }

        bool QUARATOR.Business.Core.IObjectReference.IsHasVisibleAttributeValues
        {
            get { bool bRetVal = false; return bRetVal;}
        }

        /// <summary>
        /// Используется при создании объекта, как его копия, при вызове метода Clone
        /// </summary>
        /// <param name="obj"></param>
        void QUARATOR.Business.Core.IObjectReference.Assign(QUARATOR.Business.Core.IObjectReference obj)
        {
            ((QUARATOR.Business.Core.IObjectReference)this).Assign(obj, QUARATOR.Business.Core.AssignOptions.AssignAttributes |
                QUARATOR.Business.Core.AssignOptions.AssignMultilinkedRefAttribute |
                QUARATOR.Business.Core.AssignOptions.AssignSubordinatedAttribute);
        }

        void QUARATOR.Business.Core.IObjectReference.Assign(QUARATOR.Business.Core.IObjectReference obj, QUARATOR.Business.Core.AssignOptions options)
        {
            throw new NotImplementedException();
        }

        QUARATOR.Business.ExternalSystem.IExternalSystemSubscribeObjectCollection QUARATOR.Business.Core.IObject.ExternalSystemSubscribeCollection
        {
            get {return null; }
        }

        #endregion

        #region Реализация QUARATOR.Business.Core.IObject.ObjectLinkCollection

        QUARATOR.Business.Core.IObjectLinkCollection QUARATOR.Business.Core.IObject.ObjectLinkCollection
        {
            get { return null; }
        }

        #endregion
        #region Реализация QUARATOR.Business.Core.IObject.UsedObjects

        /// <summary>
        /// Returns a new empty list on each call, so callers may change it freely.
        /// </summary>
        public IEnumerable<QUARATOR.Business.Core.IObject> GetUsedObjects()
        {
            return new List<Business.Core.IObject>();
        }

        #endregion

        public object IdentifierObject
        {
            // Boxes the numeric id as an int, without CheckLoad.
            get { return _nID; } 
        }

    }

    /// <summary>
    /// Базовый класс стандартного справочника.
    /// </summary>
    public class RStandardCollection : ListWithViewFactory<IStandardCollectionItem>, IStandardCollection
    {
        #region public RStandardCollection

        public RStandardCollection(RStandardCollection source) : base()
        {
            // Copies the source items in their current order into a new list, leaving the source
            // unchanged.
            this.AddRange(source);
        }

        #endregion

        #region public RStandardCollection

        /// <summary>
        /// Инициализация стандартной коллекции c копированием контента из коллекции типа <see cref="IStandardCollection"/>
        /// </summary>
        /// <param name="source">Коллекция-источник для копирования необходимого контента</param>
        public RStandardCollection(IStandardCollection source)
            : base()
        {
            this.AddRange(source);
        }

        #endregion public RStandardCollection

        #region Конструкторы

        /// <summary>
        /// Создать коллекцию.
        /// </summary>
        public RStandardCollection()
            : base()
        {

        }

        /// <summary>
        /// Создать коллекцию с добавлением в корень/первый уровень элементов коллекции указанного в coll.
        /// </summary>
        /// <param name="coll">Коллекция объектов-источник для первоначального заполнения.</param>
        public RStandardCollection(IEnumerable<RStandardCollectionItem> coll)
            : base(coll)
        {

        }

        /// <summary>
        /// Создать коллекцию с добавлением элементов коллекции coll.
        /// </summary>
        /// <param name="coll">Коллекция объектов-источник для первоначального заполнения.</param>
        public RStandardCollection(IEnumerable<IStandardCollectionItem> coll)
            : base(coll)
        {
        }

        /// <summary>
        /// Создать коллекцию с возможностью добавления пустого элемента в первую позицию.
        /// </summary>
        /// <param name="addEmptyItem">True - добавление в первую позицию элемента "<Нет>".</param>
        public RStandardCollection(bool addEmptyItem)
            : this(addEmptyItem, String.Empty)
        { }


        /// <summary>
        /// Создать коллекцию с возможностью добавления пустого элемента в первую позицию.
        /// </summary>
        /// <param name="addEmptyItem">True - добавление в первую позицию элемента "<Нет>".</param>
        /// <param name="emptyName">Наименование "пустого" элемента</param>
        public RStandardCollection(bool addEmptyItem, string emptyName)
        {
            if (addEmptyItem)
            {
                // The empty item has ID 0 and an empty code; its short name is emptyName as given,
                // and its full name is emptyName or "<Нет>" when emptyName is null or empty.
                // Example: emptyName "All" gives short and full name "All".
                RStandardCollectionItem emptyItem = new RStandardCollectionItem(0, string.Empty, emptyName, String.IsNullOrEmpty(emptyName)?"<Нет>":emptyName);
                this.Add(emptyItem);
            }
        }

        /// <summary>
        /// Создать коллекцию
        /// </summary>
        /// <param name="collectionID">Идентификатор коллекции (тип коллекции).</param>
        /// <param name="pConnection">Интерфейс базовых функций для подключения.</param>
        /// <param name="addEmptyItem">True - добавление в первую позицию элемента "<Нет>".</param>
        internal RStandardCollection(RStandardCollectionTypes collectionID, IRSaveProvider pConnection, bool addEmptyItem)
            : this(addEmptyItem)
        {
            // Rows of the given collection type are read in ascending numeric-key order, and they
            // come after the empty item when addEmptyItem is true.
            string strSQL = "select T80CNMK, T80CSTK, T80CLDS, T80CSDS from T80 where T80CTYP = :nCTYP order by T80CNMK";
            RBaseCommand Cmd = new RBaseCommand(strSQL);
            Cmd.Parameters.Add("nCTYP", (int)collectionID);
            // The reader is disposed here after Load has consumed it, while the provider remains
            // owned by the caller.
            using (IDataReader ChildReader = pConnection.ExecuteReader(Cmd.SQL, Cmd.Parameters))
            {
                this.Load(ChildReader);
            }
        }


        #endregion

        #region Представление коллекции

        protected override ICollectionView VirtCreateView()
        {
            return new RListCollectionView(this);
        }

        #endregion

        #region Работа с элементами справочника

        #region Загрузка элементов справочника

        /// <summary>
        /// Загрузка элементов справочника  с использованием объекта - адаптера коллекции.
        /// </summary>
        /// <param name="adapter">Объект сервиса - адаптера для коллекции</param>
        public void Load(RBaseCollectionServiceAdapter adapter)
        {
            // Takes a provider from the shared pool and disposes it once the items are read; pass
            // a provider to the overload below to reuse an open one.
            using (IRSaveProvider pConnection = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider())
            {
                Load(adapter, pConnection);
            }
        }


        /// <summary>
        /// Загрузка элементов справочника  с использованием объекта - адаптера коллекции.
        /// </summary>
        /// <param name="adapter">Объект сервиса - адаптера для коллекции</param>
        public void Load(RBaseCollectionServiceAdapter adapter, QUARATOR.Common.IRSaveProvider pConnection)
        {
            // The adapter supplies the reader; this method disposes the reader but leaves the
            // provider to its owner.
            using (System.Data.IDataReader reader = adapter.GetDataReader(pConnection))
                this.Load(reader);
        }

        /// <summary>
        /// Appends one new item per row after any existing items. The reader is neither closed nor
        /// disposed here, and any row VirtLoad rejects throws partway, leaving the earlier rows
        /// already added.
        /// </summary>
        public virtual void Load(System.Data.IDataReader reader)
        {
            while (reader.Read())
            {
                RStandardCollectionItem item = new RStandardCollectionItem();
                item.Load(reader);

                this.Add(item);
            }
        }
        #endregion

        #region Поиск элемента справочника  по значениям параметров
        /// <summary>
        /// Получение элемента справочника по строковому идентификатору.
        /// </summary>
        /// <param name="id">id строковый идентификатор.</param>
        /// <returns>Элемент справочника</returns>
        IStandardCollectionItem IStandardCollection.FindByID(string id)
        {
            return this.FindByID(id);
        }

        public RStandardCollectionItem FindByID(string id)
        {
            RStandardCollectionItem item = null;

            // Every element must be an RStandardCollectionItem, or the cast in foreach throws
            // InvalidCastException.
            foreach (RStandardCollectionItem listItem in this)
            {
                // The comparison ignores case under the current culture, and the first match wins.
                // Example: looking up "ab" finds an item coded "AB", and two null codes compare as
                // equal.
                if ((string.Compare(listItem.StringID, id, true)) == 0)
                {
                    item = listItem;
                    break;
                }
            }

            return item;
        }

        /// <summary>
        /// Получение элемента справочника по числовому идентификатору.
        /// </summary>
        /// <param name="id">Числовой идентификатор. </param>
        /// <returns>Элемент справочника</returns>
        IStandardCollectionItem IStandardCollection.FindByID(Int32 id)
        {
            return this.FindByID(id);
        }

        public RStandardCollectionItem FindByID(Int32 id)
        {
            RStandardCollectionItem item = null;

            // The first item with that id is returned, or null if none matches. FindByID(0)
            // returns the empty item when the collection has one.
            foreach (RStandardCollectionItem listItem in this)
            {
                if (listItem.ID == id)
                {
                    item = listItem;
                    break;
                }
            }

            return item;
        }

        #endregion



        #endregion
    }

    /// <summary>
    /// Элемент индивидуального справочника.
    /// </summary>
    public class RUserCollectionItem : RStandardCollectionItem, IUserCollectionItem
    {
        #region Конструкторы
        /// <summary>
        /// Internal constructors, so user items are created only inside this assembly, for example
        /// by the user-collection loading code.
        /// </summary>
        internal RUserCollectionItem(Int32 ID, string sID, string shortName, string name)
            : base(ID, sID, shortName, name)
        {
        }

        internal RUserCollectionItem() { }

        #endregion

        #region Загрузка инфы об элемента индивидуального справочника из БД
        ///<summary>
        /// Виртуальный метод загрузки данных
        ///</summary>
        ///<param name="reader">
        ///T81CNMK - Идентификатор
        ///T81CSTK - Строковый код
        ///T81CLDS - Полное наименование коллекции
        ///T81CSDS - Краткое наименование коллекции
        ///</param>
        protected override void VirtLoad(IDataRecord reader)
        {
            Object value;

            // Reads the same four fields as the base VirtLoad but from the T81 columns; the code
            // and names are written as in the base version.
            value = reader["T81CNMK"];

            //T81CNMK может быть Null, тогда идентификатор не меняется
            if (value != DBNull.Value)
                SetID(Convert.ToInt32(value));


            value = reader["T81CSTK"];
            m_sID = Convert.ToString(value);

            value = reader["T81CSDS"];
            m_sShortName = Convert.ToString(value);

            value = reader["T81CLDS"];
            Name = Convert.ToString(value);

        }
        #endregion
    }

    /// <summary>
    /// Реестр стандартных коллекций.
    /// </summary>
    public class RStandardCollectionPull
    {
        /// <summary>
        /// Static cache shared by all callers and keyed by collection type; every access goes
        /// through lock(typeof(RStandardCollectionPull)). The cached lists are never handed out
        /// directly, only copied into new collections.
        /// </summary>
        protected static Dictionary<RStandardCollectionTypes, RStandardCollection> m_StandardCollectionCache =
            new Dictionary<RStandardCollectionTypes, RStandardCollection>();

        #region  GetStandardCollection(public)

        /// <summary>
        /// Получение стандартного справочика.
        /// </summary>
        /// <param name="collectionID">Идентификатор коллекции (тип коллекции).</param>
            /// <returns>Коллекция стандартного справочника.</returns>
        public static RStandardCollection GetStandardCollection(RStandardCollectionTypes collectionID)
        {
            RStandardCollection collection = null;

            collection = GetStandardCollection(collectionID, false);

            return collection;
        }

        /// <summary>
        /// Получение стандартного справочика.
        /// </summary>
        /// <param name="collectionID">Идентификатор коллекции (тип коллекции).</param>
        /// <param name="addEmptyItem">True - добавление в первую позицию элемента "<Нет>".</param>
        /// <returns>Коллекция стандартного справочника.</returns>
        public static RStandardCollection GetStandardCollection(RStandardCollectionTypes collectionID, bool addEmptyItem)
        {
            RStandardCollection collection = null;
            IStandardCollectionItem emptyItem = null;
            // A new "<Нет>" item with ID 0 is created for each call, so returned collections don't
            // share the empty item instance.
            if (addEmptyItem == true)
                emptyItem = new RStandardCollectionItem(0, String.Empty, String.Empty, "<Нет>");

            collection = GetStandardCollection(collectionID, emptyItem);

            return collection;
        }

        /// <summary>
        /// Получение стандартного справочика.
        /// </summary>
        /// <param name="collectionID">Идентификатор коллекции (тип коллекции).</param>
        /// <param name="emptyItem">Элемент справочника, добавляемый в первую позицию. </param>
        /// <returns>Коллекция стандартного справочника.</returns>
        public static RStandardCollection GetStandardCollection(RStandardCollectionTypes collectionID, IStandardCollectionItem emptyItem)
        {
            RStandardCollection collection = null;
            RStandardCollection retCollection = null;

            bool bAlreadyDefined = false;

            lock (typeof(RStandardCollectionPull))
            {
                // Only the lookup is locked here; a miss is resolved by the provider overload,
                // which checks again under the lock before loading, so two threads that both miss
                // don't add the same key twice.
                bAlreadyDefined = m_StandardCollectionCache.TryGetValue(collectionID, out collection);
            }

            if (!bAlreadyDefined)
            {
                using (var pConnection = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    // False is passed because the empty item, if any, is inserted below at
                    // position 0 instead.
                    retCollection = GetStandardCollection(pConnection, collectionID, false);
                }
            }
            else
            {
                // On a hit, the cached list is copied so that the Insert below and any later
                // changes by the caller don't reach the cache.
                retCollection = new RStandardCollection();
                retCollection.AddRange(collection);
            }

            if (emptyItem != null)
                retCollection.Insert(0, emptyItem);

            return retCollection;
        }



        /// <summary>
        /// Получение стандартного справочика.
        /// </summary>
        /// <param name="pConnection">Интерфейс базовых функций для подключения.</param>
        /// <param name="collectionID">Идентификатор коллекции (тип коллекции).</param>
        /// <param name="addEmptyItem">True - добавление в первую позицию элемента "<Нет>".</param>
        /// <returns>Коллекция стандартного справочника.</returns>
        public static RStandardCollection GetStandardCollection(IRSaveProvider pConnection, RStandardCollectionTypes collectionID, bool addEmptyItem)
        {
            RStandardCollection collection = null;
            RStandardCollection retCollection = null;

            bool bAlreadyDefined = false;

            // The database load runs while the lock is held, so other threads asking for any
            // standard collection wait until it finishes.
            lock (typeof(RStandardCollectionPull))
            {
                bAlreadyDefined = m_StandardCollectionCache.TryGetValue(collectionID, out collection);

                if (!bAlreadyDefined)
                {
                    // The cached list is always built without an empty item, so one cached list
                    // serves callers with and without it.
                    collection = new RStandardCollection(collectionID, pConnection, false);
                    m_StandardCollectionCache.Add(collectionID, collection);
                }
            }

            // The empty item, when requested, is added by the constructor first, and the cached
            // items follow it.
            retCollection = new RStandardCollection(addEmptyItem);
            retCollection.AddRange(collection);

            return retCollection;
        }

        #endregion

        /// <summary>
        /// Очистка реестра стандартных коллекций.
        /// </summary>
        public static void Reset()
        {
            // After Clear, the next request for any type reloads it from the database, while
            // collections already returned keep their items.
            lock (typeof(RStandardCollectionPull))
            {
                m_StandardCollectionCache.Clear();
            }
        }
       

    }

    /// <summary>
    /// Реестр индивидуальных коллекций.
    /// </summary>
    public class RUserCollectionPull
    {
        #region Public/Protected данные

        /// <summary>
        /// Static cache of user collections loaded without rights checking, guarded by
        /// lock(typeof(RUserCollectionPull)).
        /// </summary>
        protected static Dictionary<RUserCollectionTypes, IUserCollection> m_UserCollectionCache = new Dictionary<RUserCollectionTypes, IUserCollection>();

        #endregion

        #region Methods

        public static IUserCollection GetAccessTagCollection(RAccessTagType accessTagType, bool checkRights = true)
        {
            // The access tag type is cast straight to a collection type, so both enums must share
            // numeric values. Rights are checked by default, so this call bypasses the cache.
            return GetUserCollection((RUserCollectionTypes)accessTagType, false, string.Empty, checkRights);
        }

        #region  GetUserCollection(public)

        /// <summary>
        /// Получение индивидуального справочника.
        /// </summary>
        /// <param name="collectionID">Идентификатор коллекции (тип коллекции).</param>
        /// <returns>Коллекция индивидуального справочника.</returns>
        public static IUserCollection GetUserCollection(RUserCollectionTypes collectionID)
        {
            IUserCollection collection = null;

            collection = GetUserCollection(collectionID, false);

            return collection;
        }

        /// <summary>
        /// Получение индивидуального справочика.
        /// </summary>
        /// <param name="collectionID">Идентификатор коллекции (тип коллекции).</param>
        /// <param name="addEmptyItem">True - добавление в первую позицию элемента "<Нет>".</param>
        /// <returns>Коллекция индивидуального справочника.</returns>
        public static IUserCollection GetUserCollection(RUserCollectionTypes collectionID, bool addEmptyItem)
        {
            IUserCollection collection = null;
            collection = GetUserCollection(collectionID, addEmptyItem, string.Empty);

            return collection;
        }


        /// <summary>
        /// Получение индивидуального справочика.
        /// </summary>
        /// <param name="collectionID">Идентификатор коллекции (тип коллекции).</param>
        /// <param name="addEmptyItem">True - добавление в первую позицию элемента "<Нет>".</param>
        /// <param name="checkRights">Проверять права доступа к элементам. Для значений {RUserCollectionTypes.BaseGroup, RUserCollectionTypes.SpecialGroup}</param>
        /// <returns>Коллекция индивидуального справочника.</returns>
        public static IUserCollection GetUserCollection(RUserCollectionTypes collectionID, bool addEmptyItem, string emptyName, bool checkRights = false)
        {
            IUserCollection collection = null;
            RUserCollection retCollection = null;

            bool bAlreadyDefined = false;

            lock (typeof(RUserCollectionPull))
            {
                // Because of the && order, a call with checkRights true never reads the cache, so
                // it cannot receive a list that was loaded without the check.
                bAlreadyDefined = !checkRights && m_UserCollectionCache.TryGetValue(collectionID, out collection);

                // As with standard collections, the collection is loaded and cached under the
                // lock. Only the load without rights checking is cached; a load with checkRights
                // is done for each call and never stored.
                if (!bAlreadyDefined)
                {
                    using (IRSaveProvider pConnection = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        collection = new RUserCollection(collectionID, pConnection, false, checkRights);
                    }
                    if (!checkRights)
                        m_UserCollectionCache.Add(collectionID, collection);
                }
            }

            // The returned collection is always new: the optional empty item, named by emptyName,
            // comes first, followed by the loaded or cached items.
            retCollection = new RUserCollection(addEmptyItem, emptyName);
            retCollection.AddRange(collection);

            return retCollection;
        }

        #endregion

        /// <summary>
        /// Очистка реестра индивидуальных  коллекций.
        /// </summary>
        public static void Reset()
        {
            lock (typeof(RUserCollectionPull))
            {
                // Collections returned earlier are not affected; only later requests reload.
                m_UserCollectionCache.Clear();
            }
        }

        #endregion
    }    
}

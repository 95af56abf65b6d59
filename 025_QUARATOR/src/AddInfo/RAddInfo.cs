/*
 * Holds one node of a tree of additional-information values attached to a database object. Each
 * node pairs the owning RObject with a category record, and that record decides the node's field
 * kind, value type, read-only state and group. Assigning Value checks the text against possible
 * values that are loaded on first use, while Values and BinValue feed Value from multi-selection
 * lists and from binary data. Every change sets a private flag, so VirtSave writes only changed
 * nodes and then walks ChildItems, and NeedToSave reports a pending change anywhere in the
 * subtree. Through ICustomTypeDescriptor each direct child is also reachable as a property, by its
 * name or by its category identifier.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reflection;
using QUARATOR.Common;

namespace QUARATOR.AddInfo
{
    /// <summary>
    /// Хранит значения доп информации для определеного указанного объекта
    /// в базе данных
    /// </summary>
    public class RAddInfo : QUARATOR.Common.RBaseObject, ICustomTypeDescriptor
    {
        #region Поля объекта



        /// <summary>
        /// Хранит запись кодификатора доп. инфоструктуры
        /// </summary>
        private RAddInfoBaseRecord addInfoRecord = null;
        public RAddInfoBaseRecord BaseRecord
        {
            get { return addInfoRecord; }
            set { addInfoRecord = value; }
        }

        public QUARATOR.Common.RObject BaseObject { get; private set;  }

        public decimal ObjectID { get { return BaseObject.ID; } }

        public decimal ObjectTypeID { get { return BaseRecord.ObjectTypeID; } }

        /// <summary>
        /// Идентификатор строки объекта (например код калькуляции),
        /// который на основании которого формируется данные (значения призанков)
        /// </summary>
        private decimal recordNumber;
        public decimal RecordNumber
        {
            get { return recordNumber; }
            internal set { recordNumber = value; }
        }

        /// <summary>
        /// номер родительской записи
        /// </summary>
        private decimal parentRecordNumber;
        public decimal ParentRecordNumber
        {
            get { return parentRecordNumber; }
            internal set { parentRecordNumber = value; }
        }

        /// <summary>
        /// Возвращаемое значение
        /// </summary>
        private decimal? _valueCode;
        /// <summary>
        /// ValueCode holds the identifier of the chosen possible value; for binary fields it holds
        /// the code returned by the binary save. VirtSave reads it and rewrites it.
        /// </summary>
        internal decimal? ValueCode
        {
            get { return _valueCode; }
            set
            {
                _valueCode = value;
            }
        }

        public bool IsBynaryData
        {
            get { return FieldType == AddInfoRecordType.BynaryData; }
        }

        /// <summary>
        /// Льзя ли открыть внешним средством просмотра
        /// </summary>
        public bool IsExtViewer
        {
            // The BinValue getter creates an empty object when none is set, so the null test
            // always passes and the result depends only on whether the record names an external
            // viewer.
            get
            {
                if (BinValue != null &&
                    !string.IsNullOrEmpty(BaseRecord.ExternalBinaryDataViewer))
                    return true;
                return false;
            }
        }

        private bool isExtViewer = false;

        /// <summary>
        /// Является по типу бинарного значения, но является рисунком
        /// </summary>
        private bool isImage = false;
        public bool IsImage
        {
            get { return isImage; }
            set
            {
                isImage = value;
                NotifyPropertyChanged("IsImage");
            }
        }

        private bool isTxt = false;
        public bool IsTxt
        {
            get { return isTxt; }
            set
            {
                isTxt = value;
                NotifyPropertyChanged("IsTxt");
            }
        }
        public bool IsField { get { return FieldType == AddInfoRecordType.Field; } }
        public bool IsMultyEditList { get { return FieldType == AddInfoRecordType.MultiEditedList; } }
        public bool IsMultiList { get { return FieldType == AddInfoRecordType.MultiList; } }
        public bool IsSingleEditedList { get { return FieldType == AddInfoRecordType.SingleEditedList; } }
        public bool IsSingleList { get { return FieldType == AddInfoRecordType.SingleList; } }

        public bool IsString { get { return ValueType == AddInfoValueType.String; } }
        public bool IsNumber { get { return ValueType == AddInfoValueType.Number; } }
        public bool IsDate { get { return ValueType == AddInfoValueType.DateTime; } }

        private AddInfoRecordType FieldType
        {
            get
            {
                return BaseRecord.RecordType;
            }
        }

        /// <summary>
        /// Binary records map to BynaryData whatever their format. Every other record maps its
        /// FieldFormatType: DateTime and Number keep their meaning, and any other format is treated
        /// as String.
        /// </summary>
        public AddInfoValueType ValueType { get { if (FieldType == AddInfoRecordType.BynaryData) return AddInfoValueType.BynaryData; else switch (BaseRecord.FieldFormatType) { case AddInfoFieldFormatType.DateTime: return AddInfoValueType.DateTime; case AddInfoFieldFormatType.Number: return AddInfoValueType.Number; default: return AddInfoValueType.String; } } }

        /// <summary>
        /// Имя поля
        /// </summary>
        public string Name { get { return BaseRecord.Name; } }

        private object _value;
        [RSavedProperty("", "Value")]
        public object Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Null, and any value whose text is empty, is stored without a check. Otherwise,
                // when the record has possible values, the text must match one of their names, or
                // the setter throws and nothing is stored or flagged.
                if (value != null)
                {
                    if (!(value.ToString() == string.Empty))
                    {
                        if (this.PossibleValues.Count > 0)
                        {
                            bool rez = false;
                            string strvalue = string.Empty;
                            if (value != null)
                            {
                                strvalue = value.ToString();
                                int val = 0;
                                // Text that parses as an int is first compared in its canonical
                                // form, so "007" becomes 7 and matches an item named "7". When
                                // several items match, the last one in the list sets ValueCode and
                                // ValueName.
                                if (int.TryParse(strvalue, out val))
                                {
                                    foreach (AIPossibleValue item in this.PossibleValues)
                                    {
                                        if (item.Name == val.ToString())
                                        {
                                            this.ValueCode = item.ID;
                                            this.ValueName = item.Name;
                                            _value = value;
                                            rez = true;
                                        }
                                    }
                                }
                            }
                            // As a fallback the raw text is compared exactly, so "Red" matches
                            // only an item named "Red".
                            if (!rez)
                            {
                                foreach (AIPossibleValue item in this.PossibleValues)
                                {
                                    if (item.Name == strvalue)
                                    {
                                        this.ValueCode = item.ID;
                                        this.ValueName = item.Name;
                                        _value = value;
                                        rez = true;
                                    }
                                }
                            }
                            if (!rez) throw new Exception(String.Format(" {0} Устанавливаемое значение {1} находится вне списка возможных значений", this.Name, value));
                        }
                        else
                        {
                            // Without possible values any text is accepted as it is, and ValueCode
                            // and ValueName are left untouched.
                            _value = value;
                        }
                    }
                    else
                    {
                        _value = value;
                    }
                }
                else
                {
                    _value = value;
                }
                // Every assignment that gets this far, including null, marks the node changed so
                // that VirtSave writes it.
                _changed = true;
                NotifyPropertyChanged("Value");
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Если тип значения (Value) объект в базе, то здесь имя объекта ксли это строка, то именем будет строка
        /// </summary>
        private string _valueName;
        [RSavedProperty("", "ValueName")]
        public string ValueName
        {
            get
            {
                return _valueName;
            }
            set
            {
                _valueName = value;
                NotifyPropertyChanged("ValueName");
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Если значение в виде бинарного обьекта, то здесь ссылка на него
        /// </summary>
        private AddInfoBinaryData binValue;
        public AddInfoBinaryData BinValue
        {
            get
            {
                // The getter never returns null: a missing object is replaced by an empty
                // AddInfoBinaryData, which is kept.
                if (binValue == null)
                {
                    binValue = new AddInfoBinaryData();
                }
                return binValue;
            }
            set
            {
                binValue = value;
                // A non-null object refreshes ValueName through ResetBiraty, and also Value when
                // the data is an image or text. After a null assignment the getter creates a fresh
                // empty object on next access.
                if (binValue != null)
                {
                    ResetBiraty();
                }
                NotifyPropertyChanged("BinValue");
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Значения для множественного выбора
        /// </summary>
        private ObservableCollection<object> _values;

        /// <summary>
        /// Значения для множественного выбора
        /// </summary>
        public ObservableCollection<object> Values
        {
            get
            {
                // The collection is created on first access and subscribed at once, so changes
                // made through this getter always update Value.
                if (_values == null)
                {
                    _values = new ObservableCollection<object>();
                    _values.CollectionChanged += _values_CollectionChanged;
                }
                return _values;
            }
            set
            {
                // The old collection is unsubscribed so that its later changes no longer rewrite
                // this node's Value.
                if (_values != null)
                {
                    _values.CollectionChanged -= _values_CollectionChanged;
                }
                _values = value;
                _values.CollectionChanged += _values_CollectionChanged;
                NotifyPropertyChanged("Values");
            }
        }

        void _values_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Binary fields keep the value set through BinValue. For the other fields the joined
            // list is written to _value directly, so the possible-values check in the Value setter
            // does not apply here.
            if (IsBynaryData) return;
            _value = GetValue(Values);
            NotifyPropertyChanged("Value");
            // An entry added or removed is a change of the field, so the save writes it.
            _changed = true;
        }

        /// <summary>
        /// Joins the items' text with ';'. For "1" and "2" the loop builds "1;2;" and TrimEnd
        /// leaves "1;2"; an empty list gives an empty string. Any ';' characters at the end of the
        /// last item are removed as well.
        /// </summary>
        private string GetValue(IList<object> Values)
        {
            string rez = string.Empty;
            foreach (var item in Values)
            {
                rez += item.ToString() + ";";
            }
            return rez.TrimEnd(';');
        }

        /// <summary>\
        /// Выставляет изображение и имя в значение вывода
        /// </summary>
        public void ResetBiraty()
        {
            // When the data is both image and text, the text assignment runs last and its string
            // becomes the final Value. Each assignment goes through the Value setter, so it is
            // checked against PossibleValues and marks the node changed.
            ValueName = BinValue.Name;
            if (BinValue.IsImage)
            {
                IsImage = true;
                Value = BinValue.GetBitmapImage();
            }
            if (BinValue.IsTxt)
            {
                IsTxt = true;
                Value = BinValue.GetString();
            }
        }

        public void Clear()
        {
            // Clearing Values fires the collection handler, which for non-binary fields sets Value
            // to an empty string and marks the node changed. The new empty BinValue then runs
            // ResetBiraty.
            Values.Clear();
            BinValue = new AddInfoBinaryData();
            ValueName = null;
        }

        /// <summary>
        /// Возможные значения для выбора
        /// </summary>
        private ObservableCollection<object> possibleValues = null;

        public ObservableCollection<object> PossibleValues
        {
            get
            {
                // The values are loaded from AddInfoFactory on first use and cached for the life
                // of the node; the factory is not called again.
                if (possibleValues == null)
                {
                    this.possibleValues = AddInfoFactory.GetPossibleValues(this);
                }
                return possibleValues;
            }
        }

        private List<RAddInfo> childItems = new List<RAddInfo>();
        public List<RAddInfo> ChildItems
        {
            get
            {
                return childItems;
            }
            set
            {
                childItems = value;
                NotifyPropertyChanged("ChildItems");
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return BaseRecord.IsReadOnlyCategory;
            }
        }

        private bool isEditableForUser;
        /// <summary>
        /// Признак видимости в зависимости от групп, к которым принадлежит пользователь
        /// </summary>
        public bool IsVisible
        {
            get
            {
                // When no group is selected, or its GroupID is zero or less, every node is
                // visible. Otherwise only nodes whose record belongs to that group are visible.
                if (SelectedGroup == null || SelectedGroup.GroupID <= 0) return true;
                else return BaseRecord.Group == SelectedGroup;
            }
        }

        private AddInfoCategoryGroupItem selectedGroup;
        public AddInfoCategoryGroupItem SelectedGroup
        {
            get
            {
                return selectedGroup;
            }
            set
            {
                // The group is pushed down the whole subtree before IsVisible is announced, so
                // every descendant recomputes its visibility against the same group.
                selectedGroup = value;
                NotifyPropertyChanged("SelectedGroup");
                foreach (var item in ChildItems)
                {
                    item.SelectedGroup = selectedGroup;
                }
                NotifyPropertyChanged("IsVisible");
            }
        }

        #endregion

        #region Конструкторы

        /// <summary>
        /// Both references are stored without checks. Name, ValueType, IsReadOnly and the search
        /// methods read BaseRecord, so it must be set.
        /// </summary>
        public RAddInfo(QUARATOR.Common.RObject baseObject, RAddInfoBaseRecord AddInfoRecord)
        {
            BaseObject = baseObject;
            BaseRecord = AddInfoRecord;
        }

        /// <summary>
        /// Builds a bare RObject with an empty name and lets AddInfoFactory.MadeTree attach the
        /// tree; the root node comes back through that object's AddInfo property.
        /// </summary>
        public static RAddInfo GetAddInfo(decimal ObjectID, long TypeID)
        {
            QUARATOR.Common.RObject bo = new QUARATOR.Common.RObject(ObjectID, TypeID, "");
            AddInfoFactory.MadeTree(bo);
            return bo.AddInfo;
        }

        /// <summary>
        /// Reads one stored value through the factory without building the tree. RecordNumber and
        /// ParentRecordNumber default to 0.
        /// </summary>
        public static object GetValue(decimal ObjectID, decimal TypeID, decimal Incd, decimal RecordNumber = 0, decimal ParentRecordNumber = 0)
        {
            AddInfoValueRecord rez = AddInfoFactory.GetValueRecord(ObjectID, TypeID, Incd, RecordNumber, ParentRecordNumber);
            return rez.Value;
        }

        #endregion

        #region Реализация интерфейса ICustomTypeDescriptor

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        private PropertyDescriptorCollection props = null;
        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The collection is built once and cached. The reflected public properties of the
            // runtime type come first. Each direct child is then added twice, once under its Name
            // and once under its CategoryID text, so both GetValue("Color") and GetValue("15") can
            // reach a child. Children added after the first call do not change the result, and
            // neither does the attributes argument.
            if (props == null)
            {
                props = new PropertyDescriptorCollection(null);
                Type objType = GetType();
                PropertyInfo[] pi = objType.GetProperties();
                foreach (PropertyInfo p in pi)
                {
                    props.Add(new RPropertyDescriptor(p));
                }

                foreach (var item in ChildItems)
                {
                    AddProperty(item.Name, typeof(RAddInfo), item);
                    AddProperty(item.BaseRecord.CategoryID.ToString(), typeof(RAddInfo), item);
                }

            }

            return props;
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        public PropertyDescriptor GetProperty(string Name)
        {
            PropertyDescriptorCollection pc = GetProperties();
            // The lookup is case-sensitive, and this method throws rather than returning null when
            // no property of that name exists.
            PropertyDescriptor rez = pc.Find(Name, false);
            if (rez == null) throw new Exception("Не найдено свойство \"" + Name + "\"");
            return rez;
        }

        public void SetValue(string Name, object value)
        {
            PropertyDescriptor pd = GetProperty(Name);
            pd.SetValue(this, value);
        }

        public object GetValue(string Name)
        {
            PropertyDescriptor pd = GetProperty(Name);
            return pd.GetValue(this);
        }

        public void AddProperty(string name, Type type)
        {
            AddProperty(name, type, null);
        }

        /// <summary>
        /// Adds to the cached collection, so GetProperties must have run first for props to exist.
        /// </summary>
        public void AddProperty(string name, Type type, object Value)
        {
            PropertyDescriptor rec = new RPropertyDescriptor(name, type, Value);
            this.props.Add(rec);
        }

        #endregion

        public override bool NeedToSave
        {
            get
            {
                // A node needs saving when the base class says so or when any child does. Children
                // are checked recursively through this same property, and the loop stops at the
                // first child that needs saving.
                bool rez = base.NeedToSave;
                if (!rez)
                {
                    foreach (var item in ChildItems)
                    {
                        rez = item.NeedToSave;
                        if (rez) break;
                    }
                }
                return rez;
            }
        }


        internal void SetBeginValue()
        {
            this.SavedPropColl.SetDinProp(this);
        }

        protected override void VirtSave(QUARATOR.Common.IRSaveProvider pConnection)
        {
            if (this._changed)
            {
                // For non-binary fields the stored text is Value.ToString(), or an empty string
                // when Value is null.
                string value = string.Empty;
                if (!IsBynaryData)
                {
                    if (this.Value != null)
                    {
                        value = Value.ToString();
                    }
                }
                else
                {
                    // Binary fields store their display name as the text. The bytes go first
                    // through their own adapter, and the code it returns replaces ValueCode before
                    // the main save runs, so the main record is written with the new code.
                    value = ValueName;
                    bool IsDropedOld = false;
                    // Only a ValueCode of exactly 0 sets the flag passed to the binary adapter;
                    // null or any other code leaves it false.
                    if (ValueCode == 0 && ValueCode != null)
                    {
                        IsDropedOld = true;
                    }
                    byte[] bytes = BinValue.ByteArray;
                    SaveAddInfoBinaryDataAdaprter saveBinDataAdapt = new SaveAddInfoBinaryDataAdaprter(bytes, ValueCode, IsDropedOld);
                    saveBinDataAdapt.Execute(pConnection);
                    ValueCode = saveBinDataAdapt.ValueCode;
                }
                SaveAddInfoAdaprter saveAdapt = new SaveAddInfoAdaprter(this, value);
                saveAdapt.Execute(pConnection);
                // The factory is asked to reset this node's values once the record has been
                // written.
                AddInfoFactory.ResetValues(this);
            }
            // Children are saved after the parent whether or not the parent itself changed; each
            // child checks its own flag.
            foreach (RAddInfo item in this.childItems)
            {
                item.Save(pConnection);
            }
        }

        /// <summary>
        /// Установка значения по индентификатору категории
        /// Метод может кинуть исключение если по идентификатору не будет найдена категория
        /// </summary>
        /// <param name="categoryId">ID(ADD_INFO_TYPE_FIELDS) категории инфострктуры, которая должна быть изменена</param>
        /// <param name="value">Значение, присваиваеммое категории</param>
        public void SetValue(decimal categoryId, Object value)
        {
            // The search starts at this node, so the node's own category can also be set this way.
            // A missing category throws instead of being ignored.
            RAddInfo item = Find(categoryId);
            if (item == null)
            {
                throw new Exception($"У объекта с TypeId=\"{ObjectTypeID}\" нет категории " +
                                    $"доп. информации \"{categoryId}\" (или эта категория имеет множественный выбор)");
            }
            item.Value = value;
        }

        protected override bool IsChanged()
        {
            // A local value change counts even when the base class reports no change.
            if (this._changed) return true;
            return base.IsChanged();
        }

        #region Методы

        /// <summary>
        /// осуществляет поиск заданной строки доп. инфы рекурсивно
        /// по всем ветвям
        /// </summary>
        /// <param name="CategoryId"></param>
        /// <returns></returns>
        public RAddInfo Find(decimal categoryId)
        {
            RAddInfo rez = null;
            // The search is depth-first: this node first, then each child subtree in list order.
            // The first match is returned.
            if (categoryId == BaseRecord.CategoryID) rez = this;
            if (rez == null)
            {
                foreach (RAddInfo item in this.ChildItems)
                {
                    rez = item.Find(categoryId);
                    if (rez != null) break;
                }
            }
            return rez;
        }

        public RAddInfo FindByConstantName(string ConstantName)
        {
            // Unlike Find, this method never compares the node itself; only descendants are
            // searched, each child before its own children.
            foreach (RAddInfo item in this.ChildItems)
            {
                if (item.BaseRecord.ConstantName == ConstantName)
                    return (item);
                RAddInfo rez1 = item.FindByConstantName(ConstantName);
                if (rez1 != null) return rez1;
            }
            return null;
        }

        public RAddInfo FindByName(string Name)
        {
            // Uses the same pre-order search over descendants as FindByConstantName, but matches
            // the record name exactly.
            foreach (RAddInfo item in this.ChildItems)
            {
                if (item.BaseRecord.Name == Name)
                    return (item);
                RAddInfo rez1 = item.FindByName(Name);
                if (rez1 != null) return rez1;
            }
            return null;
        }

        public override string ToString()
        {
            // Shows the category ID, the name and the number of direct children, for example "(15)
            // Color count=0".
            return $"({this.BaseRecord.CategoryID}) {Name} count={this.childItems.Count}";
        }
        #endregion



        private bool _changed;
        #region ISelectableItem Members

        private bool isSelected;
        private bool isExpanded;

        #endregion ISelectableItem Members

    }
}

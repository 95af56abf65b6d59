/*
 * Holds a list of AIPossibleValue items that can be used three ways: as a single value read or
 * written as text or as its first item, as a whole list parsed from or joined into a
 * semicolon-delimited string, or as a list of possible values for a category. PossibleValues adds
 * the object, type and category ids that its read attributes bind as procedure parameters. It can
 * first take in previously stored values through PreviousLoad and then merge a supplied list
 * through Load(PossibleValues). Whichever Load call runs first marks it loaded, so later Load
 * calls do nothing. RPropertyDescriptor exposes a named value either through a reflected property
 * or as a value it holds itself. AddInfoValueRecord pairs saved column names with its properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Data;

using QUARATOR.Common;
using QUARATOR.Database;

namespace QUARATOR.AddInfo
{

    // This class serves two purposes
    // First, for single valued lists which are stored as a string the ListValues can
    // be set from the string.
    // Second, for multi valued lists the ListValue can be set to an existing RPossibleValue
    // in which case it has to be an already loaded list from the PossibleValues class
    [RReadCollection("")]
    public class AddInfoList : RBaseObjectCollection<AIPossibleValue>
    {
        /// <summary>
        /// ParseFromString splits on this character, while MakeString appends a literal ";", so the
        /// two must stay the same for a string to round-trip.
        /// </summary>
        public static readonly char[] ValueDelimiter = ";".ToCharArray();

        // This is for single value list
        public string Text
        {
            get
            {
                return Get();
            }
            set
            {
                Set(value);
            }
        }
        /// <summary>
        /// Reads the first item, or null when the list is empty; writing goes through Set, which
        /// leaves exactly one item.
        /// </summary>
        public AIPossibleValue ListValue
        {
            get
            {
                return GetFirst;
            }
            set
            {
                Set(value);
            }
        }

        /// <summary>
        /// The getter returns this same instance, not a copy; the setter copies the items of the
        /// given list into this one.
        /// </summary>
        public AddInfoList List
        {
            get
            {
                return this;
            }
            set
            {
                Set(value);
            }
        }

        public AddInfoList()
        {
            Clear();
        }
        public AddInfoList(string text) : this()
        {
            Text = text;
        }
        // AIPossibleValue should be from RPossibleValues
        public AddInfoList(AIPossibleValue listVal) : this()
        {
            ListValue = listVal;
        }

        // AddInfoList is an actual list
        public AddInfoList(AddInfoList list) : this()
        {
            Clone(list);
        }
        // isList and text can be used to set a single or multi value list from
        // a string
        public AddInfoList(string text, bool isList) : this()
        {
            if (isList)
            {
                ParseFromString(text);
            }
            else
            {
                Text = text;
            }
        }
        /// <summary>
        /// Adds the same AIPossibleValue instances as the source, so both lists share item objects
        /// and a change to an item shows in both.
        /// </summary>
        public void Clone(AddInfoList list)
        {
            Clear();
            foreach (AIPossibleValue val in list)
            {
                this.Add(val);
            }
        }
        /// <summary>
        /// A linear search that returns the first item whose CompareTo gives 0, or null when none
        /// matches.
        /// </summary>
        public AIPossibleValue Find(AIPossibleValue val)
        {
            AIPossibleValue ret = null;
            foreach (AIPossibleValue item in Items)
            {
                if (item.CompareTo(val) == 0)
                {
                    ret = item;
                    break;
                }
            }
            return ret;
        }
        // For VALUES
        public void ParseFromString(string value)
        {
            Clear();

            if (value.CompareTo("") != 0)
            {
                string[] values = value.Split(ValueDelimiter);
                foreach (string val in values)
                {
                    this.Add(new AIPossibleValue(val, val,ListValueFlag.Default));
                }
            }
        }
        // For VALUES
        public string MakeString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (AIPossibleValue val in this.Items)
            {
                sb.Append(val.Name + ";");
            }
            string ret = sb.ToString();
            ret = ret.Trim(new char[] { ';' });
            return ret;
        }

        public AIPossibleValue GetFirst
        {
            get
            {
                if (Count > 0)
                {
                    return Items.First();
                }
                return null;
            }
        }
        #region INTERNALS

        // For single value lists
        internal void Set(AIPossibleValue value)
        {
            // Exactly one item is replaced in place. With zero or several items the list is
            // cleared first, so after the call it always holds just this value.
            if (Count == 1)
            {
                SetItem(0, value);
            }
            else
            {
                Clear();
                this.Add(value);
            }
        }
        internal void Set(AddInfoList value)
        {
            Clone(value);
        }
        // For single value lists
        private string Get()
        {
            // Returns the first item's Name or "" when empty, so an empty list and a single item
            // with an empty name read the same.
            AIPossibleValue val = GetFirst;
            if (val != null)
            {
                return val.Name;
            }
            return "";
        }
        private void Set(string value)
        {
            if (Count == 1)
            {
                // Text-set values use ListValueFlag.None, whereas ParseFromString creates items
                // with ListValueFlag.Default.
                SetItem(0, new AIPossibleValue(value, value, ListValueFlag.None));
            }
            else
            {
                Clear();
                this.Add(new AIPossibleValue(value, value, ListValueFlag.None));
            }
        }
        #endregion

        public AIPossibleValue CalculateValue
        {
            get
            {
                // Returns the first item flagged Calculate, or null when there is none.
                AIPossibleValue cal = null;
                foreach (AIPossibleValue val in Items)
                {
                    if (val.ValueFlag == ListValueFlag.Calculate)
                    {
                        cal = val;
                        break;
                    }
                }
                return cal;
            }
        }
        
        public override string ToString()
        {
            return MakeString();
        }
    }
}
namespace QUARATOR.AddInfo
{
    /// <summary>
    /// The class attribute names the read procedure, and the three property attributes name the
    /// parameters filled from ObjectTypeID, ObjectID and CategoryID.
    /// </summary>
    [RReadCollection("AddInfo.GetB94ListCursor", Method = RReadMethod.Procedure)]
    public class PossibleValues : AddInfoList
    {
        [RServiceProperty("p_MBST")]
        public decimal ObjectTypeID { get; set; }
        [RServiceProperty("p_MBID")]
        public decimal ObjectID { get; set; }
        [RServiceProperty("p_INCD")]
        public decimal CategoryID { get; set; }

        /// <summary>
        /// Only the RAddInfo constructor sets this, and Load() dereferences Category.BaseRecord, so
        /// Load() needs an instance built from a category.
        /// </summary>
        public RAddInfo Category;

        // If we were given a list with values in it, then ...
        // IsPreviousLoad is true
        public bool IsPreviousLoad{ get; private set;}

        public bool IsLoadList { get; private set; }

        public PossibleValues(decimal ObjectTypeID, decimal ObjectID, decimal CategoryID)
        {
            this.ObjectTypeID = ObjectTypeID;
            this.ObjectID = ObjectID;
            this.CategoryID = CategoryID;
            IsLoadList = false;
            IsPreviousLoad = false;
        }
        public PossibleValues(RAddInfo category)
        {
            Category = category;
            ObjectTypeID = Category.BaseRecord.ObjectTypeID;
            ObjectID = Category.ObjectID;
            // CategoryID is cast to decimal here, while the other two ids are assigned directly.
            CategoryID = (decimal)Category.BaseRecord.CategoryID;
            IsLoadList = false;
            IsPreviousLoad = false;
        }

        // If given list has items in it. Always the ListValue from RBaseRecord.Text
        // Remember them.
        public void PreviousLoad(AddInfoList list)
        {
            // IsPreviousLoad is set only when the copied list is non-empty, and nothing here sets
            // it back to false.
            Clone(list);
            if (Count > 0)
            {
                IsPreviousLoad = true;
            }
        }
        public void Load()
        {//VALUES
            // Runs only once: after base.Load the category's calculated default value, if it has
            // one, is appended, and IsLoadList then blocks any repeat.
            if (!IsLoadList)

            {
                base.Load();

                if (Category.BaseRecord.IsCalculateDefault)
                {
                    Add(Category.BaseRecord.GetCalculateDefaultValue());
                }

                IsLoadList = true; 
            }
        }
        /// <summary>
        /// If values were loaded before, each incoming item that matches an existing one by
        /// CompareTo updates that item through Clone, and the rest are appended. For example,
        /// existing {A} and incoming {A', B} leave A updated and B added, for two items. Without a
        /// previous load every item is simply appended.
        /// </summary>
        public void Load(PossibleValues adddList)
        {
            // First check if it had not already happened
            if (!IsLoadList)
            {
                AIPossibleValue found;
                foreach (AIPossibleValue item in adddList)
                {
                    if (IsPreviousLoad)
                    {
                        found = Find(item);
                        if (found != null)
                        {
                            found.Clone(item);
                        }
                        else
                        {
                            Add(item);
                        }
                    }
                    else
                    {
                        Add(item);
                    }
                }
                IsLoadList = true; 
            }
        }
    }
}
namespace QUARATOR.AddInfo
{
    // Summary:
    //     System.ComponentModel.PropertyDescriptor for RAddInfo, used for the ResultObject.
    public class RPropertyDescriptor : System.ComponentModel.PropertyDescriptor
    {
        /// <summary>
        /// _prop is null for descriptors built from name, type and value; such descriptors keep
        /// their value in _value instead.
        /// </summary>
        private System.Type _type;

        private object _value;

        private System.Reflection.PropertyInfo _prop;


        public object Value
        {
            get { return _value; }
        }

        public RPropertyDescriptor(string name, System.Type type, object Value)
            : base(name, null)
        {
            _type = type;
            _value = Value;
        }

        public RPropertyDescriptor(System.Reflection.PropertyInfo prop)
            : base(prop.Name, null)
        {
            _type = prop.PropertyType;
            _prop = prop;
        }

        /// <summary>
        /// Two descriptors are equal when their Names are equal; type and value are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            var d = obj as RPropertyDescriptor;
            if (d != null)
        {
                if (d.Name.Equals(this.Name))
            {
                    return true;
                }
            }
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool IsReadOnly
        {
            get
            {
                // Only a reflected property without a setter is read-only; value-held descriptors
                // are always writable.
                if (_prop != null && !_prop.CanWrite)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Empty on purpose, consistent with CanResetValue returning false.
        /// </summary>
        public override void ResetValue(object component)
        {

        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }

        public override Type ComponentType
        {
            // Reports the descriptor's own type rather than the type of the component it reads
            // from.
            get { return typeof(RPropertyDescriptor); }
        }

        public override Type PropertyType
        {
            get { return _type; }
        }

        public override object GetValue(object component)
        {
            // In reflection mode the value is read from the given component. In value mode the
            // component is ignored, so every component sees the same stored value.
            if (_prop != null)
            {
                return _prop.GetValue(component, null);
            }

            return _value;
        }

        public override void SetValue(object component, object value)
        {
            if (_prop != null)
            {
                _prop.SetValue(component, value, null);
            }
            else
            {
                _value = value;
            }

            // An RAddInfo component is notified through NotifyPropertyChanged with this
            // descriptor's name. Any other component raises the descriptor's ValueChanged handlers
            // instead.
            var ai = component as RAddInfo;
            if (ai != null)
            {
                ai.NotifyPropertyChanged(this.Name);
            }
            else
            {
                OnValueChanged(component, EventArgs.Empty);
            }
        }
    }
}

namespace QUARATOR.AddInfo
{
    /// <summary>
    /// Each attribute pairs a saved column name with the name of the property that holds it.
    /// </summary>
    [RSavedClassProperty("B88MBID", "ObjectID")]
    [RSavedClassProperty("B88MCOD", "ValueCode")]
    [RSavedClassProperty("B88MBST", "ObjectTypeID")]
    [RSavedClassProperty("B88INCD", "CategoryID")]
    [RSavedClassProperty("B88RECN", "RecordNumber")]
    [RSavedClassProperty("B88PRCN", "ParentRecordNumber")]
    [RSavedClassProperty("B88INFO", "Value")]
    public class AddInfoValueRecord : RBaseObject
    {
        public decimal ObjectID { get; set; }
        public decimal ObjectTypeID { get; set; }
        public decimal CategoryID { get; set; }
        public decimal RecordNumber { get; set; }
        public decimal ParentRecordNumber { get; set; }
        public String Value { get; set; }
        public decimal ValueCode { get; set; }

        public AddInfoValueRecord()
        {

        }
    }

}

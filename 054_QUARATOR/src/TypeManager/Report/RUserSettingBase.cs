/*
 * Holds a user's saved settings for one object, keyed by a name, a type ID and the user, and
 * persists them as XML in table R12. Entries are sets of named values: unnamed ones form a bounded
 * recent-history list, named ones are replaced by name, and one entry can be marked default.
 * Loading reads the row and rebuilds entries from its XML, while MySave writes them back through a
 * service adapter only after AddSetting has marked them dirty. SettingCollectionView mirrors entry
 * names as menu items by listening to the collection's change events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Globalization;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Collection.Builder;
using QUARATOR.ViewModel.Core;
using System.Collections.Specialized;


namespace QUARATOR.TypeManager.Report
{
    public class RUserSettingBase : RBaseObject
    {
        #region Поля

        private string _unicName;
        private decimal _userId;
        private decimal _savedTypeID;
        private decimal _savedID;
        /// <summary>
        /// Cap on unnamed entries, applied each time AddSetting reaches its trimming step; named
        /// entries are not counted.
        /// </summary>
        private int _maxCount=10;
        private ObservableCollection<IViewModelMenuItem> _settingCollectionView;
        private UserSettingCollection _settingCollection=new UserSettingCollection();
        /// <summary>
        /// Dirty flag: set by AddSetting, cleared after a row is loaded, and checked by MySave and
        /// NeedToSave.
        /// </summary>
        internal bool _needToSave;
        /// <summary>
        /// Raised at the end of every database load, whether or not it succeeded.
        /// </summary>
        public event EventHandler LoadEnded;
        #endregion
        #region Свойства
        public bool Loaded { get; private set; }
        public string UnicName { get { return _unicName; } private set { _unicName = value; } }
        public decimal UserId { get { return _userId; } private set { _userId = value; } }
        public decimal SavedTypeID { get { return _savedTypeID; } private set { _savedTypeID = value; } }
        public decimal SavedID { get { return _savedID; } private set { _savedID = value; } }
        [XmlIgnore]
        public int MaxUnnamedSettingCount
        {
            get
            {
                return _maxCount;
            }
            set
            {
                _maxCount = value;
            }
        }
        public UserSettingCollection SettingCollection
        {
            get
            {
                return _settingCollection;
            }
            set
            {
                // Unsubscribes only when the collection is being set to null; any non-null
                // collection gets the handler attached.
                if (_settingCollection != null && value == null)
                {
                    _settingCollection.CollectionChanged -= SettingCollection_CollectionChanged;
                }
                _settingCollection = value;
                if (_settingCollection != null)
                {
                    _settingCollection.CollectionChanged += SettingCollection_CollectionChanged;
                }
            }
        }
        public ObservableCollection<IViewModelMenuItem> SettingCollectionView
        {
            get
            {
                if (_settingCollectionView == null)
                {
                    _settingCollectionView = new ObservableCollection<IViewModelMenuItem>();
                }
                return _settingCollectionView;
            }
        }
        #endregion
        private void SettingCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Added entries are appended to the view whatever their position in the collection, so
            // an entry inserted at the front appears last; any removal rebuilds the whole view in
            // collection order.
            if (e.NewItems != null)
            {
                foreach (RUserSettingItem U in e.NewItems)
                {
                    this.SettingCollectionView.Add(new RViewModelMenuItem() { Header = U.Name });
                }
            }
            if (e.OldItems != null)
            {
                SettingCollectionView.Clear();
                if (SettingCollection != null)
                {
                    foreach (RUserSettingItem U in SettingCollection)
                    {
                        this.SettingCollectionView.Add(new RViewModelMenuItem() { Header = U.Name });
                    }
                }
            }
        }
        #region Конструкторы
        public RUserSettingBase(string unicName, decimal tupeId, decimal savedID)
        {
            New = false;
            _unicName = unicName;
            _savedTypeID = tupeId;
            _savedID = savedID;
            _userId = REnvironment.Current.User.ID;
            // Both constructors attach the handler to the initial collection here, since the field
            // initializer does not subscribe it.
            _settingCollection.CollectionChanged += SettingCollection_CollectionChanged;
        }

        public RUserSettingBase(string unicName, decimal tupeId)
        {
            New = false;
            _unicName = unicName;
            _savedTypeID = tupeId;
            // Without a saved object ID, -1 is stored, and a user ID of 0 is replaced by the
            // workstation ID, so the settings are keyed by the workstation instead.
            _savedID = -1;
            _userId = REnvironment.Current.User.ID;
            _settingCollection.CollectionChanged += SettingCollection_CollectionChanged;
            if (_userId == 0)
            {
                _userId = REnvironment.Current.Workstation.ID;
            }
        }
        #endregion
        #region Open Function

        
        public void AddSetting(IEnumerable<INamedValue> namedValue)
        {
            // Records an unnamed, non-default entry, as used for recent parameter values.
            AddSetting(string.Empty, namedValue, false, false);
        }
        /// <summary>
        /// Добавит в последние настройки элемент
        /// </summary>
        /// <param name="name"></param>
        /// <param name="namedValue"></param>
        /// <param name="setAsDefault"></param>
        /// <param name="setRunWithOutFilter"></param>
        public void AddSetting(string name,
            IEnumerable<INamedValue> namedValue, bool setAsDefault, bool setRunWithOutFilter)
        {
            // Marked dirty at once, even if the call ends up adding nothing.
            _needToSave = true;
            string tName = null;
            tName = name;
            // An existing entry with the same name is replaced. Unnamed recent entries are kept
            // and trimmed by the count below.
            RUserSettingItem P = FindSetting(tName);
            if (P!=null && !string.IsNullOrEmpty(tName))
                SettingCollection.Remove(P);
           
            if (namedValue != null)
            {
                bool tHasInsertValue = false;
                foreach (INamedValue pvalue in namedValue)
                {
                    // A value counts only when it is non-null and its text is non-empty; one such
                    // value is enough for the whole entry, empty values included, to be stored.
                    if (pvalue.Value != null && !string.IsNullOrEmpty(pvalue.Value.ToString()))
                    {
                        tHasInsertValue = true;
                        break;
                    }
                }
                // When all values are null or empty nothing is added, but a named entry with that
                // name has already been removed above.
                if (!tHasInsertValue)
                    return;
                RUserSettingItem tSetting = new RUserSettingItem() { Name = tName, Default = setAsDefault, RunWithOutFilter = setRunWithOutFilter };
                tSetting.AddRange(namedValue);
                if (setAsDefault)
                {
                    // Clearing the flag on every existing entry first leaves the new entry as the
                    // only default right after insertion.
                    foreach (RUserSettingItem U in SettingCollection)
                    {
                        U.Default = false;
                    }
                }
                // Insertion at the front keeps the newest entry first.
                SettingCollection.Insert(0, tSetting);


            }
            // Walks entries front to back counting only unnamed ones, and every unnamed entry past
            // MaxUnnamedSettingCount is removed. With the default of 10, an eleventh unnamed
            // entry, the oldest, is dropped, while named entries stay wherever they are. This step
            // also runs when namedValue is null.
            int tCount = 0;
            {
                List<RUserSettingItem> tDelItem = new List<RUserSettingItem>();
                foreach (RUserSettingItem U in SettingCollection)
                {
                    if (string.IsNullOrEmpty(U.Name))
                    {
                        tCount++;
                        if (tCount > MaxUnnamedSettingCount)
                        {
                            tDelItem.Add(U);
                        }
                    }
                }
                foreach (RUserSettingItem U in tDelItem)
                {
                    SettingCollection.Remove(U);
                }


            }
        }
        #endregion
        internal void MySave()
        {
            
            // Skips the database entirely unless AddSetting has changed something since the last
            // load.
            if (!_needToSave)
            {
                return;
            }
            
            IRSaveProvider tProvider = REnvironment.Current.SaveProviderPool.GetProvider();
            bool tHasTransaction = false;
            // Opens a transaction only when none is active and commits only the one it opened, so
            // a caller's outer transaction stays in the caller's hands.
            if (!tProvider.IsTransactionActive)
            {
                tProvider.BeginTransaction(null);
                tHasTransaction = true;
            }
            Save(tProvider);
            if (tHasTransaction)
            {
                tProvider.Commit();
            }
        }

        #region RBaseObject Members

        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            // Writes one Setting element per entry, with Name, Default and RunWithOutFilter
            // attributes, and one SettingValue per value carrying its name, its runtime type's
            // full name and its ToString text. A null value gets neither a Type attribute nor
            // text.
            XmlElement collElem = parent.OwnerDocument.CreateElement("SettingCollection");
            foreach (RUserSettingItem U in SettingCollection)
            {
                XmlElement tSettingElem = parent.OwnerDocument.CreateElement("Setting");                
                XMLHelper.SetOrCreateAttr(tSettingElem, "Name", U.Name);
                XMLHelper.SetOrCreateAttr(tSettingElem, "Default", U.Default.ToString());
                XMLHelper.SetOrCreateAttr(tSettingElem, "RunWithOutFilter", U.RunWithOutFilter.ToString());
                foreach (INamedValue p in U)
                {
                    XmlElement tValueElem = parent.OwnerDocument.CreateElement("SettingValue");
                    XMLHelper.SetOrCreateAttr(tValueElem, "Name", p.Name);
                    if (p.Value != null)
                    {
                        XMLHelper.SetOrCreateAttr(tValueElem, "Type", p.Value.GetType().FullName);
                        tValueElem.InnerText = p.Value.ToString();
                    }
                    tSettingElem.AppendChild(tValueElem);
                }
                collElem.AppendChild(tSettingElem);
            }
            parent.AppendChild(collElem);
            // Returns parent, not the new collection element.
            return parent;


        }

        protected override void VirtLoadFromXML(XmlNode parent)
        {
            // Entries are appended to whatever SettingCollection already holds, and each Add also
            // updates SettingCollectionView through the change handler.
            LoadPropertiesFromXml(parent, false);
            XmlNode collNode = parent.SelectSingleNode("SettingCollection");
            if (collNode != null)
            {
                foreach (XmlNode U in collNode.ChildNodes)
                {
                    RUserSettingItem tSetting=new RUserSettingItem();
                    tSetting.Name = XMLHelper.GetAttrSafety(U, "Name");
                    string tRunWithOutFilter=XMLHelper.GetAttrSafety(U, "RunWithOutFilter");
                    // A missing or blank flag attribute leaves the item's default; non-boolean
                    // text makes Convert.ToBoolean throw.
                    if (!string.IsNullOrWhiteSpace(tRunWithOutFilter))
                    {
                        tSetting.RunWithOutFilter=Convert.ToBoolean(tRunWithOutFilter);
                    }
                    string tDefault = XMLHelper.GetAttrSafety(U, "Default");
                    if (!string.IsNullOrWhiteSpace(tDefault))
                    {
                        tSetting.Default = Convert.ToBoolean(tDefault);
                    }
                    foreach (XmlNode P in U.ChildNodes)
                    {
                        string tValueName = XMLHelper.GetAttrSafety(P, "Name");
                        string tValueType = XMLHelper.GetAttrSafety(P, "Type");
                        string tValue = P.InnerText;

                        object tRealValue = tValue;
                        // Type.GetType with a full name alone finds only types in the calling
                        // assembly or the core library; any other type, or an unresolved name,
                        // leaves the value as its raw string.
                        Type tType = Type.GetType(tValueType);
                        if (tType != null)
                        {

                            //TypeConverter.ConvertFromString как то неправильно преобразует даты
                            if (tType == typeof(DateTime))
                            {
                                // Dates are parsed with DateTime.TryParse in the current culture,
                                // and text that fails to parse stays a string.
                                DateTime tDate;
                                if (DateTime.TryParse(tValue, out tDate))
                                {
                                    tRealValue = tDate;
                                }
                            }
                            else
                            {
                                TypeConverter tConvertor = TypeDescriptor.GetConverter(tType);
                                // Other types are converted with the current culture, matching
                                // the value's own ToString() used when saving.
                                tRealValue = tConvertor.ConvertFromString(null, CultureInfo.CurrentCulture, tValue);
                            }
                        }
                        tSetting.Add(new NamedValue(tRealValue, tValueName));
                    }
                    SettingCollection.Add(tSetting);
                }
            }
        }

        protected override void VirtSave(IRSaveProvider provider)
        {
            SaveUserSettingsAdapter A = new SaveUserSettingsAdapter(this);
            try
            {
                // Exceptions thrown by the service call are written to the protocol and not
                // rethrown; the adapter is built, and the XML serialised, before the try block.
                A.Execute(provider);
            }
            catch (Exception e)
            {
                REnvironment.Current.Protocol.PutExceptionMessage(e);
            }
        }

        /// <summary>
        /// Sends the user, the settings name, the object type and ID, the current workstation and
        /// the full XML of the settings, as a CLOB, to the named save service.
        /// </summary>
        [RServiceName("report_manager_xml.Save_User_Settings", AutoAddErrorParam = false)]
        internal class SaveUserSettingsAdapter : RExecServiceAdapter
        {
            [RServiceProperty("UserId")]
            public decimal UserId { get; private set; }
            [RServiceProperty("Name")]
            public string Name { get; private set; }
            [RServiceProperty("CXML", DbParameterType.Clob)]
            public string XML { get; private set; }
            [RServiceProperty("Workstation")]
            public decimal Workstation { get; private set; }

            [RServiceProperty("SavedTypeID")]
            public decimal SavedTypeID { get; private set; }

            [RServiceProperty("SavedID")]
            public decimal SavedID { get; private set; }
            public SaveUserSettingsAdapter(RUserSettingBase userSettingBase)
            {
                UserId = userSettingBase.UserId;
                Name = userSettingBase.UnicName;
                SavedTypeID = userSettingBase.SavedTypeID;
                SavedID = userSettingBase.SavedID;
                Workstation = REnvironment.Current.Workstation.ID;
                // The settings are serialised under a single root element, and the document's
                // inner XML is what is sent.
                XmlDocument doc = new System.Xml.XmlDocument();
                doc.CreateElement("root");
                doc.AppendChild(doc.CreateElement("root"));
                userSettingBase.AppendToXML(doc.DocumentElement);
                XML = doc.InnerXml;
            }
        }

        protected override void VirtLoad(IRSaveProvider provider)
        {
            
            
            try
            {
                // Only the user, name and type filter the row; SavedID appears in the debug
                // messages but not in the query. Only the first matching row, if any, is loaded.
                string tCommand = "Select * from R12 where R12EMID=:UserId and R12GUID=:NAME and R12OBTP=:SavedTypeID ";
                RBaseCommand cmd = new RBaseCommand(tCommand);
                // A user ID of 0 is replaced by the workstation ID, matching the fallback in the
                // two-argument constructor.
                cmd.Parameters.Add("UserId", UserId == 0 ? REnvironment.Current.Workstation.ID : UserId);
                cmd.Parameters.Add("NAME", UnicName);
                cmd.Parameters.Add("SavedTypeID", SavedTypeID);
                using (System.Data.IDataReader tRdr = provider.ExecuteReader(cmd.SQL, cmd.Parameters))
                {
                    if (tRdr.Read())
                    {

                        VirtLoad(tRdr);
                        REnvironment.Current.Protocol.PutDebugMessage(string.Format("Загружена настройка unicName={0} typeId={1} savedId={2} Workstation.ID={3} UserId={4}",
                                                       UnicName, SavedTypeID, _savedID, REnvironment.Current.Workstation.ID, this.UserId));
                    }
                    else
                    {
                        REnvironment.Current.Protocol.PutDebugMessage(string.Format("Нет настройки unicName={0} typeId={1} savedId={2} Workstation.ID={3} UserId={4}",
                                            UnicName, SavedTypeID, _savedID, REnvironment.Current.Workstation.ID, this.UserId));
                    }
                }
            }
            catch (Exception e)
            {
                // Load errors are logged and swallowed, and the entries stay as they were.
                REnvironment.Current.Protocol.PutExceptionMessage(new Exception("Ошибка загрузки " , e));
            }
            // LoadEnded fires and Loaded becomes true whether a row was found, missing, or the
            // load failed.
            if (LoadEnded != null)
            {
                LoadEnded(this, EventArgs.Empty);
            }
            Loaded = true;
            
        }
        protected override void VirtLoad(System.Data.IDataRecord rec)
        {
            object o = rec["R12CXML"];
            if (o != DBNull.Value)
            {
                string tXml = Convert.ToString(o);
                System.Xml.XmlDocument tDoc = new System.Xml.XmlDocument();
                // With no resolver, external entities and DTDs referenced by the stored XML are
                // not fetched.
                tDoc.XmlResolver = null;
                tDoc.LoadXml(tXml);
                LoadFromXML(tDoc.DocumentElement);
            }
            // Cleared even when the XML column is empty, so a freshly loaded object is not written
            // back until AddSetting runs.
            _needToSave = false;
        }
        public override bool NeedToSave
        {
            get
            {
                return _needToSave;
            }
        }
        #endregion
        /// <summary>
        /// Returns the first entry whose name equals parName exactly, or null; Exist uses the same
        /// comparison and reports only whether one was found.
        /// </summary>
        public RUserSettingItem FindSetting(string parName)
        {
            foreach (RUserSettingItem U in SettingCollection)
            {
                if (U.Name == parName)
                    return U;
            }
            return null;
        }
        public bool Exist(string parName)
        {
            foreach (RUserSettingItem U in SettingCollection)
            {
                if (U.Name == parName)
                    return true;
            }
            return false;
        }
    }
}

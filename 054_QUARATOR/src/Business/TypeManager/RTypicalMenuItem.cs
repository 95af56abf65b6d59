/*
 * Represents one entry in a tree of menu items that is loaded, saved and deleted through the
 * MENU_MANAGER stored procedures declared in its attributes, and can also be rebuilt from XML.
 * Persisted getters call CheckLoad so an existing item is loaded on first read, while setters only
 * write the backing fields. An optional execution profile is created or fetched on first access,
 * saved before the item's own save so its ID can travel with the item, and deleted before the item
 * is deleted. VirtMerge clones a source item into this one by matching children on both ID and
 * OrdinalNumber, flagging the unmatched ones deleted, inserting new copies and then reordering by
 * OrdinalNumber. Small recursive helpers walk ChildrenItems to spread a MenuID, flag a subtree
 * deleted or find a descendant by ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Core;
using System.Xaml;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.TypeManager.Reglament;
using System.Xml.Serialization;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// The attributes bind load, delete and save to the MENU_MANAGER procedures and map ID to
    /// p_MenuItemID on load and to p_nITID on save, where it is InputOutput so the save procedure
    /// can pass a value back in that parameter; the hierarchy attribute names this class's
    /// ChildrenItems, OrdinalNumber, ParentItemID, MenuID and MenuType properties.
    /// </summary>
    [RLoadProcedure("MENU_MANAGER.GetMenuItem", ThisOnly = true)]
    [RDeleteProcedure("MENU_MANAGER.DeleteMenuItem", ThisOnly = true)]
    [RSavedClassProperty("p_MenuItemID", "p_nITID", "ID", LoadOraType = Common.DbParameterType.ftInteger, LoadDirection = ParameterDirection.Input, SavedOraType = Common.DbParameterType.ftInteger, SavedDirection = ParameterDirection.InputOutput)]
    [RSavedClassProperty("N13NAME", "p_nNAME", "Name")]
    [RSavedClassProperty("", "p_nNew", "New")]
    [RSavedProcedure("MENU_MANAGER.SaveMenuItem", ThisOnly = true)]
    [XmlRoot(ElementName = "MenuItem")]
    [XmlType("MenuItem")]
    [RHierarchicalItemProperties("ChildrenItems", "OrdinalNumber", "ParentItemID", "MenuID", "MenuType")]
    public class RTypicalMenuItem : RHierarchicalObject, IOverloadedObject
    {
        #region Fields

        /// <summary>
        /// Backs NameImage; loaded from column N13NIMG, with a null column read as an empty string.
        /// </summary>
        private string m_imageName;
        /// <summary>
        /// Set by VirtLoad to OperationID when MenuType is 1 and to the tooltip text otherwise; it
        /// is not saved and not serialized.
        /// </summary>
        private object m_TagObject;
        /// <summary>
        /// Сочетание клавишь
        /// </summary>
        private string m_sHotKey;
        /// <summary>
        /// Порядковый номер
        /// </summary>
        private decimal m_nOrdinalNumber;
        /// <summary>
        /// ID родительского элемента
        /// </summary>
        private decimal m_nParentItemID;
        /// <summary>
        /// Идентификатор объекта привязки
        /// </summary>
        private decimal m_nOperationID;
        /// <summary>
        /// Тип меню
        /// </summary>
        private decimal m_nMenuID;
        /// <summary>
        /// Backs MenuType; VirtLoad reads it without a DBNull check, so the N13MNMD column must
        /// hold a value.
        /// </summary>
        private decimal m_nMenuType;
        /// <summary>
        /// Индекс картинки
        /// </summary>
        private decimal m_nPictureIndex;
        /// <summary>
        /// Параметры
        /// </summary>
        private string m_sParameters;
        /// <summary>
        /// Подсказка
        /// </summary>
        private string m_sToolTip;
        /// <summary>
        /// Флаги
        /// </summary>
        private decimal m_nFlags;
        /// <summary>
        /// Уровень вложенности
        /// </summary>
        private int m_nLevel;
        /// <summary>
        /// Only stored and returned through the IsSaveCopyMode override; Initialize resets it to
        /// false.
        /// </summary>
        private bool m_IsSaveCopyMode;
        /// <summary>
        /// Tree-view state for IsSelected; not persisted and excluded from XML.
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// Tree-view state for IsExpanded; the setter keeps it false for a leaf.
        /// </summary>
        private bool isExpanded;
        /// <summary>
        /// Child items of this entry; Initialize creates an empty collection, and VirtLoadFromXML
        /// replaces it when the XML has a ChildrenItems element.
        /// </summary>
        private RTypicalMenuItems m_ChildrenItems;

        #endregion Fields

        #region Construcor
        /// <summary>
        /// Конструктор
        /// </summary>
        public RTypicalMenuItem()
        {
        }

        /// <summary>
        /// Конструктор для доступа к существующему элементу меню
        /// </summary>
        /// <param name="id">ID объекта меню</param>
        public RTypicalMenuItem(decimal id)
            : base(id)
        {
            // Assigns the ID through the property as well as passing it to the base constructor.
            this.ID = id;

        }

        #endregion Constructor

        #region Others

        /// <summary>
        /// Устанавливает значения свойств по-умолчанию
        /// </summary>
        protected override void Initialize()
        {
            // Base defaults are applied first, then this class's own defaults for every menu
            // field.
            base.Initialize();

            this.m_sHotKey = string.Empty;
            this.m_nOrdinalNumber = 0;
            this.m_nParentItemID = 0;
            this.m_nOperationID = 0;
            this.m_nMenuID = 0;
            this.m_nMenuType = 0;
            // A fresh item has picture index -1, whereas VirtLoad turns a null N13PICT column into
            // 0, so the two paths give different values for "no picture".
            this.m_nPictureIndex = -1;
            this.m_sParameters = string.Empty;
            this.m_sToolTip = string.Empty;
            this.m_nFlags = 0;
            // Creating the collection here gives IsLeaf, IsExpanded and the recursive helpers a
            // collection to walk on a freshly initialized item.
            m_ChildrenItems = new RTypicalMenuItems();
            m_imageName = string.Empty;
            this.m_IsSaveCopyMode = false;
        }

        #endregion Others

        #region Properties

        [XmlElement("ParentItemID", Order = 1)]
        [RSavedProperty("N13PRID", "p_nPRID", LoadDirection = ParameterDirection.Output)]
        public decimal ParentItemID
        {
            get
            {
                // Like every persisted getter in this class, this loads the item on first read if
                // needed; the setter below skips that and writes the field directly.
                CheckLoad();
                return m_nParentItemID;
            }
            set
            {
                m_nParentItemID = value;
            }
        }

        [XmlElement("NameImage", Order = 2)]
        [RSavedProperty("N13NIMG", "p_nNIMG", LoadDirection = ParameterDirection.Output)]
        public string NameImage
        {
            get
            {
                CheckLoad();
                // Returns the image name, which is loaded from N13NIMG and saved through p_nNIMG.
                return m_imageName;

            }
            set
            {
                m_imageName = value;
            }
        }

        [XmlElement("MenuType", Order = 3)]
        [RSavedProperty("N13MNMD", "p_nMNMD", LoadDirection = ParameterDirection.Output)]
        public decimal MenuType
        {
            get
            {
                CheckLoad();
                // The value 1 makes VirtLoad use OperationID as the tag object; any other value
                // uses the tooltip.
                return m_nMenuType;

            }
            set
            {
                m_nMenuType = value;
            }
        }
        [XmlElement("HotKey", Order = 4)]
        [RSavedProperty("N13HKEY", "p_nHKEY")]
        public string HotKey
        {
            get
            {
                CheckLoad();
                // Unlike the other saved properties, HotKey declares no LoadDirection in its
                // attribute.
                return m_sHotKey;
            }
            set
            {
                m_sHotKey = value;
            }
        }
        [RSavedProperty("N13OPTP", "p_nOPTP", LoadDirection = ParameterDirection.Output)]
        [XmlElement("OperationID", Order = 5)]
        public decimal OperationID
        {
            get
            {
                CheckLoad();
                // Loaded from N13OPTP with null read as 0; used as the tag object when MenuType is
                // 1.
                return m_nOperationID;
            }
            set
            {
                m_nOperationID = value;
            }
        }
        [XmlElement("ToolTip", Order = 6)]
        [RSavedProperty("N13TIPS", "p_nTIPS", LoadDirection = ParameterDirection.Output)]
        public string ToolTip
        {
            get
            {
                CheckLoad();
                return m_sToolTip;
            }
            set
            {
                // Null and empty values are kept, shorter values are kept, and a value of 100
                // characters or more is cut to its first 99; for example 150 characters are stored
                // as 99 and exactly 100 become 99, while 99 stay unchanged.
                m_sToolTip = value == null || value == string.Empty || value.ToString().Length < 100 ? value : value.ToString().Substring(0, 99);
            }
        }
        [RSavedProperty("N13ORDN", "p_nORDN", LoadDirection = ParameterDirection.Output)]
        [XmlElement("OrdinalNumber", Order = 7)]
        public decimal OrdinalNumber
        {
            get
            {
                CheckLoad();
                return m_nOrdinalNumber;
            }
            set
            {
                // Also the sort key for children: VirtMerge places a child at index OrdinalNumber
                // - 1 and matches children on ID together with this value.
                m_nOrdinalNumber = value;
            }
        }
        [RSavedProperty("N13MNTP", "p_nMNTP", LoadDirection = ParameterDirection.Output)]
        [XmlElement("MenuID", Order = 8)]
        public decimal MenuID
        {
            get
            {
                CheckLoad();
                return m_nMenuID;
            }
            set
            {
                // SetMenuIDForItem writes this value to a whole subtree without going through this
                // setter.
                m_nMenuID = value;
            }
        }
        [XmlElement("PictureIndex", Order = 9)]
        [RSavedProperty("N13PICT", "p_nPICT", LoadDirection = ParameterDirection.Output)]
        public decimal PictureIndex
        {
            get
            {
                CheckLoad();
                return m_nPictureIndex;
            }
            set
            {
                // Defaults to -1 in Initialize, but 0 when loaded from a null column.
                m_nPictureIndex = value;
            }
        }

        [XmlElement("Parameters", Order = 10)]
        [RSavedProperty("N13PARM", "p_nPARM", LoadDirection = ParameterDirection.Output)]
        public string Parameters
        {
            get
            {
                CheckLoad();
                // Loaded from N13PARM through RParamConverter.nvl, so a null column becomes a
                // string value instead of DBNull.
                return m_sParameters;
            }
            set
            {
                m_sParameters = value;
            }
        }
        [RSavedProperty("N13FLAG", "p_nFLAG", LoadDirection = ParameterDirection.Output)]
        [XmlElement("Flags", Order = 11)]
        public decimal Flags
        {
            get
            {
                CheckLoad();
                // Loaded from N13FLAG with null read as 0.
                return m_nFlags;
            }
            set
            {
                m_nFlags = value;
            }
        }
        [XmlElement("Level", Order = 12)]
        [RSavedProperty("N13LEVL", "", LoadDirection = ParameterDirection.Output)]
        public int Level
        {
            // Its attribute gives an empty save parameter name, unlike the other saved properties;
            // VirtMerge and SimpleEquals leave Level out.
            get { CheckLoad(); return m_nLevel; }
            set { m_nLevel = value; }
        }

        /// <summary>
        /// Holds the profile ID for when no profile object is held; once one is held, the getter
        /// below reports that object's ID instead.
        /// </summary>
        private decimal m_ExecuteProfileID;
        [XmlElement("ExecuteProfileID", Order = 13)]
        [RSavedProperty("N13PRFL", "p_nPRFL", LoadDirection = ParameterDirection.Output)]
        public decimal ExecuteProfileID
        {
            get
            {
                CheckLoad();
                // A held profile object wins over the stored field, so after the profile is saved
                // or merged the item reports the profile's current ID.
                if (m_ExecuteProfile != null)
                    return m_ExecuteProfile.ID;
                else
                    return m_ExecuteProfileID;
            }
            set
            {
                m_ExecuteProfileID = value;
            }
        }

        private RExecuteProfile m_ExecuteProfile;
        [XmlElement("ExecuteProfile", Order = 14)]
        public RExecuteProfile ExecuteProfile
        {
            get
            {

                // The first read creates the profile: a positive ID fetches it through the
                // factory, and otherwise a new unsaved profile is made. Because of this, even a
                // plain read leaves m_ExecuteProfile non-null, which then affects NeedToSave,
                // VirtSave and SimpleEquals.
                if (m_ExecuteProfile == null)
                {
                    // Reading ExecuteProfileID here also triggers CheckLoad, so an existing item
                    // is loaded before the decision is made.
                    if (ExecuteProfileID > 0)
                    {
                        m_ExecuteProfile = RBusinessObjectFactory
                            .Current.CreateObject(this.ExecuteProfileID, RObjectStandardTypes.EXECUTE_PROFILE) as RExecuteProfile;
                    }
                    else
                    {
                        m_ExecuteProfile = new RExecuteProfile();
                        m_ExecuteProfile.New = true;
                    }
                }

                return m_ExecuteProfile;
            }
            set
            {
                m_ExecuteProfile = value;
                // Null may be assigned; the next read then rebuilds a profile from
                // ExecuteProfileID.
                this.RaisePropertyChanged(() => this.ExecuteProfile);
            }
        }


        /// <summary>
        /// Loading from XML through the collection attribute is disabled because VirtLoadFromXML
        /// builds the children itself; the getter does not call CheckLoad.
        /// </summary>
        [LoadedCollection(DisableLoadFromXml = true)]
        [XmlArray(ElementName = "ChildrenItems", Order = 15)]
        public RTypicalMenuItems ChildrenItems
        {
            get
            {
                return m_ChildrenItems;
            }
            set
            {
                m_ChildrenItems = value;
            }
        }

        [XmlIgnore]
        public bool Separator
        {
            // An item whose name is exactly "--" is treated as a separator.
            get { return Name == "--"; }
        }

        [XmlIgnore]
        public bool IsRoot
        {
            get
            {
                // Reads the field directly without CheckLoad, unlike the ParentItemID getter; 0
                // means the item has no parent.
                return m_nParentItemID == 0;
            }
        }

        [XmlIgnore]
        public bool IsLeaf
        {
            // An item with an empty children collection counts as a leaf, even if its children
            // were never loaded.
            get { return this.m_ChildrenItems.Count == 0; }
        }

        [XmlIgnore]
        public object TagObject
        {
            get
            {
                return m_TagObject;
            }
            set
            {
                m_TagObject = value;
            }
        }

        [XmlIgnore]
        public override bool IsSaveCopyMode
        {
            get
            {
                return m_IsSaveCopyMode;
            }
            set
            {
                m_IsSaveCopyMode = value;
            }
        }

        [XmlIgnore]
        public bool IsExpanded
        {
            get
            {
                return this.isExpanded;
            }
            set
            {
                // A leaf cannot be expanded: the value is forced to false and no change
                // notification is raised.
                if (this.IsLeaf == false)
                {
                    this.isExpanded = value;
                    NotifyPropertyChanged("IsExpanded");
                }
                else
                    this.isExpanded = false;
            }
        }

        [XmlIgnore]
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                this.isSelected = value;
                // The notification fires on every assignment, even when the value does not change.
                NotifyPropertyChanged("IsSelected");
            }
        }

        #endregion Properties

        #region Methods

        [XmlIgnore]
        public override bool NeedToSave
        {
            get
            {
                // Checking the field for null first means this getter does not create a profile by
                // itself; it only counts a profile that is already held and has changed.
                return base.NeedToSave || (m_ExecuteProfile != null && ExecuteProfile.Changed);
            }
        }

        protected override void VirtLoad(IDataRecord reader)
        {
            // Fields are filled straight from the N13 columns, bypassing the setters, so ToolTip
            // truncation is not applied on load.
            SetID(Convert.ToDecimal(reader["N13ITID"]));
            this.Name = reader["N13NAME"].ToString();
            // OrdinalNumber, PictureIndex and Flags go through Convert.ToInt32, which rounds any
            // fractional database value to a whole number.
            m_nOrdinalNumber = reader["N13ORDN"] == DBNull.Value ? 0 : Convert.ToInt32(reader["N13ORDN"]);
            m_nParentItemID = reader["N13PRID"] == DBNull.Value ? 0 : Convert.ToDecimal(reader["N13PRID"]);
            m_nMenuID = reader["N13MNTP"] == DBNull.Value ? 0 : Convert.ToDecimal(reader["N13MNTP"]);
            m_nPictureIndex = reader["N13PICT"] == DBNull.Value ? 0 : Convert.ToInt32(reader["N13PICT"]);
            m_sParameters = Convert.ToString(RParamConverter.nvl(reader["N13PARM"], typeof(string)));
            m_nFlags = reader["N13FLAG"] == DBNull.Value ? 0 : Convert.ToInt32(reader["N13FLAG"]);
            // Convert.ToInt32 on DBNull throws, so a null N13MNMD column stops the load here.
            m_nMenuType = Convert.ToInt32(reader["N13MNMD"]);
            m_sHotKey = Convert.ToString(RParamConverter.nvl(reader["N13HKEY"], typeof(string)));
            m_nOperationID = reader["N13OPTP"] == DBNull.Value ? 0 : Convert.ToDecimal(reader["N13OPTP"]);
            m_sToolTip = Convert.ToString(RParamConverter.nvl(reader["N13TIPS"], typeof(string)));
            // The tag depends on m_nOperationID and m_sToolTip, which are read above, so this
            // branch must stay after those assignments.
            if (m_nMenuType == 1)
            {
                m_TagObject = this.OperationID;
            }
            else
            {
                m_TagObject = m_sToolTip;
            }
            m_nLevel = reader["N13LEVL"] == DBNull.Value ? 0 : Convert.ToInt32(reader["N13LEVL"]);

            m_imageName = Convert.ToString(RParamConverter.nvl(reader["N13NIMG"], typeof(string)));

            Decimal executeProfileID = reader["N13PRFL"] == DBNull.Value ? 0 : Convert.ToDecimal(reader["N13PRFL"]);
            // Only the ID is set here; a profile object that is already held is kept, and its ID
            // still takes precedence in the getter.
            this.ExecuteProfileID = executeProfileID;

            // The base load runs after the menu fields have been filled.
            base.VirtLoad(reader);
        }

        protected override void VirtSave(IRSaveProvider provider)
        {
            // The profile is saved only when an object is held and it either has expressions or
            // has changed; a profile that was never read is left alone.
            if (this.m_ExecuteProfile != null)
            {
                if ((this.ExecuteProfile.Expressions != null && this.ExecuteProfile.Expressions.Count > 0)
                    || this.ExecuteProfile.Changed)
                {
                    // A new menu item always saves its profile as a new record, even when the
                    // profile was loaded from an existing one.
                    if (this.New == true)
                    {
                        this.ExecuteProfile.New = true;
                    }

                    // The generated name combines the current date and time, its millisecond part
                    // and a random integer, so names usually differ between saves.
                    if (this.ExecuteProfile.New == true)
                    {
                        // Обязательный параметр
                        this.ExecuteProfile.Name = "Профиль выполнения " + DateTime.Now + DateTime.Now.Millisecond + new Random().Next();
                    }

                    this.ExecuteProfile.Save(provider);
                    // The profile is saved before base.VirtSave and its ID is copied here, so the
                    // item's own save sends the current profile ID through p_nPRFL.
                    this.ExecuteProfileID = this.ExecuteProfile.ID;

                    if (this.ExecuteProfile.Deleted == true)
                    {
                        // A deleted profile is dropped, and the ExecuteProfileID getter then falls
                        // back to the stored field.
                        this.ExecuteProfile = null;
                    }
                }
            }

            base.VirtSave(provider);
        }

        protected override void VirtDelete(IRSaveProvider provider)
        {
            // The profile is removed before the item itself; reading ExecuteProfile here fetches
            // it through the factory if it is not yet held.
            if (this.ExecuteProfileID > 0)
            {
                try
                {
                    // A missing profile record raises RDBNotFoundException, which is caught below
                    // so the menu item can still be deleted.
                    this.ExecuteProfile.CheckLoad();
                    this.ExecuteProfile.Delete(provider);
                }
                catch (RDBNotFoundException)
                {
                }
            }

            // The base delete runs only after the profile step, whether that step succeeded or
            // found nothing.
            base.VirtDelete(provider);
        }

        /// <summary>
        /// XmlSerializer calls ShouldSerializeExecuteProfile by naming convention, so the
        /// ExecuteProfile element is written only when ExecuteProfileID is positive.
        /// </summary>
        public bool ShouldSerializeExecuteProfile()
        {
            return this.ExecuteProfileID > 0;
        }

        protected override void VirtLoadFromXML(System.Xml.XmlNode node)
        {
            // Every element is optional; a missing one leaves the current value untouched. Values
            // go through the property setters, so ToolTip truncation applies here.
            var xid = node.SelectSingleNode("ID");
            if (xid != null)
            {
                this.ID = Convert.ToDecimal(xid.InnerText);
            }

            var xtypeID = node.SelectSingleNode("TypeID");
            if (xtypeID != null)
            {
                this.TypeID = Convert.ToInt64(xtypeID.InnerText);
            }

            var xname = node.SelectSingleNode("Name");
            if (xname != null)
            {
                this.Name = xname.InnerText;
            }

            var xParentItemID = node.SelectSingleNode("ParentItemID");
            if (xParentItemID != null)
            {
                this.ParentItemID = Convert.ToDecimal(xParentItemID.InnerText);
            }

            var xNameImage = node.SelectSingleNode("NameImage");
            if (xNameImage != null)
            {
                this.NameImage = xNameImage.InnerText;
            }

            var xMenuType = node.SelectSingleNode("MenuType");
            if (xMenuType != null)
            {
                this.MenuType = Convert.ToDecimal(xMenuType.InnerText);
            }

            var xHotKey = node.SelectSingleNode("HotKey");
            if (xHotKey != null)
            {
                this.HotKey = xHotKey.InnerText;
            }

            var xOperationID = node.SelectSingleNode("OperationID");
            if (xOperationID != null)
            {
                this.OperationID = Convert.ToDecimal(xOperationID.InnerText);
            }

            var xToolTip = node.SelectSingleNode("ToolTip");
            if (xToolTip != null)
            {
                this.ToolTip = xToolTip.InnerText;
            }

            var xOrdinalNumber = node.SelectSingleNode("OrdinalNumber");
            if (xOrdinalNumber != null)
            {
                this.OrdinalNumber = Convert.ToDecimal(xOrdinalNumber.InnerText);
            }

            var xMenuID = node.SelectSingleNode("MenuID");
            if (xMenuID != null)
            {
                this.MenuID = Convert.ToDecimal(xMenuID.InnerText);
            }

            var xPictureIndex = node.SelectSingleNode("PictureIndex");
            if (xPictureIndex != null)
            {
                this.PictureIndex = Convert.ToDecimal(xPictureIndex.InnerText);
            }

            var xParameters = node.SelectSingleNode("Parameters");
            if (xParameters != null)
            {
                this.Parameters = xParameters.InnerText;
            }

            var xFlags = node.SelectSingleNode("Flags");
            if (xFlags != null)
            {
                this.Flags = Convert.ToDecimal(xFlags.InnerText);
            }

            var xLevel = node.SelectSingleNode("Level");
            if (xLevel != null)
            {
                this.Level = Convert.ToInt32(xLevel.InnerText);
            }

            var xExecuteProfileID = node.SelectSingleNode("ExecuteProfileID");
            if (xExecuteProfileID != null)
            {
                // The ID text is parsed as Int32 even though the property is decimal, so
                // fractional or very large values fail to convert.
                this.ExecuteProfileID = Convert.ToInt32(xExecuteProfileID.InnerText);
                // Only a positive profile ID leads to a profile lookup; for 0 or a negative value,
                // any nested ExecuteProfile element is ignored.
                if (Convert.ToInt32(xExecuteProfileID.InnerText) > 0)
                {
                    try
                    {
                        // This path uses GetObject, whereas the ExecuteProfile getter uses
                        // CreateObject.
                        this.ExecuteProfile = RBusinessObjectFactory
                                .Current.GetObject(Convert.ToInt32(xExecuteProfileID.InnerText), RObjectStandardTypes.EXECUTE_PROFILE)
                            as RExecuteProfile;
                    }
                    catch (RDBNotFoundException)
                    {
                        // A profile ID that is not in the database gets a new unsaved profile,
                        // which the nested XML below fills in.
                        this.ExecuteProfile = new RExecuteProfile()
                        {
                            New = true
                        };
                    }

                    {
                        // Values from the nested element override those of the profile found in
                        // the database.
                        var xExecuteProfile = node.SelectSingleNode("ExecuteProfile");
                        if (xExecuteProfile != null)
                        {
                            xid = xExecuteProfile.SelectSingleNode("ID");
                            if (xid != null)
                            {
                                // The XML ID is applied with SetID, but for a profile that was not
                                // found in the database the block below resets it to 0 again.
                                this.ExecuteProfile.SetID(Convert.ToInt32(xid.InnerText));
                            }

                            xname = xExecuteProfile.SelectSingleNode("Name");
                            if (xname != null)
                            {
                                this.ExecuteProfile.Name = xname.InnerText;
                            }

                            var xCondition = xExecuteProfile.SelectSingleNode("Condition");
                            if (xCondition != null)
                            {
                                this.ExecuteProfile.Condition = xCondition.InnerText;
                            }

                            var xRepeatPeriod = xExecuteProfile.SelectSingleNode("RepeatPeriod");
                            if (xRepeatPeriod != null)
                            {
                                this.ExecuteProfile.RepeatPeriod = Convert.ToInt32(xRepeatPeriod.InnerText);
                            }

                            var xProfileParametersExpressionsString = xExecuteProfile.SelectSingleNode("ProfileParametersExpressionsString");
                            if (xProfileParametersExpressionsString != null)
                            {
                                this.ExecuteProfile.ProfileParametersExpressionsString = xProfileParametersExpressionsString.InnerText;
                            }

                            var xReglamentOwnerType = xExecuteProfile.SelectSingleNode("ReglamentOwnerType");
                            if (xReglamentOwnerType != null)
                            {
                                this.ExecuteProfile.ReglamentOwnerType = Convert.ToInt32(xReglamentOwnerType.InnerText);
                            }

                            var xIsExecuteProfileWithoutForm = xExecuteProfile.SelectSingleNode("IsExecuteProfileWithoutForm");
                            if (xIsExecuteProfileWithoutForm != null)
                            {
                                this.ExecuteProfile.IsExecuteProfileWithoutForm = Convert.ToBoolean(xIsExecuteProfileWithoutForm.InnerText);
                            }
                        }

                        // For a new profile both IDs become 0, so it is stored as a fresh record;
                        // for example XML ID 42 with no such profile in the database ends with
                        // ExecuteProfileID 0, and VirtSave then inserts it if it has expressions
                        // or changes.
                        if (this.ExecuteProfile.New == true)
                        {
                            this.ExecuteProfileID = 0;
                            this.ExecuteProfile.ID = 0;
                        }
                    }
                }
            }

            // The xname variable is reused here for the ChildrenItems element.
            xname = node.SelectSingleNode("ChildrenItems");
            if (xname != null)
            {
                // Existing children are replaced rather than merged when the XML has a
                // ChildrenItems element.
                this.ChildrenItems = new RTypicalMenuItems();

                RTypicalMenuItem itemChildrenItems;
                foreach (var xChildrenItem in xname.SelectNodes("MenuItem"))
                {
                    itemChildrenItems = new RTypicalMenuItem();
                    // Each child goes through LoadFromXML, which builds its own subtree in turn.
                    itemChildrenItems.LoadFromXML(xChildrenItem as System.Xml.XmlNode);
                    // Every child read from XML is flagged New, whatever ID it carried.
                    itemChildrenItems.New = true;
                    this.ChildrenItems.Add(itemChildrenItems);
                }
            }
        }

        /// <summary>
        /// Flags every descendant Deleted, depth first; the item the method is called on is not
        /// flagged.
        /// </summary>
        internal void enableDeleteChildren()
        {
            foreach (RTypicalMenuItem item in ChildrenItems)
            {
                item.Deleted = true;
                item.enableDeleteChildren();
            }
        }

        /// <summary>
        /// VirtMerge
        /// </summary>
        /// <param name="source">Источник для слияния</param>
        /// <param name="mode">Режим слияния</param>
        protected override void VirtMerge(IBaseObject source, MergeMode mode)
        {
            // Only Clone mode with an RTypicalMenuItem source does anything; for other modes or
            // sources the method returns without calling the base merge.
            RTypicalMenuItem sourceMenuItem = source as RTypicalMenuItem;
            if (mode == MergeMode.Clone && sourceMenuItem != null)
            {
                // The copy covers the menu fields but neither ID nor Level, so this item keeps its
                // own identity.
                this.SetTypeID(sourceMenuItem.TypeID);
                this.Name = sourceMenuItem.Name;
                this.ParentItemID = sourceMenuItem.ParentItemID;
                this.NameImage = sourceMenuItem.NameImage;
                this.MenuType = sourceMenuItem.MenuType;
                this.HotKey = sourceMenuItem.HotKey;
                this.OperationID = sourceMenuItem.OperationID;
                this.ToolTip = sourceMenuItem.ToolTip;
                this.OrdinalNumber = sourceMenuItem.OrdinalNumber;
                this.MenuID = sourceMenuItem.MenuID;
                this.PictureIndex = sourceMenuItem.PictureIndex;
                this.Parameters = sourceMenuItem.Parameters;
                this.Flags = sourceMenuItem.Flags;
                this.ExecuteProfileID = sourceMenuItem.ExecuteProfileID;
            }

            if (mode == MergeMode.Clone && sourceMenuItem != null)
            {
                RTypicalMenuItem findMenuItem;

                // Existing children are matched to the source by both ID and OrdinalNumber; a
                // renumbered child therefore counts as unmatched and is flagged deleted together
                // with its subtree, while it stays in the collection.
                foreach (RTypicalMenuItem mi in this.ChildrenItems)
                {
                    findMenuItem = sourceMenuItem.ChildrenItems.FirstOrDefault(cur => cur.ID == mi.ID && cur.OrdinalNumber == mi.OrdinalNumber);
                    if (findMenuItem != null)
                    {
                        // Matched children are merged recursively, so the whole subtree is cloned
                        // level by level.
                        mi.Merge(findMenuItem, mode);
                    }
                    else
                    {
                        mi.Deleted = true;
                        mi.enableDeleteChildren();
                    }
                }

                // Source children with no match here are added as new copies.
                foreach (RTypicalMenuItem sourceMI in sourceMenuItem.ChildrenItems)
                {
                    var findMI = this.ChildrenItems.FirstOrDefault(cur => cur.ID == sourceMI.ID && cur.OrdinalNumber == sourceMI.OrdinalNumber);
                    if (findMI == null)
                    {
                        // The copy starts from the source ID for the merge, then gets ID -1 and
                        // ParentItemID 0, so it is saved as a new record.
                        findMI = new RTypicalMenuItem(sourceMI.ID);
                        findMI.New = true;
                        findMI.Merge(sourceMI, mode);
                        findMI.ID = -1;
                        findMI.ParentItemID = 0;

                        // A copy whose number falls within the current count is inserted at index
                        // OrdinalNumber - 1, and otherwise it is appended; for example with 3
                        // children, number 2 goes to index 1, while number 5 goes to the end.
                        if (findMI.OrdinalNumber > 0 && this.ChildrenItems.Count >= findMI.OrdinalNumber)
                        {
                            this.ChildrenItems.Insert((int)findMI.OrdinalNumber - 1, findMI);
                        }
                        else
                        {
                            this.ChildrenItems.Add(findMI);
                        }
                    }
                }

                // This reorders the children so each one sits at index OrdinalNumber - 1. Children
                // whose number exceeds the count stay where they are, and so does a child whose slot
                // already holds another child of the same number.
                for (int i = 0; i < this.ChildrenItems.Count; i++)
                {
                    RTypicalMenuItem mi = this.ChildrenItems[i];
                    if (mi.OrdinalNumber > 0 && mi.OrdinalNumber <= this.ChildrenItems.Count
                        && (this.ChildrenItems[(int)mi.OrdinalNumber - 1] == mi || this.ChildrenItems[(int)mi.OrdinalNumber - 1].OrdinalNumber != mi.OrdinalNumber))
                    {
                        // Remove followed by Insert shifts the items in between by one place.
                        // Example: numbers [2, 1] at i = 0 become [1, 2], because slot 1 held
                        // number 1 and not 2.
                        this.ChildrenItems.Remove(mi);
                        this.ChildrenItems.Insert((int)mi.OrdinalNumber - 1, mi);

                        // If moving an item leaves it with a lower number than its left neighbour,
                        // the pass restarts from index 0, unless that neighbour has nowhere to move:
                        // its number exceeds the count, or its slot already holds it or another
                        // child of the same number.
                        // Example: numbers [3, 1, 2]. Moving 3 to index 2 gives [1, 2, 3], and the
                        // check at index 0 is skipped because i is 0.
                        if (i > 0 && this.ChildrenItems[i].OrdinalNumber < this.ChildrenItems[i - 1].OrdinalNumber
                            && this.ChildrenItems[i - 1].OrdinalNumber <= this.ChildrenItems.Count
                            && this.ChildrenItems[(int)this.ChildrenItems[i - 1].OrdinalNumber - 1].OrdinalNumber != this.ChildrenItems[i - 1].OrdinalNumber)
                        {
                            // Setting i to -1 lets the loop increment restart the scan at index 0.
                            i = -1;
                        }
                    }
                }
            }

            if (mode == MergeMode.Clone && sourceMenuItem != null)
            {
                // The getters create profiles when none is held, so these reads give null only
                // when the factory lookup yields no RExecuteProfile; otherwise control reaches the
                // final branch.
                if (this.ExecuteProfile == null && sourceMenuItem.ExecuteProfile != null)
                {
                    // The new profile starts from the source profile's ID, is flagged New and is
                    // then filled by merging the source profile.
                    this.ExecuteProfile = new RExecuteProfile(sourceMenuItem.ExecuteProfile.ID, ObjectUsingMode.None);
                    this.ExecuteProfile.New = true;
                    this.ExecuteProfile.Merge(sourceMenuItem.ExecuteProfile, mode);
                }
                else if (this.ExecuteProfile != null && sourceMenuItem.ExecuteProfile == null)
                {
                    // Flagging the profile Deleted leaves it in place; VirtSave later drops it
                    // once a save reports it deleted.
                    this.ExecuteProfile.Deleted = true;
                }
                else
                {
                    this.ExecuteProfile.Merge(sourceMenuItem.ExecuteProfile, mode);
                }

                // Keeps the stored ID in step with whichever profile this item now holds.
                this.ExecuteProfileID = this.ExecuteProfile.ID;
            }
        }

        /// <summary>
        /// Writes the field directly on this item and every descendant, without CheckLoad or the
        /// setter; the recursive call alone already reaches each level.
        /// </summary>
        internal void SetMenuIDForItem(decimal menuID)
        {
            this.m_nMenuID = menuID;
            foreach (RTypicalMenuItem mi in ChildrenItems)
            {
                mi.m_nMenuID = menuID;
                mi.SetMenuIDForItem(menuID);
            }
        }

        /// <summary>
        /// Returns false for null; otherwise it compares ID, the persisted fields and
        /// ExecuteProfileID, and then the profiles through their own SimpleEquals. Level and the
        /// children are not compared.
        /// </summary>
        public override bool SimpleEquals(object obj)
        {
            bool res = true;
            if (obj != null)
            {
                RTypicalMenuItem itmMenu = obj as RTypicalMenuItem;
                // The getters used here load both items if needed, and reading ExecuteProfile
                // creates a profile on each side when none is held.
                if (this.ID != itmMenu.ID || this.Name != itmMenu.Name || this.ParentItemID != itmMenu.ParentItemID || this.NameImage != itmMenu.NameImage
                    || this.MenuType != itmMenu.MenuType || this.HotKey != itmMenu.HotKey || this.OperationID != itmMenu.OperationID || this.ToolTip != itmMenu.ToolTip
                    || this.OrdinalNumber != itmMenu.OrdinalNumber || this.MenuID != itmMenu.MenuID || this.PictureIndex != itmMenu.PictureIndex || this.Parameters != itmMenu.Parameters
                    || this.Flags != itmMenu.Flags || this.ExecuteProfileID != itmMenu.ExecuteProfileID
                    || !this.ExecuteProfile.SimpleEquals(itmMenu.ExecuteProfile))
                {
                    res = false;
                }
            }
            else
            {
                res = false;
            }

            return res;
        }

        /// <summary>
        /// Searches the descendants depth first and returns the first item with the given ID in
        /// pre-order; this item itself is not checked, and null means no match.
        /// </summary>
        internal RTypicalMenuItem FindMenuItemByID(decimal menuItemID)
        {
            RTypicalMenuItem res = null;

            foreach (RTypicalMenuItem menu in ChildrenItems)
            {
                if (menu.ID == menuItemID)
                {
                    res = menu;
                    break;
                }
                else
                {
                    // A match found deeper in an earlier child's subtree stops the search before
                    // the later siblings are checked.
                    res = menu.FindMenuItemByID(menuItemID);

                    if (res != null)
                        break;
                }
            }

            return res;
        }
        #endregion Methods
    }
}

using System;
using System.Xml;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Security;
using QUARATOR.Collection;
using QUARATOR.Money;
using System.Data;
using RFD = QUARATOR.Business.Address.Resources.RSAddress.RHContactInfoType.RFieldDefs;
using RFC = QUARATOR.Business.Address.Resources.RSAddress.RHContactInfoType.RFieldCaptions;
using RMD = QUARATOR.Business.Address.Resources.RSAddress.RHContactInfoType.RMsgDefs;


namespace QUARATOR.Business.Address
{
    /// <summary>
    /// Save does not reload the object afterwards (CallLoad = false), so only InputOutput
    /// parameters such as p_nARHU bring values back from the save procedure.
    /// </summary>
    [RLoadProcedure("CONTACT.ContactInfoType_GetCRS", AutoAddErrorParam = false)]
    [RSavedProcedure("CONTACT.ContactInfoType_Save", CallLoad = false, AutoAddErrorParam = true)]
    [RDeleteProcedure("CONTACT.ContactInfoType_Delete")]
    [QUARATOR.BusinessFactory.RBusinessFactoryCacheable]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.Input)]
    [RSavedClassProperty("p_nTEID", "p_nTEID", "ID", LoadOraType = DbParameterType.Number, LoadDirection = System.Data.ParameterDirection.Input)]
    [RSavedClassProperty("t72tnam", "p_sTNAM", "Name")]
    public class RContactInfoType : ROverloadedOnServerObject, IContactInfoType
    {
        decimal nOwnerTypeID;
        string sTTYP;
        decimal? nSortOrder;
        /// <summary>
        /// Именно это поле в базе, но значение его объясняется через флаги в других полях кода
        /// </summary>
        int nPRFL;
        /// <summary>
        /// Typed view of nPRFL; kept in step with it only through the PRFL setter.
        /// </summary>
        RContactInfoTypeMethodFlags enumContactInfoTypeMethodFlags;
        string inputMask;
        /// <summary>
        /// Archive flag; it is returned by the save procedure as an InputOutput parameter.
        /// </summary>
        decimal nARHU;
        decimal? nTAGO;
        decimal? nTAGE;
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="p_nID"></param>
        public RContactInfoType(decimal p_nID)
            : base(p_nID)
        {
            Init();
        }
        /// <summary>
        /// Конструктор
        /// </summary>
        public RContactInfoType()
            : base()
        {
            Init();
        }
        /// <summary>
        /// Установка начального состояния объекта
        /// </summary>
        void Init()
        {
            // Name starts empty rather than null for both constructors.
            Name = String.Empty;
        }

        /// <summary>
        /// Создание нового типа контактной информации для переданного типа владельца
        /// </summary>
        /// <param name="p_nOwnerTypeID"></param>
        public void Create(decimal p_nOwnerTypeID)
        {
            // Marks the object as not yet in the database; the New flag is passed to the save
            // procedure as p_bNew, so it must be set before saving.
            New = true;
            this.OwnerTypeID = p_nOwnerTypeID;
        }
        /// <summary>
        /// Мастер-класс, к которому принадлежит этот тип контактной информации (относится к таблице 78)
        /// <para>Это свойство берется из общего справочника <see cref="RStandardCollectionTypes"/>. таблиц</para>
        /// </summary>
        [RSavedProperty("t72mbst", "p_nMBST")]
        public decimal OwnerTypeID
        {
            get
            {
                // Properties call CheckLoad first, so an object created by ID reads its stored
                // values before returning a field.
                CheckLoad();
                return this.nOwnerTypeID;
            }
            set
            {
                this.nOwnerTypeID = value;
                NotifyPropertyChanged("OwnerTypeID");
            }
        }
        /// <summary>
        /// Код вида контактной информации для типов, доступных для выбора в комбо-и-выпадающих списках
        /// </summary>
        [RSavedProperty("t72ttyp", "p_sTTYP")]
        public string TTYP
        {
            get
            {
                CheckLoad();
                // A missing code reads as an empty string, and that empty value is cached in the
                // field, so callers never get null.
                if (sTTYP == null)
                {
                    sTTYP = String.Empty;
                }
                return sTTYP;
            }
            set
            {
                // Name is filled from the standard collection only when TTYP already had a value,
                // so the first assignment (such as from loading) leaves the loaded Name alone.
                // FindByID is assumed to find the code; a code missing from the collection would
                // make convertItem null here.
                if (this.sTTYP != null && value != null)
                {
                    var convertItem = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ContactInfoSystemNames).FindByID(value);
                    Name = convertItem.Name;
                }
                // Stored after the Name lookup, so Name and TTYP change together for a new code.
                this.sTTYP = value;
                NotifyPropertyChanged("TTYP");
            }
        }

        public RStandardCollectionItem SystemName
        {
            get 
            { 
                // Looked up on every read from the current TTYP, so it always follows TTYP and is
                // not cached.
                return RStandardCollectionPull.GetStandardCollection (RStandardCollectionTypes.ContactInfoSystemNames).FindByID(TTYP); 
            }
            set  
            {
                // A null item leaves TTYP unchanged but still raises the change notice.
                if(value != null)
                {
                    TTYP = value.StringID;
                }
                NotifyPropertyChanged(() => SystemName);
            }
        }
        /// <summary>
        /// Сортировка типов контактной информации для одного типа владельца
        /// </summary>
        [RSavedProperty("t72tord", "p_nTORD")]
        public decimal? SortOrder
        {
            get
            {
                CheckLoad();
                return this.nSortOrder;
            }
            set
            {
                this.nSortOrder = value;
                NotifyPropertyChanged("SortOrder");
            }
        }
        /// <summary>
        /// Некий флаг, совмещенный с доступом для авторизованных в БД пользователей
        /// </summary>
        [RSavedProperty("t72prfl", "p_nPRFL")]
        private int PRFL
        {
            get
            {
                CheckLoad();
                return this.nPRFL;
            }
            set
            {
                this.nPRFL = value;
                // Keeps the typed flag set in step with the raw value, so a PRFL read from the
                // database is what IsRequired and ForNotification see.
                this.enumContactInfoTypeMethodFlags = (RContactInfoTypeMethodFlags)this.nPRFL;
                NotifyPropertyChanged("PRFL");
            }
        }
        /// <summary>
        /// Маска ввода для контактной информации
        /// </summary>
        [RSavedProperty("t72mask", "p_sMASK")]
        public string InputMask
        {
            get
            {
                CheckLoad();
                // A null mask reads as an empty string and is cached that way.
                if (inputMask == null)
                {
                    inputMask = string.Empty;
                }
                return inputMask;
            }
            set
            {
                this.inputMask = value;
                NotifyPropertyChanged("InputMask");
            }
        }
        /// <summary>
        /// Признак использования типа контактной информации в архиве
        /// </summary>
        [RSavedProperty("t72_arh", "p_nARHU", SavedDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Number)]
        private decimal ARHU
        {
            get
            {
                CheckLoad();
                return this.nARHU;
            }
            set
            {
                //поскольку это свойство при сохранении является InputOutput,
                //здесь мы не помещаем никаких NotifyPropertyChanged()
                this.nARHU = value;
            }
        }
        /// <summary>
        /// Признак обязательности заполнения контактной информации
        /// </summary>
        public bool IsRequired
        {
            get
            {
                CheckLoad();
                return this.enumContactInfoTypeMethodFlags.BitGet(RContactInfoTypeMethodFlags.Required);
            }
            set
            {
                if (value)
                    this.enumContactInfoTypeMethodFlags = this.enumContactInfoTypeMethodFlags.BitSet(RContactInfoTypeMethodFlags.Required);
                else
                    this.enumContactInfoTypeMethodFlags = this.enumContactInfoTypeMethodFlags.BitClear(RContactInfoTypeMethodFlags.Required);
                // Writes the updated flags back through PRFL so the saved p_nPRFL value carries
                // the change; assigning only the enum field would leave PRFL, and so the saved
                // value, stale.
                this.PRFL = (int)this.enumContactInfoTypeMethodFlags;
                NotifyPropertyChanged("IsRequired");
            }
        }
        /// <summary>
        /// Признак использования контактной информации для оповещения
        /// </summary>
        public bool ForNotification
        {
            get
            {
                CheckLoad();
                return this.enumContactInfoTypeMethodFlags.BitGet(RContactInfoTypeMethodFlags.ForNotification);
            }
            set
            {
                if (value)
                    this.enumContactInfoTypeMethodFlags = this.enumContactInfoTypeMethodFlags.BitSet(RContactInfoTypeMethodFlags.ForNotification);
                else
                    this.enumContactInfoTypeMethodFlags = this.enumContactInfoTypeMethodFlags.BitClear(RContactInfoTypeMethodFlags.ForNotification);
                // Same write-back as IsRequired; both flags share the one PRFL integer, so each
                // setter changes only its own bit and keeps the other.
                this.PRFL = (int)this.enumContactInfoTypeMethodFlags;
                NotifyPropertyChanged("ForNotification");
            }
        }
        /// <summary>
        /// Тег права для ввода/просмотра значення поля. Если поле не передано, но не перечитывать свойство объекта из базы
        /// </summary>
        [RSavedProperty("t72tago", "p_nTAGO")]
        public decimal? ReadAccessTag
        {
            get
            {
                CheckLoad();
                return this.nTAGO;
            }
            set
            {
                this.nTAGO = value;
                NotifyPropertyChanged("ReadAccessTag");
                // HasUserReadAccess is computed from this tag, so bound views are told to refresh
                // it too.
                NotifyPropertyChanged("HasUserReadAccess");
            }
        }
        /// <summary>
        /// Тег права для изменения значення поля. Если поле не передано, но не перечитывать свойство объекта из базы
        /// </summary>
        [RSavedProperty("t72tage", "p_nTAGE")]
        public decimal? ModifyAccessTag
        {
            get
            {
                CheckLoad();
                return this.nTAGE;
            }
            set
            {
                this.nTAGE = value;
                NotifyPropertyChanged("ModifyAccessTag");
                // HasUserModifyAccess is computed from this tag, so bound views are told to
                // refresh it too.
                NotifyPropertyChanged("HasUserModifyAccess");
            }
        }
        /// <summary>
        /// Отображать поля типа контактной информации
        /// </summary>
        public bool HasUserReadAccess
        {
            get 
            {
                // A type with no read tag is visible to everyone; with a tag, visibility depends
                // on RightsHelper.HasRight for that tag and 317.
                return ReadAccessTag != null ?
                    RightsHelper.HasRight(ReadAccessTag.Value, 317L) :
                    true;
            }
        }
        /// <summary>
        /// Блокировка редактирования поля типа контактной информации
        /// </summary>
        public bool HasUserModifyAccess
        {
            get
            {
                // A type with no modify tag is editable by everyone; with a tag, editing depends
                // on RightsHelper.HasRight for that tag and 318.
                return ModifyAccessTag != null ?
                    RightsHelper.HasRight(ModifyAccessTag.Value, 318L) :
                    true;
            }
        }
        /// <summary>
        /// The explicit interface member returns the same lookup as the public SystemName.
        /// </summary>
        IStandardCollectionItem IContactInfoType.SystemName
        {
            get
            {
                return SystemName;
            }
        }
        protected override string GetXML()
        {
            Services.RContactInfoTypeXML contactInfoTypeXML = new Services.RContactInfoTypeXML(this);
            return contactInfoTypeXML.GetXMLClobContent();
        }
        /// <summary>
        /// Saving from XML goes through RContactInfoTypeXML and returns the decimal that its
        /// SaveFromXML gives back.
        /// </summary>
        protected override decimal SaveFromXML(IRSaveProvider pConnection, XmlNode loadedFromXMLDocument)
        {
            Services.RContactInfoTypeXML contactInfoTypeXML = new Services.RContactInfoTypeXML(this);
            return contactInfoTypeXML.SaveFromXML(loadedFromXMLDocument, pConnection);
        }
    }
}

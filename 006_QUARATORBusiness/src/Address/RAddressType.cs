using System;
using QUARATOR.Common;
using System.Data;
using QUARATOR.Common.MetaData;
using QUARATOR.Core;
using QUARATOR.Core.Security;
using QUARATOR.Business.Address.Services;
using System.Xml;

namespace QUARATOR.Business.Address
{
    /// <summary>
    /// ОбъектваяМодель: Адрес.ТипАдреса
    /// <para>Описание: Контроллер типа адреса</para>
    /// <para>Владелец: QUARATOR.Address</para>
    /// <para>Пространство имен - QUARATOR.Business.Address </para>  
    /// </summary>
    [RLoadProcedure("ADRESS.GetAddressType",AutoAddErrorParam = false)]
    [RSavedProcedure("ADRESS.SaveAddressType",CallLoad = false)]
    [RDeleteProcedure("ADRESS.RemoveAddressType")]

    [RSavedClassProperty("t39atnm", "p_sATNM", "Name")]
    [RSavedClassProperty("p_nOBID", "ID",LoadDirection = ParameterDirection.Input,SavedDirection = ParameterDirection.InputOutput,SavedOraType = DbParameterType.NUMBER, LoadOraType = DbParameterType.NUMBER)]
    [RSavedClassProperty("", "p_bNew", "New", SavedDirection = ParameterDirection.Input, SavedOraType = DbParameterType.NUMBER)]
    public class RAddressType : ROverloadedOnServerObject, IAddressType
    {
        #region Поля
        private decimal nOwnerType = 0;
        private decimal nType = 0;
        private string sSystemName = string.Empty;
        private decimal nARHU;
        private string sMASK = null;
        private decimal? nTAGO;
        private decimal? nTAGE;
        private bool bPurvey;
        #endregion

        #region Конструкторы
        /// <summary>
        /// Конструктор экземпляра
        /// </summary>
        /// <param name="p_nOwnerType">Тип владельца типа адреса</param>
        /// <param name="p_nType">Тип адреса</param>
        public RAddressType(decimal p_nOwnerType, decimal p_nType)
            : base()
        {
            // Set before Init. Init touches only MASK and Purvey, so these values survive.
            this.OwnerType = p_nOwnerType;
            this.Type = p_nType;
            this.Init();
        }

        /// <summary>
        /// Конструктор экземпляра
        /// </summary>
        /// <param name="p_bNew">Признак нового объекта</param>
        public RAddressType(bool p_bNew)
            : base(p_bNew)
        {
            this.Init();
        }
        /// <summary>
        /// Конструктор экземпляра
        /// </summary>
        public RAddressType()
            : base()
        {
            this.Init();
        }

        /// <summary>
        /// Shared by all constructors, so every instance starts with the same mask and Purvey flag.
        /// In the two-argument constructor this runs after OwnerType and Type are set. Because of
        /// that it does not overwrite them.
        /// </summary>
        private void Init()
        {
            // The default mask has 30 positions. Every flag starts Automatic except index 25,
            // ClearCountryForNoResident, which starts NotFilled. Index 17 is 1, so LanguageCountry
            // starts as Russian. Index 24 (UseKLADRDictonary) and index 29 (UseFIASDictonary)
            // start on.
            this.MASK = "111111111111111111111111101111";
            // New types default to being kept in the reference dictionary. Create can override
            // this.
            this.Purvey = true;
        }
        #endregion

        #region Методы
        /// <summary>
        /// Создает (инициализирует) экземпляр класса RAddressType
        /// </summary>
        /// <param name="p_nOwnerType">Тип владельца типа адреса</param>
        /// <param name="p_bPurvey">Ведется ли тип адреса в справочнике</param>
        public void Create(decimal p_nOwnerType, bool p_bPurvey)
        {
            // Resets the name fields for a fresh type under the given owner. Type, the mask and
            // the access tags are left as they are.
            this.Name = string.Empty;
            this.SystemName = string.Empty;
            this.OwnerType = p_nOwnerType;
            this.Purvey = p_bPurvey;
        }
        #endregion

        #region Свойства
        /// <summary>
        /// Тип владельца типа адреса
        /// <para>Имя - OwnerType</para>
        /// <para>Только чтение - false</para>
        /// <para>Связанное свойство - t39mbst</para>
        /// <para>Системное имя - 0</para>
        /// <para>Показывается при подборе - False</para>
        /// </summary>
        [RSavedProperty("t39mbst", "p_nMBST")]
        public decimal OwnerType
        {
            get 
            {
                base.CheckLoad();
                return nOwnerType; 
            }
            set 
            {
                // Only OwnerType raises a change notification among the plain saved fields.
                nOwnerType = value;
                RaisePropertyChanged(() => this.OwnerType);
            }
        }

        /// <summary>
        /// Тип адреса
        /// <para>Имя - Type</para>
        /// <para>Только чтение - false</para>
        /// <para>Связанное свойство - t39adrt</para>
        /// <para>Системное имя - 0</para>
        /// <para>Показывается при подборе - True</para>
        /// </summary>
        [RSavedProperty("t39adrt", "p_nADRT",SavedOraType=DbParameterType.NUMBER,SavedDirection=ParameterDirection.InputOutput)]
        public decimal Type
        {
            get 
            {
                base.CheckLoad();
                return nType; 
            }
            set 
            {
                nType = value;
            }
        }

        /// <summary>
        /// Системное имя
        /// <para>Имя - SystemName</para>
        /// <para>Только чтение - false</para>
        /// <para>Связанное свойство - t39canm</para>
        /// <para>Системное имя - 0</para>
        /// <para>Показывается при подборе - False</para>
        /// </summary>
        [RSavedProperty("t39canm", "p_sCANM")]
        public string SystemName
        {
            get 
            {
                base.CheckLoad();
                return sSystemName; 
            }
            set 
            {
                sSystemName = value;
            }
        }

        /// <summary>
        /// АРМ
        /// <para>Имя - ARHU</para>
        /// <para>Только чтение - false</para>
        /// <para>Связанное свойство - t39_arh</para>
        /// <para>Системное имя - 0</para>
        /// <para>Показывается при подборе - False</para>
        /// </summary>
        [RSavedProperty("t39_arh", "p_nARHU", SavedOraType = DbParameterType.NUMBER, SavedDirection = ParameterDirection.InputOutput)]
        private decimal ARHU
        {
            get 
            {
                base.CheckLoad();
                return nARHU; 
            }
            set 
            {
                nARHU = value;
            }
        }

        /// <summary>
        /// Маска для хранения обязательности полей
        /// <para>Имя - MASK</para>
        /// <para>Только чтение - false</para>
        /// <para>Связанное свойство - t39amas</para>
        /// <para>Системное имя - 0</para>
        /// <para>Показывается при подборе - False</para>
        /// </summary>
        [RSavedProperty("t39amas", "p_sAMAS")]
        private string MASK
        {
            get 
            {
                base.CheckLoad();
                return sMASK; 
            }
            set 
            {
                sMASK = value;
            }
        }

        /// <summary>
        /// Возвращает или задает единицу, если признак перевода адреса установлен  0 - в противном случае возвращает 0
        /// </summary>
        public bool IsBit1
        {
            get
            {
                // Another view of mask index 17. Setting it true or false writes Automatic or
                // NotFilled there.
                return (this.LanguageCountry == LanguageCountryName.Russian);
            }
            set
            {
                if (value == true)
                {
                    this.LanguageCountry = LanguageCountryName.Russian;
                }
                else
                {
                    this.LanguageCountry = LanguageCountryName.Global;
                }
            }
        }

        /// <summary>
        /// Возвращает или задает значение, которое говорит о том, что для типа адреса включено
        /// вычисление по словарю ОКАТО адреса и кода ОКАТО
        /// </summary>
        public bool UseKLADRDictonary
        {
            get
            {
                // A missing or short mask means the flag is off, not Automatic as with the
                // FillMode properties. This keeps older, shorter stored masks readable.
                if ((MASK != null) && (MASK.Length >= 25))
                {
                    if (this.GetMask(24) == AddressFieldFillingMode.Automatic)
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
            set
            {
                if (value) this.SetMask(AddressFieldFillingMode.Automatic, 24);
                else this.SetMask(AddressFieldFillingMode.NotFilled, 24);
            }
        }

        /// <summary>
        /// Возвращает или задает значение, которое говорит о том, что для типа адреса включено
        /// очищение страны по признаку не резидент
        /// </summary>
        public bool ClearCountryForNoResident
        {
            get
            {
                if ((MASK != null) && (MASK.Length >= 26))
                {
                    if (this.GetMask(25) == AddressFieldFillingMode.Automatic)
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
            set
            {
                if (value) this.SetMask(AddressFieldFillingMode.Automatic, 25);
                else this.SetMask(AddressFieldFillingMode.NotFilled, 25);
            }
        }

        /// <summary>
        /// Возвращает или задает значение, которое говорит о том, что для типа адреса включено
        /// вычисление по словарю ФИАС адресного объекта
        /// </summary>
        public bool UseFIASDictonary
        {
            get
            {
                if ((MASK != null) && (MASK.Length >= 30))
                {
                    if (this.GetMask(29) == AddressFieldFillingMode.Automatic)
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
            set
            {
                if (value) SetMask(AddressFieldFillingMode.Automatic, 29);
                else SetMask(AddressFieldFillingMode.NotFilled, 29);
            }
        }

        /// <summary>
        /// Тэг для ограничения на доступ к типу адреса.
        /// </summary>
        [RSavedProperty("t39tago", "p_nTAGO")]
        public decimal? ReadAccessTag
        {
            get
            {
                base.CheckLoad();
                return this.nTAGO;
            }
            set
            {
                // Also raises HasUserReadAccess, because that value depends on this tag.
                this.nTAGO = value;
                this.NotifyPropertyChanged("ReadAccessTag");
                this.NotifyPropertyChanged("HasUserReadAccess");
            }
        }

        /// <summary>
        /// Тэг для модификации типа адреса
        /// </summary>
        [RSavedProperty("t39tage", "p_nTAGE")]
        public decimal? ModifyAccessTag
        {
            get
            {
                base.CheckLoad();
                return this.nTAGE;
            }
            set
            {
                // Also raises HasUserModifyAccess, because that value depends on this tag.
                this.nTAGE = value;
                this.NotifyPropertyChanged("ModifyAccessTag");
                this.NotifyPropertyChanged("HasUserModifyAccess");
            }
        }

        /// <summary>
        /// Признак ведения типа адреса
        /// </summary>
        [RSavedProperty("", "p_bPurvey")]
        public bool Purvey
        {
            get
            {
                base.CheckLoad();
                return this.bPurvey;
            }
            set
            {
                this.bPurvey = value;
            }
        }

        /// <summary>
        /// Возвращает или задает значение, указывающее признак обязательной адресации (1/0)
        /// </summary>
        public bool AddressMustFill
        {
            get
            {
                if ((MASK != null) && (MASK.Length >= 1))
                {
                    if (this.GetMask(0) == AddressFieldFillingMode.Automatic)
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
            set
            {
                if (value) this.SetMask(AddressFieldFillingMode.Automatic, 0);
                else this.SetMask(AddressFieldFillingMode.NotFilled, 0);
            }
        }

        /// <summary>
        /// Возвращает или задает признак учета перевода адреса
        /// </summary>
        public LanguageCountryName LanguageCountry
        {
            get 
            {
                // Only the NotFilled value at index 17 means Global. Both Automatic and Manual
                // read as Russian.
                if ((MASK != null) && (MASK.Length >= 18))
                {
                    if (this.GetMask(17) == AddressFieldFillingMode.NotFilled)
                        return LanguageCountryName.Global;
                    else
                        return LanguageCountryName.Russian;
                }
                else
                    return LanguageCountryName.Global;
            }
            set 
            {
                if (value == LanguageCountryName.Global)
                    this.SetMask(AddressFieldFillingMode.NotFilled, 17);
                else
                    this.SetMask(AddressFieldFillingMode.Automatic, 17);
            }
        }

        /// <summary>
        /// Возвращает или задает признак обязательной адресации поля Страна
        /// </summary>
        public AddressFieldFillingMode FillModeCountry
        {
            get
            {
                // Unlike the boolean flags, a missing position reads as Automatic here. A short
                // stored mask therefore makes these fields auto-filled.
                if ((MASK != null) && (MASK.Length >= 2))
                    return this.GetMask(1);
                else
                    return AddressFieldFillingMode.Automatic;
            }
            set { this.SetMask(value, 1); }
        }

        /// <summary>
        /// Возвращает или задает признак обязательной адресации поля Почтовый индекс
        /// </summary>
        public AddressFieldFillingMode FillModePostCode
        {
            get {
                    if ((MASK != null) && (MASK.Length >= 3))
                        return this.GetMask(2);
                    else
                        return AddressFieldFillingMode.Automatic;
                }
            set { this.SetMask(value, 2); }
        }

        /// <summary>
        /// Возвращает или задает признак обязательной адресации поля Область/Край
        /// </summary>
        public AddressFieldFillingMode FillModeRegion
        {
            get
            {
                if ((MASK != null) && (MASK.Length >= 4))
                    return this.GetMask(3);
                else
                    return AddressFieldFillingMode.Automatic;
            }
            set { this.SetMask(value, 3); }
        }

        /// <summary>
        /// Возвращает или задает признак обязательной адресации поля Район области
        /// </summary>
        public AddressFieldFillingMode FillModeArea
        {
            get
            {
                if ((MASK != null) && (MASK.Length >= 5))
                    return this.GetMask(4);
                else
                    return AddressFieldFillingMode.Automatic;
            }
            set { this.SetMask(value, 4); }
        }

        /// <summary>
        /// Возвращает или задает признак обязательной адресации групп полей Город,Нас.пункт.
        /// </summary>
        public AddressFieldFillingMode FillModePopulationAggregate
        {
            // Index 5 is skipped by this class. FillModePopulationAggregate uses index 6 and
            // FillModeCity uses index 21, which is not next to it.
            get
            {
                if ((MASK != null) && (MASK.Length >= 7))
                    return this.GetMask(6);
                else
                    return AddressFieldFillingMode.Automatic;
            }
            set { this.SetMask(value, 6); }
        }


        /// <summary>
        /// Возвращает или задает признак обязательной адресации поля Город
        /// </summary>
        public AddressFieldFillingMode FillModeCity
        {
            get
            {
                if ((MASK != null) && (MASK.Length >= 22))
                    return this.GetMask(21);
                else
                    return AddressFieldFillingMode.Automatic;
            }
            set { this.SetMask(value, 21); }
        }


        /// <summary>
        /// Возвращает или задает признак обязательной адресации групп полей Улица,Ул.Ам,Номер улицы
        /// </summary>
        public AddressFieldFillingMode FillModeStreet
        {
            get
            {
                if ((MASK != null) && (MASK.Length >= 8))
                    return this.GetMask(7);
                else
                    return AddressFieldFillingMode.Automatic;
            }
            set { this.SetMask(value, 7); }
        }


        /// <summary>
        /// Возвращает или задает признак обязательной адресации поля Улица
        /// </summary>
        public AddressFieldFillingMode FillModeStreetName
        {
            get
            {
                if ((MASK != null) && (MASK.Length >= 9))
                    return this.GetMask(8);
                else
                    return AddressFieldFillingMode.Automatic;
            }
            set { this.SetMask(value, 8); }
        }

        /// <summary>
        /// Возвращает или задает признак обязательной адресации поля Дом
        /// </summary>
        public AddressFieldFillingMode FillModeHouse
        {
            get
            {
                if ((MASK != null) && (MASK.Length >= 10))
                    return this.GetMask(9);
                else
                    return AddressFieldFillingMode.Automatic;
            }
            set { this.SetMask(value, 9); }
        }

        /// <summary>
        /// Возвращает или задает признак обязательной адресации поля Строение
        /// </summary>
        public AddressFieldFillingMode FillModeBuilding
        {
            get
            {
                if ((MASK != null) && (MASK.Length >= 11))
                    return this.GetMask(10);
                else
                    return AddressFieldFillingMode.Automatic;
            }
            set { this.SetMask(value, 10); }
        }

        /// <summary>
        /// Возвращает или задает признак обязательной адресации поля Квартира (Офис)
        /// </summary>
        public AddressFieldFillingMode FillModeApartment
        {
            get
            {
                if ((MASK != null) && (MASK.Length >= 12))
                    return this.GetMask(11);
                else
                    return AddressFieldFillingMode.Automatic;
            }
            set { this.SetMask(value, 11); }
        }

        /// <summary>
        /// Возвращает или задает признак автоматического заполнения поля Код ОКАТО
        /// </summary>
        public AddressFieldFillingMode FillModeOKATOCode
        {
            get{
                if ((MASK != null) && (MASK.Length >= 19))
                    return this.GetMask(18);
                else
                    return AddressFieldFillingMode.Automatic; }
            set { this.SetMask(value, 18); }
        }

        /// <summary>
        /// Возвращает или задает признак автоматического заполнения поля Код КЛАДР
        /// </summary>
        public AddressFieldFillingMode FillModeKLADRCode
        {
            get
            {
                if ((MASK != null) && (MASK.Length >= 24))
                    return this.GetMask(23);
                else
                    return AddressFieldFillingMode.Automatic;
            }
            set { this.SetMask(value, 23); }
        }

        /// <summary>
        /// Возвращает или задает признак автоматического заполнения поля План
        /// </summary>
        public AddressFieldFillingMode FillModePlan
        {
            get
            {
                if ((MASK != null) && (MASK.Length >= 27))
                    return this.GetMask(26);
                else
                    return AddressFieldFillingMode.Automatic;
            }
            set { this.SetMask(value, 26); }
        }

        /// <summary>
        /// Возвращает или задает признак автоматического заполнения поля Код ФИАС
        /// </summary>
        public AddressFieldFillingMode FillModeFIASCode
        {
            get
            {
                if ((MASK != null) && (MASK.Length >= 28))
                    return this.GetMask(27);
                else
                    return AddressFieldFillingMode.Automatic;
            }
            set { this.SetMask(value, 27); }
        }

        /// <summary>
        /// Возвращает или задает признак автоматического заполнения поля Код ОКТМО
        /// </summary>
        public AddressFieldFillingMode FillModeOKTMOCode
        {
            get
            {
                if ((MASK != null) && (MASK.Length >= 29))
                    return this.GetMask(28);
                else
                    return AddressFieldFillingMode.Automatic;
            }
            set { this.SetMask(value, 28); }
        }

        /// <summary>
        /// Возвращает текущее значение для позиции
        /// </summary>
        /// <param name="pos">Позиция маски (начинается с 0)</param>
        private AddressFieldFillingMode GetMask(int pos)
        {
            // Reads one digit of the mask. Values 0, 1 and 2 map to NotFilled, Automatic and
            // Manual. Any other digit falls back to Automatic. A position past the end of the
            // mask, or a null mask, throws, which is why every caller checks MASK.Length first.
            int nMask=int.Parse(this.MASK.Substring(pos,1));
            switch(nMask)
            {
                case 0: return AddressFieldFillingMode.NotFilled;
                case 1: return AddressFieldFillingMode.Automatic;
                case 2: return AddressFieldFillingMode.Manual;
                default:return AddressFieldFillingMode.Automatic;
            }
        }

        /// <summary>
        /// Указывает, имеет ли пользователь право на чтение объекта данного типа.
        /// Если тег доступа не задан, то право на объект есть
        /// </summary>
        public bool HasUserReadAccess
        {
            get
            {
                // A null tag means the right is granted without calling RightsHelper. A tag of 0
                // counts as set until NeedToSaveBase clears it.
                if (this.ReadAccessTag != null)
                    return RightsHelper.HasRight(this.ReadAccessTag.Value, 317L);
                else
                    return true;
            }
        }

        /// <summary>
        /// Указывает, имеет ли пользователь право на изменение объекта.
        /// Если тег доступа не задан, то право на объект есть
        /// </summary>
        public bool HasUserModifyAccess
        {
            get
            {
                if (this.ModifyAccessTag != null)
                    return RightsHelper.HasRight(this.ModifyAccessTag.Value, 318L);
                else
                    return true;
            }
        }

        /// <summary>
        /// Устанавливает значение для позиции
        /// </summary>
        /// <param name="pos">Позиция маски (начинается с 0)</param>
        /// <param name="p_enumFFM">Значение для маски</param>
        private void SetMask(AddressFieldFillingMode p_enumFFM, int pos)
        {
            //Если не задовольнось позиция - добавим нужное кол-во нулей
            if (MASK == null)
                MASK = string.Empty;
            if (MASK.Length < (pos + 1))
            {
                // Pads a mask that is too short so that pos exists. Zeros fill the gap and a final
                // "1" lands at pos, which the next line then overwrites. Example: a mask of length
                // 26 with pos 29 gets "0001" appended, giving length 30. A null mask loaded from
                // the database is treated as empty before this padding.
                string strAdd = "1";
                for (int i = 1; i <= (pos - MASK.Length); i++)
                    strAdd = "0" + strAdd;

                MASK += strAdd;
            }
            // Rebuilds the mask with the digit at pos replaced by the enum's integer value. The
            // cast relies on NotFilled, Automatic and Manual having the values 0, 1 and 2,
            // matching what GetMask reads back. If the enum values change, stored masks are
            // misread.
            this.MASK = MASK.Substring(0, pos) + (int)p_enumFFM + MASK.Substring(pos + 1);
        }
        #endregion
    
        #region Переопределенные методы

        protected override bool NeedToSaveBase
        {
            get
            {
                // A side effect of reading this property: a tag of 0 becomes null, so "no tag" is
                // stored as null. The property itself always returns false.
                if (this.ModifyAccessTag == 0)
                    this.ModifyAccessTag = null;
                if (this.ReadAccessTag == 0)
                    this.ReadAccessTag = null;

                return false;
            }
        }

        protected override void VirtSaveBase(IRSaveProvider pConnection)
        {
            // A new object needs an owner type and a non-empty name. The type id is not checked
            // because the save procedure returns it through the InputOutput p_nADRT parameter. All
            // failures are collected and thrown together.
            if (this.New)
            {
                RErrorCollection errors = new RErrorCollection();

                if (this.OwnerType == 0)
                    errors.Add(new RError("", "Сохранение типа адреса не возможно: не определено свойство владельца типа адреса"));
                if (this.Name == null || this.Name == "")
                    errors.Add(new RError("", "Сохранение типа адреса не возможно: не определено свойство название типа адреса"));
                if (errors.Count > 0)
                    throw new RGeneralException(errors);
            }
            //Если объект уже сохранен, то проверим значения необходимых для сохранения полей
            else if (!this.New)
            {
                // An existing object needs both the owner type and the type id. Both are treated
                // as keys for the save.
                if (this.OwnerType == 0 || this.Type == 0)
                    throw new RGeneralException("Сохранение типа адреса не возможно: не определены свойства владельца типа адреса и идентификатор тип адреса");
            }
        }
        
        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            // Checked before the base delete runs, so the delete procedure is never called without
            // both keys.
            if (this.Type == 0 || this.OwnerType == 0)
                throw new RGeneralException("Удаление типа адреса не возможно: не определены свойства владельца типа адреса и идентификатор тип адреса");

            base.VirtDelete(pConnection);
        }
        
        protected override string GetXML()
        {
            // XML export and import both go through RAddressTypeXML built around this instance.
            RAddressTypeXML objectXML= new RAddressTypeXML(this);
            return objectXML.GetXMLClobContent();
        }

        protected override decimal SaveFromXML(IRSaveProvider pConnection, XmlNode loadedFromXMLDocument)
        {
            RAddressTypeXML objectXML = new RAddressTypeXML(this);
            return objectXML.SaveFromXML(loadedFromXMLDocument, pConnection);
        }
        #endregion

        #region IAddressType Implementation

        string IAddressType.Name
        {
            get { return this.Name; }
        }

        #endregion
    }
}

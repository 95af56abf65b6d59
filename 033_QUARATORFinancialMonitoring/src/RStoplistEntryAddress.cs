/*
 * Holds one address row of a stop-list entry: the entry keys, an address type, free-text address,
 * city, country, country code and remark, written through the save procedure named in the class
 * attribute. Each getter calls CheckLoad before it reads its field, and each public setter stores
 * the value and then raises NotifyPropertyChanged. The address type is stored only as a number. On
 * every read it is turned into an object by a lookup that also takes the member type, so the same
 * ID can give different results for a physical and a juridical person.
 */
using System;
using System.Data;

using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.FinancialMonitoring
{
    /// <summary>
    /// Соответствующий субъекту адрес, включая информацию о стране и городе - объект базы данных RST_ADR_T 
    /// </summary>
    [RSavedProcedure("TERROR_PCKG.StoplistEntryAddress_Save", CallLoad = false, AutoAddErrorParam = false)]
    [RSavedClassProperty("", "p_nNew", "New")]
    public class RStoplistEntryAddress : RBaseObject, IStoplistEntryAddress, IStoplistEntryAttributeObsolete
    {
        #region Поля
        
        /// <summary>
        /// Key of the owning stop-list entry. Of the three key fields, only its property lacks the
        /// Obsolete attribute that StoplistID and StoplistSubjectNumber carry.
        /// </summary>
        private decimal m_nStoplistEntryID;
        private decimal m_nStoplistID;
        private decimal m_nStoplistSubjectNumber;
        /// <summary>
        /// Raw address type code. Only the private AddressTypeID reads or writes it, and
        /// AddressType converts it to an object on each read.
        /// </summary>
        private int m_nAddressTypeID;
        /// <summary>
        /// Null until it is set or loaded. The getter writes string.Empty back the first time it
        /// sees null, so after one read the field holds "" and not null.
        /// </summary>
        private string m_sAddress;
        private string m_sCity;
        private string m_sCountry;
        private string m_sCountryCode;
        private string m_sRemark;
        /// <summary>
        /// Short code behind MemberType. The two-argument constructor sets it from the enum; the
        /// parameterless one leaves it at 0, which MemberType reads as JuridicalPerson.
        /// </summary>
        private short m_nMemberTypeInner;
        #endregion

        #region Конструкторы

        /// <summary>
        /// Инициализирует экземпляр RStoplistEntryAddress класса
        /// </summary>
        public RStoplistEntryAddress()
            : base()
        {
        }

        /// <summary>
        /// Инициализирует экземпляр RStoplistEntryAddress класса
        /// </summary>
        /// <param name="bNew">Указывает сохранить ли экземпляр в бд, как новый - при данном значении true</param>
        public RStoplistEntryAddress(bool bNew, StoplistEntryAddressMemberType memberType)
            : base(bNew)
        {
            // Goes through the private setter, so the change notice is raised for MemberType. For
            // example, PhysicalPerson is stored as its short value and read back as PhysicalPerson
            // only if that value is 3.
            MemberTypeInner = (short)memberType;
        }

        #endregion

        #region Свойства

        #region StoplistEntryID
        /// <summary>
        /// Код записи Стоп-Листа
        /// </summary>
        [RSavedProperty("h05slen", "p_nSLEN", DeleteName = "p_nSLEN")]
        [RSavedProperty("p_nSLEN", "", LoadOraType = DbParameterType.udt_decimal, LoadDirection = ParameterDirection.Input)]
        public decimal StoplistEntryID
        {
            get
            {
                // CheckLoad runs before the field is returned, as in every getter here. Setters
                // never call it, so assigning a value does not trigger it.
                CheckLoad();
                return m_nStoplistEntryID;
            }
            set
            {
                m_nStoplistEntryID = value;
                NotifyPropertyChanged(() => StoplistEntryID);
            }
        }
        #endregion

        #region StoplistID
        /// <summary>
        /// Код Стоп-Листа. Параметр #SLID:udt_decimal
        /// </summary>
        [RSavedProperty("h05slid", "p_nSLID", DeleteName = "p_nSLID")]
        [Obsolete("В связи с введением StoplistEntryID, его необходимость под вопросом и возможно будет подвергнута удалению")]
        [RSavedProperty("p_nSLID", "", LoadOraType = DbParameterType.udt_decimal, LoadDirection = ParameterDirection.Input)]
        public decimal StoplistID
        {
            get
            {
                CheckLoad();
                return m_nStoplistID;
            }
            set
            {
                m_nStoplistID = value;
                NotifyPropertyChanged(() => StoplistID);
            }
        }
        #endregion

        #region StoplistSubjectNumber

        /// <summary>
        /// Номер субъекта Стоп-Листа. Параметр #TRID: udt_decimal
        /// </summary>
        [RSavedProperty("h05trid", "p_nTRID", DeleteName = "p_nTRID")]
        [Obsolete("В связи с введением StoplistEntryID, его необходимость под вопросом и возможно будет подвергнута удалению")]
        [RSavedProperty("p_nTRID", "", LoadOraType = DbParameterType.udt_decimal, LoadDirection = ParameterDirection.Input)]
        public decimal StoplistSubjectNumber
        {
            get
            {
                CheckLoad();
                return m_nStoplistSubjectNumber;
            }
            set
            {
                m_nStoplistSubjectNumber = value;
                NotifyPropertyChanged(() => StoplistSubjectNumber);
            }
        }
        #endregion

        #region AddressType

        /// <summary>
        /// Тип адреса
        /// </summary>
        [RSavedProperty("h05adrt", "p_nADRT")]
        private int AddressTypeID
        {
            get
            {
                CheckLoad();
                return m_nAddressTypeID;
            }
            set
            {
                m_nAddressTypeID = value;
            }
        }
        public IStoplistEntryAddressType AddressType
        {
            get
            {
                // Looks the type up again on every read from the current MemberType and
                // AddressTypeID. If the member type changes, the same stored ID can resolve to
                // another type object. RStoplistEntryAddressTypeCollection decides what comes back
                // for an unknown ID.
                return RStoplistEntryAddressTypeCollection.GetAddressTypeByID(MemberType, AddressTypeID);
            }
            set
            {
                // The value must not be null, because TypeID is read from it. The ID goes through
                // the private setter, which raises no notice of its own, so the notice on the next
                // line is the only one.
                AddressTypeID = value.TypeID;
                NotifyPropertyChanged(() => AddressType);
            }
        }

        #endregion

        #region Address
        /// <summary>
        /// Адрес
        /// </summary>
        [RSavedProperty("H05ADDR", "p_sADDR")]
        public string Address
        {
            get
            {
                CheckLoad();
                // Null is replaced by string.Empty and written back without raising a change
                // notice. City, Country, CountryCode and Remark follow the same pattern.
                if (m_sAddress == null)
                {
                    m_sAddress = string.Empty;
                }
                return m_sAddress;
            }
            set
            {
                m_sAddress = value;
                NotifyPropertyChanged(() => Address);
            }
        }
        #endregion

        #region City
        
        [RSavedProperty("H05CITY", "p_sCITY")]
        public string City
        {
            get
            {
                CheckLoad();
                if (m_sCity == null)
                {
                    m_sCity = string.Empty;
                }
                return m_sCity;
            }
            set
            {
                m_sCity = value;
                NotifyPropertyChanged(() => City);
            }
        }
        #endregion

        #region Country
        
        [RSavedProperty("H05CNTR", "p_sCNTR")]
        public string Country
        {
            get
            {
                CheckLoad();
                if (m_sCountry == null)
                {
                    m_sCountry = string.Empty;
                }
                return m_sCountry;
            }
            set
            {
                m_sCountry = value;
                NotifyPropertyChanged(() => Country);
            }
        }
        #endregion

        #region CountryCode
        /// <summary>
        /// Код страны
        /// </summary>
        [RSavedProperty("H05CNCD", "p_sCNCD")]
        public string CountryCode
        {
            get
            {
                CheckLoad();
                if (m_sCountryCode == null)
                {
                    m_sCountryCode = string.Empty;
                }
                return m_sCountryCode;
            }
            set
            {
                m_sCountryCode = value;
                NotifyPropertyChanged(() => CountryCode);
            }
        }
        #endregion

        #region Remark
        /// <summary>
        /// Комментарий
        /// </summary>
        [RSavedProperty("H05RMRK", "p_sRMRK")]
        public string Remark
        {
            get
            {
                CheckLoad();
                if (m_sRemark == null)
                {
                    m_sRemark = string.Empty;
                }
                return m_sRemark;
            }
            set
            {
                m_sRemark = value;
                NotifyPropertyChanged(() => Remark);
            }
        }
        #endregion

        [RSavedProperty("h02stts", "")]
        private short MemberTypeInner
        {
            get
            {
                CheckLoad();
                return m_nMemberTypeInner;
            }
            set
            {
                m_nMemberTypeInner = value;
                // The notice names MemberType because views read that derived value, not this
                // private property. AddressType also depends on it, but no notice is raised for
                // AddressType.
                NotifyPropertyChanged(()=>MemberType);
            }
        }

        private StoplistEntryAddressMemberType MemberType {
            // Reads through MemberTypeInner, so CheckLoad runs before the code is compared.
            get
            {
                // Only the value 3 maps to PhysicalPerson. Every other value, including the default 0,
                // maps to JuridicalPerson.
                if (MemberTypeInner == 3) return StoplistEntryAddressMemberType.PhysicalPerson;
                else return StoplistEntryAddressMemberType.JuridicalPerson;
            }
        }

        #endregion
    }
}

/*
 * Holds one name variant of a stop-list entry: the name text, a remark, a numeric name type and an
 * alternative-name label, written through the save procedure in the class attribute. The raw codes
 * live in private properties that carry the storage attributes. The public NameType and
 * AlternativeNameType convert them to enums on read and write the raw field on assignment. Stored
 * alternative-name text may be a source label, which the getter folds into one of three enum
 * names. The setter writes enum names back, so a value set here reads back unchanged.
 */
using System;
using System.Data;

using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.FinancialMonitoring
{
    /// <summary>
    /// Имя, под которым известна фигурируемая в сообщениях персона - объект базы данных. RST_ENT_NAME_T 
    /// </summary>
    [RSavedProcedure("TERROR_PCKG.StoplistEntryName_Save", CallLoad = false, AutoAddErrorParam = false)]
    [RSavedClassProperty("", "p_nNew", "New")]
    public class RStoplistEntryName : RBaseObject, IStoplistEntryName, IStoplistEntryAttributeObsolete
    {
        #region Поля
        
        /// <summary>
        /// Key of the owning stop-list entry. The other two key fields carry the Obsolete attribute
        /// on their properties.
        /// </summary>
        private decimal m_nStoplistEntryID;
        private decimal m_nStoplistID;
        private decimal m_nStoplistSubjectNumber;
        /// <summary>
        /// Raw name type code. Both NameTypeInner and the NameType setter write it.
        /// </summary>
        private short m_nNameType;
        /// <summary>
        /// Either a source label or an enum name, depending on whether it came from storage or from
        /// the AlternativeNameType setter.
        /// </summary>
        private string m_sAlternativeNameType;
        private string m_sRemark;
        private string m_sName;
        
        #endregion

        #region Конструкторы

        /// <summary>
        /// Инициализирует экземпляр RStoplistEntryName класса
        /// </summary>
        public RStoplistEntryName()
            : base()
        {
        }

        /// <summary>
        /// Инициализирует экземпляр RStoplistEntryName класса
        /// </summary>
        /// <param name="type"></param>
        public RStoplistEntryName(StoplistEntryNameType type)
            : base()
        {
            // The single-argument constructor sets the type without passing bNew to the base
            // constructor, unlike the two-argument one.
            NameType = type;
        }

        /// <summary>
        /// Инициализирует экземпляр RStoplistEntryName класса
        /// </summary>
        /// <param name="bNew"></param>
        /// <param name="type"></param>
        public RStoplistEntryName(bool bNew, StoplistEntryNameType type)
            : base(bNew)
        {
            this.NameType = type;
        }

        #endregion

        #region Свойства

        #region StoplistEntryID
        /// <summary>
        /// Код записи Стоп-Листа
        /// </summary>
        [RSavedProperty("h03slen", "p_nSLEN", DeleteName = "p_nSLEN")]
        [RSavedProperty("p_nSLEN", "", LoadOraType = DbParameterType.udt_decimal, LoadDirection = ParameterDirection.Input)]
        public decimal StoplistEntryID
        {
            get
            {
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
        [RSavedProperty("h03slid", "p_nSLID", DeleteName = "p_nSLID")]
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
        [RSavedProperty("h03trid", "p_nTRID", DeleteName = "p_nTRID")]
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

        #region NameType
        /// <summary>
        /// Тип вариации;
        /// </summary>
        [RSavedProperty("H03FLAG", "p_nFLAG")]
        private short NameTypeInner
        {
            get
            {
                CheckLoad();
                return m_nNameType;
            }
            set
            {
                m_nNameType = value;
                // The notice names the public NameType, which is what readers bind to.
                NotifyPropertyChanged(() => NameType);
            }
        }
        public StoplistEntryNameType NameType
        {
            get
            {
                // A plain cast: any stored short becomes an enum value, even one the enum does not
                // define, and no exception is thrown.
                return (StoplistEntryNameType)NameTypeInner;
            }
            set
            {
                // Writes the field directly, bypassing NameTypeInner, so one notice is raised and
                // CheckLoad is not called.
                m_nNameType = (short)value;
                NotifyPropertyChanged(() => NameType);
            }
        }
        #endregion

        #region AlternativeNameType
        /// <summary>
        /// Тип альтернативного имени
        /// </summary>
        [RSavedProperty("H03TYPE", "p_sTYPE")]
        private string AlternativeNameTypeInner
        {
            get
            {
                CheckLoad();
                // Null is returned as "" but not written back, unlike the getters in the address
                // class.
                return m_sAlternativeNameType ?? string.Empty;
            }
            set
            {
                m_sAlternativeNameType = value;
            }
        }
        public StoplistEntryAlternativeNameType? AlternativeNameType
        {
            get
            {
                // The stored text is a source label or an enum name, so it is mapped before
                // parsing.
                if (string.IsNullOrEmpty(AlternativeNameTypeInner)) return null;
                // Every switch branch either keeps this text or overwrites it, so after the switch
                // it is "fka", "nka" or "aka".
                string result = AlternativeNameTypeInner;
                // Only "Primary Name" gives fka and only "Formerly Known As" gives nka among the
                // labels. The enum names "fka" and "nka" that the setter writes are kept as they
                // are. Every other non-empty text gives aka.
                switch (AlternativeNameTypeInner)
                {
                    case "fka":
                    case "nka":
                        break;
                    case "Primary Name":
                        result = "fka";
                        break;
                    case "Spelling Variation":
                        result = "aka";
                        break;
                    case "Formerly Known As":
                        result = "nka";
                        break;
                    case "Low Quality AKA":
                        result = "aka";
                        break;
                    case "Maiden Name":
                        result = "aka";
                        break;
                    case "Also Known As":
                        result = "aka";
                        break;
                    default:
                        // Covers "aka" as written by the setter, as well as unknown labels. For
                        // example, a stored "aka" reaches this branch and stays "aka".
                        result = "aka";
                        break;
                }
                // For example, stored "Maiden Name" becomes "aka", and "Primary Name" becomes
                // "fka", before parsing.
                return EnumUtility.Parse<StoplistEntryAlternativeNameType>(result);
            }
            set
            {
                if (value == null)
                {
                    // Stores "" rather than null. The getter treats "" as no value, so assigning
                    // null reads back as null.
                    m_sAlternativeNameType = string.Empty;
                }
                else
                {
                    // Stores the enum name, not one of the source labels; the getter's switch
                    // reads it back as it is.
                    m_sAlternativeNameType = value.ToString();
                }

                // Only AlternativeNameType is announced. The field is written directly, so the
                // private property's setter is not used.
                NotifyPropertyChanged(() => AlternativeNameType);
            }
        }
        #endregion

        #region Remark
        /// <summary>
        /// Комментарий
        /// </summary>
        [RSavedProperty("H03RMRK", "p_sRMRK")]
        public string Remark
        {
            get
            {
                CheckLoad();
                // Null is returned as "" without being stored, so the field can stay null after
                // the read.
                return m_sRemark ?? string.Empty;
            }
            set
            {
                m_sRemark = value;
                NotifyPropertyChanged(() => Remark);
            }
        }
        #endregion

        #region Name
        /// <summary>
        /// Текст умени
        /// </summary>
        [RSavedProperty("H03NAME", "p_sNAME")]
        public string Name
        {
            get
            {
                CheckLoad();
                // Same rule as Remark: null reads as "", and the field is left untouched.
                return m_sName ?? string.Empty;
            }
            set
            {
                m_sName = value;
                NotifyPropertyChanged(() => Name);
            }
        }
        #endregion
        #endregion
    }
}

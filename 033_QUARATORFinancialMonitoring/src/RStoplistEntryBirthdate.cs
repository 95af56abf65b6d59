/*
 * Holds one birth record of a stop-list entry: the entry keys, an optional full birth date and a
 * birth year kept as text, written through the save procedure in the class attribute. Assigning a
 * date also rewrites the year from it, so the two normally agree. Assigning the year does not
 * touch the date. Getters call CheckLoad first, and setters raise change notices.
 */
using System;
using System.Data;

using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.FinancialMonitoring
{
    /// <summary>
    /// Объект базы данных RST_BDT_T. Дата рождения/год рождения - сведения о дате или годе рождения персоны, фигурирующей в стоп-листе
    /// </summary>
    [RSavedProcedure("TERROR_PCKG.StoplistEntryBirthdate_Save", CallLoad = false, AutoAddErrorParam = false)]
    [RSavedClassProperty("", "p_nNew", "New")]
    public class RStoplistEntryBirthdate : RBaseObject, IStoplistEntryBirthdate, IStoplistEntryAttributeObsolete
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
        /// Nullable, so a year can be stored without a full date.
        /// </summary>
        private DateTime? m_dtBirthDate;
        /// <summary>
        /// Text, not a number, and it may be null until it is read. The BirthYear getter turns null
        /// into "" and stores it.
        /// </summary>
        private string m_sBirthYear;
        #endregion

        #region Конструкторы

        /// <summary>
        /// Инициализирует экземпляр RStoplistEntryBirthdate класса
        /// </summary>
        public RStoplistEntryBirthdate()
            : base()
        {
        }

        /// <summary>
        /// Инициализирует экземпляр RStoplistEntryBirthdate класса
        /// </summary>
        /// <param name="bNew">Указывает сохранить ли экземпляр в бд, как новый - при данном значении true</param>
        public RStoplistEntryBirthdate(bool bNew)
            : base(bNew)
        {
            
        }

        #endregion

        #region Свойства

        #region StoplistEntryID
        /// <summary>
        /// Код записи Стоп-Листа
        /// </summary>
        [RSavedProperty("h06slen", "p_nSLEN", DeleteName = "p_nSLEN")]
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
        [RSavedProperty("h06slid", "p_nSLID", DeleteName = "p_nSLID")]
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
        [RSavedProperty("h06trid", "p_nTRID", DeleteName = "p_nTRID")]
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

        #region BirthDate
        /// <summary>
        /// Дата рождения
        /// </summary>
        [RSavedProperty("H06DOFB", "p_dtDOFB")]
        public DateTime? BirthDate
        {
            get
            {
                CheckLoad();
                return m_dtBirthDate;
            }
            set
            {
                m_dtBirthDate = value;
                // Only a non-null date rewrites the year; for example, 12 March 1975 sets
                // BirthYear to "1975". Setting the date to null leaves the old year in place, so a
                // year survives clearing the date.
                if (value.HasValue)
                {
                    // Writes the field directly instead of going through the BirthYear setter, so
                    // exactly one BirthYear notice is raised, on the next line.
                    m_sBirthYear = value.Value.Year.ToString();
                    NotifyPropertyChanged(() => BirthYear);
                }
                NotifyPropertyChanged(() => BirthDate);
            }
        }
        #endregion

        #region BirthYear
        /// <summary>
        /// Год рождения
        /// </summary>
        [RSavedProperty("H06YOFB", "p_sYOFB")]
        public string BirthYear
        {
            get
            {
                // CheckLoad runs before the null check, so a loaded year is seen before null is
                // replaced by "".
                CheckLoad();
                if (m_sBirthYear == null)
                {
                    m_sBirthYear = string.Empty;
                }
                return m_sBirthYear;
            }
            set
            {
                m_sBirthYear = value;
                // The date is left unchanged, so a year set here can disagree with BirthDate.
                NotifyPropertyChanged(() => BirthYear);
            }
        }
        #endregion



        #endregion
    }
}

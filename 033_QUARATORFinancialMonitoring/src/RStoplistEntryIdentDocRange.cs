using System;
using System.Data;

using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.FinancialMonitoring
{
    /// <summary>
    /// Диапазон документов, удостоверяющих личность, соответствующих определенному шаблону/диапазону документов - объект базы данных RST_IDN_DOC_RGE_T
    /// </summary>
    [RSavedProcedure("TERROR_PCKG.StoplistEntryIDocRange_Save", CallLoad = false, AutoAddErrorParam = false)]
    [RSavedClassProperty("", "p_nNew", "New")]
    public class RStoplistEntryIdentDocRange : RBaseObject, IStoplistEntryIdentDocRange
    {
        #region Поля

        private decimal m_nStoplistEntryID;
        private decimal m_nStoplistID;
        private decimal m_nStoplistSubjectNumber;
        private int m_nDocumentTypeID;
        private string m_sSeries;
        private string m_sRangeStart;
        private string m_sRangeEnd;
        private string m_sPlaceAndDateOfIssue;
        /// <summary>
        /// A new range starts as SeriesRange even though Series is still empty. Only a later Series
        /// assignment brings the two into agreement.
        /// </summary>
        private StoplistEntryIdentDocRangeType m_RangeType = StoplistEntryIdentDocRangeType.SeriesRange;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Инициализирует экземпляр RStoplistEntryIdentDocRange класса
        /// </summary>
        public RStoplistEntryIdentDocRange()
            : base()
        {
        }

        /// <summary>
        /// Инициализирует экземпляр RStoplistEntryIdentDocRange класса
        /// </summary>
        /// <param name="bNew"></param>
        public RStoplistEntryIdentDocRange(bool bNew)
            : base(bNew)
        {}

        #endregion

        #region Свойства

        #region StoplistEntryID
        /// <summary>
        /// Код записи Стоп-Листа
        /// </summary>
        [RSavedProperty("h13slen", "p_nSLEN", DeleteName = "p_nSLEN")]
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
        [RSavedProperty("h13slid", "p_nSLID", DeleteName = "p_nSLID")]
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
        [RSavedProperty("h13trid", "p_nTRID", DeleteName = "p_nTRID")]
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

        #region RangeType
        /// <summary>
        /// Включает ли Диапазон докуменов, удостоверяющих Личность персоны, который может фигурировать в Стоп-Листе определенную серию документов
        /// </summary>
        public StoplistEntryIdentDocRangeType RangeType
        {
            // RangeType has no saved attribute, so it is never stored. It follows Series only when
            // Series is assigned through its setter.
            get
            {
                return m_RangeType;
            }
            set
            {
                m_RangeType = value;
                // NumberRange means no series. Clearing Series here also reassigns m_RangeType inside
                // the Series setter, which ends as NumberRange and notifies RangeType twice.
                if (value == StoplistEntryIdentDocRangeType.NumberRange)
                {
                    // Choosing SeriesRange does not touch Series. With an empty Series the type stays
                    // SeriesRange until Series is set again.
                    Series = string.Empty;
                }
                NotifyPropertyChanged(() => RangeType);
            }
        }
        #endregion

        #region DocumentType

        /// <summary>
        /// Тип документа
        /// </summary>
        [RSavedProperty("h13dctp", "p_nDCTP")]
        private int DocumentTypeID
        {
            get
            {
                CheckLoad();
                return m_nDocumentTypeID;
            }
            set
            {
                m_nDocumentTypeID = value;
            }
        }
        public IStoplistEntryIdentDocType DocumentType
        {
            get
            {
                // Resolved on every read from the type ID and the stop-list code.
                return RStoplistEntryIdentDocTypeCollection.GetDocumentTypeByID(this.DocumentTypeID, StoplistID);
            }
            set
            {
                // Assigning null throws. Unlike the single document, no type ID clears other
                // fields here.
                DocumentTypeID = value.TypeID;
                NotifyPropertyChanged(() => DocumentType);
            }
        }

        #endregion

        #region Series
        /// <summary>
        /// Документ, удостоверяющий личность. Серия
        /// </summary>
        [RSavedProperty("H13PSER", "p_sPSER")]
        public string Series
        {
            get
            {
                CheckLoad();
                if (m_sSeries == null)
                {
                    m_sSeries = string.Empty;
                }
                return m_sSeries;
            }
            set
            {
                m_sSeries = value;
                // Series and RangeType are tied together: null or empty gives NumberRange, and any text
                // gives SeriesRange. For example, setting "AB" turns a NumberRange range back into SeriesRange.
                if (string.IsNullOrEmpty(value))
                {
                    m_RangeType = StoplistEntryIdentDocRangeType.NumberRange;
                }
                else
                {
                    m_RangeType = StoplistEntryIdentDocRangeType.SeriesRange;
                }
                NotifyPropertyChanged(() => Series);
                // RangeType is changed without its setter, so its notice is raised here by hand.
                NotifyPropertyChanged(() => RangeType);
            }
        }
        #endregion

        #region RangeStart
        /// <summary>
        /// Диапазон документов, удостоверяющих личность, соответствующих определенному шаблону/диапазону документов. Начало диапазона
        /// </summary>
        [RSavedProperty("H13STRG", "p_sSTRG")]
        public string RangeStart
        {
            get
            {
                CheckLoad();
                if (m_sRangeStart == null)
                {
                    m_sRangeStart = string.Empty;
                }
                return m_sRangeStart;
            }
            set
            {
                m_sRangeStart = value;
                NotifyPropertyChanged(() => RangeStart);
            }
        }
        #endregion

        #region RangeEnd
        /// <summary>
        /// Диапазон документов, удостоверяющих личность, соответствующих определенному шаблону/диапазону документов. Конец диапазона
        /// </summary>
        [RSavedProperty("H13FNRG", "p_sFNRG")]
        public string RangeEnd
        {
            get
            {
                CheckLoad();
                if (m_sRangeEnd == null)
                {
                    m_sRangeEnd = string.Empty;
                }
                return m_sRangeEnd;
            }
            set
            {
                m_sRangeEnd = value;
                NotifyPropertyChanged(() => RangeEnd);
            }
        }
        #endregion

        #region PlaceAndDateOfIssue
        /// <summary>
        /// Документ, удостоверяющий личность. Выдан: место и дата выдачи, кем выдан
        /// </summary>
        [RSavedProperty("H13PORG", "p_sPORG")]
        public string PlaceAndDateOfIssue
        {
            get
            {
                CheckLoad();
                if (m_sPlaceAndDateOfIssue == null)
                {
                    m_sPlaceAndDateOfIssue = string.Empty;
                }
                return m_sPlaceAndDateOfIssue;
            }
            set
            {
                m_sPlaceAndDateOfIssue = value;
                NotifyPropertyChanged(() => PlaceAndDateOfIssue);
            }
        }
        #endregion

        #endregion
    }
}

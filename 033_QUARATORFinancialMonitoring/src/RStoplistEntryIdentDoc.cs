/*
 * Holds one identity document of a stop-list entry: the entry keys, a document type ID, series,
 * number and an issue text, written through the save procedure in the class attribute. The
 * document type object is looked up on each read from the stored ID and StoplistID. IsINN derives
 * from the same ID and changes what gets saved. When IsINN is true, reading NeedToSave first
 * empties Series and PlaceAndDateOfIssue and then defers to the base class. Getters call
 * CheckLoad, and setters raise change notices.
 */
using System;
using System.Data;

using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.FinancialMonitoring
{
    /// <summary>
    /// Документ, удостоверяющий личность фигурируемой в Стоп-Листе персоны - объект базы данных RST_IDN_DOC_T
    /// </summary>
    [RSavedProcedure("TERROR_PCKG.StoplistEntryIdentDoc_Save", CallLoad = false, AutoAddErrorParam = false)]
    [RSavedClassProperty("", "p_nNew", "New")]
    public class RStoplistEntryIdentDoc : RBaseObject, IStoplistEntryIdentDoc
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
        /// Raw document type code. DocumentType and IsINN both read it through the private
        /// DocumentTypeID, whose setter raises no notice.
        /// </summary>
        private int m_nDocumentTypeID;
        private string m_sSeries;
        private string m_sNumber;
        private string m_sPlaceAndDateOfIssue;
        
        #endregion

        #region Конструкторы

        /// <summary>
        /// Инициализирует экземпляр RStoplistEntryIdentDoc класса
        /// </summary>
        public RStoplistEntryIdentDoc()
            : base()
        {
        }

        /// <summary>
        /// Инициализирует экземпляр RStoplistEntryIdentDoc класса
        /// </summary>
        /// <param name="bNew"></param>
        public RStoplistEntryIdentDoc(bool bNew)
            : base(bNew)
        {}

        #endregion

        #region Свойства

        #region StoplistEntryID
        /// <summary>
        /// Код записи Стоп-Листа
        /// </summary>
        [RSavedProperty("h04slen", "p_nSLEN", DeleteName = "p_nSLEN")]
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
        [RSavedProperty("h04slid", "p_nSLID", DeleteName = "p_nSLID")]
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
        [RSavedProperty("h04trid", "p_nTRID", DeleteName = "p_nTRID")]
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

        #region DocumentType

        /// <summary>
        /// Тип документа
        /// </summary>
        [RSavedProperty("h04dctp", "p_nDCTP")]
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
                // Resolved again on every read from the current DocumentTypeID and StoplistID, so
                // changing StoplistID can change the result for the same ID.
                return RStoplistEntryIdentDocTypeCollection.GetDocumentTypeByID(this.DocumentTypeID, StoplistID);
            }
            set
            {
                // The value must not be null, because TypeID is read from it.
                DocumentTypeID = value.TypeID;
                NotifyPropertyChanged(() => DocumentType);
                // IsINN is computed from DocumentTypeID, so it is announced here as well. This
                // setter is the only place in the class that can change it after loading.
                NotifyPropertyChanged(() => IsINN);
            }
        }

        #endregion

        #region Series
        /// <summary>
        /// Документ, удостоверяющий личность. Серия
        /// </summary>
        [RSavedProperty("H04PSER", "p_sPSER")]
        public string Series
        {
            get
            {
                CheckLoad();
                // Null is replaced by string.Empty and stored, as in Number and
                // PlaceAndDateOfIssue. NeedToSave relies on this setter to clear the value.
                if (m_sSeries == null)
                {
                    m_sSeries = string.Empty;
                }
                return m_sSeries;
            }
            set
            {
                m_sSeries = value;
                NotifyPropertyChanged(() => Series);
            }
        }
        #endregion

        #region Number
        /// <summary>
        /// Документ, удостоверяющий личность. Номер
        /// </summary>
        [RSavedProperty("H04PNUM", "p_sPNUM")]
        public string Number
        {
            get
            {
                CheckLoad();
                if (m_sNumber == null)
                {
                    m_sNumber = string.Empty;
                }
                return m_sNumber;
            }
            set
            {
                m_sNumber = value;
                NotifyPropertyChanged(() => Number);
            }
        }
        #endregion

        #region PlaceAndDateOfIssue
        /// <summary>
        /// Документ, удостоверяющий личность. Выдан: место и дата выдачи, кем выдан
        /// </summary>
        [RSavedProperty("H04PORG", "p_sPORG")]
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

        public bool IsINN
        {
            // Compares the stored type code with 13. Any other code, including 0 on a fresh
            // object, gives false.
            get { return DocumentTypeID == 13; }
        }

        public override bool NeedToSave
        {
            // This getter has side effects: when IsINN is true, reading it clears two fields
            // through their setters, which raises change notices each time, even when the fields
            // are already empty.
            get
            {
                if (IsINN)
                {
                    // For example, a document of type 13 with Series "45 06" has Series "" after
                    // NeedToSave is read. Number is kept.
                    Series = string.Empty;
                    PlaceAndDateOfIssue = string.Empty;
                }
                // The fields are cleared before the base property is read, so whatever
                // base.NeedToSave checks already sees the emptied values.
                return base.NeedToSave;
            }
        }

        #endregion
    }
}

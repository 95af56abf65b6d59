/*
 * Models the identity documents of an FBS request subject and the FBS catalogue of document kinds,
 * mapped to stored procedures by attributes. Each document links to its parent RQueryFBS, either
 * given at construction or attached by RIdentDocFBSCollection as rows are read, and takes the
 * parent's ID when saved. The document kind is stored as an ID and resolved against a catalogue
 * list that is loaded once and shared by all instances.
 */
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;

namespace QUARATOR.Business.Document
{
    /// <summary>
    /// Документ, удостоверяющий личность субъекта запроса ФБС.
    /// </summary>
    [RLoadProcedure("FBS_QUERY.IdentDoc_Get")]
    [RSavedProcedure("FBS_QUERY.IdentDoc_Save")]
    [RDeleteProcedure("FBS_QUERY.IdentDoc_Delete")]
    [RSavedClassProperty("FBSIDID", "p_nFBSIDID", "ID", SavedDirection = System.Data.ParameterDirection.InputOutput)]
    [RSavedClassProperty("", "p_New", "New")]
    public class RIdentDocFBS : RObject
    {
        /// <summary>
        /// Shared by all documents and filled on the first read of FBSIdentDocTypeList; it is never
        /// reloaded afterwards.
        /// </summary>
        private static List<RFBSIdentDocType> m_FBSIdentDocTypeList;

        private decimal m_QueryID;
        private RQueryFBS m_Query;
        private decimal? m_IdentDocTypeID;
        private string m_Series;
        private string m_Number;

        public RIdentDocFBS()
        {
        }

        /// <param name="query">The request the document belongs to.</param>
        /// <param name="isNew">A row added on the screen, not yet saved.</param>
        public RIdentDocFBS(RQueryFBS query, bool isNew)
        {
            m_Query = query;
            // Setting New lets a row added on screen be inserted on save; the parameterless
            // constructor leaves the default.
            New = isNew;
        }

        /// <summary>
        /// Виды документов, принимаемые ФБС
        /// </summary>
        public static List<RFBSIdentDocType> FBSIdentDocTypeList
        {
            get
            {
                if (m_FBSIdentDocTypeList == null)
                {
                    var types = new RFBSIdentDocTypeCollection();
                    types.Load();
                    m_FBSIdentDocTypeList = types.ToList();
                }
                return m_FBSIdentDocTypeList;
            }
        }

        /// <summary>
        /// Set-only; the collection uses it to attach each loaded row to its request.
        /// </summary>
        internal RQueryFBS Query
        {
            set { m_Query = value; }
        }

        /// <summary>
        /// The request's ID is read when saving, so a row of a new request gets it once the
        /// request is saved.
        /// </summary>
        [RSavedProperty("FBSQRID", "p_nFBSQRID")]
        private decimal QueryID
        {
            // Prefers the live parent's ID, so a row created before its request was saved picks up
            // the ID assigned later; m_QueryID is used only when there is no parent.
            get { return m_Query != null ? m_Query.ID : m_QueryID; }
            set { m_QueryID = value; }
        }

        [RSavedProperty("FBSDTID", "p_nFBSDTID")]
        private decimal? IdentDocTypeID
        {
            get { return m_IdentDocTypeID; }
            set { m_IdentDocTypeID = value; }
        }

        /// <summary>
        /// Вид документа
        /// </summary>
        public RFBSIdentDocType IdentDocType
        {
            // Resolved by ID against the shared list on each read. An ID missing from the list
            // yields null, and the first read triggers the catalogue load.
            get { return m_IdentDocTypeID == null ? null : FBSIdentDocTypeList.FirstOrDefault(type => type.ID == m_IdentDocTypeID.Value); }
            set { m_IdentDocTypeID = value != null ? value.ID : (decimal?)null; NotifyPropertyChanged("IdentDocType"); }
        }

        [RSavedProperty("FBSSERI", "p_sFBSSERI")]
        public string Series
        {
            get { return m_Series; }
            set { m_Series = value; NotifyPropertyChanged("Series"); }
        }

        [RSavedProperty("FBSNUMB", "p_sFBSNUMB")]
        public string Number
        {
            get { return m_Number; }
            set { m_Number = value; NotifyPropertyChanged("Number"); }
        }
    }

    /// <summary>
    /// Документы субъекта запроса ФБС.
    /// </summary>
    [RReadCollection("FBS_QUERY.IdentDoc_List", ColID = "FBSIDID")]
    public class RIdentDocFBSCollection : RObjectCollection<RIdentDocFBS>
    {
        private readonly RQueryFBS m_Query;

        public RIdentDocFBSCollection(RQueryFBS query)
        {
            m_Query = query;
        }

        /// <summary>
        /// Passed as the list procedure's parameter, so only rows of this request are read; the
        /// collection therefore needs a non-null request.
        /// </summary>
        [RServiceProperty("p_nFBSQRID")]
        private decimal QueryID
        {
            get { return m_Query.ID; }
        }

        protected override RIdentDocFBS CreateObject(System.Data.IDataRecord reader)
        {
            // Attaches each row to the same request object, so its QueryID follows that request.
            RIdentDocFBS doc = base.CreateObject(reader);
            doc.Query = m_Query;
            return doc;
        }
    }

    /// <summary>
    /// Вид документа, удостоверяющего личность, в кодировке ФБС.
    /// </summary>
    public class RFBSIdentDocType : RObject
    {
        private string m_FBSDocType;
        private string m_FBSName;

        [RSavedProperty("FBS_DOC_TYPE")]
        public string FBS_DOC_TYPE
        {
            get { return m_FBSDocType; }
            set { m_FBSDocType = value; }
        }

        [RSavedProperty("FBS_NAME")]
        public string FBS_NAME
        {
            get { return m_FBSName; }
            set { m_FBSName = value; }
        }
    }

    /// <summary>
    /// Виды документов ФБС.
    /// </summary>
    [RReadCollection("FBS_QUERY.IdentDocType_List", ColID = "FBSDTID")]
    public class RFBSIdentDocTypeCollection : RObjectCollection<RFBSIdentDocType>
    {
    }
}

/*
 * Business object for one account of an FBS request subject, loaded, saved and deleted through the
 * procedures its attributes name. ID travels as an in/out parameter and New as p_New. Each account
 * reports its request's ID from the attached RQueryFBS when one is set, and otherwise from the
 * value it loaded. The collection reads one request's accounts, sending that request's ID, and
 * attaches the request to every account it creates.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Document
{
    /// <summary>
    /// Счет субъекта запроса ФБС.
    /// </summary>
    [RLoadProcedure("FBS_QUERY.Account_Get")]
    [RSavedProcedure("FBS_QUERY.Account_Save")]
    [RDeleteProcedure("FBS_QUERY.Account_Delete")]
    [RSavedClassProperty("FBSACID", "p_nFBSACID", "ID", SavedDirection = System.Data.ParameterDirection.InputOutput)]
    [RSavedClassProperty("", "p_New", "New")]
    public class RAccountFBS : RObject
    {
        /// <summary>
        /// Used only while no request object is attached.
        /// </summary>
        private decimal m_QueryID;
        private RQueryFBS m_Query;
        private string m_ACCN;

        public RAccountFBS()
        {
        }

        /// <param name="query">The request the account belongs to.</param>
        /// <param name="isNew">A row added on the screen, not yet saved.</param>
        public RAccountFBS(RQueryFBS query, bool isNew)
        {
            // Setting the request here makes QueryID follow the request object rather than the
            // stored value.
            m_Query = query;
            New = isNew;
        }

        internal RQueryFBS Query
        {
            set { m_Query = value; }
        }

        [RSavedProperty("FBSQRID", "p_nFBSQRID")]
        private decimal QueryID
        {
            // Prefers the attached request's current ID over the loaded one, so the account always
            // reports the ID its request holds now.
            get { return m_Query != null ? m_Query.ID : m_QueryID; }
            set { m_QueryID = value; }
        }

        /// <summary>
        /// Номер счета
        /// </summary>
        [RSavedProperty("FBSACCN", "p_sFBSACCN")]
        public string ACCN
        {
            get { return m_ACCN; }
            set { m_ACCN = value; NotifyPropertyChanged("ACCN"); }
        }
    }

    /// <summary>
    /// Счета субъекта запроса ФБС.
    /// </summary>
    [RReadCollection("FBS_QUERY.Account_List", ColID = "FBSACID")]
    public class RAccountFBSCollection : RObjectCollection<RAccountFBS>
    {
        private readonly RQueryFBS m_Query;

        public RAccountFBSCollection(RQueryFBS query)
        {
            m_Query = query;
        }

        [RServiceProperty("p_nFBSQRID")]
        private decimal QueryID
        {
            // Requires a request: a collection built with null fails here when its list is read.
            get { return m_Query.ID; }
        }

        protected override RAccountFBS CreateObject(System.Data.IDataRecord reader)
        {
            RAccountFBS account = base.CreateObject(reader);
            // Attaching the request makes every listed account report the request's live ID when
            // saved.
            account.Query = m_Query;
            return account;
        }
    }
}

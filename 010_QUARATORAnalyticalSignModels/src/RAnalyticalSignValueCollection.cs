/*
 * Defines two collections of analytical sign values, each read by the procedure named in its
 * RReadCollection attribute, with F31AVID as the item id column. The first is filtered by DocID,
 * FHTP, CorrespID, DebitID and CreditID; the second by document, document type and account ids and
 * can be split by value type. Every filter property is a plain field bound to a parameter name and
 * starts at 0.
 */
namespace QUARATOR.AnalyticalSign.Models
{
    using System.Collections.Generic;
    using System.Data;
    using QUARATOR.Common;

    [RReadCollection("ANALYTICAL_SIGN.GetAnalyticalSignValues", ColID = "F31AVID", ThisOnly = true)]
    public class RAnalyticalSignValueCollection : RObjectCollection<RAnalyticalSignValue>
    {
        private decimal m_nDocID;
        private decimal m_nFHTP;
        private decimal m_nDebAccID;
        private decimal m_nCredAccID;
        private decimal m_nCorrespID;

        public RAnalyticalSignValueCollection()
        {
            m_nDocID = 0;
            m_nFHTP = 0;
            m_nDebAccID = 0;
            m_nCredAccID = 0;
            m_nCorrespID = 0;
        }

        /// <summary>
        /// Wraps an existing sequence without running the parameterless constructor; the filter
        /// fields still hold the decimal default of 0.
        /// </summary>
        public RAnalyticalSignValueCollection(IEnumerable<RAnalyticalSignValue> coll) : base(coll) { }

        [RServiceProperty("p_nFDID")]
        public decimal DocID
        {
            get { return m_nDocID; }
            set { m_nDocID = value; }
        }

        [RServiceProperty("p_nFHTP")]
        public decimal FHTP
        {
            get { return m_nFHTP; }
            set { m_nFHTP = value; }
        }

        [RServiceProperty("p_nCTPN")]
        public decimal CorrespID
        {
            get { return m_nCorrespID; }
            set { m_nCorrespID = value; }
        }

        [RServiceProperty("p_nDEBN")]
        public decimal DebitID
        {
            get { return m_nDebAccID; }
            set { m_nDebAccID = value; }
        }

        [RServiceProperty("p_nCRDN")]
        public decimal CreditID
        {
            get { return m_nCredAccID; }
            set { m_nCredAccID = value; }
        }

    }


    /// <summary>
    /// Represents the collection of required signs for the journal record. The value of the Signs object are contained in the collection.
    /// </summary>
    [RReadCollection("ANALYTICAL_SIGN.GetAllAnalyticalSignByParams", ColID = "F31AVID", ThisOnly=true)]
    public class RAnalyticalSignValueFullCollection : RObjectCollection<RAnalyticalSignValue>
    {
        private decimal m_DocId;
        private decimal m_DocTypeId;
        private decimal m_CorrId;
        private decimal m_DbtAccId;
        private decimal m_CrdAccId;

        public RAnalyticalSignValueFullCollection()
        {
            m_DocId = 0;
            m_DocTypeId = 0;
            m_CorrId = 0;
            m_DbtAccId = 0;
            m_CrdAccId = 0;
        }

        /// <summary>
        /// Unlike the first collection, these parameters are declared input-only and typed as
        /// Oracle numbers.
        /// </summary>
        [RServiceProperty("p_F31FDID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.OracleNumber)]
        public decimal DocId
        {
            get { return m_DocId; }
            set { m_DocId = value; }
        }

        [RServiceProperty("p_F29FHTP", Direction = ParameterDirection.Input, OutDbType = DbParameterType.OracleNumber)]
        public decimal DocTypeId
        {
            get { return m_DocTypeId; }
            set { m_DocTypeId = value; }
        }

        [RServiceProperty("p_F29DANC", Direction = ParameterDirection.Input, OutDbType = DbParameterType.OracleNumber)]
        public decimal DbtAccId
        {
            get { return m_DbtAccId; }
            set { m_DbtAccId = value; }
        }

        [RServiceProperty("p_F29CANC", Direction = ParameterDirection.Input, OutDbType = DbParameterType.OracleNumber)]
        public decimal CrdAccId
        {
            get { return m_CrdAccId; }
            set { m_CrdAccId = value; }
        }

        [RServiceProperty("p_F29CPTN", Direction = ParameterDirection.Input, OutDbType = DbParameterType.OracleNumber)]
        public decimal CorrId
        {
            get { return m_CorrId; }
            set { m_CorrId = value; }
        }

        /// <summary>
        /// Returns a new collection holding the items whose Type equals part, in their original
        /// order; the items are shared, not copied, and the result's filter properties stay 0. With
        /// no match the result is empty. For example, if two of five items have Type Non, passing
        /// Non returns those two.
        /// </summary>
        public RAnalyticalSignValueFullCollection getValuesByPart(RAnalyticalSignValueTypes part)
        {
            var returnValue = new RAnalyticalSignValueFullCollection();
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].Type == part)
                {
                    returnValue.Add(this[i]);
                }
            }
            return returnValue;
        }
        

    }
}

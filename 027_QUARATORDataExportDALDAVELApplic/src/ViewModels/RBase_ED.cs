/*
 * Models a stored electronic message record whose scalar fields map to named stored-procedure
 * parameters through attributes, and which links to child pockets, child messages and incoming
 * payment documents. Scalar getters call CheckLoad before returning their field. Link collections
 * are fetched once and cached, and a record with ID 0 or less gets an empty collection instead of
 * a fetch. The All... properties walk these links recursively into flat lists. Parent first asks a
 * service adapter for the owner's type ID and then builds the owner through the business object
 * factory.
 */
using System;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Business.Repository;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core.Cloning.Serialization;
using QUARATOR.Business.Core.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    [RLoadProcedure("EMPTY")]
    public abstract class RBaseED : RObject, IUFEBMED
    {
        protected decimal m_ClobId;
        protected DateTime m_OperDayDate;
        protected decimal m_ParentId;
        protected string m_AdditionalInfoString;
        protected decimal m_EDNumber;
        /// <summary>
        /// Caches for the three link collections; null means not fetched yet, and each getter fills
        /// its cache on first read.
        /// </summary>
        protected ChildrenPocketESIDCollection m_ChildrenPockets;
        protected ChildrenESIDsCollection m_ESIDs;
        protected RESIDUFEBMIncomingEPDCollection m_IncomingEPDCollection;
        protected decimal m_Status;
        protected decimal m_ParentTypeId;
        /// <summary>
        /// Cached owner record, filled on the first read of Parent when ParentId is nonzero.
        /// </summary>
        protected RBaseED m_Parent;
        protected DateTime m_CreateDate;
        
        public RBaseED()
        {
            m_AdditionalInfoString = string.Empty;
            m_OperDayDate = new DateTime();
            m_CreateDate = new DateTime();
        }
        
        public RBaseED(decimal id): base(id)
        {
            m_AdditionalInfoString = string.Empty;
            m_OperDayDate = new DateTime();
            m_CreateDate = new DateTime();
        }
        
        [RSavedProperty("B98RND3", "p_nB98RND3")]
        public decimal ClobId
        {
            get
            {
                CheckLoad();
                return m_ClobId;
            }
            set
            {
                m_ClobId = value;
            }
        }
        
        [RSavedProperty("B98P012", "p_nB98P012")]
        public DateTime OperDayDate
        {
            get
            {
                CheckLoad();
                return m_OperDayDate;
            }
            set
            {
                m_OperDayDate = value;
            }
        }
        
        [RSavedProperty("B98ROID", "p_nB98ROID")]
        public decimal ParentId
        {
            get
            {
                CheckLoad();
                return m_ParentId;
            }
            set
            {
                m_ParentId = value;
            }
        }
        
        [RSavedProperty("B98INFO", "p_nB98INFO")]
        public string AdditionalInfoString
        {
            get
            {
                CheckLoad();
                return m_AdditionalInfoString;
            }
            set
            {
                m_AdditionalInfoString = value;
            }
        }
        
        [RSavedProperty("B98RNID", "p_nB98RNID")]
        public decimal EDNumber
        {
            get
            {
                CheckLoad();
                return m_EDNumber;
            }
            set
            {
                m_EDNumber = value;
            }
        }
        
        [RSavedProperty("B98SCDE", "p_nB98SCDE")]
        //Статус взаимодействия с внешней системой
        public decimal Status
        {
            get
            {
                CheckLoad();
                return m_Status;
            }
            set
            {
                m_Status = value;
            }
        }
        
        [RSavedProperty("CRDT", "")]
        public DateTime CreateDate
        {
            get
            {
                CheckLoad();
                return m_CreateDate;
            }
            set
            {
                m_CreateDate = value;
            }
        }

        //номера ЭПД, по которым пришел запрос на получение данных
        public IList<string> EDNumbers
        {
            get
            {
                // Splits the stored info string on commas and drops empty pieces, so "12,,34,"
                // gives two entries; spaces are kept, so "12, 34" gives "12" and " 34".
                var strarr = AdditionalInfoString.Split(new char[] {','},StringSplitOptions.RemoveEmptyEntries);
                return strarr != null ? strarr.ToList() : new List<string>();
            }
        }

        /// <summary>
        /// Subclasses override this to name their own message kind; the base returns a fixed label.
        /// </summary>
        public virtual string MessageType { get { return "BaseED"; } }

        [RLinkCollectionProperty("ID", "ID")]
        public ChildrenPocketESIDCollection ChildrenPockets
        {
            get
            {
                if (m_ChildrenPockets == null)
                {
                    CheckLoad();
                    // A record with ID 0 or less has nothing stored yet, so it gets an empty
                    // collection instead of a fetch; the result is cached until the setter
                    // replaces it.
                    m_ChildrenPockets = (ID > 0) ? (ChildrenPocketESIDCollection)StdGet(m_ChildrenPockets, "ChildrenPockets") : new ChildrenPocketESIDCollection();
                }
                return m_ChildrenPockets;
            }
            set { m_ChildrenPockets = value; }
        }

        public ChildrenPocketESIDCollection AllChildrenPockets
        {
            get
            {
                // Built fresh on every read. For each direct child pocket it adds the pocket
                // itself, then that pocket's own descendants, then the descendant pockets of every
                // message under it. Nested results are filtered with Contains against what is
                // already collected, so a pocket reachable along two of these paths is added once.
                var result = new ChildrenPocketESIDCollection();
                foreach (RBaseED item in ChildrenPockets)
                {
                    result.Add(item);
                    result.AddRange(item.AllChildrenPockets.Where(child => !result.Contains(child)));
                    foreach (RBaseED esidItem in item.ESIDs)
                        result.AddRange(esidItem.AllChildrenPockets.Where(child => !result.Contains(child)));
                }
                return result;
            }
        }
        
        [RLinkCollectionProperty("ID", "ID")]
        public ChildrenESIDsCollection ESIDs
        {
            get
            {
                if (m_ESIDs == null)
                {
                    CheckLoad();
                    m_ESIDs = (ID > 0) ? (ChildrenESIDsCollection)StdGet(m_ESIDs, "ESIDs") : new ChildrenESIDsCollection();
                }
                return m_ESIDs;
            }
            set { m_ESIDs = value; }
        }
        
        public ChildrenESIDsCollection AllESIDs
        {
            get
            {
                // Recomputed on every read in three passes. First it collects the messages of
                // every pocket in the flattened pocket tree, then it adds this record's own
                // messages if they are absent. Finally it gathers each collected message's
                // AllESIDs recursively and merges them, skipping duplicates, so a message
                // reachable both directly and through a pocket appears once.
                var result = new ChildrenESIDsCollection();
                foreach (RBaseED item in AllChildrenPockets)
                    result.AddRange(item.ESIDs.Where(child => !result.Contains(child)));
                result.AddRange(ESIDs.Where(item => !result.Contains(item)));
                var all_result = new ChildrenESIDsCollection();
                foreach (RBaseED item in result)
                    all_result.AddRange(item.AllESIDs.Where(child => !all_result.Contains(child)));
                result.AddRange(all_result.Where(item => !result.Contains(item)));
                return result;
            }
        }
        
        [RLinkCollectionProperty("ESIDID", "ID")]
        public RESIDUFEBMIncomingEPDCollection IncomingEPDCollection
        {
            get
            {
                if (m_IncomingEPDCollection == null)
                {
                    CheckLoad();
                    m_IncomingEPDCollection = (ID > 0) ? (RESIDUFEBMIncomingEPDCollection)StdGet(m_IncomingEPDCollection, "IncomingEPDCollection") : new RESIDUFEBMIncomingEPDCollection();
                }
                return m_IncomingEPDCollection;
            }
            set { m_IncomingEPDCollection = value; }
        }

        public bool IsInputMessage // Input
        {
            get
            {
                // A zero EDNumber marks the record as input; IsOutputMessage is the exact
                // negation, so every record is exactly one of the two.
                return EDNumber == 0;
            }
        }

        public bool IsOutputMessage // Output
        {
            get
            {
                return EDNumber != 0;
            }
        }

        public RBaseED Parent
        {
            get
            {
                // A ParentId of 0 returns null without a lookup. Otherwise the owner's type is
                // queried first, because the factory needs both ID and type. If the built object
                // is not an RBaseED the cast yields null, nothing is cached, and the next read
                // queries again.
                if (m_Parent == null && ParentId != 0)
                {
                    GetParentTypeIDAdapter adapter = new GetParentTypeIDAdapter(ParentId);
                    adapter.Execute();
                    m_Parent = RBusinessObjectFactory.Current.GetObject(ParentId, adapter.TypeID) as RBaseED;
                }
                return m_Parent;
            }
        }
    }


    [RServiceName("UFEBM_DATA_EXCHANGE.C_GetParentEDTypeID", AutoAddErrorParam = false)]
    //Получение типа документа владельца на ЭПД или документа
    public class GetParentTypeIDAdapter : RExecServiceAdapter
    {
        decimal m_EDID;
        long m_TypeID;

        public GetParentTypeIDAdapter(decimal EDId)
        {
            m_EDID = EDId;
            m_TypeID = 0;
        }

        [RServiceProperty("p_ID", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal EPDID
        {
            get
            {
                return m_EDID;
            }
            set
            {
                m_EDID = value;
            }
        }

        [RServiceProperty("p_TypeID", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Int64)]
        public long TypeID
        {
            get
            {
                return m_TypeID;
            }
            set
            {
                m_TypeID = value;
            }
        }
    }
}

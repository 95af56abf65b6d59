using System;
using System.Data;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.DataExport
{
    /// <summary>
    /// SWIFT message (MT): its type name (as "MT103"), state, fields, the document it was formed
    /// for and the messages formed from it (the cover MT202 of an MT103).
    /// </summary>
    [RLoadProcedure("SWIFT_DATA_EXCHANGE.GetMessageMT", ThisOnly = true)]
    [RSavedProcedure("SWIFT_DATA_EXCHANGE.SaveMessageMT", ThisOnly = true)]
    [RSavedClassProperty("p_ID", "p_nID", "ID", LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.InputOutput)]
    public class RSWIFTMessageMT : RObject
    {
        private SWIFTMTStatuses m_Status;
        private string m_TypeSymbol;
        private decimal? m_DocumentID;
        private decimal? m_ParentFileID;
        private decimal? m_ExportOPID;
        private RSWIFTMessageFieldCollection m_FieldsCollection;
        private RSWIFTMessageMTCollection m_ChildMessages;

        public RSWIFTMessageMT()
            : base()
        {
            SetTypeID(RObjectStandardTypes.RSWIFTMessage);
            m_TypeSymbol = string.Empty;
        }

        public RSWIFTMessageMT(decimal id)
            : base(id)
        {
            SetTypeID(RObjectStandardTypes.RSWIFTMessage);
        }

        /// <summary>
        /// Состояние сообщения
        /// </summary>
        [RSavedProperty("B51STAT", "p_nStatus")]
        public SWIFTMTStatuses Status
        {
            get { CheckLoad(); return m_Status; }
            set { m_Status = value; }
        }

        /// <summary>
        /// Символ-разделитель, с которым сообщение выгружается
        /// </summary>
        [RSavedProperty("B51TSYM", "p_sTypeSymbol")]
        public string TypeSymbol
        {
            get { CheckLoad(); return m_TypeSymbol; }
            set { m_TypeSymbol = value; }
        }

        /// <summary>
        /// Идентификатор документа, по которому сформировано сообщение
        /// </summary>
        [RSavedProperty("B51DCID", "p_nDocumentID")]
        public decimal? DocumentID
        {
            get { CheckLoad(); return m_DocumentID; }
            set { m_DocumentID = value; }
        }

        /// <summary>
        /// Идентификатор сообщения, из которого сформировано это
        /// </summary>
        [RSavedProperty("B51PFID", "p_nParentFileID")]
        public decimal? ParentFileID
        {
            get { CheckLoad(); return m_ParentFileID; }
            set { m_ParentFileID = value; }
        }

        /// <summary>
        /// Идентификатор операции, сформировавшей сообщение
        /// </summary>
        [RSavedProperty("B51EOID", "p_nExportOPID")]
        public decimal? ExportOPID
        {
            get { CheckLoad(); return m_ExportOPID; }
            set { m_ExportOPID = value; }
        }

        /// <summary>
        /// Поля сообщения
        /// </summary>
        [RLinkCollectionProperty("ID", "MessageID")]
        public RSWIFTMessageFieldCollection FieldsCollection
        {
            get
            {
                if (m_FieldsCollection == null)
                {
                    m_FieldsCollection = (ID > 0) ? (RSWIFTMessageFieldCollection)StdGet(m_FieldsCollection, "FieldsCollection") : new RSWIFTMessageFieldCollection();
                }
                return m_FieldsCollection;
            }
        }

        /// <summary>
        /// Сообщения, сформированные из этого
        /// </summary>
        [RLinkCollectionProperty("ID", "ParentFileID")]
        public RSWIFTMessageMTCollection ChildMessages
        {
            get
            {
                if (m_ChildMessages == null)
                {
                    m_ChildMessages = (ID > 0) ? (RSWIFTMessageMTCollection)StdGet(m_ChildMessages, "ChildMessages") : new RSWIFTMessageMTCollection();
                }
                return m_ChildMessages;
            }
        }

        /// <summary>
        /// Референс сообщения: значение его поля 20
        /// </summary>
        public string Reference
        {
            get
            {
                RSWIFTMessageField field = FieldsCollection.FirstOrDefault(cur => cur.TypicalField != null && cur.TypicalField.Code == "20");
                return field != null ? field.Value : string.Empty;
            }
        }

        /// <summary>
        /// The message formed for the document, or null.
        /// </summary>
        public static RSWIFTMessageMT GetSWIFTMessageBySourceDocument(decimal documentID)
        {
            RSWIFTMessageMTCollection messages = new RSWIFTMessageMTCollection();
            messages.DocumentID = documentID;
            messages.Load();
            return messages.FirstOrDefault();
        }

        /// <summary>
        /// Checks the message against the SWIFT rules of its type on the current phase; the
        /// service returns the broken rules as errors.
        /// </summary>
        public static void checkSWIFTRules(RSWIFTMessageMT message, IRSaveProvider provider, IScriptState scriptState)
        {
            RCheckSWIFTRulesAdapter adapter = new RCheckSWIFTRulesAdapter();
            adapter.MessageID = message.ID;
            adapter.PhaseID = scriptState.PHID;
            adapter.Execute(provider);
        }

        /// <summary>
        /// Checks that the fields the phase needs stand in the message; the mask tells which
        /// checks are made.
        /// </summary>
        public static void checkSWIFTFieldsOnPhaseOnExistence(RSWIFTMessageMT message, IRSaveProvider provider, IScriptState scriptState, string mask)
        {
            RCheckSWIFTFieldsOnPhaseAdapter adapter = new RCheckSWIFTFieldsOnPhaseAdapter();
            adapter.MessageID = message.ID;
            adapter.PhaseID = scriptState.PHID;
            adapter.Mask = mask;
            adapter.Execute(provider);
        }
    }

    /// <summary>
    /// SWIFT message MT103 (a customer transfer).
    /// </summary>
    public class RSWIFTMessageMT103 : RSWIFTMessageMT
    {
        public RSWIFTMessageMT103() : base() { }

        public RSWIFTMessageMT103(decimal id) : base(id) { }
    }

    /// <summary>
    /// SWIFT message MT202 (a bank transfer, the cover of an MT103).
    /// </summary>
    public class RSWIFTMessageMT202 : RSWIFTMessageMT
    {
        public RSWIFTMessageMT202() : base() { }

        public RSWIFTMessageMT202(decimal id) : base(id) { }
    }

    /// <summary>
    /// Classes that messages are loaded as through the business object factory.
    /// </summary>
    public static class RSWIFTFactoryTypes
    {
        /// <summary>
        /// A message loaded with its fields as an MT103 (the fields hold the type of each).
        /// </summary>
        public static readonly Type MESSAGE_MT_AS103 = typeof(RSWIFTMessageMT103);
    }

    /// <summary>
    /// Messages formed for a document or from a message.
    /// </summary>
    [RReadCollection("SWIFT_DATA_EXCHANGE.GetMessagesMT", ColID = "B51ID", ThisOnly = true)]
    public class RSWIFTMessageMTCollection : RObjectCollection<RSWIFTMessageMT>
    {
        [RServiceProperty("p_nDocumentID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Id)]
        public decimal? DocumentID { get; set; }

        [RServiceProperty("p_nParentFileID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Id)]
        public decimal? ParentFileID { get; set; }
    }

    /// <summary>
    /// Cancellation requests (MT192, MT292) not yet linked with an answer.
    /// </summary>
    [RReadCollection("SWIFT_DATA_EXCHANGE.GetCancelMessagesMT", ColID = "B51ID", ThisOnly = true)]
    public class RSWIFTCancelMessageMTCollection : RObjectCollection<RSWIFTMessageMT>
    {
    }

    /// <summary>
    /// Answers to cancellation requests (MT196, MT296) not yet linked with a request.
    /// </summary>
    [RReadCollection("SWIFT_DATA_EXCHANGE.GetCancelMessageAnswersMT", ColID = "B51ID", ThisOnly = true)]
    public class RSWIFTCancelMessageAnswersMTCollection : RObjectCollection<RSWIFTMessageMT>
    {
    }

    /// <summary>
    /// Checks the message against the SWIFT rules of its type on the phase.
    /// </summary>
    [RServiceName("SWIFT_DATA_EXCHANGE.CheckSWIFTRules", AutoAddErrorParam = true)]
    internal class RCheckSWIFTRulesAdapter : RExecServiceAdapter
    {
        [RServiceProperty("p_nMessageID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Id)]
        public decimal MessageID { get; set; }

        [RServiceProperty("p_nPHID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal PhaseID { get; set; }
    }

    /// <summary>
    /// Checks that the fields the phase needs stand in the message.
    /// </summary>
    [RServiceName("SWIFT_DATA_EXCHANGE.CheckFieldsOnPhaseOnExistence", AutoAddErrorParam = true)]
    internal class RCheckSWIFTFieldsOnPhaseAdapter : RExecServiceAdapter
    {
        [RServiceProperty("p_nMessageID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Id)]
        public decimal MessageID { get; set; }

        [RServiceProperty("p_nPHID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal PhaseID { get; set; }

        [RServiceProperty("p_sMask", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Varchar2)]
        public string Mask { get; set; }
    }
}

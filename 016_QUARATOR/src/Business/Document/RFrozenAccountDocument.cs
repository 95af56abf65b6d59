/*
 * Models an order that suspends operations on an account, as a document saved through
 * DOCUMENTS.FrozenAccountDocument_Save with its DocumentID bound as an input-output ref cursor.
 * The constructor sets the state to New, and Initialize supplies a default TypeID when none is
 * set. The typical-link lookups then use that TypeID to find participant pair IDs. Before each
 * save, VirtSave copies five values from the connection's script state into protected properties,
 * which the save procedure receives as its p_n and p_dt parameters. The freeze reason has no
 * column of its own and is kept inside the Flags string.
 */
using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;
using QUARATOR.Business.Document;
using QUARATOR.BusinessFactory;
using QUARATOR.FinancialMonitoring.Oes;

namespace QUARATOR.Business.Document
{
    /// <summary>
    /// Распоряжение на приостановление операций по счету
    /// </summary>
	[RSavedClassProperty("DocumentID", "DocumentID", "ID", DeleteName = "DocumentID", SavedOraType = DbParameterType.ecmptRefCursor, SavedDirection = ParameterDirection.InputOutput, LoadOraType = DbParameterType.ecmptRefCursor, LoadDirection = ParameterDirection.InputOutput)]
	[RSavedClassProperty("N42OBTP", "TypeID", "TypeID", DeleteName = "")]
    [RSavedClassProperty("", "New", "New")]
	[RSavedProcedure("DOCUMENTS.FrozenAccountDocument_Save", ThisOnly = true, CallLoad = true, AutoAddErrorParam = true)]
    [RSavedClassProperty("N42DOCD", "DocNumber", "Name")]
    [RSavedClassProperty("N42SCDE", "State", "ApplicationStateID")]
    public class RFrozenAccountDocument : RDocument<FrozenAccountDocumentState>, IFrozenAccountDocument
    {
        public const int m_TypicalRestrictionID = 83;

        public RFrozenAccountDocument()
            : base()
        {
            ApplicationState = FrozenAccountDocumentState.New;
        }

        public RFrozenAccountDocument(bool bNew)
            : this()
        {
            // Marks the document as new or existing according to the parameter.
            New = bNew;
        }


        protected override void Initialize()
        {
            // установим тип бизнес-объектов
            if (TypeID == 0) TypeID = 922;
            base.Initialize();
        }

        public override decimal GetDocumentAgreePairId()
        {
            // The role passed to the typical-link lookup depends on the owner's type. An owner
            // with TypeID 8 selects 101, and any other owner selects 109. With no owner the pair
            // cannot be chosen, so an exception is raised.
            if (Owner != null)
                return GetTypicalLinkMemberID(StandardTypicalLink.FROZEN_AGREEMENT, TypeID,
                     ((IBDObjectReference)Owner).TypeID == 8 ? 101 : 109);
            else
                throw new RGeneralException("TEXT", "Для определения ИД типовой пары участников Документ - Договор должен быть задан клиент - владелец документа/договора");
        }

        public override decimal GetDocumentFilePairId()
        {
            return GetTypicalLinkMemberID(StandardTypicalLink.FILE_OBJECT, TypeID);
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Without script state the five properties keep their current values, so the nullable
            // ones stay null unless they were set earlier. They must be filled before
            // base.VirtSave, because that call sends them as procedure parameters.
            if (pConnection.ScriptState != null)
            {
                OPID = pConnection.ScriptState.OPID;
                PHID = pConnection.ScriptState.PHID;
                SEID = pConnection.ScriptState.SEID;
                EMID = pConnection.ScriptState.EMID;
                ODDT = pConnection.ScriptState.ODDT;
            }
            base.VirtSave(pConnection);
        }

        public FreezeAssetsReason FreezeAssetsReason
        {
            get
            {
                // Empty Flags means no reason was stored, so NotSet is returned without parsing.
                // Otherwise the value at position 1 must parse as an integer, or int.Parse throws.
                if (Flags != string.Empty)
                {
                    return (FreezeAssetsReason)int.Parse(Flags.ByteGet(1));
                }
                else
                    return FreezeAssetsReason.NotSet;
            }
            set
            {
                // The enum is written as its integer text at position 1, the same slot the getter
                // parses.
                Flags = Flags.ByteSet(1, ((int)value).ToString());
            }
        }

        /// <summary>
        /// Переменная для XRSA
        /// </summary>
        [RSavedProperty("", "p_nOPID")]
        protected decimal? OPID { get; set; }

        /// <summary>
        /// Переменная для XRSA
        /// </summary>
        [RSavedProperty("", "p_nPHID")]
        protected int? PHID { get; set; }

        /// <summary>
        /// Переменная для XRSA
        /// </summary>
        [RSavedProperty("", "p_nEMID")]
        protected decimal EMID { get; set; }

        /// <summary>
        /// Переменная для XRSA
        /// </summary>
        [RSavedProperty("", "p_dtODDT")]
        protected DateTime? ODDT { get; set; }

        /// <summary>
        /// Переменная для XRSA
        /// </summary>
        [RSavedProperty("", "p_nSEID")]
        protected decimal? SEID { get; set; }
    }
}

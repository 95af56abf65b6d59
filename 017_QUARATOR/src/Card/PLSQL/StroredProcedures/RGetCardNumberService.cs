/*
 * Supplies the values for the RCARD.SeekNewPAN service from a card range, an agreement, a source
 * document ID and an optional script state, and stores the string return value in Result. Unlike
 * the emboss services, each getter tolerates missing objects. An absent range, agreement, legal
 * unit or owner gives 0, and an absent script state gives a null operation ID.
 */
using QUARATOR.Common;
using QUARATOR.Business.Card;
using QUARATOR.Business.Agree;

namespace QUARATOR.Card.PLSQL.StroredProcedures
{
    [RServiceName("RCARD.SeekNewPAN", AutoAddErrorParam = false)]
    internal class RGetCardNumberService : RExecServiceAdapter
    {
        public RGetCardNumberService(ICardRange cardRange, IBaseAgree agree, decimal sourceDocID,
            QUARATOR.Core.OperationEngine.IScriptState scriptState)
        {
            Agree = agree;
            CardRange = cardRange;
            SourceDocID = sourceDocID;
            ScriptState = scriptState;
        }

        private ICardRange cardRange;
        [RNonServiceProperty]
        public ICardRange CardRange
        {
            get { return cardRange; }
            set { cardRange = value; }
        }

        private IBaseAgree agree;
        [RNonServiceProperty]
        public IBaseAgree Agree
        {
            get { return agree; }
            set { agree = value; }
        }

        /// <summary>
        /// The constructor takes it as a plain decimal, so this value is never null.
        /// </summary>
        [RServiceProperty("p_nSEID")]
        public decimal SourceDocID { get; set; }

        [RServiceProperty("p_nIBRC")]
        private decimal IBRC
        {
            get { return CardRange == null ? 0 : CardRange.ID; }
        }

        [RServiceProperty("p_nCMPC")]
        private decimal CMPC
        {
            get
            {
                decimal result = 0;
                // Both the agreement and its LegalUnit must be present to send the unit's ID, and
                // if either is null the value stays 0. CLID below follows the same rule with
                // Owner.
                if (Agree != null && Agree.LegalUnit != null)
                    result = Agree.LegalUnit.ID;
                return result;
            }
        }

        [RServiceProperty("p_nCLID")]
        private decimal CLID
        {
            get
            {
                decimal result = 0;
                if (Agree != null && Agree.Owner != null)
                    result = Agree.Owner.ID;
                return result;
            }
        }

        [RServiceProperty("p_nAGID")]
        private decimal AGID
        {
            get { return Agree == null ? 0 : Agree.ID; }
        }

        [RNonServiceProperty]
        public QUARATOR.Core.OperationEngine.IScriptState ScriptState { get; set; }

        [RServiceProperty("p_nOPID")]
        private decimal? OPID
        {
            // A missing script state gives null here, not 0 as for the other missing IDs.
            get { return ScriptState == null ? null : (decimal?)ScriptState.OPID; }
        }

        [RServiceProperty(Direction = System.Data.ParameterDirection.ReturnValue, OutDbType = DbParameterType.Varchar2, Size = 254)]
        public string Result { get; set; }
    }
}

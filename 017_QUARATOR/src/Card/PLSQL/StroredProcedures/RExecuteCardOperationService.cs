/*
 * Collects the values for the RCARD.ExecuteOperation service: the operation and phase IDs from a
 * script state, an optional file ID, the card operation type and the tree validation mode. Enum
 * inputs are turned into decimals on access. Two string properties sized 32000 are declared as
 * output parameters for an error code and its parameters.
 */
using QUARATOR.Common;
using QUARATOR.Business.Card;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Card.PLSQL.StroredProcedures
{
    [RServiceName("RCARD.ExecuteOperation", AutoAddErrorParam = false)]
    internal class RExecuteCardOperationService : RExecServiceAdapter
    {
        public RExecuteCardOperationService(IScriptState scriptState, RCardSourceDocOperationTypes operationType, decimal? fileID,
            RNeedValidCardForTreeModes needValidForTree)
        {
            ScriptState = scriptState;
            OperationType = operationType;
            FileID = fileID;
            NeedValidForTree = needValidForTree;
        }

        [RNonServiceProperty]
        public RCardSourceDocOperationTypes OperationType { get; set; }

        [RNonServiceProperty]
        private IScriptState ScriptState { get; set; }

        [RServiceProperty("p_nFRID")]
        public decimal? FileID { get; set; }

        [RNonServiceProperty]
        public RNeedValidCardForTreeModes NeedValidForTree { get; set; }

        [RServiceProperty("p_nNeedValidForTree")]
        private decimal NeedValidForTreeID
        {
            // The enum's unsigned value becomes the decimal, for example ValidateWithWarning gives
            // 2.
            get { return (decimal)NeedValidForTree; }
        }

        [RServiceProperty("p_nCDOP")]
        private decimal? CDOP
        {
            // None (0) is sent as null rather than 0, and any other type passes its number, for
            // example Reissue gives 5.
            get { return OperationType == RCardSourceDocOperationTypes.None ? null : (decimal?)OperationType; }
        }

        [RServiceProperty("p_nOPID")]
        private decimal OPID
        {
            // Neither this getter nor PHID checks ScriptState, so the constructor must receive a
            // non-null script state.
            get { return ScriptState.OPID; }
        }

        [RServiceProperty("p_nPHID")]
        private decimal PHID
        {
            get { return ScriptState.PHID; }
        }

        [RServiceProperty("p_sErrorCode", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 32000)]
        public string Error { get; set; }

        [RServiceProperty("p_sErrorParam", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 32000)]
        public string ErrorParameters { get; set; }
    }
}

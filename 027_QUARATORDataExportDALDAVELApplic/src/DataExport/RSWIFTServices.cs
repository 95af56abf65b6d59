using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.DataExport
{
    /// <summary>
    /// Record of the SWIFT directory of banks: the bank's SWIFT code (BIC) and name.
    /// </summary>
    public class RSWIFTDictionaryRecord
    {
        public RSWIFTDictionaryRecord(string code, string name)
        {
            Code = code;
            Name = name;
        }

        public string Code { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// The directory record of the code, or null when the directory has none.
        /// </summary>
        public static RSWIFTDictionaryRecord GetDictionaryRecordBySWIFTCode(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return null;
            }
            RFindSWIFTDictionaryRecordAdapter adapter = new RFindSWIFTDictionaryRecordAdapter();
            adapter.Code = code;
            adapter.Execute();
            return adapter.Name != null ? new RSWIFTDictionaryRecord(code, adapter.Name) : null;
        }
    }

    /// <summary>
    /// Finds a bank in the SWIFT directory by its code.
    /// </summary>
    [RServiceName("SWIFT_DATA_EXCHANGE.FindDictionaryRecord", AutoAddErrorParam = true)]
    internal class RFindSWIFTDictionaryRecordAdapter : RExecServiceAdapter
    {
        [RServiceProperty("p_sCode", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Varchar2)]
        public string Code { get; set; }

        [RServiceProperty("p_sName", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 4000)]
        public string Name { get; set; }
    }

    /// <summary>
    /// Translates the SWIFT format of a clearing system's code into a regular expression that the
    /// code entered for the system must match.
    /// </summary>
    [RServiceName("SWIFT_DATA_EXCHANGE.TransformSWIFTRegExpToPOSIX", AutoAddErrorParam = true)]
    public class RTransformSWIFTRegularExpressionToPOSIXAdapter : RExecServiceAdapter
    {
        public RTransformSWIFTRegularExpressionToPOSIXAdapter(string clearingSystemCode)
        {
            ClearingSystemCode = clearingSystemCode;
        }

        [RServiceProperty("p_sClearingSystem", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Varchar2)]
        public string ClearingSystemCode { get; set; }

        [RServiceProperty("p_sPOSIXRegExp", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 4000)]
        public string POSIXRegExpString { get; set; }
    }

    /// <summary>
    /// Creates a field of a message by its code and option letter, with the typical field of the
    /// message's type, for the phase and document of the operation.
    /// </summary>
    [RServiceName("SWIFT_DATA_EXCHANGE.CreateFieldByMessageAndOption", AutoAddErrorParam = true)]
    public class RCreateFieldByMessageAndOptionAdapter : RExecServiceAdapter
    {
        public RCreateFieldByMessageAndOptionAdapter(decimal messageID, decimal? phaseID, decimal? operationDocumentID, decimal operationID)
        {
            MessageID = messageID;
            PhaseID = phaseID;
            OperationDocumentID = operationDocumentID;
            OperationID = operationID;
        }

        [RServiceProperty("p_nMessageID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Id)]
        public decimal MessageID { get; set; }

        [RServiceProperty("p_nPHID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal? PhaseID { get; set; }

        [RServiceProperty("p_nOperDocID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Id)]
        public decimal? OperationDocumentID { get; set; }

        [RServiceProperty("p_nOPID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Id)]
        public decimal OperationID { get; set; }

        [RServiceProperty("p_sCode", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Varchar2)]
        public string Code { get; set; }

        [RServiceProperty("p_sOption", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Varchar2)]
        public string Option { get; set; }

        [RServiceProperty("p_sValue", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Varchar2, Size = 4000)]
        public string Value { get; set; }

        [RServiceProperty("p_nSequence", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public int? Sequence { get; set; }

        /// <summary>
        /// Creates the field in the given sequence of the message (the first when none is given);
        /// the service fills its value from the operation.
        /// </summary>
        public void CreateField(string code, string option, int? sequence, IRSaveProvider provider)
        {
            CreateField(code, option, null, sequence, provider);
        }

        /// <summary>
        /// Creates the field with the value given.
        /// </summary>
        public void CreateField(string code, string option, string value, int? sequence, IRSaveProvider provider)
        {
            Code = code;
            Option = option ?? string.Empty;
            Value = value;
            Sequence = sequence;
            Execute(provider);
        }
    }
}

/*
 * Holds one account record as bindable properties and runs named account commands for it against
 * the database through an IRSaveProvider. Each public command method picks a command name and
 * calls RunService. RunService hands the account properties, the operation date, nIndex and the
 * analytical sign list to AccountFunctionShellService, executes it, then copies every returned
 * value back onto the properties, so after a call the object shows the account as the command left
 * it, with any warning in sErrors and sErrorParams. Setter methods and fSetVarSH must run before
 * the command they prepare, because values and signs are read only when the command executes.
 * RunServiceEx performs the same round trip by binding parameters to an inline PL/SQL block.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Financial.Account.Services;

namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// Обертка для работы со счетами
    /// </summary>
    [Obsolete]
    public class RAccountService : ObservableObject
    {
        #region Константы
        /// <summary>
        /// Command names sent as sCommand to the account function. Each public wrapper below uses
        /// exactly one of them.
        /// </summary>
        private const string _Command_LoadParam = "LoadParam";
        private const string _Command_Get = "Get";
        private const string _Command_MakeNumber = "MakeNumber";
        private const string _Command_Save = "Save";
        private const string _Command_TempParam = "TempParam";
        /// <summary>
        /// Used by CheckAccount. Check uses the separate CheckVar command, so the two checks are
        /// different server commands.
        /// </summary>
        private const string _Command_CheckAccount = "CheckAcc";
        private const string _Command_LinkSumm = "LinkSumm";
        private const string _Command_CheckVar = "CheckVar";
        #endregion

        #region Атрибуты

        /// <summary>
        /// Operation date fixed by the constructor and sent with every command (as dOperDate in the
        /// PL/SQL block). It cannot change for the life of the object.
        /// </summary>
        private DateTime m_dOperDate;
        /// <summary>
        /// Accumulates the analytical signs added by fSetVarSH and fSetVarSH_T25. Its GetSignList()
        /// result is taken at each command call, so signs added after a call only affect later
        /// calls. Nothing in this class removes signs, so they persist across commands.
        /// </summary>
        private RAnalyticalSignArray arr;

        /// <summary>
        /// PL/SQL block used by RunServiceEx. It resets SH variables, then sets the operation date.
        /// If that returns non-zero, it writes the account structure at :nIndex, loads the sign
        /// list and runs AC.AccountFunction with :sCommand. The structure is read back into the
        /// bind variables only when the function returns non-zero. Every branch fills :sErrors and
        /// :sErrorParams through ERROR.GetErrorWARN. Any exception sets 'SYS01' and the database
        /// error text. The read-back call omits the period dates and sCnfMbLinkSvod but adds :nSEID
        /// and :nPHID.
        /// </summary>
        private string _ServiceExecuteString = "\r\n        BEGIN\r\n           SH.VarReset();\r\n        IF SH.SetParam( :dOperDate ) != 0 THEN\r\n           AC.AccountSetStruct( :nIndex, \r\n                  :nACNC, :sACCN, :nSBCD, :nDSCT, :nCSCT, :nSANM, :nACPR, :nACGN,\r\n                  :nMBID, :nACRC, :nACST, :nCLSN, :dSTCD, :nOEID, :dCLDT, :nCEID, :nAGID,\r\n                  :sCOAC, :nTAGO, :dLSTC, :sBACC, :nMBST, :sBLV1, \r\n                  :nN66ACTG, :nN66AUTO, :sN66ACNM, :sN66DSAG, :nN66ASFL, :sN66GRN2, :sN66FLAG,\r\n                  :sT66ACTP, :sT66AGNP, :sT53SADS, :sT53FLAG, :sN82ACCN,\r\n                  :sT70BNNM, :sT70BBIK, :sB74CURN, :nB74CRCF, :nOWID,\r\n                  :nIns, :nReadOnly, :nMbLinkSvod, :sCnfMbLinkSvod, :nN32INSC, :nT36AGRC, :dBEGPERIOD, :dENDPERIOD,\r\n              :sCacheSEQ, :sT66MASK, :sATYP , NULL, NULL, :nN38FLAG );\r\n           IF SH.VarLoadList( :sListParam )=1 THEN\r\n              IF  AC.AccountFunction( :nIndex, :sCommand, :sCommandParams )=0 THEN\r\n                 ERROR.GetErrorWARN( :sErrors, :sErrorParams );\r\n              ELSE\r\n                 ERROR.GetErrorWARN( :sErrors, :sErrorParams );\r\n                 AC.AccountGetStruct( :nIndex, \r\n                  :nACNC, :sACCN, :nSBCD, :nDSCT, :nCSCT, :nSANM, :nACPR, :nACGN,\r\n                  :nMBID, :nACRC, :nACST, :nCLSN, :dSTCD, :nOEID, :dCLDT, :nCEID, :nAGID,\r\n                  :sCOAC, :nTAGO, :dLSTC, :sBACC, :nMBST, :sBLV1, \r\n                  :nN66ACTG, :nN66AUTO, :sN66ACNM, :sN66DSAG, :nN66ASFL, :sN66GRN2, :sN66FLAG,\r\n                  :sT66ACTP, :sT66AGNP, :sT53SADS, :sT53FLAG, :sN82ACCN,\r\n                  :sT70BNNM, :sT70BBIK, :sB74CURN, :nB74CRCF, :nOWID,\r\n                  :nIns, :nReadOnly, :nMbLinkSvod, :nN32INSC, :nT36AGRC, :sCacheSEQ, :sT66MASK, :sATYP, :nSEID, :nPHID, :nN38FLAG );\r\n              END IF;\r\n           ELSE\r\n              ERROR.GetErrorWARN( :sErrors, :sErrorParams );\r\n           END IF;\r\n        ELSE\r\n           ERROR.GetErrorWARN( :sErrors, :sErrorParams );\r\n        END IF;        \r\n        EXCEPTION WHEN OTHERS THEN\r\n           :sErrors := 'SYS01';\r\n           :sErrorParams :=  SQLERRM;\r\n        END;\r\n        ";

        #region параметры
        /// <summary>
        /// Account fields exchanged with the server on every command. Properties with an m_ backing
        /// field raise PropertyChanged on assignment. Auto-properties do not, so a bound view sees
        /// only the notifying ones change after a command.
        /// </summary>
        public decimal? nACNC { get; set; }
        /// <summary>
        /// Assigning here notifies listeners. SetACCN writes m_sACCN directly to change the value
        /// without a notification.
        /// </summary>
        private string m_sACCN; public string sACCN { get { return m_sACCN; } set { m_sACCN = value; RaisePropertyChanged(() => sACCN); } }
        private decimal? m_nSBCD; public decimal? nSBCD { get { return m_nSBCD; } set { m_nSBCD = value; RaisePropertyChanged(() => nSBCD); } }
        public decimal? nDSCT { get; set; }
        public decimal? nCSCT { get; set; }
        private decimal? m_nSANM; public decimal? nSANM { get { return m_nSANM; } set { m_nSANM = value; RaisePropertyChanged(() => nSANM); } }
        private decimal? m_nACPR; public decimal? nACPR { get { return m_nACPR; } set { m_nACPR = value; RaisePropertyChanged(() => nACPR); } }
        private decimal? m_nACGN; public decimal? nACGN { get { return m_nACGN; } set { m_nACGN = value; RaisePropertyChanged(() => nACGN); } }
        public decimal? nMBID { get; set; }
        private decimal? m_nACRC; public decimal? nACRC { get { return m_nACRC; } set { m_nACRC = value; RaisePropertyChanged(() => nACRC); } }
        private decimal? m_nACST; public decimal? nACST { get { return m_nACST; } set { m_nACST = value; RaisePropertyChanged(() => nACST); } }
        public decimal? nCLSN { get; set; }
        private DateTime? m_dSTCD; public DateTime? dSTCD { get { return m_dSTCD; } set { m_dSTCD = value; RaisePropertyChanged(() => dSTCD); } }
        public decimal? nOEID { get; set; }
        private DateTime? m_dCLDT; public DateTime? dCLDT { get { return m_dCLDT; } set { m_dCLDT = value; RaisePropertyChanged(() => dCLDT); } }
        public decimal? nCEID { get; set; }
        private decimal? m_nAGID; public decimal? nAGID { get { return m_nAGID; } set { m_nAGID = value; RaisePropertyChanged(() => nAGID); } }
        private string m_sCOAC; public string sCOAC { get { return m_sCOAC; } set { m_sCOAC = value; RaisePropertyChanged(() => sCOAC); } }
        public string HachCode { get; set; }
        public decimal? nTAGO { get; set; }
        public DateTime? dLSTC { get; set; }
        private string m_sBACC; public string sBACC { get { return m_sBACC; } set { m_sBACC = value; RaisePropertyChanged(() => sBACC); } }
        public decimal? nMBST { get; set; }
        public string sBLV1 { get; set; }
        public decimal? nN66ACTG { get; set; }
        public decimal? nN66AUTO { get; set; }
        public string sN66ACNM { get; set; }
        public string sN66DSAG { get; set; }
        /// <summary>
        /// Non-nullable, unlike most numeric fields, so its default is 0 rather than null.
        /// RunServiceEx casts its returned value to decimal rather than decimal?.
        /// </summary>
        public decimal nN66ASFL { get; set; }
        public string sN66GRN2 { get; set; }
        public string sN66FLAG { get; set; }
        public string sT66ACTP { get; set; }
        public string sT66AGNP { get; set; }
        public string sT53SADS { get; set; }
        public string sT53FLAG { get; set; }
        public string sN82ACCN { get; set; }
        public string sT70BNNM { get; set; }
        public string sT70BBIK { get; set; }
        public string sB74CURN { get; set; }
        public decimal? nB74CRCF { get; set; }
        public decimal? nOWID { get; set; }
        public decimal? nIns { get; set; }
        /// <summary>
        /// Stored as 1 or 0 from a bool by both SetParamSBCD overloads.
        /// </summary>
        public decimal nReadOnly { get; set; }
        public decimal nMbLinkSvod { get; set; }
        /// <summary>
        /// One-character flag. The constructor sets it to "N", and RunServiceEx binds it with Size
        /// = 1.
        /// </summary>
        public string sCnfMbLinkSvod { get; set; }
        public decimal? nN32INSC { get; set; }
        public decimal? nT36AGRC { get; set; }
        public DateTime? dBEGPERIOD { get; set; }
        public DateTime? dENDPERIOD { get; set; }
        public string sCacheSEQ { get; set; }
        public string sT66MASK { get; set; }
        public string sATYP { get; set; }
        public decimal? nSEID { get; set; }
        public decimal? nOPID { get; set; }
        public decimal? nPHID { get; set; }
        public decimal? nN38FLAG { get; set; }
        /// <summary>
        /// Warning code and its parameters returned by the last command. The PL/SQL block sets
        /// 'SYS01' with the database error text when an exception is raised.
        /// </summary>
        public string sErrors { get; set; }
        public string sErrorParams { get; set; }
        /// <summary>
        /// Name of the last command sent. It stays set after the call, while sCommandParams is
        /// cleared by RunService.
        /// </summary>
        public string sCommand { get; set; }
        public string sCommandParams { get; set; }
        /// <summary>
        /// Slot number passed as :nIndex to the account structure calls. This class never assigns
        /// it, so it stays 0 unless a caller sets it.
        /// </summary>
        public int nIndex { get; set; }
        #endregion
        #endregion

        #region Конструкторы

        /// <summary>
        /// Fixes the operation date for all later commands and starts with an empty sign list.
        /// </summary>
        public RAccountService(DateTime dOperDate)
        {
            m_dOperDate = dOperDate;
            sCnfMbLinkSvod = "N";
            arr = new RAnalyticalSignArray();
        }
        #endregion

        #region Методы

        #region Обертки для сервисов

        ///  обертка для вызова сервиса
        private void RunService(IRSaveProvider pConnection, string sCommandName, string sCommandParameter)
        {
            // The command and its parameters are stored on the object before the call, so they are
            // passed along with the account fields.
            sCommand = sCommandName;
            sCommandParams = sCommandParameter;
            // Snapshot of the current properties and sign list taken now. Later property changes
            // do not reach this call.
            var obj = new AccountFunctionShellService(m_dOperDate, nIndex, nACNC, sACCN, nSBCD, nDSCT, nCSCT, nSANM, nACPR, nACGN, nMBID, nACRC, nACST, nCLSN, dSTCD, nOEID, dCLDT, nCEID, nAGID, sCOAC, nTAGO, dLSTC, sBACC, nMBST, sBLV1, nN66ACTG, nN66AUTO, sN66ACNM, sN66DSAG, nN66ASFL, sN66GRN2, sN66FLAG, sT66ACTP, sT66AGNP, sT53SADS, sT53FLAG, sN82ACCN, sT70BNNM, sT70BBIK, sB74CURN, nB74CRCF, nOWID, nIns, nReadOnly, nMbLinkSvod, sCnfMbLinkSvod, nN32INSC, nT36AGRC, dBEGPERIOD, dENDPERIOD, sCacheSEQ, sT66MASK, sATYP, nSEID, nPHID, nN38FLAG, arr.GetSignList(), sCommand,
                sCommandParams, sErrors, sErrorParams);
            // Runs the command on the caller's provider. The returned values are read only after
            // this completes.
            obj.Execute(pConnection);
            decimal? outACNC, outSBCD, outDSCT, outCSCT, outSANM, outACPR, outACGN, outMBID, outACRC, outACST, outCLSN, outOEID, outCEID, outAGID, outTAGO, outMBST;
            decimal? outN66ACTG, outN66AUTO, outB74CRCF, outOWID, outIns, outN32INSC, outT36AGRC, outSEID, outPHID, outN38FLAG;
            DateTime? outSTCD, outCLDT, outLSTC, outBEGPERIOD, outENDPERIOD;
            decimal outN66ASFL, outReadOnly, outMbLinkSvod;
            string outACCN, outCOAC, outBACC, outBLV1, outN66ACNM, outN66DSAG, outN66GRN2, outN66FLAG, outT66ACTP, outT66AGNP, outT53SADS, outT53FLAG;
            string outN82ACCN, outT70BNNM, outT70BBIK, outB74CURN, outCnfMbLinkSvod, outCacheSEQ, outT66MASK, outATYP, outErrors, outErrorParams;
            // Pulls back every field the service reports, including the error pair, into locals in
            // the same order as the constructor arguments.
            obj.GetParams( out outACNC, out outACCN, out outSBCD, out outDSCT, out outCSCT, out outSANM, out outACPR, out outACGN, out outMBID, out outACRC, out outACST, 
		out outCLSN, out outSTCD, out outOEID,out outCLDT, out outCEID, out outAGID, out outCOAC, out outTAGO, out outLSTC, out outBACC, out outMBST, out outBLV1, 
		out outN66ACTG, out outN66AUTO, out outN66ACNM, out outN66DSAG, out outN66ASFL, out outN66GRN2, out outN66FLAG, out outT66ACTP, out outT66AGNP, 
		out outT53SADS, out outT53FLAG, out outN82ACCN, out outT70BNNM, out outT70BBIK, out outB74CURN, out outB74CRCF, out outOWID, out outIns, out outReadOnly, 
		out outMbLinkSvod, out outCnfMbLinkSvod, out outN32INSC, out outT36AGRC, out outBEGPERIOD, out outENDPERIOD, out outCacheSEQ, out outT66MASK, 
		out outATYP, out outSEID, out outPHID, out outN38FLAG, out outErrors, out outErrorParams);
            // Writes all returned values back. Notifying properties raise PropertyChanged here,
            // even when the value is unchanged. For example, Get(provider, 42) sends nACNC = 42,
            // and this line replaces it with whatever the server returned.
            nACNC = outACNC; sACCN = outACCN; nSBCD = outSBCD; nDSCT = outDSCT; nCSCT = outCSCT; nSANM = outSANM; nACPR = outACPR; nACGN = outACGN; nMBID = outMBID; nACRC = outACRC; nACST = outACST;
            nCLSN = outCLSN; dSTCD = outSTCD; nOEID = outOEID; dCLDT = outCLDT; nCEID = outCEID; nAGID = outAGID; sCOAC = outCOAC; nTAGO = outTAGO; dLSTC = outLSTC; sBACC = outBACC; nMBST = outMBST; sBLV1 = outBLV1;
            nN66ACTG = outN66ACTG; nN66AUTO = outN66AUTO; sN66ACNM = outN66ACNM; sN66DSAG = outN66DSAG; nN66ASFL = outN66ASFL; sN66GRN2 = outN66GRN2; sN66FLAG = outN66FLAG; sT66ACTP = outT66ACTP; sT66AGNP = outT66AGNP;
            sT53SADS = outT53SADS; sT53FLAG = outT53FLAG; sN82ACCN = outN82ACCN; sT70BNNM = outT70BNNM; sT70BBIK = outT70BBIK; sB74CURN = outB74CURN; nB74CRCF = outB74CRCF; nOWID = outOWID; nIns = outIns; nReadOnly = outReadOnly;
            nMbLinkSvod = outMbLinkSvod; sCnfMbLinkSvod = outCnfMbLinkSvod; nN32INSC = outN32INSC; nT36AGRC = outT36AGRC; dBEGPERIOD = outBEGPERIOD; dENDPERIOD = outENDPERIOD; sCacheSEQ = outCacheSEQ; sT66MASK = outT66MASK;
            sATYP = outATYP; nSEID = outSEID; nPHID = outPHID; nN38FLAG = outN38FLAG; sErrors = outErrors; sErrorParams = outErrorParams;
        	// Clears the parameters so a following call through a property snapshot does not
        	// resend them. For example, after LoadAccountParams(p, "X"), sCommandParams is "" and
        	// not "X".
        	sCommandParams = string.Empty;
        }

        ///  обертка для вызова сервиса
        private void RunServiceEx(IRSaveProvider pConnection, string sCommandName, string sCommandParameter)
        {
            // Builds bind parameters by name for _ServiceExecuteString. Each name must match a
            // :name placeholder in the block.
            var param = new List<ISavedParam>();
            this.sCommand = sCommandName;
            this.sCommandParams = sCommandParameter;
            // Bound with an explicit DateTime type so SH.SetParam receives a date.
            var dOperDateParam = new RSavedParam("dOperDate", m_dOperDate) { OraType = DbParameterType.DateTime, TypeVal = typeof(DateTime) };
            param.Add(dOperDateParam);
            // Plain (name, value) parameters like this one set no explicit direction and are not
            // read back after execution.
            var nIndexParam = new RSavedParam("nIndex", nIndex);
            param.Add(nIndexParam);
            // Account fields are bound InputOutput, so the block can both read the current value
            // and return the value from AC.AccountGetStruct.
            var nACNCParam = new RSavedParam { Name = "nACNC", OraType = DbParameterType.Number, TypeVal = typeof(decimal?), Direct = System.Data.ParameterDirection.InputOutput, Value = nACNC };
            param.Add(nACNCParam);
            // String sizes set the buffer for the returned value. For example, sACCN is returned
            // into a 70-character buffer.
            var sACCNParam = new RSavedParam { Name = "sACCN", OraType = DbParameterType.NVarchar, Size = 70, TypeVal = typeof(string), Direct = System.Data.ParameterDirection.InputOutput, Value = sACCN };
            param.Add(sACCNParam);
            var nSBCDParam = new RSavedParam { Name = "nSBCD", OraType = DbParameterType.Number, TypeVal = typeof(decimal?), Direct = System.Data.ParameterDirection.InputOutput, Value = nSBCD };
            param.Add(nSBCDParam);
            var nDSCTParam = new RSavedParam { Name = "nDSCT", OraType = DbParameterType.Number, TypeVal = typeof(decimal?), Direct = System.Data.ParameterDirection.InputOutput, Value = nDSCT };
            param.Add(nDSCTParam);
            var nCSCTParam = new RSavedParam { Name = "nCSCT", OraType = DbParameterType.Number, TypeVal = typeof(decimal?), Direct = System.Data.ParameterDirection.InputOutput, Value = nCSCT };
            param.Add(nCSCTParam);
            var nSANMParam = new RSavedParam { Name = "nSANM", OraType = DbParameterType.Number, TypeVal = typeof(decimal?), Direct = System.Data.ParameterDirection.InputOutput, Value = nSANM };
            param.Add(nSANMParam);
            var nACPRParam = new RSavedParam { Name = "nACPR", OraType = DbParameterType.Number, TypeVal = typeof(decimal?), Direct = System.Data.ParameterDirection.InputOutput, Value = nACPR };
            param.Add(nACPRParam);
            var nACGNParam = new RSavedParam { Name = "nACGN", OraType = DbParameterType.Number, TypeVal = typeof(decimal?), Direct = System.Data.ParameterDirection.InputOutput, Value = nACGN };
            param.Add(nACGNParam);
            var nMBIDParam = new RSavedParam { Name = "nMBID", OraType = DbParameterType.Number, TypeVal = typeof(decimal?), Direct = System.Data.ParameterDirection.InputOutput, Value = nMBID };
            param.Add(nMBIDParam);
            var nACRCParam = new RSavedParam { Name = "nACRC", OraType = DbParameterType.Number, TypeVal = typeof(decimal?), Direct = System.Data.ParameterDirection.InputOutput, Value = nACRC };
            param.Add(nACRCParam);
            var nACSTParam = new RSavedParam { Name = "nACST", OraType = DbParameterType.Number, TypeVal = typeof(decimal?), Direct = System.Data.ParameterDirection.InputOutput, Value = nACST };
            param.Add(nACSTParam);
            var nCLSNParam = new RSavedParam { Name = "nCLSN", OraType = DbParameterType.Number, TypeVal = typeof(decimal?), Direct = System.Data.ParameterDirection.InputOutput, Value = nCLSN };
            param.Add(nCLSNParam);
            // Date fields use DateTime? so a null date can be sent and returned.
            var dSTCDParam = new RSavedParam { Name = "dSTCD", OraType = DbParameterType.DateTime, TypeVal = typeof(DateTime?), Direct = System.Data.ParameterDirection.InputOutput, Value = dSTCD };
            param.Add(dSTCDParam);
            var nOEIDParam = new RSavedParam { Name = "nOEID", OraType = DbParameterType.Number, TypeVal = typeof(decimal?), Direct = System.Data.ParameterDirection.InputOutput, Value = nOEID };
            param.Add(nOEIDParam);

            var dCLDTParam = new RSavedParam { Name = "dCLDT", OraType = DbParameterType.DateTime, TypeVal = typeof(DateTime?), Direct = System.Data.ParameterDirection.InputOutput, Value = dCLDT };
            param.Add(dCLDTParam);
            var nCEIDParam = new RSavedParam { Name = "nCEID", OraType = DbParameterType.Number, TypeVal = typeof(decimal?), Direct = System.Data.ParameterDirection.InputOutput, Value = nCEID };
            param.Add(nCEIDParam);
            var nAGIDParam = new RSavedParam { Name = "nAGID", OraType = DbParameterType.Number, TypeVal = typeof(decimal?), Direct = System.Data.ParameterDirection.InputOutput, Value = nAGID };
            param.Add(nAGIDParam);
            var sCOACParam = new RSavedParam { Name = "sCOAC", OraType = DbParameterType.NVarchar, Size = 100, TypeVal = typeof(string), Direct = System.Data.ParameterDirection.InputOutput, Value = sCOAC };
            param.Add(sCOACParam);
            var nTAGOParam = new RSavedParam { Name = "nTAGO", OraType = DbParameterType.Number, TypeVal = typeof(decimal?), Direct = System.Data.ParameterDirection.InputOutput, Value = nTAGO };
            param.Add(nTAGOParam);

            var dLSTCParam = new RSavedParam { Name = "dLSTC", OraType = DbParameterType.DateTime, TypeVal = typeof(DateTime?), Direct = System.Data.ParameterDirection.InputOutput, Value = dLSTC };
            param.Add(dLSTCParam);
            var sBACCParam = new RSavedParam { Name = "sBACC", OraType = DbParameterType.NVarchar, Size = 10, TypeVal = typeof(string), Direct = System.Data.ParameterDirection.InputOutput, Value = sBACC };
            param.Add(sBACCParam);
            var nMBSTParam = new RSavedParam { Name = "nMBST", OraType = DbParameterType.Number, TypeVal = typeof(decimal?), Direct = System.Data.ParameterDirection.InputOutput, Value = nMBST };
            param.Add(nMBSTParam);
            var sBLV1Param = new RSavedParam { Name = "sBLV1", OraType = DbParameterType.NVarchar, Size = 10, TypeVal = typeof(string), Direct = System.Data.ParameterDirection.InputOutput, Value = sBLV1 };
            param.Add(sBLV1Param);
            var nN66ACTGParam = new RSavedParam { Name = "nN66ACTG", OraType = DbParameterType.Number, TypeVal = typeof(decimal?), Direct = System.Data.ParameterDirection.InputOutput, Value = nN66ACTG };
            param.Add(nN66ACTGParam);

            var nN66AUTOParam = new RSavedParam { Name = "nN66AUTO", OraType = DbParameterType.Number, TypeVal = typeof(decimal?), Direct = System.Data.ParameterDirection.InputOutput, Value = nN66AUTO };
            param.Add(nN66AUTOParam);
            var sN66ACNMParam = new RSavedParam { Name = "sN66ACNM", OraType = DbParameterType.NVarchar, Size = 20, TypeVal = typeof(string), Direct = System.Data.ParameterDirection.InputOutput, Value = sN66ACNM };
            param.Add(sN66ACNMParam);
            var sN66DSAGParam = new RSavedParam { Name = "sN66DSAG", OraType = DbParameterType.NVarchar, Size = 100, TypeVal = typeof(string), Direct = System.Data.ParameterDirection.InputOutput, Value = sN66DSAG };
            param.Add(sN66DSAGParam);
            // Bound as non-nullable decimal to match the property type. The cast back below uses
            // (decimal).
            var nN66ASFLParam = new RSavedParam { Name = "nN66ASFL", OraType = DbParameterType.Number, TypeVal = typeof(decimal), Direct = System.Data.ParameterDirection.InputOutput, Value = nN66ASFL };
            param.Add(nN66ASFLParam);
            var sN66GRN2Param = new RSavedParam { Name = "sN66GRN2", OraType = DbParameterType.NVarchar, Size = 5, TypeVal = typeof(string), Direct = System.Data.ParameterDirection.InputOutput, Value = sN66GRN2 };
            param.Add(sN66GRN2Param);
            var sN66FLAGParam = new RSavedParam { Name = "sN66FLAG", OraType = DbParameterType.NVarchar, Size = 10, TypeVal = typeof(string), Direct = System.Data.ParameterDirection.InputOutput, Value = sN66FLAG };
            param.Add(sN66FLAGParam);
            var sT66ACTPParam = new RSavedParam { Name = "sT66ACTP", OraType = DbParameterType.NVarchar, Size = 2, TypeVal = typeof(string), Direct = System.Data.ParameterDirection.InputOutput, Value = sT66ACTP };
            param.Add(sT66ACTPParam);
            var sT66AGNPParam = new RSavedParam { Name = "sT66AGNP", OraType = DbParameterType.NVarchar, Size = 2000, TypeVal = typeof(string), Direct = System.Data.ParameterDirection.InputOutput, Value = sT66AGNP };
            param.Add(sT66AGNPParam);
            var sT53SADSParam = new RSavedParam { Name = "sT53SADS", OraType = DbParameterType.NVarchar, Size = 60, TypeVal = typeof(string), Direct = System.Data.ParameterDirection.InputOutput, Value = sT53SADS };
            param.Add(sT53SADSParam);
            var sT53FLAGParam = new RSavedParam { Name = "sT53FLAG", OraType = DbParameterType.NVarchar, Size = 10, TypeVal = typeof(string), Direct = System.Data.ParameterDirection.InputOutput, Value = sT53FLAG };
            param.Add(sT53FLAGParam);
            var sN82ACCNParam = new RSavedParam { Name = "sN82ACCN", OraType = DbParameterType.NVarchar, Size = 70, TypeVal = typeof(string), Direct = System.Data.ParameterDirection.InputOutput, Value = sN82ACCN };
            param.Add(sN82ACCNParam);

            var sT70BNNMParam = new RSavedParam { Name = "sT70BNNM", OraType = DbParameterType.NVarchar, Size = 200, TypeVal = typeof(string), Direct = System.Data.ParameterDirection.InputOutput, Value = sT70BNNM };
            param.Add(sT70BNNMParam);
            var sT70BBIKParam = new RSavedParam { Name = "sT70BBIK", OraType = DbParameterType.NVarchar, Size = 10, TypeVal = typeof(string), Direct = System.Data.ParameterDirection.InputOutput, Value = sT70BBIK };
            param.Add(sT70BBIKParam);
            var sB74CURNParam = new RSavedParam { Name = "sB74CURN", OraType = DbParameterType.NVarchar, Size = 3, TypeVal = typeof(string), Direct = System.Data.ParameterDirection.InputOutput, Value = sB74CURN };
            param.Add(sB74CURNParam);
            var nB74CRCFParam = new RSavedParam { Name = "nB74CRCF", OraType = DbParameterType.Number, TypeVal = typeof(decimal?), Direct = System.Data.ParameterDirection.InputOutput, Value = nB74CRCF };
            param.Add(nB74CRCFParam);
            var nOWIDParam = new RSavedParam { Name = "nOWID", OraType = DbParameterType.Number, TypeVal = typeof(decimal?), Direct = System.Data.ParameterDirection.InputOutput, Value = nOWID };
            param.Add(nOWIDParam);
            var nInsParam = new RSavedParam { Name = "nIns", OraType = DbParameterType.Number, TypeVal = typeof(decimal?), Direct = System.Data.ParameterDirection.InputOutput, Value = nIns };
            param.Add(nInsParam);
            // Holds the 1 or 0 set from a bool by SetParamSBCD.
            var nReadOnlyParam = new RSavedParam { Name = "nReadOnly", OraType = DbParameterType.Number, TypeVal = typeof(decimal), Direct = System.Data.ParameterDirection.InputOutput, Value = nReadOnly };
            param.Add(nReadOnlyParam);
            var nMbLinkSvodParam = new RSavedParam { Name = "nMbLinkSvod", OraType = DbParameterType.Number, TypeVal = typeof(decimal), Direct = System.Data.ParameterDirection.InputOutput, Value = nMbLinkSvod };
            param.Add(nMbLinkSvodParam);
            // Sends the flag that defaults to "N". The block passes it only to AccountSetStruct,
            // and its value is not copied back afterwards.
            var sCnfMbLinkSvodParam = new RSavedParam { Name = "sCnfMbLinkSvod", OraType = DbParameterType.NVarchar, Size = 1, TypeVal = typeof(string), Direct = System.Data.ParameterDirection.InputOutput, Value = sCnfMbLinkSvod };
            param.Add(sCnfMbLinkSvodParam);
            var nN32INSCParam = new RSavedParam { Name = "nN32INSC", OraType = DbParameterType.Number, TypeVal = typeof(decimal?), Direct = System.Data.ParameterDirection.InputOutput, Value = nN32INSC };
            param.Add(nN32INSCParam);
            var nT36AGRCParam = new RSavedParam { Name = "nT36AGRC", OraType = DbParameterType.Number, TypeVal = typeof(decimal?), Direct = System.Data.ParameterDirection.InputOutput, Value = nT36AGRC };
            param.Add(nT36AGRCParam);
            // Period dates are input only for AccountSetStruct. They are not copied back after
            // execution.
            var dBEGPERIODParam = new RSavedParam("dBEGPERIOD", dBEGPERIOD);
            param.Add(dBEGPERIODParam);
            var dENDPERIODParam = new RSavedParam("dENDPERIOD", dENDPERIOD);
            param.Add(dENDPERIODParam);

            // 2000-character buffer, the largest with sT66AGNP, for the cached sequence string.
            var sCacheSEQParam = new RSavedParam { Name = "sCacheSEQ", OraType = DbParameterType.NVarchar, Size = 2000, TypeVal = typeof(string), Direct = System.Data.ParameterDirection.InputOutput, Value = sCacheSEQ };
            param.Add(sCacheSEQParam);
            var sT66MASKParam = new RSavedParam { Name = "sT66MASK", OraType = DbParameterType.NVarchar, Size = 70, TypeVal = typeof(string), Direct = System.Data.ParameterDirection.InputOutput, Value = sT66MASK };
            param.Add(sT66MASKParam);
            var sATYPParam = new RSavedParam { Name = "sATYP", OraType = DbParameterType.NVarchar, Size = 3, TypeVal = typeof(string), Direct = System.Data.ParameterDirection.InputOutput, Value = sATYP };
            param.Add(sATYPParam);
            var nSEIDParam = new RSavedParam { Name = "nSEID", OraType = DbParameterType.Number, TypeVal = typeof(decimal?), Direct = System.Data.ParameterDirection.InputOutput, Value = nSEID };
            param.Add(nSEIDParam);
            var nPHIDParam = new RSavedParam { Name = "nPHID", OraType = DbParameterType.Number, TypeVal = typeof(decimal?), Direct = System.Data.ParameterDirection.InputOutput, Value = nPHID };
            param.Add(nPHIDParam);
            var nN38FLAGParam = new RSavedParam { Name = "nN38FLAG", OraType = DbParameterType.Number, TypeVal = typeof(decimal?), Direct = System.Data.ParameterDirection.InputOutput, Value = nN38FLAG };
            param.Add(nN38FLAGParam);

            // Output only. The block always assigns these through GetErrorWARN or the exception
            // handler.
            var sErrorsParam = new RSavedParam { Name = "sErrors", OraType = DbParameterType.NVarchar, Size = 254, TypeVal = typeof(string), Direct = System.Data.ParameterDirection.Output, Value = sErrors };
            param.Add(sErrorsParam);
            var sErrorParamsParam = new RSavedParam { Name = "sErrorParams", OraType = DbParameterType.NVarchar, Size = 254, TypeVal = typeof(string), Direct = System.Data.ParameterDirection.Output, Value = sErrorParams };
            param.Add(sErrorParamsParam);
            // Command name and its parameters go to AC.AccountFunction as inputs.
            var sCommandParam = new RSavedParam("sCommand", sCommand);
            param.Add(sCommandParam);
            var sCommandParamsParam = new RSavedParam("sCommandParams", sCommandParams);
            param.Add(sCommandParamsParam);
            // Sign list taken from arr at this moment and loaded by SH.VarLoadList. The block
            // calls the account function only if that load returns 1.
            var sListParamParam = new RSavedParam("sListParam", this.arr.GetSignList());
            param.Add(sListParamParam);
            // Runs the anonymous block with the collected parameters on the caller's provider.
            var adapter = new RPLSQLAnonumousBlockAdapter(_ServiceExecuteString, false, param);
            adapter.Execute(pConnection);
            // Copies the returned values back onto the properties in the same field order as the
            // bind list. Strings are converted with ToString and numbers and dates are cast.
            nACNC = (decimal?)nACNCParam.Value; sACCN = sACCNParam.Value.ToString(); nSBCD = (decimal?)nSBCDParam.Value; nDSCT = (decimal?)nDSCTParam.Value; nCSCT = (decimal?)nCSCTParam.Value; nSANM = (decimal?)nSANMParam.Value; nACPR = (decimal?)nACPRParam.Value; nACGN = (decimal?)nACGNParam.Value; nMBID = (decimal?)nMBIDParam.Value; nACRC = (decimal?)nACRCParam.Value; nACST = (decimal?)nACSTParam.Value;
            nCLSN = (decimal?)nCLSNParam.Value; dSTCD = (DateTime?)dSTCDParam.Value; nOEID = (decimal?)nOEIDParam.Value;
            dCLDT = (DateTime?)dCLDTParam.Value; nCEID = (decimal?)nCEIDParam.Value; nAGID = (decimal?)nAGIDParam.Value; sCOAC = sCOACParam.Value.ToString(); nTAGO = (decimal?)nTAGOParam.Value;
            dLSTC = (DateTime?)dLSTCParam.Value; sBACC = sBACCParam.Value.ToString(); nMBST = (decimal?)nMBSTParam.Value; sBLV1 = sBLV1Param.Value.ToString();
            nN66ACTG = (decimal?)nN66ACTGParam.Value; nN66AUTO = (decimal?)nN66AUTOParam.Value; sN66ACNM = sN66ACNMParam.Value.ToString(); sN66DSAG = sN66DSAGParam.Value.ToString(); nN66ASFL = (decimal)nN66ASFLParam.Value; sN66GRN2 = sN66GRN2Param.Value.ToString(); sN66FLAG = sN66FLAGParam.Value.ToString();
            sT66ACTP = sT66ACTPParam.Value.ToString(); sT66AGNP = sT66AGNPParam.Value.ToString(); sT53SADS = sT53SADSParam.Value.ToString(); sT53FLAG = sT53FLAGParam.Value.ToString(); sN82ACCN = sN82ACCNParam.Value.ToString();
            sT70BNNM = sT70BNNMParam.Value.ToString(); sT70BBIK = sT70BBIKParam.Value.ToString(); sB74CURN = sB74CURNParam.Value.ToString(); nB74CRCF = (decimal?)nB74CRCFParam.Value; nOWID = (decimal?)nOWIDParam.Value;
            // Non-nullable fields are cast to decimal to match their property types.
            nIns = (decimal?)nInsParam.Value; nReadOnly = (decimal)nReadOnlyParam.Value; nMbLinkSvod = (decimal)nMbLinkSvodParam.Value;
            nN32INSC = (decimal?)nN32INSCParam.Value; nT36AGRC = (decimal?)nT36AGRCParam.Value;
            sCacheSEQ = sCacheSEQParam.Value.ToString(); sT66MASK = sT66MASKParam.Value.ToString(); sATYP = sATYPParam.Value.ToString(); nSEID = (decimal?)nSEIDParam.Value; nPHID = (decimal?)nPHIDParam.Value; nN38FLAG = (decimal?)nN38FLAGParam.Value;
            // The error pair is read last. Unlike RunService, this method leaves sCommandParams as
            // it was.
            sErrors = sErrorsParam.Value.ToString(); sErrorParams = sErrorParamsParam.Value.ToString();
        }
        #endregion
        #region Обвязка сервисов

        /// <summary>
        /// Runs the LinkSumm command on the current field values and sign list with no command
        /// parameters.
        /// </summary>
        public void LinkSumm(IRSaveProvider provider)
        {
            RunService(provider, _Command_LinkSumm, "");
        }

        /// <summary>
        /// Runs MakeNumber. The resulting account values, including any generated number, are
        /// copied back onto the properties by RunService.
        /// </summary>
        public void GenerateAccountNumber(IRSaveProvider provider)
        {
            RunService(provider, _Command_MakeNumber, "");
        }

        /// <summary>
        /// Runs CheckVar. The outcome is reported through sErrors and sErrorParams, not by a return
        /// value.
        /// </summary>
        public void Check(IRSaveProvider provider)
        {
            RunService(provider, _Command_CheckVar, "");
        }

        /// <summary>
        /// Runs LoadParam with caller-supplied parameters. SetParamSBCD and SetState route through
        /// here after filling fields.
        /// </summary>
        public void LoadAccountParams(IRSaveProvider provider, string param)
        {
            RunService(provider, _Command_LoadParam, param);
        }

        /// <summary>
        /// Loads an account by its nACNC key. The key is set first because RunService snapshots
        /// properties when it builds the call.
        /// </summary>
        public void Get(IRSaveProvider provider, decimal p_nACNC)
        {
            nACNC = p_nACNC;
            // Passes null parameters, unlike LinkSumm which passes "". RunService still resets
            // sCommandParams to "" afterwards.
            RunService(provider, _Command_Get, null);
        }

        /// <summary>
        /// Runs TempParam with the current fields and null command parameters.
        /// </summary>
        public void SetTempParam(IRSaveProvider provider)
        {
            RunService(provider, _Command_TempParam, null);
        }

        /// <summary>
        /// Runs CheckAcc with the given parameters. Results land in the properties and the error
        /// pair.
        /// </summary>
        public void CheckAccount(IRSaveProvider provider, string param)
        {
            RunService(provider, _Command_CheckAccount, param);
        }

        /// <summary>
        /// Runs Save with the given parameters. Any server-side changes to fields are copied back
        /// by RunService.
        /// </summary>
        public void SaveAccount(IRSaveProvider provider, string param)
        {
            RunService(provider, _Command_Save, param);
        }

        #endregion
        #region GetAccountMethodBase SH-mod

        /// <summary>
        /// Adds the OWID sign only. Call it before the command that should see the sign.
        /// </summary>
        public void fSetVarSH_T25(decimal nOWID)
        {
            arr.AddAnalyticalSign("OWID", nOWID.ToString());
        }

        /// <summary>
        /// Adds the agreement-related analytical signs used by later commands. Twelve signs are
        /// always added, and a thirteenth only when a base agreement id is given.
        /// </summary>
        public void fSetVarSH(string sTmpAreeNumber, decimal? nTmpAreeCMPC, decimal nTmpAreeAGTP, decimal nTmpAreeOWID,
                              string sTmpP002,
                              decimal nTmpAreeJAID, string sTmpAgreeMainAcc, decimal nTmpCLID, decimal nTmpTOCC,
                              decimal nAgreeTmpRGRC, decimal nAgreeTmpBPGI, decimal nAgreeTmpCURC,
                              decimal nTmpAgreeBaseAGID)
        {
            // Sign keys are fixed strings. Some start with an underscore (_TOCC, _BPGI, _CURC) and
            // must be kept exactly as written.
            arr.AddAnalyticalSign("AGCD", sTmpAreeNumber);
            // Nullable argument. A null value becomes an empty string through Nullable ToString.
            arr.AddAnalyticalSign("CMPC", nTmpAreeCMPC.ToString());
            arr.AddAnalyticalSign("AGTP", nTmpAreeAGTP.ToString());
            arr.AddAnalyticalSign("OWID", nTmpAreeOWID.ToString());
            arr.AddAnalyticalSign("P002", sTmpP002);
            arr.AddAnalyticalSign("JAID", nTmpAreeJAID.ToString());
            arr.AddAnalyticalSign("MainAcc", sTmpAgreeMainAcc);
            arr.AddAnalyticalSign("CLID", nTmpCLID.ToString());
            arr.AddAnalyticalSign("_TOCC", nTmpTOCC.ToString());
            arr.AddAnalyticalSign("RGRC", nAgreeTmpRGRC.ToString());
            arr.AddAnalyticalSign("_BPGI", nAgreeTmpBPGI.ToString());
            arr.AddAnalyticalSign("_CURC", nAgreeTmpCURC.ToString());
            // Zero means no base agreement, so LinkOBJ_ID is omitted. For example, 0 adds 12 signs
            // and 57 adds 13, with LinkOBJ_ID = "57".
            if (nTmpAgreeBaseAGID != 0)
            {
                arr.AddAnalyticalSign("LinkOBJ_ID", nTmpAgreeBaseAGID.ToString());
            }
        }
        #endregion

        #region Методы для SH-4
        /// <summary>
        /// Fills the fields that select the account plan and state, then immediately runs LoadParam
        /// so the server fills the remaining fields.
        /// </summary>
        public void SetParamSBCD(IRSaveProvider provider, decimal nACGN, decimal nACRC, decimal nMBID, string sCOAC,
                                 decimal nACST, decimal nSBCD, string sATYP, bool bReadOnly, string sCommandParams)
        {
            this.nACGN = nACGN;
            this.nACRC = nACRC;
            this.nMBID = nMBID;
            this.sCOAC = sCOAC;
            this.nACST = nACST;
            this.nSBCD = nSBCD;
            this.sATYP = sATYP;
            // Converts the flag to the 1 or 0 numeric form sent to the server.
            this.nReadOnly = bReadOnly ? 1 : 0;
            // nACPR is reset to 0 before loading, regardless of its previous value.
            nACPR = 0;
            // The load must come after the assignments above, because RunService snapshots the
            // properties when it builds the call.
            LoadAccountParams(provider, sCommandParams);
        }

        /// <summary>
        /// Copies a complete set of account values onto the properties without running any command.
        /// Follow it with a command such as SaveAccount to send them.
        /// </summary>
        public void SetParamSBCD(IRSaveProvider provider, decimal nACNC, string sACCN, decimal nSBCD, decimal nDSCT,
            decimal nCSCT, decimal nSANM, decimal nACPR, decimal nACGN, decimal nMBID, decimal nACRC, decimal nACST,
            decimal nCLSN, DateTime dSTCD, decimal nOEID, DateTime? dCLDT, decimal? nCEID, decimal nAGID,
            string sCOAC, int? nTAGO, DateTime? dLSTC, string sBACC, decimal nMBST, string sBLV1, decimal nN66ACTG,
            decimal nN66AUTO, string sN66ACNM, string sN66DSAG, decimal nN66ASFL, string sN66GRN2, string sN66FLAG,
            string sT66ACTP, string sT66AGNP, string sT53SADS, string sT53FLAG, string sN82ACCN, string sT70BNNM,
            string sT70BBIK, string sB74CURN, decimal nB74CRCF, decimal nOWID, bool bReadOnly, decimal nMbLinkSvod,
            string sCnfMbLinkSvod, decimal nN32INSC, decimal nT36AGRC,
            DateTime? dBEGPERIOD, DateTime? dENDPERIOD, string sCacheSEQ, string sT66MASK, string sATYP, decimal nN38FLAG)
        {
            this.nACNC = nACNC;
            this.sACCN = sACCN;
            this.nSBCD = nSBCD;
            this.nDSCT = nDSCT;
            this.nCSCT = nCSCT;
            this.nSANM = nSANM;
            this.nACPR = nACPR;
            this.nACGN = nACGN;
            this.nMBID = nMBID;
            this.nACRC = nACRC;
            this.nACST = nACST;
            this.nCLSN = nCLSN;
            this.dSTCD = dSTCD;
            this.nOEID = nOEID;
            this.dCLDT = dCLDT;
            this.nCEID = nCEID;
            this.nAGID = nAGID;
            this.sCOAC = sCOAC;
            // Widens the int? to decimal?, so null stays null and 5 becomes 5m.
            this.nTAGO = nTAGO == null ? null : (decimal?)nTAGO;
            this.dLSTC = dLSTC;
            this.sBACC = sBACC;
            this.nMBST = nMBST;
            this.sBLV1 = sBLV1;
            this.nN66ACTG = nN66ACTG;
            this.nN66AUTO = nN66AUTO;
            this.sN66ACNM = sN66ACNM;
            this.sN66DSAG = sN66DSAG;
            this.nN66ASFL = nN66ASFL;
            this.sN66GRN2 = sN66GRN2;
            this.sN66FLAG = sN66FLAG;
            this.sT66ACTP = sT66ACTP;
            this.sT66AGNP = sT66AGNP;
            this.sT53SADS = sT53SADS;
            this.sT53FLAG = sT53FLAG;
            this.sN82ACCN = sN82ACCN;
            this.sT70BNNM = sT70BNNM;
            this.sT70BBIK = sT70BBIK;

            this.sB74CURN = sB74CURN;
            this.nB74CRCF = nB74CRCF;
            this.nOWID = nOWID;

            // Same 1 or 0 encoding as the short overload.
            this.nReadOnly = bReadOnly ? (decimal)1 : 0;
            this.nMbLinkSvod = nMbLinkSvod;
            this.sCnfMbLinkSvod = sCnfMbLinkSvod;
            this.nN32INSC = nN32INSC;
            this.nT36AGRC = nT36AGRC;
            this.dBEGPERIOD = dBEGPERIOD;
            this.dENDPERIOD = dENDPERIOD;
            #region Не устанавливаемые параметры
            // These four are assigned like the others. The region label marks them as parameters
            // the caller does not set in normal use.
            this.sCacheSEQ = sCacheSEQ;
            this.sT66MASK = sT66MASK;
            this.sATYP = sATYP;
            this.nN38FLAG = nN38FLAG;
            #endregion

        }

        /// <summary>
        /// Changes the account state and reloads parameters with that state through LoadParam with
        /// null command parameters.
        /// </summary>
        public void SetState(IRSaveProvider provider, decimal p_nACST)
        {
            nACST = p_nACST;

            LoadAccountParams(provider, null);
        }

        /// <summary>
        /// Sets the account number without raising PropertyChanged, unlike assigning sACCN.
        /// </summary>
        public void SetACCN(string sACCN)
        {
            // Writing the backing field skips the notification, so bound views keep the old number
            // until another notification or a command assigns sACCN.
            m_sACCN = sACCN;
        }
        #endregion
        
        #endregion
    }
}

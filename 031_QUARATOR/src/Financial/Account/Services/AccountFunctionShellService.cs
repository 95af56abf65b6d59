/*
 * Holds the inputs and results of one AC.AccountFunctionShell service call as a flat set of
 * private properties. The constructor takes 61 values in a fixed order and stores each one in the
 * property of the same name. Each property's attribute gives a parameter name and a direction: 5
 * are Input and 56 are InputOutput, and the InputOutput ones also declare an output database type
 * and, for strings, a Size. GetParams hands back the 56 InputOutput values through out parameters
 * in the same relative order and leaves out the five Input-only ones. The class keeps no other
 * state, so GetParams returns whatever the properties hold at the moment it is called.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Financial.Account.Services
{
    /// <summary>
    /// AutoAddErrorParam is false here, and the error text and its parameters are declared as the
    /// last two ordinary InputOutput properties, sErrors and sErrorParams. Each property attribute
    /// repeats its property's name as a literal string, so renaming a property does not change the
    /// parameter name the attribute declares.
    /// </summary>
    [RServiceName("AC.AccountFunctionShell", AutoAddErrorParam = false)]
    public class AccountFunctionShellService : RExecServiceAdapter
    {
        /// <summary>
        /// Arguments are positional, and many neighbours share a type. For example, nSBCD, nDSCT
        /// and nCSCT are all decimal?, so swapping two of them still compiles and stores each value
        /// in the other property. dOperDate, nIndex, nN66ASFL, nReadOnly and nMbLinkSvod are
        /// non-nullable and always need a value. Every other value-type argument accepts null, and
        /// the strings accept null by type. Adding a parameter means changing this list, the
        /// property block and, for an InputOutput property, GetParams together.
        /// </summary>
        public AccountFunctionShellService(DateTime dOperDate,
                    decimal nIndex,
            	    decimal? nACNC,//Код счета
                    string sACCN, //Номер счета
            	    decimal? nSBCD, //Код субаналитического счета
                    decimal? nDSCT, //Код договора по депозиту
                    decimal? nCSCT, //Код договора по кредиту
            	    decimal? nSANM,//Код субсчета аналитического учета
                    decimal? nACPR,//Код совокупности счетов для способа начисления
            	    decimal? nACGN,//Код группы счетов
                    decimal? nMBID,//Код субсчета главной книги
                    decimal? nACRC,//Код валюты счета
            	    decimal? nACST,//Код состояния счета
                    decimal? nCLSN,//Номер запрета на смену валюты счета
                    DateTime? dSTCD,//Дата установки состояния
                    decimal? nOEID,//Код сотрудника - пользователя, ответственного за установку состояния
                    DateTime? dCLDT,//Дата прикрепления счета
                    decimal? nCEID,//Код сотрудника - пользователя, ответственного за закрепление счета
                    decimal? nAGID,//Код филиала
                    string sCOAC,//Лицевой счет
                    decimal? nTAGO, //Тип подразделения назначения
            	    DateTime? dLSTC, //Последнее время смены состояния
            	    string sBACC, //Бухгалтерский счет
            	    decimal? nMBST,//Состояние области как субсчета главной книги
                    string sBLV1,        //Аналитический Код первого уровня
                    decimal? nN66ACTG, 	  //Номер записи для Код технологии использования счета
                    decimal? nN66AUTO, //тип генерации номера
                    string sN66ACNM, //вариант генереции номера
                    string sN66DSAG, //назначение
                    decimal nN66ASFL, //Признак нестандартного назначени
                    string sN66GRN2, //Код группы применения
                    string sN66FLAG, //признаки
                    string sT66ACTP, //Тип счета
                    string sT66AGNP, //Рекомендации по использованию
                    string sT53SADS, //Кратное название счета
                    string sT53FLAG,  //Набор признаков
            	    string sN82ACCN, //Родительский счет
            	    string sT70BNNM, 
            	    string sT70BBIK, 
            	    string sB74CURN, 
            	    decimal? nB74CRCF, //Курс валюты
            	    decimal? nOWID, //Код Владельца
            	    decimal? nIns, 
            	    decimal nReadOnly, 
            	    decimal nMbLinkSvod, 
                    string sCnfMbLinkSvod, 
            	    decimal? nN32INSC, 
            	    decimal? nT36AGRC,
            	    DateTime? dBEGPERIOD, 
                    DateTime? dENDPERIOD, 
            	    string sCacheSEQ, 
            	    string sT66MASK, 
            	    string sATYP, 
                    decimal? nSEID, 
                    decimal? nPHID, 
            	    decimal? nN38FLAG, 
            	    string sListParam, 
            	    string sCommand, 
            	    string sCommandParams, 
            	    string sErrors,
            	    string sErrorParams)
        {
            // Each parameter has the same name as a property and shadows it, so the this. prefix
            // is what makes these lines write the property. Without it, every line would assign a
            // parameter to itself and leave the property at its default: null, 0 or
            // DateTime.MinValue.
            this.dOperDate = dOperDate;
            this.nIndex = nIndex;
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
            this.nTAGO = nTAGO;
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
            this.nIns = nIns;
            this.nReadOnly = nReadOnly;
            this.nMbLinkSvod = nMbLinkSvod;
            this.sCnfMbLinkSvod = sCnfMbLinkSvod;
            this.nN32INSC = nN32INSC;
            this.nT36AGRC = nT36AGRC;
            this.dBEGPERIOD = dBEGPERIOD;
            this.dENDPERIOD = dENDPERIOD;
            this.sCacheSEQ = sCacheSEQ;
            this.sT66MASK = sT66MASK;
            this.sATYP = sATYP;
            this.nSEID = nSEID;
            this.nPHID = nPHID;
            this.nN38FLAG = nN38FLAG;
            // The three Input-only strings stored here are not passed back by GetParams, and no
            // other code in this class reads them after construction.
            this.sListParam = sListParam;
            this.sCommand = sCommand;
            this.sCommandParams = sCommandParams;
            // sErrors and sErrorParams are taken in as starting values too, because both are
            // declared InputOutput; a caller with no earlier error text can pass null.
            this.sErrors = sErrors;
            this.sErrorParams = sErrorParams;
        }

        /// <summary>
        /// Copies the current property values into 56 out parameters, in the constructor's order
        /// minus dOperDate, nIndex, sListParam, sCommand and sCommandParams. It does no conversion
        /// or checking, so a stored null comes back as null, and nN66ASFL, nReadOnly and
        /// nMbLinkSvod come back as plain decimals. As with the constructor, arguments bind by
        /// position, and neighbouring out parameters of the same type can be swapped without a
        /// compile error; named arguments avoid that.
        /// </summary>
        public void GetParams(out decimal? nACNC,//Код счета
                    out string sACCN, //Номер счета
            	    out decimal? nSBCD, //Код субаналитического счета
                    out decimal? nDSCT, //Код договора по депозиту
                    out decimal? nCSCT, //Код договора по кредиту
            	    out decimal? nSANM,//Код субсчета аналитического учета
                    out decimal? nACPR,//Код совокупности счетов для способа начисления
            	    out decimal? nACGN,//Код группы счетов
                    out decimal? nMBID,//Код субсчета главной книги
                    out decimal? nACRC,//Код валюты счета
            	    out decimal? nACST,//Код состояния счета
                    out decimal? nCLSN,//Номер запрета на смену валюты счета
                    out DateTime? dSTCD,//Дата установки состояния
                    out decimal? nOEID,//Код сотрудника - пользователя, ответственного за установку состояния
                    out DateTime? dCLDT,//Дата прикрепления счета
                    out decimal? nCEID,//Код сотрудника - пользователя, ответственного за закрепление счета
                    out decimal? nAGID,//Код филиала
                    out string sCOAC,//Лицевой счет
                    out decimal? nTAGO, //Тип подразделения назначения
            	    out DateTime? dLSTC, //Последнее время смены состояния
            	    out string sBACC, //Бухгалтерский счет
            	    out decimal? nMBST,//Состояние области как субсчета главной книги
                    out string sBLV1,        //Аналитический Код первого уровня
                    out decimal? nN66ACTG, 	  //Номер записи для Код технологии использования счета
                    out decimal? nN66AUTO, //тип генерации номера
                    out string sN66ACNM, //вариант генереции номера
                    out string sN66DSAG, //назначение
                    out decimal nN66ASFL, //Признак нестандартного назначени
                    out string sN66GRN2, //Код группы применения
                    out string sN66FLAG, //признаки
                    out string sT66ACTP, //Тип счета
                    out string sT66AGNP, //Рекомендации по использованию
                    out string sT53SADS, //Кратное название счета
                    out string sT53FLAG,  //Набор признаков
            	    out string sN82ACCN, //Родительский счет
            	    out string sT70BNNM, 
            	    out string sT70BBIK, 
            	    out string sB74CURN, 
            	    out decimal? nB74CRCF, //Курс валюты
            	    out decimal? nOWID, //Код Владельца
            	    out decimal? nIns, 
            	    out decimal nReadOnly, 
            	    out decimal nMbLinkSvod, 
            	    out string sCnfMbLinkSvod, 
            	    out decimal? nN32INSC, 
            	    out decimal? nT36AGRC,
            	    out DateTime? dBEGPERIOD, 
            	    out DateTime? dENDPERIOD, 
            	    out string sCacheSEQ, 
            	    out string sT66MASK, 
            	    out string sATYP, 
            	    out decimal? nSEID, 
            	    out decimal? nPHID, 
            	    out decimal? nN38FLAG, 
            	    out string sErrors,
            	    out string sErrorParams)
        {
           // Here the out parameters shadow the properties, so this. on the right-hand side is
           // required. An out parameter cannot be read before it is assigned, so dropping the
           // prefix fails to compile rather than returning wrong values.
           nACNC = this.nACNC;
           sACCN = this.sACCN; 
           nSBCD = this.nSBCD; 
           nDSCT = this.nDSCT; 
           nCSCT = this.nCSCT; 
           nSANM = this.nSANM; 
           nACPR = this.nACPR; 
           nACGN = this.nACGN;
           nMBID = this.nMBID;
           nACRC = this.nACRC;
           nACST = this.nACST;
           nCLSN = this.nCLSN;
           dSTCD = this.dSTCD;
           nOEID = this.nOEID;
           dCLDT = this.dCLDT;
           nCEID = this.nCEID;
           nAGID = this.nAGID;
           sCOAC = this.sCOAC;
           nTAGO = this.nTAGO;
           dLSTC = this.dLSTC;
           sBACC = this.sBACC;
           nMBST = this.nMBST;
           sBLV1 = this.sBLV1;
           nN66ACTG = this.nN66ACTG;
           nN66AUTO = this.nN66AUTO;
           sN66ACNM = this.sN66ACNM;
           sN66DSAG = this.sN66DSAG;
           nN66ASFL = this.nN66ASFL;
           sN66GRN2 = this.sN66GRN2;
           sN66FLAG = this.sN66FLAG;
           sT66ACTP = this.sT66ACTP;
           sT66AGNP = this.sT66AGNP;
           sT53SADS = this.sT53SADS;
           sT53FLAG = this.sT53FLAG;
           sN82ACCN = this.sN82ACCN;
           sT70BNNM = this.sT70BNNM;
           sT70BBIK = this.sT70BBIK;
           sB74CURN = this.sB74CURN;
           nB74CRCF = this.nB74CRCF;
           nOWID = this.nOWID;
           nIns = this.nIns;
           nReadOnly = this.nReadOnly;
           nMbLinkSvod = this.nMbLinkSvod;
           sCnfMbLinkSvod = this.sCnfMbLinkSvod;
           nN32INSC = this.nN32INSC;
           nT36AGRC = this.nT36AGRC;
           dBEGPERIOD = this.dBEGPERIOD;
           dENDPERIOD = this.dENDPERIOD;
           sCacheSEQ = this.sCacheSEQ;
           sT66MASK = this.sT66MASK;
           sATYP = this.sATYP;
           nSEID = this.nSEID;
           nPHID = this.nPHID;
           nN38FLAG = this.nN38FLAG;
           // The error pair is returned last, matching the order of the final two constructor
           // arguments.
           sErrors =this.sErrors;
           sErrorParams = this.sErrorParams;
        }
        #region Properties

        /// <summary>
        /// dOperDate is Input-only and non-nullable, so it always holds a value, DateTime.MinValue
        /// if the caller passes default. With no OutDbType, it is one of the five properties
        /// GetParams leaves out.
        /// </summary>
        [RServiceProperty("dOperDate", Direction = ParameterDirection.Input)]
        private DateTime dOperDate { get; set; }

        /// <summary>
        /// nIndex is likewise Input-only and a plain decimal, so it holds 0 when the caller passes
        /// default rather than null.
        /// </summary>
        [RServiceProperty("nIndex", Direction = ParameterDirection.Input)]
        private decimal nIndex { get; set; }

        /// <summary>
        /// This starts the 56 InputOutput properties. The nullable numeric ones all declare
        /// DbParameterType.Numeric with no Size, and a null set here stays null through GetParams
        /// unless the property is written in between.
        /// </summary>
        [RServiceProperty("nACNC", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        private decimal? nACNC { get; set; }

        /// <summary>
        /// The declared Size of 70 is shared with sN82ACCN and sT66MASK, so by declared size a
        /// value that fits one of the three fits the other two.
        /// </summary>
        [RServiceProperty("sACCN", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar, Size = 70)]
        private string sACCN { get; set; }

        [RServiceProperty("nSBCD", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        private decimal? nSBCD { get; set; }

        [RServiceProperty("nDSCT", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        private decimal? nDSCT { get; set; }

        [RServiceProperty("nCSCT", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        private decimal? nCSCT { get; set; }

        [RServiceProperty("nSANM", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        private decimal? nSANM { get; set; }

        [RServiceProperty("nACPR", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        private decimal? nACPR { get; set; }
        
        [RServiceProperty("nACGN", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        private decimal? nACGN { get; set; }

        [RServiceProperty("nMBID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        private decimal? nMBID { get; set; }

        [RServiceProperty("nACRC", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        private decimal? nACRC { get; set; }
        [RServiceProperty("nACST", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        private decimal? nACST { get; set; }

        [RServiceProperty("nCLSN", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        private decimal? nCLSN { get; set; }

        /// <summary>
        /// One of five nullable DateTime InputOutput properties, along with dCLDT, dLSTC,
        /// dBEGPERIOD and dENDPERIOD, all declared with DbParameterType.DateTime.
        /// </summary>
        [RServiceProperty("dSTCD", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.DateTime)]
        private DateTime? dSTCD { get; set; }

        [RServiceProperty("nOEID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        private decimal? nOEID { get; set; }

        [RServiceProperty("dCLDT", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.DateTime)]
        private DateTime? dCLDT { get; set; }
        
        [RServiceProperty("nCEID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        private decimal? nCEID { get; set; }

        [RServiceProperty("nAGID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        private decimal? nAGID { get; set; }
        
        /// <summary>
        /// Size 100 here is the same as sN66DSAG. Across the class, the declared string sizes run
        /// from 1 (sCnfMbLinkSvod) up to 2000 (sT66AGNP and sCacheSEQ).
        /// </summary>
        [RServiceProperty("sCOAC", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar, Size = 100)]
        private string sCOAC { get; set; }

        [RServiceProperty("nTAGO", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        private decimal? nTAGO { get; set; }

        [RServiceProperty("dLSTC", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.DateTime)]
        private DateTime? dLSTC { get; set; }
        
        /// <summary>
        /// Size 10 is the most common declared string size, shared by five properties: sBACC,
        /// sBLV1, sN66FLAG, sT53FLAG and sT70BBIK.
        /// </summary>
        [RServiceProperty("sBACC", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar, Size = 10)]
        private string sBACC { get; set; }

        [RServiceProperty("nMBST", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        private decimal? nMBST { get; set; }


        [RServiceProperty("sBLV1", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar, Size = 10)]
        private string sBLV1 { get; set; }

        [RServiceProperty("nN66ACTG", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        private decimal? nN66ACTG { get; set; }
        [RServiceProperty("nN66AUTO", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        private decimal? nN66AUTO { get; set; }

        [RServiceProperty("sN66ACNM", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar, Size = 20)]
        private string sN66ACNM { get; set; }

        [RServiceProperty("sN66DSAG", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar, Size = 100)]
        private string sN66DSAG { get; set; }

        /// <summary>
        /// nN66ASFL is InputOutput but non-nullable, and GetParams exposes it as out decimal, so a
        /// null can be neither passed in nor handed back. Making it nullable means changing the
        /// constructor, GetParams and this property together; nReadOnly and nMbLinkSvod follow the
        /// same pattern.
        /// </summary>
        [RServiceProperty("nN66ASFL", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        private decimal nN66ASFL { get; set; }
        [RServiceProperty("sN66GRN2", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar, Size = 5)]
        private string sN66GRN2 { get; set; }

        [RServiceProperty("sN66FLAG", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar, Size = 10)]
        private string sN66FLAG { get; set; }

        /// <summary>
        /// A declared Size of 2 is the smallest after sCnfMbLinkSvod's 1.
        /// </summary>
        [RServiceProperty("sT66ACTP", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar, Size = 2)]
        private string sT66ACTP { get; set; }

        /// <summary>
        /// Size 2000 is the largest declared string size, matched only by sCacheSEQ.
        /// </summary>
        [RServiceProperty("sT66AGNP", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar, Size = 2000)]
        private string sT66AGNP { get; set; }
        [RServiceProperty("sT53SADS", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar, Size = 60)]
        private string sT53SADS { get; set; }

        [RServiceProperty("sT53FLAG", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar, Size = 10)]
        private string sT53FLAG { get; set; }

        [RServiceProperty("sN82ACCN", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar, Size = 70)]
        private string sN82ACCN { get; set; }

        [RServiceProperty("sT70BNNM", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar, Size = 200)]
        private string sT70BNNM { get; set; }

        [RServiceProperty("sT70BBIK", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar, Size = 10)]
        private string sT70BBIK { get; set; }

        /// <summary>
        /// Size 3, the same as sATYP.
        /// </summary>
        [RServiceProperty("sB74CURN", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar, Size = 3)]
        private string sB74CURN { get; set; }

        [RServiceProperty("nB74CRCF", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        private decimal? nB74CRCF { get; set; }

        [RServiceProperty("nOWID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        private decimal? nOWID { get; set; }

        [RServiceProperty("nIns", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        private decimal? nIns { get; set; }

        /// <summary>
        /// Non-nullable like nN66ASFL, so it carries 0 when the caller passes default.
        /// </summary>
        [RServiceProperty("nReadOnly", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        private decimal nReadOnly { get; set; }
        [RServiceProperty("nMbLinkSvod", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        private decimal nMbLinkSvod { get; set; }

        /// <summary>
        /// A one-character string by its declared Size, listed next to the non-nullable decimal
        /// nMbLinkSvod. Both are taken by the constructor and returned by GetParams.
        /// </summary>
        [RServiceProperty("sCnfMbLinkSvod", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar, Size = 1)]
        private string sCnfMbLinkSvod { get; set; }

        [RServiceProperty("nN32INSC", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        private decimal? nN32INSC { get; set; }
        [RServiceProperty("nT36AGRC", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        private decimal? nT36AGRC { get; set; }
        /// <summary>
        /// dBEGPERIOD and dENDPERIOD are stored and returned independently. Nothing in this class
        /// checks that one comes before the other or that either is set.
        /// </summary>
        [RServiceProperty("dBEGPERIOD", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.DateTime)]
        private DateTime? dBEGPERIOD { get; set; }

        [RServiceProperty("dENDPERIOD", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.DateTime)]
        private DateTime? dENDPERIOD { get; set; }

        /// <summary>
        /// sCacheSEQ shares the 2000 declared size with sT66AGNP.
        /// </summary>
        [RServiceProperty("sCacheSEQ", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar, Size = 2000)]
        private string sCacheSEQ { get; set; }

        [RServiceProperty("sT66MASK", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar, Size = 70)]
        private string sT66MASK { get; set; }

        [RServiceProperty("sATYP", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar, Size = 3)]
        private string sATYP { get; set; }

        [RServiceProperty("nSEID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        private decimal? nSEID { get; set; }

        [RServiceProperty("nPHID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        private decimal? nPHID { get; set; }

        [RServiceProperty("nN38FLAG", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        private decimal? nN38FLAG { get; set; }

        /// <summary>
        /// The three Input-only strings have no OutDbType or Size, and GetParams does not return
        /// them, so in this class they only travel one way.
        /// </summary>
        [RServiceProperty("sListParam", Direction = ParameterDirection.Input)]
        private string sListParam { get; set; }
        [RServiceProperty("sCommand", Direction = ParameterDirection.Input)]
        private string sCommand { get; set; }

        [RServiceProperty("sCommandParams", Direction = ParameterDirection.Input)]
        private string sCommandParams { get; set; }
        /// <summary>
        /// sErrors and sErrorParams both declare Size 254 and are the last pair GetParams returns.
        /// </summary>
        [RServiceProperty("sErrors", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar, Size = 254)]
        private string sErrors { get; set; }

        [RServiceProperty("sErrorParams", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar, Size = 254)]
        private string sErrorParams { get; set; }
        #endregion
    }
}

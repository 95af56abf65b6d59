/*
 * Turns one agreement account into a flat set of named parameters for the service named in the
 * class attribute, with account, account type, consolidated account, bank, currency, interest
 * scheme, product and agreement values each in their own property. The constructor fills the
 * account-derived values. Initialise then adds the call context (operation date, command text,
 * script state, department, agreement period, balance-account pattern) and copies most account
 * values again from the account it receives. InputOutput parameters go out with these values and
 * can come back changed, P_ERROR and P_ERROR_PARAM are output only, and the command, list and
 * pattern values are input only.
 */
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Financial;

namespace QUARATOR.Agree.Services
{
    /// <summary>
    /// Обновление счета в соглашении
    /// </summary>
    [RServiceName("Agreend.GetAccountNumber", AutoAddErrorParam = false)]
    public class RChangeAccountNumberAdapter : RExecServiceAdapter
    {
        #region  -- ctor --

        /// <summary>
        /// Every object on the path is dereferenced without a check. So account, account.Account
        /// with its SettlementBank, AccountType, Currency and State, account.Agree,
        /// account.AccountType and account.ProductAccount with its Product must all be non-null, or
        /// a NullReferenceException stops construction. Only ConsolidatedAccount and InterestShema
        /// are tested; when they are null, their parameters keep the defaults 0 or null.
        /// </summary>
        public RChangeAccountNumberAdapter(RAgreeAccount account)
        {
            //Входные параметры
            this.nACNC = account.Account.ID;                          //код счета
            this.sACCN = account.Account.Name;                        //номер счета
            this.nSBCD = account.Account.SettlementBank.ID;           //код банка
            this.nDSCT = account.Account.DebetSummControl;            //флаг контроля остатка по дебету
            this.nCSCT = account.Account.CreditSummControl;           //флаг контроля остатка по кредиту
            // With no consolidated account, nSANM is not assigned and stays 0, since the property
            // is a non-nullable decimal.
            if (account.Account.ConsolidatedAccount != null)//код счета сводного учета
                this.nSANM = account.Account.ConsolidatedAccount.ID;
            this.nACPR = account.Account.AccountProperties;           //флаг блокировки
            this.nACGN = account.Account.AccountType.ID;              //код типа счета
            // nMBID here and nAGID further down both take account.Agree.ID, so the call receives
            // the agreement ID under two names; change both together.
            this.nMBID = account.Agree.ID;                            //код согласия
            this.nACRC = account.Account.Currency.ID;                 //код валюты
            this.nACST = account.Account.State.ApplicationStateID;   //код состояния счета
            this.nCLSN = account.Account.CardLimitSeqNum;             //очередность выполн. карточ.огр.
            this.dSTCD = account.Account.StartDate;                   //дата установки состояния
            this.nOEID = account.Account.OpenEmployeeID;              //код открывшего сотрудника
            this.dCLDT = account.Account.CloseDate;                   //дата закрытия
            this.nCEID = account.Account.CloseEmployeeID;             //код закрывшего сотрудника
            this.nAGID = account.Agree.ID;                            //код соглашения
            this.sCOAC = account.Account.Comment;                     //примечание
            this.nTAGO = account.Account.ObjectTag;                   // Признак маркировки для сводных входящих счетов (0-открытый) +15 - в расчетах не участвует, +16 - 
            this.dVALD = account.Account.ValueDate;                   //дата, которой следует датировать операции входящие в "плановые"
            this.sBACC = account.Account.BalanceAccountNumber;
            this.nMBST = account.Agree.TypeID;                        //флаг состояния согласия(1- активный)
            this.sBLV1 = account.Account.BalanceLevel1;               //Признак уровня дополнительной группировки баланса

            //тип счета
            var accountType = ((RAccountType)account.AccountType); 
            // accountType is the agreement account's own AccountType, cast hard, so any other type
            // throws InvalidCastException. nACGN above reads its ID from
            // account.Account.AccountType instead, a separate reference.
            this.nN66ACTG = accountType.IdCathegory;                  //код классификации счета
            this.nN66AUTO = accountType.OpenMode1;                    //код порядка открытия счета
            this.sN66ACNM = accountType.Name;                         //Наименование типа счета
            this.sN66DSAG = accountType.Comment;                      //Примечание
            this.nN66ASFL = accountType.IntSaldo;                     //Вид связи с другими счетами, открытыми по даному типу
            this.sN66GRN2 = accountType.BalanceAccountNumber;
            this.sN66FLAG = accountType.Flags;
            this.sT66ACTP = accountType.ActivPassiv;                  //Действующий/пассивный счет (D, H - действующий, T - пассивный)
            // The number template comes from the product account rather than from the account type
            // cast above.
            this.sT66AGNP = account.ProductAccount.AccountNumTemplate;//Шаблон номера счета
            //сводный счет
            if (account.Account.ConsolidatedAccount != null)
            {
                // When a consolidated account exists, its type must be RConsolidatedAccountType,
                // checked with as plus a null test. Any other type throws a plain Exception, and
                // the adapter is never returned to the caller.
                var accountConsType = account.Account.ConsolidatedAccount.AccountType as RConsolidatedAccountType;
                if (accountConsType == null)
                    throw new System.Exception("Счет сводного учета должен быть типа RConsolidatedAccountType");
                this.sT53SADS = accountConsType.Name;
                this.sT53FLAG = accountConsType.Flags;
            }
            //договор счета
            this.sN82ACCN = account.Account.Name;

            // sN82ACCN just above repeats the account number already in sACCN. The bank name comes
            // from the English name field, and the BIK from the same settlement bank.
            this.sT70BNNM = account.Account.SettlementBank.EnglishName;
            this.sT70BBIK = account.Account.SettlementBank.BIK;
            this.sB74CURN = account.Account.Currency.ShortName;       //Обозначение валюты
            this.nB74CRCF = account.Account.Currency.CRCF;            //признак базовой валюты
            // Without an interest scheme, nN32INSC and nN38FLAG stay 0. Flags is cast explicitly
            // to decimal for the number parameter.
            if (account.InterestShema != null)
            {
                this.nN32INSC = account.InterestShema.ID;
                this.nN38FLAG = (decimal)account.InterestShema.Flags;
            }

            // The product ID, mask and link flag are set only in the constructor, so after
            // Initialise with another account they still describe the constructor's account.
            this.nT36AGRC = account.ProductAccount.Product.ID;        //код тарифного плана
            this.sT66MASK = accountType.Mask;
            // The account type's link flag becomes a number: true gives 1, false gives 0.
            this.nMbLinkSvod = account.AccountType.IsLinkToSvodAccount ? 1 : 0; // привязка к сводному
        
            
        }

        /// <summary>
        /// Called on a constructed adapter to add the per-call context; it then overwrites the
        /// account fields from this account, which need not be the constructor's one. ScriptState,
        /// account, account.Agree with its CreateDepartment, and account.ProductAccount with a
        /// non-null BalanceAccountNumber are all used before any null test, so each must be set or
        /// a NullReferenceException follows.
        /// </summary>
        public void Initialise(IRSaveProvider pConn, RAgreeAccount account, System.DateTime? operDate
            , string listParam, string command, string commandParams, Core.OperationEngine.IScriptState ScriptState)
        {
            //Входные параметры
            this.sCnfMbLinkSvod = "E";     //конф. параметр привязки к сводному счету
            // Department and agreement period come from the agreement and are set only here, so an
            // adapter that skips Initialise sends nOWID as 0 and the period dates as null.
            this.nOWID = account.Agree.CreateDepartment.ID;           //код подразделения
            this.dBEGPERIOD = account.Agree.AgreeActivateDate;        //дата начала дейст.согл.
            this.dENDPERIOD = account.Agree.AgreeDeActivateDate;      //дата окончания дейст.согл.
            // The script session identifiers are copied from ScriptState. Like the operation date
            // and command strings below, they are passed through without any check.
            this.NSEID = ScriptState.SEID;
            this.NPHID = ScriptState.PHID;
            this.dOperDate = operDate;
            this.sListParam = listParam;
            this.sCommand = command;
            this.sCommandParams = commandParams;
            // A '#' anywhere in the product account's balance account number sets nGetBacc to 1
            // and passes the whole number as sPrBacc; for example, "408#" gives nGetBacc 1 and
            // sPrBacc "408#". Without a '#', both keep their earlier values, which are 0 and null
            // on a fresh adapter.
            if (account.ProductAccount.BalanceAccountNumber.Contains("#"))
            {
                this.nGetBacc = 1;
                this.sPrBacc = account.ProductAccount.BalanceAccountNumber;
            }

            if (account == null)
                return;

            //Входные параметры
            this.nACNC = account.Account.ID;                          //код счета
            // From here to the end, the constructor's account assignments are repeated field by
            // field. A change to one copy must be made in the other, or the two paths will send
            // different values.
            this.sACCN = account.Account.Name;                        //номер счета
            this.nSBCD = account.Account.SettlementBank.ID;           //код банка
            this.nDSCT = account.Account.DebetSummControl;            //флаг контроля остатка по дебету
            this.nCSCT = account.Account.CreditSummControl;           //флаг контроля остатка по кредиту
            if (account.Account.ConsolidatedAccount != null)//код счета сводного учета
                this.nSANM = account.Account.ConsolidatedAccount.ID;
            this.nACPR = account.Account.AccountProperties;           //флаг блокировки
            this.nACGN = account.Account.AccountType.ID;              //код типа счета
            this.nMBID = account.Agree.ID;                            //код согласия
            this.nACRC = account.Account.Currency.ID;                 //код валюты
            this.nACST = account.Account.State.ApplicationStateID;   //код состояния счета
            this.nCLSN = account.Account.CardLimitSeqNum;             //очередность выполн. карточ.огр.
            this.dSTCD = account.Account.StartDate;                   //дата установки состояния
            this.nOEID = account.Account.OpenEmployeeID;              //код открывшего сотрудника
            this.dCLDT = account.Account.CloseDate;                   //дата закрытия
            this.nCEID = account.Account.CloseEmployeeID;             //код закрывшего сотрудника
            this.nAGID = account.Agree.ID;                            //код соглашения
            this.sCOAC = account.Account.Comment;                     //примечание
            this.nTAGO = account.Account.ObjectTag;                   // Признак маркировки для сводных входящих счетов (0-открытый) +15 - в расчетах не участвует, +16 - 
            this.dVALD = account.Account.ValueDate;                   //дата, которой следует датировать операции входящие в "плановые"
            this.sBACC = account.Account.BalanceAccountNumber;
            this.nMBST = account.Agree.TypeID;                        //флаг состояния согласия(1- активный)
            this.sBLV1 = account.Account.BalanceLevel1;               //Признак уровня дополнительной группировки баланса

            //тип счета
            var accountType = ((RAccountType)account.AccountType); 
            // Same hard cast as in the constructor. If it fails, the context fields and the
            // account fields above have already been overwritten by this call.
            this.nN66ACTG = accountType.IdCathegory;                  //код классификации счета
            this.nN66AUTO = accountType.OpenMode1;                    //код порядка открытия счета
            this.sN66ACNM = accountType.Name;                         //Наименование типа счета
            this.sN66DSAG = accountType.Comment;                      //Примечание
            this.nN66ASFL = accountType.IntSaldo;                     //Вид связи с другими счетами, открытыми по даному типу
            this.sN66GRN2 = accountType.BalanceAccountNumber;
            this.sN66FLAG = accountType.Flags;
            this.sT66ACTP = accountType.ActivPassiv;                  //Действующий/пассивный счет (D, H - действующий, T - пассивный)
            this.sT66AGNP = account.ProductAccount.AccountNumTemplate;//Шаблон номера счета
            //сводный счет
            if (account.Account.ConsolidatedAccount != null)
            {
                // Same consolidated-type rule as the constructor, but a failure here leaves the
                // adapter partly refreshed, since the earlier assignments of this call stay in
                // place.
                var accountConsType = account.Account.ConsolidatedAccount.AccountType as RConsolidatedAccountType;
                if (accountConsType == null)
                    throw new System.Exception("Счет сводного учета должен быть типа RConsolidatedAccountType");
                this.sT53SADS = accountConsType.Name;
                this.sT53FLAG = accountConsType.Flags;
            }
            //договор счета
            this.sN82ACCN = account.Account.Name;

            // Bank and currency values are refreshed as in the constructor. nN32INSC, nN38FLAG,
            // nT36AGRC, sT66MASK and nMbLinkSvod are not touched and keep what the constructor
            // set.
            this.sT70BNNM = account.Account.SettlementBank.EnglishName;
            this.sT70BBIK = account.Account.SettlementBank.BIK;
            this.sB74CURN = account.Account.Currency.ShortName;       //Обозначение валюты
            this.nB74CRCF = account.Account.Currency.CRCF;            //признак базовой валюты
        }

        #endregion

        #region  -- Структура --
        
        /// <summary>
        /// The command text, its parameters and the parameter list are input only, hold up to 32000
        /// characters, and are set only by Initialise.
        /// </summary>
        [RServiceProperty("sCommand", Size = 32000, Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.NVarChar)]
        public string sCommand { get; set; }

        [RServiceProperty("sCommandParams", Size = 32000, Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.NVarChar)]
        public string sCommandParams { get; set; }

        [RServiceProperty("sListParam", Size = 32000, Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.NVarChar)]
        public string sListParam { get; set; }

        /// <summary>
        /// Unlike its neighbours, dOperDate names no direction or database type, so both come from
        /// the attribute's own defaults.
        /// </summary>
        [RServiceProperty("dOperDate")]
        public System.DateTime? dOperDate { get; set; }

        /// <summary>
        /// Neither the constructor nor Initialise assigns sCacheSEQ, so it goes out null unless a
        /// caller sets it. As InputOutput, it can carry a value back from the call.
        /// </summary>
        [RServiceProperty("sCacheSEQ", Size = 32000, Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.NVarChar)]
        public string sCacheSEQ { get; set; }

        /// <summary>
        /// These are output only, so nothing here writes them; they hold only what the call
        /// returns, each up to 32000 characters.
        /// </summary>
        [RServiceProperty("P_ERROR", Size = 32000, Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.NVarChar)]
        public string P_ERROR { get; set; }

        [RServiceProperty("P_ERROR_PARAM", Size = 32000, Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.NVarChar)]
        public string P_ERROR_PARAM { get; set; }

        /// <summary>
        /// Each account parameter from here on is InputOutput: it goes out with the value copied
        /// from the account and may hold a value returned by the call afterwards.
        /// </summary>
        [RServiceProperty("nACNC", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal nACNC { get; set; }

        [RServiceProperty("sACCN", Size = 32000, Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.NVarChar)]
        public string sACCN { get; set; }

        [RServiceProperty("nSBCD", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal nSBCD { get; set; }

        [RServiceProperty("nDSCT", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal nDSCT { get; set; }

        [RServiceProperty("nCSCT", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal nCSCT { get; set; }

        /// <summary>
        /// nSANM stays 0 when the account has no consolidated account.
        /// </summary>
        [RServiceProperty("nSANM", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal nSANM { get; set; }

        [RServiceProperty("nACPR", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal nACPR { get; set; }

        [RServiceProperty("nACGN", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal nACGN { get; set; }

        [RServiceProperty("nMBID", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal nMBID { get; set; }

        [RServiceProperty("nACRC", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal nACRC { get; set; }

        [RServiceProperty("nACST", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal nACST { get; set; }

        [RServiceProperty("nCLSN", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal nCLSN { get; set; }

        [RServiceProperty("dSTCD", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Date)]
        public System.DateTime? dSTCD { get; set; }

        [RServiceProperty("nOEID", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal nOEID { get; set; }

        [RServiceProperty("dCLDT", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Date)]
        public System.DateTime? dCLDT { get; set; }

        [RServiceProperty("nCEID", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal? nCEID { get; set; }

        [RServiceProperty("nAGID", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal nAGID { get; set; }

        [RServiceProperty("sCOAC", Size = 32000, Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.NVarChar)]
        public string sCOAC { get; set; }

        [RServiceProperty("nTAGO", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal? nTAGO { get; set; }
        
        [RServiceProperty("dVALD", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Date)]
        public System.DateTime? dVALD { get; set; }

        [RServiceProperty("sBACC", Size = 32000, Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.NVarChar)]
        public string sBACC { get; set; }

        [RServiceProperty("nMBST", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal nMBST { get; set; }

        [RServiceProperty("sBLV1", Size = 32000, Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.NVarChar)]
        public string sBLV1 { get; set; }

        [RServiceProperty("nN66ACTG", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal nN66ACTG { get; set; }

        [RServiceProperty("nN66AUTO", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal nN66AUTO { get; set; }

        [RServiceProperty("sN66ACNM", Size = 32000, Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.NVarChar)]
        public string sN66ACNM { get; set; }

        [RServiceProperty("sN66DSAG", Size = 32000, Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.NVarChar)]
        public string sN66DSAG { get; set; }

        [RServiceProperty("nN66ASFL", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal nN66ASFL { get; set; }

        [RServiceProperty("sN66GRN2", Size = 32000, Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.NVarChar)]
        public string sN66GRN2 { get; set; }

        [RServiceProperty("sN66FLAG", Size = 32000, Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.NVarChar)]
        public string sN66FLAG { get; set; }

        [RServiceProperty("sT66ACTP", Size = 32000, Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.NVarChar)]
        public string sT66ACTP { get; set; }

        [RServiceProperty("sT66AGNP", Size = 32000, Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.NVarChar)]
        public string sT66AGNP { get; set; }

        /// <summary>
        /// sT53SADS and sT53FLAG stay null when the account has no consolidated account.
        /// </summary>
        [RServiceProperty("sT53SADS", Size = 32000, Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.NVarChar)]
        public string sT53SADS { get; set; }

        [RServiceProperty("sT53FLAG", Size = 32000, Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.NVarChar)]
        public string sT53FLAG { get; set; }

        [RServiceProperty("sN82ACCN", Size = 32000, Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.NVarChar)]
        public string sN82ACCN { get; set; }

        [RServiceProperty("sT70BNNM", Size = 32000, Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.NVarChar)]
        public string sT70BNNM { get; set; }

        [RServiceProperty("sT70BBIK", Size = 32000, Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.NVarChar)]
        public string sT70BBIK { get; set; }

        [RServiceProperty("sB74CURN", Size = 32000, Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.NVarChar)]
        public string sB74CURN { get; set; }

        [RServiceProperty("nB74CRCF", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal nB74CRCF { get; set; }

        /// <summary>
        /// sPrBacc and nGetBacc are input only. Initialise sets them together, and only when the
        /// product account's balance account number contains '#'.
        /// </summary>
        [RServiceProperty("sPrBacc", Size = 32000, Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.NVarChar)]
        public string sPrBacc { get; set; }

        [RServiceProperty("nGetBacc", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal nGetBacc { get; set; }

        /// <summary>
        /// Initialise sets sCnfMbLinkSvod to "E" on every call; being InputOutput, it may come back
        /// with another value.
        /// </summary>
        [RServiceProperty("sCnfMbLinkSvod", Size = 32000, Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.NVarChar)]
        public string sCnfMbLinkSvod { get; set; }

        /// <summary>
        /// nIndex is assigned nowhere in this class, so it is sent as 0 unless a caller sets it.
        /// </summary>
        [RServiceProperty("nIndex", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal nIndex { get; set; }

        [RServiceProperty("nOWID", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal nOWID { get; set; }

        /// <summary>
        /// nIns and nReadOnly are never assigned here either. They go out as 0 and, being
        /// InputOutput, can return values.
        /// </summary>
        [RServiceProperty("nIns", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal nIns { get; set; }

        [RServiceProperty("nReadOnly", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal nReadOnly { get; set; }

        /// <summary>
        /// Set only by the constructor, as 1 or 0 from the account type's link flag.
        /// </summary>
        [RServiceProperty("nMbLinkSvod", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal nMbLinkSvod { get; set; }

        /// <summary>
        /// 0 when the account has no interest scheme, as is nN38FLAG.
        /// </summary>
        [RServiceProperty("nN32INSC", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal nN32INSC { get; set; }

        [RServiceProperty("nT36AGRC", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal nT36AGRC { get; set; }

        /// <summary>
        /// Both period dates come from Initialise and stay null until it runs.
        /// </summary>
        [RServiceProperty("dBEGPERIOD", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Date)]
        public System.DateTime? dBEGPERIOD { get; set; }

        [RServiceProperty("dENDPERIOD", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Date)]
        public System.DateTime? dENDPERIOD { get; set; }

        [RServiceProperty("sT66MASK", Size = 32000, Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.NVarChar)]
        public string sT66MASK { get; set; }

        /// <summary>
        /// sATYP is not set anywhere in this class and goes out null unless a caller assigns it.
        /// </summary>
        [RServiceProperty("sATYP", Size = 32000, Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.NVarChar)]
        public string sATYP { get; set; }

        /// <summary>
        /// NSEID and NPHID are filled only by Initialise, from the script state.
        /// </summary>
        [RServiceProperty("NSEID", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal? NSEID { get; set; }

        [RServiceProperty("NPHID", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal? NPHID { get; set; }

        [RServiceProperty("nN38FLAG", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal nN38FLAG { get; set; }

        /// <summary>
        /// nT36ISCT and nT36INBG are never assigned here and go out null unless a caller sets them.
        /// </summary>
        [RServiceProperty("nT36ISCT", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal? nT36ISCT { get; set; }

        [RServiceProperty("nT36INBG", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal? nT36INBG { get; set; }

        #endregion
    }
}

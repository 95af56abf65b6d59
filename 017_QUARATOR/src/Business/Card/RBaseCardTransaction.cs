/*
 * Defines the abstract base for card operation objects: a long list of mapped properties, each
 * backed by a private field, that name a column and a stored-procedure parameter for the load,
 * save and delete procedures declared on the class. The identity goes out as p_nSTRF, which is
 * InputOutput on save and Input on load, and New goes out as p_bNew on save. Getters of the mapped
 * properties run CheckLoad before returning their field, and setters store the value and raise
 * NotifyPropertyChanged. Related records are built lazily on first read and cached: a smart
 * extension, an auth-to-financial-message link and two position-link collections. VirtSave saves
 * the object through the base class first, then stamps the ID onto the link and the extension and
 * saves or deletes them. CheckBINTable and CheckLuhn run external adapters over property values
 * and hand their results back to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using QUARATOR.Business.Address;
using QUARATOR.Business.Money;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Data.ADO;
using QUARATOR.Database.Connection;
using QUARATOR.Database.Linq;

namespace QUARATOR.Business.Card {
    /// <summary>
    /// Операция по карте (базовый класс)
    /// </summary>
    [RLoadProcedure("TRANZ.GetCardTransaction")]
    [RSavedProcedure("TRANZ.SaveCardTransaction", CallLoad = false)]
    [RDeleteProcedure("TRANZ.RemoveCardTransaction")]
    [RSavedClassProperty("p_nSTRF", "p_nSTRF", "ID", SavedDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Long, LoadDirection = ParameterDirection.Input, LoadOraType = DbParameterType.Long)]
    [RSavedClassProperty("", "p_bNew", "New", SavedDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Long)]
    public abstract class RBaseCardTransaction : RObject, IBaseCardTransaction {
        /// <summary>
        /// Backing fields for the mapped properties below. In the shown code each one is read and
        /// written only through its property, so a read always passes through CheckLoad and a write
        /// always raises a change notification.
        /// </summary>
        private decimal nMBID;
        private decimal? nBTCH;
        private decimal nBMSN;
        private int nP011;
        private DateTime? dtP012;
        private decimal nP032;
        private int nMTID;
        private string sP002;
        private decimal? dtP013;
        private decimal? dtP014;
        private int nP024;
        private decimal? nP003;
        /// <summary>
        /// The ISum fields stay null until the matching getter first fills them through StdGet.
        /// </summary>
        private ISum objTransactionSum;
        private ISum objSubmissionTransactionSum;
        private string sESH9;
        private decimal? nFTPN;
        private decimal nP009;
        private DateTime? dtP016;
        private string sP031;
        private DateTime? dtP017;
        private int? nP026;
        private string sP037;
        private string sP038;
        private string sP043;
        private string sP022;
        private string sP041;
        private decimal? nIIDC;
        /// <summary>
        /// Backs CCRC. Its getter compares this field with RCurrency.Empty instead of null, unlike
        /// the ISum fields.
        /// </summary>
        private ICurrency objBaseCardCurrency;
        private string sTRNT;
        private decimal nSCDE;
        private string sP042;
        private decimal nP023;
        private ISum objCRFE;
        private ISum objTMFA;
        private ISum objTCCA;
        private int? nTPRF;
        private decimal? nOPRI;
        private decimal? nBMTP;
        private string sERRS;
        private decimal? nABIN;
        private decimal? nOPID;
        private DateTime? dtPRCD;
        private ISum objCOTA;
        private decimal nAMTI;
        private string sP123;
        private DateTime? dtFPDT;
        private ISum objP006;
        private decimal? nTRDI;
        private decimal? nAGID;
        private ICountry objICON;
        private ICountry objACON;
        private string sSH06;
        private string sADCI;
        private decimal? nOP32;
        private ISum objP054;
        private decimal? nILVC;
        private string sECSL;
        private string sINFO;
        private string sP063;
        private decimal? nGAID;
        private string _trmt;
        private DateTime? dtLCDT;
        private string sTXFL;
        private decimal nPRFL;
        private int? nP040;
        private decimal? nARHU;

        /// <summary>
        /// Holds the result of the last smart extension lookup. It is null both before the first
        /// lookup and when the lookup found no row.
        /// </summary>
        private RCardTransactionSmartExtention _smartExtensionObject;
        /// <summary>
        /// Pattern shared by every scalar mapped property below: the first attribute string names
        /// the column and the second names the save/load parameter. The getter calls CheckLoad
        /// before returning the field, so whatever CheckLoad does happens before any value is read.
        /// The setter skips CheckLoad and raises NotifyPropertyChanged with a lambda naming the
        /// property.
        /// </summary>
        [RSavedProperty("s01mbid", "p_nMBID")]
        public decimal MBID {
            get {
                CheckLoad();
                return nMBID;
            }
            set {
                nMBID = value;
                NotifyPropertyChanged(() => MBID);
            }
        }

        [RSavedProperty("s01btch", "p_nBTCH")]
        public decimal? BTCH {
            get {
                CheckLoad();
                return nBTCH;
            }
            set {
                nBTCH = value;
                NotifyPropertyChanged(() => BTCH);
            }
        }

        [RSavedProperty("s01bmsn", "p_nBMSN")]
        public decimal BMSN {
            get {
                CheckLoad();
                return nBMSN;
            }
            set {
                nBMSN = value;
                NotifyPropertyChanged(() => BMSN);
            }
        }

        /// <summary>
        /// Declared InputOutput with an explicit Long type for the save call, so the save parameter
        /// carries a value in both directions rather than input only.
        /// </summary>
        [RSavedProperty("s01p011", "p_nP011", SavedOraType = DbParameterType.Long, SavedDirection = ParameterDirection.InputOutput)]
        public int P011 {
            get {
                CheckLoad();
                return nP011;
            }
            set {
                nP011 = value;
                NotifyPropertyChanged(() => P011);
            }
        }

        /// <summary>
        /// Besides the InputOutput DateTime mapping, this property is marked with
        /// RValidateProperty. The rules applied under that mark are not part of this class.
        /// </summary>
        [RSavedProperty("s01p012", "p_dtP012", SavedDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.DateTime)]
        [RValidateProperty]
        public DateTime? P012 {
            get {
                CheckLoad();
                return dtP012;
            }
            set {
                dtP012 = value;
                NotifyPropertyChanged(() => P012);
            }
        }

        [RSavedProperty("s01p032", "p_nP032")]
        public decimal P032 {
            get {
                CheckLoad();
                return nP032;
            }
            set {
                nP032 = value;
                NotifyPropertyChanged(() => P032);
            }
        }

        [RSavedProperty("s01mtid", "p_nMTID")]
        public int MTID {
            get {
                CheckLoad();
                return nMTID;
            }
            set {
                nMTID = value;
                NotifyPropertyChanged(() => MTID);
            }
        }

        /// <summary>
        /// Marked with RValidateProperty. Its value is also the first input CheckBINTable passes to
        /// the BIN adapter.
        /// </summary>
        [RSavedProperty("s01p002", "p_sP002")]
        [RValidateProperty]
        public string P002 {
            get {
                CheckLoad();
                return sP002;
            }
            set {
                sP002 = value;
                NotifyPropertyChanged(() => P002);
            }
        }

        [RSavedProperty("s01p013", "p_dtP013")]
        public decimal? P013 {
            get {
                CheckLoad();
                return dtP013;
            }
            set {
                dtP013 = value;
                NotifyPropertyChanged(() => P013);
            }
        }

        [RSavedProperty("s01p014", "p_dtP014")]
        public decimal? P014 {
            get {
                CheckLoad();
                return dtP014;
            }
            set {
                dtP014 = value;
                NotifyPropertyChanged(() => P014);
            }
        }

        [RSavedProperty("s01p024", "p_nP024")]
        public int P024 {
            get {
                CheckLoad();
                return nP024;
            }
            set {
                nP024 = value;
                NotifyPropertyChanged(() => P024);
            }
        }

        [RSavedProperty("s01p003", "p_nP003")]
        public decimal? P003 {
            get {
                CheckLoad();
                return nP003;
            }
            set {
                nP003 = value;
                NotifyPropertyChanged(() => P003);
            }
        }

        /// <summary>
        /// An ISum is mapped through two attributes. The Currency.ID path pairs with
        /// s01p049/p_sP049, and AmountInMinimalUnit pairs with s01p004/p_sP004. TCCA and P054 reuse
        /// s01p049 as their currency column.
        /// </summary>
        [RSavedProperty("s01p049", "p_sP049", "Currency.ID")]
        [RSavedProperty("s01p004", "p_sP004", "AmountInMinimalUnit")]
        public ISum TransactionSum {
            get {
                CheckLoad();
                // Lazy fill: StdGet runs only while the field is null, and its result is cast to
                // ISum and cached. Assigning null through the setter makes the next read call
                // StdGet again.
                if (objTransactionSum == null)
                    objTransactionSum = (ISum)StdGet(objTransactionSum, "TransactionSum");
                return objTransactionSum;
            }
            set {
                objTransactionSum = value;
                NotifyPropertyChanged(() => TransactionSum);
            }
        }

        /// <summary>
        /// Same two-part mapping as TransactionSum, using the s01p050 currency column and the
        /// s01p005 amount column. TMFA reads its currency from the same s01p050 column.
        /// </summary>
        [RSavedProperty("s01p050", "p_sP050", "Currency.ID")]
        [RSavedProperty("s01p005", "p_sP005", "AmountInMinimalUnit")]
        public ISum SubmissionTransactionSum {
            get {
                CheckLoad();
                if (objSubmissionTransactionSum == null)
                    objSubmissionTransactionSum = (ISum)StdGet(objSubmissionTransactionSum, "SubmissionTransactionSum");
                return objSubmissionTransactionSum;
            }
            set {
                objSubmissionTransactionSum = value;
                NotifyPropertyChanged(() => SubmissionTransactionSum);
            }
        }

        [RSavedProperty("s01esh9", "p_sESH9")]
        public string ESH9 {
            get {
                CheckLoad();
                return sESH9;
            }
            set {
                sESH9 = value;
                NotifyPropertyChanged(() => ESH9);
            }
        }

        [RSavedProperty("s01ftpn", "p_nFTPN")]
        public decimal? FTPN {
            get {
                CheckLoad();
                return nFTPN;
            }
            set {
                nFTPN = value;
                NotifyPropertyChanged(() => FTPN);
            }
        }

        [RSavedProperty("s01p009", "p_nP009")]
        public decimal P009 {
            get {
                CheckLoad();
                return nP009;
            }
            set {
                nP009 = value;
                NotifyPropertyChanged(() => P009);
            }
        }

        [RSavedProperty("s01p016", "p_dtP016")]
        public DateTime? P016 {
            get {
                CheckLoad();
                return dtP016;
            }
            set {
                dtP016 = value;
                NotifyPropertyChanged(() => P016);
            }
        }

        [RSavedProperty("s01p031", "p_sP031")]
        public string P031 {
            get {
                CheckLoad();
                return sP031;
            }
            set {
                sP031 = value;
                NotifyPropertyChanged(() => P031);
            }
        }

        /// <summary>
        /// InputOutput DateTime on save, like P012 and LCDT.
        /// </summary>
        [RSavedProperty("s01p017", "p_dtP017", SavedDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.DateTime)]
        public DateTime? P017 {
            get {
                CheckLoad();
                return dtP017;
            }
            set {
                dtP017 = value;
                NotifyPropertyChanged(() => P017);
            }
        }

        /// <summary>
        /// Marked for validation like P002 and P012.
        /// </summary>
        [RSavedProperty("s01p026", "p_nP026")]
        [RValidateProperty]
        public int? P026 {
            get {
                CheckLoad();
                return nP026;
            }
            set {
                nP026 = value;
                NotifyPropertyChanged(() => P026);
            }
        }

        [RSavedProperty("s01p037", "p_sP037")]
        public string P037 {
            get {
                CheckLoad();
                return sP037;
            }
            set {
                sP037 = value;
                NotifyPropertyChanged(() => P037);
            }
        }

        [RSavedProperty("s01p038", "p_sP038")]
        public string P038 {
            get {
                CheckLoad();
                return sP038;
            }
            set {
                // Only values of up to six characters are stored. "ABC123" (six) replaces the
                // field, while "ABC1234" (seven) is dropped and the old value stays. A null value
                // throws NullReferenceException on Length before anything is stored.
                if (value.Length <= 6)
                    sP038 = value;
                // This notification fires even when the length check rejected the value and the
                // field did not change.
                NotifyPropertyChanged(() => P038);
            }
        }

        [RSavedProperty("s01p043", "p_sP043")]
        public string P043 {
            get {
                CheckLoad();
                return sP043;
            }
            set {
                sP043 = value;
                NotifyPropertyChanged(() => P043);
            }
        }

        [RSavedProperty("s01p022", "p_sP022")]
        public string P022 {
            get {
                CheckLoad();
                return sP022;
            }
            set {
                sP022 = value;
                NotifyPropertyChanged(() => P022);
            }
        }

        [RSavedProperty("s01p041", "p_sP041")]
        public string P041 {
            get {
                CheckLoad();
                return sP041;
            }
            set {
                sP041 = value;
                NotifyPropertyChanged(() => P041);
            }
        }

        [RSavedProperty("s01iidc", "p_nIIDC")]
        public decimal? IIDC {
            get {
                CheckLoad();
                return nIIDC;
            }
            set {
                nIIDC = value;
                NotifyPropertyChanged(() => IIDC);
            }
        }

        /// <summary>
        /// Mapped through the currency's ID to s01ccrc. CRFE, COTA and P006 read their currency
        /// from this same column, each with an empty parameter name.
        /// </summary>
        [RSavedProperty("s01ccrc", "p_nCCRC", "ID")]
        public ICurrency CCRC {
            get {
                CheckLoad();
                // StdGet runs only when the field equals RCurrency.Empty. A field that is still
                // null is returned as null without calling StdGet.
                if (objBaseCardCurrency == RCurrency.Empty)
                    objBaseCardCurrency = (ICurrency)StdGet(objBaseCardCurrency, "CCRC");
                return objBaseCardCurrency;
            }
            set {
                objBaseCardCurrency = value;
                NotifyPropertyChanged(() => CCRC);
            }
        }

        [RSavedProperty("s01trnt", "p_sTRNT")]
        public string TRNT {
            get {
                CheckLoad();
                return sTRNT;
            }
            set {
                sTRNT = value;
                NotifyPropertyChanged(() => TRNT);
            }
        }

        [RSavedProperty("s01scde", "p_nSCDE")]
        public decimal SCDE {
            get {
                CheckLoad();
                return nSCDE;
            }
            set {
                nSCDE = value;
                NotifyPropertyChanged(() => SCDE);
            }
        }

        [RSavedProperty("s01p042", "p_sP042")]
        public string P042 {
            get {
                CheckLoad();
                return sP042;
            }
            set {
                sP042 = value;
                NotifyPropertyChanged(() => P042);
            }
        }

        [RSavedProperty("s01p023", "p_nP023")]
        public decimal P023 {
            get {
                CheckLoad();
                return nP023;
            }
            set {
                nP023 = value;
                NotifyPropertyChanged(() => P023);
            }
        }

        /// <summary>
        /// Amount goes to p_nCRFE. The currency is taken from s01ccrc with an empty parameter name,
        /// so it shares its column with CCRC rather than having its own.
        /// </summary>
        [RSavedProperty("s01crfe", "p_nCRFE", "AmountInMinimalUnit")]
        [RSavedProperty("s01ccrc", "", "Currency.ID")]
        public ISum CRFE {
            get {
                CheckLoad();
                if (objCRFE == null)
                    objCRFE = (ISum)StdGet(objCRFE, "CRFE");
                return objCRFE;
            }
            set {
                objCRFE = value;
                NotifyPropertyChanged(() => CRFE);
            }
        }

        /// <summary>
        /// Amount is mapped to p_nTMFA. The currency comes from s01p050, the column that also holds
        /// SubmissionTransactionSum's currency.
        /// </summary>
        [RSavedProperty("s01tmfa", "p_nTMFA", "AmountInMinimalUnit")]
        [RSavedProperty("s01p050", "", "Currency.ID")]
        public ISum TMFA {
            get {
                CheckLoad();
                if (objTMFA == null)
                    objTMFA = (ISum)StdGet(objTMFA, "TMFA");
                return objTMFA;
            }
            set {
                objTMFA = value;
                NotifyPropertyChanged(() => TMFA);
            }
        }

        /// <summary>
        /// Amount is mapped to p_nTCCA. The currency comes from s01p049, shared with TransactionSum
        /// and P054.
        /// </summary>
        [RSavedProperty("s01tcca", "p_nTCCA", "AmountInMinimalUnit")]
        [RSavedProperty("s01p049", "", "Currency.ID")]
        public ISum TCCA {
            get {
                CheckLoad();
                if (objTCCA == null)
                    objTCCA = (ISum)StdGet(objTCCA, "TCCA");
                return objTCCA;
            }
            set {
                objTCCA = value;
                NotifyPropertyChanged(() => TCCA);
            }
        }

        [RSavedProperty("s01tprf", "p_nTPRF")]
        public int? TPRF {
            get {
                CheckLoad();
                return nTPRF;
            }
            set {
                nTPRF = value;
                NotifyPropertyChanged(() => TPRF);
            }
        }

        [RSavedProperty("s01opri", "p_nOPRI")]
        public decimal? OPRI {
            get {
                CheckLoad();
                return nOPRI;
            }
            set {
                nOPRI = value;
                NotifyPropertyChanged(() => OPRI);
            }
        }

        [RSavedProperty("s01bmtp", "p_nBMTP")]
        public decimal? BMTP {
            get {
                CheckLoad();
                return nBMTP;
            }
            set {
                nBMTP = value;
                NotifyPropertyChanged(() => BMTP);
            }
        }

        [RSavedProperty("s01errs", "p_sERRS")]
        public string ERRS {
            get {
                CheckLoad();
                return sERRS;
            }
            set {
                sERRS = value;
                NotifyPropertyChanged(() => ERRS);
            }
        }

        [RSavedProperty("s01abin", "p_nABIN")]
        public decimal? ABIN {
            get {
                CheckLoad();
                return nABIN;
            }
            set {
                nABIN = value;
                NotifyPropertyChanged(() => ABIN);
            }
        }

        /// <summary>
        /// Virtual with a protected setter, so only this class and its subclasses can assign it,
        /// and a subclass may override how it is read.
        /// </summary>
        [RSavedProperty("s01opid", "p_nOPID")]
        public virtual decimal? OPID {
            get {
                CheckLoad();
                return nOPID;
            }
            protected set {
                nOPID = value;
                NotifyPropertyChanged(() => OPID);
            }
        }

        [RSavedProperty("s01prcd", "p_dtPRCD")]
        public DateTime? PRCD {
            get {
                CheckLoad();
                return dtPRCD;
            }
            set {
                dtPRCD = value;
                NotifyPropertyChanged(() => PRCD);
            }
        }

        /// <summary>
        /// Same shape as CRFE: its own amount parameter, with the currency shared from s01ccrc.
        /// </summary>
        [RSavedProperty("s01cota", "p_nCOTA", "AmountInMinimalUnit")]
        [RSavedProperty("s01ccrc", "", "Currency.ID")]
        public ISum COTA {
            get {
                CheckLoad();
                if (objCOTA == null)
                    objCOTA = (ISum)StdGet(objCOTA, "COTA");
                return objCOTA;
            }
            set {
                objCOTA = value;
                NotifyPropertyChanged(() => COTA);
            }
        }

        [RSavedProperty("s01amti", "p_nAMTI")]
        public decimal AMTI {
            get {
                CheckLoad();
                return nAMTI;
            }
            set {
                nAMTI = value;
                NotifyPropertyChanged(() => AMTI);
            }
        }

        [RSavedProperty("s01p123", "p_sP123")]
        public string P123 {
            get {
                CheckLoad();
                return sP123;
            }
            set {
                sP123 = value;
                NotifyPropertyChanged(() => P123);
            }
        }

        [RSavedProperty("s01fpdt", "p_dtFPDT")]
        public DateTime? FPDT {
            get {
                CheckLoad();
                return dtFPDT;
            }
            set {
                dtFPDT = value;
                NotifyPropertyChanged(() => FPDT);
            }
        }

        /// <summary>
        /// Same shape as CRFE and COTA, with the currency read from s01ccrc.
        /// </summary>
        [RSavedProperty("s01p006", "p_nP006", "AmountInMinimalUnit")]
        [RSavedProperty("s01ccrc", "", "Currency.ID")]
        public ISum P006 {
            get {
                CheckLoad();
                if (objP006 == null)
                    objP006 = (ISum)StdGet(objP006, "P006");
                return objP006;
            }
            set {
                objP006 = value;
                NotifyPropertyChanged(() => P006);
            }
        }

        [RSavedProperty("s01trdi", "p_nTRDI")]
        public decimal? TRDI {
            get {
                CheckLoad();
                return nTRDI;
            }
            set {
                nTRDI = value;
                NotifyPropertyChanged(() => TRDI);
            }
        }

        [RSavedProperty("s01agid", "p_nAGID")]
        public decimal? AGID {
            get {
                CheckLoad();
                return nAGID;
            }
            set {
                nAGID = value;
                NotifyPropertyChanged(() => AGID);
            }
        }

        /// <summary>
        /// Mapped through the country's ID. Unlike the ISum properties and CCRC, there is no StdGet
        /// fallback, so an unset field is returned as null. ACON works the same way.
        /// </summary>
        [RSavedProperty("s01icon", "p_nICON", "ID")]
        public ICountry ICON {
            get {
                CheckLoad();
                return objICON;
            }
            set {
                objICON = value;
                NotifyPropertyChanged(() => ICON);
            }
        }

        [RSavedProperty("s01acon", "p_nACON", "ID")]
        public ICountry ACON {
            get {
                CheckLoad();
                return objACON;
            }
            set {
                objACON = value;
                NotifyPropertyChanged(() => ACON);
            }
        }

        [RSavedProperty("s01sh06", "p_sSH06")]
        public string SH06 {
            get {
                CheckLoad();
                return sSH06;
            }
            set {
                sSH06 = value;
                NotifyPropertyChanged(() => SH06);
            }
        }

        [RSavedProperty("s01adci", "p_sADCI")]
        public string ADCI {
            get {
                CheckLoad();
                return sADCI;
            }
            set {
                sADCI = value;
                NotifyPropertyChanged(() => ADCI);
            }
        }

        [RSavedProperty("s01op32", "p_nOP32")]
        public decimal? OP32 {
            get {
                CheckLoad();
                return nOP32;
            }
            set {
                nOP32 = value;
                NotifyPropertyChanged(() => OP32);
            }
        }

        /// <summary>
        /// The currency shares the s01p049 column with TransactionSum and TCCA. The amount has its
        /// own p_nP054 parameter.
        /// </summary>
        [RSavedProperty("s01p054", "p_nP054", "AmountInMinimalUnit")]
        [RSavedProperty("s01p049", "", "Currency.ID")]
        public ISum P054 {
            get {
                CheckLoad();
                if (objP054 == null)
                    objP054 = (ISum)StdGet(objP054, "P054");
                return objP054;
            }
            set {
                objP054 = value;
                NotifyPropertyChanged(() => P054);
            }
        }

        [RSavedProperty("s01ilvc", "p_nILVC")]
        public decimal? ILVC {
            get {
                CheckLoad();
                return nILVC;
            }
            set {
                nILVC = value;
                NotifyPropertyChanged(() => ILVC);
            }
        }

        [RSavedProperty("s01ecsl", "p_sECSL")]
        public string ECSL {
            get {
                CheckLoad();
                return sECSL;
            }
            set {
                sECSL = value;
                NotifyPropertyChanged(() => ECSL);
            }
        }

        [RSavedProperty("s01info", "p_sINFO")]
        public string INFO {
            get {
                CheckLoad();
                return sINFO;
            }
            set {
                sINFO = value;
                NotifyPropertyChanged(() => INFO);
            }
        }

        [RSavedProperty("s01p063", "p_sP063")]
        public string P063 {
            get {
                CheckLoad();
                return sP063;
            }
            set {
                sP063 = value;
                NotifyPropertyChanged(() => P063);
            }
        }

        [RSavedProperty("s01gaid", "p_nGAID")]
        public decimal? GAID {
            get {
                CheckLoad();
                return nGAID;
            }
            set {
                nGAID = value;
                NotifyPropertyChanged(() => GAID);
            }
        }

        /// <summary>
        /// The column name is written in upper case here, unlike the other s01 columns, and the
        /// backing field follows the underscore style.
        /// </summary>
        [RSavedProperty("S01TRMT", "p_sTRMT")]
        public string TRMT {
            get {
                CheckLoad();
                return _trmt;
            }
            set {
                _trmt = value;
                NotifyPropertyChanged(() => TRMT);
            }
        }

        /// <summary>
        /// InputOutput DateTime on save, like P012 and P017.
        /// </summary>
        [RSavedProperty("s01lcdt", "p_dtLCDT", SavedDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.DateTime)]
        public DateTime? LCDT {
            get {
                CheckLoad();
                return dtLCDT;
            }
            set {
                dtLCDT = value;
                NotifyPropertyChanged(() => LCDT);
            }
        }

        [RSavedProperty("s01txfl", "p_sTXFL")]
        public string TXFL {
            get {
                CheckLoad();
                return sTXFL;
            }
            set {
                sTXFL = value;
                NotifyPropertyChanged(() => TXFL);
            }
        }

        [RSavedProperty("s01prfl", "p_nPRFL")]
        public decimal PRFL {
            get {
                CheckLoad();
                return nPRFL;
            }
            set {
                nPRFL = value;
                NotifyPropertyChanged(() => PRFL);
            }
        }

        [RSavedProperty("s01p040", "p_nP040")]
        public int? P040 {
            get {
                CheckLoad();
                return nP040;
            }
            set {
                nP040 = value;
                NotifyPropertyChanged(() => P040);
            }
        }

        /// <summary>
        /// The column s01_arh does not follow the s01 plus property-name pattern used elsewhere.
        /// The save parameter is InputOutput Long.
        /// </summary>
        [RSavedProperty("s01_arh", "p_nARHU", SavedDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Long)]
        public decimal? ARHU {
            get {
                CheckLoad();
                return nARHU;
            }
            set {
                nARHU = value;
                NotifyPropertyChanged(() => ARHU);
            }
        }

        /// <summary>
        /// Starts true so that the very first read of SmartExtensionObject performs a lookup.
        /// </summary>
        private bool _isChangedSmartExtension = true;

        /// <summary>
        /// A lookup runs only while IsChangedSmartExtension is true. Afterwards the cached result
        /// is returned, including a cached null, until something sets the flag back to true.
        /// </summary>
        protected RCardTransactionSmartExtention SmartExtensionObject {
            get {
                if (IsChangedSmartExtension) {
                    // Built with ID as it is at the moment of the read. Reading before the object
                    // has its final ID looks the extension up under the earlier value, and that
                    // result stays cached.
                    _smartExtensionObject = new RCardTransactionSmartExtention(ID, 1);
                    try {
                        _smartExtensionObject.Load();
                    } catch (RDBNotFoundException) {
                        _smartExtensionObject = null;
                    }
                    // Clearing the flag here is what turns later reads into cache hits.
                    IsChangedSmartExtension = false;
                }
                return _smartExtensionObject;
            }
            // The setter leaves the flag alone. A value assigned before the first read is
            // therefore replaced by the lookup on that read, while a value assigned after it is
            // kept.
            set {
                _smartExtensionObject = value;
                // Both names are raised because SmartExtension is only a view over this property.
                NotifyPropertyChanged(() => SmartExtensionObject);
                NotifyPropertyChanged(() => SmartExtension);
            }
        }

        /// <summary>
        /// Interface-typed view of SmartExtensionObject that shares its caching and lookup.
        /// </summary>
        public ICardTransactionSmartExtention SmartExtension {
            get {
                return SmartExtensionObject;
            }
            set {
                // A null passes through the cast unchanged. Any other
                // ICardTransactionSmartExtention that is not an RCardTransactionSmartExtention
                // throws InvalidCastException.
                SmartExtensionObject = (RCardTransactionSmartExtention)value;
            }
        }

        /// <summary>
        /// Subclasses can set this to true so that the next SmartExtensionObject read discards the
        /// cached value and looks it up again.
        /// </summary>
        protected bool IsChangedSmartExtension {
            get {
                return _isChangedSmartExtension;
            }
            set {
                _isChangedSmartExtension = value;
                NotifyPropertyChanged(() => IsChangedSmartExtension);
            }
        }

        private RConnectionAuthWithFinMes _connectionFinAuth;

        /// <summary>
        /// Built once on first read and then cached. Every branch assigns a new object, so this
        /// getter does not return null. Assigning null through the setter makes the next read
        /// rebuild it.
        /// </summary>
        public RConnectionAuthWithFinMes ConnectionFinAuth {
            get {
                if (_connectionFinAuth == null) {
                    // An unsaved object, or one whose ID is still 0, gets a fresh link from the
                    // two-argument constructor with no database call.
                    if (New || ID == 0)
                        _connectionFinAuth = new RConnectionAuthWithFinMes(ID, true);
                    else {

                        // For a stored object the link is loaded by ID. A missing row falls back
                        // to the same fresh-link construction as the unsaved case, and other
                        // exceptions propagate.
                        _connectionFinAuth = new RConnectionAuthWithFinMes(ID);
                        try {
                            _connectionFinAuth.Load();
                        } catch (RDBNotFoundException) {
                            _connectionFinAuth = new RConnectionAuthWithFinMes(ID, true);
                        }
                    }
                }
                // The returned link is the one VirtSave stamps and then saves or deletes.
                return _connectionFinAuth;
            }
            set {
                _connectionFinAuth = value;
                NotifyPropertyChanged(() => ConnectionFinAuth);
            }
        }

        private RDetailedPositionLinksCollection _detailedPositionLinks;

        /// <summary>
        /// Loaded from the database only for a stored object whose TPRF is one of two finished
        /// processing stages. In every other case an empty collection is cached without a query.
        /// </summary>
        public RDetailedPositionLinksCollection DetailedPositionLinks {
            get {
                if (_detailedPositionLinks == null) {
                    // A null TPRF compares unequal to both stages, so it yields the empty
                    // collection. With TPRF equal to STP2_TRAN_DONE, New false and a non-zero ID,
                    // the whole condition is false and the load branch runs. Reading TPRF here
                    // also triggers CheckLoad.
                    if (New || ID == 0 || (TPRF != (int)TProcessingStages.STP4_OPERATION_DONE && TPRF != (int)TProcessingStages.STP2_TRAN_DONE))
                        _detailedPositionLinks = new RDetailedPositionLinksCollection();
                    else {
                        // A missing row is treated like an empty result, and other exceptions
                        // propagate. Once cached, a later change to TPRF does not reload the
                        // collection unless the setter first assigns null.
                        _detailedPositionLinks = new RDetailedPositionLinksCollection(ID);
                        try {
                            _detailedPositionLinks.Load();
                        } catch (RDBNotFoundException) {
                            _detailedPositionLinks = new RDetailedPositionLinksCollection();
                        }
                    }
                }
                return _detailedPositionLinks;
            }
            set {
                _detailedPositionLinks = value;
                NotifyPropertyChanged(() => DetailedPositionLinks);
            }
        }

        private RFormedDetailedPositionLinksCollection _formedDetailedPositionLinks;

        /// <summary>
        /// Same lazy build as DetailedPositionLinks, but with no stage condition. Any stored object
        /// with a non-zero ID loads by ID, and a missing row gives an empty collection.
        /// </summary>
        public RFormedDetailedPositionLinksCollection FormedDetailedPositionLinks {
            get {
                if (_formedDetailedPositionLinks == null) {
                    if (New || ID == 0)
                        _formedDetailedPositionLinks = new RFormedDetailedPositionLinksCollection();
                    else {
                        _formedDetailedPositionLinks = new RFormedDetailedPositionLinksCollection(ID);
                        try {
                            _formedDetailedPositionLinks.Load();
                        } catch (RDBNotFoundException) {
                            _formedDetailedPositionLinks = new RFormedDetailedPositionLinksCollection();
                        }
                    }
                }
                return _formedDetailedPositionLinks;
            }
            set {
                _formedDetailedPositionLinks = value;
                NotifyPropertyChanged(() => FormedDetailedPositionLinks);
            }
        }


        private string _srvi;

        /// <summary>
        /// Mapped with an empty parameter name, as are PMGR, PMGRName and PSFL below. SRVI and PSFL
        /// are both inputs to CheckBINTable.
        /// </summary>
        [RSavedProperty("SRVI", "")]
        public string SRVI {
            get {
                CheckLoad();
                return _srvi;
            }
            set {
                _srvi = value;
                NotifyPropertyChanged(() => SRVI);
            }
        }

        private int? _pmgr;

        /// <summary>
        /// Column PMGR, empty parameter name. The getter follows the CheckLoad pattern.
        /// </summary>
        [RSavedProperty("PMGR", "")]
        public int? PMGR {
            get {
                CheckLoad();
                return _pmgr;
            }
            set {
                _pmgr = value;
                NotifyPropertyChanged(() => PMGR);
            }
        }

        private string _pmgrName;

        /// <summary>
        /// Column PMGRNAME, empty parameter name.
        /// </summary>
        [RSavedProperty("PMGRNAME", "")]
        public string PMGRName {
            get {
                CheckLoad();
                return _pmgrName;
            }
            set {
                _pmgrName = value;
                NotifyPropertyChanged(() => PMGRName);
            }
        }

        private string _psfl;

        /// <summary>
        /// Column PSFL, empty parameter name. It is the fifth input to the BIN adapter.
        /// </summary>
        [RSavedProperty("PSFL", "")]
        public string PSFL {
            get {
                CheckLoad();
                return _psfl;
            }
            set {
                _psfl = value;
                NotifyPropertyChanged(() => PSFL);
            }
        }


        /// <summary>
        /// Контроль номера карты
        /// </summary>
        public void CheckBINTable(out string opsfl, out string oesh9, out decimal? iidc, out int? icon, out string adci, out int? curr, out int? cluhn, out int? cplen) {
            // The six inputs are read through their getters, so CheckLoad runs before the adapter
            // is built.
            var p = new QUARATOR.Card.Service.RCheckBINAdapter(P002, SRVI, P003, P022, PSFL, ESH9);

            // All eight outputs are read only after Execute returns. An exception from Execute
            // leaves the out parameters unassigned and propagates.
            p.Execute();
            // Results go only to the out parameters. This object's own ESH9, IIDC, ICON and ADCI
            // stay unchanged, so a caller that wants them stored must assign them, converting icon
            // from int? to an ICountry for ICON.
            opsfl = p.OPSFL;
            oesh9 = p.OESH9;
            iidc = p.IIDC;
            icon = p.ICON;
            adci = p.ADCI;
            curr = p.CURR;
            cluhn = p.CLUHN;
            cplen = p.CPLEN;
        }

        /// <summary>
        /// Контроль номера карты (чек сумма)
        /// </summary>
        public static decimal CheckLuhn(string p002) {
            // Static and independent of any instance. The given string goes straight to the
            // adapter, and whatever the adapter leaves in res after Execute is returned unchanged.
            var p = new QUARATOR.Card.Service.RValidLuhnAdapter(p002);
            p.Execute();
            return p.res;
        }

        /// <summary>
        /// Every constructor calls Initialization, so every instance, whatever base overload built
        /// it, gets the CardTransaction type ID.
        /// </summary>
        public RBaseCardTransaction(decimal id, string name) : base(id, name) { Initialization(); }
        public RBaseCardTransaction(decimal id) : base(id) { Initialization(); }
        /// <summary>
        /// The parameterless form calls base(false), the same base call that
        /// RBaseCardTransaction(false) makes.
        /// </summary>
        public RBaseCardTransaction() : base(false) { Initialization(); }
        public RBaseCardTransaction(bool bNew) : base(bNew) { Initialization(); }

        /// <summary>
        /// Protected so that subclasses can call it again.
        /// </summary>
        protected void Initialization() {
            SetTypeID(RObjectStandardTypes.CardTransaction);
        }

        /// <summary>
        /// Saves the row first, then the dependent link and smart extension, all on the same save
        /// provider.
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection) {
            // The row is saved first, so the link and the extension receive ID as it stands after
            // this base save.
            base.VirtSave(pConnection);

            // New is tested after the base save, so this relies on the flag still being true at
            // this point. Note that the link's FinMessageId is set whether or not a smart extension
            // exists.
            if (New) {
                // Reading ConnectionFinAuth here can create the link. When New is true it is built
                // fresh rather than loaded, and it then takes this object's ID as its
                // FinMessageId.
                if (ConnectionFinAuth != null)
                    ConnectionFinAuth.FinMessageId = ID;
                // If the extension has not been read yet, this read performs the lookup with the
                // post-save ID. When nothing is found, no reference is stamped and nothing is
                // saved below.
                if (SmartExtensionObject != null)
                    SmartExtensionObject.StateRefference = ID;
            }
            // The link is saved only when both message IDs are positive. For example, a new object
            // saved with ID 500 gives FinMessageId 500: with AuthMessageId 77 the link is saved,
            // but with AuthMessageId 0 it is neither saved nor deleted, because the else branch
            // requires New to be false.
            if (ConnectionFinAuth != null && ConnectionFinAuth.FinMessageId > 0 && ConnectionFinAuth.AuthMessageId > 0)
                ConnectionFinAuth.Save(pConnection);
            else if (!New && ConnectionFinAuth != null && !ConnectionFinAuth.New) {
                if (ConnectionFinAuth.Deleted || ConnectionFinAuth.AuthWasDeleted)
                    ConnectionFinAuth.Delete(pConnection);
            }
            // The extension is saved on every call when one exists, whether or not this object was
            // new.
            if (SmartExtensionObject != null)
                SmartExtensionObject.Save(pConnection);
        }

        private static ICollection<PropertyInfo> _saveableCardTransactionProperties;

        private ICollection<PropertyInfo> SaveableCardTransactionProperties {
            get {
                if (_saveableCardTransactionProperties == null)
                    _saveableCardTransactionProperties = null;
                return _saveableCardTransactionProperties;
            }
        }
    }
}

/*
 * Holds one rejected card transaction as read from the database and lets a few of its fields be
 * edited and saved back. The class attributes name the load and save procedures and bind ID to
 * p_nID for both calls; each property's RSavedProperty names its result column and, where not
 * empty, its save parameter. Every data getter calls CheckLoad before returning its field, so all
 * reads go through the base object's load check. Two lazy links lead from
 * OriginalCardTransactionID to the rejected operation and to its non-original extension; each is
 * built on first access and then kept.
 */
using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Rejected card transaction received in a file from the processing centre, with the original
    /// operation it rejects.
    /// </summary>
    [RLoadProcedure("TRANZ.GetCardTransactionRcvReject", ThisOnly = true)]
    [RSavedProcedure("TRANZ.SaveCardTransactionRcvReject", CallLoad = false, ThisOnly = true)]
    [RSavedClassProperty("p_nID", "p_nID", "ID", LoadDirection = ParameterDirection.Input, LoadOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Decimal)]
    public class RCardTransactionRcvReject : RObject, ICardTransactionReceivedReject
    {
        /// <summary>
        /// Backing fields for the column-bound properties. Getters read them only after CheckLoad,
        /// and only the five properties with public setters change them from outside the class
        /// hierarchy.
        /// </summary>
        private string _p041;
        private string _p002;
        private DateTime? _p012;
        private decimal? _p011;
        private string _p038;
        private string _eSH9;
        private decimal? _p003;
        private decimal? _mTID;
        private decimal? _p024;
        private decimal? _mBID;
        private decimal? _p071;
        private decimal? _p094;
        private decimal? _p093;
        private DateTime? _p028;
        private decimal? _p029;
        /// <summary>
        /// Not nullable, so it reads as 0 until a value is set or loaded.
        /// </summary>
        private decimal _sCDE;
        private decimal? _pRCF;
        private string _eRRC;
        private string _eRR1;
        private string _eRRL;
        private string _eRRF;
        private decimal? _oPID;
        private DateTime? _pRCD;
        private decimal? _p100;
        private decimal? _o071;
        /// <summary>
        /// Like _sCDE, a plain decimal that reads as 0 before a value is set or loaded.
        /// </summary>
        private decimal _fileReceiveID;
        private decimal? _originalCardTransactionID;
        /// <summary>
        /// Cache for TransactionSum; it is filled on the first read and reused after that.
        /// </summary>
        private ISum _transactionSum;
        /// <summary>
        /// Built from OriginalCardTransactionID on the first read of OriginalCardTransaction.
        /// </summary>
        private RCardTransaction _originalCardTransaction;
        private RCardTransactionNotOriginal _notOriginalExtension;
        /// <summary>
        /// Set once the extension lookup has run, so a missing record, held as null in
        /// _notOriginalExtension, is not looked up again.
        /// </summary>
        private bool _notOriginalExtensionRead;

        /// <summary>
        /// The type ID passed to the base is always CardTransactionReceivedReject, so instances
        /// differ only by id.
        /// </summary>
        public RCardTransactionRcvReject(decimal id)
            : base(id, (long)RObjectStandardTypes.CardTransactionReceivedReject)
        {
        }

        /// <summary>
        /// Bound to AMOUNTS_TRAN with the extra "AmountInMinimalUnit" argument. Unlike the other
        /// properties, its value comes from StdGet rather than from a plain field read.
        /// </summary>
        [RSavedProperty("AMOUNTS_TRAN", "", "AmountInMinimalUnit")]
        public ISum TransactionSum
        {
            get
            {
                CheckLoad();
                // StdGet runs only while the cache is null; once a sum has been returned, later
                // reads reuse it.
                if (_transactionSum == null)
                    _transactionSum = (ISum)StdGet(_transactionSum, "TransactionSum");
                return _transactionSum;
            }
            protected set { _transactionSum = value; }
        }

        [RSavedProperty("TERMINAL_ID", "")]
        public string P041
        {
            get { CheckLoad(); return _p041; }
            protected set { _p041 = value; }
        }

        [RSavedProperty("DOC_NUM", "")]
        public string P002
        {
            get { CheckLoad(); return _p002; }
            protected set { _p002 = value; }
        }

        [RSavedProperty("TRANS_DATE", "")]
        public DateTime? P012
        {
            get { CheckLoad(); return _p012; }
            protected set { _p012 = value; }
        }

        [RSavedProperty("AUTH_NUM", "")]
        public decimal? P011
        {
            get { CheckLoad(); return _p011; }
            protected set { _p011 = value; }
        }

        [RSavedProperty("APP_CODE", "")]
        public string P038
        {
            get { CheckLoad(); return _p038; }
            protected set { _p038 = value; }
        }

        [RSavedProperty("SETL_REF_NUM", "")]
        public string ESH9
        {
            get { CheckLoad(); return _eSH9; }
            protected set { _eSH9 = value; }
        }

        [RSavedProperty("PROC_CODE", "")]
        public decimal? P003
        {
            get { CheckLoad(); return _p003; }
            protected set { _p003 = value; }
        }

        [RSavedProperty("TR_CODE", "")]
        public decimal? MTID
        {
            get { CheckLoad(); return _mTID; }
            protected set { _mTID = value; }
        }

        [RSavedProperty("SETL_CODE_CC_TR", "")]
        public decimal? P024
        {
            get { CheckLoad(); return _p024; }
            protected set { _p024 = value; }
        }

        [RSavedProperty("SETL_ORG", "")]
        public decimal? MBID
        {
            get { CheckLoad(); return _mBID; }
            protected set { _mBID = value; }
        }

        [RSavedProperty("MESS_NUM", "")]
        public decimal? P071
        {
            get { CheckLoad(); return _p071; }
            protected set { _p071 = value; }
        }

        [RSavedProperty("CNV_RATE_SETL", "")]
        public decimal? P094
        {
            get { CheckLoad(); return _p094; }
            protected set { _p094 = value; }
        }

        [RSavedProperty("CNV_RATE_BILLING", "")]
        public decimal? P093
        {
            get { CheckLoad(); return _p093; }
            protected set { _p093 = value; }
        }

        [RSavedProperty("CNV_DATE_GMT", "")]
        public DateTime? P028
        {
            get { CheckLoad(); return _p028; }
            protected set { _p028 = value; }
        }

        [RSavedProperty("SETL_INTFEE_CC", "")]
        public decimal? P029
        {
            get { CheckLoad(); return _p029; }
            protected set { _p029 = value; }
        }

        /// <summary>
        /// One of the five editable properties. Each of them has a save parameter name in its
        /// attribute and a public setter that raises PropertyChanged. The other properties have an
        /// empty parameter name and a protected setter.
        /// </summary>
        [RSavedProperty("CURR_CODE", "p_nSCDE")]
        public decimal SCDE
        {
            get { CheckLoad(); return _sCDE; }
            set { _sCDE = value; RaisePropertyChanged(() => SCDE); }
        }

        [RSavedProperty("PROCESS_CENTER_ID", "p_nPRCF")]
        public decimal? PRCF
        {
            get { CheckLoad(); return _pRCF; }
            set { _pRCF = value; RaisePropertyChanged(() => PRCF); }
        }

        [RSavedProperty("ERROR_CODE", "")]
        public string ERRC
        {
            get { CheckLoad(); return _eRRC; }
            protected set { _eRRC = value; }
        }

        [RSavedProperty("PRIMARY_ERROR_CODE", "")]
        public string ERR1
        {
            get { CheckLoad(); return _eRR1; }
            protected set { _eRR1 = value; }
        }

        [RSavedProperty("LINE_NUMBER", "")]
        public string ERRL
        {
            get { CheckLoad(); return _eRRL; }
            protected set { _eRRL = value; }
        }

        [RSavedProperty("FIELD_NUMBER", "")]
        public string ERRF
        {
            get { CheckLoad(); return _eRRF; }
            protected set { _eRRF = value; }
        }

        [RSavedProperty("OPERATION_ID", "p_nOPID")]
        public decimal? OPID
        {
            get { CheckLoad(); return _oPID; }
            set { _oPID = value; RaisePropertyChanged(() => OPID); }
        }

        [RSavedProperty("PROCESS_DATE", "p_dtPRCD")]
        public DateTime? PRCD
        {
            get { CheckLoad(); return _pRCD; }
            set { _pRCD = value; RaisePropertyChanged(() => PRCD); }
        }

        [RSavedProperty("SEQ_NUM", "")]
        public decimal? P100
        {
            get { CheckLoad(); return _p100; }
            protected set { _p100 = value; }
        }

        [RSavedProperty("ORIGINAL_MESS_NUM", "")]
        public decimal? O071
        {
            get { CheckLoad(); return _o071; }
            protected set { _o071 = value; }
        }

        [RSavedProperty("FILE_ID", "")]
        public decimal FileReceiveID
        {
            get { CheckLoad(); return _fileReceiveID; }
            protected set { _fileReceiveID = value; }
        }

        /// <summary>
        /// The key for both OriginalCardTransaction and NotOriginalExtension; it is saved through
        /// p_nOSTRF.
        /// </summary>
        [RSavedProperty("ORIGINAL_OPERATION_ID", "p_nOSTRF")]
        public decimal? OriginalCardTransactionID
        {
            get { CheckLoad(); return _originalCardTransactionID; }
            set { _originalCardTransactionID = value; RaisePropertyChanged(() => OriginalCardTransactionID); }
        }

        /// <summary>
        /// The operation this reject refers to; null while the reject is not linked to one.
        /// </summary>
        public RCardTransaction OriginalCardTransaction
        {
            get
            {
                // Both conditions must hold. An object already built is returned as is, and
                // nothing is built while the ID is null, so the result stays null until an ID
                // exists. Example: ID 500 gives new RCardTransaction(500) on the first read and
                // that same instance on every later read, even if the ID is then changed.
                if (_originalCardTransaction == null && OriginalCardTransactionID.HasValue)
                    _originalCardTransaction = new RCardTransaction(OriginalCardTransactionID.Value);
                return _originalCardTransaction;
            }
        }

        /// <summary>
        /// The non-original extension (charge reason) stored for the original operation; null when
        /// there is no original operation or it has no such record.
        /// </summary>
        public RCardTransactionNotOriginal NotOriginalExtension
        {
            get
            {
                // With no ID the flag stays false, so the lookup is tried again on a later read
                // once an ID has been set.
                if (!_notOriginalExtensionRead && OriginalCardTransactionID.HasValue)
                {
                    // The flag is set before Load, so a lookup that found nothing is not repeated
                    // on the next read.
                    _notOriginalExtensionRead = true;
                    _notOriginalExtension = new RCardTransactionNotOriginal(OriginalCardTransactionID.Value, false);
                    try
                    {
                        _notOriginalExtension.Load();
                    }
                    catch (RDBNotFoundException)
                    {
                        // A missing record becomes a null result instead of an error. For example,
                        // ID 500 with no stored extension returns null now and on every later
                        // read, with no further query. Other exceptions from Load pass on to the
                        // caller.
                        _notOriginalExtension = null;
                    }
                }
                return _notOriginalExtension;
            }
        }
    }
}

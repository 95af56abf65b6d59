/*
 * Maps one smart card extension row, identified by the pair STRF and TPRF, to editable properties.
 * The two keys go to the load procedure as input parameters, the New flag is sent to the save
 * procedure as p_bNew, and a delete procedure is also named. Getters call CheckLoad before
 * returning a field, and setters raise PropertyChanged.
 */
using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Smart card extension of a card transaction (purse record of the chip application), keyed by
    /// the transaction state it belongs to and its reference type.
    /// </summary>
    [RLoadProcedure("TRANZ.GetCardTransactionSmartExtention", ThisOnly = true)]
    [RSavedProcedure("TRANZ.SaveCardTransactionSmartExtention", CallLoad = false, ThisOnly = true)]
    [RDeleteProcedure("TRANZ.RemoveCardTransactionSmartExtention")]
    [RSavedClassProperty("p_nSTRF", "", "StateRefference", LoadDirection = ParameterDirection.Input, LoadOraType = DbParameterType.Decimal)]
    [RSavedClassProperty("p_nTPRF", "", "TypeRefference", LoadDirection = ParameterDirection.Input, LoadOraType = DbParameterType.Int32)]
    [RSavedClassProperty("", "p_bNew", "New", SavedDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Decimal)]
    public class RCardTransactionSmartExtention : RBaseObject, ICardTransactionSmartExtention
    {
        private decimal nSTRF;
        /// <summary>
        /// Nullable even though both key-taking constructors pass an int; only the bool-only
        /// constructor leaves it null.
        /// </summary>
        private int? nTPRF;
        private int? nSCDE;
        private int? nBMSN;
        private string sPCKR;

        /// <summary>
        /// Leaves nSTRF at 0 and nTPRF null, so the keys can come only from the StateRefference and
        /// TypeRefference setters.
        /// </summary>
        public RCardTransactionSmartExtention(bool bNew)
            : base(bNew)
        {
        }

        /// <summary>
        /// The extension of an existing transaction state; read on the first property access.
        /// </summary>
        public RCardTransactionSmartExtention(decimal nSTRF, int nTPRF)
            : this(nSTRF, nTPRF, false)
        {
        }

        /// <summary>
        /// The keys are written straight to the fields, without change notification, so they are in
        /// place before the first property read calls CheckLoad.
        /// </summary>
        public RCardTransactionSmartExtention(decimal nSTRF, int nTPRF, bool bNew)
            : base(bNew)
        {
            this.nSTRF = nSTRF;
            this.nTPRF = nTPRF;
        }

        [RSavedProperty("STATE_REFERENCE", "p_nSTRF")]
        public decimal StateRefference
        {
            get { CheckLoad(); return nSTRF; }
            set { nSTRF = value; RaisePropertyChanged(() => StateRefference); }
        }

        [RSavedProperty("TYPE_REFERENCE", "p_nTPRF")]
        public int? TypeRefference
        {
            get { CheckLoad(); return nTPRF; }
            set { nTPRF = value; RaisePropertyChanged(() => TypeRefference); }
        }

        [RSavedProperty("STATE_CODE", "p_nSCDE")]
        public int? StateCode
        {
            get { CheckLoad(); return nSCDE; }
            set { nSCDE = value; RaisePropertyChanged(() => StateCode); }
        }

        [RSavedProperty("BATCH_MESS_NUMBER", "p_nBMSN")]
        public int? BatchMessageNumber
        {
            get { CheckLoad(); return nBMSN; }
            set { nBMSN = value; RaisePropertyChanged(() => BatchMessageNumber); }
        }

        [RSavedProperty("PACKET_RECORD", "p_sPCKR")]
        public string PurseRecord
        {
            get { CheckLoad(); return sPCKR; }
            set { sPCKR = value; RaisePropertyChanged(() => PurseRecord); }
        }
    }
}

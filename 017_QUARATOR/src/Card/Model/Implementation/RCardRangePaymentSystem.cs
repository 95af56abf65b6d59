/*
 * Link between a card range and a payment system code, saved, loaded and deleted through the B63
 * procedures named in its attributes. BinRangeID and ID are the two parameters declared for
 * delete, and a New flag is passed on save.
 */
using System;
using QUARATOR.Common;
using System.Data;


namespace QUARATOR.Card.Model.Implementation
{
    [RSavedClassProperty("", "p_nNew", "New", SavedOraType = DbParameterType.Number,SavedDirection = ParameterDirection.Input )]
    [RSavedProcedure("RCARD_NET.CardRange_SaveB63", AutoAddErrorParam = false)]
    [RDeleteProcedure("RCARD_NET.CardRange_DeleteB63", AutoAddErrorParam = false)]
    [RLoadProcedure("RCARD_NET.CardRange_GetB63", AutoAddErrorParam = false)]
    internal class RCardRangePaymentSystem :
        RBaseObject,
        QUARATOR.Business.Card.IPaymentSystem
    {
        public RCardRangePaymentSystem(): base()
        {
        }

        public RCardRangePaymentSystem(bool isNew) : base(isNew)
        {
        }

        /// <summary>
        /// Marks the object as new through base(true) and fills both keys in one step.
        /// </summary>
        public RCardRangePaymentSystem(decimal ibrc, string psfl): base(true)
        {
            this.BinRangeID = ibrc;
            this.ID = psfl;
        }
        private decimal ibrc;
        
        [RSavedProperty("B63IBRC", "p_nIBRC", DeleteName = "p_nIBRC", DeleteOraType = DbParameterType.Number)]
        public decimal BinRangeID
        {
            get
            {
                // Both getters call CheckLoad before reading their field.
                this.CheckLoad();
                return ibrc;
            }
            set
            {
                this.ibrc = value;
                this.RaisePropertyChanged(() => this.BinRangeID);
            }
        }

        private string psfl;
        
        [RSavedProperty("B63PSFL", "p_sPSFL", DeleteName = "p_sPSFL", DeleteOraType = DbParameterType.Char)]
        public string ID
        {
            // Never returns null: a null or empty psfl is stored back as an empty string, so the
            // field itself changes on the first read.
            get
            {
                this.CheckLoad();
                if (string.IsNullOrEmpty(this.psfl))
                {
                    this.psfl = string.Empty;
                }
                return psfl;
            }
            set
            {
                this.psfl = value;
                this.RaisePropertyChanged(() => this.ID);
            }
        }
    }

}

/*
 * A persistent row for a pair of legal agreements settled in one currency between a previous and a
 * next settlement date, plus a selection flag. FirstAgree, SecondAgree and AgreeCurrency call
 * CheckLoad, then fetch the referenced object through StdGet on first read and cache it in the
 * field. The two dates are plain fields mapped by RSavedProperty column names and do not call
 * CheckLoad. MarkToSettlement has no RSavedProperty mapping and starts true.
 */
using System;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Common;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    [RLoadProcedure("DUMMY", AutoAddErrorParam=false)]
    class MigomBankAgreeSettlement: RBaseObject
    {
        RCurrency agreeCurrency;

        DateTime? previousSettlementDate;

        DateTime? nextSettlementDate;

        bool markToSettlement;

        RLegalAgree firstAgree;

        RLegalAgree secondAgree;


        public MigomBankAgreeSettlement()
        {
            // A row made through this constructor starts selected, and MigomBankSettlementModel
            // enables OK while any row is selected.
            this.markToSettlement = true;    
        }

        [RSavedProperty("DCID", "", "ID")]
        public RLegalAgree FirstAgree
        {
            get
            {
                base.CheckLoad();
                // A value given through the setter is returned as is, with no fetch, because the
                // field is no longer null.
                if (this.firstAgree == null)
                {
                    this.firstAgree = (RLegalAgree)this.StdGet(this.firstAgree, "FirstAgree");
                }
                return this.firstAgree;
            }
            set
            {
                this.firstAgree = value;
            }
        }

        [RSavedProperty("SDID", "", "ID")]
        public RLegalAgree SecondAgree
        {
            get
            {
                base.CheckLoad();
                if (this.secondAgree == null)
                {
                    this.secondAgree = (RLegalAgree)this.StdGet(this.secondAgree, "SecondAgree");
                }
                return this.secondAgree;
            }
            set
            {
                this.secondAgree = value;
            }
        }

        [RSavedProperty("CURC", "", "ID")]
        public RCurrency AgreeCurrency
        {
            get
            {
                base.CheckLoad();
                if (this.agreeCurrency == null) 
                {
                    this.agreeCurrency = (RCurrency)this.StdGet(this.agreeCurrency, "AgreeCurrency");
                }
                return this.agreeCurrency;
            }
            set
            {
                this.agreeCurrency = value;
            }
        }

        /// <summary>
        /// Unlike the reference properties, the dates do not call CheckLoad, so they return
        /// whatever the field currently holds.
        /// </summary>
        [RSavedProperty("DATE_FROM")]
        public DateTime? PreviousSettlementDate
        {
            get
            {
                return this.previousSettlementDate;
            }
            set
            {
                this.previousSettlementDate = value;
            }
        }

        [RSavedProperty("DATE_TO")]
        public DateTime? NextSettlementDate
        {
            get
            {
                return this.nextSettlementDate;
            }
            set
            {
                this.nextSettlementDate = value;
            }
        }

        /// <summary>
        /// Without an RSavedProperty attribute this flag lives only in memory. CreateSourceDoc uses
        /// it to choose which rows to process.
        /// </summary>
        public bool MarkToSettlement
        {
            get
            {
                return this.markToSettlement;
            }
            set
            {
                this.markToSettlement = value;
            }
        }

    }
}

/*
 * Wraps the TARIFF.CREATE_ACC_TARIFF service, filling its parameters from one
 * ExtBindSchemaToAccount plus the separate phid and optional seid values.
 */
using System;
using QUARATOR.Business.Money;
using QUARATOR.Common;

namespace QUARATOR.Agree.DALDAVEL.ViewModels
{
    [RServiceName("TARIFF.CREATE_ACC_TARIFF", AutoAddErrorParam = false)]
    internal class RSaveBindAccounts : RExecServiceAdapter
    {
        public RSaveBindAccounts(ExtBindSchemaToAccount bind, decimal phid, decimal? seid)
        {
            INSC = bind.SchemaCode;
            FLAG = bind.Flag;
            TSPC = bind.TarifSchemaCode;
            ACGN = bind.AccountGroupName;
            // bind.Currency must not be null here; it comes from an assigned currency or from a
            // positive CurrencyId.
            ACRC = bind.Currency.ID;
            APTR = bind.AccountPointer;
            ACNC = bind.AccountNumberCode;
            // AnaliticHashCode is read through a getter that calls CheckLoad first, as
            // AccountGroupName is above.
            AHCD = bind.AnaliticHashCode;
            EMID = bind.EmployerId;

            AGID = bind.AgreementId;
            TSSD = bind.StartDateSchema;
            COMM = bind.Comment;
            PHID = phid;
            SEID = seid;
        }

        /// <summary>
        /// Several property names differ from their parameter names: INSC is sent as INSCNEW, and
        /// FLAG, TSPC, ACGN and ACRC get a P prefix.
        /// </summary>
        [RServicePropertyAttribute("INSCNEW")]
        public decimal INSC { get; set; }

        [RServicePropertyAttribute("PFLAG")]
        public decimal FLAG { get; set; }

        [RServicePropertyAttribute("PTSPC")]
        public decimal TSPC { get; set; }

        [RServicePropertyAttribute("PACGN")]
        public decimal? ACGN { get; set; }

        [RServicePropertyAttribute("PACRC")]
        public decimal? ACRC { get; set; }

        [RServicePropertyAttribute("APTR")]
        public decimal? APTR { get; set; }

        [RServicePropertyAttribute("ACNC")]
        public decimal? ACNC { get; set; }

        [RServicePropertyAttribute("AHCD")]
        public string AHCD { get; set; }

        [RServicePropertyAttribute("EMID")]
        public decimal? EMID { get; set; }

        [RServicePropertyAttribute("AGID")]
        public decimal AGID { get; set; }

        [RServicePropertyAttribute("TSSD")]
        public DateTime TSSD { get; set; }

        [RServicePropertyAttribute("COMM")]
        public string COMM { get; set; }

        [RServicePropertyAttribute("PHID")] 
        public decimal PHID { get; set; }

        /// <summary>
        /// Nullable; a null seid leaves this parameter without a value.
        /// </summary>
        [RServicePropertyAttribute("SEID")] 
        public decimal? SEID { get; set; }
    }
}

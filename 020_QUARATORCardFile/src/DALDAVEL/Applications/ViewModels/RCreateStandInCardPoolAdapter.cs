using System;
using System.Data;
using System.Data.Common;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;

    [RServiceName("rcard_net.StandIn_CreatePool", AutoAddErrorParam = false)]
    internal class RCreateStandInCardPoolAdapter : RExecServiceAdapter
    {
        #region Fields

        /// <summary>
        /// These six values are taken from the model's online parameters in the constructor, and
        /// the setters on the matching properties below write straight back into them.
        /// </summary>
        private decimal? nSRVF;
        private decimal? nCRRE;
        private decimal? nCRCO;
        private decimal? nOVDL;
        private decimal? nCOTB;
        private decimal? nRSVB;

        #endregion

        #region Constructors

        public RCreateStandInCardPoolAdapter(RStandInCardCreationPool model, IScriptState ss)
        {
            this.Model = model;
            this.SS = ss;
            // The out arguments are filled by position, not in field declaration order: SRVF,
            // COTB, OVDL, RSVB, CRCO, CRRE. Reading OnlineParameters builds default parameters on
            // the model if it has none. Any later change to the model's online parameters is not
            // seen by this adapter.
            this.Model.OnlineParameters.GetOnlineParameters(out nSRVF, out nCOTB, out nOVDL, out nRSVB, out nCRCO, out nCRRE);
        }

        #endregion

        #region Service parameters

        [RNonServiceProperty]
        public RStandInCardCreationPool Model { get; private set; }

        [RNonServiceProperty]
        public IScriptState SS { get; private set; }

        [RServiceProperty("p_nCount")]
        private decimal? Count
        {
            get
            {
                // Passed through unchecked; the model's Validate method is what rejects null or
                // non-positive counts.
                return this.Model.CardCount;
            }
        }

        [RServiceProperty("p_nCGCD")]
        private decimal? CGCD
        {
            get
            {
                // The EmptyCardGroup sentinel stands for no selection and is sent as null, the
                // same as a missing group.
                if (this.Model.SelectedCardGroup == null || this.Model.SelectedCardGroup == QUARATOR.Card.Model.Implementation.RCardGroupCollectionPull.EmptyCardGroup)
                {
                    return null;
                }

                return this.Model.SelectedCardGroup.ID;
            }
        }

        [RServiceProperty("p_nIBRC")]
        private decimal? IBRC
        {
            get
            {
                // The bin range has no empty sentinel here, so only null is mapped to null.
                if (this.Model.SelectedBinRange == null)
                {
                    return null;
                }

                return this.Model.SelectedBinRange.ID;
            }
        }

        [RServiceProperty("p_nCCRC")]
        private decimal? CCRC
        {
            get
            {
                if (this.Model.SelectedCurrency == null || this.Model.SelectedCurrency == QUARATOR.Business.Money.RCurrency.Empty)
                {
                    return null;
                }

                return this.Model.SelectedCurrency.ID;
            }
        }

        [RServiceProperty("p_dtSTCD")]
        private DateTime? STCD
        {
            get
            {
                return this.Model.StartingDate;
            }
        }

        [RServiceProperty("p_dtEXDT")]
        private DateTime? EXDT
        {
            get
            {
                return this.Model.DateOfExpiry;
            }
        }

        [RServiceProperty("p_nDECO")]
        private decimal? DECO
        {
            get
            {
                if (this.Model.SelectedDesign == null || this.Model.SelectedDesign == QUARATOR.Card.Model.Implementation.RCardDesignCollectionPull.EmptyCardDesign)
                {
                    return null;
                }

                return this.Model.SelectedDesign.ID;
            }
        }

        [RServiceProperty("p_sCMEN")]
        private string CMEN
        {
            get
            {
                // Never null, because the model's getter turns a null or empty name into an empty
                // string.
                return this.Model.EmbossingCompanyName;
            }
        }

        [RServiceProperty("p_nOPID")]
        private decimal? OPID
        {
            get
            {
                // This value and the two below come from the script state passed to the
                // constructor, not from the model.
                return this.SS.OPID;
            }
        }

        [RServiceProperty("p_nPHID")]
        private decimal? PHID
        {
            get
            {
                return this.SS.PHID;
            }
        }

        [RServiceProperty("p_nIDTP")]
        private decimal? IDTP
        {
            get
            {
                return this.SS.IDTP;
            }
        }

        [RServiceProperty("p_nSRVF")]
        private decimal? SRVF
        {
            get { return this.nSRVF; }
            set { this.nSRVF = value; }
        }

        [RServiceProperty("p_nCRRE")]
        private decimal? CRRE
        {
            get { return this.nCRRE; }
            set { this.nCRRE = value; }
        }

        [RServiceProperty("p_nCRCO")]
        private decimal? CRCO
        {
            get { return this.nCRCO; }
            set { this.nCRCO = value; }
        }

        [RServiceProperty("p_nOVDL")]
        private decimal? OVDL
        {
            get { return this.nOVDL; }
            set { this.nOVDL = value; }
        }

        [RServiceProperty("p_nCOTB")]
        private decimal? COTB
        {
            get { return this.nCOTB; }
            set { this.nCOTB = value; }
        }

        [RServiceProperty("p_nRSVB")]
        private decimal? RSVB
        {
            get { return this.nRSVB; }
            set { this.nRSVB = value; }
        }

        /// <summary>
        /// Output parameter with a 32000-character text buffer; with AutoAddErrorParam off, this
        /// and ErrorParameters are the only declared error outputs.
        /// </summary>
        [RServiceProperty("p_sError", Direction = ParameterDirection.Output, OutDbType = DbParameterType.NText, Size = 32000)]
        public string Error { get; set; }

        [RServiceProperty("p_sErrorParameters", Direction = ParameterDirection.Output, OutDbType = DbParameterType.NText, Size = 32000)]
        public string ErrorParameters { get; set; }

        [RServiceProperty("p_nCDAM")]
        public decimal? CDAM
        {
            get
            {
                // The model's Amount getter creates a sum on first read, so null here happens only
                // if Amount was explicitly set to null.
                if (this.Model.Amount == null)
                {
                    return null;
                }

                // The amount is sent in minimal currency units, as given by AmountInMinimalUnit.
                return this.Model.Amount.AmountInMinimalUnit;
            }
        }


        #endregion
    }
}

/*
 * Maps a find request onto a database routine through attributes. Each RServiceProperty member
 * names a routine parameter, and the RNonServiceProperty members hold the inputs those getters
 * draw from. The constructor takes the script state, the main parameter string and the chosen
 * extend parameter, which may be null. After Execute, Errors and ErrorParameters carry the
 * routine's output, and the caller treats a non-empty Errors as failure.
 */
using System;
using System.Data;

using QUARATOR.Business.Payment;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;

namespace LANVOVO.Payment.DALDAVEL.Service
{
    [RServiceName("CONTACTNG_ONLINE.AddresslessCancel_Find", AutoAddErrorParam = false)]
    internal class RFindContactAddresslessCancelRemittanceService : RExecServiceAdapter
    {
        public RFindContactAddresslessCancelRemittanceService(IScriptState scriptState, string baseParameters, RFindContactAddresslessExtendParameter extendParameters)
        {
            this.ScriptState = scriptState;
            this.ExtendParameters = extendParameters;
            this.BaseParameters = baseParameters;
        }
        #region Init

        /// <summary>
        /// Source of the EMID and OWID values that are passed as inputs.
        /// </summary>
        [RNonServiceProperty]
        private IScriptState ScriptState { get; set; }
        [RNonServiceProperty]
        private RFindContactAddresslessExtendParameter ExtendParameters { get; set; }
        #endregion

        #region Float parameters
        /// <summary>
        /// Read from the script state on every access rather than stored; OWID works the same way.
        /// </summary>
        [RServiceProperty("p_nEMID")]
        private Decimal? EMID
        {
            get
            {
                return this.ScriptState.EMID;
            }
        }
        [RServiceProperty("p_nOWID")]
        private Decimal? OWID
        {
            get
            {
                return this.ScriptState.OWID;
            }
        }
        #endregion
        #region String Parameters
        private string baseParameters;
        [RServiceProperty("p_sMainParameters")]
        private string BaseParameters
        {
            get
            {
                // Null is turned into the empty string, so this input is never null.
                if (string.IsNullOrEmpty(this.baseParameters))
                {
                    this.baseParameters = string.Empty;
                }
                return this.baseParameters;
            }
            set
            {
                this.baseParameters = value;
            }
        }
        /// <summary>
        /// Null when no extend parameter was chosen; otherwise the ID of its loaded template.
        /// </summary>
        [RServiceProperty("p_nExtendTemplateID")]
        private Decimal? TEMP
        {
            get
            {
                if (this.ExtendParameters == null)
                {
                    return null;
                }
                return this.ExtendParameters.Template.ID;
            }
        }
        /// <summary>
        /// Empty when no extend parameter was chosen; otherwise its inner parameter set rendered by
        /// GetString.
        /// </summary>
        [RServiceProperty("p_sExtendParameters")]
        private string ExtendParametersString
        {
            get
            {
                if (this.ExtendParameters == null)
                {
                    return string.Empty;
                }
                return this.ExtendParameters.Parameters.Parameters.GetString();
            }
        }

        private string errors;
        /// <summary>
        /// Output of up to 4000 characters. The getter turns null into the empty string, so the
        /// caller's IsNullOrEmpty check reads empty as no error.
        /// </summary>
        [RServiceProperty("p_sError", OutDbType = DbParameterType.Varchar2, Direction = ParameterDirection.Output, Size = 4000)]
        public string Errors
        {
            get
            {
                if (string.IsNullOrEmpty(this.errors))
                {
                    this.errors = string.Empty;
                }
                return this.errors;
            }
            set
            {
                this.errors = value;
            }
        }

        private string errorPasrameters;
        /// <summary>
        /// Companion output that is passed with Errors into RGeneralException when an error is
        /// reported.
        /// </summary>
        [RServiceProperty("p_sErrorParameters", OutDbType = DbParameterType.Varchar2, Direction = ParameterDirection.Output, Size = 4000)]
        public string ErrorParameters
        {
            get
            {
                if (string.IsNullOrEmpty(this.errorPasrameters))
                {
                    this.errorPasrameters = string.Empty;
                }
                return this.errorPasrameters;
            }
            set
            {
                this.errorPasrameters = value;
            }
        }
        #endregion

    }

}

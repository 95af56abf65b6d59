/*
 * Adapter for the FILE_RECEIVE.Client_BackReceiveNext service: it sends the file ID given to the
 * constructor. It gets back the next file ID, a NextSeidID value, and error text with its
 * parameters.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels.Services
{
    [RServiceName("FILE_RECEIVE.Client_BackReceiveNext", AutoAddErrorParam = false)]
    class RClientBackReceiveFilesProcessNextService : RExecServiceAdapter
    {
        string errors;
        string errorParameters;

        public RClientBackReceiveFilesProcessNextService(decimal? nextFileID)
        {
            NextFileID = nextFileID;
        }

        /// <summary>
        /// Input-output, so after the call it holds the value the service returned, not the one
        /// passed in.
        /// </summary>
        [RServiceProperty("p_nNextFileID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal? NextFileID { get; set; }

        [RServiceProperty("p_nNextSeidID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        public decimal? NextSeidID { get; set; }

        /// <summary>
        /// Returned text of up to 32000 characters; the getter turns null into an empty string and
        /// stores it, so readers never see null.
        /// </summary>
        [RServiceProperty("p_sError", Direction = ParameterDirection.Output, OutDbType = DbParameterType.VarChar2, Size = 32000)]
        public string Errors
        {
            get
            {
                if (string.IsNullOrEmpty(errors))
                {
                    errors = string.Empty;
                }
                return errors;
            }
            set
            {
                errors = value;
            }
        }

        /// <summary>
        /// Follows the same null-to-empty rule as Errors.
        /// </summary>
        [RServiceProperty("p_sErrorParameters", Direction = ParameterDirection.Output, OutDbType = DbParameterType.VarChar2, Size = 32000)]
        public string ErrorParameters
        {
            get
            {
                if (string.IsNullOrEmpty(errorParameters))
                {
                    errorParameters = string.Empty;
                }
                return errorParameters;
            }
            set
            {
                errorParameters = value;
            }
        }
    }
}

/*
 * Adapter for FILE_SEND.Client_FlashFileInfo: it sends a file name together with an error text and
 * its parameters.
 */
using QUARATOR.Common;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels.Services
{
    [RServiceName("FILE_SEND.Client_FlashFileInfo", AutoAddErrorParam = false)]
    class RClientSendFilesFlashFileInfoService : RExecServiceAdapter
    {
        /// <summary>
        /// Chains to the one-argument constructor and then overwrites both error fields, so a null
        /// passed here is sent as null rather than as the empty default.
        /// </summary>
        public RClientSendFilesFlashFileInfoService(string fileName, string error, string errorParameters)
            : this(fileName)
        {
            Error = error;
            ErrorParameters = errorParameters;
        }

        /// <summary>
        /// Without error details, both error fields default to empty strings.
        /// </summary>
        public RClientSendFilesFlashFileInfoService(string fileName)
        {
            FileName = fileName;
            Error = string.Empty;
            ErrorParameters = string.Empty;
        }

        [RServiceProperty("p_sFileName")]
        public string FileName { get; set; }

        [RServiceProperty("p_sError")]
        public string Error { get; set; }

        [RServiceProperty("p_sErrorParameters")]
        public string ErrorParameters { get; set; }
}
}

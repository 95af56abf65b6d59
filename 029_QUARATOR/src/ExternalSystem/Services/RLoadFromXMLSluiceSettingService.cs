/*
 * Calls FILE_SLUICE.SluiceSetting_SaveFromClobXML, passing XML text as the CLOB p_sCLOB and
 * getting back the saved setting's ID in p_nSTFL. No error parameter is added automatically, so
 * errors arrive in the explicit p_sError and p_sErrorParam outputs, each sized 32000.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.ExternalSystem.Services
{
    [RServiceName("FILE_SLUICE.SluiceSetting_SaveFromClobXML", AutoAddErrorParam = false)]
    internal class RLoadFromXMLSluiceSettingService : RExecServiceAdapter
    {
        public RLoadFromXMLSluiceSettingService(string clobContent)
        {
            ClobContent = clobContent;
        }

        [RServiceProperty("p_sCLOB", OutDbType = DbParameterType.Clob)]
        public string ClobContent { get; set; }

        [RServiceProperty("p_nSTFL", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        public decimal STFL { get; set; }

        [RServiceProperty("p_sError", Direction = ParameterDirection.Output, OutDbType = DbParameterType.NVarchar2, Size = 32000)]
        public string Error { get; set; }

        [RServiceProperty("p_sErrorParam", Direction = ParameterDirection.Output, OutDbType = DbParameterType.NVarchar2, Size = 32000)]
        public string ErrorParam { get; set; }

    }
}

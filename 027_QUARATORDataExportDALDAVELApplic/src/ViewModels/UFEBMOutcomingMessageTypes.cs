/*
 * Outgoing message codes, each of whose 13 values also appears in RUFEBMMessageTypeNames, so
 * casting through int gives that enum's member: ExitFormQuery, which is 218, becomes
 * QueryExitForm.
 */
namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    public enum UFEBMOutcomingMessageTypes
    {
        EPDCopyStatusControl = 202,
        EPDCancel = 204,
        QueryForAccountExtract = 210,
        ExitFormQuery = 218,
        BackDocExchangeQuery = 220,
        NSIDataQuery = 230,
        ShowMessageInfo = 240,
        BASPParticipantsInfoQuery = 373,
        DocExportQuery = 501,

        QueryOrderForManagementOfLiquidity = 301,
        QueryForEPDsGroup = 203,
        QueryForEPDInfo = 243,
        CreditEPDsForOut = 273
    }
}

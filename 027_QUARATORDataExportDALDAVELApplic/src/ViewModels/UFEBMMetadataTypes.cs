/*
 * Contiguous codes 10045 to 10055 with no zero member, so default(UFEBMMetadataTypes) is 0, which
 * matches no name.
 */
namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    public enum UFEBMMetadataTypes
    {
        EPD = 10045,
        EDPocket = 10046,
        OutcomingESIDPocket = 10047,
        IncomingESIDPocket = 10048,
        ESID = 10049,
        IncomingESID = 10050,
        OutcomingESID = 10051,
        IncomingSystemESID = 10052,
        OutcomingSystemESID = 10053,
        IncomingEPDPocket = 10054,
        OutcomingEPDPocket = 10055

    }
}

/*
 * A collection of fields for one export-file record, created with that record's raw line text. The
 * class carries a read-collection attribute, and Message is tagged as its p_sRow service property.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Collection;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    [RReadCollection("LAN.ExportParseFileRow_GetCRS", RReadMethod.SimpleRead, AutoAddErrorParam = false)]
    public class RABSExportFileRecordFieldCollection : RBaseObjectCollection<RABSExportFileRecordField>
    {
        #region Constructors
        public RABSExportFileRecordFieldCollection(string message)
            : base()
        {
            Message = message;
        }
        #endregion
        #region Properties
        [RServiceProperty("p_sRow")]
        public string Message { get; set; }

        #endregion
    }
}

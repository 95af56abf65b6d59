/*
 * Maps a value being saved to the parameters of the "ADDINFO.SaveAddInfo" service. The constructor
 * copies the category, object identifiers, value code and record numbers from an RAddInfo, sets
 * PMIDS to empty, and then RExecServiceAdapter runs it.
 */
using QUARATOR.Common;

namespace QUARATOR.AddInfo
{
    [RServiceName(@"ADDINFO.SaveAddInfo", AutoAddErrorParam = false)]
    internal class SaveAddInfoAdaprter : RExecServiceAdapter
    {
        [RServiceProperty(@"PINCD")]
        private decimal PINCD { get; set; }

        [RServiceProperty(@"PMBST")]
        private decimal PMBST { get; set; }

        [RServiceProperty(@"PMBID")]
        private decimal PMBID { get; set; }

        [RServiceProperty(@"PINFO")]
        private string PINFO { get; set; }

        [RServiceProperty(@"PMCOD")]
        private decimal? PMCOD { get; set; }

        [RServiceProperty(@"PMIDS")]
        private string PMIDS { get; set; }

        [RServiceProperty(@"PRECN")]
        private decimal PRECN { get; set; }

        [RServiceProperty(@"PPRCN")]
        private decimal PPRCN { get; set; }

        public SaveAddInfoAdaprter(RAddInfo AddInfo, string SavedValue)
        {
            // CategoryID is an int, and it is widened here to match the decimal service parameter.
            PINCD = (decimal) AddInfo.BaseRecord.CategoryID;
            PMBST = AddInfo.ObjectTypeID;
            PMBID = AddInfo.ObjectID;
            PINFO = SavedValue;
            PMCOD = AddInfo.ValueCode;
            PMIDS = "";
            PRECN = AddInfo.RecordNumber;
            PPRCN = AddInfo.ParentRecordNumber;
        }
    }
}

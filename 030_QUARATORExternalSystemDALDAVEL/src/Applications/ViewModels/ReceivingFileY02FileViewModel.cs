/*
 * Resolves a sluice setting from each row's STFL column and passes it, with the MBID member ID and
 * the member name, to the abstract ProcessScanFile.
 */
using System.ComponentModel;
using QUARATOR.Activity.Core;
using QUARATOR.Collection;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    public abstract class ReceivingFileY02FileViewModel : ReceivingFileFileViewModel
    {
        protected override object OnProcessReportRow(CYDALIXDataRowWrapper row, BackgroundWorker worker, DoWorkEventArgs e)
        {
            decimal? stfl = GetDecimalColumnValue(row, "STFL");
            decimal? mbid = GetDecimalColumnValue(row, "MBID");
            string mbidName = GetStringColumnValue(row, "MMBN");
            RFileSluiceSetting fileSetting = null;
            // Without STFL or MBID the setting stays null but is still passed on, so the scanner
            // must accept null.
            if (stfl.HasValue && mbid.HasValue)
            {
                fileSetting = RFileSluiceSettingCollectionPull.GetByID(stfl.Value);
            }
            return ProcessScanFile(fileSetting, mbid, mbidName);
        }
        protected abstract object ProcessScanFile(RFileSluiceSetting sluice, decimal? mbid, string mbidName);

        public ReceivingFileY02FileViewModel(IActivity activity)
            : base(activity)
        {
            // The shared sluice setting cache is cleared on construction, before any row lookups
            // run.
            RFileSluiceSettingCollectionPull.Clear();
        }
    }
}

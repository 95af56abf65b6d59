/*
 * Reads the EFTP, FLTP, MBID and MMBN columns of each report row and hands them to one of two
 * abstract scanners. A row with a file type name goes to the setting overload with that exact
 * setting. A row without one goes to the eftp overload, which can cover several settings of that
 * format.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using System.ComponentModel;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    public abstract class ReceivingFileT91FileViewModel : ReceivingFileFileViewModel
    {
        protected override object OnProcessReportRow(CYDALIXDataRowWrapper row, BackgroundWorker worker, DoWorkEventArgs e)
        {
            decimal? eftp = GetDecimalColumnValue(row, "EFTP");
            string fltp = GetStringColumnValue(row, "FLTP");
            decimal? mbid = GetDecimalColumnValue(row, "MBID");
            string mbidName = GetStringColumnValue(row, "MMBN");

            object result = null;
            RExchangeFileTypeSetting setting = null;
            // Rows missing EFTP or MBID are skipped and yield null, so both scanners can rely on
            // mbid having a value.
            if (eftp.HasValue && mbid.HasValue)
            {
                if (!string.IsNullOrEmpty(fltp))
                {
                    setting = RExchangeFileTypeSettingCollectionPull.GetExchangeFileType(eftp.Value, fltp);
                    result = ProcessScanFile(setting, mbid, mbidName);
                }
                else
                {
                    result = ProcessScanFile(eftp.Value, mbid, mbidName);
                }
            }
            return result;
        }

        protected abstract object ProcessScanFile(decimal eftp, decimal? mbid, string mbidName);
        protected abstract object ProcessScanFile(RExchangeFileTypeSetting fs, decimal? mbid, string mbidName);

        public ReceivingFileT91FileViewModel(IActivity activity)
            : base(activity)
        {
        }
    }
}

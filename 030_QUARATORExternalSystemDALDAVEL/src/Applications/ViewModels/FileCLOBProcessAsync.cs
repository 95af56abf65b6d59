using System.ComponentModel;
using System.IO;
using System.Text;
using QUARATOR.Common;
using QUARATOR.Common.Internal.Service;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// A file moved into or out of a CLOB.
    /// </summary>
    public class FileClobProcessInfo
    {
        public FileClobProcessInfo(string fileName)
            : this(fileName, null)
        {
        }

        public FileClobProcessInfo(string fileName, decimal? largeObjectID)
        {
            FileName = fileName;
            LargeObjectID = largeObjectID;
        }

        /// <summary>
        /// File name
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// Database ID of the CLOB
        /// </summary>
        public decimal? LargeObjectID { get; private set; }
    }

    /// <summary>
    /// Moves a file into a CLOB and back in portions on a background worker. Progress is reported
    /// to the worker as a long count of file bytes or CLOB characters done; when the worker is
    /// cancelled, the work stops with e.Cancel set.
    /// </summary>
    public class FileCLOBProcessAsync
    {
        /// <summary>
        /// Portion size used when none is given.
        /// </summary>
        public const int DefaultPortionSize = 32000;

        /// <summary>
        /// Writes the file into a new CLOB.
        /// </summary>
        /// <returns>The CLOB ID; null when the work was cancelled.</returns>
        public decimal? WriteClobFromFile(IRSaveProvider pConnection, string fileName, int? portionSize, BackgroundWorker worker, DoWorkEventArgs e)
        {
            char[] buffer = new char[portionSize ?? DefaultPortionSize];
            RPortionLargeStringWriter writer = new RPortionLargeStringWriter();
            writer.OpenClob(pConnection);
            using (StreamReader reader = new StreamReader(fileName, Encoding.Default))
            {
                int read;
                while ((read = reader.ReadBlock(buffer, 0, buffer.Length)) > 0)
                {
                    if (IsCancelled(worker, e))
                    {
                        return null;
                    }
                    writer.InsertPart(pConnection, new string(buffer, 0, read));
                    Report(worker, reader.BaseStream.Position);
                }
            }
            writer.CloseClob(pConnection);
            return writer.LargeObjectID;
        }

        /// <summary>
        /// Writes the CLOB into the file.
        /// </summary>
        public void WriteFileFromClob(IRSaveProvider pConnection, string fileName, decimal largeObjectID, BackgroundWorker worker, DoWorkEventArgs e)
        {
            RPortionLargeStringLoader loader = new RPortionLargeStringLoader(largeObjectID);
            using (StreamWriter fileWriter = new StreamWriter(fileName, false, Encoding.Default))
            {
                long total = 0;
                string part;
                int read;
                while ((read = loader.GetClobPortion(pConnection, DefaultPortionSize, out part)) > 0)
                {
                    if (IsCancelled(worker, e))
                    {
                        return;
                    }
                    fileWriter.Write(part);
                    total += read;
                    Report(worker, total);
                }
            }
        }

        private static bool IsCancelled(BackgroundWorker worker, DoWorkEventArgs e)
        {
            if (worker != null && worker.CancellationPending)
            {
                e.Cancel = true;
                return true;
            }
            return false;
        }

        private static void Report(BackgroundWorker worker, long progress)
        {
            if (worker != null && worker.WorkerReportsProgress)
            {
                worker.ReportProgress(0, progress);
            }
        }
    }
}

using System.ComponentModel;
using System.IO;
using System.Text;
using QUARATOR.Common;
using QUARATOR.Common.Internal.Service;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Файл, который переносится в CLOB или из CLOB.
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
        /// Имя файла
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// Идентификатор CLOB в БД
        /// </summary>
        public decimal? LargeObjectID { get; private set; }
    }

    /// <summary>
    /// Перенос файла в CLOB и обратно порциями в фоновом процессе. Ход работы сообщается
    /// процессу числом (long) обработанных байт файла или символов CLOB; при отмене процесса
    /// работа прерывается с e.Cancel.
    /// </summary>
    public class FileCLOBProcessAsync
    {
        /// <summary>
        /// Размер порции, если он не задан.
        /// </summary>
        public const int DefaultPortionSize = 32000;

        /// <summary>
        /// Записать файл в новый CLOB.
        /// </summary>
        /// <returns>Идентификатор CLOB; null, если работа прервана.</returns>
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
        /// Записать CLOB в файл.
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

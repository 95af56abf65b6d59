using System.IO;
using QUARATOR.BankOperation;
using QUARATOR.Common;
using QUARATOR.Common.Internal.Service;
using QUARATOR.Core;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities;

namespace QUARATOR.ExternalSystem.DALDAVEL.BankOperation
{
    /// <summary>
    /// The files of one operation document of the file sluice: the input file in the working
    /// folder and the output and response files written from their CLOBs. Processing is the
    /// forward step that RBackWriteSluiceFilesFromBDActivity undoes: the input file goes to the
    /// correct folder when an output was produced, to the incorrect folder otherwise, and its new
    /// path is stored in the input file name parameter; the CLOBs are deleted when asked.
    /// </summary>
    public class SluiceOperationDocumentResult
    {
        private readonly string inFileName;
        private readonly decimal? inFileID;
        private readonly string outFileName;
        private readonly decimal? outFileID;
        private readonly string responseFileName;
        private readonly decimal? responseFileID;
        private readonly string workingDir;
        private readonly string correctDir;
        private readonly string inCorrectDir;
        private readonly ROperationDocument operationDocument;
        private readonly string inFileNameParamName;
        private readonly bool needDeleteClob;

        public SluiceOperationDocumentResult(string inFileName, decimal? inFileID, string outFileName, decimal? outFileID,
            string responseFileName, decimal? responseFileID, string workingDir, string correctDir, string inCorrectDir,
            ROperationDocument operationDocument, string inFileNameParamName, bool needDeleteClob, int index)
        {
            this.inFileName = inFileName;
            this.inFileID = inFileID;
            this.outFileName = outFileName;
            this.outFileID = outFileID;
            this.responseFileName = responseFileName;
            this.responseFileID = responseFileID;
            this.workingDir = workingDir;
            this.correctDir = correctDir;
            this.inCorrectDir = inCorrectDir;
            this.operationDocument = operationDocument;
            this.inFileNameParamName = inFileNameParamName;
            this.needDeleteClob = needDeleteClob;
            Index = index;
        }

        /// <summary>
        /// Position of the document's last queued file in the files to process; -1 when none.
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// Set once <see cref="Process"/> has run.
        /// </summary>
        public bool IsProcess { get; private set; }

        public void Process(IRSaveProvider provider)
        {
            if (needDeleteClob)
            {
                if (outFileID.HasValue && !string.IsNullOrEmpty(outFileName))
                {
                    RPortionLargeStringWriter.DeleteClob(provider, outFileID.Value);
                }
                if (responseFileID.HasValue && !string.IsNullOrEmpty(responseFileName))
                {
                    RPortionLargeStringWriter.DeleteClob(provider, responseFileID.Value);
                }
            }

            if (inFileID.HasValue && !string.IsNullOrEmpty(inFileName))
            {
                string name = new FileInfo(inFileName).Name;
                string newName = (outFileID.HasValue ? correctDir : inCorrectDir) + @"\" + name;
                RWriteFilesToBDHelper.MoveFile(workingDir + @"\" + name, newName);
                operationDocument.CreateOperationParameter(TypeOfParameter.String, inFileNameParamName, newName).Save(provider);
            }

            IsProcess = true;
        }
    }
}

/*
 * Writes files stored as database large objects to the file system for each operation document in
 * the script state, then runs each document's follow-up processing. The constructor reads file
 * names, IDs and directories from every document's parameters. It queues output and response files
 * in the inherited FilesToProcess list and builds one SluiceOperationDocumentResult per document.
 * After each file is written, OnProcessFileOk runs the matching result's Process on pConnection,
 * and OnPrevProcessOk later processes any result still pending. Failures are recorded in
 * ScriptState and Result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Activity.Core;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankOperation;
using QUARATOR.ExternalSystem.DALDAVEL.BankOperation;
using QUARATOR.Interfaces.DB.PLSQL.Blobs;
using QUARATOR.Business.BankOperation.Services;
using System.Linq.Expressions;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Загружает файлы из БД в файловую систему
    /// </summary>
    public class RWriteSluiceFilesFromBDViewModel: RBaseWriteFilesFromBDViewModel
    {
        /// <summary>
        /// Keys of the parameters read from each operation document; the input file name key is
        /// also passed to every result.
        /// </summary>
        private string inFileNameParamName = "InputFileName";
        private string inFileIDParamName = "InputFileID";
        private string outFileNameParamName = "OutputFileName";
        private string outFileIDParamName = "OutputFileID";
        private string responseFileNameParamName = "ResponseFileName";
        private string responseFileIDParamName = "ResponseFileID";
        private string workingDirParamName = "WorkingDir";
        private string correctDirParamName = "CorrectDir";
        private string inCorrectDirParamName = "InCorrectDir";

        /// <summary>
        /// Taken from the activity's NeedDeleteClob setting and passed unchanged to every result.
        /// </summary>
        private bool needDeleteClob;
        /// <summary>
        /// Holds one entry per operation document, in the order of ScriptState.OperationDocuments.
        /// </summary>
        private List<SluiceOperationDocumentResult> processResult;

        /// <summary>
        /// Создает экземпляр объекта
        /// </summary>
        /// <param name="activity"></param>
        public RWriteSluiceFilesFromBDViewModel(IActivity activity) : base(activity)
        {
            // The cast through object reaches the concrete activity type so its NeedDeleteClob
            // setting can be read.
            needDeleteClob = ((Activities.RWriteSluiceFilesFromBDActivity)(object)Activity).NeedDeleteClob.Value.Value;

            // With no documents, an error carrying the operation ID is logged and the activity is
            // terminated; the loop below then has nothing to iterate, so processResult stays
            // empty.
            if (ScriptState.OperationDocuments.Count == 0)
            {
                ScriptState.AddError("VBS04", ScriptState.OPID.ToString());
                Activity.Terminate();
            }

            processResult = new List<SluiceOperationDocumentResult>();
            foreach (ROperationDocument operationDocument in ScriptState.OperationDocuments)
            {
                string inFileName = Activities.RWriteFilesToBDHelper.GetOperDocStringParameter(operationDocument, inFileNameParamName);
                decimal? inFileID = Activities.RWriteFilesToBDHelper.GetOperDocNumberParameter(operationDocument, inFileIDParamName);
                string outFileName = Activities.RWriteFilesToBDHelper.GetOperDocStringParameter(operationDocument, outFileNameParamName);
                decimal? outFileID = Activities.RWriteFilesToBDHelper.GetOperDocNumberParameter(operationDocument, outFileIDParamName);
                string responseFileName = Activities.RWriteFilesToBDHelper.GetOperDocStringParameter(operationDocument, responseFileNameParamName);
                decimal? responseFileID = Activities.RWriteFilesToBDHelper.GetOperDocNumberParameter(operationDocument, responseFileIDParamName);
                string workingDir = Activities.RWriteFilesToBDHelper.GetOperDocStringParameter(operationDocument, workingDirParamName);
                string currectDir = Activities.RWriteFilesToBDHelper.GetOperDocStringParameter(operationDocument, correctDirParamName);
                string inCorrectDir = Activities.RWriteFilesToBDHelper.GetOperDocStringParameter(operationDocument, inCorrectDirParamName);

                // Records where this document's file sits in FilesToProcess; -1 means neither file
                // was queued.
                int repIndex = -1;//пока по умолчанию файл репликации отсутствует

                // A file is queued only when both its ID and a non-empty name are present.
                if (outFileID.HasValue && !string.IsNullOrEmpty(outFileName))
                {
                    FilesToProcess.Add(new FileClobProcessInfo(outFileName, outFileID));
                    repIndex = FilesToProcess.Count - 1;
                }

                // When both files qualify, the response file's position overwrites repIndex.
                // Example: with 2 items already queued, the output file lands at index 2, the
                // response file at 3, and repIndex ends as 3.
                if (responseFileID.HasValue && !string.IsNullOrEmpty(responseFileName))
                {
                    FilesToProcess.Add(new FileClobProcessInfo(responseFileName, responseFileID));
                    repIndex = FilesToProcess.Count - 1;
                }

                // The input file's name and ID are only carried into the result; the input file
                // itself is not queued here.
                SluiceOperationDocumentResult result = new SluiceOperationDocumentResult(inFileName, inFileID, outFileName, outFileID, responseFileName, responseFileID, workingDir, 
                    currectDir, inCorrectDir, operationDocument, inFileNameParamName, needDeleteClob, repIndex);

                processResult.Add(result);
            }
        }

        /// <summary>
        /// Выполняется при удачном создании файла  из clob
        /// </summary>
        /// <param name="result"></param>
        protected override bool OnProcessFileOk(object result)
        {
            bool processOk = true;

            // CurrentIndex indexes FilesToProcess, as OnProcessError shows; the first result whose
            // Index equals it is processed. If no result matches, the method still reports
            // success.
            SluiceOperationDocumentResult sluice = processResult.Where(p => p.Index == CurrentIndex).FirstOrDefault();
            if (sluice != null)
            {
                try
                {
                    sluice.Process(pConnection);
                }
                catch (Exception e)
                {
                    // The full exception text goes to both Result and the script errors, and false
                    // reports the failure.
                    Result = e.ToString();
                    ScriptState.AddError("TEXT", e.ToString());
                    processOk = false;
                }
            }

            return processOk;
        }

        /// <summary>
        /// Выполняется перед завершением обработки если все файлы обработаны
        /// </summary>
        protected override bool OnPrevProcessOk()
        {
            bool processOk = true;
            // Runs Process for every result whose IsProcess is still false, for example one that
            // no file-write callback matched.
            foreach (SluiceOperationDocumentResult item in processResult)
            {
                if (!item.IsProcess)
                {
                    try
                    {
                        item.Process(pConnection);
                    }
                    catch (Exception e)
                    {
                        Result = e.ToString();
                        ScriptState.AddError("TEXT", e.ToString());
                        processOk = false;
                        // The first failure stops the loop, so later results stay unprocessed and
                        // the method returns false.
                        break;
                    }
                }
            }

            return processOk;
        }

        /// <summary>
        /// Выполняется при ошибке создания файла
        /// </summary>
        protected override void OnProcessError(Exception e)
        {
            // The message names the failing file and its large object ID, both taken from
            // FilesToProcess at CurrentIndex, before the base class handles the exception.
            ScriptState.AddError("TEXT", "Не удалось создать файл " + FilesToProcess[CurrentIndex].FileName + " на основании поля ClobID= " + FilesToProcess[CurrentIndex].LargeObjectID.ToString());

            base.OnProcessError(e);
        }

        /// <summary>
        /// Returns false so that an empty FilesToProcess is not raised as an error; the list is
        /// empty when no document has a qualifying output or response file.
        /// </summary>
        protected override bool RaiseErrorOnEmptyCollection { get { return false; } } 
    }
}

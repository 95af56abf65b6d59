/*
 * Lists files waiting in each sluice member's input directory and turns the marked ones into saved
 * operation documents. Rows arrive through the Y02 base with a sluice setting and a member ID. The
 * matching member's directory is scanned, and its files are filtered by the member's name rule and
 * the FNAM parameter. ProcessFiles then saves one document per marked file, carrying the paths the
 * document needs, in one transaction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QUARATOR.Business.BankOperation;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.BankOperation;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    public class ScanSluiceFolderToReceiveFileViewModel : ReceivingFileY02FileViewModel
    {
        public ScanSluiceFolderToReceiveFileViewModel(IActivity activity)
            : base(activity)
        {
        }

        protected override string[] GetMandatoryConfigurationParameterName()
        {
            return new string[] { "DirMAILBANK", "DirCORRECT_MAIL", "DirINCORRECT_MAIL", "DirPAY_IN", "DirEXTSYS", "DirJPID", "DirMAIL", "DirMAIL_IN" };
        }

        protected override object ProcessScanFile(RFileSluiceSetting sluice, decimal? mbid, string mbidName)
        {
            // A null sluice, an unknown member or a member without an input directory contributes
            // no files.
            if (sluice != null)
            {
                // mbid has a value whenever sluice is not null, because the base class looks up a
                // sluice only for rows that have MBID.
                RFileSluiceMember member = sluice.GetMemberByID(mbid.Value);
                if (member != null && !string.IsNullOrEmpty(member.InputFileDirectory))
                {
                    DirectoryInfo dir = new DirectoryInfo(member.InputFileDirectory);

                    if (dir.Exists)
                    {
                        List<FileInfo> files = GetAccessedFiles(dir);
                        foreach (FileInfo file in files)
                        {
                            if (member.FileNameIsMatch(file.Name) && MatchFilterParameter("FNAM", file.Name))
                            {
                                RReceivingExchangeFile newItem = new RReceivingExchangeFile(file, member, mbid.Value, mbidName);
                                FileCollection.Add(newItem);
                            }
                        }
                    }
                }
            }
            return null;
        }

        private void SaveFile(IRSaveProvider provider, RReceivingExchangeFile file)
        {
            // Each file gets its own document built from the bank operation's typical document
            // type, so saving N marked files creates N documents.
            RDraftOperationDocument newDraft = new RDraftOperationDocument();
            newDraft.TypicalOperationDocumentID = ScriptState.BankOperation.TypicalOperationDocumentID.Value;
            ROperationDocument doc = ScriptState.CreateOperationDocument(newDraft) as ROperationDocument;
            doc.Parameters.Add("SluiceID", file.SluiceMember.Sluice.ID);
            // The ReceiverID parameter is filled from the entry's Sender.
            doc.Parameters.Add("ReceiverID", file.Sender.ID);
            // The input is the file's full path, and the output value is the member's receive
            // directory resolved with the member path settings.
            doc.Parameters.Add("InputFileName", file.ReceiveFile.FullName);
            doc.Parameters.Add("OutputFileName", file.SluiceMember.GetReceiveFileDirectory(MemberPathSetting));
            doc.Parameters.Add("CorrectDir", file.SluiceMember.InputCorrectFileDirectory);
            doc.Parameters.Add("InCorrectDir", file.SluiceMember.InputInCorrectFileDirectory);
            doc.Parameters.Add("WorkingDir", file.SluiceMember.InputWorkingFileDirectory);

            // Saving through the caller's provider places the document inside the transaction that
            // ProcessFiles opened.
            doc.Save(provider);
        }
        protected override bool ProcessFiles()
        {
            bool result = false;
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    try
                    {
                        // One transaction covers all documents, which are saved in MarkNumber
                        // order; any failure rolls back every document and is rethrown wrapped in
                        // RGeneralException.
                        provider.BeginTransaction(ScriptState);
                        foreach (RReceivingExchangeFile file in MarkedFiles)
                        {
                            SaveFile(provider, file);
                        }

                        provider.Commit();
                        result = true;
                    }
                    catch (RGeneralException gex)
                    {
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }
                        throw new RGeneralException(new RErrorCollection(gex));
                    }
                    catch (Exception ex)
                    {
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }
                        throw new RGeneralException(new RErrorCollection(ex));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Always true, so a hidden run proceeds to OK even when no sluice files were found.
        /// </summary>
        protected override bool ContinueOnNoData { get { return true; } }
    }
}

/*
 * Builds the list of outgoing exchange files and turns the marked ones into send services. For
 * each report row, OnProcessReportRow resolves an exchange file type setting from the EFTP and
 * FLTP columns. ProcessScanFile then loads that setting's sender and receiver pairs into the
 * inherited FileCollection. ProcessFiles creates one send service per marked file, in MarkNumber
 * order, inside a single transaction.
 */
using System;
using System.ComponentModel;
using QUARATOR.Activity.Core;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankOperation;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    public class PrepareToSendFileViewModel : ReceivingFileFileViewModel
    {
        public PrepareToSendFileViewModel(IActivity activity)
            : base(activity)
        {
        }

        protected override string[] GetMandatoryConfigurationParameterName()
        {
            // Unlike the receive scanners, this list carries the outgoing directory parameters
            // DirPAY_OUT and DirMAIL_OUT.
            return new string[] { "DirEXTSYS", "DirMAIL", "DirJPID" ,"DirMAILBANK", "DirPAY_OUT", "DirMAIL_OUT" };
        }

        protected override object OnProcessReportRow(CYDALIXDataRowWrapper row, BackgroundWorker worker, DoWorkEventArgs e)
        {
            decimal? eftp = GetDecimalColumnValue(row, "EFTP");
            string fltp = GetStringColumnValue(row, "FLTP");

            RExchangeFileTypeSetting setting = null;
            // A row lacking either EFTP or FLTP leaves the setting null, and ProcessScanFile then
            // adds nothing.
            if (eftp.HasValue && !string.IsNullOrEmpty(fltp))
            {
                setting = RExchangeFileTypeSettingCollectionPull.GetExchangeFileType(eftp.Value, fltp);
            }
            return ProcessScanFile(setting);
        }

        protected object ProcessScanFile(RExchangeFileTypeSetting fs)
        {
            if (fs != null)
            {
                RSendingFileInfoCollection items = new RSendingFileInfoCollection(fs, null);
                items.Load();
                foreach (RSendingFileInfo item in items)
                {
                    // Several rows can resolve to the same setting, so the Find check keeps one
                    // entry per setting, sender and receiver triple and repeated rows add no
                    // duplicates.
                    if (FileCollection.Find(fs, item.Sender.Value, item.Receiver.Value) == null)
                    {
                        // The MBID report filter is matched against the receiver ID as text; for
                        // example, a filter of 12* admits receiver 125 but not 312.
                        if (MatchFilterParameter("MBID", item.Receiver.Value.ToString()))
                        {
                            RReceivingExchangeFile newItem = new RReceivingExchangeFile(fs, item.Sender.Value,
                                                                                        item.Receiver.Value, item.ReceiverName);
                            FileCollection.Add(newItem);
                        }
                    }
                }
            }
            return null;
        }

        protected override bool ProcessFiles()
        {
            bool result = false;
            // Every marked file shares this one provider and transaction, so a failure on any file
            // also rolls back the services created for earlier files.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    try
                    {
                        provider.BeginTransaction(ScriptState);
                        foreach (RReceivingExchangeFile file in MarkedFiles)
                        {
                            // The working directory is the receiver's Out directory for sending,
                            // resolved with the member path settings.
                            string workingPath = file.FileTypeSetting.GetWorkingDirectory(file.Receiver.ID, RExchangeFileDirectionTypes.Send, RExchangeFileDirectoryTypes.Out , MemberPathSetting);
                            file.FileTypeSetting.CreateSendFileService(provider, ScriptState, file.Sender, file.Receiver, workingPath);
                        }
                        provider.Commit();
                        result = true;
                    }
                    catch (RGeneralException gex)
                    {
                        // Both handlers roll back only while a transaction is still active and
                        // then rethrow wrapped in RGeneralException, so the method either returns
                        // true or throws.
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
    }
}

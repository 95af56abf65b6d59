/*
 * Writes outgoing files to disk on a background worker, one database transaction per file ID. For
 * each ID, the process-next service returns a list of operation elements. Each element's target
 * path is built from its receiver's Out working directory, and the file is written from the
 * element's CLOB or created empty before the element is completed. If a target already exists, all
 * work for that ID is rolled back, the first element is completed with W0113, and files written so
 * far are deleted. Exceptions are collected and logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using QUARATOR.Activity.Core;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Common;
using QUARATOR.Common.Internal.Service;
using QUARATOR.Core;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels.Services;
using QUARATOR.Utils;


namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
	/// <summary>
	/// ViewModel для операциониста. Работа с прочими сервисами. Отображает процесс загрузки
	/// </summary>
	public class ClientSendFilesViewModel : ClientFilesWorkViewModel
	{

		public ClientSendFilesViewModel(IActivity activity)
			: base(activity, ClientFilesWorkModes.SendForward)
		{

		}

		private void FlashFileInfo(string fileName)
		{
			RClientSendFilesFlashFileInfoService service = new RClientSendFilesFlashFileInfoService(fileName);
			service.Execute();
		}

		/// <summary>
		/// Called only when an exception rolled back the transaction, so no file written for this
		/// ID outlives its undone database changes.
		/// </summary>
		private static void DeleteWrittenFiles(List<string> fileNames)
		{
			foreach (var writtenFileName in fileNames)
			{
				if (System.IO.File.Exists(writtenFileName)) System.IO.File.Delete(writtenFileName);
			}
		}

		/// <summary>
		/// Same report as the one-argument overload, plus the error codes and their parameters.
		/// </summary>
		private void FlashFileInfo(string fileName, RErrorCollection errors)
		{
			RClientSendFilesFlashFileInfoService service = new RClientSendFilesFlashFileInfoService(fileName, errors.Errors, errors.ErrorParams);
			service.Execute();
		}

		protected override void SendingProcess(System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs e)
		{
			var filesCount = 0;
			var errors = new RErrorCollection();
			// Unlike the rollback views, the lock is held for the whole run, including the init
			// and end services.
			using (var saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
			lock (saveProvider)
			{
				RClientSendFilesInitService startService = new RClientSendFilesInitService(this.ScriptState);
				startService.Execute(saveProvider);
				TotalFiles = (int)startService.TotalFiles.Value;
				nextFileID = (long)startService.NextFileID.Value;

				while (nextFileID != -1)
				{
					SendingFile = new RPostSendFile((decimal)nextFileID);
					// Paths written for this file ID, kept so they can be deleted if the
					// transaction is undone.
					List<string> fileNames = new List<string>();
					try
					{
						saveProvider.BeginTransaction(ScriptState);

						// Handed to the process-next service as the output directory for this ID.
						string outDirectory = SendingFile.FileType.GetWorkingDirectory(SendingFile.ReceiverID.Value, RExchangeFileDirectionTypes.Send, RExchangeFileDirectoryTypes.Out, this.MemberPathSetting);
						RClientSendFilesProcessNextService processNextService = new RClientSendFilesProcessNextService((decimal)nextFileID, outDirectory);
						processNextService.Execute(saveProvider);

						ProcessedFiles += 1;

						if (String.IsNullOrEmpty(processNextService.Errors))
						{
							ROperationDocument firstElement = null;
							foreach (decimal seid in processNextService.SEIDList)
							{
								ROperationDocument element = new ROperationDocument(seid);
								// The first element of the list is the one that receives W0113 if
								// a later target already exists.
								if (firstElement == null) firstElement = element;
								RPostSendFile sendingfile = new RPostSendFile(element.ID);
								IDataWrapper clob = element["CLOB_ID"];
								decimal? clobId = null;
								// A non-null CLOB_ID is parsed from its string form into a decimal
								// ID.
								if (!clob.IsNull)
								{
									clobId = Decimal.Parse(clob.GetValue().ToString());
								}
								RExchangeFileTypeSetting fileType = sendingfile.FileType;
								string directory = fileType.GetWorkingDirectory(sendingfile.ReceiverID.Value, RExchangeFileDirectionTypes.Send, RExchangeFileDirectoryTypes.Out, this.MemberPathSetting);
								string fileName = string.Empty;
								if (!string.IsNullOrEmpty(sendingfile.Name))
								{
									// A name without a backslash is treated as bare and placed in
									// the Out directory; for example, "a.txt" under "C:\out\"
									// becomes "C:\out\a.txt". A name with a backslash is used as a
									// full path.
									if (sendingfile.Name.IndexOf("\\") == -1)
									{
										fileName = directory + sendingfile.Name;
									}
									else
									{
										fileName = sendingfile.Name;
									}
								}

								if (!String.IsNullOrEmpty(fileName))
								{
									// An existing file is never overwritten.
									if (!System.IO.File.Exists(fileName))
									{
										fileNames.Add(fileName);
										sendingfile.Name = fileName;
										// The full path is saved back as the element's name before
										// any content is written.
										sendingfile.SaveFileName(saveProvider);

										if (clobId.HasValue)
										{
											FileCLOBProcessAsync clobProcess = new FileCLOBProcessAsync();
											// Writes the content, then deletes the CLOB inside the
											// same transaction; worker and e are passed through.
											clobProcess.WriteFileFromClob(saveProvider, fileName, clobId.Value, worker, e);
											RPortionLargeStringWriter.DeleteClob(saveProvider, clobId.Value);
										}
										else
										{
											// With no CLOB, an empty file is created, and its
											// directory is created first if needed.
											FileInfo fi = new FileInfo(fileName);
											if (!System.IO.Directory.Exists(fi.DirectoryName))
											{
												System.IO.Directory.CreateDirectory(fi.DirectoryName);
											}

											using (var file = System.IO.File.Open(fileName, FileMode.OpenOrCreate, FileAccess.Write))
											{

											}
										}
										element.CompleteElement(saveProvider);
										FlashFileInfo(fileName);
										filesCount += 1;
									}
									else
									{
										// Rolls back every save for this ID, including elements
										// already written. It then reopens a transaction only to
										// record W0113 on the first element, deletes the files
										// written earlier for this ID and skips the remaining
										// elements.
										var errs = new RErrorCollection();
										errs.Add(new RError("W0113", fileName));
										RErrorCollection errorCollection = errs;
										saveProvider.Rollback();
										saveProvider.BeginTransaction(this.ScriptState);
										firstElement.CompleteElement(saveProvider, errorCollection);
										FlashFileInfo(fileName, errorCollection);
										ErrorFiles += 1;
										foreach (var tmpFileName in fileNames)
										{
											if (System.IO.File.Exists(tmpFileName))
											{
												System.IO.File.Delete(tmpFileName);
											}
										}
										break;
									}
								}
								else
								{
									PutSendProtocol("Имя формируемого файла не определено - файл не создается");
									element.CompleteElement(saveProvider);
								}
							}
						}
						else
						{
							// A service error is recorded on the element whose ID equals the file
							// ID, and counted as an error file.
							var errorElement = new ROperationDocument((decimal)nextFileID);
							errorElement.CompleteElement(saveProvider, new RErrorCollection(processNextService.Errors, processNextService.ErrorParameters));
							ErrorFiles += 1;
						}

						saveProvider.Commit();
						this.ReadProtocol();

						base.ProgressPercentage = (int)(100.0 * this.ProcessedFiles / base.TotalFiles);
						nextFileID = (long)processNextService.NextFileID.Value;
					}
					catch (RGeneralException ex)
					{
						// Files are deleted only if a transaction was still active. The loop stops
						// and the error is collected instead of thrown, so the worker ends without
						// e.Error.
						if (saveProvider.IsTransactionActive) { saveProvider.Rollback(); DeleteWrittenFiles(fileNames); }
						errors.AddRange(ex.ErrorCollection);
						break;
					}
					catch (Exception ex)
					{
						if (saveProvider.IsTransactionActive) { saveProvider.Rollback(); DeleteWrittenFiles(fileNames); }
						errors.Add(new RError("TEXT", ex.Message));
						break;
					}

					if (worker.CancellationPending)
					{
						e.Cancel = true;
					}
					if (e.Cancel)
					{
						break;
					}
				}
				if (e.Cancel)
				{
					PutSendProtocol("Прервано операционистом");
				}
				// Collected exceptions count as one more error file, which makes HasError true and
				// blocks the automatic continue.
				if (errors.Count > 0)
				{
					PutSendProtocol("ОШИБКА: " + errors.ToString());
					ErrorFiles += 1;
				}
				// filesCount counts elements for which a file was written, not processed IDs.
				RClientSendFilesEndService finishService = new RClientSendFilesEndService((int)filesCount, this.ErrorFiles);
				finishService.Execute(saveProvider);
			}


		}

	}
}

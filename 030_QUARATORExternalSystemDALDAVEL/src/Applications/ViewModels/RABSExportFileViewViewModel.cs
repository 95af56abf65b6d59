/*
 * Lets a user open an export file, lists every line as a record, and offers commands to view a
 * record's fields, reload, search the text and check the trailer totals. ShowFile reads the file,
 * rebuilds Messages and resets the search state. The find methods share prevTextToSearch and
 * prevStartSearchIndex, so find-next carries on after the last hit and wraps round. TestTrailer
 * calls each record's GetAmountAndCount and compares the summed payments with the total record.
 * Viewing a record starts a child activity and keeps IsLongAction set until it ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Common;

using QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;
using QUARATOR.Configuration.Core;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Business.TypeManager.Atm;
using QUARATOR.Business.Transliteration.Core;
using QUARATOR.Collection;
using QUARATOR.BankOperation.Core;
using QUARATOR.ReportGeneration;
using QUARATOR.Business.TypeManager.Report;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    internal class RABSExportFileViewViewModel : RBaseEditablePhaseViewModel
    {
        #region Fields
        private List<RABSExportFileRecord> messages;
        private RABSExportFileRecord selectedMessage;
        private ICommand showMessageCommand;
        private ICommand reloadCommand;
        private ICommand openFileCommand;
        private ICommand findCommand;
        private ICommand closeFindCommand;
        private ICommand doFindCommand;
        private ICommand doNextFindCommand;
        private ICommand testTrailerCommand;

        private string fileName;
        private bool isFindOpen;
        private string textToFind;
        /// <summary>
        /// Text of the last successful search. It is empty when nothing has matched since the text
        /// or the file last changed, and that keeps find-next disabled.
        /// </summary>
        private string prevTextToSearch = string.Empty;
        private RABSExportFileMessageViewInternalActivity messageViewActivity;
        /// <summary>
        /// Index in Messages of the last hit, or of the selection when find-next starts; a
        /// continued search begins one past it.
        /// </summary>
        private int prevStartSearchIndex;
        #endregion
        #region Constructors
        public RABSExportFileViewViewModel(IActivity activity) : base(activity)
        {
            // This constructor needs the file-view activity, because FileName is read straight
            // from the cast result.
            RABSExportFileViewActivity currentActivity = activity as RABSExportFileViewActivity;
            
            FileName = !currentActivity.FileName.IsNull ? currentActivity.FileName.Value : string.Empty;
            // With no file name from the activity, the open-file dialog is shown through the
            // application dispatcher instead.
            if (!string.IsNullOrEmpty(FileName))
            {
                ShowFile(FileName);
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    OpenFile();
                }));
            }           
        }

        /// <summary>
        /// Used when the caller already has a path; an empty path leaves the list empty and shows
        /// no dialog.
        /// </summary>
        public RABSExportFileViewViewModel(IActivity activity, string fileName) : base(activity)
        {
            FileName = fileName;
            if (!string.IsNullOrEmpty(FileName))
            {
                ShowFile(FileName);
            }
           
        }

        #endregion
        #region Properties
        public List<RABSExportFileRecord> Messages
        {
            get
            {
                // Recreated on demand, so ShowFile can clear the list by setting the field to
                // null.
                if (messages == null)
                {
                    messages = new List<RABSExportFileRecord>();
                }
                return messages;
            }
        }
        public RABSExportFileRecord SelectedMessage
        {
            get
            {
                return selectedMessage;
            }
            set
            {
                selectedMessage = value;
                RaisePropertyChanged(() => SelectedMessage);
            }
        }
        public string FileName
        {
            get
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    fileName = string.Empty;
                }
                return fileName;
            }
            set
            {
                fileName = value;
                RaisePropertyChanged(() => FileName);
            }
        }
        public bool IsFindOpen
        {
            get
            {
                return isFindOpen;
            }
            set
            {
                isFindOpen = value;
                RaisePropertyChanged(() => IsFindOpen);
            }
        }
        public string TextToFind
        {
            get
            {
                if (string.IsNullOrEmpty(textToFind))
                {
                    textToFind = string.Empty;
                }
                return textToFind;
            }
            set
            {
                textToFind = value;
                // Changing the search text discards the last match. The next search starts from
                // the top, and find-next stays off until the new text matches.
                prevTextToSearch = string.Empty;
                RaisePropertyChanged(() => TextToFind);
            }
        }
        public RABSExportFileMessageViewInternalActivity MessageViewActivity
        {
            get
            {
                if (messageViewActivity == null)
                {
                    // Created on first use; ShowSelectMessage sets the field to null so each view
                    // gets a new activity.
                    messageViewActivity = new RABSExportFileMessageViewInternalActivity();
                }
                return messageViewActivity;
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Resets the search position. If the file exists, it replaces the list with one record per
        /// line. If the file is missing, it only shows an error box and keeps the old records.
        /// </summary>
        private void ShowFile(string fileName)
        {
            prevTextToSearch = string.Empty;
            prevStartSearchIndex = 0;
            Title = "Просмотр экспортного файла: " + fileName;
            FileInfo fileInfo = new FileInfo(fileName);
            if (fileInfo.Exists)
            {
                string[] result = File.ReadAllLines(fileName, Encoding.Default);
                SelectedMessage = null;
                // Setting the field to null makes the Messages getter return a new empty list; the
                // notification for it is raised before the list is filled.
                messages = null;
                RaisePropertyChanged(() => Messages);
                foreach (string str in result)
                {
                    // Line numbers start at 1: the count is still 0 when the first line is added,
                    // so that line becomes record 1.
                    Messages.Add(new RABSExportFileRecord(str, Messages.Count + 1));
                }
            }
            else
            {
                MessageBox.Show("Файл " + fileName + " не найден", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Each view gets a new activity carrying the selected record and the file name. The
        /// Terminated handler has to be attached before Start, and IsLongAction stays true until
        /// that handler runs.
        /// </summary>
        private void ShowSelectMessage()
        {
            if (CanShowSelectMessage())
            {
                messageViewActivity = null;
                MessageViewActivity.Message = SelectedMessage;
                MessageViewActivity.FileName = FileName;
                MessageViewActivity.Terminated += MessageViewActivity_Terminated;
                IsLongAction = true;
                MessageViewActivity.Start();
            }
        }
        void MessageViewActivity_Terminated(IActivity sender)
        {
            // Detaches the handler and clears the busy flag set in ShowSelectMessage.
            MessageViewActivity.Terminated -= MessageViewActivity_Terminated;
            IsLongAction = false;
        }

        private bool CanShowSelectMessage()
        {
            return SelectedMessage != null;
        }
        private void Reload()
        {
            if (CanReload())
            {
                ShowFile(FileName);
            }
        }
        private bool CanReload()
        {
            return !string.IsNullOrEmpty(FileName);
        }

        /// <summary>
        /// Shows a single-file dialog filtered to .e01 files, starting in the DirPAY_OUT directory
        /// from configuration when that entry exists. On confirmation it loads the chosen file.
        /// Load errors are shown, not thrown, and the working directory saved beforehand is set
        /// back afterwards.
        /// </summary>
        private void OpenFile()
        {
            string currentDir = System.IO.Directory.GetCurrentDirectory();
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Файл экспорта (*.e01)|*.e01|Все файлы(*.*)|*.*";
            openFileDialog.Multiselect = false;
            openFileDialog.CheckFileExists = false;
            RDirectoryConfigurationElement importDirectory = RConfigurationManager.Instance.GetApplicationDirectoriesSection().Directories["DirPAY_OUT"];
            if (importDirectory != null)
            {
                openFileDialog.InitialDirectory = importDirectory.Path;
            }
            bool? result = openFileDialog.ShowDialog();
            // True only when the user confirmed the dialog; cancelling or closing it gives false.
            if (result.GetValueOrDefault() && result.HasValue)
            {
                try
                {
                    FileName = openFileDialog.FileName;
                    ShowFile(FileName);
                }
                catch (RGeneralException ex)
                {
                    ShowErrors(ex.ErrorCollection);
                }
                catch (Exception ex)
                {
                    ShowErrors(ex);
                }
                finally
                {
                    System.IO.Directory.SetCurrentDirectory(currentDir);
                }
            }
        }
        /// <summary>
        /// Only opens the search panel; the search itself is done by DoFind.
        /// </summary>
        private void Find()
        {
            if (CanFind())
            {
                IsFindOpen = true;
            }
        }
        private bool CanFind()
        {
            return Messages.Count > 0;
        }

        private void CloseFind()
        {
            IsFindOpen = false;
        }
        /// <summary>
        /// Looks for TextToFind in each record's text as a case-insensitive substring and selects
        /// the first hit. A search from the start, or with new text, scans from 0. Find-next with
        /// the same text starts one past the selected record, or past the last hit if nothing is
        /// selected, and goes back to 0 at the end. If that scan finds nothing, one full search
        /// from the top follows.
        /// </summary>
        private void DoFind(bool searchFromStart)
        {

            if (CanDoFind())
            {
                if (!searchFromStart && SelectedMessage != null)
                {
                    prevStartSearchIndex = Messages.IndexOf(SelectedMessage);
                }
                // Cleared first, so a search with no hit leaves nothing selected; the wrap-round
                // check below relies on this to detect a miss.
                SelectedMessage = null;

                bool noResult = false;

                int i = 0;
                if (prevTextToSearch == TextToFind && !searchFromStart)
                {
                    if (prevStartSearchIndex + 1 >= Messages.Count)
                    {
                        i = 0;
                    }
                    else
                    {
                        i = prevStartSearchIndex + 1;
                    }
                    noResult = true;
                }
                else
                {
                    // New text, or a search from the start, scans from index 0.
                    prevStartSearchIndex = 0;
                }
                for (; i < Messages.Count; i++)
                {
                    RABSExportFileRecord message = Messages[i];
                    if (message.Message.IndexOf(TextToFind, StringComparison.InvariantCultureIgnoreCase) != -1)
                    {
                        SelectedMessage = message;
                        prevTextToSearch = TextToFind;
                        prevStartSearchIndex = i;
                        break;
                    }
                }

                // Example: 10 records with hits at 3 and 7. Find-next from 7 scans 8 and 9, finds
                // nothing, and restarts from the top, selecting 3. The restart passes true, so it
                // cannot recurse a second time.
                if (noResult && SelectedMessage == null)
                {
                    prevStartSearchIndex = 0;
                    DoFind();
                }
            }
        }
        private void DoFind()
        {
            DoFind(true);
        }
        private bool CanDoFind()
        {
            return !string.IsNullOrEmpty(TextToFind);
        }
        private void DoNextFind()
        {
            DoFind(false);
        }
        private bool CanDoNextFind()
        {
            // Find-next is enabled only once the current text has matched at least once.
            return CanDoFind() && prevTextToSearch == TextToFind;
        }
        /// <summary>
        /// Adds up amount and count over every record whose GetAmountAndCount returns false, and
        /// compares them with the total record; the totals stay 0 if there is none. Example: a
        /// total "2^3^300" against records giving 100, 150 and 50 with count 1 each shows zero
        /// differences and an information icon. Any nonzero difference in amount or count shows a
        /// warning icon.
        /// </summary>
        private void TestTrailer()
        {
            if(CanTestTrailer())
            {
                decimal amount;
                int count;
                decimal paymentAmount = 0;
                int paymentCount = 0;
                decimal totalAmount = 0;
                int totalCount = 0;

                foreach (RABSExportFileRecord recordMessage in Messages)
                {
                    bool isTotal = recordMessage.GetAmountAndCount(out amount, out count);
                    if (isTotal)
                    {
                        // Assigned, not added, so a later total record replaces an earlier one.
                        totalAmount = amount;
                        totalCount = count;
                    }
                    else
                    {
                        paymentAmount += amount;
                        paymentCount += count;
                    }
                }

                bool isError = totalAmount - paymentAmount != 0 || totalCount - paymentCount != 0;

                StringBuilder sb = new StringBuilder();
                // Three tab-aligned lines follow: the total record's values, the computed values
                // and their difference, with amounts formatted to two decimals.
                sb.Append("В итоговом сообщении: " + '\t' + "сообщений: " + totalCount + '\t' + ", сумма: " + string.Format("{0:0.00}", totalAmount));
                sb.AppendLine();
                sb.Append("      рассчитано: " + '\t' + "сообщений: " + paymentCount + '\t' + ", сумма: " + string.Format("{0:0.00}", paymentAmount));
                sb.AppendLine();
                sb.Append("          разница: " + '\t' + "сообщений: " + (totalCount - paymentCount) + '\t' + ", сумма: " + string.Format("{0:0.00}", (totalAmount - paymentAmount)));
                string message = sb.ToString();

                MessageBox.Show(message, "Тест итоговой записи", MessageBoxButton.OK, (isError ? MessageBoxImage.Warning : MessageBoxImage.Information), MessageBoxResult.OK, MessageBoxOptions.RightAlign);
            }
        }

        private bool CanTestTrailer()
        {
            return Messages.Count > 0;
        }
        #endregion
        #region ICommand Members
        /// <summary>
        /// Each command is created once, on first read, and wraps a private method. All except
        /// open-file and close-find also have a Can method that decides when the command is
        /// enabled.
        /// </summary>
        public ICommand OpenFileCommand
        {
            get
            {
                if (openFileCommand == null)
                {
                    openFileCommand = new RDelegateCommand(() =>
                    {
                        OpenFile();
                    });
                }
                return openFileCommand;
            }
        }

        public ICommand ReloadCommand
        {
            get
            {
                if (reloadCommand == null)
                {
                    reloadCommand = new RDelegateCommand(() =>
                    {
                        Reload();
                    }, () =>
                    {
                        return CanReload();
                    });
                }
                return reloadCommand;
            }
        }

        public ICommand FindCommand
        {
            get
            {
                if (findCommand == null)
                {
                    findCommand = new RDelegateCommand(() =>
                    {
                        Find();
                    }, () =>
                    {
                        return CanFind();
                    });
                }
                return findCommand;
            }
        }
        public ICommand ShowMessageCommand
        {
            get
            {
                if (showMessageCommand == null)
                {
                    showMessageCommand = new RDelegateCommand(() =>
                    {
                        ShowSelectMessage();
                    }, () =>
                    {
                        return CanShowSelectMessage();
                    });
                }
                return showMessageCommand;
            }
        }
        public ICommand CloseFindCommand
        {
            get
            {
                if (closeFindCommand == null)
                {
                    closeFindCommand = new RDelegateCommand(() =>
                    {
                        CloseFind();
                    });
                }
                return closeFindCommand;
            }
        }
        public ICommand DoFindCommand
        {
            get
            {
                if (doFindCommand == null)
                {
                    doFindCommand = new RDelegateCommand(() =>
                    {
                        DoFind();
                    }, () =>
                    {
                        return CanDoFind();
                    });
                }
                return doFindCommand;
            }
        }

        /// <summary>
        /// Enabled through CanDoNextFind, so it turns off whenever TextToFind changes and stays off
        /// until a new search matches.
        /// </summary>
        public ICommand DoNextFindCommand
        {
            get
            {
                if (doNextFindCommand == null)
                {
                    doNextFindCommand = new RDelegateCommand(() =>
                    {
                        DoNextFind();
                    }, () =>
                    {
                        return CanDoNextFind();
                    });
                }
                return doNextFindCommand;
            }
        }
        public ICommand TestTrailerCommand
        {
            get
            {
                if (testTrailerCommand == null)
                {
                    testTrailerCommand = new RDelegateCommand(() =>
                    {
                        TestTrailer();
                    }, () =>
                    {
                        return CanTestTrailer();
                    });
                }
                return testTrailerCommand;
            }
        }
        #endregion
    }
}

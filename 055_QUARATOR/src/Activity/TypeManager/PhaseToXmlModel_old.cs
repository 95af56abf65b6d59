/*
 * Exports typical stages either into one file or into one file per stage. The constructor reloads
 * the stage list, sets the extension and initial folder, and for several items asks which mode to
 * use. Per-stage mode stores a target folder in _directory and sets each_phase_in_a_separate_file;
 * single-file mode stores FileName. onStarting converts the stages one by one through
 * TypicalPhaseXml.PhaseToXmlOb, collecting their XML in a shared StringBuilder that is flushed
 * after each stage or once at the end. Per-stage errors are gathered into one warning, and the
 * FileWrite override wraps whatever content it gets in a TypicalPhases root element.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Service;
using QUARATOR.Common;
using QUARATOR.TypeManager;
using QUARATOR.View.Core;

namespace QUARATOR.Activity.TypeManager
{
    class PhaseToXmlModel_old: ObjectToFile
    {
        /// <summary>
        /// Set only when the user picks per-stage files in the constructor; it switches onStarting
        /// between writing after every stage and writing once at the end.
        /// </summary>
        private bool each_phase_in_a_separate_file;

        public PhaseToXmlModel_old(IActivity Activity, List<decimal> selectedItems)
            : base(Activity, selectedItems)
        {
            // Reloaded first so the name lookup below sees the current stages.
            RPhaseList.Reload();


            defaultExt = "TypicalPhaseXML";
            saveFileDialog.Filter = defaultExt + " |*." + defaultExt;
            saveFileDialog.DefaultExt = defaultExt;

            Title = "Процесс выгрузки этапов в Файл";

            // The save dialog starts in the folder configured under the DirOPERATIONS key.
            saveFileDialog.InitialDirectory = Helper.GetСonfigFileDirectorySafety("DirOPERATIONS");
            
            // A single stage always goes to one file named after the stage; if its name cannot be
            // found, an error is shown and no FileName is set.
            if (selectedItems.Count == 1)
            {
                string sName = RPhaseList.GetName(selectedItems[0]);
                if (String.IsNullOrEmpty(sName))
                {
                    REnvironment.Current.ShowExceptionMessage(new Exception("Не найден этап с ID=" + selectedItems[0]));
                    return;
                }
                saveFileDialog.FileName = Helper.GetCorrectFileName(sName) + "." + defaultExt;

                bool? dialogResult = saveFileDialog.ShowDialog();
                if (dialogResult == true)
                    FileName = saveFileDialog.FileName;
            }
            else
            {
                // Определяюсь с именем файла или каталога


                if (MessageBox.Show("Записывать каждый типовой этап в отдельный файл?", "Выбор способа сохранения", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    folderDialog.Description = "Выберите директорию сохранения файлов";
                    each_phase_in_a_separate_file = true;
                    folderDialog.SelectedPath = _directory;

                    // On cancel _directory is cleared; with no file name either, the base's
                    // onStarting then ends the activity and no stage file is written.
                    if (folderDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    {
                        _directory = null;
                        return;
                    }

                    _directory = folderDialog.SelectedPath;
                    folderDialog.Dispose();
                }
                else
                {
                    // Single-file mode for several stages: the suggested name comes from the base
                    // FormFileName.
                    saveFileDialog.FileName = FormFileName();

                    saveFileDialog.InitialDirectory = _directory;

                    bool? dialogResult = saveFileDialog.ShowDialog();
                    if (dialogResult == true)
                    {
                        FileName = saveFileDialog.FileName;
                    }

                }
            }


        }

        public override void onStarting()
        {
            base.onStarting();

            var content = new StringBuilder(500);
            string strErrorMessages = String.Empty;

            string currentOperationName = String.Empty;

            string strItemID= String.Empty;

            MaxValue = items.Count;
            int i = 0;

            try
            {
                foreach (var itemID in items)
                {
                    // On interruption the method returns at once, so nothing more is written, no
                    // error box is shown and Activity.Terminate is not called.
                    if (interputed)
                    {
                        return;
                    }
                    // Progress counts the stage now being processed, while Text1 shows how many
                    // were finished before it.
                    Progress = i + 1;
                    try
                    {
                        strItemID=itemID.ToString();
                        Text1 = @"Выгружено " + i + @" из " + MaxValue;
                        var retVal = TypicalPhaseXml.PhaseToXmlOb(itemID, false);
                        content.Append(retVal.Content);
                        currentOperationName = retVal.Name;
                        Text2 = @"Выгружен этап """ + currentOperationName + @"""";
                    }
                    catch (Exception exception)
                    {
                        // A failed stage is recorded and the loop goes on to the next one; its
                        // content is not appended.
                        strErrorMessages += @"Этап """ + currentOperationName + "\" \"\n Ошибка выгрузки " + exception.Message + @"
" + exception.ToString();
                    }


                    i++;

                    if (each_phase_in_a_separate_file)
                    {
                        ThreadStart dispatcher = null;
                        currentOperationName = Helper.GetCorrectFileName(currentOperationName);
                        string separator = string.Empty;

                        // A separator is added only when _directory has a parent. For C:\Exports
                        // this gives C:\Exports\Name.TypicalPhaseXML. For a root such as C:\,
                        // GetDirectoryName returns null, and the name is appended after the
                        // existing trailing backslash.
                        string directoryName = Path.GetDirectoryName(_directory);
                        if (directoryName != null) separator = "\\";
                        string operFileName = _directory + separator + currentOperationName + "." + defaultExt;

                        // Dispatcher.Invoke runs the save dialog on the application's dispatcher
                        // thread and waits for it to finish. Choosing a new name redirects the
                        // write; cancelling empties content, so the length check below skips this
                        // stage.
                        if (File.Exists(operFileName))
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(
                                DispatcherPriority.Background,
                                dispatcher = new System.Threading.ThreadStart(
                                    () =>
                                    {
                                        try
                                        {
                                            saveFileDialog.FileName = operFileName;
                                            bool? saveFileDialogResult =
                                                saveFileDialog.ShowDialog(System.Windows.Application.Current.MainWindow);

                                            if (saveFileDialogResult == true)
                                            {
                                                operFileName = saveFileDialog.FileName;
                                            }
                                            else
                                            {
                                                content.Remove(0, content.Length);
                                            }
                                        }
                                        catch (Exception ex)
                                        {

                                            MessageBox.Show(ex.ToString());
                                        }
                                    }));
                        }

                        // Content is cleared after each write so the next stage starts with an
                        // empty buffer.
                        if (content.Length > 0)
                        {
                            FileWrite(operFileName, content);
                            content.Remove(0, content.Length);
                        }
                    }
                }
                // In single-file mode, all stages accumulated in content are written together, and
                // only if the constructor got a file name from the dialog.
                if (!each_phase_in_a_separate_file && !String.IsNullOrEmpty(FileName))
                {
                    FileWrite(FileName, content);
                }
            }
            catch (Exception ex)
            {
                strErrorMessages += "Общая ошибка " + ex.Message;
            }

            // All collected errors, including the general one, are shown in a single warning after
            // the loop.
            if (!String.IsNullOrEmpty(strErrorMessages))
            {
                MessageBox.Show(strErrorMessages, "Не удалось выгрузить этапы", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            if (Activity != null)
            {
                Activity.Terminate();
            }
        }

        /// <summary>
        /// Wraps the content in a TypicalPhases element and overwrites any existing file as UTF-8;
        /// a write failure is shown in a message box rather than thrown.
        /// </summary>
        protected override void FileWrite(string fileName, StringBuilder content)
        {
            try
            {
                File.WriteAllText(fileName, "<TypicalPhases>" + content + "</TypicalPhases>", Encoding.UTF8);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Не удалось записать файл " + fileName);
            }
        }
    }
}

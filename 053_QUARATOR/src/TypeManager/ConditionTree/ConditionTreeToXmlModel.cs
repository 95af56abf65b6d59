/*
 * Exports the selected condition trees to .ConditionTreeXML files, either into one file or into
 * one file per tree in a chosen folder. The constructor asks for the target. A single tree gets a
 * save dialog named after it, and several trees first bring a yes/no choice between a folder and
 * one file. onStarting gathers each tree's XML from ConditiionTreeXml.GetXML and writes per tree
 * or once at the end. FileWrite wraps the content in the declaration and ConditionTreeList root
 * that the import reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUARATOR.Activity.Core;
using System.Windows;
using QUARATOR.Common;
using System.IO;
using System.Windows.Threading;
using System.Threading;
using QUARATOR.View.Core;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.ConditionTree.Service;
using QUARATOR.Activity.TypeManager;

namespace QUARATOR.TypeManager.ConditionTree
{
    public class ConditionTreeToXmlModel : QUARATOR.Activity.TypeManager.ObjectToFile
    {
        /// <summary>
        /// True only after the user chooses separate files and confirms a folder.
        /// </summary>
        bool each_tree_in_a_separate_file = false;
        public ConditionTreeToXmlModel(IActivity Activity, List<decimal> selectedItems)
            : base(Activity, selectedItems)
        {
            // Reload so GetName finds trees by the selected IDs.
            QUARATOR.TypeManager.RConditionTreeList.Reload();
            defaultExt = "ConditionTreeXML";
            saveFileDialog.Filter = defaultExt + " |*." + defaultExt;
            saveFileDialog.DefaultExt = defaultExt;
            this.Title = "Процесс выгрузки дерева условий в Файл";
            if (selectedItems.Count == 1)
            {
                // If no name is found, the error is shown but the save dialog still opens.
                string name = RConditionTreeList.GetName(items[0]);

                if (name == null)
                {
                    REnvironment.Current.ShowExceptionMessage(new Exception("Не найдена операция с ID="+items[0]));
                }

                saveFileDialog.FileName = Helper.GetCorrectFileName(name) + "." + defaultExt;

                // On cancel FileName stays unset, and the write at the end is skipped while it is
                // empty.
                if (saveFileDialog.ShowDialog() == true)
                {
                    this.FileName = saveFileDialog.FileName;
                }

            }
            else
            {
                if (MessageBox.Show("Записывать каждое дерево в отдельный файл?", "Выбор способа сохранения", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {

                    folderDialog.Description = "Выберите директорию сохранения файлов";
                    each_tree_in_a_separate_file = true;
                    folderDialog.SelectedPath = _directory;
                    // Cancel clears the shared directory and returns, leaving the per-tree flag
                    // set.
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
                    saveFileDialog.FileName = this.FormFileName();
                    if (saveFileDialog.ShowDialog() == true)
                    {
                        this.FileName = saveFileDialog.FileName;
                    }
                }
            }
        }

        public override void onStarting()
        {
            base.onStarting();
            StringBuilder content = new StringBuilder(500);
            string Fault = string.Empty;
            string objName = string.Empty;

            // Progress is set to i + 1 before a tree is read, while Text1 shows the count already
            // done.
            this.MaxValue = items.Count;
            int i = 0;
            try
            {

                foreach (decimal id in items)
                {
                    // An interrupt returns at once, with no final write, no fault message and no
                    // Terminate.
                    if (this.interputed)
                        return;
                    this.Progress = i + 1;
                    try
                    {
                        // Starts as the ID, so the fault message names at least the ID if GetXML
                        // fails before setting the name.
                        objName = id.ToString();
                        this.Text1 = string.Concat("Выгружено ", i.ToString(), " из ", this.MaxValue.ToString());
                        // In single-file mode the trees pile up here; in per-tree mode the buffer
                        // is cleared after each write.
                        content.Append(ConditiionTreeXml.GetXML(id, out objName));
                        this.Text2 = string.Concat("Выгружено дерево=\"", objName, "\"");
                    }
                    catch (Exception ex)
                    {
                        Fault = Fault + "Операция \"" + objName + "\" \"\n Ошибка выгрузки " + ex.Message + "\n" + ex.ToString();
                    }
                    i++;
                    if (each_tree_in_a_separate_file)
                    {
                        objName = Helper.GetCorrectFileName(objName);
                        string operationFolder = string.Empty;
                        // A separator is added only when GetDirectoryName is non-null. "C:\Export"
                        // gives "C:\Export\A.ConditionTreeXML", while for the root "C:\" it is
                        // null and gives "C:\A.ConditionTreeXML".
                        string path = Path.GetDirectoryName(ObjectToFile._directory);
                        if (path != null)
                            operationFolder = @"\";

                        string operFileName = ObjectToFile._directory + operationFolder + objName + @"." + this.defaultExt;
                        // An existing file brings a save dialog on the UI thread. A null result
                        // counts as confirm, and cancel empties the buffer so this tree is not
                        // written.
                        if (File.Exists(operFileName))
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate()
                            {
                                try
                                {
                                    this.saveFileDialog.FileName = operFileName;
                                    if (this.saveFileDialog.ShowDialog(System.Windows.Application.Current.MainWindow) != false)
                                    {
                                        operFileName = this.saveFileDialog.FileName;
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
                        // Nothing is written for a tree whose GetXML failed, because the buffer is
                        // still empty.
                        if (content.Length > 0)
                        {
                            this.FileWrite(operFileName, content);
                            content.Remove(0, content.Length);
                        }
                    }
                }
                
                // The single-file write happens once, after all trees.
                if (!each_tree_in_a_separate_file && !string.IsNullOrEmpty(this.FileName))
                {
                    this.FileWrite(this.FileName, content);
                }
            }

            catch (Exception ex)
            {

                Fault = Fault + "Общая ошибка " + ex.Message;
            }

            if (!string.IsNullOrEmpty(Fault))
            {
                MessageBox.Show(Fault, "Не удалось выгрузить ", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            this.Activity.Terminate();

        }

        protected override void FileWrite(string fileName, StringBuilder Content)
        {


            try
            {
                // An existing file is deleted first; if that fails, the error is shown and the
                // write is still tried.
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Не удалось удалить файл " + fileName);
            }

            try
            {
                // Code page 1251 matches the encoding named in the declaration; the same wrapper
                // is used for the backup made before a delete during import.
                File.WriteAllText(fileName, "<?xml version=\"1.0\" encoding=\"Windows-1251\"?><ConditionTreeList>" + Content + "</ConditionTreeList>", Encoding.GetEncoding(1251));
            }


            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Не удалось записать файл " + fileName);
            }
        }
    }
}

/*
 * Exports typical operations picked by ID to XML files, either as one combined file or as one file
 * per operation. The constructor decides where output goes. A single selection names the file
 * after the operation. Several selections ask whether to split, then show either a folder dialog
 * (setting _directory and each_operation_in_a_separate_file) or a save dialog (setting FileName).
 * A declined save dialog clears _ok. onStarting fetches each operation's XML through
 * TypicalOperationXml.OperationToXmlOb, collects it in one StringBuilder and passes it to
 * FileWrite, which wraps it in a TypicalOperations root before the base class writes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager.Service;
using QUARATOR.Core;
using ROPLIST = QUARATOR.TypeManager.ROperationList;
using System.Windows;
using Microsoft.Win32;
using QUARATOR.View.Core;
using System.Windows.Forms;
using QUARATOR.Common;
using System.Windows.Threading;
using System.Threading;
using QUARATOR.Collection;

namespace QUARATOR.Activity.TypeManager
{
    /// <summary>
    /// Экспорт объекта из базы данных в файл
    /// </summary>
    public class OperationToXmlModel : ObjectToFile
	{
		/// <summary>
		/// признак записывания каждой операции в отдельный файл
		/// </summary>
		bool each_operation_in_a_separate_file = false;
		/// <summary>
		/// признак инициализации объекта
		/// </summary>
		bool _ok = true;
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="activity">активность</param>
        /// <param name="selectedItems">список id отчетов/операций</param>
        public OperationToXmlModel(IActivity activity, List<decimal> selectedItems): base(activity, selectedItems)
		{
			// ROPLIST is reloaded before the constructor looks up operation names from it.
			ROPLIST.Reload();
            defaultExt = "TypicalOperationXML";
            saveFileDialog.Filter = defaultExt + " |*." + defaultExt;
            saveFileDialog.DefaultExt = defaultExt;
            Title = "Процесс выгрузки операций в Файл";
            saveFileDialog.InitialDirectory = Helper.GetСonfigFileDirectorySafety("DirOPERATIONS");
			// With one item the user is never asked about separate files: the file is named after
			// the operation, and the return below skips the multi-item branch.
			if (selectedItems.Count == 1 )
			{
				string operName = ROPLIST.GetName(items[0]);
				if (operName == null)
				{
					REnvironment.Current.ShowExceptionMessage(new Exception("Не найдена операция с ID=" + items[0]));
					_ok = false;
				}
                saveFileDialog.FileName = Helper.GetCorrectFileName(operName) + "." + defaultExt;

                // A declined dialog clears _ok, so onStarting exports nothing.
                if (saveFileDialog.ShowDialog() == true)
				{
					FileName = saveFileDialog.FileName;
				}
				else  _ok = false;
				return;
			}
			
			// With several items, Yes leads to one file per operation inside a chosen folder and
			// No to a single combined file named by FormFileName.
			if (System.Windows.MessageBox.Show("Записывать каждую типовую оперaцию в отдельный файл?", 
					"Выбор способа сохранения", MessageBoxButton.YesNo, MessageBoxImage.Question)
					== MessageBoxResult.Yes)
			{
				folderDialog.Description = "Выберите директорию сохранения файлов";
				each_operation_in_a_separate_file = true;
                folderDialog.SelectedPath = _directory;
                // Cancelling the folder choice clears _directory; with no file name either, the
                // base's onStarting then ends the activity and nothing is exported.
                if (folderDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    _directory = null;
                else
                {
                    _directory = folderDialog.SelectedPath;
                    folderDialog.Dispose();
                }
			}
			else
			{
                saveFileDialog.FileName = this.FormFileName();
                if (saveFileDialog.ShowDialog() == true)
				{
					FileName = saveFileDialog.FileName;
				}
				else _ok = false;
			}
		}
		/// <summary>
		/// Метод вызывающий активность
		/// </summary>
		public override void onStarting()
		{
			base.onStarting();

			if (_ok)
			{
				// Holds the XML gathered so far. In per-file mode it is emptied after each write;
				// in combined mode it grows until the single write after the loop.
				StringBuilder content = new StringBuilder(500);
                string errorString = string.Empty;
				string selecteditemname = string.Empty;
				MaxValue = items.Count;
				int i = 0;
				try
				{
					foreach (decimal item in items)
					{
						// An interruption returns at once, so nothing collected in this run is
						// written and the Terminate call at the end is not reached.
						if (interputed)
							return;

						// Progress counts the item now in work, starting at 1, while Text1 shows
						// how many were finished before it.
						Progress = i + 1;
						try
						{
							// The ID serves as the name until the XML is fetched, so an error
							// message can still identify the item.
							selecteditemname = item.ToString();
							Text1 = "Выгружено " + i.ToString() + 
										" из " + MaxValue.ToString();

							var doc = TypicalOperationXml.OperationToXmlOb(item, false);
							content.Append(doc.Content);
							selecteditemname = doc.Name;
								
							Text2 = "Выгружена операция=\"" + selecteditemname +
										"\"";
						}
						catch(Exception ex)
						{
							// A failure for one operation is appended to errorString and the loop
							// goes on with the next item; all errors are shown together at the
							// end.
							errorString = errorString + "Операция \"" + selecteditemname + "\" \"\n" +
												" Ошибка выгрузки " + ex.Message + "\n" + ex.ToString();
						}
						i++;
						if (each_operation_in_a_separate_file)
						{
                            selecteditemname = Helper.GetCorrectFileName(selecteditemname);
                            string reportFileNameAdd = string.Empty;
                            // GetDirectoryName returns null for a drive root, so no separator is
                            // added there. For example, _directory C:\Exports and name Op1 give
                            // C:\Exports\Op1.TypicalOperationXML, while C:\ gives
                            // C:\Op1.TypicalOperationXML.
                            string path = System.IO.Path.GetDirectoryName(_directory);
                            if (path != null)
                                reportFileNameAdd = "\\";
                            string operFileName = _directory + reportFileNameAdd + selecteditemname + "." + defaultExt;
                            //операция с таким именем существует. необходимо указать другое имя
                            if (System.IO.File.Exists(operFileName))
                            {

                                // The save dialog runs on the UI thread through the dispatcher.
                                // Declining it empties content, and the return only leaves the
                                // lambda, so the length check below is what skips the write.
                                System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new ThreadStart(() =>
                                {
                                    try
                                    {
                                        saveFileDialog.FileName = operFileName;
                                        bool? res = saveFileDialog.ShowDialog(System.Windows.Application.Current.MainWindow);
                                        if (res == true || res == null)
                                            operFileName = saveFileDialog.FileName;
                                        else
                                        {
                                            // Не запишем контент в файл. 
                                            content.Remove(0, content.Length);
                                            // Далее код не выполняем.
                                            return;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        System.Windows.MessageBox.Show(ex.ToString());
                                    }
                                }));
                            }
                            // Writes only when there is content: an item whose fetch failed or
                            // whose overwrite was declined leaves the builder empty.
                            if (content.Length > 0)
                            {
                                FileWrite(operFileName, content);
                                // FileWrite has wrapped content in the root element in place, so
                                // it must be cleared before the next operation is appended.
                                content.Remove(0, content.Length);
                            }
                        }
					}

					// In combined mode all operations go into one file under a single root
					// element.
					if (!each_operation_in_a_separate_file && !String.IsNullOrEmpty(FileName))
						FileWrite(FileName, content);
				}
				catch(Exception ex)
				{
					errorString = errorString + "Общая ошибка " + ex.Message;
				}

				if (!String.IsNullOrEmpty(errorString))
					System.Windows.MessageBox.Show(errorString, "Не удалось выгрузить операции", 
						MessageBoxButton.OK, MessageBoxImage.Warning);
			}
			// The activity is ended after the export attempt, whether or not the constructor set
			// _ok.
			if (Activity != null)
				Activity.Terminate();
		}
        /// <summary>
		/// Метод записи документов в файл.
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="content"></param>
		protected override void FileWrite (string fileName, StringBuilder content)
		{
			// The root element is inserted into the caller's builder itself, so content is changed
			// after this call.
			content.Insert (0, "<TypicalOperations>");
			content.Append ("</TypicalOperations>");
			base.FileWrite (fileName, content);
		}
	}
}

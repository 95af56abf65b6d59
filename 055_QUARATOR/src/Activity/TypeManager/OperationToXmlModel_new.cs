/*
 * Exports the selected operations as one XML file produced by a single database call rather than
 * one fetch per item. The constructor picks the target through a static SaveFileDialog that all
 * instances share and create on first use, so its file name and filter carry over between exports;
 * a declined dialog clears _ok. onStarting joins the item IDs with commas, passes them with the
 * sql query to GetObjectAsString and writes its Content unchanged through FileWrite. With forTest
 * the dialogs are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager.Service;
using QUARATOR.Data.RDBMS;
using QUARATOR.TypeManager;
using QUARATOR.Common;
using QUARATOR.View.Core;
using QUARATOR.Business.OperationTopology;
using QUARATOR.Business.TableStructure;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Windows.Controls;
using ROPLIST = QUARATOR.TypeManager.ROperationList;

namespace QUARATOR.Activity.TypeManager
{
    /// <summary>
    /// Экспорт объекта из базы данных в файл
    /// </summary>
    public class OperationToXmlModel_new : ObjectToFile
	{
        /// <summary>
        /// Set from forTest in the constructor. Only the multi-item branch reads it, and there it
        /// writes to tst.tmp without a dialog.
        /// </summary>
        bool _test;

        static string _defaultExt = "QUARATOR.XML";
        /// <summary>
        /// These static fields are shared by every instance and created lazily by the properties
        /// below.
        /// </summary>
        private static FolderBrowserDialog _folderDialog;
        private static Microsoft.Win32.SaveFileDialog _saveFileDialog;
        /// <summary>
        /// Диалоговое окно  в виде формы
        /// </summary>
        public static FolderBrowserDialog FolderDialog
        {
            get
            {
                if (_folderDialog == null)
                {
                    _folderDialog = new FolderBrowserDialog();
                    _folderDialog.Description = "Выберите директорию сохранения файлов";
                    // The folder is read from DirOPERATIONS once, when the dialog is first
                    // created.
                    _folderDialog.SelectedPath = Helper.GetСonfigFileDirectorySafety("DirOPERATIONS");
                }
                return _folderDialog;
            }
        }
        /// <summary>
        /// SQL запрос выгрузки списка операций
        /// </summary>
        static string sql = "select TYPICAL_OPERATION.Get_TypicalOperationList_XML(:ID).GetClobVal() from dual";
        /// <summary>
        /// Диалоговое окно  в виде файла
        /// </summary>
        public static Microsoft.Win32.SaveFileDialog SaveFileDialog
        {
            get
            {
                if (_saveFileDialog == null)
                {
                    _saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                    // With the extension QUARATOR.XML, the filter reads "QUARATOR.XML
                    // |*.QUARATOR.XML".
                    _saveFileDialog.Filter = _defaultExt + " |*." + _defaultExt;
                    _saveFileDialog.DefaultExt = _defaultExt;
                }
                return _saveFileDialog;
            }
        }
        /// <summary>
		/// признак инициализации объекта
		/// </summary>
		bool _ok = true;
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="activity">активность</param>
        /// <param name="selectedItems">список id отчетов/операций</param>
        public OperationToXmlModel_new(IActivity activity, List<decimal> selectedItems,bool forTest = false): base(activity, selectedItems)
        {
            ROPLIST.Reload();
            Title = "Процесс выгрузки операций в Файл";
            _test = forTest;
            // For one item the file is named after the operation. With forTest the dialog is
            // skipped and FileName is not set here.
            if (selectedItems.Count == 1)
            {
                string operName = ROPLIST.GetName(items[0]);
                if (operName == null)
                {
                    REnvironment.Current.ShowExceptionMessage(new Exception("Не найдена операция с ID=" + items[0]));
                }
                SaveFileDialog.FileName = Helper.GetCorrectFileName(operName) + "." + _defaultExt;
                if (!forTest)
                {
                    if (SaveFileDialog.ShowDialog() == true)
                    {
                        FileName = SaveFileDialog.FileName;
                    }
                    else {
                        _ok = false;
                        return;
                    }
                }
            }
            else
            {
                ///множество операций
                if (_test) FileName = "tst.tmp";
                else
                {
                    // Several items get a file name built from the "Oперации " prefix and
                    // FormFileName.
                    SaveFileDialog.FileName = "Oперации " + FormFileName();
                    if (SaveFileDialog.ShowDialog() == true)
                    {
                        FileName = SaveFileDialog.FileName;
                    }
                    else
                    {
                        _ok = false;
                        return;
                    }
                }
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
                StringBuilder content = new StringBuilder(500);
				string errorString = string.Empty;
                _ = string.Empty;
				MaxValue = items.Count;
				int i = 0;
				try
				{
                    //Объединяем операции в список
                    StringBuilder prm = new StringBuilder(100);
                    // IDs are joined with commas and no trailing comma: items 5, 12 and 40 give
                    // "5,12,40", which is passed with the query.
                    foreach (var item in items)
                    {
                        if (i != 0)
                            prm.Append(',');
                        prm.Append(item);
                        i++;
                    }
                    // A failed query is followed by one retry with the same arguments. A second
                    // failure reaches the outer catch and is reported as a general error.
                    try
                    {
                        var dr = new GetObjectAsString(prm.ToString(),
                            sql);
                        FileWrite(FileName, new StringBuilder(dr.Content));
                    }
                    catch (Exception)
                    {
                        var dr = new GetObjectAsString(prm.ToString(),
                            sql);
                        FileWrite(FileName, new StringBuilder(dr.Content));
                    }
				}
				catch(Exception ex)
				{
					errorString = errorString + "Общая ошибка " + ex.Message;
				}

				if (!String.IsNullOrEmpty(errorString))
					System.Windows.MessageBox.Show(errorString, "Не удалось выгрузить операции", 
						MessageBoxButton.OK, MessageBoxImage.Warning);
			}
			// Terminate runs after the export whether it succeeded, failed or was skipped.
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
			// Unlike OperationToXmlModel, no root element is added here; the database result is
			// written as returned.
			base.FileWrite (fileName, content);
		}
	}
}

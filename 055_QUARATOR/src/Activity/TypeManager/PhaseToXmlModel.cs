/*
 * Exports the selected stage records as one XML document. The constructor configures the inherited
 * save dialog and picks FileName, using the stage name for a single item or the base's
 * FormFileName for several. onStarting reads each stage's stored XML fragment from the database in
 * one query and nests the fragments under a Phases root. It writes the result as UTF-8, then
 * terminates the activity.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;
using System.Windows;
using System.Xml;
using QUARATOR.Common;
using QUARATOR.TypeManager;
using QUARATOR.View.Core;

namespace QUARATOR.Activity.TypeManager
{
    public class PhaseToXmlModel : ObjectToFile
    {


        private bool each_phase_in_a_separate_file;
        public bool defDir;
        public bool sepFile;
        
        public PhaseToXmlModel(QUARATOR.Activity.Core.IActivity activity, List<decimal> selectedItems,bool test=false)
            : base(activity, selectedItems)
        {
            defaultExt = "Phases.XML";
            saveFileDialog.Filter = defaultExt + " |*." + defaultExt;
            saveFileDialog.DefaultExt = defaultExt;

            Title = "Процесс выгрузки этапов в Файл";

            // With one item, the stage name must resolve; if it does not, an error is shown and
            // FileName stays unset. This branch shows the dialog even when test is true.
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
                    saveFileDialog.FileName = FormFileName();

                    // In test mode the dialog is not shown, and the preset name from FormFileName
                    // is used directly.
                    saveFileDialog.InitialDirectory = _directory;

                    if(!test)
                    {
                        bool? dialogResult = saveFileDialog.ShowDialog();
                        if (dialogResult == true)
                        {
                            FileName = saveFileDialog.FileName;
                        }
                    }
                    else
                    {
                        FileName = saveFileDialog.FileName;

                    }



            }


        }

        public override void onStarting()
        {
            base.onStarting();
            MaxValue = items.Count;

            try
            {
                // Builds the IN list from the IDs; for example, 5, 7 and 9 become "5,7,9", and the
                // first flag keeps a comma off the front.
                var sb = new StringBuilder(items.Count * 2);
                bool first = true;
                foreach (var id in items)
                {
                    if (!first)
                    {
                        sb.Append(',');
                    }
                    sb.Append(id);

                    first = false;
                }


                var command = new RBaseCommand($"Select * from vt12_xml where T12PHTP in ({sb})");
                var doc = new XmlDocument();
                var root = doc.CreateElement("Phases");
                doc.AppendChild(root);



                using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    using (var reader = provider.ExecuteReader(command.SQL, command.Parameters))
                    {
                        while (reader.Read())
                        {


                            // Reading InnerXml serializes the current children, and assigning it
                            // reparses the whole string. Each row's XML column must therefore be a
                            // well-formed fragment, and the work grows with every row read.
                            root.InnerXml += reader["XML"].ToString();


                        }
                    }
                }
                // Write errors are reported inside FileWrite and not rethrown, so the catch below
                // only sees query and XML errors.
                FileWrite(FileName, doc.OuterXml);





            }
            catch (Exception ex)
            {
                REnvironment.Current.ShowExceptionMessage(ex);
            }

            if (Activity != null)
            {
                Activity.Terminate();
            }
        }

        /// <summary>
        /// Deletes an existing file first, then writes the text as UTF-8 with File.WriteAllText.
        /// Each step reports its own failure in a message box and the method carries on, so a
        /// failed delete still attempts the write.
        /// </summary>
        private void FileWrite(string fileName, string content)
        {
            try
            {
                if(File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Не удалось удалить файл "+fileName);
            }

            try
            {
                File.WriteAllText(fileName, content, Encoding.UTF8);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Не удалось записать файл " + fileName);
            }
        }
    }
}

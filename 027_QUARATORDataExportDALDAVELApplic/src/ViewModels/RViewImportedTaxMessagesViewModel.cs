using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.DataExport.DALDAVEL.Applications.Activities;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Model of the step that shows the imported tax messages: the files of the step's import
    /// folder, which is the system directory the configuration names, then the bank's folder, then
    /// the directory bound in REPLICA_ROUTE_INFO (the export writes to the bank's OUT folder the
    /// same way), each shown with its text
    /// </summary>
    public class RViewImportedTaxMessagesViewModel : RBasePhaseViewModel
    {
        private string m_ImportFolder;
        private List<FileInfo> m_Files;
        private FileInfo m_SelectedFile;

        public RViewImportedTaxMessagesViewModel(IActivity activity)
            : base(activity)
        {
            RViewImportedTaxMessagesActivity act = (RViewImportedTaxMessagesActivity)activity;
            string systemFolder;
            if (act.SystemNameImporFolder == null || !Helper.GetConfigFileDirectory(act.SystemNameImporFolder.Value, out systemFolder)
                || act.MBID == null || !act.MBID.Value.HasValue || act.InDirectoryName == null)
            {
                RGeneralException error = new RGeneralException("Ошибочно указана системная директория импорта или банк. Продолжение невозможно.");
                ShowErrors(error.ErrorCollection);
                ScriptState.ErrorCollection.AddRange(error.ErrorCollection);
                Activity.Terminate();
                return;
            }
            m_ImportFolder = Path.Combine(systemFolder, Convert.ToInt64(act.MBID.Value.Value).ToString(), act.InDirectoryName.Value ?? string.Empty);
        }

        /// <summary>
        /// Папка импорта
        /// </summary>
        public string ImportFolder
        {
            get { return m_ImportFolder; }
        }

        /// <summary>
        /// Файлы сообщений папки импорта, the newest first; none where the folder is not there
        /// </summary>
        public List<FileInfo> Files
        {
            get
            {
                if (m_Files == null)
                {
                    m_Files = m_ImportFolder != null && System.IO.Directory.Exists(m_ImportFolder)
                        ? new DirectoryInfo(m_ImportFolder).GetFiles().OrderByDescending(file => file.LastWriteTime).ToList()
                        : new List<FileInfo>();
                }
                return m_Files;
            }
        }

        public FileInfo SelectedFile
        {
            get { return m_SelectedFile; }
            set
            {
                m_SelectedFile = value;
                RaisePropertyChanged(() => SelectedFile);
                RaisePropertyChanged(() => SelectedFileText);
            }
        }

        /// <summary>
        /// Текст выбранного сообщения, read in the windows-1251 code page the messages are written
        /// in; XML is shown indented, other text as it is
        /// </summary>
        public string SelectedFileText
        {
            get
            {
                if (SelectedFile == null)
                {
                    return string.Empty;
                }
                return XMLHelper.FormatXml(File.ReadAllText(SelectedFile.FullName, Encoding.GetEncoding(1251)));
            }
        }
    }
}

/*
 * Sets up the shared converter workflow for received files. It scans the Source directory, runs
 * each file type's receive converter and treats new files in the MAIL directory as the conversion
 * output. On OK it turns those destination diffs into three values on the activity: a report
 * parameter string, a per-sender list of produced file paths, and a list of directory names with
 * their configured paths. Whether the workflow goes on when nothing is found comes from the
 * activity's ContinueOnNoFiles setting.
 */
using System.Linq;
using System.Text;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using System.Windows;
using QUARATOR.ExternalSystem.DALDAVEL.Applications;
using QUARATOR.Data;
using System.IO;
using QUARATOR.ViewModel.Core;
using Microsoft.Win32;
using QUARATOR.ExternalSystem.DALDAVEL.ServiceAPI;
using QUARATOR.ExternalSystem.DALDAVEL.ServiceAPI.RExchangeFileService;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    public class ScanPostFolderToConvertReceiveFileViewModel : RBaseFileExchangeConverterViewModel
    {
        private bool continueOnNoFiles;

        public ScanPostFolderToConvertReceiveFileViewModel(IActivity activity)
            : base(activity)
        {
            // The activity must be a ScanPostFolderToConvertReceiveFileActivity; with any other
            // type, act is null and the property access throws. continueOnNoFiles stays false
            // unless the setting has a value.
            ScanPostFolderToConvertReceiveFileActivity act = activity as ScanPostFolderToConvertReceiveFileActivity;
            if (!act.ContinueOnNoFiles.IsNull)
            {
                continueOnNoFiles = act.ContinueOnNoFiles.Value.Value;
            }
        }

        protected override string[] GetMandatoryConfigurationParameterName()
        {
            return new string[] { "DirEXTSYS", //директория размещения приема
                                                      "DirMAIL", //директория размещения ошибочных файлов
                                                      "DirJPID", //каталог размещения ФЛК
                                                      "DirMAILBANK", //каталог размещения сообщений TailBack  
													  "DirPAY_IN",  
													  "DirMAIL_IN",
                                                      "DirMAIL_SOURCE" //директория хранения полученых файлов
                                                     };
        }

        protected override RExchangeFileDirectoryTypes GetDestinationDirectoryType()
        {
            return RExchangeFileDirectoryTypes.MAIL;
        }

        protected override RExchangeFileDirectoryTypes GetSourceDirectoryType()
        {
            return RExchangeFileDirectoryTypes.Source;
        }

        protected override RExchangeFileDirectionTypes GetDirectionType()
        {
            return RExchangeFileDirectionTypes.Receive;
        }

        /// <summary>
        /// Returns null when the setting has no Converters, which makes ProcessFiles throw for that
        /// file.
        /// </summary>
        protected override RExchangeFileConverter GetFileTypeConverter(RExchangeFileTypeSetting fs)
        {
            if (fs.Converters != null)
            {
                return fs.Converters.ReceiveConverter;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Produces name-and-path pairs joined by the same '¤' separator, for example
        /// "DirMAIL¤path1¤DirJPID¤path2". A reader must split on '¤' and take the items in pairs,
        /// so a path that contains '¤' breaks the pairing.
        /// </summary>
        private string GetDirectoryParameters()
        {
            //используемые директории
            string[] dirs = new string[] { "DirMAILBANK", //каталог размещения сообщений TailBack
                                                         "DirCORRECT_MAIL",  //каталог размещения корректных файлов получения
                                                         "DirINCORRECT_MAIL", //каталог размещения ошибочных файлов получения
                                                         "DirPAY_IN", //каталог размещения файлов оплат Входящих
                                                         "DirEXTSYS", //директория размещения приема
                                                         "DirJPID", //каталог размещения ФЛК
                                                         "DirMAIL", //каталог размещения файлов получения
                                                         "DirMAIL_IN" 
                                                    };
            //Строит список каталогов с параметрами каталогов их трасс в строке через разделители
            StringBuilder sb = new StringBuilder();
            foreach (string str in dirs)
            {
                RReceivingExchangeFileCollection.AppendSeparator(sb, str, '¤');
                RReceivingExchangeFileCollection.AppendSeparator(sb, RExchangeFileDirSettingPull.GetDirectory(str), '¤');
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns false, and writes nothing to the activity, when no converter run produced new
        /// files in the destination directory.
        /// </summary>
        protected override bool OnOkCloseForm()
        {
            //отправить результат трасс в обработку
            if (FileDestinationDiffs.Count > 0)
            {
                string mbidString, eftpString, fnamString;
                // ConvertationResult becomes the three report parameters joined by ';', for
                // example "MBID=42;EFTP=3;FNAM=a.txt,b.txt".
                RReceivingExchangeFileCollection.GetReportParameters(FileDestinationDiffs.ToList(), out mbidString, out eftpString, out fnamString);
                //список файлов заапущенных на конвертацию
                StringBuilder replyList = new StringBuilder();
                StringBuilder directionList = new StringBuilder();
                char delim = '¤';
                char dir_delim = '\u0018';
                // FilesResult holds one block per sender: the sender id, then '¤' and each full
                // path joined by '¤', with blocks separated by dir_delim. Example: sender 42 with
                // /x/a and /x/b gives "42¤/x/a¤/x/b", and a sender with no files gives "42¤".
                foreach (RReceivingExchangeFile row in FileDestinationDiffs)
                {
                    // replyList is reused for each row, so it is cleared before that row's paths
                    // are collected.
                    replyList.Clear();
                    foreach (FileInfo f in row.ReceiveFiles)
                    {
                        RReceivingExchangeFileCollection.AppendSeparator(replyList, f.FullName, delim);
                    }
                    string i = ((int)row.Sender.ID).ToString() + delim + replyList.ToString();
                    RReceivingExchangeFileCollection.AppendSeparator(directionList, i, dir_delim);
                }

                ((ScanPostFolderToConvertReceiveFileActivity)Activity).ConvertationResult.Value = mbidString + ";" + eftpString + ";" + fnamString;
                ((ScanPostFolderToConvertReceiveFileActivity)Activity).FilesResult.Value = directionList.ToString();
                ((ScanPostFolderToConvertReceiveFileActivity)Activity).DirectoriesResult.Value = GetDirectoryParameters();
            }
            return FileDestinationDiffs.Count > 0;
        }

        protected override bool ContinueOnNoData
        {
            get
            {
                return continueOnNoFiles;
            }
        }
    }
}

/*
 * Sets up the shared converter workflow for outgoing files. Scanning uses the Send direction and
 * the STANDART directory type, and each marked file runs its file type's send converter.
 * NeedGetDiff is false, so no before/after directory snapshots are taken and no diff entries are
 * recorded.
 */
using QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using System.Windows;
using QUARATOR.ExternalSystem.DALDAVEL.Applications;
using QUARATOR.Data;
using QUARATOR.ViewModel.Core;
using Microsoft.Win32;
using QUARATOR.ExternalSystem.DALDAVEL.ServiceAPI;
using QUARATOR.ExternalSystem.DALDAVEL.ServiceAPI.RExchangeFileService;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    //view-модель activity: Запустить конверторы исходящих файлов
    public class ScanPostFolderToConvertSendFileViewModel : RBaseFileExchangeConverterViewModel
    {
        public ScanPostFolderToConvertSendFileViewModel(IActivity activity)
            : base(activity)
        {
        }

        //параметры из секции Config, необходимые для работы в данном activity
        protected override string[] GetMandatoryConfigurationParameterName()
        {
            return new string[] { "DirEXTSYS", //директория размещения отправки
                                                      "DirMAIL", //директория размещения ошибочных файлов
                                                      "DirJPID", //каталог размещения ФЛК
                                                      "DirMAILBANK", //каталог размещения сообщений TailBack
													  "DirPAY_OUT",
													  "DirMAIL_OUT"
                                                     };
        }

        /// <summary>
        /// Destination and source are the same directory type. With NeedGetDiff false, only the
        /// source type is used, for scanning.
        /// </summary>
        protected override RExchangeFileDirectoryTypes GetDestinationDirectoryType()
        {
            return RExchangeFileDirectoryTypes.STANDART;
        }

        protected override RExchangeFileDirectoryTypes GetSourceDirectoryType()
        {
            return RExchangeFileDirectoryTypes.STANDART;
        }

        protected override RExchangeFileDirectionTypes GetDirectionType()
        {
            return RExchangeFileDirectionTypes.Send;
        }

        /// <summary>
        /// Turning the comparison off also means GetDirectoryFiles, which resolves directories with
        /// the Receive direction, is not used for outgoing files.
        /// </summary>
        protected override bool NeedGetDiff
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null when the setting has no Converters, and ProcessFiles then throws for that
        /// file.
        /// </summary>
        protected override RExchangeFileConverter GetFileTypeConverter(RExchangeFileTypeSetting fs)
        {
            if (fs.Converters != null)
            {
                return fs.Converters.SendConverter;
            }
            else
            {
                return null;
            }
        }
    }
}

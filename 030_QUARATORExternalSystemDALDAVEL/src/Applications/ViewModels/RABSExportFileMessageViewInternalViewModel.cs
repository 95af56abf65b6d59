/*
 * Shows the parsed fields of one export-file record in a phase view. The constructor copies the
 * record's field collection into Fields and builds the window title. The view binds to Fields and
 * SelectedField, and each setter raises a change notification.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities;
using QUARATOR.Configuration.Core;
using Microsoft.Win32;
using QUARATOR.Business.Transliteration.Core;
using QUARATOR.Collection;
using QUARATOR.Business.TypeManager.Atm;
using QUARATOR.ActivityTypes.Core;
using QUARATOR.BankOperation.Core;
using System.Windows;
using QUARATOR.Business.TypeManager.Report;


namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    internal class RABSExportFileMessageViewInternalViewModel : RBaseEditablePhaseViewModel
    {
        #region Fields
        private RABSExportFileRecordFieldCollection fields;
        private RABSExportFileRecordField selectedField;
        #endregion
         #region Constructors

          public RABSExportFileMessageViewInternalViewModel(IActivity activity, RABSExportFileRecord message,  string fileName) : base(activity)
		{


            // Fields can be null here when the record's text is empty, because the record builds
            // its collection only for non-empty text.
            Fields = message.Fields;
			// The title joins a fixed label, the file name and the record's 1-based line number.
			Title = "Просмотр полей файла: " + fileName + " (строка " + message.LineNumber.ToString() + ")";
		}

          #endregion

        #region Properties
        public RABSExportFileRecordFieldCollection Fields
        {
            get
            {
                return fields;
            }
            set
            {
                fields = value;
                RaisePropertyChanged(() => Fields);
            }
        }
        public RABSExportFileRecordField SelectedField
        {
            get
            {
                return selectedField;
            }
            set
            {
                selectedField = value;
                RaisePropertyChanged(() => SelectedField);
            }
        }
        #endregion
    }
}

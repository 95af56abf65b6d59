/*
 * View model for a dialog that edits characters per inch and lines per page for Crystal text
 * export. The view binds to CharactersPerInch and NumberLinesPerPage. OK copies both into
 * TextFormatOptions and closes the parent view; Cancel only closes it. Cansel tells the caller
 * which of the two happened.
 */
using CrystalDecisions.Shared;
using QUARATOR.Core;
using System.Windows.Input;
using QUARATOR.View.Core;
namespace QUARATOR.CoreActivities.DataExport.Crystall
{
    internal class RTextExportDialogModel : ObservableObject
    {
        public System.Windows.Input.ICommand _okCommand;
        private System.Windows.Input.ICommand _CancelCommand;
        private QUARATOR.View.Core.IView _parent;


        /// <summary>
        /// True until OK runs, so closing the dialog any other way also reads as cancelled.
        /// </summary>
        internal bool Cansel { get { return _cancel; } }
        bool _cancel = true;

        public long CharactersPerInch
        {
            get
            {
                return _charactersPerInch;
            }
            set
            {
                _charactersPerInch = value;
                RaisePropertyChanged(() => CharactersPerInch);

            }
        }

        public long NumberLinesPerPage
        {
            get
            {
                return _numberLinesPerPage;
            }
            set
            {
                _numberLinesPerPage = value;
                RaisePropertyChanged(() => NumberLinesPerPage);

            }
        }

        /// <summary>
        /// The setter raises no change notification, and OK writes into whichever options object is
        /// held at that moment.
        /// </summary>
        public TextFormatOptions TextFormatOptions
        {
            get
            {
                return _textFormatOptions;
            }
            set
            {
                _textFormatOptions = value;
            }
        }
        public System.Windows.Input.ICommand OkCommand
        {
            get
            {
                if (_okCommand == null)
                {
                    // Created once on first access and reused afterwards; CanOk always allows it.
                    _okCommand = new RDelegateCommand(OnOk, CanOk);
                }
                return _okCommand;
            }
        }

        private void OnOk()
        {
            _cancel = false;
            TextFormatOptions.CharactersPerInch = CharactersPerInch;
            TextFormatOptions.LinesPerPage = NumberLinesPerPage;
            _parent.Close();
        }

        private bool CanOk()
        {
            return true;
        }


        /// <summary>
        /// Reads and writes the same backing field as CancelCommand, so assigning here replaces the
        /// command that CancelCommand returns and skips its lazy creation.
        /// </summary>
        public System.Windows.Input.ICommand _cancelCommand { get { return _CancelCommand; } set { _CancelCommand = value; } }


        public System.Windows.Input.ICommand CancelCommand
        {
            get
            {
                if (_CancelCommand == null)
                {
                    _CancelCommand = new RDelegateCommand(OnCancel, CanCancel);
                }
                return _CancelCommand;
            }
        }

        private void OnCancel()
        {
            _cancel = true;
            _parent.Close();
        }

        private bool CanCancel()
        {
            return true;
        }




        long _charactersPerInch;
        /// <summary>
        /// The initial 60 is overwritten by the constructor, which sets 0.
        /// </summary>
        long _numberLinesPerPage = 60;
        TextFormatOptions _textFormatOptions = new TextFormatOptions();

        public RTextExportDialogModel(View.Core.IView parent)
        {
            // Set through the properties so bound views see 25 and 0; parent must be non-null
            // before OK or Cancel runs.
            CharactersPerInch = 25;
            NumberLinesPerPage = 0;
            _parent = parent;
        }
    }
}

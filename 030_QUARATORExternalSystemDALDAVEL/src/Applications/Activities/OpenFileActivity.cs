/*
 * Shows a file-open dialog for a script step and writes the chosen file or files into the
 * ВыбранныйФайл parameter, in a format set by the other parameters, or records USER_CANCEL.
 * Process hands SelectFile to the application dispatcher and waits for it. Before the dialog,
 * SelectFile may warn about a missing folder named in ВыбранныйФайл, or offer to create it, using
 * a message box service resolved on first use. Any exception inside SelectFile is turned into
 * errors on the script state.
 */
namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    using System;
    using System.Windows.Threading;
    using System.Windows.Forms;
    using QUARATOR.Activity.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Core;
    using System.IO;
    using QUARATOR.View.Core;
    using QUARATOR.Unity.Core;
    using QUARATOR.Common;

    /// <summary>
    /// Библиотека выбора файла
    /// </summary>
    public class OpenFileActivity
        : RNonInterfacePhaseActivity
    {
  
        #region Attributes
     
        /// <summary>
        /// Cached service, filled by MessageBox on first access.
        /// </summary>
        private IMessageBoxService messageBox;
        #endregion Attributes
        #region Constructors

        public OpenFileActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        #endregion Constructors
        #region Activity parameters

        [ActivityParameter(AlternativeName = "ВыбранныйФайл")]
        public StringWrapper SelectedFile
        {
            get;
            set;
        }

        [ActivityParameter(AlternativeName = "Фильтр")]
        public StringWrapper Filter
        {
            get;
            set;
        }

        [ActivityParameter(AlternativeName = "МножВыбор")]
        public BoolWrapper MultiSelect
        {
            get;
            set;
        }

        [ActivityParameter(AlternativeName = "ТолькоИмя")]
        public BoolWrapper SafeName
        {
            get;
            set;
        }

        [ActivityParameter(AlternativeName = "ТипСообщения")]
        public NumberWrapper MessType
        {
            get;
            set;
        }

        [ActivityParameter(AlternativeName = "Заголовок")]
        public StringWrapper Header
        {
            get;
            set;
        }

        [ActivityParameter(AlternativeName = "Размер")]
        public BoolWrapper FileLen
        {
            get;
            set;
        }
        #endregion Activity parameters

        #region Protected internal methods

        protected QUARATOR.View.Core.IMessageBoxService MessageBox 
        {
            get
            {
                if (this.messageBox == null)
                {
                    // Resolved only when a message must be shown, so runs that never warn never
                    // touch the service locator.
                    this.messageBox = ServiceLocator.Instance.Resolve<IMessageBoxService>();
                }
                return this.messageBox;
            }  
        }
        protected override void Process(IActivityParameters parameters)
        {
            SelectFileDelegate openAction = new SelectFileDelegate(SelectFile);

            // Invoke blocks until SelectFile returns, so the result parameters are set before
            // base.Process runs.
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, openAction);
            base.Process(parameters);
        }
        #endregion Protected internal methods

        #region Public properties



        #endregion Public properties

        #region Private methods
        private void SelectFile()
        {
            
            try
            {
                // The dialog starts as single-select with an empty title unless Заголовок is set.
                // RestoreDirectory puts back the working directory after the dialog closes.
                OpenFileDialog dialog = new OpenFileDialog()
                {
                    Multiselect = false,
                    RestoreDirectory = true,
                    Title = Header.IsNull? string.Empty : Header.Value
                };
                if (!MultiSelect.IsNull)
                {
                    // A wrapper that is present but holds no value still means single-select.
                    dialog.Multiselect = MultiSelect.Value ?? false;
                }
                if (!SelectedFile.IsNull)
                {
                   String fileName = SelectedFile.Value;
                   // An existing file is preselected and an existing folder becomes the start
                   // folder. Anything else falls through to the ТипСообщения handling.
                   if (File.Exists(fileName))
                   {
                       dialog.FileName = fileName;
                   }
                   else if(Directory.Exists(fileName))
                   {
                       //Инициализация каталога
                       dialog.InitialDirectory = fileName;
                   }
                   else if (!MessType.IsNull && MessType.Value > 0)
                   {
                       // создать
                       if (MessType.Value ==3)
                       {
                           // ТипСообщения 3 asks whether to create the missing folder. Yes creates
                           // it and opens the dialog there.
                           MessageBoxServiceResult showResult = MessageBox.Show("Каталог " + fileName + " отсутствует!" +
                          "Создать?", "Предупреждение",
                          QUARATOR.View.Core.MessageBoxServiceButton.YesNo);
                           if (showResult == MessageBoxServiceResult.Yes)
                           {
                               Directory.CreateDirectory(fileName);
                               dialog.InitialDirectory = fileName;
                           }
                           else
                           {
                               // Declining to create the folder records a USER_CANCEL entry.
                               this.ScriptState.ErrorCollection.Clear();
                               this.ScriptState.AddError("USER_CANCEL", "");
                               return;
                           }
                       }
                       else
                       {
                           // Any other positive type only shows a warning. Type 2 then cancels,
                           // while 1 and values above 3 go on to the dialog without a start
                           // folder. A null or non-positive type skips the warning entirely.
                           MessageBox.Show("Каталог " + fileName + " отсутствует!");
                           if (MessType.Value == 2)
                           {
                               this.ScriptState.ErrorCollection.Clear();
                               this.ScriptState.AddError("USER_CANCEL", "");
                               return;
                           }
                       }
                   }
                   
                }
                if (!Filter.IsNull)
                {
                    // The filter is passed as given. A malformed filter string makes the dialog
                    // throw, and the catch below turns that into errors.
                    dialog.Filter = Filter.Value;
                }
                if (dialog.ShowDialog() == DialogResult.OK && !string.IsNullOrEmpty(dialog.FileName))
                {
                    // With Размер set, each name is followed by ';' and its size in bytes, for
                    // example C:\in\a.txt;120, or a.txt;120 when ТолькоИмя is set.
                    if (FileLen.Value ?? false)
                    {
                        if (!dialog.Multiselect)
                        {
                            FileInfo file = new FileInfo(dialog.FileName);
                            SelectedFile.Value = String.Concat((SafeName.Value ?? false ? file.Name: file.FullName), ";", file.Length);
                        }
                        else
                        {
                            // Multi-select builds one entry per file, each ending in '|'; for
                            // example, two files give a.txt;10|b.txt;20|.
                            SelectedFile.Value = string.Empty;
                            foreach(string fl in dialog.FileNames)
                            {
                                FileInfo file = new FileInfo(fl);
                                SelectedFile.Value = SelectedFile.Value + (SafeName.Value ?? false ? file.Name: file.FullName)
                                                            + ";" + file.Length + "|";
                            } 
                        }
                    }
                    else
                    {
                        // Without sizes, several files are joined by '|' with no trailing
                        // separator, as in a.txt|b.txt. A single file is just its name or its full
                        // path.
                        SelectedFile.Value = dialog.Multiselect ?
                                             String.Join("|", SafeName.Value ?? false ? dialog.SafeFileNames : dialog.FileNames) :
                                             (SafeName.Value ?? false ? dialog.SafeFileName : dialog.FileName);
                    }
                    // Success clears every earlier error in the collection.
                    this.ScriptState.ErrorCollection.Clear();
                    return;
                }
                this.ScriptState.ErrorCollection.Clear();
                // Cancel and an empty file name end here with USER_CANCEL.
                this.ScriptState.AddError("USER_CANCEL", "");
            }
            catch (Exception ex)
            {

                // Any exception, including a failed folder creation, is
                // added to the errors instead of being thrown to the caller.
                RGeneralException excep = new RGeneralException(ex.ToString());
                // Earlier errors are kept, and the wrapped exception's errors are appended after
                // them.
                this.ScriptState.ErrorCollection.AddRange(excep.ErrorCollection);
            }
        }
        private delegate void SelectFileDelegate(); 
        #endregion Private methods
    }
}

/*
 * A view model for one phase that runs the external binload.exe utility to load a file into the
 * database. The user picks a source file, a load mode, a format code, an optional format-specific
 * option and an optional log directory. The load command builds a command line from the current
 * connection settings and these values, then starts the process. The running process is kept in
 * m_LoadingProcess until its Exited event clears it. While the process runs, the phase is marked
 * as busy and cannot be closed. In auto-start mode the load begins on initialization and the phase
 * closes itself when the process exits.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.CYDALIX;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.CardFile.DALDAVEL.ViewModels
{
    /// <summary>
    /// Format, Mode and ProtocolPath are validated through VirtCheckValue against the Formats and
    /// LoadModes lists. The load command is enabled only when that validation yields no errors or
    /// only warnings.
    /// </summary>
    public class BinTableLoadPhaseViewModel : RBasePhaseViewModel
    {
        private String m_Format;
        private String m_Mode;
        private String m_FileName;
        private String m_Option;
        private String m_ProtocolPath;
        /// <summary>
        /// Set only by the constructor. It is read twice: to start the load in OnInitialize and to
        /// close the phase in process_Exited.
        /// </summary>
        private Boolean m_AutoStartLoad;

        private RDelegateCommand m_SelectFileCommand;
        private RDelegateCommand m_LoadFileCommand;

        /// <summary>
        /// Holds the utility process only between a successful Start and its Exited event, which
        /// swaps it out to null and disposes it. OnCanCloseCommand reads it to block closing.
        /// </summary>
        private Process m_LoadingProcess;
        private RDelegateCommand m_SelectProtocolPathCommand;

        public BinTableLoadPhaseViewModel(IActivity activity, String protocolPath, String sourceFilePath, String format,
            String mode, Boolean autoStart )
            : base(activity)
        {
            // The default is set first, so a blank format argument still leaves a valid code.
            // Going through the Format setter also sets Option to an empty string.
            Format = "AUTO";
            if (!String.IsNullOrWhiteSpace(format))
            {
                Format = format.Trim().ToUpperInvariant();
            }
            if (!String.IsNullOrWhiteSpace(sourceFilePath))
            {
                FileName = sourceFilePath;
            }
            // Mode has no default, so a blank mode keeps it null and CanExecuteLoadFileCommand
            // returns false until the user chooses one.
            if(!String.IsNullOrWhiteSpace(mode))
            {
                Mode = mode.Trim().ToUpperInvariant();
            }
            if(!String.IsNullOrWhiteSpace(protocolPath))
            {
                ProtocolPath = protocolPath;
            }
            m_AutoStartLoad = autoStart;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // The load starts only after base initialization. If the inputs are incomplete,
            // ExecuteLoadFileCommand does nothing, no process exits, and so the phase does not
            // close itself.
            if (m_AutoStartLoad)
            {
                this.ExecuteLoadFileCommand();
            }
        }

        public ICommand SelectFileCommand
        {
            get
            {
                if (m_SelectFileCommand == null)
                {
                    m_SelectFileCommand = new RDelegateCommand(
                        new Action(this.ExecuteSelectFileCommand));
                    m_SelectFileCommand.Text = "Новый";
                }
                return m_SelectFileCommand;
            }
        }

        private void ExecuteSelectFileCommand()
        {
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.RestoreDirectory = true;
            ofd.ValidateNames = true;
            Boolean? isOk = ofd.ShowDialog();
            // A null result from ShowDialog fails the first comparison, so FileName changes only
            // when the user confirms a file.
            if ((isOk == true) && isOk.HasValue)
            {
                this.FileName = ofd.FileName;
            }
        }

        public ICommand SelectProtocolPathCommand
        {
            get
            {
                if (m_SelectProtocolPathCommand == null)
                {
                    m_SelectProtocolPathCommand = new RDelegateCommand(
                        new Action(this.ExecuteSelectProtocolPathCommand));
                }
                return m_SelectProtocolPathCommand;
            }
        }

        private void ExecuteSelectProtocolPathCommand()
        {
            System.Windows.Forms.FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.Description = "Укажите каталог для файла протокола";
            fbd.RootFolder = Environment.SpecialFolder.MyComputer;

            if(fbd.ShowDialog() == DialogResult.OK)
            {
                this.ProtocolPath = fbd.SelectedPath;
            }
        }

        public ICommand LoadFileCommand
        {
            get
            {
                if (m_LoadFileCommand == null)
                {
                    m_LoadFileCommand = new RDelegateCommand(
                        new Action(this.ExecuteLoadFileCommand), 
                        new Func<Boolean>(this.CanExecuteLoadFileCommand));
                }
                return m_LoadFileCommand;
            }
        }

        private Boolean CanExecuteLoadFileCommand()
        {
            Boolean result = true;
            // The checks run in order and stop at the first failure, so Validate runs only when
            // FileName, Mode and Format are all non-blank.
            if (result && String.IsNullOrWhiteSpace(FileName))
            {
                result = false;
            }
            if (result && String.IsNullOrWhiteSpace(Mode))
            {
                result = false;
            }
            if ( result && String.IsNullOrWhiteSpace(Format))
            {
                result = false;
            }
            if (result)
            {
                IErrorCollection errors = Validate((IRSaveProvider)null);
                // Warnings alone do not block the load. Any error from VirtCheckValue does.
                result = (errors.Count == 0) || errors.ContainsOnlyWarnings;
            }
            return result;
        }

        private void ExecuteLoadFileCommand()
        {
            // The check is repeated here because OnInitialize calls this method directly,
            // bypassing the command's CanExecute.
            if(this.CanExecuteLoadFileCommand())
            {
                StringBuilder arguments = new StringBuilder(100);

                // Only a simple connection provider supplies the server, login and password. With
                // any other provider type, nothing is appended and no process is started.
                RSimpleConnectionInfoProvider connectionInfo = REnvironment.Current.SaveProviderPool.ConnectionInfoProvider as RSimpleConnectionInfoProvider;
                if(connectionInfo != null)
                {
                    // Параметры подключения к БД
                    arguments.Append(connectionInfo.Server);
                    arguments.Append(' ');
                    arguments.Append(connectionInfo.Login);
                    arguments.Append(' ');
                    arguments.Append(connectionInfo.Password);
                    arguments.Append(' ');

                    // Режим загрузки
                    arguments.Append(this.Mode);
                    arguments.Append(' ');

                    // Входной файл
                    arguments.Append('\"');
                    // The file name is quoted so that a path containing spaces stays one argument.
                    arguments.Append(this.FileName);
                    arguments.Append('\"');
                    arguments.Append(' ');

                    // Формат загружаемого файла
                    arguments.Append(this.Format);
                    // Option is never null, because its getter maps null to an empty string. The
                    // empty <Нет> entry therefore adds nothing to the command line.
                    if (!String.IsNullOrEmpty(this.Option))
                    {
                        arguments.Append(' ');
                        arguments.Append(this.Option);
                    }

                    // Протокол работы утилиты
                    if (!String.IsNullOrWhiteSpace(this.ProtocolPath))
                    {
                        arguments.Append(' ');
                        arguments.Append("-log");
                        arguments.Append(' ');
                        arguments.Append('\"');
                        arguments.Append(this.ProtocolPath);
                        // Without the separator, D:\logs would become D:\logsbinload, a sibling
                        // name instead of an entry inside the chosen directory.
                        if (!this.ProtocolPath.EndsWith("\\"))
                        {
                            arguments.Append('\\');
                        }
                        arguments.Append("binload");
                        arguments.Append('\"');
                    }

                    Process updateProcess = new Process();
                    try
                    {
                        ProcessStartInfo info = new ProcessStartInfo(@"binload.exe", arguments.ToString());
                        updateProcess.StartInfo = info;
                        // Process raises Exited only when EnableRaisingEvents is true. Without it,
                        // the busy state would never be cleared.
                        updateProcess.EnableRaisingEvents = true;
                        updateProcess.Exited += process_Exited;
                        Boolean started = updateProcess.Start();
                        if (started)
                        {
                            m_LoadingProcess = updateProcess;
                            this.IsLongAction = true;
                        }
                        else
                        {
                            // Nothing was started, so the handler is detached, m_LoadingProcess is
                            // left unchanged and the phase does not enter the busy state.
                            updateProcess.Exited -= process_Exited;
                        }
                    }
                    catch (Exception e)
                    {
                        updateProcess.Exited -= process_Exited;
                        // For example, a missing or non-startable binload.exe ends up here, and
                        // its message is shown to the user.
                        ShowErrors(new RErrorCollection(RError.TEXT, e.Message));
                    }
                }


            }
        }

        /// <summary>
        /// With no synchronizing object set, Process raises Exited on a thread-pool thread rather
        /// than the UI thread.
        /// </summary>
        private void process_Exited(Object sender, EventArgs e)
        {
            Process updateProcess = sender as Process;
            if(updateProcess != null)
            {
                updateProcess.Exited -= process_Exited;
                // The atomic swap lets only one caller obtain and dispose the process.
                // OnCanCloseCommand sees either the live process or null, never a disposed one.
                updateProcess = Interlocked.Exchange(ref m_LoadingProcess, null);
                if (updateProcess != null)
                {
                    updateProcess.Dispose();
                }
            }
            this.IsLongAction = false;

            // Auto-started phases close as soon as the utility finishes, whatever its exit code.
            if (m_AutoStartLoad)
            {
                OnCloseCommand();
            }
        }

        protected override Boolean OnCanCloseCommand()
        {
            Boolean canClose = base.OnCanCloseCommand();
            // A local copy is read because process_Exited may set the field to null concurrently
            // between the null check and HasExited.
            Process loadingProcess = m_LoadingProcess;
            if (canClose && (loadingProcess != null) && !loadingProcess.HasExited)
            {
                canClose = false;
            }
            return canClose;
        }

#region Properties

        /// <summary>
        /// A new collection is built on every read. The Value codes are what validation compares
        /// against and what is written to the command line.
        /// </summary>
        public INamedValueCollection Formats
        {
            get
            {
                NamedValueCollection values = new NamedValueCollection();
                values.Add(new NamedValue("AUTO", @"Автоматическое определение"));
                values.Add(new NamedValue("BT", @"BT формат"));
                values.Add(new NamedValue("ARDEF", @"ARDEF формат"));
                values.Add(new NamedValue("TC33", @"TC33 формат"));
                values.Add(new NamedValue("IPM", @"IPM формат"));
                values.Add(new NamedValue("ORS", @"ORS формат"));
                values.Add(new NamedValue("NSPK_MCI", @"НСПК MasterCard формат"));
                values.Add(new NamedValue("NSPK_VISA", @"НСПК VISA формат"));
                values.Add(new NamedValue("MIR", @"МИР формат"));
                return values;
            }
        }

        public INamedValueCollection LoadModes
        {
            get
            {
                NamedValueCollection result = new NamedValueCollection();
                result.Add(new NamedValue("REPLACE", @"Заменить"));
                result.Add(new NamedValue("MODIFY", @"Добавить/изменить"));
                return result;
            }
        }

        public INamedValueCollection LoadOptions
        {
            get
            {
                NamedValueCollection result = new NamedValueCollection();
                result.Add(new NamedValue(String.Empty, @"<Нет>"));
                // Only TC33 has a format-specific option. For every other format, the list holds
                // just the empty "none" entry.
                if (this.Format == @"TC33")
                {
                    result.Add(new NamedValue("OPTION_NOHEADER", @"Без заголовка"));
                }
                return result;
            }
        }

        public Boolean IsLoadOptionsEnabled
        {
            get
            {
                Boolean value = false;
                if (this.Format == @"TC33")
                {
                    value = true;
                }
                return value;
            }
        }

        protected override IErrorCollection VirtCheckValue(String propName, Object propValue)
        {
            IErrorCollection errors = base.VirtCheckValue(propName, propValue);
            // The property name is compared case-insensitively and the value is upper-cased before
            // lookup. For example, "tc33" passes because it becomes TC33, which matches a Value in
            // Formats exactly.
            if (String.Compare(propName, GetPropertyName(() => this.Format), true) == 0)
            {
                // Convert.ToString turns a null value into an empty string, so an unset format
                // reports the "not set" error instead of throwing.
                String format = Convert.ToString(propValue).ToUpperInvariant();
                if (String.IsNullOrWhiteSpace(format))
                {
                    errors.Add(new RError(RError.TEXT, "Не задан формат файла для загрузки"));
                }
                else
                {
                    INamedValue value = this.Formats.FirstOrDefault(nv=> nv.Value.Equals(format));
                    if (value == null)
                    {
                        errors.Add(new RError(RError.TEXT, string.Format("Неизвестный формат файла для загрузки: {0}", format) ));
                    }
                }
            } 
            else if (String.Compare(propName, GetPropertyName(() => Mode), true) == 0)
            {
                String mode = Convert.ToString(propValue).ToUpperInvariant();
                if (String.IsNullOrWhiteSpace(mode))
                {
                    errors.Add(new RError(RError.TEXT, "Не задан режим загрузки"));
                }
                else
                {
                    INamedValue value = this.LoadModes.FirstOrDefault(nv => nv.Value.Equals(mode));
                    if (value == null)
                    {
                        errors.Add(new RError(RError.TEXT, string.Format("Неизвестный режим загрузки: {0}", mode)));
                    }
                }
            }
            else if (String.Compare(propName, GetPropertyName(() => ProtocolPath), true) == 0)
            {
                // A blank protocol path is valid and means no -log argument. A non-blank one must
                // name an existing directory.
                if(!String.IsNullOrWhiteSpace(this.ProtocolPath) && !System.IO.Directory.Exists(this.ProtocolPath))
                {
                    errors.Add(new RError(RError.TEXT, String.Format("Каталог '{0}' не существует", this.ProtocolPath)));
                }
            }
            return errors;
        }

        [RValidateProperty]
        public String ProtocolPath
        {
            get { return m_ProtocolPath; }
            set
            {
                m_ProtocolPath = value;
                this.RaisePropertyChanged(() => this.ProtocolPath);
            }
        }

        [RValidateProperty]
        public String Format
        {
            get { return m_Format; }
            set
            {
                m_Format = value;
                this.RaisePropertyChanged(() => this.Format);
                // LoadOptions and IsLoadOptionsEnabled are computed from Format, so bound controls
                // are told to re-read them.
                this.RaisePropertyChanged(() => this.LoadOptions);
                this.RaisePropertyChanged(() => this.IsLoadOptionsEnabled);
                // Any previously chosen option belonged to the old format, so it is cleared. This
                // keeps, for example, OPTION_NOHEADER from being passed with BT.
                this.Option = String.Empty;
            }
        }

        public String FileName
        {
            get { return m_FileName; }
            set
            {
                m_FileName = value;
                this.RaisePropertyChanged(() => this.FileName);
            }
        }

        [RValidateProperty]
        public String Mode
        {
            get { return m_Mode; }
            set
            {
                m_Mode = value;
                this.RaisePropertyChanged(() => this.Mode);
            }
        }

        public String Option
        {
            get { return m_Option ?? String.Empty; }
            set
            {
                m_Option = value;
                this.RaisePropertyChanged(() => this.Option);
            }
        }

#endregion
    }
}

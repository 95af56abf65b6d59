/*
 * Lets a script user pick a folder in a modal dialog and writes the choice to the ВыбранныйКаталог
 * parameter, or records USER_CANCEL. Process runs SelectFolder on the application's dispatcher
 * thread and restores the process working directory afterwards.
 */
namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    using System.Windows.Threading;
    using System.IO;
    using QUARATOR.Activity.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Core;
    using QUARATOR.View.Core;
    using QUARATOR.Unity.Core;
    using QUARATOR.Common;
    using System.Windows.Forms;
    /// <summary>
    /// Библиотека выбора каталога
    /// </summary>   
    public class FolderBrowserActivity
        : RNonInterfacePhaseActivity
    {
        #region Attributes

        /// <summary>
        /// Working directory saved before the dialog and put back in the finally block of Process.
        /// </summary>
        private string currentDirectory;

        #endregion Attributes
        #region Constructors

        public FolderBrowserActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        #endregion Constructors
        #region Activity parameters

        [ActivityParameter(AlternativeName = "ВыбранныйКаталог")]
        public StringWrapper SelectedPath
        {
            get;
            set;
        }
        #endregion Activity parameters

        #region Protected internal methods

        protected override void Process(IActivityParameters parameters)
        {
            currentDirectory = Directory.GetCurrentDirectory();
            try
            {
                SelectFolderDelegate openAction = new SelectFolderDelegate(SelectFolder);
                // Invoke is synchronous, so Process waits for the dialog to close before it
                // restores the directory and calls base.Process.
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, openAction);
            }
            finally
            {
                // Placed in finally so the directory is restored even if showing the dialog
                // throws.
                Directory.SetCurrentDirectory(currentDirectory);
            }
            
            base.Process(parameters);
        }

        #endregion Protected internal methods

        #region Public properties



        #endregion Public properties

        #region Private methods
        private void SelectFolder()
        {
           
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.ShowNewFolderButton = false;

            // A prior value preselects the dialog only when it names an existing directory.
            // Otherwise the dialog opens at its default.
            if (!SelectedPath.IsNull)
            {
                string fPath = SelectedPath.Value;
                if (Directory.Exists(fPath))
                {
                    folderBrowserDialog.SelectedPath = fPath;
                }

            }
                
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK && !string.IsNullOrEmpty(folderBrowserDialog.SelectedPath))
            {
                SelectedPath.Value = folderBrowserDialog.SelectedPath;
                // Clearing removes every error already in the collection, not just the ones from
                // this step.
                this.ScriptState.ErrorCollection.Clear();
                return;
            }
           
            this.ScriptState.ErrorCollection.Clear();
            // Cancel, closing the dialog and an empty selection all end here. SelectedPath keeps
            // its earlier value.
            this.ScriptState.AddError("USER_CANCEL", "");

        }
        private delegate void SelectFolderDelegate(); 
        #endregion Private methods
    }
}

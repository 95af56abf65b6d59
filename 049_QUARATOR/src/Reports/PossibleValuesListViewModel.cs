/*
 * Shows the grid of sets of possible values and drives their editing. The toolbar and the default
 * transition edit the first selected row, Add opens the same editor with ID 0, and Delete marks
 * every selected set as deleted in one transaction. Rows are identified by their T93IDLS column,
 * read through ObjectHelper.GetSubItem and converted to decimal. After a successful delete the SQL
 * collection is refilled asynchronously.
 */
using System;
using System.Collections.ObjectModel;
using QUARATOR.Activity.Core;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Collection;
using QUARATOR.ViewModel.Core;
using System.Windows.Input;
using QUARATOR.Core;
using QUARATOR.Controls;
using System.Windows.Controls;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.DataExport.Interfaces;
using QUARATOR.Common;
using QUARATOR.ReportGeneration;
using QUARATOR.TypeManager.Report;

namespace QUARATOR.Reports
{
    public class PossibleValuesListViewModel : DataGridViewModel
    {
        #region EditParameter
        /// <summary>Идентификатор выделенного вида элемента</summary>

        private decimal selectedId;
        /// <summary>
        /// Holds the ID of the row last opened by Edit; it is written only there and stays 0 until
        /// then.
        /// </summary>
        public decimal SelectedId
        {
            get { return selectedId; }
        }

        private string selectedName;
        public string SelectedName
        {
            get { return selectedName; }
            set { selectedName = value; }
        }

        private ICommand editCommand;

        /// <summary>
        /// Created on first access and cached, so bindings and the toolbar share one command
        /// instance; the Add and Delete commands follow the same pattern.
        /// </summary>
        public ICommand EditCommand
        {
            get
            {
                if (editCommand == null)
                    editCommand = new RDelegateCommand(() => Edit(), CanEdit);
                return editCommand;
            }
        }
        private void Edit()
        {
            // Only the first selected item is opened even when several rows are selected; CanEdit
            // ensures there is at least one.
            selectedId = Convert.ToDecimal(ObjectHelper.GetSubItem(SelectedItems[0], "T93IDLS"));
            EditSetOfValuesActivity activEditor = new EditSetOfValuesActivity() { SetOfValuesID = selectedId};
            activEditor.Start(new ActivityParameters(), this.Activity as IVisualActivity, "....");
        }
        private bool CanEdit()
        {
            return SelectedItems != null && SelectedItems.Count > 0;
        }
        #endregion
        #region Add
        private ICommand addCommand;

        public ICommand AddCommand
        {
            get
            {
                if (addCommand == null)
                    addCommand = new RDelegateCommand(() => AddSetOfValues(), CanAddSetOfValues);
                return addCommand;
            }
        }
        private void AddSetOfValues()
        { 

            // Uses SetOfValuesID 0 in place of a selected row's ID, so this command needs no
            // selection and is always enabled.
            EditSetOfValuesActivity activEditor = new EditSetOfValuesActivity() 
                                              {
                                                SetOfValuesID = 0
                                              };
            activEditor.Start(new ActivityParameters(), this.Activity as IVisualActivity, "....");
           
        }
        private bool CanAddSetOfValues()
        {
            return true;
        }
        #endregion
        #region Удалить
        private ICommand deleteCommand;

        public ICommand DeleteCommand
        {
            get
            {
                if (deleteCommand == null)
                    deleteCommand = new RDelegateCommand(() => Delete(), CanDelete);
                return deleteCommand;
            }
        }

        public void Delete()
        {
            // Any answer other than Yes leaves the data untouched.
            if (System.Windows.MessageBox.Show("Удалить выбранные пункты", "Внимание!", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) != System.Windows.MessageBoxResult.Yes)
                return;
            
            using (IRSaveProvider save = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // One transaction covers all selected rows, so the deletion succeeds or fails as a
                // whole.
                save.BeginTransaction(ScriptState);
                string name="";
                foreach (object item in SelectedItems)
                {
                    try
                    {
                        decimal listID=
                            Convert.ToDecimal(
                                  ObjectHelper.GetSubItem(item, "T93IDLS"));
                        
                        // Each set is loaded by its ID, flagged Deleted and saved, so removal goes
                        // through the set's own Save path.
                        SetOfValues list = new SetOfValues(listID, false);
                        list.Deleted = true;
                        list.Save(save);
                    }
                    catch (Exception e)
                    {
                        // The first failure rolls back the deletions already saved, shows the
                        // error and returns, skipping both the commit and the grid refresh.
                        save.Rollback();
                        REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка удаления  \"" + name + "\"", e));
                        return;
                    }
                }

                save.Commit();

            }
            // Runs only after a commit, refilling the grid's SQL collection so it reflects the
            // committed changes.
            SqlCollection.AsyncFill();

        }
        
        private bool CanDelete()
        {
            return SelectedItems != null && SelectedItems.Count > 0;
        }
        #endregion
        public PossibleValuesListViewModel(IVisualActivity Activity, string filterFormXaml, CYDALIXCollection sqlCollection, CydaLixReport Report)
            : base(Activity, sqlCollection, Report)
        {
            this.Title = "Список запросов для начитки возможных значений";
        }

        /// <summary>
        /// Получить панель с кнопками
        /// </summary>
        /// <returns>Стандартный набор</returns>
        protected override ObservableCollection<Object> VirtGetToolBarItems()
        {
           // The three buttons are bound to the cached Edit, Add and Delete commands, so their
           // enabled state follows CanEdit, CanAddSetOfValues and CanDelete.
           return  new ObservableCollection<object>()
            {       
                new RViewModelMenuItem { Icon = Images.Edit32X32BitmapImage, ToolTip = "Редактировать ", ItemCommand =EditCommand},   
                new RViewModelMenuItem { Icon = Images.DocNew32X32BitmapImage, ToolTip = "Добавить новый ", ItemCommand = AddCommand},
                new RViewModelMenuItem { Icon = Images.Delete32X32BitmapImage, ToolTip = "Удалить выбранные ", ItemCommand = DeleteCommand}
            };
        }


        /// <summary>
        /// The default transition reuses the Edit rule and action, so it is available whenever a
        /// row is selected.
        /// </summary>
        protected override bool CanDefaultTransitionExecute(Object param)
        {
            return CanEdit();
        }
        protected override void DefaultTransitionExecute(Object param)
        {
            Edit();
        }

        protected override void OnCloseCommand()
        {
            base.OnCloseCommand();

        }

    }
}

/*
 * View model for a data grid of general report parameters, with toolbar and context-menu commands
 * to edit, add and delete them. Editing and adding both start bank operation 1178 with a ParamID:
 * the selected row's R02PRID, or -1. Deleting reloads report -1, marks the chosen rows' parameters
 * Deleted on that instance, saves it in one transaction and refills the grid, leaving rows flagged
 * ISDEVELOPERS untouched. OK returns the first selected row's id, name, caption and type as the
 * activity result and terminates the activity.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.Collection;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Reports
{
    public class GeneralParametersViewModel : DataGridViewModel
    {
        /// <summary>
        /// Report -1, whose Parameters collection DeleteGeneralParameter edits; it is replaced by a
        /// fresh load on each deletion.
        /// </summary>
        private CydaLixReport _generalReport;
        /// <summary>
        /// Filled from the first selected row by EditParameter and OnOkCommand.
        /// </summary>
        private decimal _selectedParameterId;
        private string _selectedParameterName;
        private string _selectedParameterCaption;
        private RReportParameterType _selectedParameterType;
        public CydaLixReport GeneralReport
        {
            get
            {
                // Loaded on first use and loaded again before each deletion. Deletions mark objects in
                // this same instance before saving it.
                if (_generalReport == null)
                {
                    _generalReport = CydaLixReport.GetReport(-1);
                }

                return _generalReport;
            }
        }
       /// <summary>
       /// Read-only from outside; only EditParameter and OnOkCommand set it.
       /// </summary>
       public decimal SelectedParameterId
        {
           get
            {
                return _selectedParameterId;
            }
       }
        /// <summary>
        /// OnOkCommand overwrites this and the other settable selection properties from the first
        /// selected row.
        /// </summary>
        public string SelectedParameterName
        {
            get
            {
                return _selectedParameterName;
            }
            set
            {
                _selectedParameterName = value;
            }
        }
        public string SelectedParameterCaption
        {
            get
            {
                return _selectedParameterCaption;
            }
            set
            {
                _selectedParameterCaption = value;
            }
        }

        public RReportParameterType SelectedParameterType
        {
            get
            {
                return _selectedParameterType;
            }
            set
            {
                _selectedParameterType = value;
            }
        }
        ICommand _editParameterCommand;
        /// <summary>
        /// Created lazily and cached, so the toolbar, the context menu and the default transition
        /// share one instance.
        /// </summary>
        public ICommand EditParameterCommand
        {
            get
            {
                if (_editParameterCommand == null)
                {
                    _editParameterCommand = new RDelegateCommand(() => EditParameter(), () => CanEditParameter());
                }

                return _editParameterCommand;
            }
        }
        /// <summary>
        /// Works on the first selected row only; CanEditParameter makes sure there is one.
        /// </summary>
        private void EditParameter()
        {
            //1178 * 	Редактирование параметра
            RNamedNullableValueList parameters = new RNamedNullableValueList();
            _selectedParameterId = Convert.ToDecimal(ObjectHelper.GetSubItem(this.SelectedItems[0], "R02PRID"));
            parameters.Add(new RNamedNullableValue("ParamID", new NumberWrapper(_selectedParameterId)));
            try
            {
                // A failure to start the operation is shown to the user and not rethrown; the grid
                // is not refilled here.
                REnvironment.Current.OperationEngineHelper.StartBankOperation(1178, parameters);
            }
            catch(Exception ex)
            {
                REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка запуска операции  OPTP=\"1178\"", ex));
            }
        }
        private bool CanEditParameter()
        {
            return SelectedItems != null && SelectedItems.Count > 0;
        }
        ICommand addParameterCommand;
        public ICommand AddParameterCommand
        {
            get
            {
                if (addParameterCommand == null)
                {
                    addParameterCommand = new RDelegateCommand(() => AddParameter(), () => CanAddParameter());
                }

                return addParameterCommand;
            }
        }
        /// <summary>
        /// Starts the same operation as editing, with -1 in place of a row id.
        /// </summary>
        private void AddParameter()
        {

            //1178 * 	Редактирование параметра
            RNamedNullableValueList parameters = new RNamedNullableValueList();
            parameters.Add(new RNamedNullableValue("ParamID", new NumberWrapper(-1)));
            try
            {
                REnvironment.Current.OperationEngineHelper.StartBankOperation(1178, parameters);
            }
            catch (Exception ex)
            {
                REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка запуска операции  OPTP=\"1178\"", ex));
            }
        }
        private bool CanAddParameter()
        {
            // Adding needs no selection, so this command is always enabled.
            return true;
        }
        ICommand _deleteParametertCommand;
        public ICommand DeleteParameterCommand
        {
            get
            {
                if (_deleteParametertCommand == null)
                {
                    _deleteParametertCommand = new RDelegateCommand(() => DeleteGeneralParameter(), () => CanDeleteParameter());
                }

                return _deleteParametertCommand;
            }
        }

        /// <summary>
        /// Удаляет выбранные общие параметры
        /// </summary>
        public void DeleteGeneralParameter()
        {
            // Nothing changes unless the user confirms.
            if (MessageBox.Show("Удалить выбранные параметры?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Taken before the try, so the inner catch can roll back on it.
                IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider();

                // paramName keeps the last processed row's name for the error messages; noDel
                // gathers the names of rows that are left in place.
                string paramName = "";
                bool isDevelopers = false;
                string noDel = "";
                try
                {
                    // Loaded past the report cache, so it holds parameters added since and no
                    // deletion marks left by an earlier failed save.
                    _generalReport = new CydaLixReport(-1m);
                    _generalReport.ForEdit = true;
                    _generalReport.Load();
                    // Rows flagged ISDEVELOPERS are still checked here, because this public method
                    // does not consult CanDeleteParameter.
                    foreach (var item in SelectedItems)
                    {
                        paramName = ObjectHelper.GetSubItem(item, "R02NAME").ToString();
                        isDevelopers = Convert.ToBoolean(ObjectHelper.GetSubItem(item, "ISDEVELOPERS"));
                        if (!isDevelopers)
                        {
                            var paramId = Convert.ToDecimal(ObjectHelper.GetSubItem(item, "R02PRID"));
                            // GeneralReport returns the instance just loaded above, so the marks
                            // land on the object that is saved below.
                            RReportParameter currentParameter = GeneralReport.Parameters.FindByID(paramId);
                            currentParameter.Deleted = true;
                        }
                        else
                        {
                            noDel = noDel + paramName + "\n";
                        }
                    }


                    // All marked parameters are saved in one transaction, so any failure rolls
                    // back every deletion.
                    try
                    {
                        saveProvider.BeginTransaction(ScriptState);
                        this.GeneralReport.ForEdit = true;
                        this.GeneralReport.Save(saveProvider);
                        saveProvider.Commit();
                    }
                    catch (Exception ex)
                    {
                        saveProvider.Rollback();
                        REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка удаления параметра \"" + paramName + "\"", ex));
                    }
                    // Shown after the save attempt, whether it succeeded or not.
                    if (!string.IsNullOrEmpty(noDel))
                    {
                        MessageBox.Show(noDel, "Параметры могут быть удалены только разработчиками");
                    }
                }
                catch (Exception exOuter)
                {
                    REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка удаления параметра \"" + paramName + "\"", exOuter));
                }
                // Refills the grid after any confirmed deletion, including one whose save failed.
                SqlCollection.AsyncFill();
            }
        }

        /// <summary>
        /// Disabled with no selection, or when any selected row is flagged ISDEVELOPERS.
        /// </summary>
        private bool CanDeleteParameter()
        {
            if (SelectedItems == null || SelectedItems.Count == 0)
            {
                return false;
            }

            foreach (var item in SelectedItems)
            {
                if (Convert.ToBoolean(ObjectHelper.GetSubItem(item, "ISDEVELOPERS")))
                {
                    return false;
                }
            }

            return true;
        }
        public GeneralParametersViewModel(IVisualActivity activity, CYDALIXCollection sqlCollection, CydaLixReport report) : base(activity, sqlCollection, report)
        {
            // Makes the edit command the grid's default transition; the getter creates it on first
            // access.
            DefaultTransitionCommand = EditParameterCommand;
        }
        protected override ObservableCollection<object> VirtGetToolBarItems()
        {
            // The toolbar and the context menu bind the same three command instances, so their
            // enabled states agree.
            ObservableCollection<object> res = new ObservableCollection<object>()
            {
                new RViewModelMenuItem(){Icon = Images.Edit16X16BitmapImage, ToolTip = "Редактировать параметр", ItemCommand = EditParameterCommand},
                new RViewModelMenuItem(){Icon = Images.DocNew16X16BitmapImage, ToolTip = "Добавить новый параметр", ItemCommand = AddParameterCommand},
                new RViewModelMenuItem(){Icon = Images.Delete16X16BitmapImage, ToolTip = "Удалить выбранные параметры", ItemCommand = DeleteParameterCommand}
            };
            return res;
        }
        protected override ObservableCollection<object> VirtGetContextMenuItems()
        {
            // Same commands as the toolbar, with headers instead of tooltips and a leading
            // separator.
            ObservableCollection<object> res = new ObservableCollection<object>()
            {
                RViewModelSeparator.Empty,
                new RViewModelMenuItem(){Icon = Images.Edit16X16BitmapImage, Header = "Редактировать параметр", ItemCommand = EditParameterCommand},
                new RViewModelMenuItem(){Icon = Images.DocNew16X16BitmapImage, Header= "Добавить новый параметр", ItemCommand = AddParameterCommand},
                new RViewModelMenuItem(){Icon = Images.Delete16X16BitmapImage, Header = "Удалить выбранные параметры", ItemCommand = DeleteParameterCommand}
            };

            return res;
        }
        protected override void OnCloseCommand()
        {
            base.OnCloseCommand();
        }
        protected override void OnOkCommand()
        {
            // Reads the first selected row; OnCanOkCommand keeps this disabled without a
            // selection.
            List<Object> result = new List<Object>();
            _selectedParameterId = Convert.ToDecimal(ObjectHelper.GetSubItem(this.SelectedItems[0], "R02PRID"));
            _selectedParameterName = ObjectHelper.GetSubItem(this.SelectedItems[0], "R02NAME").ToString();
            _selectedParameterCaption = ObjectHelper.GetSubItem(this.SelectedItems[0], "R02DESC").ToString();
            // The TryParse result is ignored; on failure the out value is the enum's default.
            Enum.TryParse(ObjectHelper.GetSubItem(this.SelectedItems[0], "R02TYPE").ToString(), out _selectedParameterType);
            // Callers read the result by position: id, name, caption, type.
            result.Add(this._selectedParameterId);
            result.Add(this._selectedParameterName);
            result.Add(this._selectedParameterCaption);
            result.Add(this._selectedParameterType);
            IActivityResult activityResult = new RActivityResult(ActivityResultStatus.OK, result);
            SetResult(activityResult);
            Activity.Terminate();
        }
        protected override bool OnCanOkCommand()
        {
            return SelectedItems != null && SelectedItems.Count > 0;
        }
    }
}

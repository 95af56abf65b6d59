/*
 * View model for editing a mapping between a report's parameters and a structure's attributes. The
 * mapping object is built on first access from the ID given at construction: it is loaded for edit
 * when the ID is positive and created as new otherwise. The report and the structure are picked
 * through child selection activities over the "Reports" and "SelectStruct" lists. Their ends
 * return through OnChildModalActivityTerminate, which stores the choice on the mapping and raises
 * the matching property change. Pairs are added from the selected parameter and attribute and
 * removed by flagging. OK saves the whole mapping in one transaction.
 */
using System;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Core;
using QUARATOR.TypeManager.Mapping;
using QUARATOR.TypeManager.Report;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Business.TypeManager;
using System.Windows.Data;

namespace QUARATOR.ReportGeneration.Mapping
{
    public class REditMappingViewModel : QUARATOR.ViewModel.Core.RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Set from the view's selection. Unlike the other two selections, its setter raises no
        /// change notification.
        /// </summary>
        private RMappingItem _selectedMappingItem;
        /// <summary>
        /// Имя структуры
        /// </summary>
        public string StructName
        {
            get
            {
                // Null until a structure is chosen or loaded. The structure object is cast to
                // IName, so an object of another type would throw.
                if (Mapping.Struct != null)
                {
                    return ((IName)(Mapping.Struct)).Name;
                }
                return null;
            }
        }
        /// <summary>
        /// Короткое имя отчета
        /// </summary>
        public string ReportName
        {
            get
            {
                if (Mapping.Report != null)
                {
                    // Null until a report is chosen or loaded. The value shown is the report's
                    // short name through IReportReference.
                    return ((IReportReference)(Mapping.Report)).ShortName;
                }
                return null;
            }
        }
        /// <summary>
        /// Выбранный элемент маппинга
        /// </summary>
        public RMappingItem SelectedMappingItem
        {
            get
            {
                return _selectedMappingItem;
            }
            set
            {
                _selectedMappingItem = value;
            }
        }
        private RReportParameter _selectedReportParameter;
        /// <summary>
        /// Выбранный параметр отчета
        /// </summary>
        public RReportParameter SelectedReportParameter
        {
            get
            {
                return _selectedReportParameter;
            }
            set
            {
                _selectedReportParameter = value;
                RaisePropertyChanged(() => this.SelectedReportParameter);
            }
        }
        private IAttribute _selectedStructAttribute;
        /// <summary>
        /// Выбранный атрибут структуры
        /// </summary>
        public IAttribute SelectedStructAttribute
        {
            get
            {
                return _selectedStructAttribute;
            }
            set
            {
                _selectedStructAttribute = value;
                RaisePropertyChanged(() => this.SelectedStructAttribute);
            }
        }
        /// <summary>
        /// This stays zero with the one-argument constructor, which makes Mapping create a new
        /// record.
        /// </summary>
        private decimal _mappingId;
        private RReportStructMapping _mapping;
        private System.Windows.Input.ICommand _addMappingCommand;
        private System.Windows.Input.ICommand _DeleteMappingCommand;
        private System.Windows.Input.ICommand _setMappingReportCommand;
        private System.Windows.Input.ICommand _setMappingStructCommand;
        /// <summary>
        /// Редактируемый маппинг
        /// </summary>
        public RReportStructMapping Mapping
        {
            get
            {
                // Built once and cached, so every edit, the OK check and the save act on the same
                // instance. For example, ID 15 loads record 15 with New false, while 0 or a
                // negative ID gives a new record with New true.
                if (_mapping == null)
                {
                    if (_mappingId > 0)
                    {
                        _mapping = new RReportStructMapping(_mappingId);
                        _mapping.ForEdit = true;
                        _mapping.New = false;
                    }
                    else
                    {
                        _mapping = new RReportStructMapping(0);
                        _mapping.ForEdit = true;
                        _mapping.New = true;
                    }
                }
                return _mapping;
            }
        }
        /// <summary>
        /// команда добавить маппинг
        /// </summary>
        public System.Windows.Input.ICommand AddMappingCommand
        {
            get
            {
                if (_addMappingCommand == null)
                {
                    // Created on first read. The can-execute delegate reads the current selections
                    // each time it is evaluated.
                    _addMappingCommand = new RDelegateCommand((() => AddMapping()
                    ), (() => CanAddMapping()));
                }
                return _addMappingCommand;
            }
        }
        /// <summary>
        /// добавить маппинг
        /// </summary>
        protected virtual void AddMapping()
        {
            // Adds a pair from the two current selections. CanAddMapping returns false until both
            // are set.
            this.Mapping.AddMapping(this.SelectedReportParameter, this.SelectedStructAttribute);
        }
        /// <summary>
        /// свободен для добавления
        /// </summary>
        /// <returns></returns>
        protected virtual bool CanAddMapping()
        {
            return this.SelectedStructAttribute != null && this.SelectedReportParameter != null;
        }
        /// <summary>
        /// команда удалить маппинг
        /// </summary>
        public System.Windows.Input.ICommand DeleteMappingCommand
        {
            get
            {
                if (_DeleteMappingCommand == null)
                {
                    _DeleteMappingCommand = new RDelegateCommand((() => DeleteMapping()
                    ), (() => CanDeleteMapping()));
                }
                return _DeleteMappingCommand;
            }
        }
        /// <summary>
        /// удалить маппинг
        /// </summary>
        protected virtual void DeleteMapping()
        {
            // The item is only flagged Deleted and stays in MappingItems. The default collection
            // view is refreshed so bound lists re-read the items.
            this.SelectedMappingItem.Deleted = true;
            System.Windows.Data.CollectionViewSource.GetDefaultView(this.Mapping.MappingItems).Refresh();
        }
        /// <summary>
        /// свободен для удаления
        /// </summary>
        /// <returns></returns>
        protected virtual bool CanDeleteMapping()
        {
            return this.SelectedMappingItem != null;
        }
        /// <summary>
        /// команда выбора отчета для маппинга
        /// </summary>
        public System.Windows.Input.ICommand SetMappingReportCommand
        {
            get
            {
                if (_setMappingReportCommand == null)
                {
                    _setMappingReportCommand = new RDelegateCommand((() => SetMappingReport()
                    ), (() => CanSetMappingReport()));
                }
                return _setMappingReportCommand;
            }
        }
        /// <summary>
        /// Выбрать отчет для маппинга
        /// </summary>
        protected void SetMappingReport()
        {
            // Picking a report needs a list report with short name "Reports". Without it, an error
            // is shown and no child starts.
            if (!RReportsList.ExistShortName("Reports", -1))
            {
                REnvironment.Current.ShowExceptionMessage("Не найден отчет \"Reports\"",null);
                return;
            }
            // Открываем форму выбора отчета
            var SelActivity = new SelectObjectOnReportActivity(this.ScriptState);
            SelActivity.ReportName = new StringWrapper("Reports");
            IActivityParameters ap = new ActivityParameters();
            // Runs as a waited-for child. Its end arrives in OnChildModalActivityTerminate, which
            // tells the two selections apart by the ReportName set here.
            this.StartChildActivityWithWait(SelActivity, "Выбор отчета", ap);
        }
        /// <summary>
        /// свободен для выбора отчета
        /// </summary>
        /// <returns></returns>
        protected bool CanSetMappingReport()
        {
            // Always available: a missing list report is reported when the command runs, not by
            // disabling it.
            return true;
        }
        /// <summary>
        /// команда выбора структуры для маппинга
        /// </summary>
        public System.Windows.Input.ICommand SetMappingStructCommand
        {
            get
            {
                if (_setMappingStructCommand == null)
                {
                    _setMappingStructCommand = new RDelegateCommand((() => SetMappingStruct()
                    ), (() => CanSetMappingStruct()));
                }
                return _setMappingStructCommand;
            }
        }
        /// <summary>
        /// Выбрать структуру для маппинга
        /// </summary>
        protected void SetMappingStruct()
        {
            // Same pattern as SetMappingReport over the "SelectStruct" list. Any child whose
            // ReportName is not "Reports" is treated as this selection when it ends.
            if (!RReportsList.ExistShortName("SelectStruct", -1))
            {
                REnvironment.Current.ShowExceptionMessage("Не найден отчет \"SelectStruct\"",null);
                return;
            }
            var SelActivity = new SelectObjectOnReportActivity(this.ScriptState);
            SelActivity.ReportName = new StringWrapper("SelectStruct");
            IActivityParameters ap = new ActivityParameters();
            this.StartChildActivityWithWait(SelActivity, "Выбор структуры", ap);
        }
        /// <summary>
        /// можно выбрать структуру
        /// </summary>
        /// <returns></returns>
        protected bool CanSetMappingStruct()
        {
            return true;
        }
        /// <summary>
        /// Метод обработки завершения активности выбора отчета или структуры
        /// </summary>
        /// <param name="activity"></param>
        protected override void OnChildModalActivityTerminate(IActivity activity)
        {
            var SelActivity = activity as SelectObjectOnReportActivity;
            // Children of another type, or without a ReportName, are ignored.
            if (SelActivity != null && SelActivity.ReportName != null)
            {
                if (SelActivity.ReportName.Value == "Reports")
                {
                    try
                    {
                        // The selected value is resolved to a report. An unknown one throws before
                        // the assignment, so Mapping.Report stays unchanged and an error is shown.
                        Mapping.Report = CydaLixReport.GetReport(SelActivity.IdSelectedObject.Value);
                        RaisePropertyChanged(() => ReportName);
                    }
                    catch (RReportNotFoundException)
                    {
                        QUARATOR.Common.REnvironment.Current.ShowExceptionMessage("не найден отчет ID =\"" + SelActivity.IdSelectedObject.Value + "\"", null);
                    }
                }
                else
                {
                    try
                    {
                        // The selected value must convert to Int64. A conversion failure, or any
                        // exception from setting StructId, shows an error. On success the
                        // attribute selection is cleared, since it was chosen from the structure
                        // being replaced.
                        Mapping.StructId = Convert.ToInt64(SelActivity.IdSelectedObject.Value);
                        SelectedStructAttribute = null;
                        RaisePropertyChanged(() => this.StructName);
                    }
                    catch (Exception)
                    {
                        QUARATOR.Common.REnvironment.Current.ShowExceptionMessage("не найденa структура  ID =\"" + SelActivity.IdSelectedObject.Value + "\"", null);
                    }
                }
            }
        }
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="activity">activity</param>
        public REditMappingViewModel(IActivity activity)
            : base(activity)
        {
        }
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="activity">activity</param>
        /// <param name="mappingId">идентификатор маппинга</param>
        public REditMappingViewModel(IActivity activity, decimal mappingId)
            : base(activity)
        {
            // Only stores the ID; the record is loaded on the first read of Mapping.
            _mappingId = mappingId;
        }

        protected override bool OnCanOkCommand()
        {
            // OK is available only while the mapping reports unsaved changes.
            return Mapping.NeedToSave;
        }
        protected override void OnOkCommand()
        {
            QUARATOR.Common.IRSaveProvider prov = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider();
            prov.BeginTransaction(this.ScriptState);
            try
            {
                Mapping.Save(prov);
                prov.Commit();
            }
            catch (Exception e)
            {
                // After an exception, the answer from ShowErrors decides the outcome: true commits
                // whatever the save wrote before failing, false rolls it back.
                if (this.ShowErrors(e))
                    prov.Commit();
                else
                    prov.Rollback();
            }
        }
    }
}

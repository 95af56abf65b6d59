/*
 * Backs the journal grid of typical operation documents with commands that act on the selected
 * rows: edit, create, delete, save to XML, load from XML and run a linked report. Each command is
 * built on first access and cached, pairing an action with a can-execute check. Most checks depend
 * on how many rows are selected or on CanExecuteSimpleTransition. The actions read column values
 * from the selected rows through ObjectHelper.GetSubItem. They then hand those values to a
 * separate activity started with an ActivityParameters list, or to the operation engine.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Interfaces;
using QUARATOR.Utility;

namespace QUARATOR.Financial.DALDAVEL.EditOperationDocument
{
    /// <summary>
    /// Модель представления для журнала типовых операционных документов
    /// </summary>
    public class OperDocListViewModel : DataGridViewModel
    {

        /// <summary>
        /// filterFormXaml is accepted here, but only the activity, SQL collection and report are
        /// passed to the base class.
        /// </summary>
        public OperDocListViewModel(RBasePhaseActivity Activity, string filterFormXaml, CYDALIXCollection sqlCollection, QUARATOR.Business.TypeManager.Report.CydaLixReport Report)
            : base(Activity, sqlCollection, Report)
        {

        }

        #region Редактировать типовой документ
        private ICommand _editOperDocCommand;
        /// <summary>
        /// Команда - редактировать типовой документ
        /// </summary>
        public ICommand EditOperDocCommand
        {
            get
            {
                if (this._editOperDocCommand == null)
                {
                    // The command passes its parameter to both delegates, and CanEditOPerDoc keeps
                    // it disabled unless exactly one row is selected.
                    this._editOperDocCommand = new RDelegateCommand(p => EditOperDoc(p), p => CanEditOPerDoc(p));
                }
                return this._editOperDocCommand;
            }
        }

        /// <summary>
        /// Редактировать типовой документ операции
        /// </summary>
        /// <param name="par"></param>
        public void EditOperDoc(object par)
        {
            // The check is repeated, so a direct call with zero rows or several rows selected does
            // nothing.
            if (CanEditOPerDoc(par))
            {
                // When the row has no T61FHTP value, the id stays 0. Otherwise the value is
                // converted, so a cell holding 123 gives 123m, which is passed to the editor as
                // ИдентификаторДокумента.
                decimal id = 0;
                var value = ObjectHelper.GetSubItem(SelectedItems[0], "T61FHTP");
                if (value != null)
                {
                    id = Convert.ToDecimal(value);
                }

                OperationDocumentAtivity OperEdit = new OperationDocumentAtivity(ScriptState);
                ActivityParameters param = new ActivityParameters();
                param.Add(new RNamedNullableValue("ИдентификаторДокумента", new QUARATOR.Core.NumberWrapper(id)));
                OperEdit.Terminated += this.rep_Terminated;
                OperEdit.Start(param);
            }
        }
        private void rep_Terminated(IActivity sender)
        {
        }

        /// <summary>
        /// The parameter is ignored, and only the selection count decides.
        /// </summary>
        private bool CanEditOPerDoc(object par)
        {
            return SelectedItems != null && SelectedItems.Count == 1;
        }
        #endregion

        #region Создать новый типовой операционный документ
        private ICommand createReportCommand;
        /// <summary>
        /// Создать типовой операционный документ
        /// </summary>
        public ICommand CreateOperDocCommand
        {
            get
            {
                if (this.createReportCommand == null)
                {
                    this.createReportCommand = new RDelegateCommand(() => CreateOperDoc(), () => CanCreateOperDoc());
                }
                return this.createReportCommand;
            }
        }
        /// <summary>
        /// Создать новый типовой операционный документ
        /// </summary>
        public void CreateOperDoc()
        {
            OperationDocumentAtivity OperEdit = new OperationDocumentAtivity(ScriptState);
            ActivityParameters param = new ActivityParameters();
            // This uses the same parameter name as editing, but the NumberWrapper is built with no
            // argument, while the edit path always passes a number.
            param.Add(new RNamedNullableValue("ИдентификаторДокумента", new QUARATOR.Core.NumberWrapper()));
            OperEdit.Terminated += this.rep_Terminated;
            OperEdit.Start(param);
        }
        private bool CanCreateOperDoc()
        {
            return true;
        }
        #endregion

        #region Удаление документов
        private ICommand deleteCommand;
        /// <summary>
        /// Команда - удалить документы
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                if (this.deleteCommand == null)
                {
                    this.deleteCommand = new RDelegateCommand(() => Delete(), () => CanDelete());
                }
                return this.deleteCommand;
            }
        }


        public void Delete()
        {
            List<Decimal> ids = new List<decimal>();

            // Without an ID column name there is nowhere to read IDs from, so an error naming the
            // report is shown and nothing is deleted.
            if (string.IsNullOrWhiteSpace(this.SqlCollection.ObjectIDColumnName))
            {
                REnvironment.Current.ShowExceptionMessage(string.Format("В отчете '{0}' Не определена колонка ID объекта", ((DataGridActivity)Activity).ReportName), null);
                return;
            }
            foreach (var selectedItem in SelectedItems)
            {
                // A row whose value cannot be converted is reported and left out. The remaining
                // IDs still go to the delete activity, so one bad row does not block deleting the
                // others.
                try
                {
                    ids.Add(Convert.ToDecimal(ObjectHelper.GetSubItem(selectedItem, this.SqlCollection.ObjectIDColumnName)));
                }
                catch (Exception)
                {
                    REnvironment.Current.ShowExceptionMessage(string.Format("В отчете '{0}' Не удалось преобразовать значение колонки {1} в ID объекта", ((DataGridActivity)Activity).ReportName, this.SqlCollection.ObjectIDColumnName), null);
                }
            }
            // All IDs are gathered first and handed over in one batch through Selection before the
            // activity starts.
            QUARATOR.Activity.TypeManager.DeleteOperDocActivity deleteOperDocAct = new QUARATOR.Activity.TypeManager.DeleteOperDocActivity(this.ScriptState);
            deleteOperDocAct.Selection.AddRange(ids);
            deleteOperDocAct.Start(new ActivityParameters());
        }

        private bool CanDelete()
        {
            // This is enabled only when the DELETE transition is allowed, and the number of
            // selected rows is not checked.
            if (CanExecuteSimpleTransition("DELETE"))
            {
                return true;
            }
            return false;
        }

        #endregion

        #region Создать объект
        private ICommand _createNewCommand;
        /// <summary>
        /// Команда - создать объект
        /// </summary>
        public ICommand CreateNewCommand
        {
            get
            {
                if (this._createNewCommand == null)
                {
                    this._createNewCommand = new RDelegateCommand(() => CreateNew(), () => CanCreateNew());
                }
                return this._createNewCommand;
            }
        }
        /// <summary>
        /// Создать новый объект
        /// </summary>
        public void CreateNew()
        {
        }
        private bool CanCreateNew()
        {
            return true;
        }
        #endregion

        #region Создать объект по образцу
        private ICommand _createWithCopyCommand;
        /// <summary>
        /// Команда - создать объект по образцу
        /// </summary>
        public ICommand CreateWithCopyCommand
        {
            get
            {
                if (this._createWithCopyCommand == null)
                {
                    this._createWithCopyCommand = new RDelegateCommand(() => CreateWithCopy(), () => CanCreateWithCopy());
                }
                return this._createWithCopyCommand;
            }
        }
        /// <summary>
        /// Создать новый объект по образцу
        /// </summary>
        public void CreateWithCopy()
        {
            System.Windows.MessageBox.Show("не реализовано");
        }
        private bool CanCreateWithCopy()
        {
            // This requires both the COPY transition and exactly one selected row.
            return CanExecuteSimpleTransition("COPY") && SelectedItems != null && SelectedItems.Count == 1;
        }
        #endregion

        #region Сохранить в XML
        private ICommand saveToXmlCommand;
        /// <summary>
        /// Команда - сохранить в xml
        /// </summary>
        public ICommand SaveToXmlCommand
        {
            get
            {
                if (this.saveToXmlCommand == null)
                {
                    this.saveToXmlCommand = new RDelegateCommand(() => SaveToXml(), () => CanSaveToXml());
                }
                return this.saveToXmlCommand;
            }
        }
        /// <summary>
        /// Сохранить в XML
        /// </summary>
        public void SaveToXml()
        {
          // Every selected row adds its T61FHTP value to one export activity, which is started
          // once after the loop.
          QUARATOR.Activity.TypeManager.OperDocToXMLActivity saveToXmlActivity = new QUARATOR.Activity.TypeManager.OperDocToXMLActivity(ScriptState);
              foreach (var selectedItem in SelectedItems)
                {

                    saveToXmlActivity.Selection.Add(Convert.ToDecimal(ObjectHelper.GetSubItem(selectedItem, "T61FHTP")));
              }
              saveToXmlActivity.Start(new ActivityParameters());
        }
        private bool CanSaveToXml()
        {
            // At least one row must be selected here, whereas edit and run need exactly one.
            return SelectedItems != null && SelectedItems.Count > 0;
        }
        #endregion

        #region загрузить из XML
        private ICommand loadFromXmlCommand;
        /// <summary>
        /// Команда - загрузить данные от ком файл из XML документа
        /// </summary>
        public ICommand LoadFromXmlCommand
        {
            get
            {
                if (this.loadFromXmlCommand == null)
                {
                    this.loadFromXmlCommand = new RDelegateCommand(() => LoadFromXml(), () => CanLoadFromXml());
                }
                return this.loadFromXmlCommand;
            }
        }

        public void LoadFromXml()
        {
            // Starts the bank operation with code 1510 and an empty parameter list. If starting
            // fails, the error is wrapped in an exception naming that code and shown, and the
            // method returns.
            RNamedNullableValueList parameters = new RNamedNullableValueList();
            try
            {
                REnvironment.Current.OperationEngineHelper.StartBankOperation(1510m, parameters);
            }
            catch (Exception ex)
            {
                REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка запуска операции  OPTP=\"1510\"", ex));
                return;
            }
        }

        private bool CanLoadFromXml()
        {
            return true;
        }
        #endregion

        #region Выполнить - выполнить отчет
        private ICommand runCommand;
        /// <summary>
        /// Команда - выполнить отчет
        /// </summary>
        public ICommand RunCommand
        {
            get
            {
                if (this.runCommand == null)
                {
                    this.runCommand = new RDelegateCommand(() => ExecuteReport(), () => CanRun());
                }
                return this.runCommand;
            }
        }

        public void ExecuteReport()
        {
            // Reading index 0 relies on CanRun having required exactly one selected row. When
            // R04RNSM is null nothing runs. Otherwise the report is looked up for its name and run
            // with the column value passed as a string.
            var r04rnsm = ObjectHelper.GetSubItem(SelectedItems[0], "R04RNSM");
            if (r04rnsm != null)
            {
                var reportName = QUARATOR.Business.TypeManager.Report.CydaLixReport.GetReport(r04rnsm).Name;
                RReportTransitionService.RunReportOperation(r04rnsm.ToString(), "", true, reportName);
            }
        }

        private bool CanRun()
        {
            // This uses the same one-row rule as editing.
            return this.SelectedItems != null && this.SelectedItems.Count == 1;
        }
        #endregion

    }
}

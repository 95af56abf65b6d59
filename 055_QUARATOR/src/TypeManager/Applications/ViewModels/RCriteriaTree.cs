/*
 * Backs the screen for editing one schedule task. RCriteriaTree wraps the task's criteria report
 * and condition tree for the condition builder, and offers a single result object.
 * ScheduleTaskEditViewModel gets the task once, either newly created or loaded from the first
 * operation document, and subscribes to its PropertyChanged. Task changes clear the cached time
 * strings or the criteria tree, which are rebuilt on the next read. IsCreateNew must be set before
 * ScheduleTask is first read, because that read decides once whether to create or load. OK asks
 * whether to save unsaved changes, saves in a transaction and closes only if nothing failed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

using QUARATOR.Activity.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.TypeManager.Common;
using QUARATOR.TypeManager.ConditionTree;
using QUARATOR.ViewModel.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.TypeManager.Documents;
using QUARATOR.Core.Plugin;
using QUARATOR.HtmlModel.Core;
using QUARATOR.TypeManager.Applications;
using QUARATOR.View.Activity;
using System.Collections;
using QUARATOR.Unity.Core;
using QUARATOR.Core.Collections;
using QUARATOR.View.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Security;
using QUARATOR.Application;
using QUARATOR.Business.ScheduleTask;
using QUARATOR.Interfaces;
using QUARATOR.RayActivity.Main.Modal;
using QUARATOR.ReportGeneration;
using QUARATOR.Business.ProgrammSettings;
using QUARATOR.Core.Collections.Keys;

namespace QUARATOR.TypeManager.Applications.ViewModels
{
  /// <summary>
  /// A result entry built in memory and flagged New, so it is not treated as a stored object.
  /// </summary>
  public class RCriteriaTreeResult : RObject {
    internal RCriteriaTreeResult(decimal id, string name) 
      : base(id, name) {
      New = true;
    }
  }
	/// <summary>
	/// Supplies the condition builder with the report's variables, the caller's result list as the
	/// choosable objects, and the tree to edit.
	/// </summary>
	public class RCriteriaTree : IConditionBuilderDataProvider {
		private RConditionTree tree;
    private CydaLixReport report;

    /// <summary>
    /// Variables are derived from the criteria report, so the tree can only reference values that
    /// report describes.
    /// </summary>
    private RVariableDescriptionCollection variables;
    /// <summary>
    /// Holds the caller's list instance, so later changes to that list show up in AvailableObjects.
    /// </summary>
    private List<IBDObjectReference> result;

		/// <summary>
		/// An existing tree is loaded before Init. A new tree goes straight to Init, which gets the
		/// variables, the result list, the owner and 1.
		/// </summary>
		public RCriteriaTree(IObject owner, CydaLixReport report, RConditionTree tree, List<IBDObjectReference> result) {
			this.tree = tree;
      this.report = report;
      this.variables = new RVariableDescriptionCollection(this.report);
      this.result = result;

      if(this.tree != null && !this.tree.New)
        this.tree.Load();

      this.tree.Init(this.variables, null, result, owner, 1);
		}

		public System.Collections.Generic.ICollection<IFunctionDescription> AvailableFunctions {
			// No functions are offered to the builder.
			get { return null; }
		}

		public System.Collections.Generic.ICollection<IBDObjectReference> AvailableObjects {
			get { return this.result; }
		}

		public System.Collections.Generic.ICollection<IVariableDescription> AvailableVariables {
			get { return this.variables; }
		}

		public IConditionTree ConditionTree {
			get { return this.tree; }
		}

		/// <summary>
		/// Together with MinObjectCount this allows zero or one result object, which fits the
		/// one-entry list that Criterias builds.
		/// </summary>
		public int? MaxObjectCount {
			get { return 1; }
		}

		public int MinObjectCount {
			get { return 0; }
		}
	}

  /// <summary>
  /// Starts with IsCreateNew and IsEditMode false. Both must be set before the first read of
  /// ScheduleTask or OnCanOkCommand to take effect.
  /// </summary>
  internal class ScheduleTaskEditViewModel : RBaseEditablePhaseViewModel {
    public ScheduleTaskEditViewModel(IActivity activity)
      : base(activity) {
      this.IsCreateNew = false;
      this.IsEditMode = false;
    }
    /// <summary>
    /// Unsubscribes from the task before the base close, so later task changes no longer call back
    /// into this closed view model.
    /// </summary>
    protected override void OnClose() {

      if (this.objScheduleTask != null)
        this.objScheduleTask.PropertyChanged -= objScheduleTask_PropertyChanged;

      base.OnClose();
    }
    private ICommand objScheduleTaskParametersCloseCommand;
    public ICommand ScheduleTaskParametersCloseCommand {
      get {
        // Created on first read and reused, so bindings always see the same command instance.
        if (this.objScheduleTaskParametersCloseCommand == null) {
          this.objScheduleTaskParametersCloseCommand = new RDelegateCommand(ScheduleTaskParametersCloseCommand_Handler);
        }
        return this.objScheduleTaskParametersCloseCommand;
      }
    }
    private ICommand objScheduleTaskParametersCommand;
    public ICommand ScheduleTaskParametersCommand {
      get {
        if (this.objScheduleTaskParametersCommand == null) {
          this.objScheduleTaskParametersCommand = new RDelegateCommand(ScheduleTaskParametersCommand_Handler);
        }
        return this.objScheduleTaskParametersCommand;
      }
    }
    private RCriteriaTree objCriterias;
    /// <summary>
    /// Built lazily and only when the task has a CriteriaReport; otherwise it returns null on every
    /// read. After the handler clears it, the next read rebuilds it from the task's current report
    /// and tree.
    /// </summary>
    public RCriteriaTree Criterias {
      get {
        if (this.objCriterias == null && this.ScheduleTask.CriteriaReport != null) {
          List<IBDObjectReference> lstResult = new List<IBDObjectReference>();
          // The only result the tree can yield, with id 1.
          lstResult.Add(new RCriteriaTreeResult(1, "Запускать"));
          this.objCriterias = new RCriteriaTree(this.ScheduleTask, this.ScheduleTask.CriteriaReport, this.ScheduleTask.CriteriaTree, lstResult);
        }
        return this.objCriterias;
      }
      private set {
        this.objCriterias = value;
        // The setter is used only to drop the cached tree and tell the view to read it again.
        this.RaisePropertyChanged<RCriteriaTree>(() => Criterias);
      }
    }
    public ITypicalOperation ReportSelector {
      get {
        // Looked up again on every read; nothing is cached here.
        return RTypicalOperation.GetOperation(TypicalOperationSystemName.REPORTS_LIST_FOR_CHOOSE);

      }
    }
    
    private RNamedNullableValueListBase objReportSelectorOperationParameterList;
    public RNamedNullableValueListBase ReportSelectorOperationParameterList {
      get {
        // Built once on first read and reused afterwards. The number values are passed to the
        // report selector unchanged.
        if (this.objReportSelectorOperationParameterList == null) {
          this.objReportSelectorOperationParameterList = new RNamedNullableValueList();
          RNamedNullableValue param;
          param = new RNamedNullableValue("IsShowFilter", new NumberWrapper(0));
          this.objReportSelectorOperationParameterList.Add(param);
          param = new RNamedNullableValue("ReportTypes", new NumberWrapper(11));
          this.objReportSelectorOperationParameterList.Add(param);
        }
        return this.objReportSelectorOperationParameterList;
      }
      private set {
        this.objReportSelectorOperationParameterList = value;
        this.RaisePropertyChanged<RNamedNullableValueListBase>(() => ReportSelectorOperationParameterList);
      }
    }

    public ITypicalOperation DepartmentSelector {
      get {
        return RTypicalOperation.GetOperation(TypicalOperationSystemName.DEPARTMENT_LIST);

      }
    }
    private RNamedNullableValueListBase objDepartmentSelectorOperationParameterList;
    public RNamedNullableValueListBase DepartmentSelectorOperationParameterList {
      get {
        if (this.objDepartmentSelectorOperationParameterList == null) {
          this.objDepartmentSelectorOperationParameterList = new RNamedNullableValueList();
          RNamedNullableValue param;
          param = new RNamedNullableValue("SelectObject", new NumberWrapper(1));
          this.objDepartmentSelectorOperationParameterList.Add(param);
          param = new RNamedNullableValue("ShowFilter", new NumberWrapper(0));
          this.objDepartmentSelectorOperationParameterList.Add(param);
          param = new RNamedNullableValue("StateId", new NumberWrapper(1));
          this.objDepartmentSelectorOperationParameterList.Add(param);
        }
        return this.objDepartmentSelectorOperationParameterList;
      }
      private set {
        this.objWorkplaceSelectorOperationParameterList = value;
        this.RaisePropertyChanged<RNamedNullableValueListBase>(() => DepartmentSelectorOperationParameterList);
      }
    }
    public ITypicalOperation WorkplaceSelector {
      get {
        return RTypicalOperation.GetOperation(TypicalOperationSystemName.WorkplaceSelector);

      }
    }
    private RNamedNullableValueListBase objWorkplaceSelectorOperationParameterList;
    public RNamedNullableValueListBase WorkplaceSelectorOperationParameterList {
      get {
        // Built once with three named values, in the same lazy way as the other selector lists.
        if (this.objWorkplaceSelectorOperationParameterList == null) {
          this.objWorkplaceSelectorOperationParameterList = new RNamedNullableValueList();
          RNamedNullableValue param;
          param = new RNamedNullableValue("ВыбиратьОбъект", new NumberWrapper(1));
          this.objWorkplaceSelectorOperationParameterList.Add(param);
          param = new RNamedNullableValue("Показывать фильтр", new NumberWrapper(0));
          this.objWorkplaceSelectorOperationParameterList.Add(param);
          param = new RNamedNullableValue("Состояние", new NumberWrapper(1));
          this.objWorkplaceSelectorOperationParameterList.Add(param);
        }
        return this.objWorkplaceSelectorOperationParameterList;
      }
      private set {
        this.objWorkplaceSelectorOperationParameterList = value;
        this.RaisePropertyChanged<RNamedNullableValueListBase>(() => WorkplaceSelectorOperationParameterList);
      }
    }
    public ITypicalOperation OperatorSelector {
      get {
        return RTypicalOperation.GetOperation(TypicalOperationSystemName.OperatorSelector);

      }
    }
    private RNamedNullableValueListBase objOperatorSelectorOperationParameterList;
    public RNamedNullableValueListBase OperatorSelectorOperationParameterList {
      get {
        if (this.objOperatorSelectorOperationParameterList == null) {
          this.objOperatorSelectorOperationParameterList = new RNamedNullableValueList();
          RNamedNullableValue param;
          param = new RNamedNullableValue("ВыбиратьОбъект", new NumberWrapper(1));
          this.objOperatorSelectorOperationParameterList.Add(param);
          param = new RNamedNullableValue("ПоказыватьФильтр", new NumberWrapper(0));
          this.objOperatorSelectorOperationParameterList.Add(param);
          // The employee types go in as one comma-separated string, not as a list.
          param = new RNamedNullableValue("ТипСотрудника", new StringWrapper("0,1,3,4"));
          this.objOperatorSelectorOperationParameterList.Add(param);
          param = new RNamedNullableValue("Состояние", new NumberWrapper(1));
          this.objOperatorSelectorOperationParameterList.Add(param);
        }
        return this.objOperatorSelectorOperationParameterList;
      }
      private set {
        this.objOperatorSelectorOperationParameterList = value;
        this.RaisePropertyChanged<RNamedNullableValueListBase>(() => OperatorSelectorOperationParameterList);
      }
    }
    private bool? bIsEnabled;
    public bool IsEnabled {
      get {
        // A null backing field means it has never been set; the first read turns it into true.
        if (this.bIsEnabled == null)
          this.bIsEnabled = true;
        return (bool)bIsEnabled;
      }
      set {
        bIsEnabled = value;
        this.RaisePropertyChanged(() => IsEnabled);
      }
    }
    private IMessageBoxService objMessageBoxService;
    /// <summary>
    /// Resolved once. If resolution fails, error U0001 is recorded with the requested type name,
    /// the activity is terminated and null is returned.
    /// </summary>
    private IMessageBoxService MessageBoxService {
      get {
        if (this.objMessageBoxService == null) {
          try {
            this.objMessageBoxService = ServiceLocator.Instance.Resolve<IMessageBoxService>();
          }
          catch (ResolutionFailedException expt) {
            this.ScriptState.AddError("U0001", expt.RequestedTypeName);
            this.Activity.Terminate();
          }
        }
        return this.objMessageBoxService;
      }
    }
    private bool bIsEditMode;
    public bool IsEditMode {
      get {
        return this.bIsEditMode;
      }

      set {
        this.bIsEditMode = value;
        this.RaisePropertyChanged("IsEditMode");
      }
    }

    private bool bIsNeedShowScheduleTaskParameters;
    public bool IsNeedShowScheduleTaskParameters {
      get {
        return this.bIsNeedShowScheduleTaskParameters;
      }
      set {
        this.bIsNeedShowScheduleTaskParameters = value;
        this.RaisePropertyChanged("IsNeedShowScheduleTaskParameters");
      }
    }

    private bool bIsCreateNew;
    public bool IsCreateNew {
      get {
        return this.bIsCreateNew;
      }
      set {
        this.bIsCreateNew = value;
        this.RaisePropertyChanged("IsCreateNew");
      }
    }
    private RScheduleTask objScheduleTask;
    public RScheduleTask ScheduleTask{
      get {
        // Created or loaded only on the first read, so the PropertyChanged subscription below
        // happens exactly once per instance.
        if (this.objScheduleTask == null) {
          if (this.IsCreateNew) {
            this.objScheduleTask = new RScheduleTask();
            this.objScheduleTask.Create();
          }
          else {
            // The existing task is identified by the primary object ID and type ID of the first
            // operation document.
            this.objScheduleTask = RBusinessObjectFactory.Current.GetObject(
          this.ScriptState.OperationDocuments[0].PrimaryObjectID, this.ScriptState.OperationDocuments[0].PrimaryObjectTypeID) as RScheduleTask;
            this.objScheduleTask.Load();
          }
          this.objScheduleTask.PropertyChanged += objScheduleTask_PropertyChanged;

        }
        return this.objScheduleTask;
      }
    }

      /// <summary>
      /// Clearing the cached string makes the next read reformat the time from the task. A change
      /// of criteria report or tree throws away the criteria wrapper so it can be rebuilt.
      /// </summary>
      private void objScheduleTask_PropertyChanged(object sender, PropertyChangedEventArgs e) {
        if (e.PropertyName == "LastWorkTime") {
          this.sLastWorkTime = null;
          this.RaisePropertyChanged("LastWorkTime");
        }
        else if (e.PropertyName == "NextWorkTime") {
          this.sNextWorkTime = null;
          this.RaisePropertyChanged("NextWorkTime");
        }
        else if (e.PropertyName == "CriteriaReport" || e.PropertyName == "CriteriaTree") {
          this.Criterias = null;
        }
      }

    private string sLastWorkTime;
    /// <summary>
    /// Null in the field means not yet computed, and an empty string means the task has no time.
    /// For example, a null LastWorkTime caches an empty string, which is kept until the handler
    /// resets the field.
    /// </summary>
    public string LastWorkTime {
      get {
        if (sLastWorkTime == null) {
          if (this.ScheduleTask.LastWorkTime == null) {
            this.sLastWorkTime = string.Empty;
          }
          else {
            this.sLastWorkTime = this.ScheduleTask.LastWorkTime.Value.ToString();
          }
        }
        return this.sLastWorkTime;
      }
    }

    private string sNextWorkTime;
    public string NextWorkTime {
      get {
        if (sNextWorkTime == null) {
          if (this.ScheduleTask.NextWorkTime == null) {
            this.sNextWorkTime = string.Empty;
          }
          else {
            this.sNextWorkTime = this.ScheduleTask.NextWorkTime.Value.ToString();
          }
        }
        return this.sNextWorkTime;
      }
    }

    private IStateCollection objStates;
    public IStateCollection States {

      get {
        // Built once from the task type's application states, leaving out any state marked start
        // or finish.
        if (this.objStates == null) {
          IType iType = this.ScheduleTask.MetadataObject;

          this.objStates = new RStateCollection();
          foreach (IState st in iType.ApplicationStates) {
            if (!st.IsFinish && !st.IsStart) {
              this.objStates.Add(st);
            }
          }
        }
        return this.objStates;
      }
    }

    public RStandardCollection TypicalScheduleTasks {
      get { return RScheduleTask.TypicalScheduleTasks; }

    }

    /// <summary>
    /// Not stored; it is derived each time by looking up the report's ShortName in the typical
    /// tasks. Setting a non-null item replaces the task's report by the item's StringID. Setting
    /// null leaves the report as it is but still raises the change.
    /// </summary>
    [RValidateProperty]
    public RStandardCollectionItem SelectedTypicalScheduleTask {
      get {
        if (this.ScheduleTask != null && this.ScheduleTask.Report != null) {
          return this.TypicalScheduleTasks.FindByID(this.ScheduleTask.Report.ShortName);
        }
        return null;
      }
      set {
        if (value != null) {
          this.ScheduleTask.Report = CydaLixReport.GetReport(value.StringID);
        }
        this.RaisePropertyChanged("SelectedTypicalScheduleTask");

      }
    }

    private void ScheduleTaskParametersCommand_Handler() {
      this.IsNeedShowScheduleTaskParameters = true;
    }
    private void ScheduleTaskParametersCloseCommand_Handler() {
      this.IsNeedShowScheduleTaskParameters = false;
    }

    protected override void OnCloseCommand() {
      // Clears the collected errors so they do not carry over when the screen closes.
      this.ScriptState.ErrorCollection.Clear();
      base.OnCloseCommand();
    }


    protected override void OnValidate() {
      // Adds L1900 when no report is chosen, before the base validation runs.
      if (this.ScheduleTask.Report == null) {
        this.SetError("L1900", "Не выбрано типовое регламентное назначение");
      } 
      base.OnValidate();
    }

    /// <summary>
    /// Without unsaved changes bSave stays true and the base OK runs. Answering No keeps the screen
    /// open. Answering Yes saves inside a transaction. On any exception the errors are shown, an
    /// active transaction is rolled back and the screen stays open.
    /// </summary>
    protected override void OnOkCommand() {
      bool bSave = true;
      if (this.ScheduleTask.NeedToSave) {
        MessageBoxServiceResult res = this.MessageBoxService.Show("Сохранить регламентное задание?", "Внимание",
        MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question);
        if (res == MessageBoxServiceResult.Yes) {
          using (IRSaveProvider sProvider = REnvironment.Current.SaveProviderPool.GetProvider()) {
            try {
              sProvider.BeginTransaction(this.ScriptState);
              this.ScheduleTask.Save(sProvider);
              sProvider.Commit();
            }
            catch (Exception expt) {
              // The error collection is built from the exception before the rollback, which may
              // itself run provider code.
              RErrorCollection errColl = new RErrorCollection(expt);

              if (sProvider.IsTransactionActive) {
                sProvider.Rollback();
              }
              this.ShowErrors(errColl);
              bSave = false;
            }
          }
        }
        else {
          bSave = false;
        }
      }
      if (bSave) {
        base.OnOkCommand();
      }
    }
      
    protected override bool OnCanOkCommand() {
   
      // Disabled when the state id is 3, when not in edit mode, or when creating a new task whose
      // state id is not 0. For example, with edit mode on, state 0 and a new task, the result is
      // NeedToSave.
      if (this.ScheduleTask.State.ApplicationStateID == 3 || !this.IsEditMode || (this.ScheduleTask.State.ApplicationStateID != 0 && this.IsCreateNew)) {
        return false;
      }
      else {
        return this.ScheduleTask.NeedToSave;
      }
    }

    protected override IErrorCollection VirtCheckValue(string propName, object propValue) {
      IErrorCollection errColl = base.VirtCheckValue(propName, propValue);

      // The property name is compared case-insensitively. The error is added to whatever the base
      // check already returned.
      if (string.Compare(propName, "SelectedTypicalScheduleTask", true) == 0 && this.SelectedTypicalScheduleTask == null) {
        errColl.Add(new RError("TEXT", "Не выбрано типовое регламентное задание"));
      }
      return errColl;
    }

  }
}

/*
 * Serves the attribute value viewer screen. The constructor flattens the activity's parameter list
 * into two parallel lists, Objects and Filters. Their indexes match each parameter's ObjectIndex
 * and the view's Objects[i] and Filters[i] bindings. Closing asks whether to save when editing has
 * left changes. Saving writes each changed object after loading its filter attribute IDs into the
 * provider's validation list.
 */
namespace QUARATOR.ViewModel.Core
{
  internal class RAttributeValueViewerViewModel : QUARATOR.ViewModel.Core.RBaseEditablePhaseViewModel
{
    private System.Collections.Generic.IList<QUARATOR.Business.Core.IObject> m_Objects;
    private System.Collections.Generic.IList<string> m_Filters;
    /// <summary>
    /// Each filter becomes a comma-joined string of attribute IDs, so attributes with IDs 12 and 40
    /// give "12,40". A parameter without filters adds an empty string, so Filters keeps one entry
    /// per object.
    /// </summary>
    public RAttributeValueViewerViewModel(QUARATOR.Activity.Core.IActivity activity, System.Collections.Generic.IList<QUARATOR.Activity.Core.RAttributeValueViewerParameter> attributeValueViewerParameterColl, QUARATOR.ViewModel.Core.ViewModelEditMode mode, bool closeCommandVisible) : 
            base(activity)
    {
        this.UseStandardUserConfirmFramework = true;
        this.ConfirmQuestionOnOk = false;
        this.EditMode = mode;
        this.IsCloseCommandVisible = closeCommandVisible;
        this.m_Objects = new System.Collections.Generic.List<QUARATOR.Business.Core.IObject>();
        this.m_Filters = new System.Collections.Generic.List<string>();
        foreach (QUARATOR.Activity.Core.RAttributeValueViewerParameter p in attributeValueViewerParameterColl) {
            this.m_Objects.Add(p.BusinessObject);
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (QUARATOR.Business.TypeManager.IAttribute attribute in p.AttributeFilter) {
                if (sb.Length > 0) {
                    sb.Append(',');
                }
                sb.Append(System.Convert.ToInt64(((QUARATOR.Business.Core.IBDObjectReference)attribute).ID));
            }
            this.m_Filters.Add(sb.ToString());
        }
    }
    public bool IsCloseCommandVisible
    {
        get;
        private set;
    }
    /// <summary>
    /// OK is allowed only when there is no activity or it is Started, no wait is in progress, and
    /// the object is not being deleted.
    /// </summary>
    protected override bool OnCanOkCommand()
    {
        if (base.Activity == null || base.Activity.State == QUARATOR.Activity.Core.ActivityState.Started) {
                if (!base.IsWaiting) {
                    return !this.IsDeleteObject;
                }
        }
        return false;
    }
    public System.Collections.Generic.IList<QUARATOR.Business.Core.IObject> Objects
    {
        get
        {
            return this.m_Objects;
        }
    }
    public System.Collections.Generic.IList<string> Filters
    {
        get
        {
            return this.m_Filters;
        }
    }
    /// <summary>
    /// False outside edit-object mode. Otherwise it becomes true as soon as one object's underlying
    /// RBaseObject reports NeedToSave.
    /// </summary>
    private bool NeedToSave {
        get {
            bool result = false;
            if (this.IsEditObject) {
                foreach (QUARATOR.Common.RObject o in this.Objects) {
                    result = (o.DynamicPropertiesProvider as QUARATOR.Common.RBaseObject).NeedToSave;
                    if (result) {
                        break;
                    }
                }
            }
            return result;
        }
    }
    /// <summary>
    /// saveResult starts as No, so with nothing to save the screen closes at once. Yes runs the OK
    /// command and leaves closing to it, Cancel keeps the screen open, and No closes without
    /// saving.
    /// </summary>
    protected override void OnCloseCommand() {
        QUARATOR.View.Core.MessageBoxServiceResult saveResult = QUARATOR.View.Core.MessageBoxServiceResult.No;
        if (this.IsEditObject && this.NeedToSave) {
            QUARATOR.View.Core.IMessageBoxService msgBoxService = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<QUARATOR.View.Core.IMessageBoxService>();
            saveResult = msgBoxService.Show("Данные изменились. Сохранить изменения?", "Внимание", QUARATOR.View.Core.MessageBoxServiceButton.YesNoCancel, QUARATOR.View.Core.MessageBoxServiceImage.Question);
            if (saveResult == QUARATOR.View.Core.MessageBoxServiceResult.Yes) {
                this.OnOkCommand();
            }
        }
        if (saveResult == QUARATOR.View.Core.MessageBoxServiceResult.No) {
            base.OnCloseCommand();
        }
    }
    /// <summary>
    /// In read-only mode no object is written, but base.VirtOnSave still runs.
    /// </summary>
    protected override void VirtOnSave(QUARATOR.Common.IRSaveProvider provider, object okCommandParam) {
        if (this.EditMode != QUARATOR.ViewModel.Core.ViewModelEditMode.ReadOnly) {
            QUARATOR.Common.IRSaveProviderInternal saveInternal = provider as QUARATOR.Common.IRSaveProviderInternal;
            for (int i = 0; i < this.m_Objects.Count; ++i) {
                QUARATOR.Common.RObject o = this.m_Objects[i] as QUARATOR.Common.RObject;
                string filter = this.m_Filters[i];
                // Cleared per object so each save validates only that object's own attribute IDs.
                // An empty filter splits to one empty part, which is skipped and leaves the list
                // empty.
                saveInternal.ValidateableAttributes.Clear();
                string[] parts = filter.Split(new char[] { ',' });
                for (int j = 0; j < parts.Length; ++j) {
                    if (!string.IsNullOrEmpty(parts[j])) {
                        saveInternal.ValidateableAttributes.Add(long.Parse(parts[j]));
                    }
                }
                QUARATOR.Common.RBaseObject rbo = (QUARATOR.Common.RBaseObject)o.DynamicPropertiesProvider;
                // Only objects with pending changes are added to HistoryObjects, saved and sent
                // the modify event.
                if (rbo.NeedToSave) {
                    provider.HistoryObjects.Add(o);
                    rbo.Save(provider);
                    o.SetEvent_ModifyObject(provider, (QUARATOR.Business.Core.IObject)null);
                }
            }
        }
        base.VirtOnSave(provider, okCommandParam);
    }
}
}

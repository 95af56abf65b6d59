/*
 * Turns a delimited list of object references into loaded business objects, each with an optional
 * attribute filter, and shows every object in its own attribute value viewer. The viewers go
 * either on separate tabs or stacked in one grid. OnStarting reads the wrapped parameters and
 * derives the edit mode and close-command visibility from ShowCancelMode. It then calls
 * ParseIDInfo to fill m_AttributeValueViewerParameterColl; an empty result stops the start with an
 * ERROR_PARAMS error. OnGetView and OnGetViewModel read that list and m_EditMode, so they depend
 * on OnStarting having run first. Each parameter's ObjectIndex ties its viewer's bindings to the
 * same position in the view model's Objects and Filters lists.
 */
namespace QUARATOR.Activity.Core
{
  /// <summary>
  /// Holds what one viewer needs: the loaded object, the attributes to filter on, its position in
  /// the parsed list and the header text. The constructor creates an empty filter list, so callers
  /// can test AttributeFilter.Count without a null check.
  /// </summary>
  internal class RAttributeValueViewerParameter {
    public RAttributeValueViewerParameter()
    {
        this.AttributeFilter = new System.Collections.Generic.List<QUARATOR.Business.TypeManager.IAttribute>();
    }
    public QUARATOR.Business.Core.IObject BusinessObject;
    public System.Collections.Generic.List<QUARATOR.Business.TypeManager.IAttribute> AttributeFilter;
    /// <summary>
    /// Position of this entry in the list ParseIDInfo returns. Binding paths and the view model's
    /// parallel lists are indexed by it.
    /// </summary>
    public int ObjectIndex;
    public string Caption;
}
public class RAttributeValueViewerActivity : QUARATOR.Activity.Core.RBasePhaseActivity
{
    public RAttributeValueViewerActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState) : 
            base(scriptState)
    {
    }
    private QUARATOR.Core.StringWrapper m_IDInfo;
    private QUARATOR.Core.StringWrapper m_CaptionInfo;
    private QUARATOR.Core.NumberWrapper m_ShowCancelMode;
    private QUARATOR.Core.BoolWrapper m_EachObjectOnSeparateTab;
    private QUARATOR.Core.BoolWrapper m_FlatView;
    private System.Collections.Generic.List<QUARATOR.Activity.Core.RAttributeValueViewerParameter> m_AttributeValueViewerParameterColl;
    /// <summary>
    /// Set only in OnStarting. CreateAttributeValueViewer and the view model read it afterwards.
    /// </summary>
    private QUARATOR.ViewModel.Core.ViewModelEditMode m_EditMode;
    /// <summary>
    /// True for ShowCancelMode 1 or 3, and handed to the view model as its IsCloseCommandVisible.
    /// </summary>
    private bool m_IsCloseCommandVisible;
    /// <summary>
    /// Semicolon-separated object references parsed by ParseIDInfo. A null value leads to the
    /// ERROR_PARAMS error in OnStarting.
    /// </summary>
    [QUARATOR.Activity.Core.ActivityParameter(AlternativeName="sIDInfo")]
    public QUARATOR.Core.StringWrapper IDInfo
    {
        get
        {
            return this.m_IDInfo;
        }
        set
        {
            this.m_IDInfo = value;
        }
    }
    /// <summary>
    /// Optional semicolon-separated captions that replace the generated headers by position.
    /// </summary>
    [QUARATOR.Activity.Core.ActivityParameter(AlternativeName="НаименованияОбъектов")]
    public QUARATOR.Core.StringWrapper CaptionInfo
    {
        get
        {
            return this.m_CaptionInfo;
        }
        set
        {
            this.m_CaptionInfo = value;
        }
    }
    /// <summary>
    /// Numeric code read in OnStarting: 2 or 3 enables editing, and 1 or 3 shows the close command.
    /// A null value counts as 0.
    /// </summary>
    [QUARATOR.Activity.Core.ActivityParameter(AlternativeName="nShowCancel")]
    public QUARATOR.Core.NumberWrapper ShowCancelMode
    {
        get
        {
            return this.m_ShowCancelMode;
        }
        set
        {
            this.m_ShowCancelMode = value;
        }
    }
    [QUARATOR.Activity.Core.ActivityParameter(AlternativeName="КаждыйОбъектНаОтдельнуюЗакладку")]
    public QUARATOR.Core.BoolWrapper EachObjectOnSeparateTab
    {
        get
        {
            return this.m_EachObjectOnSeparateTab;
        }
        set
        {
            this.m_EachObjectOnSeparateTab = value;
        }
    }
    [QUARATOR.Activity.Core.ActivityParameter(AlternativeName="ПлоскийВид")]
    public QUARATOR.Core.BoolWrapper FlatView
    {
        get
        {
            return this.m_FlatView;
        }
        set
        {
            this.m_FlatView = value;
        }
    }
    /// <summary>
    /// Hierarchy is the default; only an explicit true in FlatView switches to Flat, so a null
    /// wrapper or a null value both give Hierarchy.
    /// </summary>
    private QUARATOR.View.Core.AttributeValueViewMode ViewMode {
        get {
            QUARATOR.View.Core.AttributeValueViewMode result = QUARATOR.View.Core.AttributeValueViewMode.Hierarchy;
            if (this.FlatView != null && !this.FlatView.IsNull) {
                if (this.FlatView.Value.Value) {
                    result = QUARATOR.View.Core.AttributeValueViewMode.Flat;
                }
            }
            return result;
        }
    }
    /// <summary>
    /// Splits idInfo on ';'. For each non-blank entry it reads the first two '.'-separated parts as
    /// type ID and object ID, then creates the object, loads it and marks it editable. For example
    /// "10.55" yields object 55 of type 10 with no filter. An entry with fewer than two parts
    /// throws on the array index, and a non-numeric ID throws from long.Parse.
    /// </summary>
    private System.Collections.Generic.List<QUARATOR.Activity.Core.RAttributeValueViewerParameter> ParseIDInfo(string idInfo, string captionInfo) {
        System.Collections.Generic.List<QUARATOR.Activity.Core.RAttributeValueViewerParameter> result = new System.Collections.Generic.List<QUARATOR.Activity.Core.RAttributeValueViewerParameter>();
        if (!string.IsNullOrWhiteSpace(idInfo)) {
            string[] objInfoArr = idInfo.Split(new char[] { ';' });
            for (int i = 0; i < objInfoArr.Length; ++i) {
                if (!string.IsNullOrWhiteSpace(objInfoArr[i])) {
                    QUARATOR.Activity.Core.RAttributeValueViewerParameter a = new QUARATOR.Activity.Core.RAttributeValueViewerParameter();
                    string[] parts = objInfoArr[i].Split(new char[] { '.' });
                    long objTypeID = long.Parse(parts[0]);
                    long objID = long.Parse(parts[1]);
                    QUARATOR.Business.TypeManager.IType objType = QUARATOR.Common.REnvironment.Current.SystemPreferences.MetadataManager.GetBusinessMetadataType(objTypeID);
                    // objType is fetched here because the category lookup and the error message
                    // below need the type's attribute list, name and ID.
                    QUARATOR.Business.Core.IObject o = QUARATOR.Common.REnvironment.Current.BusinessObjectFactory.CreateObject(objID, objTypeID);
                    ((QUARATOR.Common.RBaseObject)(o as QUARATOR.Common.RBaseObject)).CheckLoad();
                    ((QUARATOR.Common.RBaseObject)(o as QUARATOR.Common.RBaseObject)).IsEditMode = true;
                    a.BusinessObject = o;
                    if (parts.Length >= 4 && !string.IsNullOrWhiteSpace(parts[3])) {
                        string[] cats = parts[3].Split(new char[] { ',' });
                        for (int j = 0; j < cats.Length; ++j) {
                            QUARATOR.Business.TypeManager.IAttributeRealizationDopInfo attrDopInfoRealization = (QUARATOR.Business.TypeManager.IAttributeRealizationDopInfo)null;
                            int attrCat = int.Parse(cats[j]);
                            // FindByINCD searches all attributes of the type for the category. A
                            // missing attribute and one without DopInfoRealization both end in the
                            // exception below, which names the type, its ID and the category.
                            QUARATOR.Business.TypeManager.IAttribute attr = ((QUARATOR.Business.TypeManager.IMetadataType)objType).AllAttributes.FindByINCD(attrCat);
                            if (attr != null) {
                                attrDopInfoRealization = attr.DopInfoRealization;
                            }
                            if (attrDopInfoRealization == null) {
                                throw new QUARATOR.Common.RGeneralException((QUARATOR.Core.IError)new QUARATOR.Common.RError("ERROR_PARAMS", string.Format("В типе \'{0}\' ({1:0}) не найден атрибут с категорией \'{2}\'", (object)((QUARATOR.Business.Core.IName)((QUARATOR.Business.TypeManager.IType)objType)).Name, (object)(long)((QUARATOR.Business.Core.IBDObjectReference)((QUARATOR.Business.TypeManager.IType)objType)).ID, (object)attrCat)));
                            }
                            // The attribute stored is the one reached through the realization, not
                            // the one FindByINCD returned. Its ID later goes into the view model's
                            // filter string.
                            a.AttributeFilter.Add(((QUARATOR.Business.TypeManager.IAttributeRealization)attrDopInfoRealization).Attribute);
                        }
                    }
                    // Taken before Add, so it equals the entry's position in result. Blank idInfo
                    // entries are skipped and use up no index.
                    a.ObjectIndex = result.Count;
                    QUARATOR.Business.Core.IObject obj = a.BusinessObject;
                    if (obj != null) {
                        // Default header is the metadata type name and object ID, with the
                        // object's own name appended when it is not blank. For example type
                        // "Contract", ID 55 and name "A" give "Contract: 55 - A".
                        a.Caption = string.Format("{0}: {1}", (object)((QUARATOR.Business.Core.IName)((QUARATOR.Business.Core.IObjectReference)obj).MetadataObject).Name, (object)(long)((QUARATOR.Business.Core.IBDObjectReference)obj).ID);
                        if (!string.IsNullOrWhiteSpace(((QUARATOR.Business.Core.IName)obj).Name)) {
                            a.Caption += string.Format(" - {0}", (object)((QUARATOR.Business.Core.IName)obj).Name);
                        }
                    }
                    result.Add(a);
                }
            }
        }
        // Captions are matched to result by position, not to idInfo entries. With idInfo
        // "1.5;;1.6" and captionInfo "A;B", the object from the third entry gets "B". Blank
        // captions keep the default, and captions beyond the object count are ignored.
        if (!string.IsNullOrEmpty(captionInfo)) {
            string[] captionInfoArr = captionInfo.Split(new char[] { ';' });
            for (int i = 0; i < System.Math.Min(captionInfoArr.Length, result.Count); ++i) {
                if (!string.IsNullOrWhiteSpace(captionInfoArr[i])) {
                    QUARATOR.Activity.Core.RAttributeValueViewerParameter parameter = result[i];
                    parameter.Caption = captionInfoArr[i];
                }
            }
        }
        return result;
    }
    private enum TabsModeEnum
    {
        EachObjectOnSeparateTab = 0,
        AllObjectsOnSingleTab = 1,
    }
    /// <summary>
    /// Separate tabs is the default. Only an explicit false, with a non-null wrapper and value,
    /// selects the single grid.
    /// </summary>
    private QUARATOR.Activity.Core.RAttributeValueViewerActivity.TabsModeEnum TabsMode {
        get {
            QUARATOR.Activity.Core.RAttributeValueViewerActivity.TabsModeEnum result = QUARATOR.Activity.Core.RAttributeValueViewerActivity.TabsModeEnum.EachObjectOnSeparateTab;
            if (this.EachObjectOnSeparateTab != null && !this.EachObjectOnSeparateTab.IsNull) {
                    bool value = this.EachObjectOnSeparateTab.Value.Value;
                    if (!(value)) {
                        result = QUARATOR.Activity.Core.RAttributeValueViewerActivity.TabsModeEnum.AllObjectsOnSingleTab;
                    }
            }
            return result;
        }
    }
    /// <summary>
    /// Builds one viewer for a parameter. Its object and filter are not set directly but bound by
    /// path to Objects[i] and Filters[i], where i is ObjectIndex, so both come from the inherited
    /// data context. When the filter list is empty, no filter binding is made.
    /// </summary>
    private QUARATOR.View.Core.AttributeValueViewer CreateAttributeValueViewer(QUARATOR.Activity.Core.RAttributeValueViewerParameter attributeValueViewerParameter) {
        QUARATOR.View.Core.AttributeValueViewer result = new QUARATOR.View.Core.AttributeValueViewer();
        result.ViewMode = this.ViewMode;
        if (attributeValueViewerParameter.AttributeFilter.Count > 0) {
            ((System.Windows.FrameworkElement)(result)).SetBinding((System.Windows.DependencyProperty)QUARATOR.View.Core.AttributeValueViewer.CategoryFilterProperty, string.Format("Filters[{0}]", (object)attributeValueViewerParameter.ObjectIndex));
        }
        ((System.Windows.FrameworkElement)(result)).SetBinding((System.Windows.DependencyProperty)QUARATOR.View.Core.AttributeValueViewer.BusinessObjectProperty, string.Format("Objects[{0}]", (object)attributeValueViewerParameter.ObjectIndex));
        result.IsOutlineExpanded = true;
        ((System.Windows.FrameworkElement)(result)).Margin = new System.Windows.Thickness(3);
        // Read-only follows m_EditMode, so this must run after OnStarting has set it.
        result.IsReadOnly = (this.m_EditMode == QUARATOR.ViewModel.Core.ViewModelEditMode.ReadOnly);
        result.CategoryFilterType = QUARATOR.View.Core.CategoryFilterType.ExceptAttributesInCategory;
        return result;
    }
    /// <summary>
    /// Adds one TabItem per parameter in list order, headed by its Caption.
    /// </summary>
    private QUARATOR.View.Core.IView GetTabView() {
        QUARATOR.View.Core.RAttributeValueViewerView view = new QUARATOR.View.Core.RAttributeValueViewerView();
        System.Windows.Controls.TabControl tabCntrl = view.tabCntrl;
        for (int i = 0; i < this.m_AttributeValueViewerParameterColl.Count; ++i) {
            QUARATOR.Activity.Core.RAttributeValueViewerParameter attributeValueViewerParameter = this.m_AttributeValueViewerParameterColl[i];
            System.Windows.Controls.TabItem tabItem = new System.Windows.Controls.TabItem();
            tabItem.Header = attributeValueViewerParameter.Caption;
            QUARATOR.View.Core.AttributeValueViewer attrValueViewer = this.CreateAttributeValueViewer(attributeValueViewerParameter);
            tabItem.Content = attrValueViewer;
            tabCntrl.Items.Add(tabItem);
        }
        return view;
    }
    /// <summary>
    /// Each group box goes to Grid row i, a row of its own that shares the height with the others.
    /// </summary>
    private QUARATOR.View.Core.IView GetNoTabView() {
        QUARATOR.View.Core.RAttributeValueViewerNoTabView view = new QUARATOR.View.Core.RAttributeValueViewerNoTabView();
        System.Windows.Controls.Grid tabCntrl = view.tabCntrl;
        for (int i = 0; i < this.m_AttributeValueViewerParameterColl.Count; ++i) {
            QUARATOR.Activity.Core.RAttributeValueViewerParameter attributeValueViewerParameter = this.m_AttributeValueViewerParameterColl[i];
            System.Windows.Controls.GroupBox groupBox = new System.Windows.Controls.GroupBox();
            groupBox.Header = attributeValueViewerParameter.Caption;
            QUARATOR.View.Core.AttributeValueViewer attrValueViewer = this.CreateAttributeValueViewer(attributeValueViewerParameter);
            groupBox.Content = attrValueViewer;
            // The RowDefinition is added before the box is placed, so row i exists when
            // Grid.RowProperty is set to i.
            tabCntrl.RowDefinitions.Add(new System.Windows.Controls.RowDefinition());
            groupBox.SetValue(System.Windows.Controls.Grid.RowProperty, i);
            tabCntrl.Children.Add(groupBox);
        }
        return view;
    }
    /// <summary>
    /// TabsMode has only two values, so one of the branches always assigns the view.
    /// </summary>
    protected override QUARATOR.View.Core.IView OnGetView() {
        QUARATOR.View.Core.IView result = null;
        switch (this.TabsMode) {
            case TabsModeEnum.EachObjectOnSeparateTab:
                result = this.GetTabView();
                break;
            case TabsModeEnum.AllObjectsOnSingleTab:
                result = this.GetNoTabView();
                break;
        }
        return result;
    }
    /// <summary>
    /// Passes the same parameter list whose order the view's binding indexes assume.
    /// </summary>
    protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel() {
        return new QUARATOR.ViewModel.Core.RAttributeValueViewerViewModel(this, this.m_AttributeValueViewerParameterColl, this.m_EditMode, this.m_IsCloseCommandVisible);
    }
    /// <summary>
    /// Converts ShowCancelMode into two settings. 0 gives read-only with no close command, 1
    /// read-only with close, 2 editing without close and 3 editing with close; any other value
    /// behaves like 0.
    /// </summary>
    protected override void OnStarting(QUARATOR.Activity.Core.IActivityParameters parameters) {
        base.OnStarting(parameters);
        QUARATOR.ViewModel.Core.ViewModelEditMode editMode = QUARATOR.ViewModel.Core.ViewModelEditMode.ReadOnly;
        decimal showCancel = new decimal(0);
        if (!this.ShowCancelMode.IsNull) {
            showCancel = this.ShowCancelMode.Value.Value;
        }
        if (showCancel == new decimal(2) || showCancel == new decimal(3)) {
            editMode = QUARATOR.ViewModel.Core.ViewModelEditMode.EditObject;
        }
        this.m_EditMode = editMode;
        this.m_IsCloseCommandVisible = showCancel == new decimal(1) || showCancel == new decimal(3);
        // Null wrapped values become null strings, which ParseIDInfo treats as empty.
        string objectCollectionID = null;
        if (!this.IDInfo.IsNull) {
            objectCollectionID = this.IDInfo.Value;
        }
        string captionInfo = null;
        if (!this.CaptionInfo.IsNull) {
            captionInfo = this.CaptionInfo.Value;
        }
        this.m_AttributeValueViewerParameterColl = this.ParseIDInfo(objectCollectionID, captionInfo);
        // An empty list, from null, blank or all-blank IDInfo, stops the start with ERROR_PARAMS
        // naming sIDInfo.
        if (this.m_AttributeValueViewerParameterColl.Count == 0) {
            throw new QUARATOR.Common.RGeneralException((QUARATOR.Core.IError)new QUARATOR.Common.RError("ERROR_PARAMS", string.Format("Не задано значение параметра \'{0}\'", (object)"sIDInfo")));
        }
    }
}
}

/*
 * Backs a WPF editor for a single report. It covers the query, columns, parameters with their
 * labels and dependency labels, forms with their XAML instructions, and transitions to other
 * reports or operations. Most lists reach the view as lazily built RListCollectionView instances
 * over collections owned by Report, filtered through FilterShowNotDeleted, so a delete marks items
 * Deleted and refreshes the view rather than removing them. Selection setters drop the caches
 * built from the old selection and raise PropertyChanged, so bindings read the getters again and
 * rebuild them from the new selection. Steps that need the user to pick a report or an operation
 * start a DataGridActivity and finish in its Terminated handler, which sends its changes back to
 * the UI through the application Dispatcher. Saving runs Report.Save inside a provider
 * transaction, and closing offers to save and releases the cached views.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Documents;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Xml;
using System.IO;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using QUARATOR.Business.Core;
using QUARATOR.Controls.Xaml;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Core;
using LANVOVO.Core.Images;
using QUARATOR.Core.Security;
using QUARATOR.ReportGeneration;
using QUARATOR.Activity.Core;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Report;
using QUARATOR.View.Core;
using QUARATOR.Controls;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Business.TypeManager;
using QUARATOR.AvalonEdit.Description;
using QUARATOR.Wpf.DragDrop;
using ICSharpCode.AvalonEdit;
using System.Windows.Threading;
using QUARATOR.Common;
using QUARATOR.ReportGeneration.SubReport;


namespace QUARATOR.Reports
{
   
  /// <summary>
  /// Editor view model built on ReportViewModelBase. It keeps the report under edit in _report,
  /// reached through the overridden Report property. It also adds the selection state, cached
  /// views, highlightings and commands used by the editor's tabs.
  /// </summary>
  public class ReporEditorViewModel : ReportViewModelBase
  {
    #region Дополнительные обработчики событий
    #region Класс для обработки перетаскивания

    /// <summary>
    /// Drop handler for field names. It accepts a drop only when the visual target is an
    /// RTextEditor. Over any other target, DragOver leaves dropInfo as it was and Drop does
    /// nothing.
    /// </summary>
    public class RChekerDropHandler : DefaultDropHandler
    {
      public override void DragOver(QUARATOR.Wpf.DragDrop.DropInfo dropInfo)
      {
        // Only text editors get the copy effect and the insert adorner, so the user sees that a
        // field name will be inserted at the drop point.
        if (CanAcceptData(dropInfo))
        {
          dropInfo.Effects = System.Windows.DragDropEffects.Copy;
          dropInfo.DropTargetAdorner = QUARATOR.Wpf.DragDrop.DropTargetAdorners.Insert;
        }
      }

      public override void Drop(QUARATOR.Wpf.DragDrop.DropInfo dropInfo)
      {
        // Calling the base only for editor targets keeps drops on other controls from reaching the
        // default drop behaviour.
        if (CanAcceptData(dropInfo))
          base.Drop(dropInfo);
      }

      /// <summary>
      /// Static check shared by DragOver and Drop. It returns true only when the visual target is
      /// an RTextEditor, and false for null or any other control.
      /// </summary>
      protected static bool CanAcceptData(QUARATOR.Wpf.DragDrop.DropInfo dropInfo)
      {
        if ((dropInfo.VisualTarget as RTextEditor) != null)
          return true;

        return false;
      }
    }
    /// <summary>
    /// Drag source for field lists. Dragging a named value description or a DataColumn carries only
    /// its name as plain string data, so the drop target receives text rather than the object.
    /// </summary>
    public class RChekerDragHandler : DefaultDragHandler
    {
      public override void StartDrag(QUARATOR.Wpf.DragDrop.DragInfo dragInfo)
      {
        INamedValueDescription descr = dragInfo.SourceItem as INamedValueDescription;

        // The name comes from INamedValueDescription first, then from a DataColumn's ColumnName.
        // Any other kind of source item leaves it null.
        string dependString = null;
        if (descr != null)
          dependString = descr.Name;
        else
        {
          DataColumn dataColumn = dragInfo.SourceItem as DataColumn;
          if (dataColumn != null)
            dependString = dataColumn.ColumnName;
        }

        // Items that give no name fall back to the base handler's default drag behaviour, so their
        // data is whatever the base sets.
        if (dependString != null)
        {
          dragInfo.Data = dependString;
          dragInfo.Effects = DragDropEffects.Copy;
        }
        else
          base.StartDrag(dragInfo);
      }

      /// <summary>
      /// Same editor test as RChekerDropHandler.CanAcceptData: true only when the target is an
      /// RTextEditor.
      /// </summary>
      protected static bool CanAcceptData(QUARATOR.Wpf.DragDrop.DropInfo dropInfo)
      {
        if ((dropInfo.VisualTarget as RTextEditor) != null)
          return true;
        return false;
      }
    }
    #endregion //Класс для обработки перетаскивания
    #endregion
    #region APublicProperty

    /// <summary>
    /// Read from the environment on every access. No change notification is raised for it, so
    /// bindings see the value current when they read.
    /// </summary>
    public bool IsDeveloper
    {
      get { return REnvironment.Current.IsDeveloper; }
    }


    /// <summary>
    /// True only for a standard report while the environment is not in debug mode. It is recomputed
    /// on each read.
    /// </summary>
    public bool IsPartEditable
    {
      get { return !REnvironment.Current.IsDebug && Report.IsStandard; }
    }

    /// <summary>
    /// Set by the constructor. When true, CanEditInVisualStudio returns false and OnCloseCommand
    /// closes without any save prompt.
    /// </summary>
    public bool IsReadonly { get; set; }

    /// <summary>
    /// Set from the constructor argument. The window-hosted constructor passes true here.
    /// </summary>
    public bool DisableExecute { get; set; }

    bool _hasError;
    /// <summary>
    /// Written by CanSaveReport on each can-execute check from the result of Report.OldValidate.
    /// The equality guard keeps PropertyChanged from firing on every poll when the state has not
    /// changed.
    /// </summary>
    public bool HasError
    {
      get { return _hasError; }
      set
      {
        if (_hasError == value)
          return;

        _hasError = value;

        this.RaisePropertyChanged(() => this.HasError);
      }
    }


    /// <summary>
    /// Filled by GetAllErrorBindings with one RBindingDescr per distinct binding path found in the
    /// visual tree. The setter swaps the collection without raising PropertyChanged.
    /// </summary>
    ObservableCollection<RBindingDescr> _allBindings = new ObservableCollection<RBindingDescr>();
    public ObservableCollection<RBindingDescr> AllBindings
    {
      get { return _allBindings; }
      set { _allBindings = value; }
    }

    /// <summary>
    /// Field-name to completion-data map shared through DescriptionDataDictionary. SetColumnDescr,
    /// ChekerDescriptions and ShowToolTipWindow cast its values to RCompletionData to read
    /// SrtingDescription.
    /// </summary>
    public Dictionary<string, ICompletionData> FieldsDescription
    {
      get { return DescriptionDataDictionary.Descriptions; }
    }

    /// <summary>
    /// Both setters notify first. A non-null report then clears _blokFlag, while a null report is
    /// stored and announced but leaves _blokFlag unchanged.
    /// </summary>
    public override CydaLixReport Report
    {
      get
      {
        return _report;
      }
      set
      {
        _report = value;
        this.RaisePropertyChanged(() => this.Report);
        if (_report == null)
          return;
        _blokFlag = false;
      }
    }

    /// <summary>
    /// File name that CreateFilterFileMenuItem writes into the process's current directory.
    /// </summary>
    string fieldsDescriptionFile = "FieldDescription.csv";

    System.Windows.Data.CollectionView _typeCollection;
    /// <summary>
    /// Built once from every real child type of the business type root and sorted by Name
    /// ascending. The cached view is not rebuilt, so types added to the pool later do not appear.
    /// </summary>
    public CollectionView TypeCollection
    {
      get
      {
        if (_typeCollection == null)
        {
          List<IMetadataType> typeList = new List<IMetadataType>();
          foreach (IMetadataType el in RTypePull.BusinessTypeRoot.AllRealChildrenTypes)
          {
            typeList.Add(el);
          }

          _typeCollection = new ListCollectionView(typeList);
          _typeCollection.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        }
        return _typeCollection;
      }
    }

    List<string> _authors;
    /// <summary>
    /// Fetched from RReportsList on first read and kept for the life of this view model. Groups
    /// below works the same way.
    /// </summary>
    public List<string> Authors
    {
      get
      {
        if (_authors == null)
          _authors = RReportsList.Authors;
        return _authors;
      }
    }

    List<string> _groups;
    public List<string> Groups
    {
      get
      {
        if (_groups == null)
          _groups = RReportsList.Groups;
        return _groups;
      }
    }

    List<string> _operationSystemNames;
    /// <summary>
    /// Names of all TypicalOperationSystemName members in alphabetical order. addNewTransition
    /// turns the chosen name back into the enum value with Enum.TryParse.
    /// </summary>
    public List<string> OperationSystemNames
    {
      get
      {
        if (_operationSystemNames == null)
        {
          _operationSystemNames = Enum.GetNames(typeof(TypicalOperationSystemName)).ToList();
          _operationSystemNames.Sort();
        }
        return _operationSystemNames;
      }
    }


    List<CutObject> _allImageNames;
    /// <summary>
    /// Lists only the 16x16 images. The entry whose ID is ErrorImage is replaced by one with an
    /// empty Name, so the list offers a blank choice. Entries are grouped by Tag, which holds the
    /// image group.
    /// </summary>
    public List<CutObject> AllImageNames
    {
      get
      {
        if (_allImageNames == null)
        {
          _allImageNames = new List<CutObject>();
          foreach (IImageDescription im in RImageFactory.GetImageList())
          {
            if (im.Size == ImageSizes.Size16x16)
            {
              if (im.ID != "ErrorImage")
                _allImageNames.Add(new CutObject() { Name = im.ID, Tag = im.Group });
              else
                _allImageNames.Add(new CutObject() { Name = string.Empty, Tag = "пусто" });
            }
          }

          //// Создание и добавления описания группы
          ICollectionView view = CollectionViewSource.GetDefaultView(_allImageNames);

          // GetDefaultView returns the same view object for the same list instance. Clearing first
          // leaves exactly one group description on it.
          view.GroupDescriptions.Clear();
          view.GroupDescriptions.Add(new PropertyGroupDescription("Tag"));
        }
        return _allImageNames;
      }
    }

    List<ReportMappingSourceType> _availableReportMappingSourceTypes;

    /// <summary>
    /// Only ParentReport and MasterReport are offered as sources for parameter mappings. The list
    /// is made once and reused.
    /// </summary>
    public List<ReportMappingSourceType> AvaiableReportMappingSourceTypes
    {
      get
      {
        if (_availableReportMappingSourceTypes == null)
        {
          _availableReportMappingSourceTypes = new List<ReportMappingSourceType>();
          _availableReportMappingSourceTypes.Add(ReportMappingSourceType.ParentReport);
          _availableReportMappingSourceTypes.Add(ReportMappingSourceType.MasterReport);
        }
        return _availableReportMappingSourceTypes;
      }
    }

    List<RReportParameter> _availableReportMappingSourceParameters;
    /// <summary>
    /// Every report parameter except those of type Report, taken from Report.Parameters on first
    /// read. The list is cached and not rebuilt when parameters are added, deleted or retyped
    /// later.
    /// </summary>
    public List<RReportParameter> AvaiableReportMappingSourceParameters
    {
      get
      {
        if (_availableReportMappingSourceParameters == null)
        {
          _availableReportMappingSourceParameters = new List<RReportParameter>();
          foreach (RReportParameter reportParameter in Report.Parameters)
          {
            if (reportParameter.ParameterType != CYDALIXParameterType.Report)
              _availableReportMappingSourceParameters.Add(reportParameter);
          }
        }
        return _availableReportMappingSourceParameters;
      }
    }

    /// <summary>
    /// Falls back to Tabular when there is no report. The setter also announces IsSQLQueryEnabled
    /// because that flag is derived from this value.
    /// </summary>
    public RReportType ReportType
    {
      get
      {
        if (Report != null)
          return Report.ReportType;
        else
          return RReportType.Tabular;
      }
      set
      {
        if (Report != null)
          Report.ReportType = value;
        this.RaisePropertyChanged(() => this.ReportType);
        this.RaisePropertyChanged(() => this.IsSQLQueryEnabled);
      }
    }

    /// <summary>
    /// False only for XamlWithReportParameters reports. For every other type the query editor stays
    /// enabled.
    /// </summary>
    public bool IsSQLQueryEnabled
    {
      get { return ReportType != RReportType.XamlWithReportParameters; }
    }

    /// <summary>
    /// Built by EnumUtility on every read; nothing here caches it.
    /// </summary>
    public IDictionary<RReportType, string> ReportTypeCollection
    {
      get
      {
        return EnumUtility.GetDictionary<RReportType>();
      }
    }


    RListCollectionView _columns;
    /// <summary>
    /// Filtered view over Report.Columns, made on first read. Making it also copies a description
    /// from FieldsDescription into each column that has an entry, with SetCaption false so existing
    /// captions are kept.
    /// </summary>
    public RListCollectionView Columns
    {
      get
      {
        if (_columns == null)
        {
          _columns = new RListCollectionView(Report.Columns);
          _columns.Filter = FilterShowNotDeleted;
          foreach (RReportColumn reportColumn in Report.Columns)
            SetColumnDescription(reportColumn, false);

        }
        return _columns;
      }
    }

    /// <summary>
    /// Set by the view to the grid's selected items. DeleteColumn passes it to
    /// Report.Columns.DeleteObjects.
    /// </summary>
    public IList SelectedColumnCollection { get; set; }

    RReportColumn _selectedReportColumn;
    /// <summary>
    /// addColumn inserts after this column's OrderNumber, or uses -1 when nothing is selected. The
    /// order and delete commands also work on this selection.
    /// </summary>
    public RReportColumn SelectedReportColumn
    {
      get
      {
        return _selectedReportColumn;
      }
      set
      {
        _selectedReportColumn = value;
        this.RaisePropertyChanged(() => this.SelectedReportColumn);
      }
    }

    private RListCollectionView _parameters;
    /// <summary>
    /// SortDescriptions is cleared so the view shows parameters in collection order, which is the
    /// order that the up, down and copy commands change.
    /// </summary>
    public RListCollectionView Parameters
    {
      get
      {
        if (_parameters == null)
        {
          _parameters = new RListCollectionView(Report.Parameters);
          _parameters.SortDescriptions.Clear();
          _parameters.Filter = FilterShowNotDeleted;
        }
        return _parameters;
      }
    }

    /// <summary>
    /// Reads and writes the selected parameter's UseRange; with no selection the getter returns
    /// false and the setter does nothing. After a change, resetDepended drops the four dependency
    /// views so they are rebuilt from the parameter.
    /// </summary>
    public bool SelectedParameterUseRange
    {
      get
      {
        return SelectedParameter != null && SelectedParameter.UseRange;
      }
      set
      {
        if (SelectedParameter != null)
        {
          SelectedParameter.UseRange = value;
          this.RaisePropertyChanged(() => this.SelectedParameterUseRange);

          resetDepended();
        }
      }
    }

    /// <summary>
    /// Keeps the last non-null selection. SaveReport briefly sets SelectedParameter to null, and
    /// the picker callbacks write to this field, which survives that clearing.
    /// </summary>
    RReportParameter _oldSelectedParameter;
    RReportParameter _selectedParameter;
    /// <summary>
    /// The label selections are cleared first, which detaches their PropertyChanged handlers before
    /// the parameter changes. Then every cache built from the old parameter is nulled and
    /// announced, so the view rebuilds them for the new one.
    /// </summary>
    public RReportParameter SelectedParameter
    {
      get { return _selectedParameter; }
      set
      {
        SelectedLabel = null;
        SelectedDependedLabel = null;
        SelectedDefaultDependedLabel = null;
        SelectedDependedLabelCollection = null;
        SelectedDefaultDependedLabelCollection = null;
        Labels = null;
        _selectedParameter = value;
        if (_selectedParameter != null)
        {
          // Each time a parameter becomes selected, its MandatoryChecker and VisibleChecker are
          // reset to null.
          _selectedParameter.MandatoryChecker = null;
          _selectedParameter.VisibleChecker = null;
          _oldSelectedParameter = _selectedParameter;
        }
        this.RaisePropertyChanged(() => this.SelectedParameterUseRange);

        this.RaisePropertyChanged(() => this.SelectedParameter);

        _chaidParametersMappingView = null;
        this.RaisePropertyChanged(() => this.ChaidParametersMappingView);

        _labels = null;
        this.RaisePropertyChanged(() => this.Labels);

        _dependedLabels = null;
        this.RaisePropertyChanged(() => this.DependedLabels);

        _highlightingSelectedParamPossibleValues = null;
        this.RaisePropertyChanged(() => this.HighlightingSelectedParamPossibleValues);
        _highlightingSelectedParamDefaultValues = null;
        this.RaisePropertyChanged(() => this.HighlightingSelectedParamDefaultValues);

        resetDepended();
      }
    }

    /// <summary>
    /// Builds an AvalonEdit XSHD definition as XML text for the checker editor. Query column names
    /// become bold blue keywords, the six DopVariables bold green, and non-deleted parameter names
    /// bold brown. Returns null when there is no SQL column collection or no selected transition,
    /// or when loading fails after the error is shown.
    /// </summary>
    private IHighlightingDefinition madechekerHighlighting()
    {
      System.Data.DataColumnCollection selectedSqlColumnCollection = SqlColumnCollection;

      if (selectedSqlColumnCollection == null || SelectedTransition == null)
        return null;

      StringBuilder xshd = new StringBuilder(1000);
      xshd.AppendLine(@"<?xml version=""1.0""?>");
      xshd.AppendLine(@"<SyntaxDefinition name=""Custom Highlighting"" xmlns=""http://icsharpcode.net/sharpdevelop/syntaxdefinition/2008"">");

      xshd.AppendLine(@"<Color name=""Description"" foreground=""Green"" />");
      xshd.AppendLine(@"<Color name=""String"" foreground=""Coral"" />");
      xshd.AppendLine(@"<Color name=""Punctuation"" foreground=""Red"" />");

      // A C# transition gets case-sensitive rules with // comments and double-quoted strings. Any
      // other transition gets case-insensitive SQL rules with -- comments and single-quoted
      // strings.
      if (SelectedTransition.IsCSharp)
      {
        xshd.AppendLine(@"<RuleSet ignoreCase=""false"" >");
        xshd.AppendLine(@"<Span color=""Description"" begin=""//"" />");
        xshd.AppendLine(@"<Span color=""String"">");
        xshd.AppendLine(@"<Begin>""</Begin>");
        xshd.AppendLine(@"<End>""</End>");
        xshd.AppendLine(@"<RuleSet>");
        // Inside a string, a backslash and the next character form one span, so an escaped quote
        // does not end the string.
        xshd.AppendLine(@"<Span begin=""\\"" end=""."" />");
        xshd.AppendLine(@"</RuleSet>");
        xshd.AppendLine(@"</Span>");
      }
      else
      {
        xshd.AppendLine(@"<RuleSet ignoreCase=""true"" >");
        xshd.AppendLine(@"<Span color=""Description"" begin=""--"" />");
        xshd.AppendLine(@"<Span color=""String"">");
        xshd.AppendLine(@"<Begin>'</Begin>");
        xshd.AppendLine(@"<End>'</End>");
        xshd.AppendLine(@"<RuleSet>");
        xshd.AppendLine(@"<Span begin=""\\"" end=""."" />");
        xshd.AppendLine(@"</RuleSet>");
        xshd.AppendLine(@"</Span>");
      }

      xshd.AppendLine(@"<Rule color=""Punctuation"">");
      // The angle brackets and ampersand are written as XML entities because this regular
      // expression sits inside XML text; the loader unescapes them.
      xshd.AppendLine(@"[?,.:;=()\[\]{}+\-/%*&lt;&gt;^+~!|&amp;]+");
      xshd.AppendLine(@"</Rule>");
      xshd.AppendLine(@"<Span color=""Description"" multiline=""true"" begin=""/\*"" end=""\*/"" />");

      xshd.AppendLine(@"<Keywords fontWeight=""bold"" foreground=""Blue"">");
      foreach (DataColumn column in selectedSqlColumnCollection)
      {
        // Each column name becomes one keyword word, in column order.
        xshd.AppendLine(@"<Word>" + column.ColumnName + @"</Word>");
      }
      xshd.AppendLine(@"</Keywords>");

      xshd.AppendLine(@"<Keywords fontWeight=""bold"" foreground=""Green"">");
      xshd.AppendLine(@"<Word>" + DopVariables.TypeSelectedObject + @"</Word>");
      xshd.AppendLine(@"<Word>" + DopVariables.IdSelectedObject + @"</Word>");
      xshd.AppendLine(@"<Word>" + DopVariables.FromDate + @"</Word>");
      xshd.AppendLine(@"<Word>" + DopVariables.ToDate + @"</Word>");
      xshd.AppendLine(@"<Word>" + DopVariables.FromDateTime + @"</Word>");
      xshd.AppendLine(@"<Word>" + DopVariables.ToDateTime + @"</Word>");
      xshd.AppendLine(@"</Keywords>");
      xshd.AppendLine(@"<Keywords fontWeight=""bold"" foreground=""Brown"">");
      // Reading Parameters may create the lazily built view from Report.Parameters at this point.
      if (Parameters != null)
      {
        foreach (RReportParameter column in Parameters)
        {
          if (!column.Deleted)
          {
            xshd.AppendLine(@"<Word>" + column.Name + @"</Word>");
          }
        }
      }
      xshd.AppendLine(@"</Keywords>");
      xshd.AppendLine(@"</RuleSet>");
      xshd.AppendLine(@"</SyntaxDefinition>");

      // The XML is parsed from the in-memory string. A load error is shown and gives null, which
      // ChekerHighlighting does not cache, so it tries again on its next read.
      using (XmlReader reader = new XmlTextReader(new StringReader(xshd.ToString())))
      {
        try
        {
          return HighlightingLoader.Load(reader, HighlightingManager.Instance);
        }
        catch (Exception e)
        {
          REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка создания подсветки", e));
          return null;
        }
      }
    }

    IHighlightingDefinition _highlightingSelectedParamPossibleValues;
    /// <summary>
    /// Cached after the first build. It is cleared when SelectedParameter changes and when the
    /// selected depended label is renamed.
    /// </summary>
    public IHighlightingDefinition HighlightingSelectedParamPossibleValues
    {
      get
      {
        if (_highlightingSelectedParamPossibleValues == null)
          _highlightingSelectedParamPossibleValues = GetHighlightingSelectedParamPossibleValues();
        return _highlightingSelectedParamPossibleValues;
      }
    }
    /// <summary>
    /// Highlights the names of non-deleted labels in DependedLabels in brown on top of the shared
    /// SQL rules. With no parameter selected, DependedLabels is null and the word list stays empty.
    /// </summary>
    private IHighlightingDefinition GetHighlightingSelectedParamPossibleValues()
    {
      string rulesBase = HighlightingRulesBaseBase;
      List<string> wordList = new List<string>();

      if (DependedLabels != null)
      {
        foreach (RDependedParameterLabel parameterLabel in DependedLabels)
        {
          // Blank or whitespace-only names are skipped. The name that is added is the untrimmed
          // one.
          if (!parameterLabel.Deleted && !string.IsNullOrWhiteSpace(parameterLabel.Name.Trim()))
            wordList.Add(parameterLabel.Name);
        }
      }
      return RTextEditor.HighlightingDefinition(rulesBase, Brushes.Brown, wordList);
    }

    /// <summary>
    /// Cached like the possible-values highlighting. It is cleared when SelectedParameter changes
    /// or the selected default depended label is renamed.
    /// </summary>
    IHighlightingDefinition _highlightingSelectedParamDefaultValues;
    public IHighlightingDefinition HighlightingSelectedParamDefaultValues
    {
      get
      {
        if (_highlightingSelectedParamDefaultValues == null)
          _highlightingSelectedParamDefaultValues = GetHighlightingSelectedParamDefaultValues();
        return _highlightingSelectedParamDefaultValues;
      }
    }
    /// <summary>
    /// Same as GetHighlightingSelectedParamPossibleValues, but it takes its words from
    /// DefaultDependedLabels.
    /// </summary>
    private IHighlightingDefinition GetHighlightingSelectedParamDefaultValues()
    {
      string rulesBase = HighlightingRulesBaseBase;
      List<string> wordList = new List<string>();

      if (DefaultDependedLabels != null)
      {
        foreach (RDependedParameterLabel parameterLabel in DefaultDependedLabels)
        {
          if (!parameterLabel.Deleted && !string.IsNullOrWhiteSpace(parameterLabel.Name.Trim()))
            wordList.Add(parameterLabel.Name);
        }
      }
      return RTextEditor.HighlightingDefinition(rulesBase, Brushes.Brown, wordList);
    }

    /// <summary>
    /// Drops the depends, min, max and default-depends views of the selection and announces each,
    /// so bindings rebuild them from the current SelectedParameter. The highlightings built from
    /// these labels are left as they are.
    /// </summary>
    private void resetDepended()
    {
      _dependedLabels = null;
      this.RaisePropertyChanged(() => this.DependedLabels);

      minDependedLabels = null;
      this.RaisePropertyChanged(() => this.MinDependedLabels);

      maxDependedLabels = null;
      this.RaisePropertyChanged(() => this.MaxDependedLabels);

      _defaultDependedLabels = null;
      this.RaisePropertyChanged(() => this.DefaultDependedLabels);
    }

    public IList SelectedParameterCollection { get; set; }

    public IList SelectedChaidParametersMappingCollection { get; set; }

    /// <summary>
    /// Null while no parameter is selected or the selected one has no ReportParamMappingCollection.
    /// Otherwise it is a filtered view in collection order, rebuilt after each change of
    /// SelectedParameter.
    /// </summary>
    private RListCollectionView _chaidParametersMappingView;
    public RListCollectionView ChaidParametersMappingView
    {
      get
      {
        if (_chaidParametersMappingView == null && SelectedParameter != null && SelectedParameter.ReportParamMappingCollection != null)
        {
          _chaidParametersMappingView = new RListCollectionView(SelectedParameter.ReportParamMappingCollection);
          _chaidParametersMappingView.SortDescriptions.Clear();
          _chaidParametersMappingView.Filter = FilterShowNotDeleted;
        }
        return _chaidParametersMappingView;
      }
    }

    RListCollectionView _forms;
    /// <summary>
    /// Filtered view over Report.AllForms. DeleteForm marks forms deleted and refreshes this view,
    /// so they stay in the collection but drop out of the list.
    /// </summary>
    public RListCollectionView Forms
    {
      get
      {
        if (_forms == null)
        {
          _forms = new RListCollectionView(Report.AllForms);
          _forms.Filter = FilterShowNotDeleted;
        }
        return _forms;
      }
    }

    RReportForm _selectedReportForm;
    /// <summary>
    /// Setting a form cascades. XamlForm receives it when it is an RReportXamlForm, or null
    /// otherwise. XamlForm then sets TableForm and FilterForm by type, and each of those clears the
    /// instruction view.
    /// </summary>
    public RReportForm SelectedReportForm
    {
      get
      {
        return _selectedReportForm;
      }
      set
      {
        _selectedReportForm = value;
        XamlForm = _selectedReportForm as RReportXamlForm;
        this.RaisePropertyChanged(() => this.SelectedReportForm);
      }
    }

    RReportXamlForm _xamlForm;
    public RReportXamlForm XamlForm
    {
      get { return _xamlForm; }
      set
      {
        _xamlForm = value;
        // Each typed property becomes null when the XAML form is not of that type.
        TableForm = _xamlForm as RReportTableForm;
        FilterForm = _xamlForm as RReportFilterForm;
        this.RaisePropertyChanged(() => this.XamlForm);
      }
    }

    RReportFilterForm _filterForm;
    public RReportFilterForm FilterForm
    {
      get { return _filterForm; }
      set
      {
        _filterForm = value;
        this.RaisePropertyChanged(() => this.FilterForm);
        // Which instructions are shown depends on TableForm and FilterForm, so the view is dropped
        // and announced whenever either changes.
        _instructions = null;
        this.RaisePropertyChanged(() => this.Instructions);
      }
    }

    RReportTableForm _tableForm;
    public RReportTableForm TableForm
    {
      get { return _tableForm; }
      set
      {
        _tableForm = value;
        this.RaisePropertyChanged(() => this.TableForm);
        _instructions = null;
        this.RaisePropertyChanged(() => this.Instructions);
      }
    }

    public IList SelectedFormCollection { get; set; }

    /// <summary>
    /// The instruction that MoveFormCommand moves. CanMadeAutoXAML checks its type when a specific
    /// instruction is requested.
    /// </summary>
    IXamlInstruction _selectedInstruction;
    public IXamlInstruction SelectedInstruction
    {
      get { return _selectedInstruction; }
      set
      {
        _selectedInstruction = value;
        this.RaisePropertyChanged(() => this.SelectedInstruction);
      }
    }

    RListCollectionView _instructions;
    /// <summary>
    /// Table-form instructions are used when TableForm is set; otherwise the filter form's
    /// instructions are used. With neither form set the result is null and is not cached, so the
    /// next read tries again.
    /// </summary>
    public RListCollectionView Instructions
    {
      get
      {
        if (_instructions == null)
        {
          if (TableForm != null)
            _instructions = new RListCollectionView(TableForm.InstructionCollection);
          else
            if (FilterForm != null)
              _instructions = new RListCollectionView(FilterForm.InstructionCollection);

          if (_instructions != null)
            _instructions.Filter = FilterShowNotDeleted;
        }
        return _instructions;
      }
    }

    private RListCollectionView _labels;
    /// <summary>
    /// Built from the selected parameter's labels. The private setter lets SelectedParameter reset
    /// the view to null with notification.
    /// </summary>
    public RListCollectionView Labels
    {
      get
      {
        if (_labels == null && _selectedParameter != null)
        {
          _labels = new RListCollectionView(_selectedParameter.ParameterLabelCollection);
          _labels.Filter = FilterShowNotDeleted;
        }
        return _labels;
      }
      private set
      {
        _labels = value;
        this.RaisePropertyChanged(() => this.Labels);
      }
    }

    /// <summary>
    /// Cache for HighlightingMain. ChangeHighlighting sets it to null.
    /// </summary>
    IHighlightingDefinition _customHighlighting;
    /// <summary>
    /// Static, so the SQL rules text is decoded once per process and shared by every editor
    /// instance.
    /// </summary>
    static string _highlightingRulesBase;
    RReportParameterLabel _selectedLabel;
    /// <summary>
    /// The handler moves from the old label to the new one, so renaming the selected label rebuilds
    /// the main highlighting. Labels that are no longer selected stop triggering it.
    /// </summary>
    public RReportParameterLabel SelectedLabel
    {
      get
      {
        return _selectedLabel;
      }
      set
      {
        if (_selectedLabel != null)
          _selectedLabel.PropertyChanged -= selectedLabel_PropertyChanged;

        _selectedLabel = value;

        if (_selectedLabel != null)
          _selectedLabel.PropertyChanged += selectedLabel_PropertyChanged;

        this.RaisePropertyChanged(() => this.SelectedLabel);
      }
    }

    /// <summary>
    /// Only Name matters, since label names are the words that HighlightingMain highlights.
    /// </summary>
    void selectedLabel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "Name")
        ChangeHighlighting();
    }

    /// <summary>
    /// Nulls the cache and raises PropertyChanged. The next read of HighlightingMain then calls
    /// madeHighlightingMain with the current labels.
    /// </summary>
    void ChangeHighlighting()
    {
      _customHighlighting = null;
      this.RaisePropertyChanged(() => this.HighlightingMain);
    }

    public IList SelectedLabelCollection { get; set; }

    RListCollectionView _dependedLabels;
    /// <summary>
    /// Wraps the selected parameter's DependsOnParametersCollection. It is null without a selection
    /// and is dropped by resetDepended and by the SelectedParameter setter.
    /// </summary>
    public RListCollectionView DependedLabels
    {
      get
      {
        if (_dependedLabels == null && SelectedParameter != null)
        {
          _dependedLabels = new RListCollectionView(SelectedParameter.DependsOnParametersCollection);
          _dependedLabels.Filter = FilterShowNotDeleted;
        }
        return _dependedLabels;
      }
    }

    RListCollectionView _defaultDependedLabels;
    /// <summary>
    /// Same pattern as DependedLabels, over DefaultDependsOnParametersCollection.
    /// </summary>
    public RListCollectionView DefaultDependedLabels
    {
      get
      {
        if (_defaultDependedLabels == null && SelectedParameter != null)
        {
          _defaultDependedLabels = new RListCollectionView(SelectedParameter.DefaultDependsOnParametersCollection);
          _defaultDependedLabels.Filter = FilterShowNotDeleted;
        }
        return _defaultDependedLabels;
      }
    }

    RListCollectionView minDependedLabels;
    /// <summary>
    /// Same pattern, over MinDependsOnParametersCollection. resetDepended is the only place in this
    /// class that drops it, apart from OnClose.
    /// </summary>
    public RListCollectionView MinDependedLabels
    {
      get
      {
        if (minDependedLabels == null && SelectedParameter != null)
        {
          minDependedLabels = new RListCollectionView(SelectedParameter.MinDependsOnParametersCollection);
          minDependedLabels.Filter = FilterShowNotDeleted;
        }
        return minDependedLabels;
      }
    }

    RListCollectionView maxDependedLabels;
    /// <summary>
    /// Same pattern, over MaxDependsOnParametersCollection, and dropped in the same places as the
    /// min view.
    /// </summary>
    public RListCollectionView MaxDependedLabels
    {
      get
      {
        if (maxDependedLabels == null && SelectedParameter != null)
        {
          maxDependedLabels = new RListCollectionView(SelectedParameter.MaxDependsOnParametersCollection);
          maxDependedLabels.Filter = FilterShowNotDeleted;
        }
        return maxDependedLabels;
      }
    }

    RDependedParameterLabel _selectedDependedLabel;
    /// <summary>
    /// Works like SelectedLabel, but a rename clears HighlightingSelectedParamPossibleValues
    /// instead of the main highlighting. The handler is attached after the notification is raised.
    /// </summary>
    public RDependedParameterLabel SelectedDependedLabel
    {
      get
      {
        return _selectedDependedLabel;
      }
      set
      {
        if (_selectedDependedLabel != null)
          _selectedDependedLabel.PropertyChanged -= selectedDependedLabel_PropertyChanged;

        _selectedDependedLabel = value;
        this.RaisePropertyChanged(() => this.SelectedDependedLabel);

        if (_selectedDependedLabel != null)
          _selectedDependedLabel.PropertyChanged += selectedDependedLabel_PropertyChanged;
      }
    }

    RDependedParameterLabel _selectedDefaultDependedLabel;
    /// <summary>
    /// Works like SelectedDependedLabel for the default-depends grid. A rename clears
    /// HighlightingSelectedParamDefaultValues.
    /// </summary>
    public RDependedParameterLabel SelectedDefaultDependedLabel
    {
      get
      {
        return _selectedDefaultDependedLabel;
      }
      set
      {
        if (_selectedDefaultDependedLabel != null)
          _selectedDefaultDependedLabel.PropertyChanged -= selectedDefaultDependedLabel_PropertyChanged;

        _selectedDefaultDependedLabel = value;
        this.RaisePropertyChanged(() => this.SelectedDefaultDependedLabel);

        if (_selectedDefaultDependedLabel != null)
          _selectedDefaultDependedLabel.PropertyChanged += selectedDefaultDependedLabel_PropertyChanged;
      }
    }

    /// <summary>
    /// Only a Name change rebuilds the possible-values highlighting, because label names are its
    /// keywords.
    /// </summary>
    void selectedDependedLabel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "Name")
      {
        _highlightingSelectedParamPossibleValues = null;
        this.RaisePropertyChanged(() => this.HighlightingSelectedParamPossibleValues);
      }
    }

    void selectedDefaultDependedLabel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "Name")
      {
        _highlightingSelectedParamDefaultValues = null;
        this.RaisePropertyChanged(() => this.HighlightingSelectedParamDefaultValues);
      }
    }

    RDependedParameterLabel minSelectedDependedLabel;
    /// <summary>
    /// Serves only as the can-execute condition of DeleteMinDependenLabelCommand. No handler is
    /// attached to it.
    /// </summary>
    public RDependedParameterLabel MinSelectedDependedLabel
    {
      get
      {
        return minSelectedDependedLabel;
      }
      set
      {
        minSelectedDependedLabel = value;
        this.RaisePropertyChanged(() => this.MinSelectedDependedLabel);
      }
    }

    RDependedParameterLabel maxSelectedDependedLabel;
    /// <summary>
    /// Serves only as the can-execute condition of DeleteMaxDependenLabelCommand.
    /// </summary>
    public RDependedParameterLabel MaxSelectedDependedLabel
    {
      get
      {
        return maxSelectedDependedLabel;
      }
      set
      {
        maxSelectedDependedLabel = value;
        this.RaisePropertyChanged(() => this.MaxSelectedDependedLabel);
      }
    }

    /// <summary>
    /// Selected items of the default-depends grid. CanDeleteDependenLabel with the argument default
    /// needs it non-null and non-empty.
    /// </summary>
    public IList SelectedDefaultDependedLabelCollection { get; set; }

    public IList SelectedDependedLabelCollection { get; set; }

    IList _minSelectedDependedLabelCollection;
    /// <summary>
    /// Selected items of the min grid. DeleteMinDependenLabel marks each of them deleted.
    /// </summary>
    public IList MinSelectedDependedLabelCollection
    {
      get
      {
        return _minSelectedDependedLabelCollection;
      }
      set
      {
        _minSelectedDependedLabelCollection = value;
      }
    }

    IList maxSelectedDependedLabelCollection;
    /// <summary>
    /// Selected items of the max grid. DeleteMaxDependenLabel marks each of them deleted.
    /// </summary>
    public IList MaxSelectedDependedLabelCollection
    {
      get
      {
        return maxSelectedDependedLabelCollection;
      }
      set
      {
        maxSelectedDependedLabelCollection = value;
      }
    }

    RListCollectionView _transitions;
    /// <summary>
    /// Filtered view over Report.Transitions. The add, delete, merge and order commands change the
    /// collection and then refresh this view.
    /// </summary>
    public RListCollectionView Transitions
    {
      get
      {
        if (_transitions == null)
        {
          _transitions = new RListCollectionView(Report.Transitions);
          _transitions.Filter = FilterShowNotDeleted;
        }
        return _transitions;
      }
    }

    IList selectedTransitionCollection;
    /// <summary>
    /// Set by the view. CanDeleteTransition enables deletion whenever it is non-null, even when it
    /// is empty.
    /// </summary>
    public IList SelectedTransitionCollection
    {
      get
      {
        return selectedTransitionCollection;
      }
      set
      {
        selectedTransitionCollection = value;
      }
    }

    RReportTransition _selectedTransition;
    /// <summary>
    /// Caches tied to the previous transition are dropped before the new value is stored: the
    /// master model, the mappings view, and the typed report transition with its handler. The
    /// notifications then make bindings rebuild them from the new transition.
    /// </summary>
    public RReportTransition SelectedTransition
    {
      get
      {
        return _selectedTransition;
      }
      set
      {
        _masterReportTransionModel = null;
        mappings = null;
        if (_selectedReport2ReportTransition != null)
          _selectedReport2ReportTransition.PropertyChanged -= _selectedReport2ReportTransition_PropertyChanged;
        _selectedReport2ReportTransition = null;

        _selectedTransition = value;
        this.RaisePropertyChanged(() => this.SelectedTransition);

        this.RaisePropertyChanged(() => this.MasterReportTransionModel);
        this.RaisePropertyChanged(() => this.Mappings);

        this.RaisePropertyChanged(() => this.SelectedReport2ReportTransition);
        this.RaisePropertyChanged(() => this.SelectedTransitionUsingMasterEnabled);
      }
    }

    RReport2ReportTransition _selectedReport2ReportTransition;
    /// <summary>
    /// Cast from SelectedTransition on first read. The handler is attached only when the cast
    /// succeeds and is detached in the SelectedTransition setter, so it is attached at most once
    /// per selection.
    /// </summary>
    public RReport2ReportTransition SelectedReport2ReportTransition
    {
      get
      {
        if (_selectedReport2ReportTransition == null)
        {
          _selectedReport2ReportTransition = SelectedTransition as RReport2ReportTransition;
          if (_selectedReport2ReportTransition != null)
            _selectedReport2ReportTransition.PropertyChanged += _selectedReport2ReportTransition_PropertyChanged;
        }

        return _selectedReport2ReportTransition;
      }
    }

    /// <summary>
    /// A change of UsingMaster changes SelectedTransitionUsingMasterEnabled. This handler is how
    /// the view learns of it.
    /// </summary>
    void _selectedReport2ReportTransition_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "UsingMaster")
        this.RaisePropertyChanged(() => this.SelectedTransitionUsingMasterEnabled);
    }

    /// <summary>
    /// True only for a report-to-report transition that has a target report and has UsingMaster
    /// set.
    /// </summary>
    public bool SelectedTransitionUsingMasterEnabled
    {
      get
      {
        return SelectedReport2ReportTransition != null &&
          SelectedReport2ReportTransition.TargetReport != null &&
          SelectedReport2ReportTransition.UsingMaster;
      }
    }

    RListCollectionView mappings;
    /// <summary>
    /// Built from the selected transition's Mappings. It is null without a selection and dropped on
    /// each selection change.
    /// </summary>
    public RListCollectionView Mappings
    {
      get
      {
        if (mappings == null && SelectedTransition != null)
        {
          mappings = new RListCollectionView(SelectedTransition.Mappings);
          mappings.Filter = FilterShowNotDeleted;
        }
        return mappings;
      }
    }

    RReportTransitionMapping selectedMapping;
    public RReportTransitionMapping SelectedMapping
    {
      get
      {
        return selectedMapping;
      }
      set
      {
        selectedMapping = value;
        this.RaisePropertyChanged(() => this.SelectedMapping);
      }
    }

    public IList SelectedMappingCollection { get; set; }

    public IList SelectedChaildParameterMappingCollection { get; set; }

    MasterReportTransionModel _masterReportTransionModel;
    /// <summary>
    /// Made only when the selected transition is a report-to-report one, and cached until
    /// SelectedTransition changes. For other transitions it stays null.
    /// </summary>
    public MasterReportTransionModel MasterReportTransionModel
    {
      get
      {
        RReport2ReportTransition transition = SelectedTransition as RReport2ReportTransition;
        if (_masterReportTransionModel == null && transition != null)
        {
          _masterReportTransionModel = new MasterReportTransionModel(transition);
        }
        return _masterReportTransionModel;
      }
    }

    IDragSource _chekerDragHandler;
    /// <summary>
    /// One RChekerDragHandler per view model, made on first read.
    /// </summary>
    public IDragSource ChekerDragHandler
    {
      get
      {
        if (_chekerDragHandler == null)
          _chekerDragHandler = new RChekerDragHandler();
        return _chekerDragHandler;
      }
    }


    Dictionary<string, ICompletionData> _chekerDescriptions;
    /// <summary>
    /// Completion data for the checker editor. Each query column is keyed by name with its .NET
    /// type name, then each non-deleted parameter with its metadata type. Each entry carries
    /// description text from DescriptionDataDictionary when it has one. The result is null until
    /// SqlColumnCollection is set and is rebuilt after each change of it.
    /// </summary>
    public Dictionary<string, ICompletionData> ChekerDescriptions
    {
      get
      {
        if (_chekerDescriptions == null && SqlColumnCollection != null)
        {
          _chekerDescriptions = new Dictionary<string, ICompletionData>();
          foreach (DataColumn column in SqlColumnCollection)
          {
            string columnDescription = string.Empty;
            if (DescriptionDataDictionary.Descriptions.ContainsKey(column.ColumnName))
            {
              // The value in the shared dictionary is cast to RCompletionData. A null description
              // leaves the empty string.
              object desr = ((RCompletionData)DescriptionDataDictionary.Descriptions[column.ColumnName]).SrtingDescription;
              if (desr != null)
                columnDescription = desr.ToString();
            }
            _chekerDescriptions.Add(column.ColumnName, new RCompletionData(column.DataType.Name, column.ColumnName, columnDescription));
          }
          foreach (RReportParameter reportParameter in Parameters)
          {

            if (!reportParameter.Deleted)
            {
              string parameterDescription = string.Empty;
              if (DescriptionDataDictionary.Descriptions.ContainsKey(reportParameter.Name))
              {
                object desr = ((RCompletionData)DescriptionDataDictionary.Descriptions[reportParameter.Name]).SrtingDescription;
                if (desr != null)
                  parameterDescription = desr.ToString();
              }
              // A parameter whose name matches a column or an earlier parameter keeps the first
              // entry. For example, a parameter named like a query column gets no entry of its
              // own.
              if (!_chekerDescriptions.ContainsKey(reportParameter.Name))
                _chekerDescriptions.Add(reportParameter.Name, new RCompletionData(reportParameter.ParameterMetaData.ParameterType.ToString(), reportParameter.Name, parameterDescription));
            }
          }
        }
        return _chekerDescriptions;
      }
    }

    IHighlightingDefinition _chekerHighlighting;
    /// <summary>
    /// Cached once built. A null result from madechekerHighlighting is not stored, so it is retried
    /// on the next read.
    /// </summary>
    public IHighlightingDefinition ChekerHighlighting
    {
      get
      {
        if (_chekerHighlighting == null)
          _chekerHighlighting = madechekerHighlighting();
        return _chekerHighlighting;
      }
    }

    List<object> _chekerVariables;
    /// <summary>
    /// Null until SqlColumnCollection is set. The SqlColumnCollection setter clears it so it is
    /// rebuilt from the new columns.
    /// </summary>
    public List<object> ChekerVariables
    {
      get
      {
        if (_chekerVariables == null && SqlColumnCollection != null)
        {
          _chekerVariables = GetChekerVariables();
        }
        return _chekerVariables;
      }
    }
    /// <summary>
    /// Builds a mixed list: every DataColumn object, then every non-deleted RReportParameter
    /// object, then the six DopVariables names as strings. Whatever consumes it receives those
    /// three kinds of item.
    /// </summary>
    private List<object> GetChekerVariables()
    {
      List<object> word = new List<object>();

      foreach (object column in SqlColumnCollection)
      {
        word.Add(column);
      }
      foreach (RReportParameter column in Parameters)
      {
        if (!column.Deleted)
        {
          word.Add(column);
        }
      }
      
      word.Add(DopVariables.TypeSelectedObject.ToString());
      word.Add(DopVariables.IdSelectedObject.ToString());
      word.Add(DopVariables.ToDate.ToString());
      word.Add(DopVariables.FromDate.ToString());
      word.Add(DopVariables.FromDateTime.ToString());
      word.Add(DopVariables.ToDateTime.ToString());

      return word;
    }

    ObservableCollection<object> xamlEditorMenuItems;
    /// <summary>
    /// Extra menu items for the XAML editor: a separator, then commands that create the element
    /// from the XAML and edit it in Visual Studio. The setter replaces the list without
    /// notification.
    /// </summary>
    public ObservableCollection<object> XamlEditorMenuItems
    {
      get
      {
        if (xamlEditorMenuItems == null)
        {
          xamlEditorMenuItems = GetXamlEditorMenuItems();
        }
        return xamlEditorMenuItems;  
      }
      set { xamlEditorMenuItems = value; }
    }
    /// <summary>
    /// Reading ShowCommand and EditInVisualStudioCommand here creates those commands if they do not
    /// exist yet, so the menu and any buttons share the same instances.
    /// </summary>
    private ObservableCollection<object> GetXamlEditorMenuItems()
    {
      ObservableCollection<object> retValue = new ObservableCollection<object>()
      { 
        RViewModelSeparator.Empty,

        new RViewModelMenuItem
        {
          Icon = QUARATOR.Controls.Images.Data16X16BitmapImage,
          ToolTip = "Создать элемент из Xaml",
          ItemCommand = this.ShowCommand
        },
        new RViewModelMenuItem
        {
          Icon = QUARATOR.Controls.Images.VisualStudio16X16BitmapImage,
          ToolTip = "Редактировать в VisualStudio",
          ItemCommand = this.EditInVisualStudioCommand
        }
      };

      return retValue;
    }

    ObservableCollection<object> _sqlEditorMenuItems;
    /// <summary>
    /// Extra menu items for the SQL editor: a separator and a syntax-test item bound to
    /// Validate_Command, which runs Test_.
    /// </summary>
    public ObservableCollection<object> SqlEditorMenuItems
    {
      get
      {
        if (_sqlEditorMenuItems == null)
        {
          _sqlEditorMenuItems = GetSqlEditorMenuItems();
        }
        return _sqlEditorMenuItems;
      }
      set { _sqlEditorMenuItems = value; }
    }
    private ObservableCollection<object> GetSqlEditorMenuItems()
    {
      ObservableCollection<object> retValue = new ObservableCollection<object>()
      { 
        RViewModelSeparator.Empty,

        new RViewModelMenuItem
        {
          Icon = QUARATOR.Controls.Images.Ok16X16BitmapImage,
          Header = "Тест Sql",
          ToolTip = "Проверка синтаксиса запроса",
          ItemCommand = this.Validate_Command
        },
      };

      return retValue;
    }

    private string _xamlError;

    /// <summary>
    /// Set by Show to Ok after a successful parse, or to the message of the parse or dialog
    /// exception.
    /// </summary>
    public string XamlError
    {
      get { return _xamlError; }
      set
      { 
        _xamlError = value;
        this.RaisePropertyChanged(() => this.XamlError);
      }
    }

    bool isMainTabSelected;
    /// <summary>
    /// Tab-selection flags bound by the view. Each setter raises PropertyChanged without comparing
    /// with the old value. The four flags below work the same way.
    /// </summary>
    public bool IsMainTabSelected
    {
      get { return isMainTabSelected; }
      set
      {
        isMainTabSelected = value;
        this.RaisePropertyChanged(() => this.IsMainTabSelected);
      }
    }
    bool isQueryTabSelected;
    public bool IsQueryTabSelected
    {
      get { return isQueryTabSelected; }
      set
      {
        isQueryTabSelected = value;
        this.RaisePropertyChanged(() => this.IsQueryTabSelected);
      }
    }
    bool isColumnsTabSelected;
    public bool IsColumnsTabSelected
    {
      get { return isColumnsTabSelected; }
      set
      {
        isColumnsTabSelected = value;
        this.RaisePropertyChanged(() => this.IsColumnsTabSelected);
      }
    }
    bool isParamsTabSelected;
    public bool IsParamsTabSelected
    {
      get { return isParamsTabSelected; }
      set
      {
        isParamsTabSelected = value;
        this.RaisePropertyChanged(() => this.IsParamsTabSelected);
      }
    }
    bool isFormsTabSelected;
    public bool IsFormsTabSelected
    {
      get { return isFormsTabSelected; }
      set
      {
        isFormsTabSelected = value;
        this.RaisePropertyChanged(() => this.IsFormsTabSelected);
      }
    }

    /// <summary>
    /// Описание подсветки
    /// </summary>
    public IHighlightingDefinition HighlightingMain
    {
      // Cached until ChangeHighlighting clears it. This happens after label add, label rename and
      // parameter delete.
      get
      {
        if (_customHighlighting == null)
          _customHighlighting = madeHighlightingMain();

        return _customHighlighting;
      }
    }
    /// <summary>
    /// Collects the names of the non-deleted labels of every non-deleted parameter, skipping blank
    /// names. It passes them with the shared SQL rules to RTextEditor.HighlightingDefinition to be
    /// shown in brown.
    /// </summary>
    private IHighlightingDefinition madeHighlightingMain()
    {
      string rulesBase = HighlightingRulesBaseBase;
      List<string> wordList = new List<string>();
      foreach (RReportParameter reportParameter in Report.Parameters)
      {
        if (!reportParameter.Deleted)
        {
          foreach (RReportParameterLabel parameterLabel in reportParameter.ParameterLabelCollection)
          {
            if (!parameterLabel.Deleted && !string.IsNullOrWhiteSpace(parameterLabel.Name.Trim()))
              wordList.Add(parameterLabel.Name);
          }
        }
      }
      return RTextEditor.HighlightingDefinition(rulesBase, Brushes.Brown, wordList);
    }

    /// <summary>
    /// On first use it reads the sql resource bytes, decodes them with Windows code page 1251, and
    /// keeps the text in the static field for all instances.
    /// </summary>
    static string HighlightingRulesBaseBase
    {
      get
      {
        if (_highlightingRulesBase == null)
        {
          byte[] bytes = QUARATOR.ReportGeneration.Properties.Resources.sql;
          _highlightingRulesBase = Encoding.GetEncoding(1251).GetString(bytes);
        }
        return _highlightingRulesBase;
      }
    }

    #endregion //APublicProperty

    /// <summary>
    /// Window-hosted editor, not read-only, with DisableExecute true. The window is stored only
    /// after the chained constructor finishes. GetAllErrorBindings then scans it and OnCloseCommand
    /// closes it.
    /// </summary>
    public ReporEditorViewModel(Window parentWindow, IActivity activity, object ID, Boolean New)
      : this(activity, ID, New, false, true)
    {
      _parentWindow = parentWindow;
    }

    Window _parentWindow;

    /// <summary>
    /// The base constructor loads by ID. An empty editable report is made when none was found. When
    /// New is requested for an existing report, that report is replaced by a copy read from its
    /// stored XML, marked non-standard and authored by the current computer name. Any failure is
    /// shown, and Report stays as it was at that point.
    /// </summary>
    public ReporEditorViewModel(IActivity activity, object ID, Boolean New, bool isReadonly, bool disableExecute)
      : base(activity, ID, true)
    {
      DisableExecute = disableExecute;
      IsReadonly = isReadonly;
      try
      {
        if (Report == null)
          Report = new CydaLixReport(true);

        Report.ForEdit = true;

        ///Если объект не новый, но надо создать копию то делаем это...
        if (New && !Report.New)
        {
          // Going through the stored XML yields a separate CydaLixReport instance loaded from the
          // saved definition, not the object already in memory.
          string xml = ReportXml.ReportToXml(Report.ID);
          XmlDocument xdoc = new XmlDocument();
          xdoc.LoadXml(xml);
          CydaLixReport report = new CydaLixReport(true);
          report.ForEdit = true;
          report.LoadFromXmlNode(xdoc.DocumentElement);
          report.IsStandard = false;
          report.Author = REnvironment.Current.ComputerName;
          Report = report;
        }
        // ValidateProp runs on the final report, whether it is the copy or the loaded one.
        Report.ValidateProp();
      }
      catch (Exception ex)
      {
        REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка формирования отчета", ex));
      }
    }

    /// <summary>
    /// Wraps a report that is handed in. ForEdit is set false after validation. IsReadonly and
    /// DisableExecute keep their default false.
    /// </summary>
    public ReporEditorViewModel(IActivity activity, CydaLixReport report)
      : base(activity)
    {
      try
      {
        Report = report;
        Report.ValidateProp();
        Report.ForEdit = false;
      }
      catch (Exception ex)
      {
        REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка формирования отчета", ex));
      }
    }

    #region Комманды и методы для закладок "Форма" и вложения
   
    ICommand _getAllBindingsCommand;
    /// <summary>
    /// Each command property in this class makes its RDelegateCommand on first read and returns the
    /// same instance afterwards. This command and the next both run GetAllErrorBindings and are
    /// always enabled.
    /// </summary>
    public ICommand GetAllBindingsCommand
    {
      get
      {
        if (_getAllBindingsCommand == null)
          _getAllBindingsCommand = new RDelegateCommand(GetAllErrorBindings, CanGetAllErrorBindings);
        return _getAllBindingsCommand;
      }
    }

    ICommand getAllErrorBindingsCommand;
    public ICommand GetAllErrorBindingsCommand
    {
      get
      {
        if (getAllErrorBindingsCommand == null)
          getAllErrorBindingsCommand = new RDelegateCommand(GetAllErrorBindings, CanGetAllErrorBindings);
        return getAllErrorBindingsCommand;
      }
    }
    /// <summary>
    /// Walks every descendant of the parent window, or of the editor activity's view when there is
    /// no window. For each dependency property with a binding that has a Path, it adds one
    /// RBindingDescr per distinct path to AllBindings. Any exception, including a failed cast of
    /// the activity, is shown as text in a message box.
    /// </summary>
    public void GetAllErrorBindings()
    {
      DependencyObject root = null;
      try
      {
        // The list is cleared first, so each run shows only the bindings in the current visual
        // tree.
        AllBindings.Clear();
        if (_parentWindow != null)
          root = _parentWindow;
        else
          root = (base.Activity as ReportFormEditor).View as DependencyObject;

        HashSet<string> bindingsCollection = new HashSet<string>();
        if (root != null)
        {
          List<DependencyObject> children = Helper.FindChildElements<DependencyObject>(root);
          foreach (DependencyObject element in children)
          {
            PropertyDescriptorCollection objProperties = TypeDescriptor.GetProperties(element);

            foreach (PropertyDescriptor descriptor in objProperties)
            {
              // Only descriptors backed by a dependency property can carry a binding expression;
              // the rest are skipped.
              DependencyPropertyDescriptor dependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(descriptor);

              if (dependencyPropertyDescriptor == null)
              {
                continue;
              }

              BindingExpression be = BindingOperations.GetBindingExpression(element, dependencyPropertyDescriptor.DependencyProperty);
              if (be != null)
              {
                Binding bind = be.ParentBinding;
                if (bind.Path != null)
                {
                  bindingsCollection.Add(bind.Path.Path);
                  RBindingDescr descr = new RBindingDescr(be);

                  // Linear scan for an entry with the same BidingPath, so the first binding seen
                  // for each path is the one kept. With n bindings the scans cost on the order of
                  // n² comparisons.
                  bool flg = true;
                  foreach (RBindingDescr el in AllBindings)
                  {
                    if (el.BidingPath == descr.BidingPath)
                    {
                      flg = false;
                      break;
                    }
                  }
                  if (flg)
                    AllBindings.Add(descr);
                }
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.ToString());
      }
    }
    bool CanGetAllErrorBindings()
    {
      return true;
    }

    ICommand _madeAutoXAMLCommand;
    public ICommand MadeAutoXamlCommand
    {
      get
      {
        if (_madeAutoXAMLCommand == null)
          _madeAutoXAMLCommand = new RDelegateCommand(this.MadeAutoXAML, this.CanMadeAutoXAML);
        return _madeAutoXAMLCommand;
      }
    }
    /// <summary>
    /// With no argument it regenerates the whole form: it resets parameter and query metadata, then
    /// calls AutoGenerateXaml on the current XAML form. With an argument it rebuilds only that
    /// instruction's XAML, for parameter or column instructions. Any other object is ignored.
    /// </summary>
    public void MadeAutoXAML(object par)
    {
      if (par == null)
      {
        // Reading SqlCollection creates a CYDALIXCollection when a report exists, so this test
        // passes whenever there is a report and a XAML form.
        if (SqlCollection != null && XamlForm != null)
        {
          Report.ResetParameterMetadata();
          Report.ResetQueryMetadata();
          XamlForm.AutoGenerateXaml();
        }
      }
      else
      {
        RParameterXamlBildingInstruction instrParameter = par as RParameterXamlBildingInstruction;
        if (instrParameter != null)
          instrParameter.CreateXaml();
        else
        {
          RColumnXamlBildingInstruction instrColumn = par as RColumnXamlBildingInstruction;
          if (instrColumn != null)
            instrColumn.CreateXaml();
        }
      }
    }
    /// <summary>
    /// For a specific instruction it looks at SelectedInstruction, not at the argument. Only a
    /// selected parameter instruction enables it, so a selected column instruction leaves the
    /// command disabled.
    /// </summary>
    bool CanMadeAutoXAML(object par)
    {
      if (par == null)
      {
        if (SqlCollection != null && XamlForm != null)
          return true;
        else
          return false;
      }
      else
      {
        if (SelectedInstruction is RParameterXamlBildingInstruction)
          return true;
      }
      return false;
    }


    ICommand editInVisualStudioCommand;
    public ICommand EditInVisualStudioCommand
    {
      get
      {
        if (editInVisualStudioCommand == null)
          editInVisualStudioCommand = new RDelegateCommand(this.EditInVisualStudio, this.CanEditInVisualStudio);
        return editInVisualStudioCommand;
      }
    }
    /// <summary>
    /// These paths are relative to the process's current directory. The template and App.Xaml hold
    /// a $FormPath; placeholder that is replaced with the temp XAML path.
    /// </summary>
    private string fsCSProjectTemplatePath = "..\\EditUserInterface\\EditUserInterface.template";
    private string appPath = "..\\EditUserInterface\\App.Xaml";
    private string tmpDirectory = Path.GetTempPath();
    private string form_Xaml_Name = "Form.Xaml";
    /// <summary>
    /// Writes the form XAML to Form.Xaml in the temp directory, puts that path into the project
    /// template and App.Xaml, saves the template as a .csproj and opens it with devenv.exe. While
    /// Visual Studio runs, a watcher on the temp directory copies each save of Form.Xaml back into
    /// XamlForm.Xaml.
    /// </summary>
    public void EditInVisualStudio()
    {
      // GetTempPath already ends with a separator, so the path holds a doubled separator, which
      // Windows file APIs accept.
      FormPath = tmpDirectory + Path.DirectorySeparatorChar + form_Xaml_Name;
      File.WriteAllText(FormPath, XamlForm.Xaml, Encoding.UTF8);

      string projStr = File.ReadAllText(fsCSProjectTemplatePath);
      projStr = projStr.Replace("$FormPath;", FormPath);
      
      string appStr = File.ReadAllText(appPath);
      appStr = appStr.Replace("$FormPath;", FormPath);
      // App.Xaml is rewritten in place, whereas the project template is only read and its result
      // saved under the .csproj name.
      File.WriteAllText(appPath, appStr);

      // For example, ..\EditUserInterface\EditUserInterface.template becomes
      // ..\EditUserInterface\EditUserInterface.csproj in the same folder.
      string fsCSProjectPath = fsCSProjectTemplatePath.Replace(".template", ".csproj");

      File.WriteAllText(fsCSProjectPath, projStr);

      Process studio = new Process();
      studio.StartInfo.FileName = "devenv.exe";

      studio.StartInfo.Arguments = "\"" + fsCSProjectPath + "\"";

      // EnableRaisingEvents is needed for Exited to fire. studio_Exited then disposes the watcher
      // and re-enables the command.
      studio.EnableRaisingEvents = true;
      studio.Exited += new EventHandler(studio_Exited);
      
      try
      {
        studio.Start();
        // With the flag false, CanEditInVisualStudio returns false, so no second instance is
        // launched while this one runs.
        enableEditInVisualStudio = false;
      }
      catch (System.ComponentModel.Win32Exception exc)
      {
        // Process.Start raises Win32Exception when devenv.exe cannot be found or started. Both
        // failures show a message and return before any watcher exists.
        MessageBox.Show("Возможно у Вас не установлена VisualStudio" + "\n" + exc.Message);
        return;
      }
      catch (System.Exception exc)
      {
        MessageBox.Show(exc.Message);
        return;
      }

      // The watcher is set up only after the process has started, and it covers only the top level
      // of the temp directory.
      Watcher = new FileSystemWatcher();
      Watcher.Path = tmpDirectory;
      Watcher.Filter = "*.xaml";
      Watcher.IncludeSubdirectories = false;

      // Changed fires for write, attribute and access changes. FileName affects only rename,
      // create and delete events, and none of those are handled here.
      Watcher.NotifyFilter = NotifyFilters.LastWrite
                         | NotifyFilters.FileName
                         | NotifyFilters.Attributes
                         | NotifyFilters.LastAccess;

      Watcher.Changed += new FileSystemEventHandler(Watcher_Changed);
      Watcher.EnableRaisingEvents = true;
    
  }
    private FileSystemWatcher Watcher;
    private string FormPath="";
    /// <summary>
    /// Only events for Form.Xaml count; e.Name is relative to the watched directory. With no
    /// SynchronizingObject set, the event arrives on a thread-pool thread.
    /// </summary>
    void Watcher_Changed(object sender, FileSystemEventArgs e)
    {
      if (e.Name == form_Xaml_Name && XamlForm != null)
      {
        XamlForm.Xaml = Helper.ReadFile(FormPath, Encoding.UTF8);
      }
    }

    /// <summary>
    /// Also raised on a thread-pool thread. It unhooks and disposes the watcher so later edits of
    /// the temp file no longer reach the form, then re-enables the command.
    /// </summary>
    void studio_Exited(object sender, EventArgs e)
    {
      Watcher.Changed -= Watcher_Changed;
      Watcher.Dispose();
      Watcher = null;
      enableEditInVisualStudio = true;
    }

    bool enableEditInVisualStudio = true;
    bool CanEditInVisualStudio()
    {
      // The edited XAML is written back into the form, which the read-only mode forbids.
      return (!IsReadonly && enableEditInVisualStudio && File.Exists(fsCSProjectTemplatePath));
    }

    ICommand _showCommand;
    public ICommand ShowCommand
    {
      get
      {
        if (_showCommand == null)
          _showCommand = new RDelegateCommand(this.Show, this.CanShow);
        return _showCommand;
      }
    }
    /// <summary>
    /// Parses XamlForm.Xaml with XamlReader.Parse and shows the result in a modal window. A parse
    /// error goes to XamlError and nothing is shown. A root that is not a FrameworkElement becomes
    /// null content, which gives an empty window.
    /// </summary>
    private void Show()
    {
      FrameworkElement fe;

      try
      {
        fe = System.Windows.Markup.XamlReader.Parse(XamlForm.Xaml) as FrameworkElement;
        XamlError = "Ok";
      }
      catch (System.Exception ex)
      {
        XamlError = ex.Message;
        return;
      }
      Window wind = new Window
      {
        Content = fe
      };
      try
      {
        wind.ShowDialog();
      }
      catch (System.Exception ex)
      { 
        XamlError = ex.Message;
      }
    }
    bool CanShow()
    {
      // Enabled only when a XAML form is selected and its XAML is not blank.
      if (XamlForm != null && !string.IsNullOrWhiteSpace(XamlForm.Xaml))
        return true;
      return false;
    }

    ICommand addFormCommand;
    public ICommand AddFormCommand
    {
      get
      {
        if (addFormCommand == null)
          addFormCommand = new RDelegateCommand(this.AddForm, this.CanAddForm);
        return addFormCommand;
      }
    }
    /// <summary>
    /// Shows AddFormDialog at a fixed screen position. On OK it makes a form of the chosen kind
    /// with a default name, marks it new and adds it to the report. Choosing the template kind
    /// without a template type does nothing. An unknown form or template type throws an Exception
    /// out of the command.
    /// </summary>
    private void AddForm()
    {
      if (CanAddForm())
      {
        AddFormDialog addForm = new AddFormDialog();
        addForm.Top = 500;
        addForm.Left = 500;

        addForm.ShowDialog();
        if (addForm.Ok)
        {
          if (addForm.TypeOfForm == "Шаблон" &&
            String.IsNullOrEmpty(addForm.TypeOfTemplate))
            return;

          RReportForm reportForm = null;

              switch (addForm.TypeOfForm)
              {
                case "Таблица":
                  // A table form gets an initial instruction from MadeNewInstruction. The other
                  // kinds are added as constructed.
                  reportForm = new RReportTableForm(_report);
                  reportForm.Name = "Таблица";
                  (reportForm as RReportTableForm).MadeNewInstruction();
                  break;
                case "Фильтр":
                  reportForm = new RReportFilterForm(_report);
                  reportForm.Name = "Фильтр";
                  break;
                case "Форма":
                  reportForm = new RReportFormForm(_report);
                  reportForm.Name = "Форма ввода";
                  break;
                case "Шаблон":
                  switch (addForm.TypeOfTemplate)
                  {
                    case "Word":
                      reportForm = new RReportWordTemplateForm(_report);
                      reportForm.Name = "Шаблон Word";
                      break;
                    case "Excel":
                      reportForm = new RReportExcelTemplateForm(_report);
                      reportForm.Name = "Шаблон Excel";
                      break;
                    case "Crystal":
                      reportForm = new RReportCrystalTemplateForm(_report);
                      reportForm.Name = "Шаблон Crystal";
                      break;
                    case "Gupta":
                      reportForm = new RReportGuptaTemplateForm(_report);
                      reportForm.Name = "Шаблон Gupta";
                      break;
                    case "OpenOffice":
                      reportForm = new RReportOpenOfficeTemplateForm(_report);
                      reportForm.Name = "Шаблон OpenOffice";
                      break;
                    default:
                      throw new Exception(string.Format("Hе поддерживается тип шаблона \"{0}\"", addForm.TypeOfTemplate));
                  }
                  break;
                default:
                  throw new Exception(string.Format("Hе поддерживается тип Формы \"{0}\"", addForm.TypeOfForm));
              }
          reportForm.New = true;  
          Report.AddForm(reportForm);
        }
      }
    }
    bool CanAddForm()
    {
      return true;
    }

    ICommand _moveFormCommand;
    public ICommand MoveFormCommand
    {
      get
      {
        if (_moveFormCommand == null)
          _moveFormCommand = new RDelegateCommand(p => MoveForm(p), p => CanMoveForm(p));
        return _moveFormCommand;
      }
    }
    /// <summary>
    /// par is the view's string up or down; any value other than down counts as up. The move
    /// happens only when CanMoveForm agrees.
    /// </summary>
    private void MoveForm(object par)
    {
      if (CanMoveForm(par))
      {
        bool down = par.ToString() == "down";
        CanSelectedInstructionMove(down);
        SelectedInstructionMove(down);
      }
    }
    private bool CanMoveForm(object par)
    {
      bool down = par.ToString() == "down";
      return CanSelectedInstructionMove(down);
    }
    /// <summary>
    /// Returns true when a non-deleted instruction lies after (down) or before (up) the selection
    /// in the table form's collection, or in the filter form's when there is no table form. Example
    /// with A, B (deleted), C: with C selected, up finds A at index 0; with A selected, down skips
    /// B and finds C at index 2.
    /// </summary>
    private bool CanSelectedInstructionMove(bool down)
    {
      if (SelectedInstruction == null)
        return false;

      if (TableForm != null)
      {
        RColumnXamlBildingInstructionCollection coll = TableForm.InstructionCollection;
        // When the selection is not in this collection, IndexOf gives -1. Down then returns true
        // for any live instruction, and up returns false.
        int index = coll.IndexOf(SelectedInstruction);
        int i = 0;
        if (down)
        {
          foreach (RColumnXamlBildingInstruction instruction in coll)
          {
            if (i > index && !coll[i].Deleted)
              return true;
            i++;
          }
        }
        else
        {
          foreach (RColumnXamlBildingInstruction instruction in coll)
          {
            if (i < index && !coll[i].Deleted)
              return true;
            i++;
          }
        }
      }
      else
      {
        if (FilterForm != null)
        {
          RParameterXamlBildingInstructionCollection coll = FilterForm.InstructionCollection;
          int index = coll.IndexOf(SelectedInstruction);
          int i = 0;
          if (down)
          {
            foreach (RParameterXamlBildingInstruction instruction in coll)
            {
              if (i > index && !coll[i].Deleted)
                return true;
              i++;
            }
          }
          else
          {
            foreach (RParameterXamlBildingInstruction instruction in coll)
            {
              if (i < index && !coll[i].Deleted)
                return true;
              i++;
            }
          }
        }
      }
      return false;
    }
    /// <summary>
    /// Swaps the Order values of the selection and its live neighbour, then moves the selection to
    /// the neighbour's index. Example: selection at index 3 with Order 4 and previous live
    /// neighbour at index 1 with Order 2; afterwards the selection has Order 2 and sits at index 1,
    /// and the neighbour has Order 4.
    /// </summary>
    private void SelectedInstructionMove(bool down)
    {
      int index = 0;
      if (TableForm != null)
      {
        int oldIndex = TableForm.InstructionCollection.IndexOf(SelectedInstruction);
        int preferIndex = 0;
        Int32 nowOrder = SelectedInstruction.Order;
        RXamlBildingInstruction<RReportColumn> preferObject = null;
        // Down asks the collection's NextPosition for the next live position and neighbour. Up
        // scans backwards in the loop below.
        if (down)
          index = TableForm.InstructionCollection.NextPosition(oldIndex, out preferObject);
        else
          for (int i = oldIndex; i >= 0; i -= 1)
          {
            // The scan starts at oldIndex, and the test i < oldIndex skips the selection itself.
            // It stops at the first earlier instruction that is not deleted.
            if (i < oldIndex && !TableForm.InstructionCollection[i].Deleted)
            {
              index = i;
              preferObject = TableForm.InstructionCollection[i];
              break;
            }
          }
        // With no live neighbour found, neither the orders nor the positions change.
        if (preferObject != null)
        {
          preferIndex = preferObject.Order;
          preferObject.Order = nowOrder;
          SelectedInstruction.Order = preferIndex;

          TableForm.InstructionCollection.Move(oldIndex, index);
        }
      }
      else
      {
        if (FilterForm != null)
        {
          int oldIndex = FilterForm.InstructionCollection.IndexOf(SelectedInstruction);
          int preferIndex = 0;
          Int32 nowOrder = SelectedInstruction.Order;
          RXamlBildingInstruction<IReportParameter> preferObject = null;
          if (down)
            index = FilterForm.InstructionCollection.NextPosition(oldIndex, out preferObject);
          else
            for (int i = oldIndex; i >= 0; i -= 1)
            {
              if (i < oldIndex && !FilterForm.InstructionCollection[i].Deleted)
              {
                index = i;
                preferObject = FilterForm.InstructionCollection[i];
                break;
              }
            }
          if (preferObject != null)
          {
            preferIndex = preferObject.Order;
            preferObject.Order = nowOrder;
            SelectedInstruction.Order = preferIndex;

            FilterForm.InstructionCollection.Move(oldIndex, index);
          }
        }
      }
    }

    ICommand deleteFormCommand;
    public ICommand DeleteFormCommand
    {
      get
      {
        if (deleteFormCommand == null)
          deleteFormCommand = new RDelegateCommand(this.DeleteForm, this.CanDeleteForm);
        return deleteFormCommand;
      }
    }
    /// <summary>
    /// After confirmation, every selected form is marked deleted. The forms stay in
    /// Report.AllForms, hidden only by the filter, and Report.AnyFormDeleted is called.
    /// </summary>
    private void DeleteForm()
    {
      if (MessageBox.Show("Удалить выделенную форму?", "Вопрос", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
      {
        foreach (RObject forms in SelectedFormCollection)
          forms.Deleted = true;
        refreshInCurrentThread(Forms);
        Report.AnyFormDeleted();
      }
    }
    bool CanDeleteForm()
    {
      // Enabled only while a form is selected.
      return SelectedReportForm != null;
    }

    ICommand madeTTXCommand;
    public ICommand MadeTTXCommand
    {
      get
      {
        if (madeTTXCommand == null)
          madeTTXCommand = new RDelegateCommand(this.madeTTX, this.CanMadeTTX);
        return madeTTXCommand;
      }
    }
    /// <summary>
    /// Asks XamlBuilder for the TTX text of the report. When that text is not blank, it saves it
    /// where the user chooses, in code page 1251, with the report's ShortName as the default file
    /// name. Write errors are shown in a message box.
    /// </summary>
    private void madeTTX()
    {
      string mess = XamlBuilder.GetTTX(Report);
      if (string.IsNullOrWhiteSpace(mess))
        return;

      SaveFileDialog saveFile = new SaveFileDialog();
      saveFile.RestoreDirectory = true;
      saveFile.DefaultExt = "TTX";
      saveFile.Filter = "TTX + |*.TTX|все файлы|*.*";
      saveFile.FileName = Report.ShortName;
      if (saveFile.ShowDialog() == true)
      {
        try
        {
          File.WriteAllText(saveFile.FileName, mess, Encoding.GetEncoding(1251));
        }
        catch (Exception ex)
        {
          MessageBox.Show(ex.Message); 
        }
      }
    }
    bool CanMadeTTX()
    {
      // Enabled only when the report has a non-empty query.
      return !string.IsNullOrEmpty(Report.Query);
    }

    string _templatesPath;
    /// <summary>
    /// The reports' directory of the configuration, where the template files lie.
    /// </summary>
    string TemplatesPath
    {
      get
      {
        // Each read asks Helper again, and it also refreshes the _templatesPath field that
        // OpenTemplateFile reads directly.
        Helper.GetConfigFileDirectory(Helper.ConfigReportDirName, out _templatesPath);
        return _templatesPath;
      }
    }
    bool TemplatesPathValid
    {
      get { return System.IO.Directory.Exists(TemplatesPath); }
    }

    ICommand selectTemplateFormCommand;
    public ICommand SelectTemplateFormCommand
    {
      get
      {
        if (selectTemplateFormCommand == null)
          selectTemplateFormCommand = new RDelegateCommand(p => SelectTemplateForm(p), p => CanSelectTemplateForm(p));
        return selectTemplateFormCommand;
      }
    }
    /// <summary>
    /// Stores only the file name, not its directory, so the template is always looked up in the
    /// configured reports directory. A file picked elsewhere keeps only its name.
    /// </summary>
    private void SelectTemplateForm(object parameter)
    {
      RReportTemplateForm form = parameter as RReportTemplateForm;

      if (form != null)
      {
        OpenFileDialog openFile = new OpenFileDialog();
        openFile.RestoreDirectory = true;

        // The dialog starts in the reports directory only when that directory exists; otherwise
        // the dialog's own default is used.
        if (TemplatesPathValid)
          openFile.InitialDirectory = TemplatesPath;

        openFile.Filter = form.TemplateFileFilter;
        if (openFile.ShowDialog() == true)
        {
          form.TemplateFileName = Path.GetFileName(openFile.FileName);
        }
      }
    }
    bool CanSelectTemplateForm(object parameter)
    {
      if (parameter is RReportTemplateForm)
        return true;
      return false;
    }

    ICommand _OpenTemplateFileCommand;
    public ICommand OpenTemplateFileCommand
    {
      get
      {
        if (_OpenTemplateFileCommand == null)
          _OpenTemplateFileCommand = new RDelegateCommand(this.OpenTemplateFile, this.CanOpenTemplateFile);
        return _OpenTemplateFileCommand;
      }
    }
    /// <summary>
    /// Opens the template with its associated program through Process.Start. _templatesPath was
    /// refreshed by CanOpenTemplateFile, and the file name is appended to it without adding a
    /// separator. Failures are shown in a message box.
    /// </summary>
    private void OpenTemplateFile(object parameter)
    {                                         
      try
      {
        RReportTemplateForm form = parameter as RReportTemplateForm;
        Process.Start(_templatesPath + form.TemplateFileName);
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message);
      }
    }
    /// <summary>
    /// Refreshes _templatesPath and enables the command only when the combined path names an
    /// existing file. File.Exists returns false rather than throwing for invalid or null paths.
    /// </summary>
    bool CanOpenTemplateFile(object parameter)
    {

      RReportTemplateForm form = parameter as RReportTemplateForm;

      if (form != null)
      {
        Helper.GetConfigFileDirectory(Helper.ConfigReportDirName, out _templatesPath);
        if (File.Exists(_templatesPath + form.TemplateFileName))
        {
          return true;
        }
      }
      return false;
    }
    #endregion //forms

    #region Комманды и методы для закладки "Колонки"

    ICommand autoGenerateColumnCommand;
    public ICommand AutoGenerateColumnCommand
    {
      get
      {
        if (autoGenerateColumnCommand == null)
          autoGenerateColumnCommand = new RDelegateCommand(this.AutoGenerateColumn, this.CanAutoGenerateColumn);
        return autoGenerateColumnCommand;
      }
    }

    CYDALIXCollection _sqlCollection;
    /// <summary>
    /// The collection of the report's query; cleared, it is made afresh from the report on the
    /// next read.
    /// </summary>
    CYDALIXCollection SqlCollection
    {
      get
      {
        if (_sqlCollection == null && Report != null)
          _sqlCollection = new CYDALIXCollection(Report);
        return _sqlCollection;
      }
      set { _sqlCollection = value; }
    }

    /// <summary>
    /// Rebuilds the columns from a fresh query collection; setting SqlCollection to null makes the
    /// next read create a new one. When the query fields cannot be described, the user may allow a
    /// real run with the default values. Then each column gets its description and caption from
    /// FieldsDescription. Errors go to the protocol, not to the user.
    /// </summary>
    private void AutoGenerateColumn()
    {
      try
      {
        SqlCollection = null;
        Report.AutoGenerateColumns(SqlCollection);
        // Columns still null after AutoGenerateColumns means the field description could not be
        // obtained. Only that case leads to the prompt.
        if (SqlCollection.Columns == null && MessageBox.Show("Cформировать описание, выполнив запрос со значениями по-умолчанию (может занять значительное время)?", "Не могу получить описание полей запроса!", MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK)
        {
          double rows = SqlCollection.MaxRows;
          // MaxRows is saved and replaced by 0 for this fill. The finally block puts it back even
          // when Fill throws.
          SqlCollection.MaxRows = 0;
          try
          {
            SqlCollection.Fill();
          }
          catch (Exception ex)
          {
            REnvironment.Current.ShowExceptionMessage(ex);
          }
          finally
          {
            SqlCollection.MaxRows = rows;
          }
        }
        // Each column has its own try, so one failing description does not stop the rest.
        foreach (RReportColumn column in Report.Columns)
          try
          {
            SetColumnDescription(column, true);
          }
          catch (Exception ex)
          {
            REnvironment.Current.Protocol.PutExceptionMessage(ex);
          }
      }
      catch (Exception ex)
      {
        REnvironment.Current.Protocol.PutExceptionMessage(ex);
      }
    }
    /// <summary>
    /// Looks the column up by Name only. A column with no entry keeps its current Description and
    /// Caption.
    /// </summary>
    private void SetColumnDescription(RReportColumn ReportColumn, bool SetCaption)
    {
      if (FieldsDescription.Keys.Contains(ReportColumn.Name))
        SetColumnDescr(ReportColumn, SetCaption, ReportColumn.Name);
    }
    /// <summary>
    /// Copies the description and, when SetCaption is true, uses it as the caption cut to 253
    /// characters. For example, a 300-character description gives a caption of its first 253
    /// characters.
    /// </summary>
    private void SetColumnDescr(RReportColumn ReportColumn, bool SetCaption, string key)
    {
      ReportColumn.Description = ((RCompletionData)FieldsDescription[key]).SrtingDescription;
      if (SetCaption)
      {
        string caption = ReportColumn.Description;
        if (caption.Length > 253)
          caption = caption.Substring(0, 253);
        ReportColumn.Caption = caption;
      }
    }
    /// <summary>
    /// Also guards SetQueryColumnCollectionCommand, so both need a query that is not blank.
    /// </summary>
    bool CanAutoGenerateColumn()
    {
      return !string.IsNullOrWhiteSpace(Report.Query);
    }

    DataColumnCollection sqlColumnCollection;
    /// <summary>
    /// Setting it clears the three checker caches built from the query columns and announces them.
    /// The checker editor's completion, highlighting and variable list therefore follow the most
    /// recent column set.
    /// </summary>
    public DataColumnCollection SqlColumnCollection
    {
      get
      {
        return sqlColumnCollection;
      }
      private set 
      { 
        sqlColumnCollection = value;
        this.RaisePropertyChanged(() => this.SqlColumnCollection);
        _chekerDescriptions = null;
        _chekerHighlighting = null;
        _chekerVariables = null;
        this.RaisePropertyChanged(() => this.ChekerDescriptions);
        this.RaisePropertyChanged(() => this.ChekerHighlighting);
        this.RaisePropertyChanged(() => this.ChekerVariables);
      }
    }

    ICommand setQueryColumnCollectionCommand;
    public ICommand SetQueryColumnCollectionCommand
    {
      get
      {
        if (setQueryColumnCollectionCommand == null)
          setQueryColumnCollectionCommand = new RDelegateCommand(this.SetQueryColumnCollection, this.CanAutoGenerateColumn);
        return setQueryColumnCollectionCommand;
      }
    }
    /// <summary>
    /// Asks the report to refresh its SQL column collection, with the flags false and true, and
    /// publishes the result. Test_ makes the same call with both flags true.
    /// </summary>
    private void SetQueryColumnCollection()
    {
      Report.UpdateSqlColumnCollection(false, true);
      SqlColumnCollection = Report.SqlQueryColumnCollection;
    }

    ICommand addColumnCommand;
    public ICommand AddColumnCommand
    {
      get
      {
        if (addColumnCommand == null)
          addColumnCommand = new RDelegateCommand(this.addColumn, this.CanAddColumn);
        return addColumnCommand;
      }
    }
    /// <summary>
    /// Example: with the selected column at OrderNumber 3, NextPosition(3, ...) gives the position
    /// where AddColumn inserts a new column. That column gets an empty name and becomes the
    /// selection.
    /// </summary>
    private void addColumn()
    {
      Int32 index = SelectedReportColumn != null ? SelectedReportColumn.OrderNumber : -1;
      RReportColumn newColumn = null;
      Int32 newIndex = Report.Columns.NextPosition(index, out newColumn);
      RReportColumn added = Report.AddColumn(newIndex);
      added.Name = "";
      SelectedReportColumn = added;
    }
    bool CanAddColumn()
    {
      return true;
    }

    ICommand deleteColumnCommand;
    public ICommand DeleteColumnCommand
    {
      get
      {
        if (deleteColumnCommand == null)
          deleteColumnCommand = new RDelegateCommand(this.DeleteColumn, this.CanDeleteColumn);
        return deleteColumnCommand;
      }
    }
    /// <summary>
    /// After confirmation, DeleteObjects marks the selected columns deleted and its result becomes
    /// the new selection. Then the view is refreshed, DeleteCheckers is called, column errors are
    /// reset and the columns are renumbered.
    /// </summary>
    private void DeleteColumn()
    {
      if (MessageBox.Show("Удалить выделенные колонки?", "Вопрос", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
      {
        SelectedReportColumn = Report.Columns.DeleteObjects(SelectedColumnCollection);
        refreshInCurrentThread(Columns);
        Report.DeleteCheckers();
        Report.Columns.ResetError();
        Report.Columns.ReorderObjects();
      }
    }
    bool CanDeleteColumn()
    {
      return SelectedReportColumn != null;
    }

    ICommand _orderColumnUpCommand;
    public ICommand OrderColumnUpCommand
    {
      get
      {
        if (_orderColumnUpCommand == null)
          _orderColumnUpCommand = new RDelegateCommand(this.OrderColumnUp, this.CanOrderColumnUp);
        return _orderColumnUpCommand;
      }
    }
    /// <summary>
    /// Moves the selected column to PrevPosition(index) when it is not first and that position is
    /// valid. Then it renumbers the columns and refreshes the view; OrderColumnDown renumbers but
    /// does not refresh the view.
    /// </summary>
    private void OrderColumnUp()
    {
      int index = Report.Columns.IndexOf(SelectedReportColumn);
      int i = Report.Columns.PrevPosition(index);
      if (index > 0 && i >= 0)
        Report.Columns.Move(index, i);
      Report.Columns.ReorderObjects();
      Columns.Refresh();
    }
    bool CanOrderColumnUp()
    {
      return SelectedReportColumn != null && CanSelectedColumnMove(false);
    }

    ICommand _orderColumnDownCommand;
    public ICommand OrderColumnDownCommand
    {
      get
      {
        if (_orderColumnDownCommand == null)
          _orderColumnDownCommand = new RDelegateCommand(this.OrderColumnDown, this.CanOrderColumnDown);
        return _orderColumnDownCommand;
      }
    }
    private void OrderColumnDown()
    {
      // The move happens only when the selection was found and NextPosition lies inside the
      // collection. Renumbering runs either way.
      int index = Report.Columns.IndexOf(SelectedReportColumn);
      int i = Report.Columns.NextPosition(index);
      if (index >= 0 && i < Report.Columns.Count)
        Report.Columns.Move(index, i);
      Report.Columns.ReorderObjects();
    }
    bool CanOrderColumnDown()
    {
      return SelectedReportColumn != null && CanSelectedColumnMove(true);
    }

    /// <summary>
    /// Same neighbour test as for instructions, on Report.Columns. It is true when a non-deleted
    /// column lies after (down) or before (up) the selection.
    /// </summary>
    private bool CanSelectedColumnMove(bool down)
    {
      if (SelectedReportColumn == null)
        return false;
      int index = Report.Columns.IndexOf(SelectedReportColumn);
      int i = 0;
      if (down)
      {
        foreach (RReportColumn col in Report.Columns)
        {
          if (i > index && !Report.Columns[i].Deleted)
            return true;
          i++;
        }
      }
      else
      {
        foreach (RReportColumn col in Report.Columns)
        {
          if (i < index && !Report.Columns[i].Deleted)
            return true;
          i++;
        }
      }
      return false;

    }
    #endregion //columns

    #region Комманды и методы для закладки "Параметры"

    ICommand autoGenerateParameterCommand;
    public ICommand AutoGenerateParameterCommand
    {
      get
      {
        if (autoGenerateParameterCommand == null)
          autoGenerateParameterCommand = new RDelegateCommand(this.AutoGenerateParameter, this.CanAutoGenerateParameter);
        return autoGenerateParameterCommand;
      }
    }

    /// <summary>
    /// Makes a parameter for each visible column whose name is not yet a parameter. Each one takes
    /// the column's name, its caption cut to 59 characters and its type, plus the ObjectID or
    /// ObjectType role when the column has one. Each new parameter is selected and gets one empty
    /// label from AddParameterLabel. Iterating the Columns view skips deleted columns.
    /// </summary>
    private void AutoGenerateParameter()
    {
      try
      {

        int i = 0;
        foreach (RReportColumn column in Columns)
        {
          i += 1;
          if (_report.Parameters.FindByName(column.Name, false) == null)
          {
            RReportParameter parameter = _report.AddParameter(0);

            parameter.Name = column.Name;
            string shortCaption = column.Caption;
            // Example: a 100-character caption becomes its first 59 characters, and a shorter
            // caption is kept as is.
            if (shortCaption.Length > 59)
              shortCaption = shortCaption.Substring(0, 59);
            parameter.Caption = shortCaption;

            // The enum cast maps by numeric value, so each column type value becomes the parameter
            // type with the same number.
            parameter.ParameterType = (CYDALIXParameterType)column.ColumnType;

            if (column.IsObjectID)
            {
              parameter.ParameterRole = CydaLixParameterRole.ObjectID;
            }
            else
            {
              if (column.IsObjectType)
              {
                parameter.ParameterRole = CydaLixParameterRole.ObjectType;
              }
            }
            // The parameter is selected before the label is added because AddParameterLabel works
            // on SelectedParameter.
            SelectedParameter = parameter;

            AddParameterLabel();
          }
        }
      }
      catch (Exception ex)
      {
        REnvironment.Current.Protocol.PutExceptionMessage(ex);
      }
    }
    bool CanAutoGenerateParameter()
    {
      return true;
    }

    ICommand _addParameterCommand;
    public ICommand AddParameterCommand
    {
      get
      {
        if (_addParameterCommand == null)
          _addParameterCommand = new RDelegateCommand(this.addParameter, this.CanAddParameter);
        return _addParameterCommand;
      }
    }
    /// <summary>
    /// Inserts right after the selection, or at index 0 with nothing selected (-1 + 1). The new
    /// parameter has an empty name and is selected.
    /// </summary>
    private void addParameter()
    {
      int index = SelectedParameter != null ?  Report.Parameters.IndexOf(SelectedParameter) : -1;
      int i = index + 1;

      RReportParameter added = Report.AddParameter(i);
      added.Name = "";
      SelectedParameter = added;
    }
    bool CanAddParameter()
    {
      return Report != null;
    }

    ICommand _addGeneralParameterCommand;

    public ICommand AddGeneralParameterCommand
    {
      get
      {
        if (_addGeneralParameterCommand == null)
          _addGeneralParameterCommand = new RDelegateCommand(this.addGeneralParameter, this.CanAddGeneralParameter);
        return _addGeneralParameterCommand;
      }
    }
    GeneralParametersActivity generalParametersActivity;
    /// <summary>
    /// Starts a GeneralParametersActivity in object-selection mode with empty TypeSelectedObject
    /// and IdSelectedObject. The field keeps the activity so the Terminated handler can read its
    /// Result. Exceptions from starting are not caught here.
    /// </summary>
    private void addGeneralParameter()
    {
      generalParametersActivity = new GeneralParametersActivity(base.ScriptState);
      //Исключения не отлавливаем. Оно упадет вверх и покажет пользователю.
      generalParametersActivity.Terminated += new TerminateEventHandler(generalParametersActivity_Terminated);

      ActivityParameters activityParameters = new ActivityParameters();
      activityParameters.Add(new RNamedNullableValue("SelectObject", new BoolWrapper(new Boolean?(true))));
      activityParameters.Add(new RNamedNullableValue("TypeSelectedObject", new NumberWrapper()));
      activityParameters.Add(new RNamedNullableValue("IdSelectedObject", new NumberWrapper()));
      generalParametersActivity.Start(activityParameters, base.Activity as IVisualActivity, "");
    }
    /// <summary>
    /// Takes the first result item as the general parameter's id. A result that is not a List of
    /// object does nothing, and an empty list makes the index 0 throw here.
    /// </summary>
    void generalParametersActivity_Terminated(IActivity sender)
    {
      generalParametersActivity.Terminated -= new TerminateEventHandler(generalParametersActivity_Terminated);
      List<Object> resultcollection = generalParametersActivity.Result.ResultObject as List<Object>;
      if (resultcollection != null)
      {
        decimal Id = Convert.ToDecimal(resultcollection[0]);
        // BeginInvoke queues the report changes to the application's UI thread, so the collections
        // bound to the view are changed there.
        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
        {
          RReportParameter added = Report.AddGeneralParameter(Id);
          added.New = true;
          if (SelectedParameter != null)
          {
            // With a parameter selected, the new one is removed through the view and reinserted
            // right after the selection, and the collection is renumbered. Without a selection it
            // stays where AddGeneralParameter put it.
            Parameters.Remove(added);
            int index = Report.Parameters.IndexOf(SelectedParameter);
            Report.Parameters.Insert(index + 1, added);
            Report.Parameters.ReorderObjects(true);
          }
          SelectedParameter = added;
        }));
      }
    }
    bool CanAddGeneralParameter()
    {
      return Report != null;
    }

    ICommand _deleteParameterCommand;
    public ICommand DeleteParameterCommand
    {
      get
      {
        if (_deleteParameterCommand == null)
          _deleteParameterCommand = new RDelegateCommand(this.DeleteParameter, this.CanDeleteParameter);
        return _deleteParameterCommand;
      }
    }
    /// <summary>
    /// After confirmation, DeleteObjects marks the selected parameters deleted and its result
    /// becomes the new selection. Errors are reset, the parameters renumbered and each revalidated
    /// with ValidateFlag(false). The view is then refreshed and the main highlighting rebuilt
    /// without the deleted labels.
    /// </summary>
    private void DeleteParameter()
    {
      if (MessageBox.Show("Удалить выделенные параметры?", "Вопрос", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
      {
        SelectedParameter = Report.Parameters.DeleteObjects(SelectedParameterCollection);
        Report.Parameters.ResetError();
        Report.Parameters.ReorderObjects();
        foreach(RReportParameter par in Report.Parameters)
        {
          bool deleted = par.Deleted;
          par.ValidateFlag(false);
        }
        refreshInCurrentThread(_parameters);

        ChangeHighlighting();
      }
    }

    /// <summary>
    /// CommitEdit ends any pending grid edit, because a ListCollectionView refuses Refresh during
    /// an add or edit transaction. The Refresh itself is queued on the dispatcher at Normal
    /// priority, so it runs after the current handler returns. A null view is ignored.
    /// </summary>
    private void refreshInCurrentThread(RListCollectionView collectionView)
    {
      if (collectionView == null)
        return;
      collectionView.CommitEdit();
      System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(collectionView.Refresh));
    }

    bool CanDeleteParameter()
    {
      return SelectedParameter != null;
    }

    ICommand _parameterUpCommand;
    public ICommand OrderParameterUpCommand
    {
      get
      {
        if (_parameterUpCommand == null)
          _parameterUpCommand = new RDelegateCommand(this.OrderParameterUp, this.CanOrderParameterUp);
        return _parameterUpCommand;
      }
    }
    /// <summary>
    /// Same as OrderColumnUp, on Report.Parameters: move to PrevPosition when valid, renumber and
    /// refresh the view.
    /// </summary>
    private void OrderParameterUp()
    {
      int index = Report.Parameters.IndexOf(SelectedParameter);
      int i = Report.Parameters.PrevPosition(index);
      if (index > 0 && i >= 0)
        Report.Parameters.Move(index, i);
      Report.Parameters.ReorderObjects();
      Parameters.Refresh();
    }
    bool CanOrderParameterUp()
    {
      return SelectedParameter != null && CanSelectedParameterMove(false);
    }

    ICommand parameterDownCommand;
    public ICommand OrderParameterDownCommand
    {
      get
      {
        if (parameterDownCommand == null)
          parameterDownCommand = new RDelegateCommand(this.OrderParameterDown, this.CanOrderParameterDown);
        return parameterDownCommand;
      }
    }
    private void OrderParameterDown()
    {
      // Same as OrderColumnDown, on Report.Parameters. It renumbers but does not refresh the view.
      int index = Report.Parameters.IndexOf(SelectedParameter);
      int i = Report.Parameters.NextPosition(index);
      if (index >= 0 && i < Report.Parameters.Count)
        Report.Parameters.Move(index, i);
      Report.Parameters.ReorderObjects();
    }
    bool CanOrderParameterDown()
    {
      return SelectedParameter != null && CanSelectedParameterMove(true);
    }


    /// <summary>
    /// Same neighbour test as for columns: true when a non-deleted parameter lies after (down) or
    /// before (up) the selection.
    /// </summary>
    private bool CanSelectedParameterMove(bool down)
    {
      if (SelectedParameter == null)
        return false;
      int index = Report.Parameters.IndexOf(SelectedParameter);
      int i = 0;
      if (down)
      {
        foreach (RReportParameter col in Report.Parameters)
        {
          if (i > index && !Report.Parameters[i].Deleted)
            return true;
          i++;
        }
      }
      else
      {
        foreach (RReportParameter col in Report.Parameters)
        {
          if (i < index && !Report.Parameters[i].Deleted)
            return true;
          i++;
        }
      }
      return false;
    }


    ICommand _parameterCopyCommand;
    public ICommand OrderParameterCopyCommand
    {
      get
      {
        if (_parameterCopyCommand == null)
          _parameterCopyCommand = new RDelegateCommand(this.ParameterCopy, this.CanParameterCopy);
        return _parameterCopyCommand;
      }
    }
    /// <summary>
    /// The copy is inserted at index when a later position exists, otherwise it is added at the
    /// end.
    /// </summary>
    private void ParameterCopy()
    {
      int index = Report.Parameters.IndexOf(SelectedParameter);
      int i = Report.Parameters.NextPosition(index);
      RReportParameter par = SelectedParameter.Copy() as RReportParameter;
      // Example: with five parameters and the third selected, index is 2. When NextPosition gives
      // a value below 5, the copy goes in at index 2, ahead of the original; otherwise it is
      // appended.
      if (index >= 0 && i < Report.Parameters.Count)
        Report.Parameters.Insert(index, par);
      else
        Report.Parameters.Add(par);
    }
    bool CanParameterCopy()
    {
      return SelectedParameter != null;
    }

    ICommand deleteAllParametersCommand;
    public ICommand DeleteAllParametersCommand
    {
      get
      {
        if (deleteAllParametersCommand == null)
          deleteAllParametersCommand = new RDelegateCommand(this.DeleteAllParameters, this.CanDeleteAllParameters);
        return deleteAllParametersCommand;
      }
    }
    /// <summary>
    /// After confirmation, marks every parameter visible in the view deleted and queues a refresh.
    /// Unlike DeleteParameter, it does not renumber, revalidate or rebuild the highlighting.
    /// </summary>
    private void DeleteAllParameters()
    {
      if (MessageBox.Show("Удалить все параметры?", "Вопрос", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
      {

        foreach (RReportParameter par in Parameters)
          par.Deleted = true;
        refreshInCurrentThread(_parameters);
      }
    }
    bool CanDeleteAllParameters()
    {
      // Count includes deleted parameters, since they stay in the collection.
      return Report != null && Report.Parameters.Count > 0;
    }

    ICommand addParameterLabelCommand;
    public ICommand AddParameterLabelCommand
    {
      get
      {
        if (addParameterLabelCommand == null)
          addParameterLabelCommand = new RDelegateCommand(this.AddParameterLabel, this.CanAddParameterLabel);
        return addParameterLabelCommand;
      }
    }
    /// <summary>
    /// Adds an empty label to the selected parameter and rebuilds the main highlighting.
    /// AutoGenerateParameter also calls it for each parameter it creates.
    /// </summary>
    private void AddParameterLabel()
    {
      if (CanAddParameterLabel())
      {
        RReportParameterLabel label = new RReportParameterLabel(SelectedParameter, true);
        SelectedParameter.ParameterLabelCollection.Add(label);

        ChangeHighlighting();
      }
    }
    bool CanAddParameterLabel()
    {
      return SelectedParameter != null;
    }

    ICommand deleteParameterLabelCommand;
    public ICommand DeleteParameterLabelCommand
    {
      get
      {
        if (deleteParameterLabelCommand == null)
          deleteParameterLabelCommand = new RDelegateCommand(this.DeleteParameterLabel, this.CanDeleteParameterLabel);
        return deleteParameterLabelCommand;
      }
    }
    /// <summary>
    /// After confirmation, the selected labels are marked deleted and the view is committed and
    /// refreshed. Errors there are only logged to the protocol, and the label collection's errors
    /// are reset either way.
    /// </summary>
    private void DeleteParameterLabel()
    {
      if (MessageBox.Show("Удалить выделенные метки параметра?", "Вопрос", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
      {
        foreach (RObject label in SelectedLabelCollection)
          label.Deleted = true;

        try
        {
          Labels.CommitEdit();
          refreshInCurrentThread(Labels);
        }
        catch (Exception ex)
        {
          REnvironment.Current.Protocol.PutExceptionMessage(ex);
        }
        SelectedParameter.ParameterLabelCollection.ResetError();
      }
    }
    bool CanDeleteParameterLabel()
    {
      return SelectedLabel != null;
    }

    ICommand moveLabelsCommand;
    public ICommand MoveLabelsCommand
    {
      get
      {
        if (moveLabelsCommand == null)
          moveLabelsCommand = new RDelegateCommand(this.MoveLabels, this.CanMoveLabels);
        return moveLabelsCommand;
      }
    }
    /// <summary>
    /// Finds labels of non-deleted parameters whose trimmed names do not occur in the query text,
    /// and appends them to the query after --, followed by 1=1. Example: labels x and y with only x
    /// in the query append --y  1=1 to the end. Contains is a plain substring test, so a name found
    /// inside a longer word counts as present.
    /// </summary>
    private void MoveLabels()
    {
      string removeParsStr = string.Empty;
      foreach (RReportParameter param in Report.Parameters)
      {
        if (!param.Deleted)
        {
          foreach (RReportParameterLabel label in param.ParameterLabelCollection)
          {
            if (!label.Deleted && !Report.Query.Contains(label.Name.Trim()))
            {
              removeParsStr = removeParsStr + label.Name + " ";
            }
          }
        }
      }
      if (removeParsStr.Length > 0)
        Report.Query += "--" + removeParsStr + " 1=1 ";
    }
    bool CanMoveLabels()
    {
      return true;
    }

    ICommand addDependenLabelCommand;
    public ICommand AddDependenLabelCommand
    {
      get
      {
        if (addDependenLabelCommand == null)
          addDependenLabelCommand = new RDelegateCommand(addDependenLabel, p => CanAddDependenLabel(p));
        return addDependenLabelCommand;
      }
    }
    /// <summary>
    /// The argument dep adds a Depends label to DependsOnParametersCollection. Any other value adds
    /// a DefaultDepends label to the default-depends collection. The new label starts with no
    /// parameter and empty strings.
    /// </summary>
    private void addDependenLabel(object par)
    {
      if (par.ToString() == "dep")
      {
        RDependedParameterLabel label = new RDependedParameterLabel(SelectedParameter, null, string.Empty, string.Empty, string.Empty, RParameterRelatationType.Depends);
        string rr = label.Error;
        SelectedParameter.DependsOnParametersCollection.Add(label);
      }
      else
      {
        RDependedParameterLabel label = new RDependedParameterLabel(SelectedParameter, null, string.Empty, string.Empty, string.Empty, RParameterRelatationType.DefaultDepends);
        string rr = label.Error;
        SelectedParameter.DefaultDependsOnParametersCollection.Add(label);
      }
    }
    bool CanAddDependenLabel(object par)
    {
      return SelectedParameter != null;
    }

    ICommand _deleteDependenLabelCommand;
    public ICommand DeleteDependenLabelCommand
    {
      get
      {
        if (_deleteDependenLabelCommand == null)
          _deleteDependenLabelCommand = new RDelegateCommand(this.DeleteDependenLabel, this.CanDeleteDependenLabel);
        return _deleteDependenLabelCommand;
      }
    }
    /// <summary>
    /// The argument default picks the default-depends grid; any other value, including null, picks
    /// the depends grid. After confirmation the selected labels are marked deleted, that view is
    /// refreshed and that collection's errors are reset.
    /// </summary>
    private void DeleteDependenLabel(object par)
    {
      if (par != null && par.ToString() == "default")
      {
        if (MessageBox.Show("Удалить выделенные метки зависимости параметра?", "Вопрос", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
        {
          foreach (RObject label in SelectedDefaultDependedLabelCollection)
            label.Deleted = true;
          refreshInCurrentThread(DefaultDependedLabels);
          SelectedParameter.DefaultDependsOnParametersCollection.ResetError();
        }
      }
      else
      {
        if (MessageBox.Show("Удалить выделенные метки зависимости параметра?", "Вопрос", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
        {
          foreach (RObject label in SelectedDependedLabelCollection)
            label.Deleted = true;
          refreshInCurrentThread(DependedLabels);
          SelectedParameter.DependsOnParametersCollection.ResetError();
        }
      }
    }
    /// <summary>
    /// Enabled only when the grid named by the argument has a non-empty selection.
    /// </summary>
    bool CanDeleteDependenLabel(object par)
    {
      if (par != null && par.ToString() == "default")
      {
        if (SelectedDefaultDependedLabelCollection == null || SelectedDefaultDependedLabelCollection.Count == 0)
          return false;
      }
      else if (SelectedDependedLabelCollection == null || SelectedDependedLabelCollection.Count == 0)
        return false;
      return true;
    }

    ICommand addMinDependenLabelCommand;
    public ICommand AddMinDependenLabelCommand
    {
      get
      {
        if (addMinDependenLabelCommand == null)
          addMinDependenLabelCommand = new RDelegateCommand(this.addMinDependenLabel, this.CanAddMinDependenLabel);
        return addMinDependenLabelCommand;
      }
    }
    /// <summary>
    /// Same as the depends case, with relation type DependsMinKey, added to
    /// MinDependsOnParametersCollection.
    /// </summary>
    private void addMinDependenLabel()
    {
      RDependedParameterLabel label = new RDependedParameterLabel(SelectedParameter, null, string.Empty, string.Empty, string.Empty, RParameterRelatationType.DependsMinKey);
      string rr = label.Error;
      SelectedParameter.MinDependsOnParametersCollection.Add(label);
    }
    bool CanAddMinDependenLabel()
    {
      return SelectedParameter != null;
    }

    ICommand deleteMinDependenLabelCommand;
    public ICommand DeleteMinDependenLabelCommand
    {
      get
      {
        if (deleteMinDependenLabelCommand == null)
          deleteMinDependenLabelCommand = new RDelegateCommand(this.DeleteMinDependenLabel, this.CanDeleteMinDependenLabel);
        return deleteMinDependenLabelCommand;
      }
    }
    /// <summary>
    /// After confirmation, marks the selected min labels deleted and queues a refresh of the min
    /// view.
    /// </summary>
    private void DeleteMinDependenLabel()
    {
      if (MessageBox.Show("Удалить выделенную метку зависимости параметра?", "Вопрос", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
      {
        foreach (RObject label in MinSelectedDependedLabelCollection)
          label.Deleted = true;
        refreshInCurrentThread(MinDependedLabels);
      }
    }
    bool CanDeleteMinDependenLabel()
    {
      return MinSelectedDependedLabel != null;
    }

    ICommand addMaxDependenLabelCommand;
    public ICommand AddMaxDependenLabelCommand
    {
      get
      {
        if (addMaxDependenLabelCommand == null)
          addMaxDependenLabelCommand = new RDelegateCommand(this.addMaxDependenLabel, this.CanAddMaxDependenLabel);
        return addMaxDependenLabelCommand;
      }
    }
    /// <summary>
    /// Same as the min case, with DependsMaxKey, added to MaxDependsOnParametersCollection.
    /// </summary>
    private void addMaxDependenLabel()
    {
      RDependedParameterLabel label = new RDependedParameterLabel(SelectedParameter, null, string.Empty, string.Empty, string.Empty, RParameterRelatationType.DependsMaxKey);
      string rr = label.Error;
      SelectedParameter.MaxDependsOnParametersCollection.Add(label);
    }
    bool CanAddMaxDependenLabel()
    {
      return SelectedParameter != null;
    }

    ICommand deleteMaxDependenLabelCommand;
    public ICommand DeleteMaxDependenLabelCommand
    {
      get
      {
        if (deleteMaxDependenLabelCommand == null)
          deleteMaxDependenLabelCommand = new RDelegateCommand(this.DeleteMaxDependenLabel, this.CanDeleteMaxDependenLabel);
        return deleteMaxDependenLabelCommand;
      }
    }
    /// <summary>
    /// After confirmation, marks the selected max labels deleted and queues a refresh of the max
    /// view.
    /// </summary>
    private void DeleteMaxDependenLabel()
    {
      if (MessageBox.Show("Удалить выделенную метку зависимости параметра?", "Вопрос", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
      {
        foreach (RObject label in MaxSelectedDependedLabelCollection)
          label.Deleted = true;
        refreshInCurrentThread(MaxDependedLabels);
      }
    }
    bool CanDeleteMaxDependenLabel()
    {
      return MaxSelectedDependedLabel != null;
    }

    ICommand _selectParamReportCommand;
    public ICommand SelectParamReportCommand
    {
      get
      {
        if (_selectParamReportCommand == null)
          _selectParamReportCommand = new RDelegateCommand(x => SelectParamReport(x), x => CanSelectParamReport(x));
        return _selectParamReportCommand;
      }
    }

    string _startedCommand;
    /// <summary>
    /// The argument picks the action and is kept in _startedCommand for the callback. Null or empty
    /// sets the remembered parameter's ParamReport to the standard report metadata type. report and
    /// SelectValuesReport open a report picker. DeleteSelectValuesReport clears the select-values
    /// report name and column. Any other value does nothing.
    /// </summary>
    private void SelectParamReport(object x)
    {
      _startedCommand = string.Empty;
      if (x != null)
        _startedCommand = x.ToString();
      switch (_startedCommand)
      {
        case "":
          // CanSelectParamReport needs a selected parameter, and selecting one also sets
          // _oldSelectedParameter, so the field is set by the time this runs.
          _oldSelectedParameter.ParamReport = RTypePull.GetMetadataType(RObjectStandardTypes.Report) as IReport;
          break;
        case "report":
        case "SelectValuesReport":
          {
            // Errors left in the script state are cleared before the picker starts.
            base.ScriptState.ErrorCollection.Clear();
            var act = new DataGridActivity(base.ScriptState)
            {
              SelectObject = new BoolWrapper(new System.Nullable<bool>(true)),
              IdSelectedObject = new NumberWrapper(),
              TypeSelectedObject = new NumberWrapper(),
              ReportName = new StringWrapper("Reports"),
              FilterBehavior = new NumberWrapper(1)
            };
            act.Terminated += SelectReportActivity_Terminated;
            act.Start(new ActivityParameters(), base.Activity as IVisualActivity, "Выберите отчет");
            break;
          }
        case "DeleteSelectValuesReport":
          {
            SelectedParameter.SelectValuesReportName = null;
            SelectedParameter.SelectValuesReportColumnName = null;
            break;
          }
      } 
    }

    /// <summary>
    /// Reads the picked report id, if any. On the UI thread it writes that report's short name to
    /// the remembered parameter: as ParamReportShortNameOrTypeId for report, or as
    /// SelectValuesReportName for SelectValuesReport. Dispatcher.Invoke waits until that is done.
    /// An empty pick changes nothing.
    /// </summary>
    private void SelectReportActivity_Terminated(IActivity sender)
    {
      try
      {
        DataGridActivity act = sender as DataGridActivity;
        act.Terminated -= SelectReportActivity_Terminated;

        if (!(act.IdSelectedObject == null) && !act.IdSelectedObject.IsNull)
        {
          decimal selectedObjId = Convert.ToDecimal(act.IdSelectedObject.Value);

          System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(
            () =>
            {
              if (_oldSelectedParameter != null)
              {
                if (_startedCommand == "report")
                {
                  _oldSelectedParameter.ParamReportShortNameOrTypeId = RReportsList.GetShortName(selectedObjId);
                }
                if (_startedCommand == "SelectValuesReport")
                {
                  _oldSelectedParameter.SelectValuesReportName = RReportsList.GetShortName(selectedObjId);
                }
              }
              else
                REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка выделенного параметра"));
            }));
        }
      }
      catch (Exception ex)
      {
        REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка начитки перехода", ex));
      }
    }

    /// <summary>
    /// Report-type parameters enable every action. Other types enable SelectValuesReport, and
    /// enable DeleteSelectValuesReport only when a select-values report name is set.
    /// </summary>
    private bool CanSelectParamReport(object x)
    {
      if (SelectedParameter != null && SelectedParameter.ParameterType == CYDALIXParameterType.Report)
        return true;
      if (SelectedParameter != null && SelectedParameter.ParameterType != CYDALIXParameterType.Report && x != null &&
        (x.ToString() == "SelectValuesReport" || (!String.IsNullOrWhiteSpace(SelectedParameter.SelectValuesReportName) && x.ToString() == "DeleteSelectValuesReport")))
        return true;
      return false;
    }

    ICommand _addChaildParameterMappingCommand;
    public ICommand AddChaildParameterMappingCommand
    {
      get
      {
        if (_addChaildParameterMappingCommand == null)
          _addChaildParameterMappingCommand = new RDelegateCommand(this.AddChaildParameterMapping, this.CanAddChaildParameterMapping);
        return _addChaildParameterMappingCommand;
      }
    }
    /// <summary>
    /// Makes a mapping sourced from the parent report for the selected parameter and adds it to the
    /// report's collection. RefreshReportMapping is called before the view is committed and
    /// refreshed.
    /// </summary>
    private void AddChaildParameterMapping()
    {
      RReportReportMapping mapping = new RReportReportMapping(Report, SelectedParameter);
      mapping.New = true;
      mapping.SourceType = ReportMappingSourceType.ParentReport;
      Report.ReportParamMappingCollection.Add(mapping);
      Report.RefreshReportMapping();
      ChaidParametersMappingView.CommitEdit();
      ChaidParametersMappingView.Refresh();
    }
    bool CanAddChaildParameterMapping()
    {
      // Enabled only for a selected parameter of type Report.
      return Report != null && SelectedParameter != null && SelectedParameter.ParameterType == CYDALIXParameterType.Report;
    }

    ICommand _deleteChaildParameterMappingCommand;
    public ICommand DeleteChaildParameterMappingCommand
    {
      get
      {
        if (_deleteChaildParameterMappingCommand == null)
          _deleteChaildParameterMappingCommand = new RDelegateCommand(this.DeleteChaildParameterMapping, this.CanDeleteChaildParameterMapping);
        return _deleteChaildParameterMappingCommand;
      }
    }
    /// <summary>
    /// Marks the selected mappings deleted and refreshes the view directly, without asking for
    /// confirmation.
    /// </summary>
    private void DeleteChaildParameterMapping()
    {
      foreach (RObject mapping in SelectedChaildParameterMappingCollection)
        mapping.Deleted = true;
      ChaidParametersMappingView.CommitEdit();
      ChaidParametersMappingView.Refresh();
    }
    bool CanDeleteChaildParameterMapping()
    {
      return Report != null && SelectedParameter != null && SelectedParameter.ParameterType == CYDALIXParameterType.Report && SelectedChaildParameterMappingCollection != null;
    }

    #endregion //parameters


    ICommand _addTransitionCommand;
    public ICommand AddTransitionCommand
    {
      get
      {
        if (_addTransitionCommand == null)
          _addTransitionCommand = new RDelegateCommand(p => AddTransition(p), p => CanAddTransition(p));
        return _addTransitionCommand;
      }
    }

    /// <summary>
    /// The argument routes the action. changeReport and changeOperation retarget the selected
    /// transition, AddFromOtherReport copies transitions from a picked report, and null adds a new
    /// transition. Other strings do nothing.
    /// </summary>
    private void AddTransition(object param)
    {
      if (param != null)
      {
        switch (param.ToString())
        {
          case "changeReport":
            ChangeTargetInTransition(true);
            break;
          case "changeOperation":
            ChangeTargetInTransition(false);
            break;
          case "AddFromOtherReport":
            addTransitionsFromOtherReport();
            break;
        }
      }
      else
        addNewTransition();
    }

    /// <summary>
    /// Opens a picker over the Reports list for true, or the TypicalOperation list for false. The
    /// callback tells the two apart by the picker report's ShortName.
    /// </summary>
    private void ChangeTargetInTransition(bool rep)
    {
      string reportName;
      string msg;
      if (rep)
      {
        reportName = "Reports";
        msg = "отчет";
      }
      else
      {
        reportName = "TypicalOperation";
        msg = "операцию";
      }

      var act = new DataGridActivity(base.ScriptState)
      {
        SelectObject = new BoolWrapper(new System.Nullable<bool>(true)),
        IdSelectedObject = new NumberWrapper(),
        TypeSelectedObject = new NumberWrapper(),
        ReportName = new StringWrapper(reportName),
        FilterBehavior = new NumberWrapper(1)
      };
      act.Terminated += ChangeReportInTransitionActivityTerminated;
      act.Start(new ActivityParameters(), base.Activity as IVisualActivity, "Выберите " + msg);
    }

    /// <summary>
    /// For a report pick, the selected transition is cast to RReport2ReportTransition; otherwise to
    /// RReport2OperationTransition. When the selected transition is of the other kind the cast
    /// gives null, and the resulting exception is caught and shown.
    /// </summary>
    private void ChangeReportInTransitionActivityTerminated(IActivity sender)
    {
      try
      {
        DataGridActivity act = sender as DataGridActivity;
        act.Terminated -= ChangeReportInTransitionActivityTerminated;

        if (!(act.IdSelectedObject == null) && !act.IdSelectedObject.IsNull)
        {
          if (act.Report.ShortName == "Reports")
          {
            (SelectedTransition as RReport2ReportTransition).TargetReportName = RReportsList.GetShortName(act.IdSelectedObject.Value.Value);
            return;
          }
          else
          {
            (SelectedTransition as RReport2OperationTransition).TargetOperationID = Convert.ToDecimal(act.IdSelectedObject.Value);
            return;
          }
        }
      }
      catch (Exception ex)
      {
        REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка начитки перехода", ex));
      }
    }

    private void addTransitionsFromOtherReport()
    {
      var act = new DataGridActivity(base.ScriptState)
      {
        SelectObject = new BoolWrapper(new System.Nullable<bool>(true)),
        IdSelectedObject = new NumberWrapper(),
        TypeSelectedObject = new NumberWrapper(),
        ReportName = new StringWrapper("Reports"),
        FilterBehavior = new NumberWrapper(1)
      };
      act.Terminated += AddTransionFromOtherReportActivityTerminated;
      act.Start(new ActivityParameters(), base.Activity as IVisualActivity, "Выберите отчет, переходы которого будут скопированы");
    }
    /// <summary>
    /// Loads the picked report by short name. On the UI thread it merges that report's transitions
    /// into this one, shows one line per merged item (the fourth tuple item), renumbers and
    /// refreshes. A source with no transitions only gets a message.
    /// </summary>
    private void AddTransionFromOtherReportActivityTerminated(IActivity sender)
    {
      try
      {
        DataGridActivity act = sender as DataGridActivity;
        act.Terminated -= AddTransionFromOtherReportActivityTerminated;

        if (!(act.IdSelectedObject == null))
        {
          // An empty pick returns before any report is loaded.
          if (act.IdSelectedObject.IsNull) return;

          string transSourceName = RReportsList.GetShortName(act.IdSelectedObject.Value.Value);
          CydaLixReport rep = CydaLixReport.GetReport(transSourceName);

          System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(
            () =>
            {
              if (rep.Transitions.Count == 0)
              {
                REnvironment.Current.ShowMessage("В отчете " + transSourceName + " нет переходов", "Сообщение",
                  MessageBoxServiceButton.OK, MessageBoxServiceImage.Information);
                return;
              }
              
              var mergedTransitions = new List<Tuple<RMergingResultFlag, RReportTransition, decimal?, String>>();

              Report.MergeTransitions(rep, mergedTransitions);
              StringBuilder sb = new StringBuilder();
              foreach(var mrgItem in mergedTransitions)
                sb.AppendLine(mrgItem.Item4);              
              REnvironment.Current.ShowMessage(sb.ToString(), "Будут загружены переходы", MessageBoxServiceButton.OK, MessageBoxServiceImage.Information);

              Report.Transitions.ReorderObjects();
              Transitions.Refresh();
            }));
        }
      }
      catch (Exception ex)
      {
        REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка начитки перехода", ex));
      }
    }

    /// <summary>
    /// The dialog's Rez picks the target: 0 a report, 1 an operation, anything else a fixed
    /// operation chosen by system name. The fixed operation transition is added at once when the
    /// name parses. When it does not parse, control goes on to the picker with an empty list name.
    /// </summary>
    private void addNewTransition()
    {
      AddTransitionDialog addTransition = new AddTransitionDialog();
      addTransition.Top = 500;
      addTransition.Left = 500;

      addTransition.ShowDialog();
      if (addTransition.Ok)
      {
        string reportName = String.Empty;
        if (addTransition.Rez == 0)
          reportName = "Reports";
        else if (addTransition.Rez == 1)
          reportName = "TypicalOperation";
        else
        {
          RReport2OperationTransition newTransFixOp = new RReport2OperationTransition(Report);
          TypicalOperationSystemName systemName;
          if (Enum.TryParse<TypicalOperationSystemName>(addTransition.OperationSystemName, out systemName))
          {
            newTransFixOp.TargetOperationSystemName = systemName;
            Report.Transitions.Add(newTransFixOp);
            return;
          }
        }
        base.ScriptState.ErrorCollection.Clear();
        var act = new DataGridActivity(base.ScriptState)
          {
            SelectObject = new BoolWrapper(new System.Nullable<bool>(true)),
            IdSelectedObject = new NumberWrapper(),
            TypeSelectedObject = new NumberWrapper(),
            ReportName = new StringWrapper(reportName),
            FilterBehavior = new NumberWrapper(1)
          };
        act.Terminated += AddNewTransionActivityTerminated;
        act.Start(new ActivityParameters(), base.Activity as IVisualActivity, "Выберите источник перехода");
      }
    }

    /// <summary>
    /// Builds a report or an operation transition from the pick, depending on the picker's list
    /// name. On the UI thread it adds it, renumbers, refreshes and selects it. An empty pick
    /// returns without adding anything.
    /// </summary>
    private void AddNewTransionActivityTerminated(IActivity sender)
    {
      try
      {
        DataGridActivity act = sender as DataGridActivity;
        act.Terminated -= AddNewTransionActivityTerminated;

        if (!(act.IdSelectedObject == null))
        {
          RReportTransition newTransition = null;

          if (act.ReportName.Value == "Reports")
          {
            if (act.IdSelectedObject.IsNull)
              return;
            string reportName = RReportsList.GetShortName(act.IdSelectedObject.Value.Value);
            newTransition = new RReport2ReportTransition(Report);
            (newTransition as RReport2ReportTransition).TargetReportName = reportName;
          }
          else
          {
            if (act.IdSelectedObject.IsNull)
              return;
            newTransition = new RReport2OperationTransition(Report);
            (newTransition as RReport2OperationTransition).TargetOperationID = Convert.ToDecimal(act.IdSelectedObject.Value);
          }

          newTransition.New = true;
          System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(
            () =>
            {
              // The selection is cleared before the add and set to the new transition only after
              // the view has been refreshed.
              SelectedTransition = null;
              Report.Transitions.Add(newTransition);
              Report.Transitions.ReorderObjects();
              Transitions.Refresh();
              SelectedTransition = newTransition;
            }));
        }
      }
      catch (Exception ex)
      {
        REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка начитки перехода", ex));
      }
    }

    private bool CanAddTransition(Object param)
    {
      return Report != null;
    }

    ICommand deleteTransitionCommand;
    public ICommand DeleteTransitionCommand
    {
      get
      {
        if (deleteTransitionCommand == null)
          deleteTransitionCommand = new RDelegateCommand(this.DeleteTransition, this.CanDeleteTransition);
        return deleteTransitionCommand;
      }
    }
    /// <summary>
    /// After confirmation, DeleteObjects marks the selected transitions deleted and its result
    /// becomes the selection. Then the transitions are renumbered, the view refreshed and the
    /// errors reset.
    /// </summary>
    private void DeleteTransition()
    {
      if (CanDeleteTransition() && MessageBox.Show("Удалить выделенные переходы?", "Вопрос", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
      {
        SelectedTransition = Report.Transitions.DeleteObjects(SelectedTransitionCollection);
        Report.Transitions.ReorderObjects();
        refreshInCurrentThread(Transitions);
        Report.Transitions.ResetError();
      }
    }
    bool CanDeleteTransition()
    {
      return SelectedTransitionCollection != null;
    }

    ICommand addMappingCommand;
    public ICommand AddMappingCommand
    {
      get
      {
        if (addMappingCommand == null)
          addMappingCommand = new RDelegateCommand(this.AddTransitionMapping, this.CanAddTransitionMapping);
        return addMappingCommand;
      }
    }
    /// <summary>
    /// Makes a mapping for the selected transition, marks it new and adds it to that transition's
    /// Mappings.
    /// </summary>
    private void AddTransitionMapping()
    {
      if (CanAddTransitionMapping())
      {
        RReportTransitionMapping mapping = new RReportTransitionMapping(Report, SelectedTransition);
        mapping.New = true;
        SelectedTransition.Mappings.Add(mapping);
      }
    }
    bool CanAddTransitionMapping()
    {
      return SelectedTransition != null;
    }

    ICommand deleteMappingCommand;
    public ICommand DeleteMappingCommand
    {
      get
      {
        if (deleteMappingCommand == null)
          deleteMappingCommand = new RDelegateCommand(this.DeleteMapping, this.CanDeleteMapping);
        return deleteMappingCommand;
      }
    }
    /// <summary>
    /// After confirmation, marks the selected mappings deleted, refreshes the mappings view and
    /// resets the transition's mapping errors.
    /// </summary>
    private void DeleteMapping()
    {
      if (CanDeleteMapping() && MessageBox.Show("Удалить выделенные маппинги?", "Вопрос", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
      {
        foreach (RObject map in SelectedMappingCollection)
          map.Deleted = true;
        refreshInCurrentThread(Mappings);
        SelectedTransition.Mappings.ResetError();
      }
    }
    bool CanDeleteMapping()
    {
      return SelectedMappingCollection != null && Mappings != null;
    }

    ICommand _orderTransitionUpCommand;
    public ICommand OrderTransitionUpCommand
    {
      get
      {
        if (_orderTransitionUpCommand == null)
          _orderTransitionUpCommand = new RDelegateCommand(this.OrderTransitionUp, this.CanOrderTransitionUp);
        return _orderTransitionUpCommand;
      }
    }
    /// <summary>
    /// Same as OrderColumnUp, on Report.Transitions: move to PrevPosition when valid, renumber and
    /// refresh the view.
    /// </summary>
    private void OrderTransitionUp()
    {
      int index = Report.Transitions.IndexOf(SelectedTransition);
      int i = Report.Transitions.PrevPosition(index);
      if (index > 0 && i >= 0)
        Report.Transitions.Move(index, i);
      Report.Transitions.ReorderObjects();
      Transitions.Refresh();
    }
    bool CanOrderTransitionUp()
    {
      return SelectedTransition != null && CanSelectedTransitionMove(false);
    }

    ICommand _orderTransitionDownCommand;
    public ICommand OrderTransitionDownCommand
    {
      get
      {
        if (_orderTransitionDownCommand == null)
          _orderTransitionDownCommand = new RDelegateCommand(this.OrderTransitionDown, this.CanOrderTransitionDown);
        return _orderTransitionDownCommand;
      }
    }
    private void OrderTransitionDown()
    {
      // Same as OrderColumnDown, on Report.Transitions. It renumbers without refreshing the view.
      int index = Report.Transitions.IndexOf(SelectedTransition);
      int i = Report.Transitions.NextPosition(index);
      if (index >= 0 && i < Report.Transitions.Count)
        Report.Transitions.Move(index, i);
      Report.Transitions.ReorderObjects();
    }
    bool CanOrderTransitionDown()
    {
      return SelectedTransition != null && CanSelectedTransitionMove(true);
    }

    /// <summary>
    /// Same neighbour test as for columns: true when a non-deleted transition lies after (down) or
    /// before (up) the selection.
    /// </summary>
    private bool CanSelectedTransitionMove(bool down)
    {
      if (SelectedTransition == null)
        return false;
      int index = Report.Transitions.IndexOf(SelectedTransition);
      int i = 0;
      if (down)
      {
        foreach (RReportTransition col in Report.Transitions)
        {
          if (i > index && !Report.Transitions[i].Deleted)
            return true;
          i++;
        }
      }
      else
      {
        foreach (RReportTransition col in Report.Transitions)
        {
          if (i < index && !Report.Transitions[i].Deleted)
            return true;
          i++;
        }
      }
      return false;
    }

    #region Общие комманды, методы, процедуры
    ICommand _saveReportCommand;
    public ICommand SaveReportCommand
    {
      get
      {
        if (_saveReportCommand == null)
          _saveReportCommand = new RDelegateCommand(this.SaveReport, this.CanSaveReport);
        return _saveReportCommand;
      }
    }
    /// <summary>
    /// Also updates HasError from Report.OldValidate on every call. When validation fails it
    /// returns true, which keeps Save enabled so SaveReport can show the errors. Otherwise it is
    /// true only when no column description is loading and the report needs saving.
    /// </summary>
    bool CanSaveReport()
    {
      Boolean can = false;
      this.HasError = !Report.OldValidate();
      if (HasError)
        can = true;

      else if (CanTest_())
        can = Report.NeedToSave;
      return can;
    }
    /// <summary>
    /// Shows collected errors and warnings first and stops when ShowErrors returns false. Saving
    /// runs in a provider transaction under a lock on the provider: commit on success, rollback and
    /// rethrow on failure. The outer catch shows and logs the failure. Afterwards the parameter
    /// with the remembered name is selected again, whether or not saving succeeded.
    /// </summary>
    void SaveReport()
    {
      string s = null;
      try
      {
        if (CanSaveReport())
        {
          //проверка ошибок и или предупреждений.
          if (Report.AllErrorsAndWarnings.Count > 0)
          {
            RErrorCollection allErrors = new RErrorCollection();
            allErrors.AddRange(Report.AllErrorsAndWarnings);
            Boolean can = ShowErrors(allErrors);
            if (!can)
              return;
          }

          using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
          {
            lock (provider)
            {
              provider.BeginTransaction(ScriptState);
              try
              {
                ///Делаем это чтобы при перезагрузке всегда последний выбранный параметр становился таковым, а не браковленный параметр - аск
                if (SelectedParameter != null)
                  s = SelectedParameter.Name;
                SelectedParameter = null;
                ///Сохраняем выбранный объект
                Report.Save(provider);
                provider.Commit();
              }
              catch (Exception)
              {
                provider.Rollback();
                throw;
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        ShowErrors(ex);
        REnvironment.Current.Protocol.PutExceptionMessage(new Exception("Сохранение отчета ", ex));
      }
      // Matching by name finds the parameter even when saving replaced the objects in
      // Report.Parameters. If several share the name, the last one is selected.
      if (!String.IsNullOrWhiteSpace(s))
        foreach (RReportParameter rp in Report.Parameters)
          if (rp.Name == s)
            SelectedParameter = rp;
    }

    /// <summary>
    /// Results of hasRight, computed on the first can-execute check and kept until the view model
    /// goes away.
    /// </summary>
    private Boolean? _hasRightToTable;
    private Boolean? _hasRightToMaster;

    #region Методы для проверки прав на вызов активити
    /// <summary>
    /// Needs the right to the report itself, and then the right to the typical operation with the
    /// given system name.
    /// </summary>
    private bool hasRight(TypicalOperationSystemName systemName)
    {
      bool could = RightsHelper.HasRight(Report);
      if(could)
      {
        ITypicalOperation typicalOperation = base.GetTypicalOperationByTypicalOperationSystemName(systemName);
        could = RightsHelper.HasRight(typicalOperation);
      }
      return could;
    }
    #endregion
    ICommand _executeReportCommand;
    public ICommand ExecuteReportCommand
    {
      get
      {
        if (_executeReportCommand == null)
          _executeReportCommand = new RDelegateCommand(ExecuteReport, CanExecuteReportToTable);
        return _executeReportCommand;
      }
    }
    /// <summary>
    /// After PrepareExecute passes, it runs the report in a test DataGridActivity.
    /// gridActivity_Started titles that activity's view.
    /// </summary>
    void ExecuteReport()
    {
      if (PrepareExecute())
      {
        DataGridActivity gridActivity = new DataGridActivity(base.ScriptState)
        {
          Report = Report,
          FilterBehavior = new NumberWrapper(1),
          ForTest = true
        };

        ActivityParameters activityParameters = new ActivityParameters();
        gridActivity.Start(activityParameters);
        gridActivity.Started += new EventHandler(gridActivity_Started);
      }
    }
    /// <summary>
    /// Shared by the table and master runs. It detaches itself and titles the activity's view with
    /// the report name.
    /// </summary>
    void gridActivity_Started(object sender, EventArgs e)
    {
      RBasePhaseActivity activity = sender as RBasePhaseActivity;
      activity.Started -= new EventHandler(gridActivity_Started);
      if (activity.ViewModel != null)
        activity.ViewModel.Title = "Тестовое выполнение отчета\"" + Report.Name + "\"";
    }
    /// <summary>
    /// Enabled when no column description is loading and the user holds the ReportTable right,
    /// checked once and cached. CanExecuteReportToMaster does the same with the ReportMaster right.
    /// </summary>
    bool CanExecuteReportToTable()
    {
     
      if (CanTest_())
      {
        if (_hasRightToTable == null)
          _hasRightToTable = hasRight(TypicalOperationSystemName.ReportTable);

        return _hasRightToTable.GetValueOrDefault() && _hasRightToTable.HasValue;
      }
      return false;
    }
    bool CanExecuteReportToMaster()
    {
      if (CanTest_())
      {
        if (_hasRightToMaster == null)
          _hasRightToMaster = hasRight(TypicalOperationSystemName.ReportMaster);

        return _hasRightToMaster.GetValueOrDefault() && _hasRightToMaster.HasValue;
      }
      return false;
    }

    ICommand _masterExecuteReportCommand;
    public ICommand MasterExecuteReportCommand
    {
      get
      {
        if (_masterExecuteReportCommand == null)
          _masterExecuteReportCommand = new RDelegateCommand(this.MasterExecuteReport, this.CanExecuteReportToMaster);
        return _masterExecuteReportCommand;
      }
    }
    /// <summary>
    /// After PrepareExecute passes, it runs the report in a test RMasterReportActivity, with
    /// ShowFilter set to Show and the title handler attached before Start.
    /// </summary>
    void MasterExecuteReport()
    {
      if (PrepareExecute())
      {
        RMasterReportActivity act = new RMasterReportActivity(base.ScriptState) { Report = Report, ForTest = true };
        ActivityParameters activityParameters = new ActivityParameters();
        act.Started += new EventHandler(gridActivity_Started);
        activityParameters.Add(new RNamedNullableValue("ShowFilter", new StringWrapper("Show")));
        act.Start(activityParameters);
      }
    }

    /// <summary>
    /// Gathers the error texts, not warnings, of non-deleted parameters into one message, one line
    /// per error, such as "p1" followed by the text. With no errors it resets parameter and query
    /// metadata and returns true. Otherwise it shows the message and returns false.
    /// </summary>
    private bool PrepareExecute()
    {
      string mess = string.Empty;
      List<RErrorData> errorCollection;
      foreach (RReportParameter param in Report.Parameters)
      {
        // Errors are fetched for deleted parameters too, but the check below skips them.
        errorCollection = param.GetErrorsAndWarnings();
        if (!param.Deleted)
          foreach (RErrorData error in errorCollection)
            if(error.IsError)
              mess =  mess +  " \"" + param.Name + "\"  " + error.Text + Environment.NewLine;
      }
      if(String.IsNullOrEmpty(mess))
      {
        Report.ResetParameterMetadata();
        Report.ResetQueryMetadata();
        return true;
      }
      MessageBox.Show(mess, "Ошибки при формировании параметров ", MessageBoxButton.OK, MessageBoxImage.Error);
      return false;
    }

    ICommand test_Command;
    public ICommand Validate_Command
    {
      get
      {
        if (test_Command == null)
          test_Command = new RDelegateCommand(this.Test_, this.CanTest_);
        return test_Command;
      }
    }
    /// <summary>
    /// Checks parameters first, then refreshes the report's SQL column collection with both flags
    /// true.
    /// </summary>
    private void Test_()
    {
      if (PrepareExecute())
        Report.UpdateSqlColumnCollection(true, true);
    }
    /// <summary>
    /// Test runs are allowed when no column description is loading, that is, when its state is
    /// neither Primary nor Busy.
    /// </summary>
    bool CanTest_()
    {
      return
            Report.CollDiscr == null || !(Report.CollDiscr.State == RAsyncCollectionState.Primary ||
            (Report.CollDiscr.State == RAsyncCollectionState.Busy));
    }

    ICommand testFilterCommand;
    public ICommand TestFilterCommand
    {
      get
      {
        if (testFilterCommand == null)
          testFilterCommand = new RDelegateCommand(this.TestFilter, this.CanTestFilter);
        return testFilterCommand;
      }
    }
    /// <summary>
    /// After PrepareExecute passes, it opens a FilterActivityWind for the report with a test title.
    /// </summary>
    private void TestFilter()
    {
      if (PrepareExecute())
      {
        FilterActivityWind actB = new FilterActivityWind(Report, null);
        ActivityParameters activityParameters = new ActivityParameters();
        
        actB.Title = "Тестовый показ фильтра\"" + Report.Name + "\"";
        actB.Start();
      }
    }
    bool CanTestFilter()
    {
      return true;
    }

    #endregion //Common

    #region Форма
    /// <summary>
    /// По нажатии на кнопку, показывает форму
    /// </summary>
    ICommand showToolTipWindowCommand;
    public ICommand ShowToolTipWindowCommand
    {
      get
      {
        if (showToolTipWindowCommand == null)
          showToolTipWindowCommand = new RDelegateCommand(p => ShowToolTipWindow(p), null);
        return showToolTipWindowCommand;
      }
    }
    /// <summary>
    /// Shows the description of the word under the editor's cursor in a tool window 10 pixels below
    /// the mouse. The window is made once and owned by the editor's window. An empty word or a name
    /// not in FieldsDescription hides it.
    /// </summary>
    private void ShowToolTipWindow(object parameter)
    {
      RTextEditor editor = parameter as RTextEditor;
      if (editor == null)
        return;
      string fdp = editor.WordUnderCursor;
      string descr = string.Empty;
      if (fdp.Length == 0)
      {
        if (ToolTipWindow != null)
          ToolTipWindow.Visibility = Visibility.Hidden;
        return;
      }
      if (FieldsDescription.Keys.Contains(fdp))
      {
        descr = ((RCompletionData)FieldsDescription[fdp]).SrtingDescription;
        if (ToolTipWindow == null)
        {
          ToolTipWindow = new ToolTipWindow();
          ToolTipWindow.Owner = Window.GetWindow(editor.TextArea);
        }
        ToolTipWindow.Visibility = Visibility.Visible;
        ToolTipWindow.Content = descr;
        Point mouse = MouseUtilities.GetPosition();
        ToolTipWindow.Top = mouse.Y + 10;
        ToolTipWindow.Left = mouse.X ;
      }
      else
      {
        if (ToolTipWindow != null)
          ToolTipWindow.Visibility = Visibility.Hidden;
      }
    }

    private bool CanShowToolTipWindow()
    {
      return true;
    }
    private ToolTipWindow ToolTipWindow;
    #endregion

    /// <summary>
    /// On the UI thread it removes the filters from the cached views and drops them before the base
    /// close. Called from another thread, it only queues base.OnClose on the dispatcher and leaves
    /// the views alone.
    /// </summary>
    protected override void OnClose()
    {
      if (System.Windows.Application.Current.Dispatcher.CheckAccess())
      {
        if (_forms != null)
        {
          // Filter holds a delegate bound to this view model, so setting it to null removes that
          // reference from the view.
          _forms.Filter = null;
          _forms = null;
        }
        if (_parameters != null)
        {
          _parameters.Filter = null;
          _parameters = null;
        }
        if (_columns != null)
        {
          _columns.Filter = null;
          _columns = null;
        }
        if (_transitions != null)
        {
          _transitions.Filter = null;
          _transitions = null;
        }
        if (_instructions != null)
        {
          _instructions.Filter = null;
          _instructions = null;
        }
        if (_labels != null)
        {
          _labels.Filter = null;
          _labels = null;
        }
        if (_dependedLabels != null)
        {
          _dependedLabels.Filter = null;
          _dependedLabels = null;
        }
        if (_defaultDependedLabels != null)
        {
          _defaultDependedLabels.Filter = null;
          _defaultDependedLabels = null;
        }
        if (minDependedLabels != null)
        {
          minDependedLabels.Filter = null;
          minDependedLabels = null;
        }
        if (maxDependedLabels != null)
        {
          maxDependedLabels.Filter = null;
          maxDependedLabels = null;
        }
        if (mappings != null)
        {
          mappings.Filter = null;
          mappings = null;
        }
        _sqlEditorMenuItems = null;
        base.OnClose();
        return;
      }
      System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
      {
        base.OnClose();
      }));
    }

    /// <summary>
    /// Read-only editors close without prompts. Otherwise, a changed report that can be saved gets
    /// a Yes/No/Cancel prompt, where Cancel keeps the editor open. A changed report that cannot be
    /// saved asks whether to leave without saving. Then the base closes and the parent window, if
    /// any, is closed too.
    /// </summary>
    protected override void OnCloseCommand()
    {
      if (IsReadonly == false)
      {
        if (Report.NeedToSave && CanSaveReport())
        {
          MessageBoxResult result = MessageBox.Show("Сохранить изменения?", "Отчет был изменен!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
          if (result == MessageBoxResult.Cancel) return;
          if (result == MessageBoxResult.Yes)
            SaveReport();
        }
        else if (Report.Changed && !CanSaveReport() &&
          MessageBox.Show("Из-за некорректного заполнения полей отчета невозможно сохранить изменения!\n Выйти без сохранения?", "Отчет был изменен!", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
          return;
      }

      base.OnCloseCommand();
      if (_parentWindow != null)
        _parentWindow.Close();
    }

    #region служебные методы

    /// <summary>
    ///  Метод для показа item в filter
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public Boolean FilterShowNotDeleted(Object obj)
    {
      // Items that are not RObject always pass; only RObject items marked Deleted are hidden.
      RObject item = obj as RObject;
      if (item != null && item.Deleted)
        return false;
      return true;
    }

    /// <summary>
    /// Turns an HTML field list picked by the user into lines for FieldDescription.csv. It strips
    /// line breaks and the leading header, turns row and table boundaries into newlines, turns cell
    /// boundaries into semicolons and removes the remaining cell and row tags. The file is read and
    /// written in code page 1251.
    /// </summary>
    private void CreateFilterFileMenuItem()
    {
      OpenFileDialog openFile = new OpenFileDialog();
      openFile.RestoreDirectory = true;
      openFile.CheckFileExists = true;
      openFile.Filter = "Retail.html";
      if (openFile.ShowDialog() == true)
      {
        string str = File.ReadAllText(openFile.FileName, Encoding.GetEncoding(1251));
        string pattr = @"\r\n|\n|\r";
        string rplc = @"";
        str = Regex.Replace(str, pattr, rplc);
        // Removes everything from html through the first table's header row, up to the opening tag
        // of the first name cell.
        pattr = @"<html>.*?</h3><p>.*?</p><table border=1><tr><th>Имя</th><th>Тип</th><th>Коротко</th><th>Подробно</th></tr><tr><td  width=80>";
        rplc = @"";
        str = Regex.Replace(str, pattr, rplc);

        // Each row boundary, and each later table with its heading and header row, becomes a
        // newline, so all the tables merge into one list.
        pattr = @"</tr><tr>|</table><h3>.*?</h3><p>.*?</p><table border=1><tr><th>Имя</th><th>Тип</th><th>Коротко</th><th>Подробно</th></tr><tr><td  width=80>";
        rplc = "\n";
        str = Regex.Replace(str, pattr, rplc);

        // A cell end followed by the next cell's opening tag becomes a semicolon. For example,
        // a</td><td>int</td><td>x</td> becomes a;int;x</td> here, and the next step removes the
        // closing tag.
        pattr = @"</td><td.*?>";
        rplc = @";";
        str = Regex.Replace(str, pattr, rplc);

        pattr = @"</td>|<td.*?>|</tr>";
        rplc = @"";
        str = Regex.Replace(str, pattr, rplc);

        File.WriteAllText(System.IO.Directory.GetCurrentDirectory() + "/" + fieldsDescriptionFile, str, Encoding.GetEncoding(1251));
      }
    }
    #endregion //общие процедуры
  }
}

/*
 * Builds WPF XAML markup as strings for report screens: a parameter filter form, a data grid with
 * an optional detail panel, and small wrapper fragments. The wrapper helpers take a StringBuilder
 * that already holds inner markup, add an opening tag at index 0 and a closing tag at the end, so
 * successive Insert(0, ...) calls appear in the output in reverse order. XamlFilterContent groups
 * parameters into tabs and group boxes and renders each row through XamlFilterContentCore and
 * GetParamertXaml. Those methods raise ref flags for each control kind they emit, and AddListStyle
 * then writes only the matching styles in place of a placeholder. CreateXamlTable gathers column
 * traits from the instructions, declares the resources they need in AddTableHeader, and builds
 * each column in getColumnsByInstruction and GetCellTepmlate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using System.Text.RegularExpressions;
using System.Windows;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Report;

namespace QUARATOR.Business.TypeManager.Report
{
  /// <summary>
  /// All members are static and share no state apart from the compiled PairParameterRegex.
  /// Generated markup refers to resource keys such as UnBoolToVisibilityConverter,
  /// ParamTextBoxStyle or ImageConverter, which are declared by the header code or the resource
  /// blocks built here, so any key written in one method must stay in step with its declaration in
  /// another.
  /// </summary>
  public static class XamlBuilder
  {
    #region Заголовок Xaml

    /// <summary>
    /// Wraps the builder's content in a root Grid that declares the default WPF, x and custom
    /// control namespaces, with a margin of 3. Because each piece is inserted at index 0, the last
    /// Insert lands first: the result starts with "&lt;Grid ", then the namespace lines, then the
    /// margin and the closing angle bracket. On an empty builder it still yields an empty,
    /// well-formed Grid.
    /// </summary>
    public static void AppendHeaderGrid(StringBuilder stringBuilder)
    {
      stringBuilder.Insert(0, Environment.NewLine + " Margin=\"3\" >");
      stringBuilder.Insert(0, Environment.NewLine + " xmlns:velletix=\"http://www.velletix.ru/xaml/presentation\"");
      stringBuilder.Insert(0, Environment.NewLine + " xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"");
      stringBuilder.Insert(0, Environment.NewLine + " xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"");
      stringBuilder.Insert(0, "<Grid ");
      stringBuilder.AppendLine(Environment.NewLine + "</Grid>");
    }
    public static void AppendHeaderGrid(StringBuilder stringBuilder, bool saveUserSettingsTogether, string styles)
    {
      // Everything from here up to the Grid tag is inserted at index 0, so the lowest statement
      // ends up first. The final order is the Grid tag, the namespaces, the optional UseSetting
      // attribute, the margin, then Grid.Resources with the converters and the RValueCollection
      // template, then the given styles, then the resources close tag, and then the original
      // content.
      stringBuilder.Insert(0, "</Grid.Resources>");
      // The styles text is inserted verbatim after the converters. It can refer to them through
      // StaticResource because those converters come earlier in the same resources.
      stringBuilder.Insert(0, styles);
      
      stringBuilder.Insert(0, "</DataTemplate>");
      stringBuilder.Insert(0, "<TextBlock  Background=\"Transparent\" Text=\"{Binding ValuesStr}\" />");
      stringBuilder.Insert(0, "<DataTemplate DataType=\"{x:Type builder:RValueCollection}\">");
      stringBuilder.Insert(0, "<velletix:StringDistinctConverter x:Key=\"StringDistinctConverter\"/>");
      stringBuilder.Insert(0, "<velletix:UnBoolConverter x:Key=\"UnBoolConverter\"/>");
      stringBuilder.Insert(0, "<velletix:UnBoolToVisibilityConverter x:Key=\"UnBoolToVisibilityConverter\"/>");
      stringBuilder.Insert(0, "<BooleanToVisibilityConverter x:Key=\"BoolToVisibilityConverter\"/>");
      stringBuilder.Insert(0, " <velletix:OrConverter x:Key=\"OrConverter\"/>");
      stringBuilder.Insert(0, "<Grid.Resources >");
      stringBuilder.Insert(0, Environment.NewLine + " Margin=\"3\" >");
      // When true, user setting saving is switched on once for the whole Grid, instead of each
      // control carrying its own UseSetting attribute. This is the same choice XamlFilterContent
      // makes when every report parameter agrees.
      if (saveUserSettingsTogether)
      {
        stringBuilder.Insert(0, Environment.NewLine + "velletix:UserSettingAttached.UseSetting=\"true\"");
      }
      stringBuilder.Insert(0, Environment.NewLine + "xmlns:microsoftWindowsThemes1=\"clr-namespace:Microsoft.Windows.Themes;assembly=PresentationFramework.Classic\"");
      stringBuilder.Insert(0, Environment.NewLine + "xmlns:builder=\"clr-namespace:QUARATOR.Collection.Builder;assembly=QUARATOR.Core\"");
      stringBuilder.Insert(0, Environment.NewLine + "xmlns:controls=\"clr-namespace:System.Windows.Controls;assembly=System.Windows.Controls.Input.Toolkit\"");
      stringBuilder.Insert(0, Environment.NewLine + "xmlns:toolkit=\"clr-namespace:System.Windows.Controls;assembly=WPFToolkit\"");
      stringBuilder.Insert(0, Environment.NewLine + "xmlns:velletix=\"http://www.velletix.ru/xaml/presentation\"");
      stringBuilder.Insert(0, Environment.NewLine + "xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"");
      stringBuilder.Insert(0, Environment.NewLine + "xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"");
      stringBuilder.Insert(0, "<Grid ");
      stringBuilder.AppendLine("</Grid >");
    }
    /// <summary>
    /// Adds a row-layout Grid around the content only when rowCount exceeds 1. For 0 or 1 the
    /// builder is left unchanged.
    /// </summary>
    public static void AppendGrid(StringBuilder stringBuilder, int rowCount, int collCount)
    {
      if (rowCount > 1)
      {
        // The row definitions are inserted first and the Grid tag after them, so with the reverse
        // insert order the tag comes before them. For rowCount 3 the output starts with <Grid
        // ><Grid.RowDefinitions > and then three auto-height rows.
        AppendGridRowDefinitions(stringBuilder, rowCount);
        stringBuilder.Insert(0, "<Grid >");
        stringBuilder.AppendLine(Environment.NewLine + "</Grid>");
      }

    }
    private static void AppendGridRowDefinitions(StringBuilder stringBuilder, int rowCount)
    {
      stringBuilder.Insert(0, "</Grid.RowDefinitions >");
      // Counting down from rowCount to 1 inserts exactly rowCount identical auto-height rows. A
      // zero or negative count leaves an empty RowDefinitions element.
      for (int r = rowCount; r > 0; r--)
      {
        stringBuilder.Insert(0, "<RowDefinition Height = \"auto\" />");
      }
      stringBuilder.Insert(0, "<Grid.RowDefinitions >");
    }
    /// <summary>
    /// Wraps the content in the custom scroll viewer, with the vertical bar shown only when needed,
    /// and a StackPanel so several children can stack inside it.
    /// </summary>
    public static void AppendScrollViewer(StringBuilder stringBuilder)
    {
      stringBuilder.Insert(0, "<velletix:ScrollViewerEx VerticalScrollBarVisibility=\"Auto\"><StackPanel>");
      stringBuilder.AppendLine(Environment.NewLine + "</StackPanel></velletix:ScrollViewerEx>");
    }
    public static void AppendGroupBox(StringBuilder stringBuilder, string header, int row)
    {

      // The header and row values are concatenated into the attribute values as given, so the
      // header text must already be fit for an XML attribute. The row value places the box in a
      // parent Grid such as the one AppendGrid writes.
      stringBuilder.Insert(0, "<GroupBox Header=\"" + header + "\"  Grid.Row=\"" + row + "\"  >");
      stringBuilder.AppendLine(Environment.NewLine + "</GroupBox>");
    }
    public static void AppendTabItem(StringBuilder stringBuilder, string header)
    {
      // The tab body is a plain Control whose ControlTemplate holds the content, so the content's
      // elements are created through template instantiation rather than placed directly in the
      // tab.
      stringBuilder.Insert(0, "<TabItem Header=\"" + header + "\"><Control><Control.Template><ControlTemplate>");
      stringBuilder.AppendLine(Environment.NewLine + "</ControlTemplate></Control.Template></Control></TabItem>");
    }
    /// <summary>
    /// Builds a tab whose header holds a check box tied to the parameter's IsEnabled flag, followed
    /// by the header text. When the parameter allows a user sign, the header also gets a caption
    /// and a combo box for the sign value. As in the other wrappers every piece is inserted at
    /// index 0, so the statements run backwards from the header's closing tags to &lt;TabItem&gt;.
    /// </summary>
    public static void AppendTabItemExt(StringBuilder stringBuilder, string header, RReportParameter reportParameter)
    {
      string signName = null;
      if (reportParameter.EnableUserSign)
      {
        // GetSignName supplies the data-context property name used in the sign combo's bindings.
        // While it stays null, the whole sign block is left out.
        signName = RReportHelper.GetSignName(reportParameter);

      }
      // The check box binding path uses the name as converted by GetValidName, while the header
      // text is inserted as passed.
      string name = QUARATOR.Common.CommonExt.GetValidName(reportParameter.Name);
      stringBuilder.Insert(0, "</TabItem.HeaderTemplate>");
      stringBuilder.Insert(0, "</DataTemplate>");
      stringBuilder.Insert(0, "</StackPanel>");
      if (signName != null)
      {
        // A blank SignParameterComment falls back to a fixed default caption.
        string signParameterCaption = string.IsNullOrWhiteSpace(reportParameter.SignParameterComment) ? "Результат" : reportParameter.SignParameterComment;
        stringBuilder.Insert(0, "</StackPanel>");
        stringBuilder.Insert(0, "/>");
        stringBuilder.Insert(0, "SelectedValuePath=\"Value\"");
        stringBuilder.Insert(0, "DisplayMemberPath=\"Name\" ");
        // A header template gets the header object as its data context. These bindings therefore
        // climb to the enclosing TabItem and read its DataContext, where the sign parameter is
        // found by name through its Value and PossibleValues.
        stringBuilder.Insert(0, "SelectedValue=\"{Binding RelativeSource={RelativeSource FindAncestor, AncestorType={x:Type TabItem}},Path=DataContext." + signName + ".Value}\" ");
        stringBuilder.Insert(0, "<ComboBox ItemsSource=\"{Binding RelativeSource={RelativeSource FindAncestor, AncestorType={x:Type TabItem}},Path=DataContext." + signName + ".PossibleValues}\" ");
        stringBuilder.Insert(0, "<TextBlock Text=\"" + signParameterCaption + "\"  Margin=\"3\" /> ");
        stringBuilder.Insert(0, "<StackPanel Orientation=\"Horizontal\" >");
      }
      // IsEnabled is bound two-way, so ticking the header check box writes straight back to the
      // parameter.
      stringBuilder.Insert(0, "<CheckBox  IsChecked=\"{Binding RelativeSource={RelativeSource FindAncestor, AncestorType={x:Type TabItem}},Path=DataContext." + name + ".Parameter.IsEnabled,Mode=TwoWay}\"  /><TextBlock Text=\"" + header + "\"  Margin=\"3\" />  </StackPanel  >");
      stringBuilder.Insert(0, "<StackPanel>  <StackPanel Orientation=\"Horizontal\"  >  ");
      stringBuilder.Insert(0, "<DataTemplate>");
      stringBuilder.Insert(0, "<TabItem.HeaderTemplate>");
      stringBuilder.Insert(0, "<TabItem>");
      stringBuilder.AppendLine(Environment.NewLine + "</TabItem>");
    }
    /// <summary>
    /// Wraps the content, typically tabs built by the two tab helpers above, in a TabControl.
    /// </summary>
    public static void AppendTabControl(StringBuilder stringBuilder)
    {
      stringBuilder.Insert(0, "<TabControl>");
      stringBuilder.AppendLine(Environment.NewLine + "</TabControl>");
    }
    #endregion
    #region Фильтр Xaml
    /// <summary>
    /// Построение Xaml  для фильтра
    /// </summary>
    /// <param name="parameterCollection"></param>
    /// <param name="addCheckBox"></param>
    public static string XamlFilterContent(IEnumerable<IReportParameter> parameterCollection, bool addCheckBox)
    {

      // Remembers the CanSaveUserSetting value of the first RReportParameter seen. It stays null
      // when the collection has no such parameter.
      bool? useWithCheckBox = null;
      // Stays true only while every RReportParameter seen so far has the same CanSaveUserSetting
      // value. Once it is false, later parameters are not checked.
      bool enableSaveSettingTogether = true;
      IReportParameter pHierarhy = null;
      foreach (IReportParameter param in parameterCollection)
      {
        RReportParameter reportParameter = param as RReportParameter;

        // The hierarchy parameter is set aside and skipped by the checks below. If several
        // parameters carry that role, the last one is kept.
        if (param.Role == CydaLixParameterRole.HierarhyParameter)
        {
          pHierarhy = param;
          continue;
        }

        // A report parameter with child parameters gets its own name as ParameterGroup, which
        // changes the caller's object. The grouping below then puts it in an outer group named
        // after its first '_' segment, so it becomes a tab of its own when there is more than one
        // group.
        if ((reportParameter != null) && (param.ChildParameters != null) && (param.ChildParameters.Count > 0))
        {
           reportParameter.ParameterGroup = reportParameter.Name;
        }
        if (enableSaveSettingTogether)
        {
          RReportParameter reportParameterUseWithCheckBoxParameter = param as RReportParameter;
          if (reportParameterUseWithCheckBoxParameter != null)
          {
            if (useWithCheckBox == null)
            {
              useWithCheckBox = reportParameterUseWithCheckBoxParameter.CanSaveUserSetting;
            }
            // For example, the values true, true, false clear the shared setting at the third
            // parameter. Each control then gets its own UseSetting attribute in GetParamertXaml.
            if (reportParameterUseWithCheckBoxParameter.CanSaveUserSetting != useWithCheckBox || useWithCheckBox == null)
            {
              enableSaveSettingTogether = false;
            }
          }
        }
      }

      bool addParamCheckBox = false;
      bool addParamTextBox = false;
      bool addParamMasked = false;
      bool addParamListBoxStyle = false;
      bool addParamCompboBox = false;
      bool addAutoCompleteBox = false;
      bool addParamDatePicker = false;
      bool addSign = false;
      // The root Grid and its resources are written first. The namespace list matches the one that
      // AppendHeaderGrid(StringBuilder, bool, string) inserts.
      StringBuilder paramsXaml = new StringBuilder(1000);      
      paramsXaml.AppendLine("<Grid");
      paramsXaml.AppendLine("xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"");
      paramsXaml.AppendLine("xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"");
      paramsXaml.AppendLine("xmlns:velletix=\"http://www.velletix.ru/xaml/presentation\"");
      paramsXaml.AppendLine("xmlns:toolkit=\"clr-namespace:System.Windows.Controls;assembly=WPFToolkit\"");
      paramsXaml.AppendLine("xmlns:controls=\"clr-namespace:System.Windows.Controls;assembly=System.Windows.Controls.Input.Toolkit\"");
      paramsXaml.AppendLine("xmlns:builder=\"clr-namespace:QUARATOR.Collection.Builder;assembly=QUARATOR.Core\"");
      paramsXaml.AppendLine("xmlns:microsoftWindowsThemes1=\"clr-namespace:Microsoft.Windows.Themes;assembly=PresentationFramework.Classic\"");


      // Only a uniform true value switches on setting saving at Grid level. A uniform false writes
      // nothing here, and because enableSaveSettingTogether stays true, it writes no per-control
      // attribute either.
      if (enableSaveSettingTogether && useWithCheckBox == true)
      {
        paramsXaml.AppendLine("velletix:UserSettingAttached.UseSetting=\"true\"");
      }
      paramsXaml.AppendLine("Margin=\"3\" >");
      paramsXaml.AppendLine("<Grid.Resources >");
      paramsXaml.AppendLine(" <velletix:OrConverter x:Key=\"OrConverter\"/>");
      paramsXaml.AppendLine("<BooleanToVisibilityConverter x:Key=\"BoolToVisibilityConverter\"/>");
      paramsXaml.AppendLine("<velletix:UnBoolToVisibilityConverter x:Key=\"UnBoolToVisibilityConverter\"/>");
      paramsXaml.AppendLine("<velletix:UnBoolConverter x:Key=\"UnBoolConverter\"/>");
      paramsXaml.AppendLine("<velletix:StringDistinctConverter x:Key=\"StringDistinctConverter\"/>");
      // An implicit template that shows any RValueCollection as the text of its ValuesStr
      // property.
      paramsXaml.AppendLine("<DataTemplate DataType=\"{x:Type builder:RValueCollection}\">");
      paramsXaml.AppendLine("<TextBlock  Background=\"Transparent\" Text=\"{Binding ValuesStr}\" />");
      paramsXaml.AppendLine("</DataTemplate>");
      // A placeholder line. Near the end it is replaced by the styles for the control kinds
      // actually emitted, which are only known after every row has been built.
      paramsXaml.AppendLine("AddListStyle");
      paramsXaml.AppendLine("</Grid.Resources>\n");

      // Parameters sorted by OrderNumber are grouped by the first '_' segment of ParameterGroup,
      // and within that by the second segment. For example, "Main_Dates" gives the outer key
      // "Main" and the inner key "Dates", while a null or empty group gives "" for both. The inner
      // OrderBy sorts on the outer key, which is equal for all members, and OrderBy is stable, so
      // the OrderNumber order is kept.
      var groupedFilterCollection = from p in parameterCollection.OrderBy(p => p.OrderNumber)
                                    group p by GetGroup(p.ParameterGroup, 0) into p
                                    select new
                                    {
                                      Key = p.Key,
                                      Values = p
                                                        .OrderBy(x => p.Key)
                                                        .GroupBy(x => GetGroup(x.ParameterGroup, 1))
                                                        .Select(Y => new { Key = Y.Key, Values = Y })
                                    };
      // The query is deferred, so counting here runs the grouping once and the build loop below
      // runs it again. The value counts outer groups and decides between tabs and a single
      // scrolling panel.
      int countOfInnerGroup = 0;
      foreach (var g in groupedFilterCollection)
      {
        countOfInnerGroup++;
      }
      int rowNuber = 0;
      int maxSize = 100;
      // The hierarchy selector goes into the header of a GroupBox that wraps all the remaining
      // content. The box is closed only after the tabs or the panel, near the end of the method.
      if (pHierarhy != null)
      {

        paramsXaml.AppendLine("<GroupBox >");
        paramsXaml.AppendLine("<GroupBox.Header >");
        paramsXaml.AppendLine("<StackPanel Orientation=\"Horizontal\" >");
        paramsXaml.AppendLine("<TextBlock Text=\"" + pHierarhy.Caption + "\" Foreground=\"Navy\" />");
        // The combo uses ParamComboBoxStyle, which is why addParamCompboBox is raised even when no
        // other parameter needs a combo box.
        paramsXaml.AppendLine("<velletix:RComboBox  Style=\"{StaticResource ParamComboBoxStyle}\" MinWidth=\"100\" ");
        paramsXaml.AppendLine("DataContext=\"{Binding Path=" + CommonExt.GetValidName(pHierarhy.Name) + "}\"");
        paramsXaml.AppendLine("SelectedValuePath=\"Value\" ");
        paramsXaml.AppendLine("DisplayMemberPath=\"Name\" ");
        paramsXaml.AppendLine("/>");
        paramsXaml.AppendLine("</StackPanel>");
        paramsXaml.AppendLine("</GroupBox.Header >");
        addParamCompboBox = true;
      }

      // With more than one outer group, each group becomes a tab. With one group or none, the rows
      // go straight into a scrolling StackPanel.
      if (countOfInnerGroup > 1)
      {
        paramsXaml.AppendLine("<TabControl >");
      }
      else
      {
        paramsXaml.AppendLine("<velletix:ScrollViewerEx VerticalScrollBarVisibility=\"Auto\" >\n<StackPanel>");
      }
      foreach (var g in groupedFilterCollection)
      {
        int rowNumberInInnerGroup = 0;
        int rowCount = 0;
        int childParamCount = 0;
        string paramName = string.Empty;
        string paramCaption = string.Empty;
        string paramGroup = string.Empty;
        bool hasChild = false;
        // An outer group with an empty key gets a fixed default tab header.
        string innerGrouupName = string.IsNullOrEmpty(g.Key) ? "Основные" : g.Key;

        if (countOfInnerGroup > 1)
        {
          string groupSignName = null;
          string signCaption = null;
          // This pre-scan reads every non-hierarchy parameter of the outer group. Afterwards
          // paramName, paramCaption, paramGroup and hasChild hold the values of the last such
          // parameter. rowCount holds the number of such parameters, and rowNumberInInnerGroup
          // holds the number of inner groups.
          foreach (var innerGroup in g.Values)
          {
            rowNumberInInnerGroup++;
            foreach (var p in innerGroup.Values)
            {
              if (p.Role != CydaLixParameterRole.HierarhyParameter)
              {
                paramGroup = string.Empty;
                rowCount++;
                RReportParameter reportParameter = p as RReportParameter;
                if (reportParameter != null)
                {
                  // A report parameter counts as having children when its type is Report. Its
                  // ParamReportShortNameOrTypeId is kept for the notice written when the viewer
                  // cannot be shown.
                  hasChild = reportParameter.ParameterType == QUARATOR.Collection.Builder.CYDALIXParameterType.Report;
                  paramGroup = reportParameter.ParamReportShortNameOrTypeId;
                  // The sign name and caption come from the last child-report parameter in the
                  // group that allows a user sign.
                  if (hasChild && reportParameter.EnableUserSign)
                  {
                    groupSignName = RReportHelper.GetSignName(reportParameter);
                    signCaption = string.IsNullOrWhiteSpace(reportParameter.SignParameterComment) ? "Результат" : reportParameter.SignParameterComment;
                  }
                }
                else
                {
                  hasChild = (p.ChildParameters != null) && (p.ChildParameters.Count > 0);
                }
                paramName = p.Name;
                paramCaption = p.Description ?? p.Name;


                if (childParamCount <= 800 && !p.Hidden)
                {
                  if (p.HasPossibleValues && !p.OnlyOneValue)
                  {
                    childParamCount += 150;
                  }
                  else
                  {
                    childParamCount += 25;
                  }
                }
              }

            }

          }
          // When the last parameter scanned has children, the tab is built differently: its header
          // carries an enable check box and an optional sign combo, and its body holds a parameter
          // viewer. The continue below skips the usual row rendering for this group.
          if (hasChild)
          {
            if (string.IsNullOrWhiteSpace(paramCaption))
            {
              paramCaption = paramName;
            }

            paramsXaml.AppendLine("<TabItem>");
            paramsXaml.AppendLine("<TabItem.HeaderTemplate>");
            paramsXaml.AppendLine("<DataTemplate>");
            paramsXaml.AppendLine("<StackPanel>  <StackPanel Orientation=\"Horizontal\"  >  ");
            // The header template binds through the enclosing TabItem because the template's own
            // data context is the header object. The caption is XML-escaped before it goes into
            // the attribute.
            paramsXaml.AppendLine("<CheckBox  IsChecked=\"{Binding RelativeSource={RelativeSource FindAncestor, AncestorType={x:Type TabItem}},Path=DataContext." + paramName + ".Parameter.IsEnabled,Mode=TwoWay}\"  /><TextBlock Text=\"" + XMLHelper.XmlEscape(paramCaption) + "\"  Margin=\"3\" />  </StackPanel  >");
            if (groupSignName != null)
            {
              paramsXaml.AppendLine("<StackPanel Orientation=\"Horizontal\" >");
              paramsXaml.AppendLine("<TextBlock Text=\"" + signCaption + "\"  Margin=\"3\" /> ");
              paramsXaml.AppendLine("<ComboBox ItemsSource=\"{Binding RelativeSource={RelativeSource FindAncestor, AncestorType={x:Type TabItem}},Path=DataContext." + groupSignName + ".PossibleValues}\"");
              paramsXaml.AppendLine("SelectedValue=\"{Binding RelativeSource={RelativeSource FindAncestor, AncestorType={x:Type TabItem}},Path=DataContext." + groupSignName + ".Value}\"");
              paramsXaml.AppendLine("DisplayMemberPath=\"Name\" ");
              paramsXaml.AppendLine("SelectedValuePath=\"Value\"");
              paramsXaml.AppendLine("      />");
              paramsXaml.AppendLine("</StackPanel>");
            }
            paramsXaml.AppendLine("</StackPanel>");
            paramsXaml.AppendLine("</DataTemplate>");
            paramsXaml.AppendLine("</TabItem.HeaderTemplate>");
            // The viewer is shown only when the group has a single inner group and at least one
            // parameter. It then fills the tab inside a scroll viewer with a minimum height of
            // 300. Otherwise a plain text notice followed by paramGroup becomes the tab content.
            if (rowNumberInInnerGroup == 1 && rowCount >= 1)
            {

              paramsXaml.AppendLine("<velletix:ScrollViewerEx VerticalScrollBarVisibility=\"Auto\" ><velletix:RReportParameterViewer Grid.ColumnSpan=\"2\" DataContext=\"{Binding Path=" + paramName + "}\"  MinHeight=\"300\" /></velletix:ScrollViewerEx>");
            }
            else
            {
              paramsXaml.AppendLine("не найден отчет " + paramGroup);
            }
            childParamCount = 300;
            paramsXaml.AppendLine("</TabItem>");

            maxSize = Math.Max(maxSize, childParamCount);
            continue;
          }
          else
          {
            // An ordinary tab uses the outer key as its header. Its body is a templated Control
            // holding a scroll viewer and a StackPanel, which are closed after the inner groups
            // have been written.
            paramsXaml.AppendLine("<TabItem Header=\"" + innerGrouupName + "\" ><Control ><Control.Template><ControlTemplate><velletix:ScrollViewerEx VerticalScrollBarVisibility=\"Auto\"><StackPanel>");

          }

        }
        foreach (var innerGroup in g.Values)
        {
          // Copying the grouping's values into a list means that the repeated walks inside
          // XamlFilterContentCore, the row loop and the pair search, go over a fixed list rather
          // than re-running the grouping.
          List<IReportParameter> sortedParam = new List<IReportParameter>();
          foreach (var p in innerGroup.Values)
          {
            sortedParam.Add(p);
          }
          // A named inner group is framed by a GroupBox titled with its key. The unnamed group is
          // written without a frame.
          if (!String.IsNullOrEmpty(innerGroup.Key))
          {
            paramsXaml.AppendLine("<GroupBox Header=\"" + innerGroup.Key + "\">");
          }
          // The ref flags carry over between calls, so a control kind used in any group has its
          // style emitted once at the end.
          paramsXaml.AppendLine(XamlFilterContentCore(sortedParam, addCheckBox, ref addParamCheckBox, ref addParamTextBox, ref addParamMasked, ref addParamListBoxStyle, ref addParamCompboBox, ref addAutoCompleteBox, ref addParamDatePicker, ref addSign, enableSaveSettingTogether));
          if (!String.IsNullOrEmpty(innerGroup.Key))
          {
            paramsXaml.AppendLine("</GroupBox>");
          }

        }
        if (countOfInnerGroup > 1)
        {
          paramsXaml.AppendLine("</StackPanel></velletix:ScrollViewerEx></ControlTemplate> </Control.Template></Control ></TabItem >");
        }
        rowNuber++;
      }
      if (countOfInnerGroup > 1)
      {
        paramsXaml.AppendLine("</TabControl>");
      }
      else
      {
        paramsXaml.AppendLine("</StackPanel></velletix:ScrollViewerEx>\n");
      }
      // Closes the GroupBox opened for the hierarchy selector, which encloses the tabs or the
      // panel.
      if (pHierarhy != null)
      {
        paramsXaml.AppendLine("</GroupBox>");
      }

      paramsXaml.AppendLine("</Grid>");
      // mayBeColor is passed as false, so the color converters are not added to the filter's
      // resources.
      string listBoxStyle = AddListStyle(addParamCheckBox, addParamTextBox, addParamMasked, addParamListBoxStyle, addParamCompboBox, addAutoCompleteBox, addParamDatePicker, addSign, false);
      // StringBuilder.Replace swaps every occurrence of the placeholder text for the style block.
      paramsXaml.Replace("AddListStyle", listBoxStyle);
      REnvironment.Current.Protocol.PutDebugMessage("Окончание формирования построения XAML для фильтра");
      return paramsXaml.ToString();

    }
    /// <summary>
    /// Returns resource entries: two brushes for the disabled state and, for each flag that is set,
    /// one keyed style for the matching parameter control. Every style binds to the parameter
    /// object set as the control's DataContext. It hides the control when Hidden is true and
    /// disables it when ReadOnly is true, using converters that the enclosing resources declare
    /// before this block.
    /// </summary>
    internal static string AddListStyle(bool addParamCheckBox, bool addParamTextBox, bool addParamMasked, bool addParamListBoxStyle, bool addParamCompboBox, bool addAutoCompleteBox, bool addParamDatePicker, bool addParamSignBox, bool mayBeColor)
    {
      StringBuilder listStyle = new StringBuilder();
      // The brushes follow the system colors through DynamicResource. They come first so that the
      // style triggers below can refer to disabledBrush statically.
      listStyle.AppendLine("<SolidColorBrush x:Key=\"disabledBrush\" Color=\"{DynamicResource {x:Static SystemColors.ControlColorKey}}\" />");
      listStyle.AppendLine("<SolidColorBrush x:Key=\"disabledBrushForeground\" Color=\"{DynamicResource {x:Static SystemColors.GrayTextColorKey}}\" />");
      // Each color converter is inserted at index 0, so ColorConverter1 (Index 1) ends up before
      // ColorConverter, and both end up ahead of the brushes.
      if (mayBeColor)
      {
        listStyle.Insert(0, " <velletix:RColorConverter x:Key=\"ColorConverter\" />");
        listStyle.Insert(0, " <velletix:RColorConverter  Index=\"1\" x:Key=\"ColorConverter1\" />");
      }
      if (addParamCheckBox)
      {
        listStyle.AppendLine("<Style x:Key=\"ParamCheckBoxStyle\" TargetType=\"{x:Type CheckBox}\"> ");
        // With UpdateSourceTrigger set to PropertyChanged, the checked state reaches Value as soon
        // as it changes.
        listStyle.AppendLine("<Setter  Property=\"IsChecked\" Value=\"{Binding Value,UpdateSourceTrigger=PropertyChanged}\"  /> ");
        listStyle.AppendLine("<Setter Property=\"Visibility\" Value=\"{Binding Hidden, Converter ={StaticResource UnBoolToVisibilityConverter }}\"  />");
        listStyle.AppendLine("<Setter Property=\"IsEnabled\" Value=\"{Binding ReadOnly,Converter ={StaticResource UnBoolConverter }}\"  />");
        listStyle.AppendLine("<Style.Triggers> ");
        listStyle.AppendLine(" <DataTrigger  Binding=\"{Binding IsEnabled}\" Value=\"false\" > ");
        listStyle.AppendLine(" <Setter  Property=\"CheckBox.Background\" Value=\"{StaticResource  disabledBrush}\"/> ");
        listStyle.AppendLine("</DataTrigger> ");
        listStyle.AppendLine("</Style.Triggers> ");
        listStyle.AppendLine("</Style> ");
      }
      if (addParamTextBox)
      {
        listStyle.AppendLine("<Style x:Key=\"ParamTextBoxStyle\" TargetType=\"{x:Type TextBox}\"> ");
        // The text edits the parameter's values through Values.ValuesStr, the string form of the
        // value collection, in both directions on each keystroke.
        listStyle.AppendLine("<Setter  Property=\"Text\" Value=\"{Binding Values.ValuesStr,UpdateSourceTrigger=PropertyChanged,Mode=TwoWay}\"  /> ");
        listStyle.AppendLine("<Setter Property=\"Visibility\" Value=\"{Binding Hidden, Converter ={StaticResource UnBoolToVisibilityConverter }}\"  />");
        listStyle.AppendLine("<Setter Property=\"IsEnabled\" Value=\"{Binding ReadOnly,Converter ={StaticResource UnBoolConverter }}\"  />");
        listStyle.AppendLine("<Setter Property=\"VerticalAlignment\"  Value=\"Top\"/>");
        listStyle.AppendLine("<Style.Triggers> ");
        listStyle.AppendLine("<DataTrigger  Binding=\"{Binding IsEnabled}\" Value=\"false\" > ");
        listStyle.AppendLine("<Setter  Property=\"TextBox.Background\" Value=\"{StaticResource  disabledBrush}\"/> ");
        listStyle.AppendLine("</DataTrigger> ");
        listStyle.AppendLine("</Style.Triggers> ");
        listStyle.AppendLine("</Style> ");
      }
      if (addParamMasked)
      {
        listStyle.AppendLine("<Style x:Key=\"ParamMaskedStyle\" TargetType=\"{x:Type velletix:RMaskedTextBox}\"> ");
        listStyle.AppendLine("<Setter  Property=\"Value\" Value=\"{Binding Values.ValuesStr,UpdateSourceTrigger=PropertyChanged}\"  /> ");
        // The mask text comes from the parameter's Mask property, so one style serves every masked
        // parameter.
        listStyle.AppendLine("<Setter  Property=\"Mask\" Value=\"{Binding Mask}\"  /> ");
        listStyle.AppendLine("<Setter Property=\"Visibility\" Value=\"{Binding Hidden, Converter ={StaticResource UnBoolToVisibilityConverter }}\"  />");
        listStyle.AppendLine("<Setter Property=\"IsEnabled\" Value=\"{Binding ReadOnly,Converter ={StaticResource UnBoolConverter }}\"  />");
        listStyle.AppendLine("<Setter Property=\"VerticalAlignment\"  Value=\"Top\"/>");
        listStyle.AppendLine("<Style.Triggers> ");
        listStyle.AppendLine(" <DataTrigger  Binding=\"{Binding IsEnabled}\" Value=\"false\" > ");
        listStyle.AppendLine("    <Setter  Property=\"TextBox.Background\" Value=\"{StaticResource  disabledBrush}\"/> ");
        listStyle.AppendLine("</DataTrigger> ");
        listStyle.AppendLine("</Style.Triggers> ");
        listStyle.AppendLine("</Style> ");
      }
      if (addParamListBoxStyle)
      {
        listStyle.AppendLine("<Style x:Key=\"ParamListBoxStyle\"   TargetType=\"{x:Type velletix:RListBox}\"   > ");
        // The selected values and the possible values are bound with IsAsync, so the binding
        // fetches them off the UI thread. LoadPossibleValues is OneWayToSource: the control only
        // reports a request to load all values to the parameter, while LateLoadPossibleValues
        // decides whether the load-all button is shown. Extended selection lets several values be
        // chosen.
        listStyle.AppendLine("<Setter Property=\"SelectedValues\" Value=\"{Binding Values,IsAsync=True}\"  />");
        listStyle.AppendLine("<Setter Property=\"ItemsSource\" Value=\"{Binding PossibleValues,IsAsync=True }\"  />");
        listStyle.AppendLine("<Setter Property=\"Visibility\" Value=\"{Binding Hidden, Converter ={StaticResource UnBoolToVisibilityConverter }}\"  />");
        listStyle.AppendLine("<Setter Property=\"IsEnabled\" Value=\"{Binding ReadOnly,Converter ={StaticResource UnBoolConverter }}\"  />");
        listStyle.AppendLine("<Setter Property=\"LoadPossibleValues\"    Value=\"{Binding LoadAllPossibleValues,Mode=OneWayToSource}\"/>");
        listStyle.AppendLine("<Setter Property=\"ShowLoadAllPossibleValuesButton\"    Value=\"{Binding LateLoadPossibleValues,Mode=OneWay}\"/>");
        listStyle.AppendLine("<Setter Property=\"SelectionMode\" Value=\"Extended\"  />");
        listStyle.AppendLine("<Style.Triggers> ");
        listStyle.AppendLine(" <DataTrigger  Binding=\"{Binding IsEnabled}\" Value=\"false\" >");
        listStyle.AppendLine("<Setter  Property=\"ListBox.Background\" Value=\"{StaticResource  disabledBrush}\"/> ");
        listStyle.AppendLine("</DataTrigger>");
        listStyle.AppendLine("</Style.Triggers>");
        listStyle.AppendLine("</Style>");
      }
      if (addParamCompboBox)
      {
        listStyle.AppendLine("<Style  x:Key=\"ParamComboBoxStyle\" TargetType=\"{x:Type velletix:RComboBox}\">");
        // A single selection binds to Value. The combo shares the list box's asynchronous
        // ItemsSource and its load-all request.
        listStyle.AppendLine("<Setter Property=\"SelectedValue\" Value=\"{Binding Value}\"  />");
        listStyle.AppendLine("<Setter Property=\"ItemsSource\" Value=\"{Binding PossibleValues,IsAsync=True}\"/>");
        listStyle.AppendLine("<Setter Property=\"LoadPossibleValues\"    Value=\"{Binding LoadAllPossibleValues,Mode=OneWayToSource}\"/>");
        listStyle.AppendLine("<Setter Property=\"Visibility\" Value=\"{Binding Hidden, Converter ={StaticResource UnBoolToVisibilityConverter }}\"  />");
        listStyle.AppendLine("<Setter Property=\"IsEnabled\" Value=\"{Binding ReadOnly,Converter ={StaticResource UnBoolConverter }}\"  />");
        listStyle.AppendLine("<Setter Property=\"VerticalAlignment\"  Value=\"Top\"/>");
        listStyle.AppendLine("<Style.Triggers>");
        listStyle.AppendLine("<DataTrigger  Binding=\"{Binding IsEnabled}\" Value=\"false\" >");
        listStyle.AppendLine("<Setter  Property=\"ComboBox.Background\" Value=\"{StaticResource  disabledBrush}\"/> ");
        listStyle.AppendLine("</DataTrigger>");
        listStyle.AppendLine("</Style.Triggers>");
        listStyle.AppendLine("</Style>");
      }
      if (addAutoCompleteBox)
      {
        listStyle.AppendLine("<Style  x:Key=\"ParamAutoComplitBoxStyle\"   TargetType=\"{x:Type velletix:RAutoCompleteBox}\">");
        // Suggestions are filtered by substring, and the typed text is stored in Values.ValuesStr
        // in both directions.
        listStyle.AppendLine("<Setter   Property=\"FilterMode\" Value=\"Contains\"/>");
        listStyle.AppendLine("<Setter   Property=\"UseSavedValues\" Value=\"True\"/>");
        listStyle.AppendLine("<Setter   Property=\"Text\" Value=\"{Binding Values.ValuesStr,Mode=TwoWay,UpdateSourceTrigger=PropertyChanged}\"/>");
        listStyle.AppendLine("<Setter Property=\"Visibility\" Value=\"{Binding Hidden, Converter ={StaticResource UnBoolToVisibilityConverter }}\"  />");
        listStyle.AppendLine("<Setter Property=\"IsEnabled\" Value=\"{Binding ReadOnly,Converter ={StaticResource UnBoolConverter }}\"  />");
        listStyle.AppendLine("<Style.Triggers>");
        listStyle.AppendLine("<DataTrigger  Binding=\"{Binding IsEnabled}\" Value=\"false\" >");
        listStyle.AppendLine("<Setter  Property=\"Control.Background\" Value=\"{StaticResource  disabledBrush}\"/> ");
        listStyle.AppendLine("</DataTrigger>");
        listStyle.AppendLine("</Style.Triggers>");
        listStyle.AppendLine("</Style>");
      }
      if (addParamDatePicker)
      {
        listStyle.AppendLine("<Style  x:Key=\"ParamDatePickerStyle\"   TargetType=\"{x:Type velletix:RDatePicker}\">");
        // The picked date is written straight to Value on each change.
        listStyle.AppendLine("<Setter   Property=\"SelectedDate\" Value=\"{Binding Value,Mode=TwoWay,UpdateSourceTrigger=PropertyChanged}\"/>");
        listStyle.AppendLine("<Setter Property=\"Visibility\" Value=\"{Binding Hidden, Converter ={StaticResource UnBoolToVisibilityConverter }}\"  />");
        listStyle.AppendLine("<Setter Property=\"IsEnabled\" Value=\"{Binding ReadOnly,Converter ={StaticResource UnBoolConverter }}\"  />");
        listStyle.AppendLine("<Style.Triggers>");
        listStyle.AppendLine("<DataTrigger  Binding=\"{Binding IsEnabled}\" Value=\"false\" >");
        listStyle.AppendLine("<Setter  Property=\"Control.Background\" Value=\"{StaticResource  disabledBrush}\"/> ");
        listStyle.AppendLine("</DataTrigger>");
        listStyle.AppendLine("</Style.Triggers>");
        listStyle.AppendLine("</Style>");
      }
      if (addParamSignBox)
      {
        // This sign combo style ties only Visibility to the parameter state. It has no ReadOnly
        // setter and no disabled background.
        listStyle.AppendLine("<Style x:Key=\"ParamSignBoxStyle\" TargetType=\"{x:Type velletix:RComboBox}\">");
        listStyle.AppendLine("<Setter Property=\"SelectedValue\" Value=\"{Binding Value}\" />");
        listStyle.AppendLine("<Setter Property=\"ItemsSource\" Value=\"{Binding PossibleValues,IsAsync=True}\" />");
        listStyle.AppendLine("<Setter Property=\"Visibility\" Value=\"{Binding Hidden, Converter ={StaticResource UnBoolToVisibilityConverter }}\"  />");
        listStyle.AppendLine("</Style>");
      }

      return listStyle.ToString();
    }


    /// <summary>
    /// Matches parameter names ending in _from or _to in any case; group 1 is the base name and
    /// group 2 the suffix. Because \w also matches underscores, "Pay_Date_to" gives the base
    /// "Pay_Date". A name with characters outside \w before the suffix matches only its trailing
    /// word part. The regex is compiled once and shared by all calls.
    /// </summary>
    internal static System.Text.RegularExpressions.Regex PairParameterRegex = new System.Text.RegularExpressions.Regex("(\\w*)(_from|_to)$", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Compiled);


    /// <summary>
    /// Построение Xaml  для фильтра отсортированного по уровням
    /// </summary>
    /// <param name="sortedParam"></param>
    /// <param name="addCheckBox"></param>
    /// <param name="addParamCheckBox"></param>
    /// <param name="addParamTextBox"></param>
    /// <param name="addParamMasked"></param>
    /// <param name="addParamListBoxStyle"></param>
    /// <param name="addParamCompboBox"></param>
    /// <param name="addAutoCompleteBox"></param>
    /// <param name="addParamDatePicker"></param>
    /// <returns>Xaml</returns>
    static string XamlFilterContentCore(IEnumerable<IReportParameter> sortedParam, bool addCheckBox, ref bool addParamCheckBox, ref bool addParamTextBox, ref bool addParamMasked, ref bool addParamListBoxStyle, ref bool addParamCompboBox, ref bool addAutoCompleteBox, ref bool addParamDatePicker, ref bool addSign, bool enableSaveSettingTogether)
    {

      // Row content and row definitions go into separate builders because the number of rows is
      // known only after every parameter has been rendered. They are joined at the end as <Grid>,
      // then the row definitions, then the rows.
      StringBuilder gridDefenition = new StringBuilder(3000);
      var paramAndChilPr = new StringBuilder(30000);
      StringBuilder paramViewerXaml = new StringBuilder(40000);
      paramViewerXaml.Append("<Grid>\n              <Grid.RowDefinitions>\n");
      string rowsEnd = "                </Grid.RowDefinitions>\n";

      // rowIndex starts at -1 so the first parameter gets row 0. After the loop it holds the last
      // row used, so rowIndex + 1 rows are defined.
      int rowIndex = -1;
      // Holds the base names of _from/_to pairs already handled in this call. Pairs are matched
      // only among the parameters of one inner group.
      List<string> pairParamNames = new List<string>();
      foreach (var p in sortedParam)
      {
        if (p.Role != CydaLixParameterRole.HierarhyParameter)
        {
          RReportParameter reportParameter = p as RReportParameter;
          // The index advances before the name and Deleted checks. A deleted or unnamed parameter
          // therefore keeps its slot, which becomes an empty auto-height row.
          rowIndex++;

          if (!String.IsNullOrEmpty(p.Name) && !p.Deleted)
          {
            // Each parameter gets its own child Grid with four columns: a fixed caption column 170
            // wide, an auto column for the sign combo, a star editor column at least 150 wide, and
            // an auto column for the "..." button.
            paramAndChilPr.AppendLine("<Grid  Grid.Row=\"" + rowIndex + "\" >               <Grid.ColumnDefinitions>\n                       <ColumnDefinition Width=\"170\"/>\n                       <ColumnDefinition Width=\"Auto\"/>                       <ColumnDefinition MinWidth=\"150\"  Width=\"*\"/>\n                       <ColumnDefinition Width=\"Auto\"/>\n                </Grid.ColumnDefinitions>\n");

            // A false result means this parameter is the second end of a pair already drawn as a
            // range. The row number is handed back so the next parameter reuses it, while the
            // empty child Grid already opened for this parameter stays in the output. Example: A,
            // then B_from, then B_to gives rows 0 and 1, so two row definitions are written.
            if (!GetParamertXaml(sortedParam, addCheckBox, ref addParamCheckBox, ref addParamTextBox, ref addParamMasked, ref addParamListBoxStyle, ref addParamCompboBox, ref addAutoCompleteBox, ref addParamDatePicker, ref addSign, ref enableSaveSettingTogether, p, reportParameter, paramAndChilPr, ref pairParamNames))
            {
              rowIndex--;
            }
            paramAndChilPr.AppendLine("</Grid >");
          }
        }
      }

      for (int r = 0; r <= rowIndex; r++)
      {
        gridDefenition.Append(" <RowDefinition Height=\"auto\" /> \n");
      }
      paramViewerXaml.Append(gridDefenition);
      paramViewerXaml.Append(rowsEnd);
      paramViewerXaml.Append(paramAndChilPr + " </Grid>\n");
      return (paramViewerXaml.ToString());

    }
    /// <summary>
    /// Получить параметр в Xaml
    /// </summary>
    /// <param name="addCheckBox"></param>
    /// <param name="addParamCheckBox"></param>
    /// <param name="addParamTextBox"></param>
    /// <param name="addParamMasked"></param>
    /// <param name="addParamListBoxStyle"></param>
    /// <param name="addParamCompboBox"></param>
    /// <param name="addAutoCompleteBox"></param>
    /// <param name="addParamDatePicker"></param>
    /// <returns></returns>
    static internal bool GetParamertXaml(IEnumerable<IReportParameter> sortedParam, bool addCheckBox, ref bool addParamCheckBox, ref bool addParamTextBox, ref bool addParamMasked, ref bool addParamListBoxStyle, ref bool addParamCompboBox, ref bool addAutoCompleteBox, ref bool addParamDatePicker, ref bool addSign, ref bool enableSaveSettingTogether, IReportParameter parameter, RReportParameter reportParameter, StringBuilder parameterXaml, ref List<string> pairParamBaseNames)
    {
      // result turns false only when FindPairParameter reports that the pair was already rendered.
      // Every other path appends markup and returns true.
      bool result = true;

      // The caption falls back to the name when it is blank, and it is XML-escaped because it goes
      // into an attribute.
      string paramCaption = XMLHelper.XmlEscape(string.IsNullOrWhiteSpace(parameter.Caption) ? parameter.Name : parameter.Caption);
      var parameterName = CommonExt.GetValidName(parameter.Name);
      // Editors go in the third column. The auto-complete branch adds NumberMode to this string,
      // and AddRange uses it to place its inner Grid.
      string column = "  Grid.Column=\"2\"  \n";
      // Each editor's DataContext is the parameter object found by its valid name on the form's
      // data context, with validation errors reported to the control.
      string dataContext = "DataContext=\"{Binding Path=" + parameterName + ", ValidatesOnDataErrors=True ,NotifyOnValidationError=True }\" ";

      // When saving is not shared at Grid level, each control carries its own setting.
      // String.Format writes the bool as True or False.
      if (reportParameter != null && !enableSaveSettingTogether)
      {
        dataContext += String.Format(" velletix:UserSettingAttached.UseSetting=\"{0}\" ", reportParameter.CanSaveUserSetting);
      }
      string checkBox;
      // Sign parameters get neither a caption cell nor a check box.
      if (reportParameter != null && reportParameter.IsSign)
      {
        checkBox = string.Empty;
      }
      else
      {
        // Row 0 and column 0 put the caption in the first column of the row's child Grid.
        checkBox = GetCheckBoxXaml(addCheckBox, parameterName, 0, 0, paramCaption);

      }
      // Parameters without a list of possible values get a typed editor. Those with a list get a
      // combo box, a list box or an auto-complete box in the else branch below.
      if (!parameter.HasPossibleValues)
      {
        // A combo for the linked SignParameter goes in column 1, beside the editor. It raises
        // addSign so that ParamSignBoxStyle is emitted.
        if (reportParameter != null && reportParameter.EnableUserSign && reportParameter.SignParameter != null)
        {
          string signParameterName = CommonExt.GetValidName(reportParameter.SignParameter.Name);
          parameterXaml.AppendLine("<velletix:RComboBox Grid.Column=\"1\" Style=\"{StaticResource ParamSignBoxStyle}\" DataContext=\"{Binding Path=" + signParameterName + "}\" SelectedValuePath=\"Value\" DisplayMemberPath=\"Name\" />");
          addSign = true;
        }
        IReportParameter pFrom = null;
        IReportParameter pTo = null;
        string keySweep = string.Empty;
        // KeySweep Upper is added for parameters that search only in upper case. It is used by the
        // auto-complete and string editors, but not by the number, bool or date editors.
        if (reportParameter != null && reportParameter.FindOnlyUpperCase)
        {
          keySweep = " KeySweep=\"Upper\" ";
        }

        // Auto-complete applies to unmasked strings and to doubles. For a double, NumberMode asks
        // for a single integer or a list of integers, depending on OnlyOneValue.
        if (reportParameter != null && reportParameter.UseAutoComplitBox && ((parameter.ParameterType == RPrimitiveTypes.String && String.IsNullOrEmpty(parameter.Mask)) || parameter.ParameterType == RPrimitiveTypes.Double))
        {

          addAutoCompleteBox = true;
          if (parameter.ParameterType == RPrimitiveTypes.Double)
          {
            if (parameter.OnlyOneValue)
            {
              column += " NumberMode=\"IntegerT\" ";
            }
            else
            {
              column += " NumberMode=\"IntegerList\" ";
            }
          }
          parameterXaml.Append(checkBox);
          parameterXaml.Append("<velletix:RAutoCompleteBox  Style=\"{StaticResource ParamAutoComplitBoxStyle}\" ");
          parameterXaml.Append(dataContext + keySweep + column + "/>");
        }
        else if (parameter.ChildParameters != null && parameter.ChildParameters.Count > 0)
        {
          // A parameter with children is shown by a nested parameter viewer. The viewer spans the
          // first two columns and has no caption of its own.
          string reportParameterView = "<velletix:RReportParameterViewer Grid.ColumnSpan=\"2\" DataContext=\"{Binding Path=" + parameterName + "}\"/>";
          parameterXaml.Append(reportParameterView);
        }
        else
          switch (parameter.ParameterType)
          {
            // A string gets a single-value text box, a multi-value text box, or a masked box when
            // a mask is set. Each raises the flag for its style.
            case RPrimitiveTypes.String:
              parameterXaml.Append(checkBox);
              if (String.IsNullOrEmpty(parameter.Mask))
              {
                if (parameter.OnlyOneValue)
                {
                  addParamTextBox = true;
                  parameterXaml.Append("\n<velletix:RTextBox Style=\"{StaticResource ParamTextBoxStyle}\" ");
                }
                else
                {
                  addParamTextBox = true;
                  parameterXaml.Append("\n<velletix:RParamTextBox Style=\"{StaticResource ParamTextBoxStyle}\"  ");
                }
              }
              else
              {
                addParamMasked = true;
                parameterXaml.Append("\n<velletix:RMaskedTextBox Style=\"{StaticResource ParamMaskedStyle}\" ");
              }
              parameterXaml.Append(dataContext + column + keySweep + " />");
              break;
            case RPrimitiveTypes.Double:
              // Pairs are looked for only when check boxes are on. Otherwise a _from parameter and
              // a _to parameter each get their own number editor.
              addParamTextBox = true;
              if (addCheckBox)
              {
                // True means the base name was already seen, so the partner has drawn the range
                // and this parameter adds nothing.
                if (FindPairParameter(parameter, ref pFrom, ref pTo, pairParamBaseNames, sortedParam))
                {
                  result = false;
                  break;
                }
              }
              // When both ends are found, one row holds the range editor. When only one end is
              // found, the code falls through to a plain editor.
              if (pTo != null && pFrom != null)
              {
                AddRange(parameterXaml, addCheckBox, pFrom, pTo, column);
                break;
              }
              if (parameter != null && parameter.OnlyOneValue)
              {
                // A single value uses a simple number box. Several values use a box that accepts a
                // list of numbers.
                parameterXaml.Append(checkBox + "<velletix:RSimpleNumberTextBox Style=\"{StaticResource ParamTextBoxStyle}\" " + dataContext + column + "/>");
              }
              else
              {
                parameterXaml.Append(checkBox + "<velletix:RNumberListTextBox  Style=\"{StaticResource ParamTextBoxStyle}\" " + dataContext + column + "/>");
              }
              break;
            // A boolean becomes a check box whose style binds IsChecked to Value.
            case RPrimitiveTypes.Bool:
              addParamCheckBox = true;
              parameterXaml.Append(checkBox + "<CheckBox   Style=\"{StaticResource ParamCheckBoxStyle}\" " + dataContext + column + "/>");
              break;
            // Dates follow the same pair rules as doubles, with a date picker as the single-value
            // editor. Parameter types with no case in this switch add nothing at all, not even the
            // caption.
            case RPrimitiveTypes.DateTime:
              addParamDatePicker = true;
              if (addCheckBox)
              {
                if (FindPairParameter(parameter, ref pFrom, ref pTo, pairParamBaseNames, sortedParam))
                {
                  result = false;
                  break;
                }
              }
              if (pTo != null && pFrom != null)
              {
                AddRange(parameterXaml, addCheckBox, pFrom, pTo, column);
                break;
              }
              else
              {
                {
                  parameterXaml.Append(
                    checkBox + "                <velletix:RDatePicker Style=\"{StaticResource ParamDatePickerStyle}\"  \n" + dataContext + column + "                                   />");
                  break;
                }

              }
          }
      }
      else
      {
        string paramValue = "VALUE";
        string paramName = "NAME";
        bool mayBeColor;
        // GetNames sets the member paths for the stored value and the shown text. VALUE and NAME
        // stay when it finds nothing better, for example when the possible-values query yields no
        // columns.
        GetNames(parameter, ref paramValue, ref paramName, out mayBeColor);
        paramValue = XMLHelper.XmlEscape(paramValue);
        paramName = XMLHelper.XmlEscape(paramName);
        parameterXaml.Append(checkBox);

        // For string report parameters set to auto-complete, both the value path and the shown
        // text use the display member. Each suggestion is drawn by a TextBlock bound to that
        // member.
        if ((reportParameter != null) && reportParameter.UseAutoComplitBox && reportParameter.ParameterType == QUARATOR.Collection.Builder.CYDALIXParameterType.String)
        {
          parameterXaml.AppendLine("<velletix:RAutoCompleteBox  Style=\"{StaticResource ParamAutoComplitBoxStyle}\" ");
          parameterXaml.AppendLine(dataContext + column);
          parameterXaml.AppendLine("ValueMemberPath=\"" + paramName + "\" ");
          parameterXaml.AppendLine("DisplayMemberPath=\"" + paramName + "\" ");
          parameterXaml.AppendLine("ItemsSource=\"{Binding PossibleValues}\" ");
          parameterXaml.AppendLine(">");
          parameterXaml.AppendLine("<velletix:RAutoCompleteBox.ItemTemplate>");
          parameterXaml.AppendLine("<DataTemplate>");
          parameterXaml.AppendLine("<TextBlock Text=\"{Binding Path=" + paramName + "}\"  />");
          parameterXaml.AppendLine("</DataTemplate>");
          parameterXaml.AppendLine("</velletix:RAutoCompleteBox.ItemTemplate>");
          parameterXaml.AppendLine("</velletix:RAutoCompleteBox>");
        }
        else
        {
          // A single value gets a combo box whose filter box appears on request. Several values
          // get a multi-select list box 150 high.
          if (parameter.OnlyOneValue)
          {
            addParamCompboBox = true;
            parameterXaml.AppendLine("<velletix:RComboBox  Style=\"{StaticResource ParamComboBoxStyle}\"  FilterTextBoxState=\"ShowByRequest\" ");
          }
          else
          {
            addParamListBoxStyle = true;
            parameterXaml.Append(" <velletix:RListBox Style=\"{StaticResource ParamListBoxStyle}\" Height=\"150\" ");
          }
          parameterXaml.AppendLine(dataContext + column);
          parameterXaml.AppendLine("SelectedValuePath=\"" + paramValue + "\" ");
          parameterXaml.AppendLine("DisplayMemberPath=\"" + paramName + "\" ");

          parameterXaml.AppendLine("/>");
        }
      }

      // A "..." button in column 3 lets values be taken from another report. Its command parameter
      // joins the report name, the parameter name, the column name and the parameter string,
      // separated by '¦'.
      if (reportParameter != null && !String.IsNullOrWhiteSpace(reportParameter.SelectValuesReportName))
      {
        parameterXaml.AppendLine("<Button Content=\"...\" Grid.Column=\"3\" VerticalAlignment=\"Top\" Command=\"{Binding SetValuesFromReportCommand}\" CommandParameter=\"" + reportParameter.SelectValuesReportName + '¦' + parameterName + '¦' + reportParameter.SelectValuesReportColumnName + '¦' + reportParameter.SelectValuesReportParameterString + "\"/>");
      }
      return result;
    }
    /// <summary>
    /// Получить галочку
    /// </summary>
    /// <param name="parameterName"></param>
    /// <param name="row"></param>
    /// <param name="column"></param>
    /// <param name="addCheckBox"></param>
    /// <returns></returns>
    internal static string GetCheckBoxXaml(bool addCheckBox, string parameterName, int row, int column, string paramCaption)
    {
      string returnValue = string.Empty;
      // Bindings here start from the row's data context, which is the whole parameter set, so each
      // path is prefixed with the parameter name. With check boxes, the caption sits inside a
      // CheckBox whose IsChecked toggles the parameter's IsEnabled and which is disabled when
      // ReadOnly is true. Without them, the caption is a plain wrapping TextBlock. Both hide with
      // the parameter's Hidden flag.
      if (addCheckBox)
      {
        returnValue = "<CheckBox IsChecked=\"{Binding " + parameterName + ".IsEnabled}\"   Margin=\"10,3,3,3\" Grid.Column=\"" + column + "\"  Grid.Row=\"" + row + "\" Visibility=\"{Binding " + parameterName + ".Hidden, Converter ={StaticResource UnBoolToVisibilityConverter }}\" IsEnabled=\"{Binding " + parameterName + ".ReadOnly,Converter ={StaticResource UnBoolConverter }}\"    ><TextBlock TextWrapping=\"Wrap\" Text=\"" + paramCaption + "\"  /></CheckBox>\n";
      }
      else
      {
        returnValue = "<TextBlock  TextWrapping=\"Wrap\" VerticalAlignment=\"Center\" Text=\"" + paramCaption + "\" Grid.Column=\"" + column + "\"  Grid.Row= \"" + row + "\"\nVisibility=\"{Binding " + parameterName + ".Hidden, Converter ={StaticResource UnBoolToVisibilityConverter }}\"\n/>\n";
      }
      return returnValue;
    }
    /// <summary>
    /// Добавить параметры для ввода диапазонов для чисел и дат.
    /// </summary>
    /// <param name="addCheckBox"></param>
    /// <param name="parameterFrom"></param>
    /// <param name="parameterTo"></param>
    /// <param name="paramVisibliityEnabledPlace"></param>
    internal static void AddRange(StringBuilder parameterXaml, bool addCheckBox, IReportParameter parameterFrom, IReportParameter parameterTo, string paramVisibliityEnabledPlace)
    {

      // The editor kind follows the from parameter's type: number text boxes for doubles and date
      // pickers for dates, each with its matching style.
      string paramTextBox = null;
      string paramTextBoxStyle = null;
      switch (parameterFrom.ParameterType)
      {
        case RPrimitiveTypes.Double:
          paramTextBox = "RNumberTextBox";
          paramTextBoxStyle = "ParamTextBoxStyle";
          break;
        case RPrimitiveTypes.DateTime:
          paramTextBox = "RDatePicker";
          paramTextBoxStyle = "ParamDatePickerStyle";
          break;
      }


      var dataContextFrom = CommonExt.GetValidName(parameterFrom.Name);

      // The caption is the from caption, else the to caption, else the from name. For example, a
      // blank from caption and a to caption "Period" give "Period".
      string paramCaption = XMLHelper.XmlEscape(string.IsNullOrWhiteSpace(parameterFrom.Caption) ? (string.IsNullOrWhiteSpace(parameterTo.Caption) ? parameterFrom.Name : parameterTo.Caption) : parameterFrom.Caption);

      var dataContextTo = CommonExt.GetValidName(parameterTo.Name);
      // With check boxes, the caption is a TextBlock indented by 25 whose IsEnabled follows
      // ReadOnly. Enabling is done by the two check boxes inside the range instead of by one
      // caption check box.
      if (addCheckBox)
      {
        parameterXaml.Append("<TextBlock");
        parameterXaml.Append("  Margin=\"25,3,3,3\" Grid.Column=\"0\"   Visibility=\"{Binding " + dataContextFrom + ".Hidden, Converter ={StaticResource UnBoolToVisibilityConverter }}\"\nIsEnabled=\"{Binding " + dataContextFrom + ".ReadOnly,Converter ={StaticResource UnBoolConverter }}\"\n TextWrapping=\"Wrap\" Text=\"" + paramCaption + "\"  />");
      }
      else
      {
        parameterXaml.Append("<TextBlock  TextWrapping=\"Wrap\" VerticalAlignment=\"Center\" Text=\"" + paramCaption + "\" Grid.Column=\"0\"   Visibility=\"{Binding " + dataContextFrom + ".Hidden, Converter ={StaticResource UnBoolToVisibilityConverter }}\"  />");
      }
      // The inner Grid takes the editor column passed in and splits it into four columns: the from
      // check box, the from editor, the to check box and the to editor. Each check box toggles its
      // own parameter's IsEnabled, so either bound can be switched off separately.
      parameterXaml.Append(" <Grid " + paramVisibliityEnabledPlace + " >\n");
      parameterXaml.Append("  <Grid.ColumnDefinitions >");
      parameterXaml.Append("  <ColumnDefinition Width = \"auto\" />");
      parameterXaml.Append(" <ColumnDefinition Width = \"*\" />");
      parameterXaml.Append(" <ColumnDefinition Width = \"auto\" />");
      parameterXaml.Append(" <ColumnDefinition Width = \"*\" />");
      parameterXaml.Append(" </Grid.ColumnDefinitions>");
      parameterXaml.Append(" <CheckBox  Margin=\"3\"   HorizontalAlignment=\"Left\" VerticalAlignment=\"Center\"  ");
      parameterXaml.Append("  Content=\"от\"");
      parameterXaml.Append("  IsChecked=\"{Binding " + dataContextFrom + ".IsEnabled}\"");
      parameterXaml.Append("  />");
      parameterXaml.Append(" <velletix:" + paramTextBox + " Style=\"{StaticResource " + paramTextBoxStyle + "}\"  Grid.Column=\"1\" Margin=\"3\"  ");
      parameterXaml.Append(" DataContext=\"{Binding Path=" + dataContextFrom + ", ValidatesOnDataErrors=True ,NotifyOnValidationError=True }\" ");
      parameterXaml.Append(" />");
      parameterXaml.Append(" <CheckBox  Margin=\"3\" Grid.Column=\"2\"  HorizontalAlignment=\"Left\" VerticalAlignment=\"Center\"  ");
      parameterXaml.Append("  Content=\"до\"");
      parameterXaml.Append("  IsChecked=\"{Binding " + dataContextTo + ".IsEnabled}\"");
      parameterXaml.Append("  />");

      parameterXaml.Append(" <velletix:" + paramTextBox + " Style=\"{StaticResource " + paramTextBoxStyle + "}\"  Grid.Column=\"3\" Margin=\"3\"  ");
      parameterXaml.Append(" DataContext=\"{Binding Path=" + dataContextTo + ", ValidatesOnDataErrors=True ,NotifyOnValidationError=True }\" ");
      parameterXaml.Append(" />");
      parameterXaml.Append(" </Grid>");
    }
    /// <summary>
    /// заполнение параметра
    /// </summary>
    /// <param name="parameter"></param>
    internal static bool FindPairParameter(IReportParameter parameter, ref IReportParameter parameterFrom, ref IReportParameter parameterTo, List<string> pairParamBaseNames, IEnumerable<IReportParameter> parameterList)
    {
      // Returns true only when the base name is already in pairParamBaseNames, meaning the pair
      // was handled. Otherwise it records the name, stores this parameter as the from or to end by
      // its suffix, and looks for the other end. Example: with DATE_FROM then DATE_TO, the first
      // call records DATE, sets from, finds DATE_TO as to and returns false. The second call sees
      // DATE and returns true.
      bool returnVal = false;
      // Spaces are stripped before matching, so "Date _from" is treated like "Date_from". The
      // search below uses the stripped base name plus the opposite suffix.
      System.Text.RegularExpressions.Match pairMatch = PairParameterRegex.Match(parameter.Name.Replace(" ", ""));
      if (pairMatch.Success)
      {
        string partName = pairMatch.Groups[1].Value;
        foreach (string item in pairParamBaseNames)
        {
          // A recorded base name is compared whole with this one, ignoring case.
          if (string.Equals(item, partName, StringComparison.OrdinalIgnoreCase))
          {
            return returnVal = true;
          }
        }
        // The base name is recorded even when no partner is found, so a later parameter with the
        // same base makes this method return true.
        pairParamBaseNames.Add(partName);
        string toFrom = pairMatch.Groups[2].Value;
        if (System.Text.RegularExpressions.Regex.IsMatch(toFrom, "_from$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
        {
          parameterFrom = parameter;
          partName += "_to";
        }
        else
        {
          parameterTo = parameter;
          partName += "_from";
        }
        foreach (IReportParameter p in parameterList)
        {
          // The other end is the parameter named by the base name and the opposite suffix,
          // ignoring case, and the first hit wins.
          if (string.Equals(p.Name, partName, StringComparison.OrdinalIgnoreCase))
          {
            // If this parameter is the to end, from is still null and the match fills it.
            // Otherwise the match becomes the to end.
            if (parameterFrom == null)
            {
              parameterFrom = p;
              break;
            }
            parameterTo = p;
            break;
          }
        }
      }

      return returnVal;
    }

    internal static string GetGroup(string grName, int nr)
    {
      // Returns segment nr of the name split on '_', or an empty string when the name is null or
      // empty or has too few segments. For example, "A_B_C" with nr 1 gives "B", and "A" with nr 1
      // gives "".
      string returnValue = string.Empty;
      if (!String.IsNullOrEmpty(grName))
      {
        string[] split = grName.Split('_');
        if (split.Length >= nr + 1)
        {
          returnValue = split[nr];
        }
      }
      return returnValue;
    }
    internal static bool ExistInnerGroup(string grName, int nr)
    {
      // True when the name has at least nr + 1 segments separated by '_'. For nr 0, any non-empty
      // name qualifies.
      if (!String.IsNullOrEmpty(grName))
      {
        string[] split = grName.Split('_');
        if (split.Length >= nr + 1)
        {
          return true;
        }
      }
      return false;
    }


    #endregion
    #region Таблица
    /// <summary>
    /// получение  области с таблицей по онструкции
    /// </summary>
    /// <param name="tableForm">Заполненая форма для отчета</param>
    /// <returns>Строку Xaml</returns>
    public static string CreateXamlTable(RReportTableForm tableForm)
    {
      CydaLixReport report = tableForm.Report;
      RColumnXamlBildingInstructionCollection columnCollectionWithConstructionInstructin;
      // A form with no stored XML uses the default instructions. Otherwise its own instruction
      // collection decides the columns.
      if (String.IsNullOrWhiteSpace(tableForm.Xml))
      {
        columnCollectionWithConstructionInstructin = tableForm.GetDefaultInstruction();
      }
      else
      {
        columnCollectionWithConstructionInstructin = tableForm.InstructionCollection;
      }

      string gridDefenition = string.Empty;
      string gridContent = string.Empty;
      string gridSubContent = string.Empty;
      StringBuilder subContent = new StringBuilder(1000);
      // The direction places the grid and a detail panel in a two-row or two-column layout: the
      // panel's cell is auto-sized and the grid's cell takes the rest. Top puts the panel in row 0
      // and the grid in row 1. Left puts the grid in column 0 and the panel in column 1.
      switch (tableForm.DirectionAdditionalPropery)
      {
        case DirectionMode.Top:
          gridContent = "Grid.Row=\"1\"";
          gridSubContent = "Grid.Row=\"0\"";
          gridDefenition = "<Grid.RowDefinitions><RowDefinition Height=\"auto\"/><RowDefinition Height=\"*\"/></Grid.RowDefinitions>";
          break;
        case DirectionMode.Bottom:
          gridContent = "Grid.Row=\"0\"";
          gridSubContent = "Grid.Row=\"1\"";
          gridDefenition = "<Grid.RowDefinitions><RowDefinition Height=\"*\"/><RowDefinition Height=\"auto\"/></Grid.RowDefinitions>";
          break;
        case DirectionMode.Left:
          gridContent = "Grid.Column=\"0\"";
          gridSubContent = "Grid.Column=\"1\"";
          gridDefenition = "<Grid.ColumnDefinitions><ColumnDefinition Width=\"*\"/><ColumnDefinition Width=\"auto\"/></Grid.ColumnDefinitions>";
          break;
        case DirectionMode.Right:
          gridContent = "Grid.Column=\"1\"";
          gridSubContent = "Grid.Column=\"0\"";
          gridDefenition = "<Grid.ColumnDefinitions><ColumnDefinition Width=\"auto\"/><ColumnDefinition Width=\"*\"/></Grid.ColumnDefinitions>";
          break;
      }
      // With any direction other than None, a detail panel lists every non-deleted report column
      // with its caption and a disabled text box showing that column's value for the grid's
      // selected row.
      if (tableForm.DirectionAdditionalPropery != DirectionMode.None)
      {
        subContent.AppendFormat("<velletix:ScrollViewerEx {0}  VerticalScrollBarVisibility=\"Auto\" HorizontalScrollBarVisibility=\"Auto\" ><Grid Grid.Column=\"1\" Margin=\"3\"><Grid.ColumnDefinitions><ColumnDefinition/><ColumnDefinition/></Grid.ColumnDefinitions> <Grid.RowDefinitions>", gridSubContent);
        foreach (RReportColumn cl in tableForm.Report.Columns)
        {
          if (!cl.Deleted)
          {
            subContent.AppendLine("<RowDefinition Height=\"auto\" />");
          }
        }
        subContent.AppendLine("</Grid.RowDefinitions>");
        {
          int rNB = 0;
          foreach (RReportColumn col in tableForm.Report.Columns)
          {
            if (!col.Deleted)
            {
              string colName = string.IsNullOrEmpty(col.Caption) ? col.Name : col.Caption;
              // In AppendFormat the doubled braces produce literal braces, so the binding reads
              // {Binding ElementName=dataGrid ,Path=SelectedItem.NAME} with the upper-cased column
              // name, the same form the grid columns bind to. The counter rNB advances once per
              // non-deleted column, matching the row definitions added above.
              subContent.AppendFormat("<TextBlock Grid.Row=\"{0}\" Grid.Column=\"0\"  Text=\"{1}\"/><TextBox   Grid.Row=\"{0}\" Grid.Column=\"1\"  IsEnabled=\"False\" Margin=\"3\" ToolTip=\"{{Binding ElementName=dataGrid ,Path=SelectedItem.{2}}}\" Text=\"{{Binding ElementName=dataGrid ,Path=SelectedItem.{2}}}\" Width=\"250\" />", rNB, XMLHelper.XmlEscape(colName), col.Name.ToUpper());
              rNB++;
            }

          }
          subContent.AppendFormat("</Grid></velletix:ScrollViewerEx>");
          // Side panels get a vertical splitter, and top and bottom panels get a horizontal
          // splitter at the bottom of row 0.
          if (tableForm.DirectionAdditionalPropery == DirectionMode.Left || tableForm.DirectionAdditionalPropery == DirectionMode.Right)
          {
            subContent.AppendFormat("<GridSplitter Grid.Column=\"0\"  Grid.RowSpan=\"2\" Background=\"Gray\" Width=\"3\"  ResizeDirection=\"Columns\" ResizeBehavior=\"BasedOnAlignment\"   VerticalAlignment=\"Stretch\"  />");
          }
          else
          {
            subContent.AppendFormat("<GridSplitter Grid.Row=\"0\"   Background=\"Gray\" Height=\"3\"  ResizeDirection=\"Rows\" ResizeBehavior=\"BasedOnAlignment\" VerticalAlignment=\"Bottom\"  HorizontalAlignment=\"Stretch\"  />");
          }
        }

      }

      bool v;
      string editable;
      string color;
      List<string> possibleValuesColummList;
      bool hasPossibleValuesEditableColumm;
      bool hasImage;
      bool hasBoolEditable;




      // One pass over the instructions decides the grid's editability attribute, the color column,
      // the columns that need possible-value providers, and whether the image or number-to-bool
      // converters are needed. The header and column builders rely on these outputs.
      GetReportPropertiesByInstructions(columnCollectionWithConstructionInstructin, out v, out editable, out color, out possibleValuesColummList, out hasPossibleValuesEditableColumm, out hasImage, out hasBoolEditable);
      StringBuilder content = new StringBuilder(3000);
      AddTableHeader(content, !String.IsNullOrEmpty(color), possibleValuesColummList, report.ShortName, hasImage, hasBoolEditable);
      content.Append(gridDefenition);
      // The grid is named dataGrid because the detail panel binds to it by ElementName. The
      // editable value adds IsReadOnly="False" when any column is editable.
      content.AppendFormat("<velletix:RDataGrid x:Name=\"dataGrid\" {0} {1} >", gridContent, editable);
      content.AppendLine("<DataGrid.Columns>");
      content.AppendFormat("{0}", getColumnsByInstruction(columnCollectionWithConstructionInstructin, v, color, hasBoolEditable));
      content.AppendLine("</DataGrid.Columns>");
      content.AppendLine("</velletix:RDataGrid >");
      content.AppendFormat("{0}", subContent);
      content.AppendLine("</Grid>");
      string error;
      // The markup goes through XMLHelper.FormatXml. A non-empty error is shown in a message box,
      // and the formatted text is returned either way.
      string fXml = XMLHelper.FormatXml(content.ToString(), out error);
      if (!string.IsNullOrEmpty(error))
      {
        MessageBox.Show(error);
      }

      return fXml;


    }

    /// <summary>
    /// Добавление ресурсов таблицы
    /// </summary>
    /// <param name="content">Xaml отчета</param>
    private static void AddTableHeader(StringBuilder content, bool needColor, List<string> possValuesColumnNamesList, string reportName, bool hasImage, bool hesBoolEditable)
    {
      // Opens the root Grid, which CreateXamlTable closes at its end. The system prefix maps
      // mscorlib so that the object data providers can take string arguments.
      content.AppendLine("<Grid");
      content.AppendLine("xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"");
      content.AppendLine("xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"");
      content.AppendLine("xmlns:velletix=\"http://www.velletix.ru/xaml/presentation\"");
      content.AppendLine("xmlns:system=\"clr-namespace:System;assembly=mscorlib\">");

      // A resources block is written only when some column needs a converter or a provider.
      if (needColor || possValuesColumnNamesList.Count > 0 || hesBoolEditable || hasImage)
      {
        content.AppendLine("<Grid.Resources >");
        if (hasImage)
        {
          content.AppendLine("<velletix:RImageConverter x:Key=\"ImageConverter\"/>");
        }
        if (needColor)
        {
          content.AppendLine("<velletix:RColorConverter x:Key=\"ColorConverter\"/>");
          // NumberToBoolConverter is declared when there is color or a bool column drawn through
          // a cell template, since check box cells refer to it.
          content.AppendLine("<velletix:NumberToBoolConverter x:Key=\"NumberToBoolConverter\"  TrueNumber=\"1\" />");
        }
        else if (hesBoolEditable)
        {
          content.AppendLine("<velletix:NumberToBoolConverter x:Key=\"NumberToBoolConverter\"  TrueNumber=\"1\" />");
        }
        if (possValuesColumnNamesList.Count > 0)
        {
          content.AppendLine("<velletix:ToNumberConverter x:Key=\"NumberConverter\" />");
          content.AppendLine("<velletix:ReportColumnSelectedPossblleValuesConverter x:Key=\"SelectedPossblleValuesConverter\" />");

          // Each column with possible values gets an ObjectDataProvider keyed "convert" plus the
          // upper-cased column name. It calls Convert on ReportColumnPossblleValuesConverter with
          // the report short name and the column name. The cell and editing templates refer to
          // these same keys.
          foreach (string colName in possValuesColumnNamesList)
          {
            content.AppendLine("<ObjectDataProvider x:Key=\"convert" + colName.ToUpper() + "\"");
            content.AppendLine("ObjectType=\"{x:Type velletix:ReportColumnPossblleValuesConverter}\"");
            content.AppendLine("MethodName=\"Convert\">");
            content.AppendLine("<ObjectDataProvider.MethodParameters>");
            content.AppendLine("<system:String >" + reportName + "</system:String>");
            content.AppendLine(" <system:String >" + colName + "</system:String>");
            content.AppendLine("</ObjectDataProvider.MethodParameters>");
            content.AppendLine("</ObjectDataProvider>");
          }
        }

        content.AppendLine("</Grid.Resources  >");
      }



    }
    /// <summary>
    /// Получение настроек отчета в коллекции интрукций
    /// </summary>
    /// <param name="columnCollectionWithConstructionInstructin"></param>
    /// <param name="isEditable"></param>
    /// <param name="editable"></param>
    /// <param name="color"></param>
    /// <param name="possibleValuesColummList"></param>
    /// <param name="hasPossibleValuesEditableColumm"></param>
    /// <param name="hasImage"></param>
    private static void GetReportPropertiesByInstructions(RColumnXamlBildingInstructionCollection columnCollectionWithConstructionInstructin, out bool isEditable, out string editable, out string color, out List<string> possibleValuesColummList, out bool hasPossibleValuesEditableColumm, out bool hasImage, out bool hasBoolEditable)
    {
      // All outputs start empty or false and are raised only by used, non-deleted instructions. A
      // single editable column is enough to make the whole grid editable.
      isEditable = false;
      editable = string.Empty;
      color = string.Empty;
      possibleValuesColummList = new List<string>();
      hasPossibleValuesEditableColumm = false;
      hasImage = false;
      hasBoolEditable = false;
      foreach (RColumnXamlBildingInstruction instruction in columnCollectionWithConstructionInstructin)
      {
        if (instruction.Using && !instruction.RefObject.Deleted)
        {
          if (instruction.IsEditable)
          {

            isEditable = true;
            editable = "IsReadOnly=\"False\"";
            if (instruction.RefObject.ColumnType == CydaLixType.Bool)
            {
              hasBoolEditable = true;
            }
          }
          // A bool column with a tooltip or a rotated header is drawn as a template column whose
          // check box cell needs NumberToBoolConverter, so it counts here as well.
          if (instruction.RefObject.ColumnType == CydaLixType.Bool && (!string.IsNullOrWhiteSpace(instruction.ToolTip) || instruction.RotateHeader))
          {
            hasBoolEditable = true;
          }
          if (instruction.RefObject.IsColor) //Если колонка задает цвет колонок таблицы
          {
            // If several columns are color columns, the last one's upper-cased name wins.
            color = instruction.RefObject.Name.ToUpper();
          }


          if (instruction.RefObject.HasPossibleValues || instruction.ShowPossValues)//если колонка задает допустимые значения других колонок таблицы
          {
            if (instruction.IsEditable)
            {
              hasPossibleValuesEditableColumm = true;
            }
            // Names keep their original case here. AddTableHeader upper-cases them when it builds
            // the resource keys.
            possibleValuesColummList.Add(instruction.RefObject.Name);
          }
          if (instruction.RefObject.IsImage)//если колонка содержит ссылку на картинку
          {
            hasImage = true;
          }

        }
      }
    }

    /// <summary>
    /// Добавление шаблона ячейки 
    /// </summary>
    /// <param name="columns">Xaml отчета</param>
    /// <param name="reportColumnName">Имя колонки</param>
    /// <param name="format">Формат</param>
    /// <param name="reportName">Имя отчета из которого необходимо показть значения</param>
    /// <param name="aligment">Выравнивание</param>
    /// <param name="showPassValue">Показать допустимые значения</param>
    private static void GetCellTepmlate(string color, StringBuilder columns, string reportColumnName, string format, string reportName, string aligment, bool showPassValue, bool showImage, bool boolean)
    {
      // Writes the display template of a template column. It draws an image through
      // ImageConverter, a check box that maps numbers through NumberToBoolConverter (TrueNumber
      // 1), or a TextBlock.
      columns.Append("<DataGridTemplateColumn.CellTemplate><DataTemplate>");
      if (showImage)
      {
        columns.Append("<Image    Source=\"{Binding Path=" + reportColumnName + ",Converter={StaticResource ImageConverter}}\" " + aligment + "  />");
      }
      else if (boolean)
      {
        columns.Append("<CheckBox   IsChecked = \"{Binding " + reportColumnName + ",Mode=TwoWay,UpdateSourceTrigger=PropertyChanged, Converter={StaticResource NumberToBoolConverter}}\" " + aligment + " />");
      }
      else
      {
        columns.Append("<TextBlock ");
        if (!showPassValue)
        {
          columns.Append("Text=\"{Binding Path=" + reportColumnName + format + "}\" ");
        }
        // The TextBlock copies the background of its enclosing DataGridCell, so the cell's
        // selection colour shows through.
        columns.Append(aligment + " Background=\"{Binding RelativeSource={RelativeSource FindAncestor, AncestorLevel=1,AncestorType={x:Type DataGridCell}}, Path=Background}\" >");
        // With possible values, the text comes from a MultiBinding of the raw value and the
        // column's provider. SelectedPossblleValuesConverter turns these into the display name,
        // with report.column as its parameter. The plain Text binding is left out in this case.
        if (showPassValue)
        {
          columns.Append("<TextBlock.Text>");
          columns.Append("<MultiBinding Converter=\"{StaticResource SelectedPossblleValuesConverter}\" ConverterParameter=\"" + reportName + "." + reportColumnName + "\"  >");
          columns.Append("<Binding Path=\"" + reportColumnName + "\" />");
          columns.Append("<Binding Source=\"{StaticResource convert" + reportColumnName + "}\" />");
          columns.Append("</MultiBinding>");
          columns.Append("</TextBlock.Text>");
        }
        // When there is a color column, the text is coloured by ColorConverter from that column's
        // value and from whether the cell is selected.
        if (!String.IsNullOrWhiteSpace(color))
        {
          columns.Append("<TextBlock.Foreground><MultiBinding Converter=\"{StaticResource ColorConverter}\"><Binding Path=\"" + color + "\"/><Binding RelativeSource=\"{RelativeSource FindAncestor, AncestorType={x:Type DataGridCell}}\" Path=\"IsSelected\"/></MultiBinding></TextBlock.Foreground>");
        }
        columns.Append("</TextBlock>");
      }
      columns.Append("</DataTemplate></DataGridTemplateColumn.CellTemplate>");

    }
    #endregion
    #region Колонки
    /// <summary>
    /// Формирование колонок таблицы
    /// </summary>
    /// <param name="instructionCollection">Инструкции</param>
    /// <returns></returns>
    private static StringBuilder getColumnsByInstruction(RColumnXamlBildingInstructionCollection instructionCollection, bool editable, string color, bool hasBoolean)
    {
      StringBuilder columns = new StringBuilder(500);
      foreach (RColumnXamlBildingInstruction instruction in instructionCollection)
      {
        RReportColumn column = instruction.RefObject;
        if (!String.IsNullOrEmpty(column.Name) && !column.Deleted && instruction.Using)
        {
          // A header taken from the instruction is escaped. When the instruction has no header,
          // the raw column name is used.
          string header = string.IsNullOrEmpty(instruction.Header) ? column.Name : XMLHelper.XmlEscape(instruction.Header);
          System.Windows.TextWrapping warapping = System.Windows.TextWrapping.NoWrap;
          if (instruction.WrapWithOverflow)
          {
            warapping = System.Windows.TextWrapping.WrapWithOverflow;
          }
          // All bindings and sort paths use the upper-cased column name.
          string columnName = column.Name.ToUpper();
          string format = String.Empty;
          if (!String.IsNullOrWhiteSpace(column.Format))
          {
            string columnFormat = column.Format;
            // Commas are escaped so that the binding markup does not split at them, unless the
            // format already contains an escaped comma. For example, #,##0.00 becomes #\,##0.00,
            // and the result is , StringFormat=\{0:#\,##0.00\}, where the backslashes keep the
            // braces literal.
            if (!columnFormat.Contains("\\,"))
            {
              columnFormat = columnFormat.Replace(",", "\\,");
            }
            else
            {
              columnFormat = column.Format;
            }
            format = ", StringFormat=\\{0:" + columnFormat + "\\}";
          }

          string visibility = string.Empty;
          if (!instruction.IsVisible)
          {
            visibility = " Visibility=\"Collapsed\" ";
          }


          string cellWidth = string.Empty;
          if (instruction.Width > 0)
          {
            cellWidth = string.Format(" Width=\"{0}\" ", instruction.Width);
          }
          string cellHeight = string.Empty;
          if (instruction.Height > 0)
          {
            // A rotated header is turned by -90 degrees in its layout, so the requested height is
            // applied as the header text's width.
            if (instruction.RotateHeader)
            {
              cellHeight = string.Format(" Width=\"{0}\" ", instruction.Height);
            }
            else
            {
              cellHeight = string.Format(" Height=\"{0}\" ", instruction.Height);
            }
          }
          string editableColumn = string.Empty;
          string colBind = "OneWay";
          // A column is made read-only only when it is not editable while the grid has at least
          // one editable column. Otherwise its binding is two-way and updates on every change.
          if (!instruction.IsEditable && editable != false)
          {
            editableColumn = " IsReadOnly=\"True\" ";
          }
          else
          {
            colBind = "TwoWay,UpdateSourceTrigger=PropertyChanged";
          }
          string colAlignment = string.Empty;
          switch (column.Alignment)
          {
            case RReportColumnAlignment.Center:
              colAlignment = " HorizontalAlignment=\"Center\" ";
              break;
            case RReportColumnAlignment.Left:
              colAlignment = " HorizontalAlignment=\"Left\" ";
              break;
            case RReportColumnAlignment.Right:
              colAlignment = " HorizontalAlignment=\"Right\" ";
              break;
          }
          string toolTip = string.Empty;
          if (!string.IsNullOrWhiteSpace(instruction.ToolTip))
          {
            toolTip = string.Format("ToolTip=\"{0}\"", XMLHelper.XmlEscape(instruction.ToolTip));
          }
          // A plain column is one that is not editable, has no color column, has no tooltip and
          // has no rotated header. Anything else is built in the else branch as a template column
          // with a custom header.
          if (!instruction.IsEditable && String.IsNullOrEmpty(color) && String.IsNullOrWhiteSpace(instruction.ToolTip) && !instruction.RotateHeader)
            
          {
            if (instruction.ShowPossValues)
            {
              // add DataGridTemplateColumn
              columns.AppendLine("<DataGridTemplateColumn Header=\"" + header + "\" " + visibility + "  SortMemberPath=\"" + columnName + "\" " + cellWidth + " >");
              columns.AppendLine("<DataGridTemplateColumn.CellTemplate>");
              columns.AppendLine("<DataTemplate>");
              columns.AppendLine("<TextBlock " + colAlignment + " >");
              columns.Append("<TextBlock.Text>");
              columns.Append("<MultiBinding Converter=\"{StaticResource SelectedPossblleValuesConverter}\" ConverterParameter=\"" + column.Report.ShortName + "." + columnName + "\"  >");
              columns.Append("<Binding Path=\"" + columnName + "\" />");
              columns.Append("<Binding Source=\"{StaticResource convert" + columnName + "}\" />");
              columns.Append("</MultiBinding>");
              columns.Append("</TextBlock.Text>");
              columns.AppendLine("</TextBlock>");
              columns.AppendLine("</DataTemplate>");
              columns.AppendLine("</DataGridTemplateColumn.CellTemplate>");
              columns.AppendLine("</DataGridTemplateColumn>");
            }
            else if (column.IsImage)
            {
              columns.AppendLine("<DataGridTemplateColumn Header=\"" + header + "\" " + visibility + "  SortMemberPath=\"" + columnName + "\" " + cellWidth + " >");
              columns.AppendLine("<DataGridTemplateColumn.CellTemplate>");
              columns.AppendLine("<DataTemplate>");
              columns.AppendLine("<Image Stretch=\"None\" Margin=\"1,0,0,0\" Source=\"{Binding " + columnName + ", Converter={StaticResource ImageConverter}}\"" + colAlignment + " />");
              columns.AppendLine("</DataTemplate>");
              columns.AppendLine("</DataGridTemplateColumn.CellTemplate>");
              columns.AppendLine("</DataGridTemplateColumn>");
            }
            else
              if (column.ColumnType == CydaLixType.Bool)
              {
                // A read-only bool column uses the stock check box column.
                columns.Append("<DataGridCheckBoxColumn Header=\"" + header + "\" " + cellWidth + " Binding=\"{Binding Path=" + column.Name.ToUpper() + " ,Mode=" + colBind + " }\" " + visibility + " " + editableColumn + "  />");

              }
              else
              {
                // Other plain columns use the extended text column, which carries the wrapping
                // mode, format, alignment and visibility.
                columns.Append("<velletix:ExtendedTextBoxColumn TextWrap=\"" + warapping + "\" Header=\"" + header + "\" " + cellWidth + " Binding=\"{Binding Path=" + column.Name.ToUpper() + " ,Mode=" + colBind + format + " }\" " + colAlignment + visibility + " " + editableColumn + "  />");
              }
          }
          else
          {
            // The header template shows the header text with its tooltip and the size derived from
            // the height. Only arguments 1, 2 and 4 of the format string are used. Editable
            // columns also get an edit image in the top right corner.
            columns.AppendFormat(" <DataGridTemplateColumn  SortMemberPath=\"{0}\" {1} {2} ><DataGridTemplateColumn.HeaderTemplate><DataTemplate>", columnName, cellWidth, visibility);
            if (instruction.IsEditable)
            {
              columns.Append("<Grid>");
            }
            columns.AppendFormat(" <TextBlock  Text=\"{1}\"  {2} {4} TextWrapping=\"WrapWithOverflow\" VerticalAlignment=\"Bottom\" HorizontalAlignment=\"Left\"  >", format, header, toolTip, cellWidth, cellHeight);
            if (instruction.RotateHeader)
            {
              columns.Append("<TextBlock.LayoutTransform><RotateTransform Angle=\"-90\"/></TextBlock.LayoutTransform>");
            }
            columns.Append("</TextBlock>");
            if (instruction.IsEditable)
            {
              columns.Append("<Image   Source=\"{x:Static velletix:Images.Edit16X16BitmapImage}\" HorizontalAlignment=\"Right\" VerticalAlignment=\"Top\" Width=\"16\" />");
              columns.Append("</Grid>");
            }
            columns.Append("</DataTemplate></DataGridTemplateColumn.HeaderTemplate>");

            //добавление колонок датагрида (<DataGridTemplateColumn.CellTemplate>)
            if (instruction.IsEditable)
            {
              // The bool flag passed here is true only for a bool column, so only its display
              // template becomes a check box.
              GetCellTepmlate(color, columns, column.Name.ToUpper(), format, column.Report.ShortName, colAlignment, instruction.ShowPossValues, column.IsImage, column.ColumnType == CydaLixType.Bool);
              // The editing template picks an editor by column type, or a combo of possible values
              // bound through NumberConverter. A column type with no case here gets an empty
              // editing template.
              columns.Append("<DataGridTemplateColumn.CellEditingTemplate><DataTemplate>");
              if (instruction.ShowPossValues)
              {
                columns.Append(" <velletix:RComboBox SelectedValue=\"{Binding " + columnName + ",Converter={StaticResource NumberConverter}}\" ItemsSource=\"{Binding Source={StaticResource convert" + columnName + "}}\"  SelectedValuePath=\"Value\" DisplayMemberPath=\"Name\"  />");
              }
              else
              {
                if (column.ColumnType == CydaLixType.String)
                {
                  columns.Append("<velletix:RTextBox   Text=\"{Binding Path=" + columnName + " ,Mode=TwoWay,UpdateSourceTrigger=PropertyChanged}\"   " + colAlignment + " />");
                }
                if (column.ColumnType == CydaLixType.Number)
                {
                  columns.Append("<velletix:RNumberTextBox  Value=\"{Binding Path=" + columnName + " ,Mode=TwoWay,UpdateSourceTrigger=PropertyChanged}\"  " + colAlignment + "  />");
                }
                if (column.ColumnType == CydaLixType.Date)
                {
                  columns.Append("<velletix:RDatePicker  SelectedDate=\"{Binding Path=" + columnName + " ,Mode=TwoWay,UpdateSourceTrigger=PropertyChanged}\"   " + colAlignment + " />");
                }
                if (column.ColumnType == CydaLixType.Bool)
                {
                  columns.Append("<CheckBox  IsChecked=\"{Binding Path=" + columnName + " ,Mode=TwoWay}\"  " + colAlignment + " />");
                }
              }
              columns.Append("</DataTemplate></DataGridTemplateColumn.CellEditingTemplate>");
            }
            else
            {
              GetCellTepmlate(color, columns, column.Name.ToUpper(), format, column.Report.ShortName, colAlignment, instruction.ShowPossValues, column.IsImage, column.ColumnType == CydaLixType.Bool);
            }

            columns.Append("</DataGridTemplateColumn>");

          }

        }
      }
      return columns;
    }
    #endregion
    /// <summary>
    /// Выполнение запроса для определения колонок
    /// </summary>
    /// <param name="sqlCollection"></param>
    /// <param name="chathExeption">Залогировать ошибку </param>
    public static void SetCollectionCollumn(QUARATOR.Collection.CYDALIXCollection sqlCollection, bool chathExeption = true)
    {
      // Fills the collection with the arguments shown so that its Columns become available to
      // callers. With chathExeption true (the default), a failure is reported through
      // ShowExceptionMessage with a prefixed message and execution continues. With false, the
      // exception is thrown again.
      try
      {
        sqlCollection.Fill(false, true);
      }
      catch (Exception exception)
      {
        if (chathExeption)
        {
          REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка в запросе " + exception.Message));
        }
        else
        {
          throw exception;
        }
      }
    }
    public static string GetTTX(this CydaLixReport report)
    {
      // Builds a tab-separated list of the report query's columns, one column per line ending in
      // CRLF. The parameter and query metadata are reset before the collection is created.
      string ttx = string.Empty;
      report.ResetParameterMetadata();
      report.ResetQueryMetadata();
      QUARATOR.Collection.CYDALIXCollection sqlCollection = new QUARATOR.Collection.CYDALIXCollection(report.SqlExpression);

      SetCollectionCollumn(sqlCollection);
      // While the columns are unknown, the user can agree to run the query with default values.
      // MaxRows is set to 0 before Fill, and any error is only shown.
      if (sqlCollection.Columns == null && MessageBox.Show("Cформировать описание, выполнив запрос со значениями по умолчанию (длительное время выполнения)?", "Невозможно получить описание полей запроса!", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.OK)
      {
        sqlCollection.MaxRows = 0;
        try
        {
          sqlCollection.Fill();
        }
        catch (Exception e)
        {
          REnvironment.Current.ShowExceptionMessage(e);
        }


      }
      if (sqlCollection.Columns != null)
      {
        foreach (System.Data.DataColumn column in sqlCollection.Columns)
        {
          string stype = "";
          // The type field reads String plus MaxLength for strings, Date for DateTime, and Number
          // for every other type. For example, a 50-character NAME column gives NAME, tab, String,
          // tab, 50.
          switch (column.DataType.Name)
          {
            case "String":
              {
                stype = column.DataType.Name + "\t" + column.MaxLength;
                break;
              }
            case "DateTime":
              {
                stype = "Date\t\t";
                break;
              }
            default:
              stype = "Number\t\t";
              break;
          }
          ttx += column.ColumnName + "\t" + stype + "\r\n";
        }
      }
      else if (MessageBox.Show("Cформировать описание по колонкам отчета?", "Невозможно получить описание полей запроса", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.OK)
      {
        // Falls back to the report's own column list, where strings get a fixed length of 2000.
        foreach (var column in report.Columns)        
        {
          
          string stype = "";
          switch (column.ColumnType.ToString())
          {
            case "String":
              {
                stype = "String \t  2000 ";
                break;
              }
            case "DateTime":
              {
                stype = "Date\t\t";
                break;
              }
            default:
              stype = "Number\t\t";
              break;
          }
          ttx += column.Name + "\t" + stype + "\r\n";
        }
      }
      return ttx;
    }
    private static IEnumerable<RReportColumn> SortColumn(IEnumerable<RReportColumn> inputParam)
    {
      // Returns a new list of the columns ordered by OrderNumber. The order is fixed at call time,
      // so later changes to the input sequence do not affect it.
      List<RReportColumn> sortedParam = new List<RReportColumn>();
      var sortedNames = from p in inputParam.OrderBy(p => p.OrderNumber) select p;
      foreach (RReportColumn p in sortedNames)
      {
        sortedParam.Add(p);
      }
      return sortedParam;
    }
    /// <summary>
    /// Заполнение полей количества и названий возможных значений параметра
    /// </summary>
    /// <param name="parameter">Параметр</param>
    /// <param name="value">Связонное поле</param>
    /// <param name="name">Показываемое поле</param>
    internal static void GetNames(IReportParameter parameter, ref string value, ref string name, out bool mayBeColor)
    {
      // Sets value and name to the member paths used for a parameter's possible values, and
      // reports whether those values may carry colors. Errors are shown through
      // ShowExceptionMessage and are not rethrown, leaving whatever value and name were set by
      // then.
      mayBeColor = false;
      try
      {
        if (!parameter.HasPossibleValues)
        {
          return;
        }

        QUARATOR.Collection.CYDALIXCollection sqlCollection = null;
        RReportParameter reportParameter = parameter as RReportParameter;
        if (reportParameter != null)
        {
          // PossibleValuesNotFilled supplies the query collection. Without one, the values come
          // from GetPossibleValues and the paths are fixed to Value and Name.
          sqlCollection = reportParameter.ParameterMetaData.PossibleValuesNotFilled;
        }
        if (sqlCollection == null)
        {
          value = "Value";
          name = "Name";
          INamedValueCollection nvc = parameter.GetPossibleValues(null, (new List<INamedValue>()));
          // The loop stops at the first value that is not a colored value or that has a non-blank
          // COLOR. That COLOR is tried once through RColorConverter, and color support is marked
          // when the conversion gives a non-null result. A conversion error just ends the check.
          foreach (INamedValue nv in nvc)
          {
            QUARATOR.Collection.Builder.RColoredNamedValue crnv = nv as QUARATOR.Collection.Builder.RColoredNamedValue;
            if (crnv == null)
            {
              break;
            }
            if (!String.IsNullOrWhiteSpace(crnv.COLOR))
            {
              QUARATOR.View.Converter.RColorConverter rcc = new QUARATOR.View.Converter.RColorConverter();
              try
              {
                object cl = rcc.Convert(new object[] { crnv.COLOR }, null, null, null);
                if (cl != null)
                {
                  mayBeColor = true;
                }
                break;
              }
              catch
              {
                break;
              }
            }
          }
          return;
        }
        else
        {
          SetCollectionCollumn(sqlCollection);
        }

        if (sqlCollection.Columns == null)
        {
          return;
        }

        // With a single column, that column serves as both the value and the display.
        if (sqlCollection.Columns.Count == 1)
        {
          value = sqlCollection.Columns[0].ColumnName;
          name = sqlCollection.Columns[0].ColumnName;
          return;
        }
        else if (sqlCollection.Columns.Count > 1)
        {
          // With several columns, the object id column, looked up upper-cased, becomes the value
          // path if present; otherwise the first column is the value and the second the display.
          // When the id column is column 0 or 1, the other of those two is the display. When it is
          // further right, name keeps the caller's value. For example, ID, TITLE, COLOR with id
          // column "id" gives ID and TITLE.
          System.Collections.IList fl = sqlCollection.Columns.Find("ColumnName", sqlCollection.ObjectIDColumnName.ToUpper());
          if (fl.Count > 0)
          {
            value = sqlCollection.ObjectIDColumnName.ToUpper();
          }
          else
          {
            value = sqlCollection.Columns[0].ColumnName;
            name = sqlCollection.Columns[1].ColumnName;
            return;
          }

          for (int i = 0; i < 2; i++)
          {
            if (sqlCollection.Columns[i].ColumnName == value)
            {
              if (i == 0)
              {
                name = sqlCollection.Columns[1].ColumnName;
                break;
              }
              else
              {
                name = sqlCollection.Columns[0].ColumnName;
                break;
              }
            }

          }
          // A column named COLOR marks the possible values as carrying colors.
          if (sqlCollection.Columns.Contains("COLOR"))
          {
            mayBeColor = true;
          }
        }

      }
      catch (CYDALIXException sqlException)
      {
        REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка в SQL запросе на начитку допустимых значений параметра=\"" + parameter.Name + "\"\n" + sqlException.Message));
      }
      catch (Exception e)
      {
        REnvironment.Current.ShowExceptionMessage( new Exception("Ошибка GetNames параметр=" + parameter.Name, e));

      }
    }
    #region Обработка Xaml
    /// <summary>
    /// Passes the work to XMLHelper.FormatXml and returns its formatted text and error.
    /// </summary>
    public static string FormatXml(string xml, out string error)
    {
      return XMLHelper.FormatXml(xml, out error);
    }

    public static string ConvertXaml(string xaml)
    {
      Regex gridResourcesRe = new Regex(@"<Grid.Resources(.*?)Grid.Resources", RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);
      xaml = gridResourcesRe.Replace(xaml, ReplaceResource);

      // Self-closing elements of the listed controls, with any prefix, are rewritten by
      // ReplaceStyle. Because . does not cross line breaks, an element is matched only when it
      // lies on one line.
      Regex styleRe = new Regex(@"<\w+:(RNumberListTextBox|RListBox|RComboBox|RTextBox|RParamTextBox)(.*?)/>", RegexOptions.Multiline);
      string content = styleRe.Replace(xaml, ReplaceStyle);
      // Check boxes named <name>_check gain an IsChecked binding to that parameter's IsEnabled.
      // For example, x:Name="PRICE_check" gets IsChecked = "{Binding PRICE.IsEnabled}" right after
      // the name attribute.
      Regex checkRe = new Regex(@"<CheckBox (.*?)(x:Name=""(\w+)_check"") ", RegexOptions.Multiline);
      content = checkRe.Replace(content, ReplaceCheck);
      return content;
    }
    private static string ReplaceResource(Match m)
    {
      return m.Groups[0].Value;
    }
    /// <summary>
    /// Replaces the attached RParameterAdapter.Parameter="{Binding}" on a matched control with the
    /// style key for its kind, then removes any attached RParameterAdapter.IsChecked attribute.
    /// Group 1 holds the control name without its prefix.
    /// </summary>
    private static string ReplaceStyle(Match m)
    {
      Regex newstyleRe = new Regex(@"(\w+:RParameterAdapter.Parameter=""{Binding}"")");
      Regex isCheckedRe = new Regex(@"\w+:RParameterAdapter.IsChecked=""(.*?)""");
      string val = m.Groups[0].Value;
      switch (m.Groups[1].Value)
      {
          case "RSimpleNumberTextBox":
          case "RNumberListTextBox":
          case "RParamTextBox":
          case "RTextBox":            
            val = newstyleRe.Replace(val, @"Style=""{StaticResource ParamTextBoxStyle}""");         
            break;
          case "RComboBox": 
            val = newstyleRe.Replace(val, @" Style=""{StaticResource ParamComboBoxStyle}""");            
            break;
          case "RListBox":
            // RListBox is given ParamListBoxStyle here.
            val = newstyleRe.Replace(val, @"Style=""{StaticResource ParamListBoxStyle}""");
            break;
          case "RMaskedTextBox":
            val = newstyleRe.Replace(val, @"Style=""{StaticResource ParamMaskedStyle}""");            
            break;
          case "RDatePicker":
            val = newstyleRe.Replace(val, @"Style=""{StaticResource ParamDatePickerStyle}""");
            break;
      }
        val = isCheckedRe.Replace(val, " ");
      return val;
    }
        private static string ReplaceCheck(Match m)
    {
      string val = m.Groups[0].Value;
      string nameAttribute = m.Groups[2].Value;
      string checkName = m.Groups[3].Value;
      // Group 2 is the whole name attribute and group 3 the name before _check. Replacing the
      // attribute text inserts the binding directly after it.
      val = val.Replace(nameAttribute, nameAttribute + " IsChecked = \"{Binding " + checkName + ".IsEnabled}\" ");
      return val;
    }
    #endregion
  }
}

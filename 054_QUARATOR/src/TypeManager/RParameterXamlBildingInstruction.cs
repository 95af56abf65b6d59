/*
 * Builds the XAML fragment for one report parameter in a filter form. The constructor copies name,
 * header and visibility from the parameter. VirtGetXaml then picks the control from the
 * parameter's children, type, mask and possible values: a nested viewer, an autocomplete box, a
 * text, masked, number, range, check box or date picker control, or a combo or list box. Along the
 * way it sets the matching Add* flags to true. PairParamBaseNames and AllReportParameters feed the
 * range-pair search for integer and date parameters. An RReportParameter that is not a sign is
 * wrapped in a four-column Grid placed at row CurrRow.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Text;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Unity.Core;
using System;
using System.Diagnostics;

namespace QUARATOR.TypeManager
{

    /// <summary>
    /// Параметр описания отчета
    /// 
    /// 
    /// </summary>
    [DebuggerDisplay("RParameterXamlBildingInstruction {Name}   ")]
    public class RParameterXamlBildingInstruction : RXamlBildingInstruction<IReportParameter>
    {

        public RParameterXamlBildingInstruction()
        {
            _IsLoad = true;

        }
 
        public RParameterXamlBildingInstruction(IReportParameter refObject ) 
        {
            // Assigning RefObject runs setRefObj through the setter only for RBaseObject
            // instances, so the explicit call covers every other parameter object. SetSaveProp
            // follows once the copied values are set.
            _IsLoad = true;
            RefObject = refObject;
            setRefObj();
            SetSaveProp();
            
        }
         /// <summary>
        /// Report Parameter
        /// </summary>
        internal RReportParameter ReportParameter
        {
            get {
                // The cast is cached after the first successful read. If RefObject is not an
                // RReportParameter, the result stays null and the cast is tried again on each
                // read.
                if(_reportParameter == null)
                {
                    _reportParameter = RefObject as    RReportParameter;
                }

                return _reportParameter;
            }
        }
        RReportParameter _reportParameter;
        IReportParameter _parametr;
        /// <summary>
        /// MayBeColor
        /// Цвет
        /// </summary>
        public bool MayBeColor
        {
            get
            {
                return _mayBeColor;
            }
            set
            {
                _mayBeColor = value;
            }
        }
        /// <summary>
        ///  Метаданные
        /// </summary>
        internal IReportParameter Parametr
        {
            get { return _parametr; }
            set { _parametr = value; }
        }
        protected override void setRefObj()
        {
            // Name and Header come from the interface for any parameter. Visibility is taken only
            // when the object is an RReportParameter; for example, Hidden = true gives IsVisible =
            // false.
            Parametr = RefObject;

            if(ReportParameter != null)
            {
                // IsVisible is the negation of the metadata Hidden flag.
                IsVisible = !ReportParameter .ParameterMetaData.Hidden;
            }
            
            Name = Parametr.Name;

            // The header falls back to Name when Caption is null, empty or whitespace.
            Header = string.IsNullOrWhiteSpace(Parametr.Caption) ? Parametr.Name : Parametr.Caption;

        }
        #region Указание как использовать 
        /// <summary>
        /// With the default true, VirtGetXaml writes no UserSettingAttached.UseSetting attribute.
        /// When false, each control gets that attribute from the parameter's CanSaveUserSetting.
        /// </summary>
        private bool _enableSaveSettingTogether = true;
        /// <summary>
        /// EnableSaveSettingTogether
        /// </summary>
        internal bool EnableSaveSettingTogether
        {
            get { return _enableSaveSettingTogether; }
            set { _enableSaveSettingTogether = value; }
        }
        internal bool AddAutoCompleteBox { get; set; }

        /// <summary>
        /// Passed to XamlBuilder.GetCheckBoxXaml. It also gates the pair search for integer and
        /// date parameters: when it is false, FindPairParameter is never called.
        /// </summary>
        bool _addCheckBox = true;

        public bool AddCheckBox
        {
            get { return _addCheckBox; }
            set { _addCheckBox = value; RaisePropertyChanged(() => AddCheckBox); }
        }
        internal bool AddParamMasked { get; set; }

        #region Знаки операции
        internal bool AddSign { get; set; }
        #endregion
        /// <summary>
        /// AddParamTextBox
        /// </summary>
        internal bool AddParamTextBox { get; set; }
        /// <summary>
        /// AddParamCheckBox
        /// </summary>
        internal bool AddParamCheckBox { get; set; }
        

 
        internal bool AddParamListBoxStyle;
        internal bool AddParamCompboBox;

        bool _mayBeColor;

        #endregion

        List<string> _pairParamBaseNames;

        /// <summary>
        /// Если нужно искать пары
        /// </summary>
        internal List<string> PairParamBaseNames
        {
            get {
                // Created on first read so callers can add base names without a null check.
                if (_pairParamBaseNames == null)
                {
                    _pairParamBaseNames = new List<string>()  ;
                }


                return _pairParamBaseNames; }
            set { _pairParamBaseNames = value; }
        }

        /// <summary>
        /// Все параметры отчета
        /// </summary>
        internal IEnumerable<IReportParameter> AllReportParameters { get; set; }

        /// <summary>
        /// AddParamDatePicker
        /// </summary>
        public bool AddParamDatePicker { get; set; }

        protected override void VirtGetXaml(StringBuilder parameterXaml)
        {
           // This binding path is reused for the DataContext binding, the leading check box, the
           // nested viewer and the select-values button.
           string Caption = Name.GetValidName();
            #region Если Сложный параметр

            // A parameter with children becomes a single viewer bound to its path. The early
            // return skips the Grid, the check box and the select-values button.
            if (RefObject.ChildParameters != null && RefObject.ChildParameters.Count > 0)
            {
                string ColumnStr = @"<psit:RReportParameterViewer  DataContext=""{Binding Path=" +
                                   Caption + @"}""/>";
                parameterXaml.Append(ColumnStr);
                return;

            }
            #endregion
            #region 4 Колонки

            // The Grid columns hold the label/check box (column 0, 170 wide), the sign combo
            // (column 1), the editor (column 2, at least 150) and the "..." button (column 3).
            // Sign parameters get no Grid, and the closing tag at the end uses the same IsSign
            // test.
            if (ReportParameter != null && !ReportParameter.IsSign)
            {
                parameterXaml.AppendLine(
    @"<Grid  Grid.Row=""" + CurrRow + @""" >               <Grid.ColumnDefinitions>
                       <ColumnDefinition Width=""170""/>
                       <ColumnDefinition Width=""Auto""/>                       <ColumnDefinition MinWidth=""150""  Width=""*""/>
                       <ColumnDefinition Width=""Auto""/>
                </Grid.ColumnDefinitions>
");
            }
            #endregion
            #region Надпись
            string header =string.IsNullOrWhiteSpace(this.Header) ?Name : this.Header;

             // The header is escaped because it is embedded into XAML markup text.
             header = header.XmlEscape() ;

            // Every editor is placed in Grid column 2. The integer autocomplete branch appends
            // NumberMode to this string.
            string addClmSettings = @"  Grid.Column=""2""  
";
            #endregion
            #region Контекст и проверка
            // Each editor control reuses this DataContext binding, which also reports validation
            // errors from the bound parameter.
            string datContext =
                @"DataContext=""{Binding Path=" + Caption + @", ValidatesOnDataErrors=True ,NotifyOnValidationError=True }"" ";
            #endregion
            if (ReportParameter != null && (!EnableSaveSettingTogether))
            {
                datContext += $@" psit:UserSettingAttached.UseSetting=""{ReportParameter.CanSaveUserSetting}"" ";

            }

            #region AddCheckBox
            string checkBoxXaml;
                // Sign parameters get no leading check box. All other parameters get the
                // XamlBuilder check box carrying the escaped header.
                if (ReportParameter != null && ReportParameter.IsSign)
            {

                checkBoxXaml = string.Empty;

            }
                else
                {
                    checkBoxXaml = XamlBuilder.GetCheckBoxXaml(AddCheckBox, Caption, 0, 0, header);
 
                }


            #endregion

            // Without possible values, a free-input editor is chosen by type. With possible
            // values, the else branch writes a combo, list or autocomplete selector.
            if (!RefObject.HasPossibleValues)
            {
                #region Если есть  знак операции
                // The sign combo sits in column 1 and binds to the name built by
                // RReportHelper.GetSignName: the parameter name, VirtualParameterSign and the
                // first label's name. The flag is only set when a sign parameter exists.
                if (RefObject != null && ReportParameter.EnableUserSign)
                {
                    var signParameter = ReportParameter.SignParameter;

                    if (signParameter != null)
                    {
                        string caption = RReportHelper.GetSignName(ReportParameter).GetValidName() ;
                        parameterXaml.AppendLine(
                      @"<psit:RComboBox Grid.Column=""1"" Style=""{StaticResource ParamSignBoxStyle}"" DataContext=""{Binding Path=" + caption + @"}"" SelectedValuePath=""Value"" DisplayMemberPath=""Name"" />");
                        this.AddSign = true;
                    }
                   
                }
                #endregion
                IReportParameter toParam = null;
                IReportParameter fromParam = null;

                string validItemStr = string.Empty;

                if (RefObject != null && ReportParameter.FindOnlyUpperCase)
                {
                    // The upper-case KeySweep attribute is added only to the autocomplete box and
                    // the string editors.
                    validItemStr = @" KeySweep=""Upper"" ";
                }
                if (RefObject != null && ReportParameter.UseAutoComplitBox)
                {
                    // Autocomplete is used only for unmasked strings and for integers. Integers
                    // get NumberMode IntegerT for a single value or IntegerList for several. The
                    // goto skips the type switch but still reaches the select-values button and
                    // the Grid close.
                    if ((RefObject.ParameterType == RPrimitiveTypes.String && string.IsNullOrEmpty(RefObject.Mask))
                        ||
                        RefObject.ParameterType == RPrimitiveTypes.Integer)
                    {
                        this.AddAutoCompleteBox = true;

                        if (RefObject.ParameterType == RPrimitiveTypes.Integer)
                        {
                            if (RefObject.OnlyOneValue)
                            {
                                addClmSettings += @" NumberMode=""IntegerT"" ";
                            }
                            else
                            {
                                addClmSettings += @" NumberMode=""IntegerList"" ";
                            }
                        }


                        parameterXaml.Append(checkBoxXaml);

                        parameterXaml.Append(@"<psit:RAutoCompleteBox  Style=""{StaticResource ParamAutoComplitBoxStyle}"" ");
                        parameterXaml.Append(datContext + validItemStr + addClmSettings + @"/>");
                      
                        goto  lbfinish;
                         
                    }

                }
                #region Для Сложных параметров

                if (RefObject.ChildParameters != null && RefObject.ChildParameters.Count > 0)
                {
                    goto lbfinish;

                }
                #endregion

                // For types other than String, Integer, Bool and Date, neither an editor nor the
                // check box is written, but the Grid is still opened and closed.
                switch (RefObject.ParameterType)
                {
                    #region Для Строк
                    case RPrimitiveTypes.String:

                        parameterXaml.Append(checkBoxXaml);
                        // An empty mask gives RTextBox for one value or RParamTextBox for several,
                        // and any mask gives RMaskedTextBox. All three receive the same binding,
                        // column and KeySweep settings.
                        if (string.IsNullOrEmpty(RefObject.Mask))
                        {
                            if (RefObject.OnlyOneValue)
                            {
                                this.AddParamTextBox = true;
                                parameterXaml.Append("\n" + @"<psit:RTextBox Style=""{StaticResource ParamTextBoxStyle}"" ");
                            }
                            else
                            {
                                this.AddParamTextBox = true;
                                parameterXaml.Append("\n" + @"<psit:RParamTextBox Style=""{StaticResource ParamTextBoxStyle}""  ");
                           } 
                        
                            
                            
                        }
                        else
                        {
                            this.AddParamMasked = true;
                            parameterXaml.Append("\n" + @"<psit:RMaskedTextBox Style=""{StaticResource ParamMaskedStyle}"" ");
                        }

                        parameterXaml.Append(datContext + addClmSettings + validItemStr + @" />");
                        break;
                    #endregion
                    #region Для Чисел форматированных 
                    case RPrimitiveTypes.Integer:
                        this.AddParamTextBox = true;
                        // Если есть и нужно 2 параметра

                        if (AddCheckBox && XamlBuilder.FindPairParameter(RefObject, ref fromParam, ref toParam, PairParamBaseNames, AllReportParameters))
                        {
                        }
                        else
                        {
                            #region Если стоит независимо друг от друга - просто печатаем вторую value

                            if (toParam != null && fromParam != null)
                            {

                                XamlBuilder.AddRange(parameterXaml, AddCheckBox, fromParam, toParam, addClmSettings);



                            }
                            else

                            {
                                if (RefObject != null && RefObject.OnlyOneValue)
                                {
                                    parameterXaml.Append(checkBoxXaml +
                                                   @"<psit:RSimpleNumberTextBox Style=""{StaticResource ParamTextBoxStyle}"" " +
                                                   datContext + addClmSettings + @"/>");
                                }
                                else
                                {
                                    parameterXaml.Append(checkBoxXaml +
                                                      @"<psit:RNumberListTextBox  Style=""{StaticResource ParamTextBoxStyle}"" " +
                                                      datContext + addClmSettings + @"/>");


                                }

                            }


                            #endregion



                        }





                        break;
                    #endregion
                    #region Для Bool


                    case RPrimitiveTypes.Bool:

                        this.AddParamCheckBox = true;
                        // The bool editor is a plain CheckBox written after the leading check box
                        // and bound like the other editors.
                        parameterXaml.Append(checkBoxXaml +
                                            @"<CheckBox   Style=""{StaticResource ParamCheckBoxStyle}"" " +
                                            datContext + addClmSettings + @"/>");
                      
                        break;
                    #endregion
                    #region Для даты
                    case RPrimitiveTypes.Date:
                        this.AddParamDatePicker = true;
                        // Uses the same pair, range or single-control choice as integers, with
                        // RDatePicker as the single control.
                        if (AddCheckBox && XamlBuilder.FindPairParameter(RefObject, ref fromParam, ref toParam, PairParamBaseNames, AllReportParameters))
                        {
                        }
                        else
                        {
                            #region Если стоит независимо друг от друга - просто печатаем вторую value
                            if (toParam != null && fromParam != null)
                            {


                                XamlBuilder.AddRange(parameterXaml, AddCheckBox, fromParam, toParam, addClmSettings);



                            }
                            else
                            {
                                parameterXaml.Append(checkBoxXaml +
                                            @"                <psit:RDatePicker Style=""{StaticResource ParamDatePickerStyle}""  
" + datContext +
 addClmSettings + @"                                   />");

                            }
                            #endregion

                        }


                        break;
                    #endregion

                    default:
                        break;
                }
            }
            else
            {
                #region Если метаданные имеют значения

                // These are the default paths, passed by ref so GetNames can replace them;
                // GetNames also sets _mayBeColor. The value path drives SelectedValuePath, and the
                // other path drives what is displayed.
                var valueMemberPath = "VALUE";
                var trueValueMemberPath = "NAME";

                XamlBuilder.GetNames(RefObject,ref valueMemberPath, ref trueValueMemberPath, out _mayBeColor);

                valueMemberPath = valueMemberPath.XmlEscape();

                trueValueMemberPath = trueValueMemberPath.XmlEscape();

                #region Добавление сначала данных
                parameterXaml.Append(checkBoxXaml);

                #endregion
                // An autocomplete box here needs UseAutoComplitBox and a String parameter type.
                // Both its value and display paths use the display path, and its items come from
                // PossibleValues.
                if (ReportParameter != null &&  ReportParameter.UseAutoComplitBox && ReportParameter.ParameterType== Collection.Builder.CYDALIXParameterType.String)
                {
                    parameterXaml.AppendLine(@"<psit:RAutoCompleteBox  Style=""{StaticResource ParamAutoComplitBoxStyle}"" ");
                    parameterXaml.AppendLine( datContext + addClmSettings);
                    parameterXaml.AppendLine(@"ValueMemberPath=""" + trueValueMemberPath + @""" ");
                    parameterXaml.AppendLine(@"DisplayMemberPath=""" + trueValueMemberPath + @""" ");
                    parameterXaml.AppendLine(@"ItemsSource=""{Binding PossibleValues}"" ");
                    parameterXaml.AppendLine(@">");
                    parameterXaml.AppendLine(@"<psit:RAutoCompleteBox.ItemTemplate>");
                    parameterXaml.AppendLine(@"<DataTemplate>");

                    parameterXaml.AppendLine(@"<TextBlock Text=""{Binding Path=" + trueValueMemberPath + @"}""  />");

                    parameterXaml.AppendLine(@"</DataTemplate>");

                    parameterXaml.AppendLine(@"</psit:RAutoCompleteBox.ItemTemplate>");

                    parameterXaml.AppendLine(@"</psit:RAutoCompleteBox>");


                }
                else
                {
                    // typeStr builds the element names: "Combo" gives psit:RComboBox and a
                    // ComboBoxItem ancestor, while "List" gives psit:RListBox and a ListBoxItem
                    // ancestor.
                    var typeStr =string.Empty;
                    if (RefObject.OnlyOneValue)
                    {
                        typeStr = "Combo";
                        this.AddParamCompboBox = true;
                        parameterXaml.AppendLine(@"<psit:RComboBox  Style=""{StaticResource ParamComboBoxStyle}""  FilterTextBoxState=""ShowByRequest"" ");

    

                    }
                    else
                    {
                        typeStr = "List";
                        this.AddParamListBoxStyle = true;
                        // A Height of 0 means unset and becomes 150; for example, a saved Height
                        // of 200 is kept as 200.
                        var height = Height == 0 ? 150 : Height;
                        parameterXaml.Append(@" <psit:RListBox Style=""{StaticResource ParamListBoxStyle}"" Height=""" + height + @""" ");




                    }
                    parameterXaml.AppendLine(datContext + addClmSettings);
                    parameterXaml.AppendLine(@"SelectedValuePath=""" + valueMemberPath + @""" ");

                    // Without colour, items show the display path. With colour, an item template
                    // colours each item's background and foreground by feeding the item's COLOR
                    // field and its IsSelected state into two converters.
                    if (!MayBeColor)
                    {
                        parameterXaml.AppendLine(@"DisplayMemberPath=""" + trueValueMemberPath + @""" >");
                    }
                    else
                    {
                        parameterXaml.AppendLine(@" HorizontalContentAlignment=""Stretch"" >");
                        parameterXaml.AppendLine(@" <psit:R" + typeStr + @"Box.ItemTemplate >");
                        parameterXaml.AppendLine(@"<DataTemplate >");
                        parameterXaml.AppendLine(@"<TextBlock Text = ""{ Binding Path=" + trueValueMemberPath +
                                                 @"}"" HorizontalAlignment = ""Stretch""  FontWeight = ""Bold"" >");
                        parameterXaml.AppendLine(@" <TextBlock.Background >");
                        parameterXaml.AppendLine(
                            @"<MultiBinding Converter = ""{ StaticResource ColorConverter1}"" >");
                        parameterXaml.AppendLine(@"<Binding Path = ""COLOR"" />");
                        parameterXaml.AppendLine(@"<Binding RelativeSource = ""{ RelativeSource FindAncestor, AncestorType={x:Type " +
                                                 typeStr + @"BoxItem}}"" Path = ""IsSelected"" />");
                        parameterXaml.AppendLine(@"</MultiBinding >");
                        parameterXaml.AppendLine(@"</TextBlock.Background >");
                        parameterXaml.AppendLine(@" <TextBlock.Foreground >");
                        parameterXaml.AppendLine(
                            @"<MultiBinding Converter = ""{ StaticResource ColorConverter}"" >");
                        parameterXaml.AppendLine(@"<Binding Path = ""COLOR"" />");
                        parameterXaml.AppendLine(@"<Binding RelativeSource = ""{ RelativeSource FindAncestor, AncestorType={x:Type " +
                                                 typeStr + @"BoxItem}}"" Path = ""IsSelected"" />");
                        parameterXaml.AppendLine(@"</MultiBinding >");
                        parameterXaml.AppendLine(@"</TextBlock.Foreground >");
                        parameterXaml.AppendLine("</TextBlock >");
                        parameterXaml.AppendLine(
                            "     </DataTemplate >");
                        parameterXaml.AppendLine(
                            "</psit:R" + typeStr + "Box.ItemTemplate >");

                    
                    }
                    parameterXaml.AppendLine(
                        "</psit:R" + typeStr + "Box>");

                
                
                }

                #endregion
            }
            // The autocomplete branches jump here, so they still get the select-values button and
            // the Grid close.
            lbfinish:;
            #region ФОРМА ДЛЯ ВЫБОРА ЗНАЧЕНИЙ
            if (RefObject != null  && (!string.IsNullOrWhiteSpace(ReportParameter.SelectValuesReportName)))
            {

                // The command parameter joins four values with '¦'; for example, report "R1",
                // caption "P", column "C" and an empty parameter string give "R1¦P¦C¦".
                parameterXaml.AppendLine(@"<Button Content=""..."" Grid.Column=""3"" VerticalAlignment=""Top"" Command=""{Binding SetValuesFromReportCommand}"" CommandParameter=""" + ReportParameter.SelectValuesReportName + @"¦" + Caption + @"¦" + ReportParameter.SelectValuesReportColumnName + @"¦" + ReportParameter.SelectValuesReportParameterString + @"""/>");
            }
            #endregion
            // Closes the Grid that was opened for non-sign parameters.
            if(!ReportParameter.IsSign)
                parameterXaml.AppendLine(@"</Grid >");

        }
    }
}

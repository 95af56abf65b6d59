/*
 * Drives a WPF screen for editing the function descriptions used by the condition builder. It
 * holds the shared function list, tracks the selected function, and exposes commands to add,
 * clone, remove, reload and save functions and to add or remove their parameters and expressions.
 * The SelectedFunction setter is the hub: it moves parameter subscriptions to the new function,
 * picks its PL expression and matching type view, and raises change notifications for every
 * property derived from it. Changing SelectedFunctionTypeView reshapes the parameter list to fit
 * the chosen presentation type, asking the user before it discards parameters. CustomHighlighting
 * rebuilds an AvalonEdit syntax definition from XML on each read, so that parameter names show as
 * keywords. Save, reload and remove each obtain a provider from the environment's save provider
 * pool; save and remove commit it or roll it back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.PresentationCore;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Common;
using QUARATOR.TypeManager.ConditionTree;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.SpecialControls.ConditionBuilder
{
    /// <summary>
    /// Общие функции. 
    /// Функции будут браться в соответствии с описаниями функций. Выбор параметров функций осуществляется для каждого определенно типа.
    /// Типов функций всего 3:
    /// 0. Общие  - Функция, имеющая фиксированное количество аргументов фиксированного типа. 
    /// При отображении название функции помещается слева от списка аргументов 
    /// 1. Логические - Функция возвращает Boolean, имеет любое количество аргументов типа Вoolean. 
    /// При отображении название функции  помещается вверху от списка аргументов (используется для отображения логического дерева)
    /// 2. Оператор - Функция имеет два аргументa, визуально расположенные слева и справа от функции 
    /// при выборе левого аргумента список возможных значений правого коррректируется (чтобы быть сравнимым с левым аргументом). 
    /// При отображении название функции помещается между аргументами.
    /// </summary>
    public class EditFunctionModel : RBaseViewModel
    {
        #region Doing

        #region FunctionType for Combobox

        /// <summary>
        /// Список типов функций
        /// </summary>
        private List<FunctionTypeView> _functionTypeList = null;

        /// <summary>
        /// Список типов функций для выбора
        /// </summary>
        public List<FunctionTypeView> FunctionTypeList
        {
            // Built on first read and reused afterwards. The order of the three entries is the
            // order the combobox shows. The SelectedFunction setter finds a function's type view
            // by comparing its FunctionType with each entry's Typ.
            get
            {
                if (_functionTypeList == null)
                {
                    _functionTypeList = new List<FunctionTypeView>();

                    // Each entry carries a display name, the presentation type, an icon from the
                    // resource dictionary, a tooltip text and a short parameter hint, in that
                    // constructor order.
                    FunctionTypeView t = new FunctionTypeView("Общие функции", FunctionPresentationType.Common, RResourceDictionary.GetImageSource("CommonFunct"),
                        "Функция, имеющая фиксированное количество аргументов фиксированного типа. При отображении название функции помещается слева от списка аргументов", "Коллекция параметров ");
                    _functionTypeList.Add(t);

                    t = new FunctionTypeView("Логические функции", FunctionPresentationType.Logical, RResourceDictionary.GetImageSource("logicalFunction"),
                        "Функция возвращает Boolean, имеет любое количество аргументов типа Вoolean. При отображении название функции  помещается вверху от списка аргументов (используется для отображения логического дерева)", " Один параметр");
                    _functionTypeList.Add(t);

                    t = new FunctionTypeView("Оператор", FunctionPresentationType.Operator, RResourceDictionary.GetImageSource("ComparableFunction"),
                        "Функция имеет два аргументa, визуально расположенные слева и справа от функции " +
                        "при выборе левого аргумента список возможных значений правого коррректируется (чтобы быть сравнимым с левым аргументом). " +
                        "При отображении название функции помещается между аргументами.", " Два параметра ");
                    _functionTypeList.Add(t);
                }

                return _functionTypeList;
            }
        }

        #endregion FunctionType for Combobox

        #region ToolbarItems

        /// <summary>
        /// Коллекция кнопок для тулбара в ViewModelPanel
        /// </summary>
        ObservableCollection<Object> _toolBarItems = null;

        /// <summary>
        /// Коллекция кнопок для тулбара в ViewModelPanel
        /// </summary>
        public ObservableCollection<Object> ToolBarItems
        {
            get
            {
                if (_toolBarItems == null)
                {
                    // Created on first read. GetToolBarItems reads ShowFinancialFunctionCommand,
                    // which is itself created lazily, so the toolbar item and the command share
                    // one instance.
                    _toolBarItems = GetToolBarItems();
                }
                return _toolBarItems;
            }
        }

        /// <summary>
        /// Коллекция кнопок тулбара
        /// </summary>
        private ObservableCollection<Object> GetToolBarItems()
        {
            // A separator followed by a single menu item that toggles the financial flag used when
            // new functions are created.
            return new ObservableCollection<Object>()
            {
                RViewModelToolbarSeparator.Empty,
                new RViewModelMenuItem()
                {
                      Icon = RResourceDictionary.GetImageSource("List_"),
                      ToolTip = "Показать финансовые функции",
                      ItemCommand = ShowFinancialFunctionCommand
                }
                
            };

        }

        #endregion ToolbarItems

        #endregion Doing

        #region IsXXX

        /// <summary>
        /// Отвечает за доступность кнопок
        /// </summary>
        public bool IsEditable
        {
            // Recomputed on each read. The view learns of changes only through the notification
            // the SelectedFunction setter raises. For example, a standard function is false for a
            // non-developer and true for a developer, and with no selection the result is false.
            get
            {
                //если не Стандарт или есть права разработчика, то кнопки доступны. Пользователь без прав не может редактировать типовые условия
                return SelectedFunction != null && (!SelectedFunction.IsStandart || REnvironment.Current.IsDeveloper);
            }
        }

        /// <summary>
        /// Разработчик
        /// </summary>
        public bool IsDeveloper
        {
            get
            {
                // Read from the current environment on every access, so it is never cached here.
                return REnvironment.Current.IsDeveloper;
            }
        }

        /// <summary>
        /// Доступна ли кнопка Добавить (или обновить) для разработчика
        /// </summary>
        public bool IsDeveloperAndSelectedFunctionNew
        {
            get
            {
                // New is set to true by AddFunction, so this is true for a freshly added or cloned
                // function while a developer works with it. It is refreshed only when
                // SelectedFunction changes.
                return SelectedFunction != null && REnvironment.Current.IsDeveloper && SelectedFunction.New;
            }
        }

        #endregion IsXXX

        #region FunctionList

        /// <summary>
        /// Список групп для вторичного списка условий (выбранные категории)
        /// </summary>
        public List<String> GroupNameCollection
        {
            get
            {
                // Returns RBaseFunction.Groups directly. Save, SaveAll and ReloadFunction raise a
                // change for this property so the view re-reads it after groups may have changed.
                return RBaseFunction.Groups;
            }
        }

        /// <summary>
        /// Список всех функций
        /// </summary>
        private RFunctionDescriptionCollection _functionList = null;

        /// <summary>
        /// FunctionList
        /// </summary>
        public RFunctionDescriptionCollection FunctionList
        {
            get
            {
                // Created on first read. RemoveFunction sets the field back to null after a
                // reload, so the next read creates a fresh collection.
                if (_functionList == null)
                {
                    _functionList = new RFunctionDescriptionCollection();
                }
                return _functionList;
            }
        }

        #endregion FunctionList

        #region Function

        /// <summary>
        /// Получить или установить выделенные функции
        /// </summary>
        public IList SelectedFunctionList { get; set; }

        /// <summary>
        /// Выделенная в списке функция
        /// </summary>
        private RFunctionDescription _selectedFunction = null;

        /// <summary>
        /// Свойство, отвечающее за выбранный функцию
        /// </summary>
        public RFunctionDescription SelectedFunction
        {
            get
            {
                return _selectedFunction;
            }
            set
            {
                if (_selectedFunction != null)
                {//если перед этим была функция, то отписываемся от её свойств

                    // Without this step the previous function's parameters would keep raising
                    // highlighting rebuilds for a function that is no longer shown.
                    foreach (RVariableDescription rvd in _selectedFunction.Parameters)
                    {
                        rvd.PropertyChanged -= variableDescription_PropertyChanged;
                    }
                }

                _selectedFunction = value;
                // Clearing the selected parameter also makes CanRemoveParam false until the user
                // picks a parameter of the new function.
                SelectedParameter = null; //сбрасываем выделенный параметр, так как функция уже другая

                if (_selectedFunction != null)
                {
                    _selectedFunction.ForEdit = true;
                    _selectedFunction.SaveDinProp();//перегружаем свойство Name. 
                    // The lookup may give null when the function has no PL expression. In that
                    // case the PlExpression getter creates one and adds it to the function on its
                    // next read. This assignment also raises PlExpressionText.
                    PlExpression = _selectedFunction.Expressions.FindRealization(LanguagesOfScript.PL) as RExecutingExpression;
                    foreach (FunctionTypeView f in FunctionTypeList)
                    {//заполняем тип
                        if (f.Typ == _selectedFunction.FunctionType)
                        {
                            // This goes through the SelectedFunctionTypeView setter. Typ equals
                            // the function's type here, so the setter's reshaping branch is
                            // skipped and no dialog appears. If no entry matches, the type view
                            // keeps its previous value.
                            SelectedFunctionTypeView = f;
                        }
                    }

                    foreach (RVariableDescription rvd in SelectedFunction.Parameters)
                    {//подписываемся на свойства параметров, чтобы корректно выводить их в подсветку
                        // Only the Name property matters to the handler, because parameter names
                        // are what the highlighting lists as keywords.
                        rvd.PropertyChanged += variableDescription_PropertyChanged;
                    }
                }
                else
                {//обнуляем
                    // Assigning null to SelectedFunctionTypeView skips the reshaping branch,
                    // because that branch runs only for a non-null view.
                    PlExpression = null;
                    SelectedFunctionTypeView = null;
                }

                // Every property listed is computed from the selected function, so the view must
                // re-read each one. Raising CustomHighlighting makes the binding rebuild the
                // syntax definition.
                RaisePropertyChanged(() => this.IsDeveloperAndSelectedFunctionNew);
                RaisePropertyChanged(() => this.PlExpression);
                RaisePropertyChanged(() => this.IsEditable);
                RaisePropertyChanged(() => this.SelectedFunction);
                RaisePropertyChanged(() => this.SelectedFunctionParameters);
                RaisePropertyChanged(() => this.FirstArg);
                RaisePropertyChanged(() => this.SecondArg);
                RaisePropertyChanged(() => this.CustomHighlighting);
            }
        }

        /// <summary>
        /// Если меняется имя, то обновляем подсветку
        /// </summary>
        private void variableDescription_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other property changes are ignored. A rename re-reads CustomHighlighting, which
            // rebuilds the keyword list with the new name.
            if (e.PropertyName == "Name")
                RaisePropertyChanged(() => this.CustomHighlighting);
        }


        /// <summary>
        /// Тип функции.
        /// </summary>
        FunctionTypeView _selectedFunctionTypeView = null;

        /// <summary>
        /// Тип функции
        /// </summary>
        public FunctionTypeView SelectedFunctionTypeView
        {
            get
            {
                return _selectedFunctionTypeView;
            }
            set
            {
                // The previous value is kept so that a cancelled dialog can restore both the type
                // view and the function's FunctionType.
                FunctionTypeView old = _selectedFunctionTypeView;
                _selectedFunctionTypeView = value;
                if (_selectedFunctionTypeView != null)
                {//фиксируем изменения
                    // Reshaping happens only when a function is selected and the chosen type
                    // differs from the current one. FunctionType is written first, so the checks
                    // below test the new type. Switching to Common leaves the parameters as they
                    // are. For Operator, after any trimming, Object-domain parameters are added
                    // until exactly two exist. For example, a function with no parameters gets
                    // Name0 and Name1.
                    if (SelectedFunction != null && SelectedFunction.FunctionType != _selectedFunctionTypeView.Typ)
                    {//если типы различаются, то спрашиваем у пользователя. например без разрешения переводить в логическую функцию нельзя.
                        SelectedFunction.FunctionType = _selectedFunctionTypeView.Typ;

                        // в случае с логическими функциями - если параметры есть, то спрашиваем надо ли их обнулить и начать заполнять заново. если параметров нет, то добавляем булевый
                        if (SelectedFunction.FunctionType == FunctionPresentationType.Logical)
                        {
                            // Logical: with no parameters, one Boolean parameter is added without
                            // asking. Otherwise the user must confirm. OK clears all parameters
                            // and adds a single Boolean one, so a logical function is never left
                            // with zero parameters.
                            if (SelectedFunction.Parameters.Count == 0)
                                AddParameter(RDomainPull.BooleanDomain);
                            else if (MessageBox.Show("В функции будут удалены все параметры", "Внимание!", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                            {
                                SelectedFunction.Parameters.Clear();
                                if (SelectedFunction.Parameters.Count == 0)//необходимо добавить хотя бы один параметр
                                    AddParameter(RDomainPull.BooleanDomain);
                            }
                            else
                            {
                                // Cancel puts back the previous view and type, leaves the
                                // parameters untouched, and exits before the notification at the
                                // end of the setter.
                                _selectedFunctionTypeView = old;//возвращаем обратно
                                if (old != null)
                                    SelectedFunction.FunctionType = old.Typ;
                                return;
                            }
                        }

                        //в случае с Операторами - если параметров больше двух, то удаляем лишние
                        if (SelectedFunction.FunctionType == FunctionPresentationType.Operator && SelectedFunction.Parameters.Count > 2)
                        {
                            // Operator with more than two parameters: OK removes every parameter
                            // from the third onward. For example, with four parameters, indices 2
                            // and 3 are collected and removed, leaving the first two. Cancel
                            // restores the previous type as in the logical case.
                            if (MessageBox.Show("В функции будут удалены все параметры кроме первых двух", "Внимание!", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                            {
                                //удаляем лишки
                                int i = 0;
                                // The extra parameters are gathered first and removed after
                                // enumeration ends, so the loop never enumerates the collection
                                // while it is being changed.
                                List<INamedValueDescription> toRemove = new List<INamedValueDescription>();
                                foreach (INamedValueDescription descr in SelectedFunction.Parameters)
                                {
                                    // The counter i follows the position in the enumeration. Only
                                    // positions 2 and up are collected.
                                    if (i > 1)
                                    {
                                        toRemove.Add(descr);
                                    }
                                    i++;
                                }

                                foreach (INamedValueDescription descr in toRemove)
                                {
                                    SelectedFunction.Parameters.Remove(descr);
                                }
                            }
                            else
                            {
                                _selectedFunctionTypeView = old;//возвращаем обратно
                                if (old != null)
                                    SelectedFunction.FunctionType = old.Typ;
                                return;
                            }
                        }

                        //для оператора может быть ТОЛЬКО два параметра. Если у пользователя меньше - цикл добавления
                        if (SelectedFunction.FunctionType == FunctionPresentationType.Operator)
                            while (SelectedFunction.Parameters.Count < 2)
                                AddParameter(RDomainPull.ObjectDomain);
                    }
                }

                // Raised on every successful assignment, including null and unchanged values. It
                // is skipped only when a dialog is cancelled.
                RaisePropertyChanged(() => this.SelectedFunctionTypeView);
            }
        }

        #endregion Function

        #region FunctionParameters

        /// <summary>
        /// Возвращает параметры функции. Удобная обертка над Parameters - с сортировками, группировками и т.д
        /// </summary>
        public RListCollectionView SelectedFunctionParameters
        {
            get
            {
                // Each read wraps a new list copied from Parameters. Later changes to Parameters
                // do not reach an existing view, which is why AddParameter and RemoveParam raise
                // this property again. madeHighlighting also uses a null result here to mean that
                // no function is selected.
                if (SelectedFunction != null)
                {
                    return new RListCollectionView(
                        SelectedFunction.Parameters.ToList<INamedValueDescription>()
                        );
                }
                return null;
            }
        }

        /// <summary>
        /// Возвращает первый параметр функции. По сути FunctionParameters[0], но никаких проблем, если их нет
        /// </summary>
        public RVariableDescription FirstArg
        {
            get
            {
                // The count check avoids an index error on a function with no parameters. The "as"
                // cast yields null if the first parameter is not an RVariableDescription.
                if (SelectedFunction != null && SelectedFunction.Parameters.Count > 0)
                {
                    return SelectedFunction.Parameters[0] as RVariableDescription;
                }
                return null;
            }
        }

        /// <summary>
        /// Возвращает второй параметр функции. По сути FunctionParameters[1], но никаких проблем, если их нет
        /// </summary>
        public RVariableDescription SecondArg
        {
            get
            {
                // Needs at least two parameters. Operator functions are padded to exactly two by
                // the type view setter, so for them this is normally set.
                if (SelectedFunction != null && SelectedFunction.Parameters.Count > 1)
                {
                    return SelectedFunction.Parameters[1] as RVariableDescription;
                }
                return null;
            }
        }

        /// <summary>
        /// Выделенный в SelectedFunctionParameters параметр
        /// </summary>
        private RVariableDescription _selectedParameter = null;

        /// <summary>
        /// Выделенный в SelectedFunctionParameters параметр
        /// </summary>
        public RVariableDescription SelectedParameter
        {
            get
            {
                return _selectedParameter;
            }
            set
            {
                // Raises on every assignment. The RemoveParamCommand's can-execute check depends
                // on this value being non-null.
                _selectedParameter = value;
                RaisePropertyChanged(() => this.SelectedParameter);
            }
        }
        #endregion FunctionParameters

        #region expression

        /// <summary>
        /// Cached PL expression of the selected function. The SelectedFunction setter overwrites it
        /// on each selection.
        /// </summary>
        private RExecutingExpression _plExpression = null;

        /// <summary>
        /// RExecutingExpression с языком PL
        /// </summary>
        public RExecutingExpression PlExpression
        {
            get
            {
                // The lookup runs only when nothing is cached and a function is selected. Reading
                // this property can therefore change the function: a function without a PL
                // expression gets a new empty PL expression added to its Expressions. For example,
                // a function holding only a None-language expression ends up with two expressions.
                if (_plExpression == null && SelectedFunction != null)
                {
                    _plExpression = SelectedFunction.Expressions.FindRealization(LanguagesOfScript.PL) as RExecutingExpression;
                    if (_plExpression == null)
                    {//если вдруг не было выражения
                        _plExpression = new RExecutingExpression()
                        {
                            Language = LanguagesOfScript.PL
                        };

                        SelectedFunction.Expressions.Add(_plExpression);
                    }
                }

                return _plExpression;
            }
            set
            {
                // Also raises PlExpressionText, because the editor text comes from whichever
                // expression is stored here.
                _plExpression = value;
                RaisePropertyChanged(() => this.PlExpression);
                RaisePropertyChanged(() => this.PlExpressionText);
            }
        }

        /// <summary>
        /// Код на языке PL для функции
        /// </summary>
        public string PlExpressionText
        {
            get
            {
                // With no function selected, the getter gives an empty string. Reading
                // PlExpression here may create the PL expression, as described above.
                if (PlExpression != null)
                {
                    return PlExpression.Expression;
                }
                return string.Empty;

            }
            set
            {
                // Writes are dropped when there is no expression to hold them, for example when no
                // function is selected.
                if (PlExpression != null)
                {
                    PlExpression.Expression = value;
                    RaisePropertyChanged(() => this.PlExpressionText);
                }
            }
        }

        #endregion expression

        #region Подсветка
        /// <summary>
        /// Holds the last built definition. It is overwritten on every read of CustomHighlighting.
        /// </summary>
        ICSharpCode.AvalonEdit.Highlighting.IHighlightingDefinition customHighlighting = null;

        /// <summary>
        /// Возвращает подсветку для текущей исполняемой функции
        /// </summary>
        public ICSharpCode.AvalonEdit.Highlighting.IHighlightingDefinition CustomHighlighting
        {
            get
            {
                // The definition is rebuilt on each read, not cached. Each RaisePropertyChanged
                // for CustomHighlighting makes the binding read it again, so each such
                // notification costs one XML build and parse.
                customHighlighting = madeHighlighting();

                return customHighlighting;
            }
        }

        /// <summary>
        /// Делает подсветку
        /// </summary>
        private ICSharpCode.AvalonEdit.Highlighting.IHighlightingDefinition madeHighlighting()
        {
            // SelectedFunctionParameters is null exactly when no function is selected. Returning
            // null then clears the highlighting when the selection is cleared.
            if (SelectedFunctionParameters == null)//обнуляем, так как при смене выделенной функции нужно перерисовывать
                return null;


            // PrepareHighlight returns the XML with the SyntaxDefinition and RuleSet elements
            // still open. This method appends the parameter rules and then closes both elements in
            // that order.
            StringBuilder hb = PrepareHighlight();

            //коллекция параметров функции (Keyword)
            hb.AppendLine(@"<Rule fontWeight=""bold"" foreground=""Navy"">[$;]+</Rule>");

            // The Keywords element is written only when there are parameters, so an empty keyword
            // list is never emitted. Names go into the XML as plain text without escaping. A name
            // containing a character such as '<' or '&' makes the document fail to load, which
            // ends in the catch below and gives null.
            if (SelectedFunction.Parameters.Count > 0)
            {
                hb.AppendLine(@"<Keywords fontWeight=""bold"" foreground=""Green"">");
                foreach (RVariableDescription v in SelectedFunction.Parameters)
                {
                    hb.AppendLine(@"<Word>" + v.Name + "</Word>");
                }
                hb.AppendLine(@"</Keywords>");
            }
            hb.AppendLine("</RuleSet>");
            hb.AppendLine("</SyntaxDefinition>");

            #region make highlighting
            // The complete XSHD document is parsed from memory. For a function with parameters
            // Name0 and Name1, the Keywords element holds two Word elements with those names.
            string str = hb.ToString();

            using (StringReader stringReader = new StringReader(str))
            {
                using (XmlTextReader xmlTextReader = new XmlTextReader(stringReader))
                {
                    // DTD processing is prohibited, so a DOCTYPE in the generated text is
                    // rejected, not processed.
                    xmlTextReader.DtdProcessing = DtdProcessing.Prohibit;
                    try
                    {
                        // HighlightingLoader.Load builds the definition from the XSHD, with
                        // HighlightingManager.Instance passed in to resolve references to other
                        // definitions.
                        return HighlightingLoader.Load(xmlTextReader, HighlightingManager.Instance);
                    }
                    catch (Exception e)
                    {
                        // A load failure is shown to the user and null is returned, so the editor
                        // falls back to no highlighting; the exception does not propagate.
                        REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка создания подсветки", e));
                        return null;
                    }
                }
            }
            #endregion make highlighting
        }

        /// <summary>
        /// Возвращает StringBuilder с шапкой подсветки и "простыми" правилами
        /// </summary>
        private static StringBuilder PrepareHighlight()
        {
            // The capacity of 1000 is only an initial size; the builder grows if the text is
            // longer.
            StringBuilder hb = new StringBuilder(1000);


            //Функция
            hb.AppendLine(@"<?xml version=""1.0""?>");
            // AvalonEdit's loader requires this namespace on the root element to recognise the
            // XSHD format.
            hb.AppendLine(@"<SyntaxDefinition name=""Custom Highlighting"" xmlns=""http://icsharpcode.net/sharpdevelop/syntaxdefinition/2008"">");

            #region Стили
            //применение стиля цвета "Description" к комментариям
            hb.AppendLine(@"<Color name=""Description"" foreground=""Green"" />");
            //применение стиля цвета "String" для STring (общая грамматика)
            hb.AppendLine(@"<Color name=""String"" foreground=""Coral"" />");
            //применение стиля цвета "Punctuation" для символов ?,.:=()[]{}+-/%*&lt;&gt;^+~!|&amp; (для выделения знаков разделения. Не обязательно)
            hb.AppendLine(@"<Color name=""Punctuation"" foreground=""Red"" />");
            #endregion Стили

            // ignoreCase makes the parameter keywords added later match regardless of letter case.
            // Lines starting with "--" are coloured as comments until the end of the line.
            hb.AppendLine(@"<RuleSet ignoreCase=""true"" >");

            //Комментарии
            hb.AppendLine(@"<Span color=""Description"" begin=""--"" />");

            // Single-quoted strings. The nested rule set matches a backslash plus any one
            // character, so an escaped quote inside a string does not end it.
            hb.AppendLine(@"<Span color=""String"">");
            hb.AppendLine(@"<Begin>'</Begin>");
            hb.AppendLine(@"<End>'</End>");
            hb.AppendLine(@"<RuleSet>");//эскейп символы
            hb.AppendLine(@"<Span begin=""\\"" end=""."" />");
            hb.AppendLine("</RuleSet>");
            hb.AppendLine("</Span>");

            //разделители
            hb.AppendLine(@"<Rule color=""Punctuation"">");
            // The character class is written with XML entities because it sits inside XML text.
            // After parsing it matches runs of one or more punctuation characters, such as "<=" or
            // "+=".
            hb.AppendLine(@"[?,.:=()\[\]{}+\-/%*&lt;&gt;^+~!|&amp;]+");
            hb.AppendLine("</Rule>");

            // Block comments may span several lines and are coloured like "--" comments.
            hb.AppendLine(@"<Span color=""Description"" multiline=""true"" begin=""/\*"" end=""\*/"" />");
            return hb;
        }
        #endregion Подсветка

        #region Параметры

        /// <summary>
        /// Команда добавить параметр
        /// </summary>
        private ICommand _addParamCommand = null;

        /// <summary>
        /// Команда добавить параметр
        /// </summary>
        public ICommand AddParamCommand
        {
            get
            {
                if (_addParamCommand == null)
                {
                    // Created once. Per CanAddParam, it is available only while a function is
                    // selected.
                    _addParamCommand = new RDelegateCommand(AddParam, CanAddParam);
                }

                return _addParamCommand;
            }
        }

        /// <summary>
        /// Добавить параметр. INT по умолчанию
        /// </summary>
        private void AddParam()
        {
            //параметр по умолчанию - INT.
            AddParameter(RDomainPull.NumberDomain);
        }

        /// <summary>
        /// Callers must ensure a function is selected; AddParamCommand does this through
        /// CanAddParam, and the type view setter only calls this with a selection. The new
        /// parameter gets a unique generated name, a single-space description and the given domain.
        /// </summary>
        private void AddParameter(IDomain domain)
        {
            //определяем имя
            int i = 0;
            string name;
            bool isUnique;

            // The scan restarts from the first parameter each time a clash bumps i, so the result
            // is the lowest free "Name" + i. For example, with Name0 and Name2 present, i=0
            // clashes, i=1 is free, and the name is Name1.
            do
            {
                name = "Name" + i;
                isUnique = true;

                foreach (INamedValueDescription rvd in SelectedFunction.Parameters)
                {
                    if (rvd.Name == name)
                    {
                        isUnique = false;
                        i++;
                        break;
                    }
                }
            }
            while (!isUnique);

            // Added straight to the function's Parameters, so the change becomes part of what is
            // saved with the function.
            SelectedFunction.Parameters.Add(new RVariableDescription(name, " ", domain));

            #region Рефреш

            // The parameter view is a snapshot copy and the arguments are read by index, so all
            // three must be re-read after the collection changes.
            RaisePropertyChanged(() => this.SelectedFunctionParameters);
            RaisePropertyChanged(() => this.FirstArg);
            RaisePropertyChanged(() => this.SecondArg);
            #endregion Рефреш
        }

        /// <summary>
        /// Может ли быть выполнена команда добавления параметра
        /// </summary>
        private bool CanAddParam()
        {
            // Enables AddParamCommand only while a function is selected, because AddParameter
            // needs one.
            return SelectedFunction != null;
        }


        /// <summary>
        /// Команда удалить параметр
        /// </summary>
        private ICommand _removeParamCommand = null;

        /// <summary>
        /// Команда удалить параметр
        /// </summary>
        public ICommand RemoveParamCommand
        {
            get
            {
                if (_removeParamCommand == null)
                {
                    _removeParamCommand = new RDelegateCommand(RemoveParam, CanRemoveParam);
                }

                return _removeParamCommand;
            }
        }

        private void RemoveParam()
        {
            // Does nothing without a selected parameter. Only the parameter view is re-read
            // afterwards.
            if (SelectedParameter != null)
            {
                SelectedFunction.Parameters.Remove(SelectedParameter);
                RaisePropertyChanged(() => this.SelectedFunctionParameters);
            }
        }

        private bool CanRemoveParam()
        {
            // Requires both a function and a parameter of it to be selected. The SelectedFunction
            // setter resets the parameter, so switching functions disables the command.
            return SelectedFunction != null && SelectedParameter != null;
        }
        #endregion CommandF

        #region Выражение

        /// <summary>
        /// Команда добавить выражение
        /// </summary>
        private ICommand _addExprCommand = null;

        /// <summary>
        /// Команда добавить выражение
        /// </summary>
        public ICommand AddExprCommand
        {
            get
            {
                if (_addExprCommand == null)
                {
                    _addExprCommand = new RDelegateCommand(AddExpr, CanAddExpr);
                }

                return _addExprCommand;
            }
        }

        /// <summary>
        /// Adds an expression with language None and empty text. PlExpression only looks for PL, so
        /// it does not pick up this expression.
        /// </summary>
        private void AddExpr()
        {
            //default - none
            RExecutingExpression newExpr = new RExecutingExpression(LanguagesOfScript.None, String.Empty);
            SelectedFunction.Expressions.Add(newExpr);
        }

        private bool CanAddExpr()
        {
            // Same condition as CanAddParam: AddExpr writes into the selected function.
            return SelectedFunction != null;
        }

        #endregion Expression

        #region Command Saving
        /// <summary>
        /// Команда сохранить (текущее или все) правило 
        /// </summary>
        private ICommand _saveFunctionCommand = null;

        public ICommand SaveFunctionCommand
        {
            get
            {
                if (_saveFunctionCommand == null)
                {
                    // The command parameter chooses the action: "SaveAll", "Save" or "xml".
                    // CanSaveFunction uses the same keys, so any other value is both disabled and
                    // ignored.
                    _saveFunctionCommand = new RDelegateCommand((object p) => SaveFunction(p), (object p) => CanSaveFunction(p));
                }

                return _saveFunctionCommand;
            }
        }

        private void SaveFunction(object p)
        {
            if (p == null)
            {
                return;
            }
            // Matching uses the parameter's ToString(), so a string or any object whose text
            // equals one of the keys works.
            switch (p.ToString())
            {
                case "SaveAll":
                    {
                        SaveAll();
                        break;
                    }
                case "Save":
                    {
                        Save();
                        break;
                    }
                case "xml":
                    {
                        XmlSave();
                        break;
                    }
            }
        }

        private void XmlSave()
        {
            // Collects the IDs of the selected items that implement IObject and skips the others.
            // It then starts a ConditionTreeActivity, passing this model's Activity cast to
            // IVisualActivity (null if it is not one). CanSaveFunction keeps this command disabled
            // unless SelectedFunctionList is non-null and non-empty.
            ConditionTreeActivity a = new ConditionTreeActivity(null);
            foreach (object i in SelectedFunctionList)
            {
                IObject obj = i as IObject;

                if (obj != null)
                {
                    a.Selection.Add(obj.ID);
                }
            }

            a.Start(null, Activity as IVisualActivity, String.Empty);
        }

        private void Save()
        {
            // The provider is disposed by the using block on every path. Notifications are raised
            // only after a successful commit. Any exception rolls back and is shown, not rethrown.
            using (IRSaveProvider sp = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    BeginTransactionSafety(sp);
                    SelectedFunction.Save(sp);
                    sp.Commit();

                    #region Рефреш

                    RaisePropertyChanged(() => this.SelectedFunction);
                    RaisePropertyChanged(() => this.FunctionList);
                    RaisePropertyChanged(() => this.FunctionList);
                    RaisePropertyChanged(() => this.GroupNameCollection);
                    #endregion Рефреш
                }
                catch (Exception e)
                {
                    sp.Rollback();
                    REnvironment.Current.ShowExceptionMessage(e);
                }
            }
        }

        /// <summary>
        /// The script state is passed only when the owning activity is an RBasePhaseActivity;
        /// otherwise the transaction begins with null.
        /// </summary>
        private void BeginTransactionSafety(IRSaveProvider prov)
        {
            IScriptState ss = null;
            RBasePhaseActivity activity = Activity as RBasePhaseActivity;
            if (activity != null)
                ss = activity.ScriptState;
            prov.BeginTransaction(ss);
        }


        /// <summary>
        /// Saves FunctionList and then every function in RBaseFunction.AllFunctionList in one
        /// transaction, so a failure in any save rolls back all of them.
        /// </summary>
        private void SaveAll()
        {
            using (IRSaveProvider sp = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    BeginTransactionSafety(sp);

                    foreach (RFunctionDescription descr in FunctionList)
                    {
                        RFunctionDescription bd = descr as RFunctionDescription;
                        if (bd != null)
                            bd.Save(sp);
                    }

                    // The second loop saves every entry of the global list, including functions
                    // not present in FunctionList.
                    foreach (IBaseObject i in RBaseFunction.AllFunctionList)
                    {
                        i.Save(sp);
                    }

                    sp.Commit();

                    #region Рефреш

                    RaisePropertyChanged(() => this.FunctionList);
                    RaisePropertyChanged(() => this.GroupNameCollection);


                    #endregion Рефреш
                }
                catch (Exception e)
                {
                    sp.Rollback();
                    REnvironment.Current.ShowExceptionMessage(e);
                }
            }
        }

        /// <summary>
        /// Keeps each save mode disabled until there is something to do. "SaveAll" asks
        /// RBaseFunction whether anything needs saving. "Save" follows the selected function's
        /// NeedToSave and falls through to false with no selection. "xml" needs a non-empty
        /// selection list.
        /// </summary>
        private bool CanSaveFunction(object p)
        {
            if (p == null)
            {
                return false;
            }
            switch (p.ToString())
            {
                case "SaveAll":
                    {
                        return RBaseFunction.NeedToSave();
                    }
                case "Save":
                    {
                        if (SelectedFunction != null)
                            return SelectedFunction.NeedToSave;
                        break;
                    }
                case "xml":
                    {
                        if (SelectedFunctionList == null)
                            return false;

                        return SelectedFunctionList.Count > 0;
                    }
            }
            return false;
        }
        #endregion Command Condition

        #region Command Reload

        /// <summary>
        /// Команда отменить изменения для правила
        /// </summary>
        private ICommand _ReloadFunctionCommand = null;

        /// <summary>
        /// Команда отменить изменения для правила
        /// </summary>
        public ICommand ReloadFunctionCommand
        {
            get
            {
                if (_ReloadFunctionCommand == null)
                {
                    _ReloadFunctionCommand = new RDelegateCommand((object p) => ReloadFunction(p), (object p) => CanReloadFunction(p));
                }

                return _ReloadFunctionCommand;
            }
        }

        /// <summary>
        /// Captures the selected function's name first, reloads every function through
        /// RBaseFunction.Reload, then selects the function of that name from the reloaded set.
        /// Assigning SelectedFunction moves the parameter subscriptions and raises the dependent
        /// notifications. Errors are shown, not rethrown.
        /// </summary>
        private void ReloadFunction(object p)
        {
            using (IRSaveProvider sp = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    string name = SelectedFunction.Name;
                    RBaseFunction.Reload();

                    SelectedFunction = RBaseFunction.GetFunction(name, true);

                    RaisePropertyChanged(() => this.SelectedFunction);
                    RaisePropertyChanged(() => this.FunctionList);
                    RaisePropertyChanged(() => this.FunctionList);
                    RaisePropertyChanged(() => this.GroupNameCollection);
                }
                catch (Exception e)
                {
                    REnvironment.Current.ShowExceptionMessage(e);
                }
            }
        }

        private bool CanReloadFunction(object p)
        {
            // Enabled only while the selected function has unsaved changes, because reloading
            // discards them.
            return SelectedFunction != null && SelectedFunction.NeedToSave;
        }
        #endregion Command

        #region Add
        /// <summary>
        /// Команда добавит новую функцию
        /// </summary>
        private ICommand _addFunctionCommand = null;

        /// <summary>
        /// Команда добавит новую функцию
        /// </summary>
        public ICommand AddFunctionCommand
        {
            get
            {
                if (_addFunctionCommand == null)
                {
                    _addFunctionCommand = new RDelegateCommand(AddFunction, CanAddFunction);
                }

                return _addFunctionCommand;
            }
        }

        /// <summary>
        /// Создаёт новую функцию и выделяет
        /// </summary>
        private void AddFunction(object p)
        {
            // A null parameter creates a blank function with default name, comment and Object
            // domain. Any other value clones the selected function: parameters and expressions are
            // copied into new objects, so editing the clone's parameters or expressions leaves the
            // original's unchanged. The name is copied as is.
            RFunctionDescription newFD = null;
            if (p == null)
            {
                newFD = new RFunctionDescription(0, "New Function", "Any Comment", RDomainPull.ObjectDomain);
            }
            else
            {//иначе клонируем выделенную функцию

                newFD = new RFunctionDescription();
                newFD.Name = SelectedFunction.Name;
                newFD.Description = SelectedFunction.Description;
                newFD.Domain = SelectedFunction.Domain;
                newFD.Flags = SelectedFunction.Flags;
                // Flags are copied on the line above this check, so the check reads the copied
                // flags.
                if (newFD.IsStandart && !REnvironment.Current.IsDeveloper)
                {//для клиентов запрещаем копировать стандарты
                    newFD.IsStandart = false;
                }
                newFD.FunctionType = SelectedFunction.FunctionType;
                newFD.GroupName = SelectedFunction.GroupName;

                foreach (INamedValueDescription VD in SelectedFunction.Parameters)
                {
                    newFD.Parameters.Add(new RVariableDescription(VD.Name, VD.Description, VD.Domain));
                }

                foreach (IExecutingExpression exec in SelectedFunction.Expressions)
                {
                    newFD.Expressions.Add(new RExecutingExpression()
                    {
                        Expression = exec.Expression,
                        IsNeedValueForEvaluate = exec.IsNeedValueForEvaluate,
                        Language = exec.Language
                    });
                }
            }

            // New marks the function as not yet stored, which drives
            // IsDeveloperAndSelectedFunctionNew. The financial tag is applied only while the
            // toolbar toggle is on.
            newFD.New = true;
            if (_showFinancial)
            {
                newFD.Tags = FunctionTags.Financial;
            }
            // The function is added to the global list before the view is refreshed, so it appears
            // in FunctionList. Selecting it last runs the full SelectedFunction setup.
            RBaseFunction.AllFunctionList.Add(newFD);
            FunctionList.Refresh();
            SelectedFunction = newFD;
        }

        private bool CanAddFunction(object p)
        {
            // A blank function can always be created; cloning needs a selected function.
            if (p == null)
            {
                return true;
            }
            return SelectedFunction != null;
        }
        #endregion Add

        #region Remove

        /// <summary>
        /// Команда удалить выделенную в данный момент функцию 
        /// </summary>
        private ICommand _removeFunctionCommand = null;

        /// <summary>
        /// Команда удалить выделенную в данный момент функцию 
        /// </summary>
        public ICommand RemoveFunctionCommand
        {
            get
            {
                if (_removeFunctionCommand == null)
                {
                    _removeFunctionCommand = new RDelegateCommand(RemoveFunction, CanRemoveFunction);
                }

                return _removeFunctionCommand;
            }
        }

        private void RemoveFunction()
        {
            // Nothing changes unless the user confirms. The delete, commit, reload and list reset
            // run only on OK.
            if (MessageBox.Show("Удалить функцию " + SelectedFunction.Name + "?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK)
            {
                using (IRSaveProvider sp = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    sp.BeginTransaction(null);//везде можно без scriptState, в формах просмотра ибо быстро храним
                    try
                    {
                        // The selection is cleared after the delete call and before commit, so the
                        // setter unsubscribes from the deleted function's parameters. The
                        // selection stays cleared even if the commit then fails.
                        SelectedFunction.Delete(sp);
                        SelectedFunction = null;
                        sp.Commit();

                        #region refresh

                        // After commit, functions are reloaded and the cached list is dropped, so
                        // the next FunctionList read builds a new collection.
                        RBaseFunction.Reload();
                        _functionList = null;
                        RaisePropertyChanged(() => this.FunctionList);
                        #endregion refresh
                    }
                    catch (Exception e)
                    {
                        sp.Rollback();
                        REnvironment.Current.ShowExceptionMessage(e);
                    }
                }
            }
        }

        private bool CanRemoveFunction()
        {
            return SelectedFunction != null;
        }
        #endregion Remove

        #region Финансовое условие

        /// <summary>
        /// Команда показать только финансовые функции
        /// </summary>
        private ICommand _showFinancialFunctionCommand = null;

        /// <summary>
        /// Команда показать только финансовые функции
        /// </summary>
        public ICommand ShowFinancialFunctionCommand
        {
            get
            {
                if (_showFinancialFunctionCommand == null)
                {
                    _showFinancialFunctionCommand = new RDelegateCommand(ShowFinancialFunction, CanShowFinancialFunction);
                }

                return _showFinancialFunctionCommand;
            }
        }

        /// <summary>
        /// Показать только финансовые функции
        /// </summary>
        bool _showFinancial = false;

        private void ShowFinancialFunction()
        {
            // Each call flips the flag. Only AddFunction reads it, to tag new functions as
            // financial.
            _showFinancial = !_showFinancial;
        }

        private bool CanShowFinancialFunction()
        {
            // Always enabled, so the toggle is available regardless of selection.
            return true;
        }

        #endregion

        #region HeplerClass


        /// <summary>
        /// Вспомогательный класс, хранящий всю необходимую информацию, необходимую для отображения
        /// </summary>
        public class FunctionTypeView
        {
            /// <summary>
            /// Имя для отображения
            /// </summary>
            private string _name;

            /// <summary>
            /// Имя для отображения
            /// </summary>
            public string Name
            {
                get
                {
                    return _name;
                }
                set
                {
                    _name = value;
                }
            }

            /// <summary>
            /// Описание параметров
            /// </summary>
            private string _paramDescription;

            /// <summary>
            /// Описание параметров
            /// </summary>
            public string ParamDescription
            {
                get
                {
                    return _paramDescription;
                }
                set
                {
                    _paramDescription = value;
                }
            }

            /// <summary>
            /// Значение, соответствующее типу <seealso cref="FunctionPresentationType"/>
            /// </summary>
            private FunctionPresentationType _type;

            /// <summary>
            /// Значение, соответствующее типу
            /// </summary>
            public FunctionPresentationType Typ
            {
                // Read-only after construction. The SelectedFunction setter matches against it,
                // and SelectedFunctionTypeView writes it into the function's FunctionType.
                get
                {
                    return _type;
                }
            }

            /// <summary>
            /// Изображение, соответствующее типу функции
            /// </summary>
            private System.Windows.Media.ImageSource _image;

            /// <summary>
            /// Изображение, соответствующее типу функции
            /// </summary>
            public System.Windows.Media.ImageSource ImageSource
            {
                get
                {
                    return _image;
                }
                set
                {
                    _image = value;
                }
            }

            /// <summary>
            /// Изображение, соответствующее типу функции
            /// </summary>
            private System.Windows.Controls.Image _im;

            /// <summary>
            /// Изображение, соответствующее типу функции
            /// </summary>
            public System.Windows.Controls.Image Image
            {
                get
                {
                    // The Image control is created on first read from the ImageSource current at
                    // that moment. A later change to ImageSource does not update an Image already
                    // created.
                    if (_im == null)
                    {
                        _im = new Image();
                        _im.Source = ImageSource;
                    }
                    return _im;
                }
            }

            /// <summary>
            /// Описание типа функции для всплывающей подсказки
            /// </summary>
            private string _description;

            /// <summary>
            /// Описание типа функции для всплывающей подсказки
            /// </summary>
            public string Description
            {
                get
                {
                    return _description;
                }
                set
                {
                    _description = value;
                }
            }

            /// <summary>
            /// Конструктор
            /// </summary>
            /// <param name="name">Имя для отображения</param>
            /// <param name="t">Значение, соответствующее типу</param>
            /// <param name="image">Изображение, соответствующее типу функции</param>
            /// <param name="description">Описание типа функции для всплывающей подсказки</param>
            /// <param name="paramD">Описание параметров</param>
            public FunctionTypeView(string name, FunctionPresentationType t, System.Windows.Media.ImageSource image, string description, string paramD)
            {
                // Stores all five values as given. Nothing is validated, so null names, images or
                // texts are kept as they are.
                _name = name;
                _type = t;
                _image = image;
                _description = description;
                _paramDescription = paramD;
            }
        }

        #endregion HeplerClass

        public EditFunctionModel(IActivity activity)
            : base(activity)
        {
            // The activity goes to the base view model. The title is the only state set here; the
            // lists and commands are created on first use.
            this.Title = "Редактирование функций";
        }
    }
}

/*
 * Wraps one argument of a formula as a view object: it holds the variable's description, its typed
 * value, the variant picked in the editor and a link to the owning RFunction. Changes to the
 * value, the description or the selection are passed up through the parent's RiseResultChanded so
 * the whole formula updates. GetExpression and GetValue turn the argument into script text for the
 * Universal, PLSQL, CSharpScript and JScript languages. GetXmlSerialaze writes the argument as an
 * XML element and XmlDeSerialaze rebuilds it, resolving names against the parent's available
 * variables and parameters. ParentFunction should be set before the members that read it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using QUARATOR.Business.Core;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Scripts;
using QUARATOR.Business.Core.Descriptors;
using QUARATOR.Business.Core.InfoBase;
using System.Xml;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;

namespace QUARATOR.TypeManager.Common
{
    /// <summary>
    /// Editor-side wrapper for one formula argument; identity comparison goes through TrueEquals,
    /// which Equals and Place both rely on.
    /// </summary>
    public class RVariable : RBaseViewObject, INamedValue
    {
        /// <summary>
        /// Для ресета визуализации UserControl FunctionInspector
        /// </summary>
        public event EventHandler DescriptionChanged;

        /// <summary>
        /// Backing field for VariableDescription; the constructor that takes a description writes
        /// it directly, so no change events fire there.
        /// </summary>
        internal IVariableDescription _variableDescription;

        /// <summary>
        /// Kind of the argument; in the code here it is set only by Empty and by XmlDeSerialaze.
        /// </summary>
        internal VariableType _variableType;

        /// <summary>
        /// Выражение которое можно всегда выполнить с применением для базы данных
        /// </summary>
        public string UniversalExperssion
        {
            get
            {
                // No bind names and no bind prefix, so a common variable without a Universal
                // realization shows its short description or its name.
                return GetExpression(null, LanguagesOfScript.Universal, false);
            }
        }

        /// <summary>
        /// Опрашивает родительский объект что произошло изменение результата
        /// это выражение или вычисление или и то и другое
        /// </summary>
        protected void RiseResultChanded()
        {
            // The parent is told first so the whole formula's result is refreshed, then this
            // argument's own expression text is re-published.
            if (_parentFunction != null)
                _parentFunction.RiseResultChanded();
            RaisePropertyChanged(() => UniversalExperssion);
        }


        /// <summary>
        /// <see cref="IVariableDescription.Name"/>
        /// </summary>	
        public virtual string Name
        {
            get
            {
                return ((IName)VariableDescription).Name;
            }

            // Assignments are ignored; the name always comes from VariableDescription.
            set { }
        }

        /// <summary>
        /// <see cref="IVariableDescription.Description"/>
        /// </summary>
        public string Description
        {
            get { return VariableDescription.Description; }
        }

        /// <summary>
        /// Определяет к какому типу данных относится объект
        /// </summary>
        public IDomain Domain
        {
            get { return VariableDescription.Domain; }
        }

        /// <summary>
        /// Основные свойства переменной Имя, Описание, Домен
        /// </summary>
        public IVariableDescription VariableDescription
        {
            get
            {
                return _variableDescription;
            }
            set
            {
                // Reference comparison: assigning the same description object again raises no
                // events and does not revalidate.
                if (_variableDescription != value)
                {
                    _variableDescription = value;
                    // Revalidates before notifying, so listeners see the error state that matches
                    // the new description's name.
                    base.ValidateProp();
                    if (DescriptionChanged != null)
                        DescriptionChanged(this, EventArgs.Empty);
                    // SelectedVariant is re-published too, because its getter falls back to the
                    // description when nothing is selected.
                    NotifyPropertyChanged(() => SelectedVariant);
                    NotifyPropertyChanged(() => VariableDescription);
                    NotifyPropertyChanged(() => Description);
                    NotifyPropertyChanged(() => Name);
                    RaisePropertyChanged(() => UniversalExperssion);
                }
            }
        }

        /// <summary>
        /// <see cref="VariableType"/>   
        /// </summary>	
        public VariableType VariableType
        {
            get { return _variableType; }
        }
        RFunction _parentFunction;
        /// <summary>
        /// <see cref="RFunction"/>   
        /// </summary>	
        public RFunction ParentFunction
        {
            get { return _parentFunction; }
            set
            {
                // Changing the parent clears the cached list of available values, since that list
                // is built by the parent; it is rebuilt on the next AvaiableVals read.
                _parentFunction = value;
                _avaiableValues = null;
                if (_parentFunction != null)
                    _parentFunction.RiseResultChanded();
                NotifyPropertyChanged(() => AvaiableVals);

            }
        }

        bool _selectedVariantChangingEnded;

        /// <summary>
        /// Выбран вариант в поле
        /// </summary>
        public bool SelectedVariantChangingEnded
        {
            get { return _selectedVariantChangingEnded; }
            set
            {
                _selectedVariantChangingEnded = value;
                NotifyPropertyChanged(() => SelectedVariantChangingEnded);
                // Resetting the flag to false is treated as the end of an edit and pushes a result
                // change up to the parent.
                if (_selectedVariantChangingEnded == false)
                {
                    RiseResultChanded();
                }
            }
        }
        /// <summary>
        /// Выбранное значение переменной может быть
        /// Значением переменной <see cref="Value" />
        /// Константой <see cref="RConstant" />
        /// </summary>
        internal object _selectedVariant;

        /// <summary>
        /// Доступные значения переменной <see cref="AvaiableVals"/>
        /// </summary>
        internal List<object> _avaiableValues;

        /// <summary>
        /// Lazily defaults to VariableDescription. A new non-null value is applied to the formula
        /// only while SelectedVariantChangingEnded is true; in every path the setter ends by
        /// clearing that flag, which raises RiseResultChanded.
        /// </summary>
        public object SelectedVariant
        {
            get
            {

                if (_selectedVariant == null)
                {
                    // With nothing selected, the variable's own description serves as the shown
                    // selection, so the getter never returns null once a description exists.
                    _selectedVariant = VariableDescription;
                    NotifyPropertyChanged("SelectedVariant");
                }
                return _selectedVariant;
            }

            set
            {
                if (_selectedVariant != value)
                {
                    _selectedVariant = value;

                    // A null value, or a change made before the editor signals that choosing
                    // ended, is only stored and announced, not applied.
                    if (_selectedVariant != null && SelectedVariantChangingEnded)
                    {
                        // Applying replaces this argument in the parent, so after this call the
                        // parent holds a new object and this instance is no longer its argument.
                        SetSelectVariant(_selectedVariant);
                    }
                    else
                    {
                        SelectedVariantChangingEnded = false;
                        NotifyPropertyChanged("SelectedVariant");
                        return;
                    }
                }

                // Reached when the same value is assigned again or after a variant was applied;
                // both cases still reset the flag and notify.
                SelectedVariantChangingEnded = false;
                NotifyPropertyChanged("SelectedVariant");
            }
        }

        /// <summary>
        /// Chooses a new argument object from the kind of the selected item and puts it in this
        /// argument's slot of the parent. Checks run in the order function, constant, variable,
        /// named value, and the first that matches wins.
        /// </summary>
        public void SetSelectVariant(object selectedVariant)
        {
            IFunctionDescription selectedFunction = selectedVariant as IFunctionDescription;
            if (selectedFunction != null)
            {
                RFunction f;
                f = RFunction.CreateFunction(selectedFunction);
                // The new function starts with the picked description as its selection, so its
                // getter does not fall back to a default.
                f._selectedVariant = selectedFunction;
                if (ParentFunction != null)
                    ParentFunction.ReplaceArg(f, Place, false);
                
                return;
      
            }

            RConstantDescription selectedConstant = selectedVariant as RConstantDescription;
            if (selectedConstant != null)
            {
                RConstant rc = new RConstant(selectedConstant);
                if (ParentFunction != null)
                    ParentFunction.ReplaceArg(rc, Place, false);
                return;
                
            }
            IVariableDescription selectedVar = selectedVariant as IVariableDescription;
            if (selectedVar != null)
            {
                RVariable rv = new RVariable(selectedVar);
                if (ParentFunction != null)
                {
                    ParentFunction.ReplaceArg(rv, Place, false);
                    // Set after ReplaceArg, so the new variable's selection is stored once it sits
                    // in the parent.
                    rv._selectedVariant = selectedVar;
                }
                return;
            }

            INamedValue selectedValueVar = selectedVariant as INamedValue;
            if (selectedValueVar != null)
            {
                // A named value becomes an RPossibleValue typed by the parent's parameter at this
                // position, carrying the raw value and the original item.
                IVariableDescription varDesc = this.ParentFunction.GetParameter(Place);
                RPossibleValue rv = new RPossibleValue(varDesc, selectedValueVar.Value, ParentFunction, selectedValueVar);
                ParentFunction.ReplaceArg(rv, Place, false);
                return;
            }
        }

        /// <summary>
        /// Может задать константу своими руками
        /// </summary>
        public bool CanUserInput
        {
            get
            {
                // Reads the parameter declared at this argument's position in the parent, not this
                // variable's own domain.
                return ParentFunction.GetParameter(this.Place).Domain.HasPossibleValues;
            }
        }

        /// <summary>
        /// Потенциально возможные значения по домену Функции или Переменной
        /// </summary>
        public List<object> AvaiableVals
        {
            get
            {
                ThreadStart ts = null;
                // The list is fetched from the parent once and cached until ParentFunction changes
                // or ResetAvaiableVals runs.
                if (_avaiableValues == null && ParentFunction != null)
                {

                   
                    _avaiableValues = ParentFunction.GetArgumentAvailable(this);
                    // Grouping uses a WPF collection view, so it runs directly when there is no
                    // application or when already on the UI thread, and otherwise is marshalled
                    // synchronously to the dispatcher.
                    if (System.Windows.Application.Current == null || System.Windows.Application.Current.Dispatcher.CheckAccess())
                    {
                        addGroup();
                    }
                    else
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, ts = () =>
                        {
                            addGroup();
                        });
                    }

                }
                return _avaiableValues;
            }
        }

        /// <summary>
        /// Sets the default collection view of the cached list to group by the items' GroupName
        /// property; any old grouping is removed first.
        /// </summary>
        private void addGroup()
        {
            ICollectionView cvs = CollectionViewSource.GetDefaultView(_avaiableValues);
            cvs.GroupDescriptions.Clear();
            // Large lists stay flat: with 999 items grouping is added, with 1000 or more it is
            // not.
            if (_avaiableValues.Count < 1000)
                cvs.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
        }

        /// <summary>
        /// Clears the cached values and the selection; because SelectedVariant is set to null, the
        /// next read of it falls back to the description again.
        /// </summary>
        internal void ResetAvaiableVals()
        {
            _avaiableValues = null;
            _nulled = true;
            // Setting null goes through the setter, which clears SelectedVariantChangingEnded and
            // so also notifies the parent of a result change.
            SelectedVariant = null;
            NotifyPropertyChanged("AvaiableVals");
        }

        /// <summary>
        /// Overridable hook; here it only resets the available values.
        /// </summary>
        internal virtual void ResetAvaiableVariables()
        {
            ResetAvaiableVals();
        }
        /// <summary>
        /// Позиция в списке аргументов
        /// </summary>
        public int Place
        {
            // Index of this argument in the parent's Arguments, found with TrueEquals. Without a
            // parent it is 0; if no argument matches, the loop ends and the count of arguments is
            // returned.
            get
            {
                int pl = 0;
                if (ParentFunction != null)
                {
                    foreach (RVariable item in ParentFunction.Arguments)
                    {
                        if (item.TrueEquals(this))
                            break;
                        pl++;
                    }
                }
                return pl;
            }

        }

        object _model;

        /// <summary>
        /// URModel это обьект при визуализации, 
        /// это конфекст в котором выполняется текущий сценарий расчета
        /// может быть null
        /// </summary>
        public object Model
        {
            get
            {
                // Inherits the parent's model on first read and keeps it, so a later change of the
                // parent's model is not picked up once this field is set.
                if (_model == null && ParentFunction != null)
                {
                    Model = ParentFunction.Model;
                }
                return _model;
            }
            set { _model = value; }
        }

        private object _value;

        bool _nulled;

        /// <summary>
        /// <see cref="Value"/>		
        /// </summary>
        public object Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Conversion to the domain type happens first, so the notifications and the
                // parent's refresh see the converted value.
                TrySetValue(value);

                NotifyPropertyChanged(() => Value);

                RaisePropertyChanged(() => UniversalExperssion);

                if (_parentFunction != null)
                    _parentFunction.RiseResultChanded();
            }
        }


        /// <summary>
        /// Converts the input to the CLR type of the variable's domain and records or clears a
        /// validation error under the key VarValue/setValue.
        /// </summary>
        private void TrySetValue(object inpValue)
        {
            object val = null;
            // A named value is unwrapped, so the stored value is its Value and not the wrapper.
            INamedValue nam = inpValue as INamedValue;
            if (nam != null)
            {
                val = nam.Value;
            }
            else
            {
                val = inpValue;
            }
            try
            {

                // Null and any value whose text is empty both store null, whatever the domain.
                if (val == null || (val.ToString()) == string.Empty)
                {
                    _value = null;
                }
                else if (VariableDescription.Domain.IsNumber)
                {
                    // Numbers are kept as decimal; for example the text "12.5" becomes 12.5m,
                    // under the current culture's rules.
                    _value = System.Convert.ToDecimal(val);
                }
                else if (VariableDescription.Domain.IsString)
                {
                    _value = System.Convert.ToString(val);
                }
                else if (VariableDescription.Domain.IsDate)
                {
                    _value = System.Convert.ToDateTime(val);
                }
                else if (VariableDescription.Domain.IsBoolean)
                {
                    _value = System.Convert.ToBoolean(val);
                }
                // Reached only when no conversion threw, so a previous conversion error is
                // cleared.
                RemoveError("VarValue", "setValue");
            }
            catch
            {
                // On failure the raw value is kept: assigning "abc" to a number variable stores
                // the string "abc" and leaves an error naming the variable, its domain and the
                // value.
                AddError("VarValue", "setValue", true, String.Format("Ошибка установки значения переменной {0}\n тип {1}\n попытка присвоить значение='{2}'", Name, VariableDescription.Domain.Name, val));
                _value = val;
            }
        }


        #region Конструкторы       

        public RVariable()
            : base()
        {
        }

        /// <summary>
        /// Stores the description without the property setter, so DescriptionChanged and property
        /// notifications are not raised while constructing.
        /// </summary>
        public RVariable(IVariableDescription variableDescription)
            : base()
        {
            _variableDescription = variableDescription;
            ValidateProp();
        }

        public RVariable(string name, string discription, IDomain domain)
        {
            // Goes through the property setter, so validation and notifications run for the new
            // description.
            VariableDescription = new RVariableDescription(name, discription, domain);
            ValidateProp();
        }

        /// <summary>
        /// Создает пустую переменную заданного Домена 
        /// НЕ НАЗНАЧЕННЫЙ СИГНАЛЬНЫЙ ЭЛЕМЕНТ               
        /// </summary>                     
        public static RVariable Empty(IDomain domain)
        {
            // The name "Empty" is what ValidateProp checks, so such a variable is created with a
            // validation error until it is replaced; for a domain named X the description reads
            // "Empty (X)".
            var v = new RVariable("Empty", "Empty (" + domain.Name + ")", domain);
            v._variableType = VariableType.Empty;
            return v;
        }

        #endregion


        #region Методы

        /// <summary>
        /// Значение переменной имя по умолчанию
        /// </summary>
        public override string ToString()
        {
            return "Var " + base.ToString();
        }

        public override bool Equals(object obj)
        {
            return TrueEquals(obj);
        }

        /// <summary>
        /// Builds the script text of this argument for a language. With bind set, bind names get a
        /// ":" prefix. A realization of the description for the language is preferred; otherwise a
        /// common variable uses its name or short description and other kinds use the formatted
        /// value from GetValue.
        /// </summary>
        public virtual string GetExpression(Dictionary<string, IVariableDescription> usingVarBindNames, LanguagesOfScript lang, bool bind)
        {
            string pref = string.Empty;
            if (bind)
                pref = ":";
            // In Universal the description replaces the name when it is not blank and shorter than
            // 50 characters: a 49-character description is used, a 50-character one falls back to
            // the name.
            string Exp = (lang == LanguagesOfScript.Universal && !string.IsNullOrWhiteSpace(Description) && Description.Length < 50) ? Description : Name;

            string ExpUseVal = null;

            // When a realization exists it supplies both the displayed text and the value text, so
            // GetValue is not called.
            var expr = VariableDescription.Expressions.FindRealization(lang);
            if (expr != null)
            {
                Exp = expr.Expression;
                ExpUseVal = expr.Expression;
            }
            else { ExpUseVal = GetValue(lang); }

            // По умолчанию  показываем по описанию
            if (this.VariableType == VariableType.PossibleValue
                && Value != null)
            {
                // сделано чтобы было отличие                                
                // возможных переменных и переменных
                // от переменных маленькая разница 
                // но она важна для определенных кусков
                return ExpUseVal;
            }

            // Common and empty variables are written as names, bind names or realizations, not as
            // their values.
            if (this.VariableType == VariableType.CommonVariable ||
                this.VariableType == VariableType.Empty)
            {

                // Если хороший скрипт то показываем все как есть
                if ((expr != null))
                {
                    var expEx = (expr.Expression);
                    // Only the first bind entry whose description equals this variable's
                    // description is used.
                    if (usingVarBindNames != null && expr.Expression != null)
                    {
                        foreach (var item in usingVarBindNames)
                        {
                            if (item.Value.Equals(VariableDescription))
                            {
                                // Replaces each standalone "var" token, with an optional leading
                                // "$" and trailing ";", by the bind name: with key P1 and bind
                                // set, "$var + 1" becomes ":P1 + 1". Letters or digits touching
                                // the token block the match.
                                expEx = Regex.Replace(expEx, @"(?<!\w)\$?var;?(?!\w)", pref + item.Key);
                                return expEx;
                            }
                        }

                    }
                    return expEx;
                }



                //Get variable name using Description by default
                //   Check if format needed
                //   Do format
                if (lang == LanguagesOfScript.PLSQL)
                {
                    // In PLSQL without a realization, a matching bind name wins over the name or
                    // description; for key P1 and bind set the result is ":P1".
                    if (usingVarBindNames != null)
                    {
                        foreach (var item in usingVarBindNames)
                        {
                            if (item.Value.Equals(VariableDescription))
                                return string.Format("{1}{0}", item.Key, pref);
                        }
                    }

                    return string.Format("{1}{0}", Exp, pref);
                }
                else
                {
                    return Exp;
                }
            }

            // Constants, enums and any other kinds all return the realization or the formatted
            // value.
            if (this.VariableType == VariableType.Constant)
            {
                return ExpUseVal;
            }

            if (this.VariableType == VariableType.REnum)
            {
                return ExpUseVal; // REnum enumerable enum type
            }

            return ExpUseVal;
        }

        /// <summary>
        /// <see cref="Business.TypeManager.Scripts.IScriptDescription"/>
        /// </summary>          
        public string GetValue(LanguagesOfScript lang)
        {
            // Formats the current value as a literal of the given language according to the
            // domain. A null value gives "null", except in boolean domains, which give "False".
            string value = null;
            if (Value != null)
            {
                if (Domain.IsNumber)
                {
                    // The format keeps only the integer part, rounded: 12.6 gives "13", and 0
                    // gives an empty string, which is replaced by "0".
                    value = string.Format("{0:#########}", Value);
                    if (string.IsNullOrEmpty(value))
                        value = "0";
                }
                else if (Domain.IsString)
                {
                    value = SetDefaultStringVal(lang, Value.ToString());
                }
                else if (Domain.IsDate)
                {
                    value = SetDefaultDateVal(lang, Value.ToString());
                }
                else if (Domain.IsBoolean)
                {
                    value = SetDefaultBooleanVal(lang);
                }
                else
                {
                    // Only number, string, date and boolean domains can be formatted; any other
                    // domain with a value throws.
                    throw new NotImplementedException(String.Format("Не поддерживается {0}", Domain));
                }
            }
            else if (Domain.IsBoolean)
            {
                value = SetDefaultBooleanVal(lang);

            }
            else { value = "null"; }
            // A last guard so the method never returns null; it then falls back to the value's
            // plain text or "null".
            if (value == null) { value = Value != null ? Value.ToString() : "null"; }
            return value;
        }

        /// <summary>
        /// Gives "True" or "False" for a bool value in every language; a value that is not a bool,
        /// including null, gives "False".
        /// </summary>
        private string SetDefaultBooleanVal(LanguagesOfScript lang)
        {
            string value = string.Empty;
            if (Value is bool)
            {
                switch (lang)
                {
                    case LanguagesOfScript.CSharpScript:
                    case LanguagesOfScript.JScript:
                    case LanguagesOfScript.Universal:
                        {
                            // For a bool, ToString yields "True" or "False", the same text the
                            // default branch writes.
                            value = Value.ToString();
                            break;
                        }
                    default:
                        {
                            if ((bool)Value)
                                value = "True";
                            else
                                value = "False";
                            break;
                        }
                }
            }
            else
            {
                value = "False";
            }
            return value;
        }

        /// <summary>
        /// Formats a DateTime value as a date literal; a value that is not a DateTime is returned
        /// as passed in, already turned into text by the caller.
        /// </summary>
        private string SetDefaultDateVal(LanguagesOfScript lang, string val)
        {

            if (Value is DateTime)
            {
                string frt;
                DateTime dt = (DateTime)Value;
                // A value at exact midnight is written without a time, any other value with hours,
                // minutes and seconds.
                if (dt.Minute == 0 && dt.Hour == 0 && dt.Second == 0)
                { frt = "dd.MM.yyyy"; }
                else { frt = "dd.MM.yyyy: HH mm ss"; }

                string dat = string.Format("{0:" + frt + "}", Value);
                switch (lang)
                {
                    case LanguagesOfScript.PLSQL:
                        {
                            // The same format is passed to to_Date as the mask, with Oracle's HH24 and mi
                            // for the hour and the minutes.
                            val = string.Format("to_Date('{0}','{1}')", dat, frt.Replace("HH", "HH24").Replace("mm", "mi"));
                            break;
                        }
                    case LanguagesOfScript.CSharpScript:
                    case LanguagesOfScript.Universal:
                        {
                            // CSharpScript and Universal get the formatted date text in double
                            // quotes.
                            val = "\"" + dat + "\"";
                            break;
                        }
                    case LanguagesOfScript.JScript:
                        // JScript keeps the text passed in, which is the value's default ToString,
                        // not the dotted format above.
                        break;
                    // Languages without a case here throw rather than emit an unquoted date.
                    default: throw new NotImplementedException(string.Format("язык '{0}' не поддерживается", lang));

                }
            }

            return val;
        }

        /// <summary>
        /// Quotes a string for the target language; unknown languages throw.
        /// </summary>
        private static string SetDefaultStringVal(LanguagesOfScript lang, string val)
        {

            switch (lang)
            {
                case LanguagesOfScript.CSharpScript:
                case LanguagesOfScript.JScript:
                    {
                        // Backslashes are doubled before quotes are escaped, so the text a"b\c
                        // becomes "a\"b\\c".
                        val = string.Format("\"{0}\"", val.Replace("\\", "\\\\").Replace("\"", "\\\""));
                        break;
                    }
                // The universal form is stored as a condition's text and ParseManager reads the
                // text between the quotes back as it is, so nothing is escaped here.
                case LanguagesOfScript.Universal:
                    {
                        val = string.Format("\"{0}\"", val);
                        break;
                    }
                case LanguagesOfScript.PLSQL:
                    {
                        // Single quotes are doubled for SQL, so it's becomes 'it''s'.
                        val = val.Replace("'", "''");
                        val = string.Format("'{0}'", val);
                        break;
                    }
                default: throw new NotImplementedException(string.Format("язык '{0}' не поддерживается", lang));
            }

            return val;
        }

        /// <summary>
        /// <see cref="IXmlSerialaze"/>
        /// Информация о формуле позволяет полностью перестроить формулу при считывании из XML
        /// </summary>		
        public virtual StringBuilder GetXmlSerialaze()
        {
            // Writes a self-closing RVariable element whose attributes come from GetAttr, which
            // subclasses may override.
            StringBuilder sb = new StringBuilder(100);
            sb.AppendLine("<RVariable ");
            sb.Append(GetAttr());
            sb.Append(" />");
            return sb;
        }
        protected virtual StringBuilder GetAttr()
        {
            StringBuilder sb = new StringBuilder(100);
            // A null value is written as an empty Value attribute.
            var val = Value?? String.Empty;
          
            // Each text attribute is escaped with SecurityElement.Escape so quotes and angle
            // brackets stay valid XML; Place is computed from the parent at write time.
            sb.Append(
               string.Format("Name=\"{0}\"  Value=\"{1}\" Domain=\"{2}\" Place=\"{3}\" Type=\"{4}\"  ",
               SecurityElement.Escape(Name),
               SecurityElement.Escape(val.ToString()),
               SecurityElement.Escape(VariableDescription.Domain.Name),
               Place, this.VariableType));

            return sb;
        }
        /// <summary>
        /// <see cref="IXmlSerialaze"/>
        /// </summary>		
        internal virtual void XmlDeSerialaze(XmlNode node, RFunction parentFunction)
        {
            // The parent is assigned first because every branch below reads parameters or
            // available variables from it.
            this.ParentFunction = parentFunction;
            string name = node.Attributes["Name"].Value;
            string domName = node.Attributes["Domain"].Value;

            _variableType = GetTypeFromXML(node);

            // Common variables are matched by name against the parent's available variables; a
            // missing one is built from the node, added to that list so later lookups find it, and
            // reported to the protocol without stopping.
            if (_variableType == VariableType.CommonVariable)
            {

                if (ParentFunction.AvailableVariables == null)
                {
                    ParentFunction.AvailableVariables = new List<IVariableDescription>();
                }

                var desc = ParentFunction.AvailableVariables.FindByName(name);
                if (desc != null)
                {
                    this.VariableDescription = desc;
                }
                else

                {
                    RVariableDescription varDesc = new RVariableDescription(node);
                    this.VariableDescription = varDesc;
                    ParentFunction.AvailableVariables.Add(varDesc);
                    REnvironment.Current.Protocol.PutExceptionMessage(new Exception(String.Format("В списке доступных переменных не найдена '{0}'", name)));
                }
            }
            else
            {
                // Constants and empty variables take their domain from the parent's parameter at
                // the stored position, not from the Domain attribute.
                int pl = System.Convert.ToInt32(node.Attributes["Place"].Value);
                IDomain domain = ParentFunction.GetParameter(pl).Domain;
                if (_variableType == VariableType.Constant)
                {
                    string descriptions = node.Attributes["Description"].Value;
                    RConstantDescription cnsDesc = new RConstantDescription(name, descriptions, domain);
                    this.VariableDescription = cnsDesc;
                    // Assigned through the Value setter, so the attribute text is converted to the
                    // domain type and a conversion error is recorded if it fails.
                    this.Value = node.Attributes["Value"].Value;


                }
                else if (VariableType == VariableType.Empty)
                {
                    // The description becomes "Empty" and the stored name is kept, so ValidateProp
                    // flags it only when that name is "Empty".
                    RVariableDescription varDesc = new RVariableDescription(name, "Empty", domain);
                    this.VariableDescription = varDesc;

                }
                else
                {
                    // Function kinds and any other types are not handled by this class and abort
                    // reading.
                    throw new Exception(String.Format("Не могу обработать тип '{0}'  переменная '{1}' ", _variableType, name));

                }
            }
        }

        /// <summary>
        /// Reads the Type attribute and parses it as a VariableType, mapping ComparableFunction to
        /// OperatorFunction and OtherFunction to CommonFunction before parsing.
        /// </summary>
        protected static VariableType GetTypeFromXML(XmlNode node)
        {
            string variableType = node.Attributes["Type"].Value;
            VariableType vt;
            string vts = variableType;
            //Convety old name to new
            switch (variableType)
            {
                case "ComparableFunction":
                    vts = "OperatorFunction";
                    break;
                case "OtherFunction":
                    vts = "CommonFunction";
                    break;
                default: break;

            }

            // Enum.TryParse is case-sensitive here, so "commonvariable" is rejected and the error
            // message shows the original attribute text.
            if (Enum.TryParse<VariableType>(vts, out vt)) { return vt; }
            else throw new Exception(String.Format("Ошибка установки типа переменной не разобран ValidationType='{0}'", variableType));
        }

        public override bool OldValidate()
        {
            // Refreshes this class's own errors before the base check runs, so the base result
            // includes them.
            ValidateProp();
            return base.OldValidate();
        }

        /// <summary>
        /// Adds or removes the SelectedVariant/Empty error depending on whether the description's
        /// name is exactly "Empty", the name Empty gives its placeholder variables.
        /// </summary>
        public override void ValidateProp()
        {
            if (_variableDescription.Name == "Empty")
            {
                AddError("SelectedVariant", "Empty", true, "Не установлена переменная " + this.Description);
            }
            else
            {
                RemoveError("SelectedVariant", "Empty");
            }

        }
        #endregion


    }
}

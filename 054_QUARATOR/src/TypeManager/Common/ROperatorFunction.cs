/*
 * Specializes RFunction for two-operand comparisons, where the second operand's allowed kinds are
 * derived from the first. Those kinds are variables comparable with it, its possible values or a
 * constant of its domain, and comparable functions. Assigning FirstArg always resets SecondArg to
 * a new empty placeholder, so the first operand must be set before the second. A constant given as
 * the second operand is swapped for the first operand's matching possible value when one exists.
 * Replacement also accepts date text for date operands and number constants for number-family
 * operands, and expression output fills a per-language template with the operands when one exists.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using System.Text.RegularExpressions;

namespace QUARATOR.TypeManager.Common
{
    /// <summary>
    /// Для реализации таких функций как >,<,>,<= и =
    /// </summary>
    [System.Diagnostics.DebuggerDisplay(@"ROperatorFunction ( {FirstArg}  «{Name}» {SecondArg} ) ")]
    public class ROperatorFunction : RFunction
    {
        #region Свойства



        /// <summary>
        /// Reading returns null while there are no arguments. Writing either overwrites slot 0 or
        /// appends when the list is empty.
        /// </summary>
        public RVariable FirstArg
        {
            get
            {
                if (Arguments.Count > 0)
                {
                    return Arguments[0];
                }
                return null;
            }
            set
            {
                if (Arguments.Count > 0)
                {
                    Arguments[0] = value;
                }
                else
                {
                    Arguments.Add(value);
                }
                // Any change of the first operand discards the second: comparability depends on
                // the first, so the second becomes an object-domain empty bound to this function
                // with its offered values reset.
                RVariable secondArgDefault = RVariable.Empty(RDomainPull.ObjectDomain);
                secondArgDefault.ParentFunction = this;
                secondArgDefault.ResetAvaiableVals();
                SecondArg = secondArgDefault;
                NotifyPropertyChanged("FirstArg");
            }
        }

        public RVariable SecondArg
        {
            get
            {
                if (Arguments.Count > 1)
                {
                    return Arguments[1];
                }
                return null;
            }
            set
            {
                // The constant-to-possible-value swap reads FirstArg, so it needs a first operand.
                // With no arguments at all, this setter throws.
                TryChangeConctantToPossibleValue(ref value);
                if (Arguments.Count > 1)
                {
                    Arguments[1] = value;
                }
                else if (Arguments.Count == 1)
                {
                    Arguments.Add(value);
                }
                else
                {
                    throw new Exception("Сначала нужно установить первый аргумент");
                }
                NotifyPropertyChanged("SecondArg");
            }
        }

        /// <summary>
        /// Если переменная является константой и данная константа имеет такойже вид как одно из возможных
        /// значений переменной FirstArg - то меняем константу на Posibble_value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool TryChangeConctantToPossibleValue(ref RVariable value)
        {
            // Returns true when no swap is needed (not a constant, or the first operand has no
            // possible values) or when a match is found. It returns false only for a constant that
            // matches none of them. Values are compared as strings, so constant 5 matches possible
            // value "5" and becomes an RPossibleValue bound to the first operand's description.
            bool result = true;
            if (value is RConstant && FirstArg.VariableDescription.HasPossibleValues)
            {
                result = false;
                foreach (INamedValue pvv in FirstArg.VariableDescription.PossibleValues)
                {
                    if (pvv.Value.ToString() == ((RConstant)value).Value.ToString())
                    {
                        RPossibleValue pval = new RPossibleValue(FirstArg.VariableDescription, ((RConstant)value).Value, this, pvv);
                        value = pval;
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        private List<Object> _avaiableSecondArgs = null;
        /// <summary>
        /// Доступные варианты второго параметра.
        /// </summary>
        public List<Object> AvaiableSecondArgs
        {
            get
            {
                // Rebuilt on every read, so the list always reflects the current first operand.
                _avaiableSecondArgs = new List<Object> ();
                if ( AvailableVariables != null)
                {
                    int i = 0;
                     foreach (IVariableDescription varD in AvailableVariables)
                    {
                        try
                        {
                            // Skips the first operand itself by name. An exception from
                            // IsComparableWith is logged to the protocol, and only that candidate
                            // is skipped.
                            if (FirstArg.Name != varD.Name && FirstArg.VariableDescription.IsComparableWith(varD))
                            {
                                    _avaiableSecondArgs.Add(varD);
                            }
                        }
                        catch (Exception exp)
                        {
                            REnvironment.Current.Protocol.PutExceptionMessage( new Exception("Ошибка IsComparableWith " + varD.Name,exp));
                        }
                        
                        i++;
                    }
                }

                if (Arguments.Count > 0 && Arguments[0].VariableDescription != null)
                {
                    
                   

                    // Possible values are appended when the first operand has them. Otherwise a
                    // constant of parameter 1's domain is put at the front; through GetParameter
                    // that is the first operand's own domain.
                    if (FirstArg.VariableDescription.HasPossibleValues)
                    {
                        _avaiableSecondArgs.AddRange(FirstArg.VariableDescription.PossibleValues);
                    }
                    else
                    {
                         IDomain domain = GetParameter(1).Domain;
                        _avaiableSecondArgs.Insert(0,
                         new RConstantDescription(domain.Name, "Константа ",
                                                                     domain));
                    }
                }
                // Comparable functions come last. The resulting order is variables, then possible
                // values (or the constant at the front), then functions.
                if (AvailableFunctions != null)
                {
                    foreach (IFunctionDescription funD in AvailableFunctions)
                    {
                        if (FirstArg.VariableDescription.IsComparableWith(funD))
                        {
                            _avaiableSecondArgs.Add(funD);
                        }
                    }        
                }
 
              return  _avaiableSecondArgs ;
            }
        }


        #endregion

        #region конструкторы

        public ROperatorFunction()
        {
            _variableType = VariableType.OperatorFunction;
        }

        public ROperatorFunction(IFunctionDescription variableDescription)
            : base(variableDescription)
        {
            // The base constructor has already created the placeholder arguments by the time a
            // non-Comparable description is rejected here.
            if (variableDescription.FunctionType != FunctionPresentationType.Comparable)
            {
                throw new Exception("ДОПУСТИМЫЙ FunctionType=Comparable ПЕРЕДАН-> " + variableDescription.FunctionType);
            }
        }

        #endregion

        #region функции взаимодействия



        /// <summary>
        /// FirstArg and SecondArg are views over Arguments, so any collection change also notifies
        /// both of them.
        /// </summary>
        internal override void OnArgumentsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.OnArgumentsChanged(sender, e);
            NotifyPropertyChanged("FirstArg");
            NotifyPropertyChanged("SecondArg");
        }

        /// <summary>
        /// A change under this function may change the first operand, so the second operand's
        /// offered values are recomputed.
        /// </summary>
        internal override void OnVariableChanged(object sender, EventArgs e)
        {
            base.OnVariableChanged(sender, e);
            if (SecondArg != null)
            {

                SecondArg.ResetAvaiableVals();
            }
           
        }

        #endregion

        public override List<Object> GetArgumentAvailable(RVariable var)
        {
            // Only the second slot is narrowed to values compatible with the first operand. The
            // other slots get the base list.
            if (var.Place == 1)
            {
                return AvaiableSecondArgs;
            }
            return base.GetArgumentAvailable(var);
        }
        /// <summary>
        /// Формат печати "($ FirstArg «VariableDescription.Name-> SecondArg )
        /// </summary>
        public override string GetExpression(Dictionary<string, IVariableDescription> usingVarBindNames, LanguagesOfScript lang, bool bind)
        {
            StringBuilder res = new StringBuilder(100);

           
          // The parsable name is used only by the fallback branch. A missing description yields a
          // null expression.
          string front = CommonExt.GetParsableFunctionName( Name);
          if (VariableDescription == null)
          {
              return null;
          }
          // Template path: each declared parameter name inside the realization text is replaced by
          // its argument's expression. For example, template "$a > $b;" with parameters a and b
          // and arguments X and Y gives "X > Y". The loop indexes Arguments by parameter position,
          // so it needs at least as many arguments as parameters.
          var expr = VariableDescription.Expressions.FindRealization(lang);
            if (expr != null && !String.IsNullOrWhiteSpace(expr.Expression))
            {
                res.Append(expr.Expression);

                for (int i = 0; i < FunctionDescription.Parameters.Count; i++)
                {
                    RVariable v = Arguments[i];
                    var param = FunctionDescription.Parameters[i];
                    string _e = v.GetExpression(usingVarBindNames, lang, bind);
                    //заменяем $ потому что в регулярках это синтаксичиский знак
                    bool _retDollarAfter = false;
                    // In a Regex.Replace replacement string "$" starts a substitution. Argument
                    // text containing "$" is therefore masked with a placeholder character during
                    // the replace and restored afterwards.
                    if (_e.Contains("$"))
                    {
                        _e = _e.Replace("$", Convert.ToChar(1039).ToString());
                        _retDollarAfter = true;
                    }
                    // The pattern matches the name as a whole word, with an optional leading "$"
                    // and an optional trailing ";", so a parameter "a" does not touch "ab" or
                    // "xa".
                    res = new StringBuilder(Regex.Replace(res.ToString(), @"(?<!\w)\$?" + param.Name + ";?(?!\\w)", _e));
                    if (_retDollarAfter)
                    {
                        res = res.Replace(Convert.ToChar(1039).ToString(), "$");
                    }
                }
            }
            else
            {
                // Without a usable template, the arguments are rendered infix with the operator
                // between them, as RFunction does.
                res.Append("(");
                int i = 0;
                foreach (RVariable v in Arguments)
                {
                    res.Append(" ");
                    res.Append(v.GetExpression(usingVarBindNames, lang, bind));
                    res.Append(' ');
                    if (i < Arguments.Count - 1)
                    {
                        res.Append(front);
                        res.Append(" ");
                    }
                    i++;
                }

                res.Append(")");
            }
            return res.ToString();

        }

        /// <summary>
        /// The second operand is typed by the first: parameter 1 is the first operand's current
        /// description, not a declared parameter. Any place above 1 throws.
        /// </summary>
        public override IVariableDescription GetParameter(int place)
        {
            if (place == 0)
            {
                return base.GetParameter(place);
            }
            else if (place == 1)
            {
                return FirstArg.VariableDescription;

            }
            else
            {
                throw new Exception(String.Format("В функции всего 2 аргумента откуда взялось {0} ?",place));
            }
            
        }

        public override bool CanAddArg(IVariableDescription variableD)
        {
            // Adding is allowed only while there are fewer arguments than declared parameters. The
            // first can be anything, and the second must be comparable with the first.
            if (FunctionDescription!=null && FunctionDescription.Parameters != null && Arguments.Count < FunctionDescription.Parameters.Count  )
            {

                if (Arguments.Count == 0)
                {
                    return true;
                }
                if ((Arguments.Count == 1) && FirstArg.VariableDescription.IsComparableWith(variableD))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Insertion is always refused because both positions are fixed. Use ReplaceArg instead.
        /// </summary>
        public override bool CanInsertArg(IVariableDescription variableD, int place)
        {
            return false;
        }
        public override bool CanReplaceArg(RVariable variable, int place, out string refusal)
        {
            // When the base check fails, only a constant in the second slot is reconsidered. Date
            // text is accepted when it parses as a date for a date operand. A number constant is
            // accepted for a number-family operand when the possible-value match succeeds.
            bool result = base.CanReplaceArg(variable, place, out refusal);
            if (!result)
            {
                RConstant constant = variable as RConstant;
                if (constant != null && place == 1)
                {
                    if (FirstArg.Domain == RDomainPull.DateDomain && constant.VariableDescription.Domain == RDomainPull.StringDomain
                        && constant.Value != null)
                    {
                        DateTime d;
                        result = DateTime.TryParse(constant.Value.ToString(), out d);
                    }
                    else if (constant.VariableDescription.Domain == RDomainPull.NumberDomain)
                    {

                        if (RDomainPull.NumberDomain.AllChildren.Contains(FirstArg.Domain))
                        {
                            result = TryChangeConctantToPossibleValue(ref variable);

                            if (!result)
                            {
                                // For a number constant, a false result here means the first
                                // operand has possible values and the constant matches none of
                                // them.
                                refusal = "значение переменной не входит в список допустимых значений домена";
                            }
                        }
                    }

                }
            }
            else
            {
                // Even when the base check passes, the value must still map to one of the first
                // operand's possible values. The refusal then names the value and the first
                // operand.
                result = TryChangeConctantToPossibleValue(ref variable);
                if (!result)
                {
                    refusal = "Значение переменной "+variable.Value+" не входит в список допустимых значений переменной "+ this.FirstArg.Name;
                }
            }

            return result;
        }
        /// <summary>
        /// The first slot accepts anything and the second must be comparable with the first. Any
        /// other place is refused.
        /// </summary>
        public override bool CanReplaceArg(IVariableDescription variableD, int place)
        {
            bool result = false;
            switch (place)
            {
                case 0:
                    return true;
                case 1:
                    result = FirstArg.VariableDescription.IsComparableWith(variableD);
                    break;
    
            }
            return result;
        }

        public override void ReplaceArg(RVariable variable, int place, bool ignoreCan = false)
        {
            bool result = false;
            String refusal;
			// ignoreCan skips the combined check. The second slot still repeats the base check
			// below to choose how the value is stored.
			if (ignoreCan || CanReplaceArg(variable, place,out refusal))
			{
                variable.ParentFunction = this;
                if (place == 0)
                {
					// The old first operand is unparented before the FirstArg setter replaces it,
					// which also resets the second operand.
					FirstArg.ParentFunction = null;
					FirstArg = variable;
					result = true;
				}
                else if (place == 1)
                {
                    
                            // The old second operand is unparented before the decision. If nothing
                            // is stored afterwards, the method throws.
                            SecondArg.ParentFunction = null;
                            Boolean res = base.CanReplaceArg(variable, place, out refusal);
                            if (ignoreCan || res)
                            {
                                SecondArg = variable;
                                result = true;
                            }
                            else
                            {
                                RConstant c = variable as RConstant;
                                // String text that parses as a date is stored as a new date-domain
                                // constant holding the parsed value, not as the original string
                                // constant.
                                if (FirstArg.Domain == RDomainPull.DateDomain && c != null && c.VariableDescription.Domain == RDomainPull.StringDomain
                                    && c.Value != null)
                                {
                                    DateTime date;
                                    if (DateTime.TryParse(c.Value.ToString(), out date))
                                    {
                                       

                                        SecondArg = new RConstant(new RVariableDescription("Data", "Data", RDomainPull.DateDomain)) { Value = date };
                                        result = true;
                                    }
                                    

                                }
                                else if (c != null && c.VariableDescription.Domain == RDomainPull.NumberDomain
                                    && RDomainPull.NumberDomain.AllChildren.Contains(FirstArg.Domain))
                                {
                                    SecondArg = variable;
                                    result = true;
                                }
                            }
                }
			}
			// Every path that stores nothing ends here, including places above 1 and refused
			// checks.
			if (!result)
			{
				throw new Exception("Не корректно заменять RVariable "+variable+"  "+place);
			}

        }

        
    }
}

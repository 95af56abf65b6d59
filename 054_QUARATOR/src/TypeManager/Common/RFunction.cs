/*
 * Models a function node in an expression tree: its Arguments hold RVariable children, which can
 * themselves be functions, and expression text, XML, used-variable lists, validation and error
 * collection all work by recursing over those children. The offered functions and variables are
 * set on a root (see GetRootFunction) and picked up lazily by descendants through ParentFunction
 * when they have none of their own. Argument edits go through pairs of Can* checks and
 * Add/Insert/Replace actions: the abstract description-based checks decide what is legal, and
 * OnArgumentsChanged links each added child to this parent and unlinks each removed one.
 * Deserialization sets ParentFunction before resolving names so that the inherited function list
 * is reachable.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Xml;
using System.Security;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;

namespace QUARATOR.TypeManager.Common
{
    public abstract class RFunction:RVariable
    {
        #region поля

        /// <summary>
        /// Local list of function descriptions offered as arguments. Null means "use the parent's",
        /// and the parent's list is cached here on first read.
        /// </summary>
        private ICollection<IFunctionDescription> _availableFunctions;
        /// <summary>
        /// Same lazy inheritance as _availableFunctions. It is protected so that derived classes
        /// can read or clear the cached value directly.
        /// </summary>
        protected ICollection<IVariableDescription> _availableVariables = null;
        /// <summary>
        /// Built once on first successful read and then reused. It is not rebuilt when
        /// FunctionDescription or AvailableFunctions change later.
        /// </summary>
        private List<IVariableDescription> _replaceableList;
        private RFunctionArgumentList _arguments=null;
        #endregion
       
        #region методы



        /// <summary>
        /// Each subclass defines legality in terms of a description. The RVariable overloads
        /// further down delegate to these.
        /// </summary>
        public abstract bool CanAddArg(IVariableDescription variableD);

        public abstract bool CanInsertArg(IVariableDescription variableD, int place);

        public abstract bool CanReplaceArg(IVariableDescription variableD, int place);

        #endregion

        /// <summary>
        /// Наименование
        /// </summary>
        public override string Name
        {
            get
            {
                // Null when no description is set, so an unnamed function reports a null Name.
                if (VariableDescription != null)
                {
                    return VariableDescription.Name;
                }
                return null;
            }
            set
            {
                // Resolves the text against the global RBaseFunction.AllFunctionList, not against
                // AvailableFunctions. An unknown name clears VariableDescription to null instead
                // of throwing.
                VariableDescription = tryFindVarDisct(value);
                NotifyPropertyChanged("Name");
            }
        }

        

        /// <summary>
        /// Linear scan returning the first exact, case-sensitive name match, or null. The foreach
        /// casts every element to RFunctionDescription, so an element of another type makes the
        /// cast throw.
        /// </summary>
        private IFunctionDescription tryFindVarDisct(string value)
        {
            foreach ( RFunctionDescription varD in RBaseFunction.AllFunctionList)
            {
                if (varD.Name == value)
                {
                    return varD;
                }
            }
            return null;
        }


        /// <summary>
        /// Доступные для установки в качестве аргументов данной функции коллекция функций.
        /// </summary>
        public ICollection<IFunctionDescription> AvailableFunctions
        {
            get
            {
                // The first read with no local list stores a reference to the parent's collection.
                // Later reassignment of the parent's field is not seen here unless this field is
                // reset.
                if (_availableFunctions == null && ParentFunction != null)
                {
                    _availableFunctions = ParentFunction.AvailableFunctions;
                }
                return _availableFunctions;
            }
            set { _availableFunctions = value; }
        }

        /// <summary>
        /// Доступные для установки в качестве аргументов данной функции коллекция переменных.
        /// </summary>
        public ICollection<IVariableDescription> AvailableVariables
        {
            get
            {
                // The Equals(this) guard stops a function that is registered as its own parent
                // from recursing into this getter forever.
                if (_availableVariables == null && ParentFunction != null
                    && !ParentFunction.Equals(this))
                {
                    _availableVariables = ParentFunction.AvailableVariables;
                }
                return _availableVariables;
            }
            set { _availableVariables = value; }
        }

        /// <summary>
        /// Отдаёт список заменяеммых значений.
        /// </summary>
        public List<IVariableDescription> ReplaceableList
        {
            get
            {
                // Keeps the available functions whose description IsComparableWith this function's
                // description. While AvailableFunctions is null the field stays null, so a later
                // read tries again.
                if (_replaceableList == null && AvailableFunctions != null)
                {
                    _replaceableList = new List<IVariableDescription>();
                    foreach (IFunctionDescription func in AvailableFunctions)
                    {
                        if (func.IsComparableWith(FunctionDescription))
                        {
                            _replaceableList.Add(func);
                        }
                    }
                }

                return _replaceableList;
            }
        }

        /// <summary>
        /// Описание функции.
        /// </summary>
        public IFunctionDescription FunctionDescription
        {
            get
            {

                // Null when VariableDescription is a plain variable description rather than a
                // function description.
                return VariableDescription as IFunctionDescription;

            }
            set 
            {
                VariableDescription = value;            
                NotifyPropertyChanged("FunctionDescription");

            }
        }

        /// <summary>
        /// Коллекция аргументов функции.
        /// </summary>
        public RFunctionArgumentList Arguments
        {
            get
            {
                if (_arguments == null)
                {
                    // Created on first access with this function as its owner, so reading
                    // Arguments never yields null.
                    _arguments = new RFunctionArgumentList(this);
                }
                return _arguments;
            }
        }

        #region функции взаимодействия с аргументами

      
      
        /// <summary>
        /// Added RVariable items get this function as parent and a DescriptionChanged subscription,
        /// so a change inside a child raises a result change here. Removed items are unsubscribed
        /// and then unparented. A replace carries both lists, so the outgoing child is detached and
        /// the incoming one attached. Items that are not RVariable are ignored.
        /// </summary>
        internal virtual void OnArgumentsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (object newItem in e.NewItems)
                {
                    RVariable variable = newItem as RVariable;
                    if (variable != null)
                    {
                        variable.ParentFunction = this;
                        variable.DescriptionChanged += OnVariableChanged;
                    }
                }
            }
            if (e.OldItems != null)
            {
               foreach (object newItem in e.OldItems)
                {
                    RVariable variable = newItem as RVariable;
                    if (variable != null)
                    {
                        variable.DescriptionChanged -= OnVariableChanged;
                        variable.ParentFunction =  null;
                    }
                }
            }
            // Runs for every kind of collection change, including Clear during deserialization.
            RiseResultChanded();
            NotifyPropertyChanged("Arguments");
        }

        /// <summary>
        /// A child's description change counts as a change of this function's result.
        /// </summary>
        internal virtual void OnVariableChanged(object sender, EventArgs e)
        {
            RiseResultChanded();
        }
     

        #endregion

        #region конструкторы

        /// <summary>
        /// Used by the XML factory, which fills the type and description afterwards through
        /// XmlDeSerialaze.
        /// </summary>
        public RFunction()
        {
        }

        public RFunction(IFunctionDescription variableDescription)
            : base(variableDescription)
        {
            // Maps the presentation type to the variable type. Any other value leaves
            // _variableType as the base constructor set it.
            switch (variableDescription.FunctionType)
            {
                case FunctionPresentationType.Comparable:
                    _variableType = VariableType.OperatorFunction;
                    break;
                case FunctionPresentationType.Logical:
                    _variableType = VariableType.LogicalFunction;
                    break;
                case FunctionPresentationType.Common:
                    _variableType = VariableType.CommonFunction;
                    break;
            }
            // A fixed-arity function starts with one empty placeholder per declared parameter, in
            // that parameter's domain; for example, two parameters in number and date domains give
            // two empties in those domains. A params function starts with no arguments and grows
            // through AddArg.
            if (!variableDescription.IsParams)
            {
                foreach (INamedValueDescription par in FunctionDescription.Parameters)
                {
                    Arguments.Add(RVariable.Empty(par.Domain));
                }
            }
        }

        #endregion

        /// <summary>
        /// Chooses the subclass from the presentation type. ROperatorFunction's constructor checks
        /// the type again and rejects anything other than Comparable.
        /// </summary>
        public static RFunction CreateFunction(IFunctionDescription functionDescription)
        {
            switch (functionDescription.FunctionType)
            {
                case FunctionPresentationType.Comparable:
                    return new ROperatorFunction(functionDescription);

                case FunctionPresentationType.Logical:
                    return new RLogicalFunction(functionDescription);

                case FunctionPresentationType.Common:
                    return new RCommonFunction(functionDescription);

                default:
                    throw new NotImplementedException();
            }

        }

        /// <summary>
        /// The element name selects the family (RFunction or RVariable) and GetTypeFromXML selects
        /// the class within it. Any other combination leaves result null and throws before
        /// deserializing. The created node then reads its own content with parentFunction, so
        /// nested function names resolve through the inherited AvailableFunctions.
        /// </summary>
        public static   RVariable CreateFunction(XmlNode xmlNode, RFunction parentFunction)
        {
            RVariable result = null;
            VariableType varType = GetTypeFromXML(xmlNode);
            if (xmlNode.Name == "RFunction")
            {

                switch (varType)
                {
                    case VariableType.CommonFunction:
                        result = new RCommonFunction();
                         break;
                    case VariableType.OperatorFunction:
                         result = new ROperatorFunction();
                        break;
                    case VariableType.LogicalFunction:
                        result = new RLogicalFunction();
                        break;
                }
                                
            }
            if (xmlNode.Name == "RVariable")
            {
                switch (varType)
                {
                    case VariableType.Empty:
                        // An Empty node is a plain RVariable marked with the Empty type.
                        result = new RVariable() { _variableType = VariableType.Empty };
                     break;
                    case VariableType.Variable:
                        result = new RVariable();
                        break;
                    case VariableType.PossibleValue:
                        result = new RPossibleValue();
                        break;
                    case VariableType.Constant:
                        result = new RConstant();
                        break;
                }
            }
            if (result == null)
            {
                throw new Exception(string.Format("Не известный тип {0}", xmlNode.Name));
            }
            result.XmlDeSerialaze(xmlNode, parentFunction);
            return result;
        }

        public static RFunction GetRootFunction(ICollection<IFunctionDescription> availableFunctions
               , ICollection<IVariableDescription> availableVariables)
     {
            // Builds a synthetic Boolean "Base" function with one Boolean parameter, so the
            // constructor gives it exactly one empty argument slot to hold the whole expression.
            RFunctionDescription fd = new RFunctionDescription(-1, "Base", "Base", RDomainPull.BooleanDomain);
            fd.Parameters.Add(new RVariableDescription(-1, "object", "object", RDomainPull.BooleanDomain));
            fd.IsParams = false;
            fd.FunctionType = FunctionPresentationType.Common;
            RFunction pFun = new RCommonFunction(fd);

         // The root owns the offered collections, and every descendant without its own list
         // inherits them through ParentFunction.
         pFun.AvailableFunctions = availableFunctions;
         pFun.AvailableVariables = availableVariables;
         pFun._IsLoad = true;
        return pFun;
     }


        public virtual bool CanAddArg(RVariable variable)
        {
            // There is no null check here, so a null variable throws when its VariableDescription
            // is read.
            return CanAddArg(variable.VariableDescription);
        }

        public virtual bool CanInsertArg(RVariable variable, int place)
        {
            // Rejects null and rejects inserting this function into itself (TrueEquals) before
            // asking the description-based check.
            return (variable != null) && (!variable.TrueEquals(this))
                && CanInsertArg(variable.VariableDescription, place);
            
        }

        /// <summary>
        /// This base version never gives a reason: refusalDisccription is always empty, and the
        /// result is false for null. Subclasses add reasons.
        /// </summary>
        public virtual bool CanReplaceArg(RVariable variable, int place, out string refusalDisccription)
        {
            refusalDisccription = string.Empty;
            Boolean result = false;
            if (variable != null )
            {
                result = CanReplaceArg(variable.VariableDescription, place);
            }
            return result;
        }

        public virtual void InsertArg(RVariable variable, int place, bool ignoreCan = false)
        {
            // ignoreCan bypasses the legality check. A failed check throws and inserts nothing.
            if (ignoreCan || CanInsertArg(variable, place))
            {
                Arguments.Insert(place, variable);
            }
            else
            {
                throw new Exception("Не корректно вставка RVariable");
            }
            RiseResultChanded();
        }

        public virtual void InsertArg(IVariableDescription variableD, int place, bool ignoreCan = false)
        {
                if (ignoreCan || CanInsertArg(variableD, place))
                {
                    // A function description becomes a new function node through CreateFunction,
                    // which comes with its own placeholder arguments. Any other description is
                    // wrapped in a plain RVariable.
                    IFunctionDescription fun = variableD as IFunctionDescription;
                    if (fun != null)
                    {
                        RFunction func = CreateFunction(fun);
                        // The created function is inserted with the same ignoreCan, so a skipped
                        // check stays skipped.
                        InsertArg(func, place, ignoreCan);
               
                    }
                    else
                    {
                        InsertArg(new RVariable(variableD), place, ignoreCan);
                    }
                }    
                else
                {
                    throw new Exception("Не корректно  вставка IVariableDescription");
                }
            RiseResultChanded();
        }

        public virtual void AddArg(RVariable variable)
        {

            // Unlike InsertArg, there is no bypass flag, so every add is checked.
            if (CanAddArg(variable))
            {
                Arguments.Add(variable);
            }
            else
            {
                throw new Exception("Не корректно  добавление RVariable");
            }
            RiseResultChanded();
        }

        public virtual void AddArg(IVariableDescription variableD)
        {
                    if (CanAddArg(variableD))
                {
                    // The node built here goes through AddArg(RVariable), which runs CanAddArg
                    // again on the node's description.
                    IFunctionDescription fun = variableD as IFunctionDescription;
                    if (fun != null)
                    {
                        RFunction func = RFunction.CreateFunction(fun);
                        AddArg(func);
                    }
                    else
                    {
                        AddArg(new RVariable(variableD));
                    }
                } 
               else
                {
                    throw new Exception("Некорректно  добавление IVariableDescription");
                }
            RiseResultChanded();
        }

        public virtual void ReplaceArg(RVariable variable, int place, bool ignoreCan = false)
        {
            String refusal;
            // ignoreCan skips the check. Otherwise the subclass's CanReplaceArg decides and may
            // supply a refusal reason.
            if (ignoreCan || CanReplaceArg(variable, place,out refusal))
            {
                //Добавляем в пустую второй аргумент
                if (place == 0 && Arguments.Count == 0)
                    Arguments.Add(variable);
                else
                {
                    // The outgoing argument is unparented and the incoming one parented before the
                    // slot is overwritten.
                    Arguments[place].ParentFunction = null;
                    variable.ParentFunction = this;
                    Arguments[place] = variable;
                } 
            }
            else
            {
                throw new Exception(string.Format("Не корректно заменять   переменной   {0} типа {1}", variable.Name, variable.Domain.Name));
            }
            // Raises a property change for UniversalExperssion rather than calling
            // RiseResultChanded as the other edit methods do.
            RaisePropertyChanged(() => UniversalExperssion);
        }

        public virtual void ReplaceArg(IVariableDescription variableD, int place, bool ignoreCan = false)
       {
                if (ignoreCan || CanReplaceArg(variableD, place))
                {
                    // Same conversion as InsertArg: function descriptions become function nodes,
                    // and anything else becomes a plain RVariable. ignoreCan is passed on.
                    IFunctionDescription fun = variableD as IFunctionDescription;
                    if (fun != null)
                    {
                        RFunction func = RFunction.CreateFunction(fun);
                        ReplaceArg(func, place, ignoreCan);
                    }
                    else
                    { 
                        ReplaceArg(new RVariable(variableD), place,ignoreCan); 
                    }
                }
                else
                {
                    throw new Exception("Не корректно  заменять IVariableDescription");
                }
            RiseResultChanded();
        }

        /// <summary>
        /// Returns every available variable description followed by every available function
        /// description, as one flat list. This base version ignores which argument is asked about,
        /// while ROperatorFunction narrows the choice for its second slot.
        /// </summary>
        public virtual List<object> GetArgumentAvailable(RVariable var)
        {
            List<object> ret = new List<object>();
            if (AvailableVariables != null)
            {
                int i = 0;
                foreach (var varD in AvailableVariables)
                {
                    ret.Add(varD);
                    i++;
                }
            }
            if (AvailableFunctions != null)
            {
                foreach (IFunctionDescription funD in AvailableFunctions)
                {
                    ret.Add(funD);
                }
            }
 

            return ret;
        }

        public virtual IVariableDescription GetParameter(int place)
        {
            // place must be below the declared parameter count. For example, with two parameters,
            // place 2 throws with a message giving both numbers.
            if ( FunctionDescription.Parameters.Count<=place)
            {
                throw new Exception(String.Format("У функции {0}  всего параметров {1} попытка обратиться к параметру {2}",
                    FunctionDescription.Name,
                    FunctionDescription.Parameters.Count,place));
            }
            return FunctionDescription.Parameters[place] as IVariableDescription;           
           
        }

        public override string ToString()
        {
            return "Fun "+base.ToString();
        }

        /// <summary>
        /// Renders the arguments infix, joined by the language-specific realization text or,
        /// failing that, the parsable name. For example, arguments a, b, c with front "+" give "( a
        /// +  b +  c )": each argument is padded with spaces and the separator adds another.
        /// </summary>
        public override string  GetExpression(Dictionary<string, IVariableDescription> usingVarBindNames, LanguagesOfScript lang,bool bind)
        {
           
            string front = CommonExt.GetParsableFunctionName(Name);
            var funD = VariableDescription.Expressions.FindRealization(lang);
            if (funD != null)
            {
                front = funD.Expression;                
            }
            StringBuilder res = new StringBuilder(100);
            res.Append('(');
            int i = 0;
            foreach (RVariable v in  Arguments)
            {
                res.Append(' ');
                res.Append(v.GetExpression(usingVarBindNames,lang,bind));
                res.Append(' ');
                if (i < Arguments.Count - 1)
                {
                    res.Append(front);
                    res.Append(' ');
                }
                i++;
            }
            res.Append(')');
            return res.ToString();

        }

        public virtual void DeleteVariable(RVariable variable)
        {
            // Replaces the argument with an empty of the same domain instead of removing it, so
            // arity and positions stay fixed. This passes through CanReplaceArg, so a subclass can
            // refuse it.
            RVariable _empty = RVariable.Empty(variable.VariableDescription.Domain);
            ReplaceArg(_empty, variable.Place);
        }

        public override StringBuilder GetXmlSerialaze()
        {                
            StringBuilder res = new StringBuilder(100);
            // The name is escaped for XML. The domain name and VariableType are written as they
            // are.
            res.AppendLine(String.Format("<RFunction Name=\"{0}\"  Domain=\"{1}\" Type=\"{2}\" >",
                SecurityElement.Escape(Name),
                VariableDescription.Domain.Name, VariableType));
            foreach (RVariable variable in Arguments)
            {
                // Arguments marked Deleted are left out of the output.
                if (!variable.Deleted)
                {
                    res.AppendLine(variable.GetXmlSerialaze().ToString());
                }
            }
            res.AppendLine("</RFunction>");
            return res;
        }

        internal override void XmlDeSerialaze(XmlNode node,RFunction parentFunction)
        {
            // Must come first: AvailableFunctions below falls back to the parent's list through
            // this link.
            ParentFunction = parentFunction;

            string name = node.Attributes["Name"].Value;
            // Clearing the description first means a failed search is detected as null below. The
            // loop casts each entry to RFunctionDescription.
            FunctionDescription = null;
            foreach (RFunctionDescription variableD in AvailableFunctions)
            {
                if (variableD.Name == name)
                {
                    FunctionDescription = variableD;
                    break;
                }
            }
            if (FunctionDescription == null)
            {
                throw new Exception(String.Format("В списке доступных функций не найдена '{0}'",name));
            }
            XmlNodeList nodes = node.ChildNodes;
            // Existing arguments, including the constructor's placeholders, are dropped. The list
            // is rebuilt from the child nodes in document order, each created with this function
            // as its parent.
            Arguments.Clear();
            if (nodes != null)
            {
                foreach (XmlNode _node in nodes)
                {
                    RVariable variable = CreateFunction(_node, this);
                    Arguments.Add(variable);
                }
            }
        }
        /// <summary>
        /// Walks the tree depth-first and collects the descriptions of leaf variables. Constants
        /// and possible values are skipped. A leaf counts only when the language has no realization
        /// for it or its realization needs a value. Descriptions whose runtime type name is
        /// RFinSumm are excluded. Duplicates are kept.
        /// </summary>
        public List<IVariableDescription> GetUsedVariables(LanguagesOfScript language)
        {
            var ret = new List<IVariableDescription>();
            foreach(RVariable arg in  Arguments)
            {
                if (arg != null)
                {
                    RFunction fun = arg as RFunction;
                    if (fun != null)
                    {
                       ret.AddRange(fun.GetUsedVariables(language));
                    }
                    else
                    {
                        if (!(arg is RConstant || arg is RPossibleValue))
                        {
                           
                            var expr = arg.VariableDescription.Expressions.FindRealization(language);
                            
                            if (expr == null || expr.IsNeedValueForEvaluate)
                            {
                                string strType = arg.VariableDescription.GetType().Name;
                                if (strType != "RFinSumm")
                                { 
                                    ret.Add(arg.VariableDescription);
                                }
                            }
                        }
                    }
                }
            }
            return ret;
          
        }

        /// <summary>
        /// Checks every argument without stopping at the first failure, so each bad slot gets its
        /// own error keyed by index. For example, an invalid third argument records key
        /// "Arguments2", and that key is cleared again once the argument validates.
        /// </summary>
        public override bool OldValidate()
        {
            bool result = true;
            int i = 0;
            foreach (RVariable arg in Arguments)
            {
                if (!arg.OldValidate())
                {
                    result = false;
                    AddError("Arguments" + i, "NotFilledArguments", true, string.Format("Не заполен аргумент {0} у функции '{1}'", i, Name));
                }
                else
                {
                    RemoveError("Arguments" + i, "NotFilledArguments");
                }
                i++;
            }
            return result;
        }

        public override List<RErrorData> GetErrorsAndWarnings()
        {
            List<RErrorData> ret = base.GetErrorsAndWarnings();
            foreach (RVariable arg in Arguments)
            {
               List<RErrorData> subErrors = arg.GetErrorsAndWarnings();
                foreach (RErrorData error in subErrors)
                {
                   // Child errors are copied with this function's name prepended to the property
                   // path and this class's type name as source. Nested functions therefore build
                   // paths such as "Outer.Inner.Prop".
                   RErrorData e = new RErrorData(error.Code,error.IsError,error.Text,
                       Name + "." + error.PropertyName,this.GetType().Name);
                    ret.Add(e);
                }
            }
            return ret;
        }

        internal override void ResetAvaiableVariables()
        {
            base.ResetAvaiableVariables();
            // Passes the reset down to every argument, so the whole subtree is refreshed.
            foreach (RVariable var in Arguments)
            {
                var.ResetAvaiableVariables();
            }
        }

        public void ResetAvailableFunctions(ICollection<IFunctionDescription> availableFunctions)
        {

            // Replaces the local list directly. It does not notify or clear the cached
            // _replaceableList.
            _availableFunctions = availableFunctions;
            
        }
    }


    
   
}

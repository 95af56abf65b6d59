/*
 * Links a report transition to a typical operation, keeping the target in the inherited Target
 * string as either a numeric operation ID or a TypicalOperationSystemName enum name.
 * RunBySystemName records which form Target holds, and reading TargetOperationID or
 * TargetOperationSystemName parses Target and sets that flag as a side effect. Operation resolves
 * lazily from Target, trying the ID first and the system name second, and caches the result;
 * OperationParameters is built from it. Setters clear the cached operation, system name and
 * parameter list so the next read re-derives them from the new Target, and failed lookups become
 * validation errors on Target under the key errorOp.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.TypeManager.Report;
using QUARATOR.Business.Core;
using System.ComponentModel.DataAnnotations;
using System.Xml;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace QUARATOR.Business.TypeManager.Report
{
    [RSavedClassProperty("R11NAME", "Name")]
    public class RReport2OperationTransition:RReportTransition, IReport2OperationTransition
    {
        /// <summary>
        /// Sets the standard type id and the transition kind; the parameterless constructor sets
        /// neither, so for such objects a type id can come from the XML TypeID attribute in
        /// LoadFromXmlNode.
        /// </summary>
        public RReport2OperationTransition(CydaLixReport report)
            : base(report)
        {
            SetTypeID(RObjectStandardTypes.Report2OperationTransition);
            this._transitionType = RTransitionType.Report2Operation;
        }

        public RReport2OperationTransition()
        {
        }

        

        public override bool NeedToSave
        {
            get
            {
                return base.NeedToSave;
            }
        }

        /// <summary>
        /// Reads the ID form of Target: "125" yields 125 and switches RunBySystemName off, while a
        /// system name or an empty Target yields null. RunBySystemName's setter rewrites Target
        /// from a cached operation, so a read here can replace Target with that operation's ID.
        /// </summary>
        public decimal? TargetOperationID
        {
            get
            {
                decimal pOpearationID;
                if (decimal.TryParse(Target, out pOpearationID))
                {
                    RunBySystemName = false; // Признак того что отчет запуска идет по ID
                    return pOpearationID;
                }
                return default(decimal?);
            }
            set
            {
                // Both caches are dropped so that Operation and TargetOperationSystemName
                // re-derive from the new Target instead of returning the previous target.
                _targedOperation = null;
                _targetOperationSystemName = null;
                if (value != null)
                {
                    SetTargedOperationId(value.Value);
                    RemoveError("Target", "errorOp");
                    RunBySystemName = false; // Признак того что отчет запуска идет по ID
                }
                else
                    Target = null;
            }
        }

        /// <summary>
        /// Writes the ID as text into Target; for a new transition with a blank Name it resolves
        /// the operation once to borrow its name. Clearing _operationParameters makes the next
        /// OperationParameters read rebuild the list from the new operation.
        /// </summary>
        void SetTargedOperationId(decimal value)
        {
            Target = value.ToString();
            if (New && String.IsNullOrWhiteSpace(Name))
            {
                var op = Operation;
                if (op != null)
                    Name = op.Name;
            }
            NotifyPropertyChanged(() => TargetOperationID);
            NotifyPropertyChanged(() => Operation);
            _operationParameters = null;
            NotifyPropertyChanged(() => OperationParameters);
        }

        /// <summary>
        /// Parses Target lazily while no system name is cached: a number means ID mode and returns
        /// null; a valid enum name is cached and switches to system-name mode; any other text also
        /// switches to system-name mode and reports the unknown name, as a validation error when
        /// ForEdit and as a shown message otherwise.
        /// </summary>
        public TypicalOperationSystemName? TargetOperationSystemName
        {
            get
            {
                if (_targetOperationSystemName == null && !string.IsNullOrWhiteSpace(Target))
                {
                    decimal operID;
                    // Если Target есть число тогда запуск типовой опрерации идет по ID а не SystemName
                    if (decimal.TryParse(Target, out operID))
                    {// Признак того что отчет запуска идет по ID
                        RunBySystemName = false;
                        RemoveError("Target", "errorOp");// Убираем ошибку
                    }
                    else
                    {
                        TypicalOperationSystemName sysName;
                        if (Enum.TryParse<TypicalOperationSystemName>(Target, out sysName))
                        {
                            _targetOperationSystemName = sysName;
                            RunBySystemName = true; // Признак того что отчет запуска идет по SystemName
                            RemoveError("Target", "errorOp");
                            // The enum's default value counts as nothing chosen: it stays cached
                            // but gets the errorOp error.
                            if (_targetOperationSystemName == default(TypicalOperationSystemName) && _targetOperationSystemName != null)
                            {
                                AddError("Target", "errorOp", false, "Необходимо выбрать системное имя");
                            }
                        }
                        else
                        {
                            RunBySystemName = true; // Признак того что отчет запуска идет по SystemName
                            string s = "Отчет \"" + Report.Name + "\"->переход не существует системного имени \"" + Target + "\" ";
                            if (ForEdit)
                                AddError("Target", "errorOp", false, s);
                            else
                                REnvironment.Current.ShowExceptionMessage(s);
                        }
                    }
                }
                return _targetOperationSystemName;
            }
            set
            {
                // Caches the value and clears the operation and parameter caches; Target receives
                // the enum member's name, or null when the value is null.
                _targetOperationSystemName = value;
                _targedOperation = null;
                _operationParameters = null;
                if (_targetOperationSystemName != null)
                {
                    Target = value.ToString();
                    RunBySystemName = true; // Признак того что отчет запуска идет по SystemName
                }
                else
                    Target = null;
                NotifyPropertyChanged(() => Operation);
                NotifyPropertyChanged(() => OperationParameters);
            }
        }

        ITypicalOperation IReport2OperationTransition.TargetOperation 
        {
            get { return Operation; }
        }

        /// <summary>
        /// Resolves lazily, trying the ID form first and the system-name form second, and only
        /// while nothing is cached and the indexer gives no text for the current Target value. A
        /// not-found lookup is logged and recorded as errorOp, leaving the cache null so the next
        /// read tries again.
        /// </summary>
        public ITypicalOperation Operation 
        {
            get 
            {
                if (_targedOperation == null && string.IsNullOrWhiteSpace(this[Target]))
                {
                    if (TargetOperationID != null)
                        try
                        {
                            // The decimal ID is cast to long, which drops any fractional part.
                            _targedOperation = RTypicalOperation.GetOperation((long)TargetOperationID.Value);
                            RemoveError("Target", "errorOp");
                        }
                        catch (RTypicalOperationNotFoundException ex)
                        {
                            string s = "Отчет \"" + Report.Name + "\"-->переход не найдена операция \"" + TargetOperationID + "\"";
                            REnvironment.Current.Protocol.PutExceptionMessage(new Exception(s, ex));
                            AddError("Target", "errorOp", false, s);
                        }
                    else if (TargetOperationSystemName != null)
                        try
                        {
                            _targedOperation = RTypicalOperation.GetOperation(TargetOperationSystemName.Value);
                            RemoveError("Target", "errorOp");
                        }
                        catch (RTypicalOperationNotFoundException ex)
                        {
                            string s = "Отчет \"" + Report.Name + "\"-->переход не найдена операция по системному имени\"" + TargetOperationSystemName + "\"";
                            AddError("Target", "errorOp", false, s);
                            REnvironment.Current.Protocol.PutExceptionMessage(new Exception(s, ex));
                        }
                }
                return _targedOperation;
            }
            set 
            {
                // The assignment goes through TargetOperationID, whose setter clears
                // _targedOperation again, so the object is not kept; the next read resolves it
                // from the ID written into Target.
                _targedOperation = value;
                if (_targedOperation == null)
                    TargetOperationID = default(decimal?);
                else
                    TargetOperationID = _targedOperation.ID;
            }
        }

        ObservableCollection<string> _operationParameters;
        /// <summary>
        /// Built on the first read after a reset: the N02 parameter names come first, then the name
        /// of each parameter of the resolved operation. Stays null while no operation resolves.
        /// </summary>
        public ObservableCollection<string> OperationParameters
        {
            get
            {
                if (_operationParameters == null && Operation != null)
                {
                    _operationParameters = new ObservableCollection<string>();
                    _operationParameters.AddRange(ParameterExt.N02Parameters);
                    foreach (var prm in Operation.Parameters)
                    {
                        _operationParameters.Add(prm.Name);
                    }

                }
                return _operationParameters;
            }
        }

        bool _runBySystemName = false;

        /// <summary>
        /// Признак того, что операция запускается по системному имени
        /// </summary>
        public bool RunBySystemName
        {
            get
            {
                return _runBySystemName;
            }
            // When an operation is cached, switching the flag rewrites Target into the matching
            // form, e.g. an operation with ID 42 gives "42" when the flag is false, or its
            // SystemName text when true.
            set
            {
                _runBySystemName = value;
                if (_targedOperation != null)
                {
                    if (_runBySystemName)
                        Target = _targedOperation.SystemName.ToString();
                    else
                        Target = _targedOperation.ID.ToString();
                }
                NotifyPropertyChanged(() => RunBySystemName);
            }
        }

        /// <summary>
        /// Replaces the cached operation and moves the PropertyChanged subscription from the old
        /// operation to the new one, so only the current target is watched; Target itself is not
        /// rewritten here.
        /// </summary>
        internal void SetTargetOperation(RTypicalOperation  operation)
        {
            if (_targedOperation != null)
                ((INotifyPropertyChanged)_targedOperation).PropertyChanged -= new PropertyChangedEventHandler(targetOperationPropertyChanged);
            _targedOperation = operation;
            if (_targedOperation != null)
                ((INotifyPropertyChanged)_targedOperation).PropertyChanged += new PropertyChangedEventHandler(targetOperationPropertyChanged);
        }

        /// <summary>
        /// Keeps Target in step when the watched operation's ID changes; SetTargedOperationId does
        /// not clear the cache, so the same operation stays cached.
        /// </summary>
        private void  targetOperationPropertyChanged(object se, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ID" && _targedOperation != null)
                SetTargedOperationId(_targedOperation.ID);
        
        }

        /// <summary>
        /// A TypeID attribute that parses as a long sets the type id before the base reads the rest
        /// of the node; a missing or non-numeric attribute keeps the current type id.
        /// </summary>
        public override void LoadFromXmlNode(XmlNode root)
        {
            string typeIDString = QUARATOR.Core.XMLHelper.GetAttrSafety(root, "TypeID");
            long typeID;
            if (long.TryParse(typeIDString, out typeID))
            {
                SetTypeID(typeID);
            }
            base.LoadFromXmlNode(root);
        }

        TypicalOperationSystemName? _targetOperationSystemName;
        ITypicalOperation _targedOperation;
    }

   
}

using System;
using System.Xml;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;

namespace QUARATOR.TypeManager.Common
{
    /// <summary>
    /// One of the possible values of a variable put as an argument: it keeps the variable's
    /// description, so the value is converted and written by the variable's domain, and it shows
    /// the name of the chosen value.
    /// </summary>
    public class RPossibleValue : RVariable
    {
        INamedValue _namedValue;

        /// <summary>
        /// For loading from XML: the description comes from the parent's parameter at the saved place.
        /// </summary>
        public RPossibleValue()
        {
            _variableType = VariableType.PossibleValue;
        }

        /// <summary>
        /// When no named value is given, it is looked up among the description's possible values.
        /// </summary>
        public RPossibleValue(IVariableDescription variableDescription, object value, RFunction parentFunction, INamedValue namedValue)
            : base(variableDescription)
        {
            _variableType = VariableType.PossibleValue;
            ParentFunction = parentFunction;
            Value = value;
            _namedValue = namedValue ?? FindNamedValue();
        }

        /// <summary>
        /// The chosen possible value, or null when the value is not among them.
        /// </summary>
        public INamedValue NamedValue
        {
            get { return _namedValue; }
        }

        /// <summary>
        /// The name of the chosen value; the variable's name when it is not known.
        /// </summary>
        public override string Name
        {
            get
            {
                return _namedValue != null ? _namedValue.Name : base.Name;
            }
            set { }
        }

        /// <summary>
        /// Values are compared as strings, as when a constant is turned into a possible value.
        /// </summary>
        private INamedValue FindNamedValue()
        {
            if (Value != null && VariableDescription != null && VariableDescription.HasPossibleValues
                && VariableDescription.PossibleValues != null)
            {
                string value = Value.ToString();
                foreach (INamedValue item in VariableDescription.PossibleValues)
                {
                    if (item.Value != null && item.Value.ToString() == value)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        internal override void XmlDeSerialaze(XmlNode node, RFunction parentFunction)
        {
            ParentFunction = parentFunction;
            _variableType = GetTypeFromXML(node);
            int place = Convert.ToInt32(node.Attributes["Place"].Value);
            VariableDescription = ParentFunction.GetParameter(place);
            Value = node.Attributes["Value"].Value;
            _namedValue = FindNamedValue();
        }
    }
}

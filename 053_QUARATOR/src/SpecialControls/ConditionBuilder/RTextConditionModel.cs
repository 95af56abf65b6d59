using System.Collections.Generic;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;
using QUARATOR.TypeManager.Common;

namespace QUARATOR.SpecialControls.ConditionBuilder
{
    /// <summary>
    /// Model of the text condition builder: the function being edited and the variables it may use
    /// </summary>
    public class RTextConditionModel : ObservableObject
    {
        public RTextConditionModel(RFunction rootFunction, ICollection<IVariableDescription> availableVariables)
        {
            RootFunction = rootFunction;
            AvailableVariables = availableVariables;
        }

        public RFunction RootFunction { get; private set; }

        public ICollection<IVariableDescription> AvailableVariables { get; private set; }

        /// <summary>
        /// Text of the condition the function makes, in the form a function node stores it
        /// </summary>
        public string ResultText
        {
            get { return RootFunction.Arguments[0].GetExpression(null, LanguagesOfScript.All, false); }
        }
    }
}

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
    }
}

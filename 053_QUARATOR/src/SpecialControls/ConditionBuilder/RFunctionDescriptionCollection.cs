using System.Collections.ObjectModel;
using QUARATOR.Business.TypeManager;
using QUARATOR.TypeManager.Common;

namespace QUARATOR.SpecialControls.ConditionBuilder
{
    /// <summary>
    /// All functions of the condition builder, as the function editor lists them
    /// </summary>
    public class RFunctionDescriptionCollection : ObservableCollection<IFunctionDescription>
    {
        public RFunctionDescriptionCollection()
        {
            Refresh();
        }

        /// <summary>
        /// Reads the list of all functions again, so functions added to it since are shown
        /// </summary>
        public void Refresh()
        {
            Clear();
            foreach (IFunctionDescription function in RBaseFunction.AllFunctionList)
                Add(function);
        }
    }
}

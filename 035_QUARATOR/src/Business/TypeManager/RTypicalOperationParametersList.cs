using System;
using System.Collections.Generic;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Parameters of a typical operation.
    /// </summary>
    public class RTypicalOperationParametersList : List<ITypicalOperationParameter>, ITypicalOperationParameterCollection
    {
        /// <summary>
        /// The list shared by the operations that have no parameters.
        /// </summary>
        public static readonly RTypicalOperationParametersList Empty = new RTypicalOperationParametersList();

        /// <summary>
        /// The first parameter that is not deleted and is the result of the operation; null if none.
        /// </summary>
        public ITypicalOperationParameter ResultParameter
        {
            get
            {
                foreach (ITypicalOperationParameter parameter in this)
                {
                    if (!parameter.Deleted && parameter.IsResult)
                        return parameter;
                }
                return null;
            }
        }

        /// <summary>
        /// The first parameter that is not deleted and has the given name, case ignored; null if none.
        /// </summary>
        public ITypicalOperationParameter FindByName(string parameterName)
        {
            foreach (ITypicalOperationParameter parameter in this)
            {
                if (!parameter.Deleted && string.Compare(parameter.Name, parameterName, StringComparison.OrdinalIgnoreCase) == 0)
                    return parameter;
            }
            return null;
        }
    }
}

/*
 * Contract for setting up a tree provider in a single Init call.
 */
using QUARATOR.Business.TypeManager;
using System.Collections.Generic;

namespace QUARATOR.Business.Core
{
    public interface ITreeProvider
    {
        /// <summary>
        /// Takes a name, tree id, available inputs and return domain. Omitted counts default to a
        /// minimum of 1 and a null maximum.
        /// </summary>
        void Init(
            string name,
            decimal treeId,
            ICollection<IVariableDescription> availableVariables,
            ICollection<IBDObjectReference> availableObjects,
            ICollection<IFunctionDescription> availableFunctions,
            IDomain returnType,
            bool enableEmpty,
            int minReturnCount = 1,
            int? maxReturnCount = null);
    }
}

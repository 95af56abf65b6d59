using System.Collections.Generic;

namespace QUARATOR.Common
{
    /// <summary>
    /// Коллекция входных параметров хранимой процедуры
    /// </summary>
    public interface ISavedParamCollection : IEnumerable<ISavedParam>
    {
        /// <summary>
        /// Looks up a parameter by its name.
        /// </summary>
        ISavedParam this[string pname] { get; }
    }
}

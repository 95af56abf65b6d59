using System;
using System.Collections.Generic;

namespace QUARATOR.BusinessFactory
{
    /// <summary>
    /// Business object classes by type ID.
    /// </summary>
    internal class TypeID2TypeMapDictionary : Dictionary<long, Type>
    {
    }

    /// <summary>
    /// Factory planes by business object class.
    /// </summary>
    internal class Type2BusinessFactoryPlaneDictionary : Dictionary<Type, RBusinessFactoryPlane>
    {
    }
}

using System.Collections.Generic;

namespace QUARATOR.BusinessFactory
{
    /// <summary>
    /// Set of the factory's cached elements, each stored under itself, so that a lookup with an
    /// equal element returns the stored one.
    /// </summary>
    internal class HashSetBusinessFactoryElement : Dictionary<RBusinessFactoryElement, RBusinessFactoryElement>
    {
    }
}
